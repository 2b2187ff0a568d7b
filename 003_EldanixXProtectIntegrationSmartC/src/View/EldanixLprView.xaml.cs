/*
 * Code-behind of the LPR view; LprViewItemManager sets its data context.
 */
using System.Windows.Controls;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.View
{
    public partial class EldanixLprView : UserControl
    {
        public EldanixLprView()
        {
            InitializeComponent();
        }
    }
}
