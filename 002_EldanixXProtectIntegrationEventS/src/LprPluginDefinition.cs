/*
 * Declares the LPR plugin to the VideoOS platform, reporting its Id, name, no icon, and the
 * assembly's version read once in the static constructor. The background plugin list stays null
 * until Init, which creates a single LprBackgroundPlugin.
 */
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;
using System.Reflection;
using VideoOS.Platform.Background;
using System;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    public class LprPluginDefinition : PluginDefinition
    {
        List<BackgroundPlugin> backgroundPlugins;
        static readonly string version;

        static LprPluginDefinition()
        {
            Assembly assembly = Assembly.GetAssembly(typeof(LprPluginDefinition));
            version = assembly.GetName().Version.ToString();
        }

        public override List<BackgroundPlugin> BackgroundPlugins => backgroundPlugins;

        public override Image Icon => null;

        public override string VersionString => version;

        public override Guid Id => Constants.LprPluginDefinitionId;

        public override string Name => "Eldanix Lpr plugin";

        public override void Init()
        {
            backgroundPlugins = new List<BackgroundPlugin>() { new LprBackgroundPlugin() };
        }
    }
}
