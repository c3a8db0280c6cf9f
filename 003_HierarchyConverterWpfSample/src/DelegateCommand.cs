/*
 * Wraps a typed execute delegate and an optional can-execute predicate as an ICommand, with a Text
 * label.
 */
using System;
using System.Windows.Input;

namespace HierarchyConverter.Wpf.Sample
{
    public class DelegateCommand<T> : ICommand
    {
        Action<T> onExecute = null;
        Func<T, bool> onCanExecute = null;

        public DelegateCommand(string text, Action<T> onExecute, Func<T, bool> onCanExecute)
        {
            this.onCanExecute = onCanExecute;
            this.onExecute = onExecute;
            Text = text;
        }

        public string Text { get; set; }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // A parameter that is not a T, including null, skips the predicate and reports true,
            // so such calls see the command as enabled.
            if (onCanExecute != null && parameter is T)
                return onCanExecute((T)parameter);
            return true;
        }

        private event EventHandler CanExecuteChangedEvent;
        public event EventHandler CanExecuteChanged
        {
            add { CanExecuteChangedEvent += value; }
            remove { CanExecuteChangedEvent -= value; }
        }

        public void Execute(object parameter)
        {
            // For non-T parameters, Execute silently does nothing.
            if (onExecute != null && parameter is T)
                onExecute((T)parameter);
        }

        #endregion
    }
}
