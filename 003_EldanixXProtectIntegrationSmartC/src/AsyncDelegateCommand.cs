using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    /// <summary>
    ///     Runs its action off the UI thread, then asks the UI to query the commands' state again.
    /// </summary>
    internal class AsyncDelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public AsyncDelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute();
        }

        public void Execute(object parameter)
        {
            Task.Run(execute).ContinueWith(_ => CommandManager.InvalidateRequerySuggested(), TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
