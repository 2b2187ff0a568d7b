/*
 * Code-behind of the master data view, which does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.View
{
    public partial class MasterDataManagerView : UserControl
    {
        public MasterDataManagerView()
        {
            InitializeComponent();
        }
    }
}
