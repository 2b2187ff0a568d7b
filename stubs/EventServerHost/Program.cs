/*
 * Plain stand-in for the video management system's Event Server, doing the host's part and no
 * more: it creates the plug-in definition, calls Init(), then Init() on each background plug-in
 * that targets the Service environment, waits for Enter or the end of input, then calls Close() on
 * them and on the definition. The plug-in's settings and the cameras are in EventServerHost.exe.config.
 */
using System;
using System.Linq;
using Eldanix.XProtectIntegration.EventServerPlugin;
using VideoOS.Platform;

namespace EventServerHost
{
    static class Program
    {
        static void Main()
        {
            var definition = new LprPluginDefinition();
            definition.Init();
            var plugins = definition.BackgroundPlugins
                .Where(plugin => plugin.TargetEnvironments.Contains(EnvironmentType.Service))
                .ToList();
            plugins.ForEach(plugin => plugin.Init());

            Console.WriteLine("{0} {1} started; press Enter to stop.", definition.Name, definition.VersionString);
            Console.ReadLine();

            plugins.ForEach(plugin => plugin.Close());
            definition.Close();
        }
    }
}
