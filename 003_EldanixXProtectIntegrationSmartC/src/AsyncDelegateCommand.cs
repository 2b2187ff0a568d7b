using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    /// <summary>
    ///     Runs its action off the UI thread, then asks the UI to query the commands' state again.
    /// </summary>
    internal class AsyncDelegateCommand : DelegateCommand
    {
        public AsyncDelegateCommand(Action execute, Func<bool> canExecute)
            : base(_ => Task.Run(execute).ContinueWith(task => CommandManager.InvalidateRequerySuggested(), TaskScheduler.FromCurrentSynchronizationContext()),
                   _ => canExecute())
        {
        }
    }
}
