/*
 * Installs the plugin into an existing Windows event server service. Install checks the SMTP
 * settings given as installer parameters and records them in the saved state. Commit then stops
 * the service, writes the plugin and email keys into its executable's .config file, restarts it,
 * grants Network Service full control of the install folder and reserves the HTTP URL with netsh.
 * Email keys are written only when Install stored "email" as "true". Uninstall stops the service
 * beforehand, ignoring errors, and both uninstall and rollback start it again.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows;
using System.Management;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    [System.ComponentModel.RunInstaller(true)]
    public class EventServerPluginInstaller : Installer
    {
        /// <summary>
        /// The same name is used for ServiceController and for the WMI lookup of the executable
        /// path.
        /// </summary>
        const string EventServiceName = "MilestoneEventServerService";

        private System.ComponentModel.IContainer components;

        public EventServerPluginInstaller()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            // Any bad or missing parameter, including a missing HOSTPORT that fails in Split,
            // turns email off instead of failing the install.
            try
            {
                ReadInputSettings(stateSaver);
                // ReadInputSettings adds its keys only after every check passes, so the saved
                // state never holds part of the email settings.
                stateSaver.Add("email", "true");
            }
            catch (Exception e)
            {
                MessageBox.Show("Email settings will not be used. " + e.Message, "Wrong Email settings", MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                stateSaver.Add("email", "false");
            }
        }

        public static void RegisterAddress()    // netsh http add urlacl url=http://+:8989/eldanix user=Everyone
        {
            string arg = string.Format("http add urlacl url={0} user=Everyone",
                    Constants.EldanixBaseUriDefault);

            // The "runas" verb needs UseShellExecute set to true to ask for elevation. The exit
            // code is not checked, so a failed reservation does not fail the commit.
            Process.Start(new ProcessStartInfo("netsh", arg)
                          {
                              Verb = "runas",
                              CreateNoWindow = true,
                              WindowStyle = ProcessWindowStyle.Hidden,
                              UseShellExecute = true
                          }).WaitForExit();
        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            try
            {
                // Errors are swallowed so that a stopped or missing service does not block
                // uninstall.
                StopEventServer();
            }
            catch {}

            base.OnBeforeUninstall(savedState);
        }

        protected override void OnAfterUninstall(IDictionary savedState)
        {
            base.OnAfterUninstall(savedState);

            try
            {
                StartEventServer();
            }
            catch { }
        }

        public override void Commit(IDictionary savedState)
        {
            string workingFolder = Context.Parameters["targetdir"].Trim();

            // The service is stopped before its config is written and started afterwards, so it
            // reads the new settings when it starts; an exception in any step here aborts the
            // commit.
            StopEventServer();

            AddPluginSettingsToEventServerConfig(workingFolder, savedState);

            StartEventServer();

            SetupPermissionsForFolderWithDatabase(workingFolder);

            RegisterAddress();

            base.Commit(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            // Commit may have stopped the service before it failed, so rollback starts it again.
            base.Rollback(savedState);
            StartEventServer();
        }      

        private void StopEventServer()
        {
            var service = new ServiceController(EventServiceName);

            // Only a Running service is stopped; other states, such as StartPending, are left as
            // they are.
            if (service.Status == ServiceControllerStatus.Running)
            {
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(5));

                if (service.Status != ServiceControllerStatus.Stopped)
                    throw new Exception("Cannot stop EventServer");
            }
        }

        private void StartEventServer()
        {
            var service = new ServiceController(EventServiceName);

            // Start is requested only from Stopped and is not awaited, so the installer can finish
            // before the service is running.
            if (service.Status == ServiceControllerStatus.Stopped)
                service.Start();
        }

        private void AddPluginSettingsToEventServerConfig(string workingFolder, IDictionary savedState)
        {
            string serverPath;

            try
            {
                serverPath = GetEventServicePath();
            }
            catch (Exception)
            {
                throw new Exception("Cannot find Milestone Event Server folder path");
            }

            try
            {
                // The {0} is written literally, because AddOrUpdateAppSettings does no formatting.
                AddOrUpdateAppSettings(serverPath, Constants.DatabaseConnectionSettingName, "Data Source={0};Max Database Size=3500;Persist Security Info=False;");
                AddOrUpdateAppSettings(serverPath, Constants.DatabaseUsageLimitSettingName, "80");
                AddOrUpdateAppSettings(serverPath, Constants.ServerPluginWorkingFolderSettingName, workingFolder);
                AddOrUpdateAppSettings(serverPath, Constants.ManagementServiceAddressSettingName, Constants.EldanixBaseUriDefault);
                AddOrUpdateAppSettings(serverPath, Constants.AllowRemoveOldArchivesSettingName, "true");
                
                // Port is stored as an int and useSsl as a bool, so the config gets text such as
                // "587" and "True".
                if (String.Equals(savedState["email"].ToString(), "true", StringComparison.InvariantCultureIgnoreCase))
                {
                    AddOrUpdateAppSettings(serverPath, Constants.EmailSmtpSettingName, savedState["host"].ToString());
                    AddOrUpdateAppSettings(serverPath, Constants.EmailPortSettingName, savedState["port"].ToString());
                    AddOrUpdateAppSettings(serverPath, Constants.EmailSettingName, savedState["from"].ToString());
                    AddOrUpdateAppSettings(serverPath, Constants.EmailPasswordSettingName, savedState["fromPassword"].ToString());
                    AddOrUpdateAppSettings(serverPath, Constants.EmailSslSettingName, savedState["useSsl"].ToString());
                    AddOrUpdateAppSettings(serverPath, Constants.EmailRecipientSettingName, savedState["toEmail"].ToString());
                }
            }
            catch (Exception)
            {
                // The inner exception is replaced by a fixed message, so the cause of a config
                // write failure is not passed on.
                throw new Exception("Cannot modify app.config file for Milestone Event Server");
            }
        }

        private void ReadInputSettings(IDictionary savedState)
        {
            string hostAndPort = Context.Parameters["HOSTPORT"];

            // "host:25" splits into two parts; a value with no colon, or with more than one, is
            // rejected.
            string[] parts = hostAndPort.Split(':');

            int port;

            if (parts.Length != 2 || !int.TryParse(parts[1], out port))
            {
                throw new InvalidOperationException("Wrong format for Smtp host and port values. The format must be 'Host:Port'");
            }

            // Any integer of 1 or more is accepted; there is no upper limit.
            if (port < 1)
                throw new InvalidOperationException("Invalid value for Port property");

            string host = parts[0];
            if (string.IsNullOrWhiteSpace(host))
                throw new InvalidOperationException("Invalid value for Host property");

            string from = Context.Parameters["FROMEMAIL"];
            if (string.IsNullOrWhiteSpace(from))
                throw new InvalidOperationException("Invalid value for From property");

            string fromPassword = Context.Parameters["FROMPASSWORD"];
            if (string.IsNullOrWhiteSpace(fromPassword))
                throw new InvalidOperationException("Invalid value for Password property");

            bool useSsl;
            // Only text that bool.TryParse accepts, "true" or "false" in any case, passes; "1" or
            // "yes" is rejected.
            if (!bool.TryParse(Context.Parameters["USESSL"], out useSsl))
                throw new InvalidOperationException("Invalid value for Use SSL property");

            string toEmail = Context.Parameters["TOEMAIL"];
            if (string.IsNullOrWhiteSpace(toEmail))
                throw new InvalidOperationException("Invalid value for Destination email property");

            savedState.Add("host", host);
            savedState.Add("port", port);
            savedState.Add("from", from);
            savedState.Add("fromPassword", fromPassword);
            savedState.Add("toEmail", toEmail);
            savedState.Add("useSsl", useSsl);
        }

        private string GetEventServicePath()
        {
            string searchQuery = string.Format("SELECT PathName FROM Win32_Service WHERE Name = '{0}'", EventServiceName);

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(searchQuery))
            {
                foreach (ManagementObject service in searcher.Get())
                {
                    // Returns the first match's PathName with every double quote removed, so a
                    // quoted executable path can be used directly as a file path.
                    return service["PathName"].ToString().Replace("\"", "");
                }
            }

            // Reached only when WMI finds no service with that name; the caller replaces this with
            // a descriptive message.
            throw new Exception();  // cannot find service folder path
        }

        private static void AddOrUpdateAppSettings(string exePath, string key, string value)
        {
            try
            {
                // The service executable path plus ".config" is the file .NET reads for that
                // executable's appSettings.
                string exeConfigFilename = exePath + ".config";

                var configFileMap = new ExeConfigurationFileMap { ExeConfigFilename = exeConfigFilename };
                
                // The file is reopened and saved once for each key; Modified writes only the
                // entries that changed.
                var configManager = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
                var settings = configManager.AppSettings.Settings;

                if (settings[key] == null) // Value is missing
                {
                    settings.Add(key, value);
                }
                else                       // Value exist -> update it with new value
                {
                    settings[key].Value = value;
                }

                configManager.Save(ConfigurationSaveMode.Modified);
                // This clears only the installer process's own cached section; the service sees
                // the new values after it restarts.
                ConfigurationManager.RefreshSection(configManager.AppSettings.SectionInformation.Name);

            }
            catch (ConfigurationErrorsException)
            {
                Console.WriteLine("Error writing app settings");
                throw;
            }
        }

        private void SetupPermissionsForFolderWithDatabase(string folderPath)
        {
            try
            {
                var networkService = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);

                var folderInfo = new DirectoryInfo(folderPath);
                DirectorySecurity folderSecurity = folderInfo.GetAccessControl();

                // Container and object inheritance extend the full-control grant to subfolders and
                // to files created in the folder later.
                folderSecurity.AddAccessRule(new FileSystemAccessRule(networkService, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit|InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                folderInfo.SetAccessControl(folderSecurity);
            }
            catch (Exception)
            {
                throw new Exception("Cannot setup network permissions for Eldanix database folder");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is created in InitializeComponent and released only on an explicit
            // dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
