using System;
using System.Windows.Input;

namespace Workpapers.Next.Views.Base
{
    /// <summary>
    /// Base of the view models' commands: always executable unless CanExecute is overridden;
    /// WPF asks again whenever its command manager requeries.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);
    }
}
