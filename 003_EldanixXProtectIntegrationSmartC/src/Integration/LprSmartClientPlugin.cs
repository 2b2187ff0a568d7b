/*
 * Defines the plug-in for the Smart Client. Init builds a single ObjectsFactory that the view item
 * and both side panels share, and hands the workspace that same view item instance. Close empties
 * the lists again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Integration
{
    /// <summary>
    ///     The plug-in definition that the Smart Client creates: the LPR view item, the black list
    ///     and master data side panels, and the workspace that shows them.
    /// </summary>
    public class LprSmartClientPlugin : PluginDefinition
    {
        /// <summary>
        /// The workspace also uses this id as its own.
        /// </summary>
        public static readonly Guid PluginId = new Guid("A6265281-5079-4FEC-BE5F-559CF2F34154");

        /// <summary>
        /// These stay empty until Init runs, so a read before Init or after Close gives empty
        /// lists.
        /// </summary>
        private List<ViewItemPlugin> viewItemPlugins = new List<ViewItemPlugin>();
        private List<SidePanelPlugin> sidePanelPlugins = new List<SidePanelPlugin>();
        private List<WorkSpacePlugin> workSpacePlugins = new List<WorkSpacePlugin>();

        public override Guid Id => PluginId;

        public override string Name => "Eldanix LPR";

        public override Image Icon => null;

        public override List<ViewItemPlugin> ViewItemPlugins => viewItemPlugins;

        public override List<SidePanelPlugin> SidePanelPlugins => sidePanelPlugins;

        public override List<WorkSpacePlugin> WorkSpacePlugins => workSpacePlugins;

        public override void Init()
        {
            // The factory reads the app settings once, in its constructor, for all the parts it
            // serves.
            var objectsFactory = new ObjectsFactory();
            var lprViewItemPlugin = new LprViewItemPlugin(objectsFactory);

            viewItemPlugins = new List<ViewItemPlugin> { lprViewItemPlugin };
            sidePanelPlugins = new List<SidePanelPlugin>
                               {
                                   new BlackListSidePanelPlugin(objectsFactory),
                                   new MasterDataSidePanelPlugin(objectsFactory)
                               };
            // The workspace gets the same view item plug-in that is in the list, not a new one.
            workSpacePlugins = new List<WorkSpacePlugin> { new LprWorkSpacePlugin(lprViewItemPlugin) };
        }

        public override void Close()
        {
            viewItemPlugins.Clear();
            sidePanelPlugins.Clear();
            workSpacePlugins.Clear();
        }
    }
}
