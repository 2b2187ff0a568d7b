/*
 * Smart Client side panel plugin that shows the black list manager in the plugin's workspace while
 * that workspace is in the Normal state. A single BlackListManagerViewModel, taken from the
 * ObjectsFactory at construction, is shared by every view this plugin generates. Init registers
 * the placement and initialises the view model. Close removes the placement and calls DeInit, so
 * the two calls are meant to run in pairs.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Eldanix.XProtectIntegration.SmartClientPlugin.View;
using Eldanix.XProtectIntegration.SmartClientPlugin.ViewModel;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Integration
{
    internal class BlackListSidePanelPlugin : SidePanelPlugin
    {
        private readonly List<SidePanelPlaceDefinition> sidePanelPlaceDefinitions =
            new List<SidePanelPlaceDefinition>();
        private readonly BlackListManagerViewModel blackListManagerViewModel;
        private readonly ObjectsFactory objectsFactory;

        public BlackListSidePanelPlugin(ObjectsFactory objectsFactory)
        {
            this.objectsFactory = objectsFactory;
            blackListManagerViewModel = objectsFactory.GetObject<BlackListManagerViewModel>();
        }

        /// <summary>
        /// Builds a new Guid from the same constant on every read, so the identifier never changes.
        /// </summary>
        public override Guid Id => new Guid("EC41997D-849A-74A5-849A-015D8A0E78F9");

        public override string Name => "Lpr Black List";

        public override List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions => sidePanelPlaceDefinitions;

        public override void Close()
        {
            sidePanelPlaceDefinitions.Clear();
            blackListManagerViewModel.DeInit();
        }

        public override SidePanelUserControl GenerateUserControl()
        {
            var pluginView = new BlackListManagerView
                             {
                                 DataContext = blackListManagerViewModel,
                             };

            var sideHost = objectsFactory.GetObject<SmartClientSidePanelHostUserControl>(pluginView);
            // Each generated host replaces the previous one as the control used for dialogs, so
            // dialogs attach to the most recently created panel.
            blackListManagerViewModel.SetUIControlForInvokingDialogs(sideHost);

            return sideHost;
        }

        public override void Init()
        {
            // The entry is appended, not replaced. Calling Init twice without a Close in between
            // leaves two identical placement entries.
            sidePanelPlaceDefinitions.Add(
                new SidePanelPlaceDefinition
                {
                    WorkSpaceId = LprSmartClientPlugin.PluginId,
                    WorkSpaceStates = new List<WorkSpaceState> { WorkSpaceState.Normal }
                }
            );

            blackListManagerViewModel.Init();
        }
    }
}
