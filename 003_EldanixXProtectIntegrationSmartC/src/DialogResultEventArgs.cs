/*
 * Carries a WinForms dialog result, or null for none, with IRequestClose's RequestClose event.
 */
using System;
using System.Windows.Forms;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    internal class DialogResultEventArgs : EventArgs
    {
        public DialogResult? Result { get; private set; }

        public DialogResultEventArgs(DialogResult? result)
        {
            Result = result;
        }
    }
}
