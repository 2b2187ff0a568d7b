/*
 * Setting keys and defaults shared by the service, the plug-ins and the clients, so every part
 * reads the same names.
 */
using System;

namespace Eldanix.XProtectIntegration.Common
{
    public static class Constants
    {
        /// <summary>
        /// In HTTP listener prefixes "+" binds all host names on that port, so these defaults
        /// accept requests on any address of the machine.
        /// </summary>
        public const string EldanixBaseUriDefault = "http://+:8989/eldanix";
        public const string FeedLocalAddressDefault = "http://+:10453/eldanix";

        /// <summary>
        /// These are key names under which values are looked up, not the values themselves.
        /// </summary>
        public const string DatabaseConnectionSettingName = "EldanixDatabaseConnection";
        public const string ManagementServiceAddressSettingName = "EldanixManagementServiceAddress";
        public const string FeedLocalAddressSettingName = "EldanixFeedLocalAddress";
        public const string MasterDataUriSettingName = "MasterDataUri";
        public const string ServerPluginWorkingFolderSettingName = "EldanixWorkingFolder";

        public const string CameraIdPropertyName = "milestonecamera";

        /// <summary>
        /// Used as the database file name when no connection setting gives another.
        /// </summary>
        public const string DefaultDatabaseName = "LprDatabase.sdf";

        public const string DatabaseUsageLimitSettingName = "DatabaseUsageLimit";

        public const string MasterDataUri = "http://www.vendor.example/milestone/masterdata.xlsx";

        /// <summary>
        /// Measured in seconds.
        /// </summary>
        public const int DefaultSubscriptionTimeoutSec = 20;

        /// <summary>
        /// The setting name states that its value is in megabytes.
        /// </summary>
        public const string WarningWhenSpaceLessThanSettingName = "WarningWhenSpaceLessThanMb";

        public const string EmailSmtpSettingName = "EmailSenderSmtp";
        public const string EmailPortSettingName = "EmailSenderPort";
        public const string EmailSettingName = "EmailSender";
        public const string EmailPasswordSettingName = "EmailSenderPassword";
        public const string EmailSslSettingName = "EmailSenderUseSsl";
        public const string EmailRecipientSettingName = "EmailRecipient";

        public const string AllowRemoveOldArchivesSettingName = "AllowRemoveOldArchives";

        /// <summary>
        /// Fixed identifiers; both must stay unchanged, or parts already registered under them
        /// won't be found.
        /// </summary>
        public static readonly Guid LprPluginDefinitionId = new Guid("FD2BB85A-B955-448f-BAA9-CC4DCE1494FA");
        public static readonly Guid LprBackgroundPluginId = new Guid("FD2BB95A-B955-448f-BAA9-CC5DCE1494FA");
    }
}
