/*
 * Base for view models that raises property change and close-request events and runs actions on a
 * UI thread, either through the WPF dispatcher of the assigned UI control or through the
 * dispatcher of the thread that constructed the instance.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    internal abstract class ViewModelBase : INotifyPropertyChanged, IRequestClose
    {
        private readonly Thread mainThread;

        protected ViewModelBase()
        {
            // Captured at construction for RunFromMainThread, so instances must be built on a
            // thread that has a dispatcher.
            mainThread = Thread.CurrentThread;
            // A command parameter that is not a DialogResult arrives as null.
            RequestCloseCommand = new DelegateCommand(result => OnRequestClose(result as DialogResult?));
        }

        protected IUIControl UIControl { get; private set; }

        public void SetUIControlForInvokingDialogs(IUIControl control)
        {
            UIControl = control;
        }

        public void InvokeInUIThread(Action toInvoke)
        {
            if (UIControl == null || UIControl.WpfUserControl == null)
            {
                throw new InvalidOperationException("Cannot invoke in UI control thread because UI control is not set up");
            }

            // Dispatcher.Invoke blocks the caller until the action has finished on the UI thread.
            UIControl.WpfUserControl.Dispatcher.Invoke(toInvoke);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DialogResultEventArgs> RequestClose;

        public DelegateCommand RequestCloseCommand { get; private set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the handler first so an unsubscribe between the check and the call cannot
            // make it null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected virtual void OnRequestClose(DialogResult? result)
        {
            var handler = RequestClose;
            if (handler != null)
            {
                handler(this, new DialogResultEventArgs(result));
            }
        }

        protected void RunFromMainThread(Action action)
        {
            System.Windows.Threading.Dispatcher.FromThread(mainThread).Invoke(System.Windows.Threading.DispatcherPriority.Normal, action);
        }
    }
}
