using VideoOS.Platform.Client;
using Eldanix.XProtectIntegration.SmartClientPlugin.View;
using Eldanix.XProtectIntegration.SmartClientPlugin.ViewModel;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Integration
{
    internal class LprViewItemManager : ViewItemManager
    {
        private readonly ObjectsFactory objectsFactory;

        public LprViewItemManager(ObjectsFactory objectsFactory)
        {
            this.objectsFactory = objectsFactory;
        }

        /// <summary>
        ///     The LPR view in its host control; its view model starts with the control and stops
        ///     when the Smart Client disposes it.
        /// </summary>
        public override ViewItemUserControl GenerateViewItemUserControl()
        {
            var viewModel = objectsFactory.GetObject<EldanixLprViewModel>();
            var pluginView = new EldanixLprView
                             {
                                 DataContext = viewModel
                             };

            var host = objectsFactory.GetObject<SmartClientHostUserControl>(pluginView, false);
            viewModel.SetUIControlForInvokingDialogs(host);
            viewModel.Init();
            host.Disposed += (sender, args) => viewModel.DeInit();

            return host;
        }
    }
}
