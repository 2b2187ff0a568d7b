/*
 * Declares one internal event, RequestClose, with DialogResultEventArgs, for subscribers to
 * handle.
 */
using System;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    internal interface IRequestClose
    {
        event EventHandler<DialogResultEventArgs> RequestClose;
    }
}
