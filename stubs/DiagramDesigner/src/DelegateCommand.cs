// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
// The view models use no WPF types, so they also load where WPF is absent (Mono).
using System;
using System.Windows.Input;

namespace DiagramDesigner
{
    /// <summary>
    /// A command that is always enabled and runs an action with its parameter.
    /// </summary>
    internal class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
