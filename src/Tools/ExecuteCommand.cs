using System;
using System.Windows.Input;

namespace Tools
{
    /// <summary>
    /// A command that runs the given action when the given predicate allows it.
    /// </summary>
    public class ExecuteCommand : ICommand
    {
        private readonly Action<object> _Execute;
        private readonly Predicate<object> _CanExecute;

        public event EventHandler CanExecuteChanged;

        public ExecuteCommand(Action<object> Execute, Predicate<object> CanExecute)
        {
            _Execute = Execute;
            _CanExecute = CanExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _CanExecute?.Invoke(parameter) ?? true;
        }

        public void Execute(object parameter)
        {
            _Execute(parameter);
        }
    }
}
