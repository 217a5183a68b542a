/*
 * Wraps an execute delegate and an optional predicate as a WPF ICommand. Nothing raises
 * CanExecuteChanged on its own, so the owner calls RaiseCanExecuteChanged whenever the predicate's
 * answer may have changed.
 */
using System;
using System.Windows.Input;

namespace CalsaVel.Vegas.VegasControls
{
    /// <summary>
    /// ICommand over a delegate; CanExecute is true when no predicate is given.
    /// </summary>
    public class GenericCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public GenericCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        /// <summary>
        /// A null execute delegate makes Execute do nothing rather than throw.
        /// </summary>
        public void Execute(object parameter) => _execute?.Invoke(parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
