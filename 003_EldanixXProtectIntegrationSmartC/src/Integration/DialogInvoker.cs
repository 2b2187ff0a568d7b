using System.Windows.Forms;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Integration
{
    /// <summary>
    ///     Shows a WinForms dialog over the plug-in's control, on that control's UI thread.
    /// </summary>
    internal class DialogInvoker
    {
        private readonly CommonDialog dialog;
        private readonly IUIControl owner;

        public DialogInvoker(CommonDialog dialog, IUIControl owner)
        {
            this.dialog = dialog;
            this.owner = owner;
        }

        public DialogResult Invoke()
        {
            return owner.WpfUserControl.Dispatcher.Invoke(() => dialog.ShowDialog(owner as IWin32Window));
        }
    }
}
