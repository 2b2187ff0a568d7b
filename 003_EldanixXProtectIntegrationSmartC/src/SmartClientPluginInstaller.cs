/*
 * Runs as an installer step that, on commit, writes plugin settings into the SmartClient
 * executable's config file and then reserves a local HTTP URL through netsh. The config step finds
 * the client executable from a registry install path and adds or overwrites four appSettings keys,
 * one save per key.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Diagnostics;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class SmartClientPluginInstaller : Installer
    {
        private IContainer components;

        public SmartClientPluginInstaller()
        {
            InitializeComponent();
        }

        public override void Commit(IDictionary savedState)
        {
            // If writing the config throws, the exception leaves Commit before the URL is reserved
            // and before the base commit runs.
            AddPluginSettingsToSmartClientConfig();
            RegisterAddress();

            base.Commit(savedState);
        }

        public static void RegisterAddress()
        {
            var arguments = string.Format("http add urlacl url={0} user=Everyone", Constants.FeedLocalAddressDefault);
            // Starts netsh through the shell so the runas verb can ask for elevation, and blocks
            // until netsh exits.
            Process.Start(new ProcessStartInfo("netsh", arguments) { Verb = "runas", CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden, UseShellExecute = true }).WaitForExit();
        }

        private string GetSmartClientPath()
        {
            RegistryKey baseKey;
            // Picks the registry view that matches the OS bitness, so 64-bit Windows is read
            // through its 64-bit hive rather than the redirected 32-bit one.
            if (Environment.Is64BitOperatingSystem)
            {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            else
            {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            }

            // A missing key or value throws here, and the caller turns that into a path-not-found
            // error.
            var installationKey = baseKey.OpenSubKey(@"SOFTWARE\VideoOS\SmartClient\Installation");
            var installDir = installationKey.GetValue("InstallPath").ToString();
            if (installDir == null)
            {
                throw new Exception();
            }

            // The install path is concatenated as is, so it must end with a separator:
            // C:\Apps\Client\ yields C:\Apps\Client\Client.exe.
            return installDir + "Client.exe";
        }

        private void AddPluginSettingsToSmartClientConfig()
        {
            string smcPath;
            try
            {
                smcPath = GetSmartClientPath();
            }
            catch
            {
                throw new Exception("Cannot find Milestone SmartClient folder path");
            }

            try
            {
                // Each call opens, updates and saves the file on its own, so a failure partway
                // leaves the earlier keys written.
                AddOrUpdateAppSettings(smcPath, Constants.FeedLocalAddressSettingName, Constants.FeedLocalAddressDefault);
                AddOrUpdateAppSettings(smcPath, Constants.ManagementServiceAddressSettingName, Constants.EldanixBaseUriDefault);
                AddOrUpdateAppSettings(smcPath, Constants.MasterDataUriSettingName, "http://downloads.example/milestone/masterdata.xlsx");
                AddOrUpdateAppSettings(smcPath, Constants.WarningWhenSpaceLessThanSettingName, 5120.ToString());
            }
            catch
            {
                throw new Exception("Cannot modify app.config file for Milestone SmartClient");
            }
        }

        static void AddOrUpdateAppSettings(string exePath, string key, string value)
        {
            try
            {
                // Maps the executable path to the config file beside it, e.g. Client.exe to
                // Client.exe.config.
                var configFile = exePath + ".config";
                var fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = configFile;
                var appConfig = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                var settings = appConfig.AppSettings.Settings;
                // A missing key is added and an existing one has its value overwritten, so
                // repeated runs keep one entry per key.
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }

                // Saves only modified sections, then reloads appSettings so later reads in this
                // process see the new values.
                appConfig.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(appConfig.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
                Console.WriteLine("Error writing app settings");
                // Rethrows the original exception, which the caller wraps in a generic message.
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
