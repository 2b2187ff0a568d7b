/*
 * Smart Client side panel plugin that shows master data management in the plugin's workspace while
 * that workspace is in the Setup state. It follows the same pattern as the black list panel. One
 * MasterDataManagerViewModel from the ObjectsFactory is shared by all generated views. Init adds
 * the placement and initialises the view model, and Close clears the placement and calls DeInit.
 * The view model is initialised with a master data URI read from the application configuration.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Eldanix.XProtectIntegration.Common;
using Eldanix.XProtectIntegration.SmartClientPlugin.View;
using Eldanix.XProtectIntegration.SmartClientPlugin.ViewModel;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Integration
{
    internal class MasterDataSidePanelPlugin : SidePanelPlugin
    {
        private readonly List<SidePanelPlaceDefinition> sidePanelPlaceDefinitions = new List<SidePanelPlaceDefinition>();
        private readonly MasterDataManagerViewModel masterDataManagerViewModel;
        private readonly ObjectsFactory objectsFactory;

        public MasterDataSidePanelPlugin(ObjectsFactory objectsFactory)
        {
            this.objectsFactory = objectsFactory;
            masterDataManagerViewModel = objectsFactory.GetObject<MasterDataManagerViewModel>();
        }

        public override Guid Id => new Guid("EC41997D-849A-74A5-849A-015D8AAE78F9");

        public override string Name => "Lpr Master Data Management";

        public override List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions => sidePanelPlaceDefinitions;

        public override void Close()
        {
            sidePanelPlaceDefinitions.Clear();
            masterDataManagerViewModel.DeInit();
        }

        public override SidePanelUserControl GenerateUserControl()
        {
            var pluginView = new MasterDataManagerView
                             {
                                 DataContext = masterDataManagerViewModel
                             };

            // The host wraps the WPF view for the side panel and becomes the parent control for
            // dialogs the view model opens.
            var sideHost = objectsFactory.GetObject<SmartClientSidePanelHostUserControl>(pluginView);
            masterDataManagerViewModel.SetUIControlForInvokingDialogs(sideHost);

            return sideHost;
        }

        public override void Init()
        {
            sidePanelPlaceDefinitions.Add(new SidePanelPlaceDefinition
                                          {
                                              WorkSpaceId = LprSmartClientPlugin.PluginId,
                                              WorkSpaceStates = new List<WorkSpaceState> { WorkSpaceState.Setup }
                                          });

            // AppSettings returns null when the key is absent, so in that case Init receives null
            // instead of an error being raised here.
            var masterDataFileUri = ConfigurationManager.AppSettings[Constants.MasterDataUriSettingName];
            masterDataManagerViewModel.Init(masterDataFileUri);
        }
    }
}
