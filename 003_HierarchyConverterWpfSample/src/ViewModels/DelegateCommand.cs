/*
 * Implements ICommand by wrapping an execute action and an optional can-execute predicate. Each
 * CanExecute call runs the predicate again and stores the answer through CanCommandExecute, whose
 * setter raises CanExecuteChanged only when the stored value flips.
 */
using System;
using System.Windows.Input;

namespace HierarchyConverter.Wpf.Sample.ViewModels
{
  public class DelegateCommand : ICommand
  {
    private Action executedCallback;
    private Func<bool> canExecuteCallback;
    private bool canExecute;

    public DelegateCommand(Action onExecuted)
      : this(onExecuted, null)
    {

    }

    public DelegateCommand(Action onExecuted, Func<bool> canExecute)
    {
      executedCallback = onExecuted;
      canExecuteCallback = canExecute;
    }

    public bool CanExecute(object parameter)
    {
      // With no predicate the command can always execute.
      if (canExecuteCallback == null)
        return true;

      // Storing through the property rather than the field is what lets a changed answer notify
      // listeners.
      CanCommandExecute = canExecuteCallback();
      return CanCommandExecute;
    }

    public bool CanCommandExecute
    {
      get
      {
        return canExecute;
      }
      set
      {
        if (canExecute != value)
        {
          canExecute = value;
          if (CanExecuteChanged != null)
            CanExecuteChanged(this, EventArgs.Empty);
        }
      }
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object parameter)
    {
      // A null action turns Execute into a no-op instead of throwing.
      if (executedCallback != null)
        executedCallback();
    }
  }
}
