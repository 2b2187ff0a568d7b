using System;
using VideoOS.Platform.Client;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Integration
{
    /// <summary>
    ///     The plug-in's workspace, which the side panels are placed in, showing the LPR view item.
    /// </summary>
    internal class LprWorkSpacePlugin : WorkSpacePlugin
    {
        private readonly ViewItemPlugin lprViewItemPlugin;

        public LprWorkSpacePlugin(ViewItemPlugin lprViewItemPlugin)
        {
            this.lprViewItemPlugin = lprViewItemPlugin;
        }

        public override Guid Id => LprSmartClientPlugin.PluginId;

        public override string Name => "Eldanix LPR";

        public override void Init()
        {
            ViewItemPlugins.Clear();
            ViewItemPlugins.Add(lprViewItemPlugin);
        }

        public override void Close()
        {
            ViewItemPlugins.Clear();
        }
    }
}
