using System.Windows.Controls;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    /// <summary>
    ///     A host control of the Smart Client around one of the plug-in's WPF views.
    /// </summary>
    public interface IUIControl
    {
        UserControl WpfUserControl { get; }
    }
}
