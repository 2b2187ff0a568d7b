/*
 * Code-behind for a WPF user control that only builds its XAML-defined content when constructed.
 */
using System.Windows.Controls;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.View
{
    public partial class BlackListManagerView : UserControl
    {
        public BlackListManagerView()
        {
            InitializeComponent();
        }
    }
}
