/*
 * Wraps an execute action and an optional can-execute predicate as an ICommand with a display
 * Text, and calls each only when the parameter is a T.
 */
using System;
using System.Windows.Input;

namespace HierarchyConverter.Wpf.Sample
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> onExecute;
        private Func<T, bool> onCanExecute;

        public DelegateCommand(string text, Action<T> onExecute, Func<T, bool> onCanExecute)
        {
            this.onCanExecute = onCanExecute;
            this.onExecute = onExecute;
            Text = text;
        }
        public string Text
        {
            get; set;
        }

        public bool CanExecute(object parameter)
        {
            // A null parameter, or one of another type, skips the predicate and reports true, so
            // the command stays enabled.
            if (onCanExecute != null && parameter is T)
            {
                return onCanExecute((T) parameter);
            }
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Does nothing when the parameter is null or is not a T.
            if (onExecute != null && parameter is T)
            {
                onExecute((T) parameter);
            }
        }
    }
}
