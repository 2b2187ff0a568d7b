/*
 * Sends log messages to the platform's EnvironmentManager, tagged with the short name of the type
 * that asked for the logger. Error methods pass true as the first flag and LogInfo passes false.
 */
using System;
using VideoOS.Platform;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    internal interface IEldanixLogger
    {
        void LogError(Exception ex);

        void LogError(string text, Exception ex);

        void LogError(string errorText);

        void LogInfo(string text);
    }

    internal class EldanixLogger : IEldanixLogger
    {
        private readonly string callerName;

        private EldanixLogger(string callerName)
        {
            this.callerName = callerName;
        }

        /// <summary>
        /// This is the only way to create a logger, because the constructor is private; the tag is
        /// Type.Name without its namespace.
        /// </summary>
        public static EldanixLogger GetLogger(Type callerType)
        {
            return new EldanixLogger(callerType.Name);
        }

        public void LogError(Exception ex)
        {
            EnvironmentManager.Instance.Log(true, callerName, ex.Message);
        }

        public void LogError(string errorText)
        {
            EnvironmentManager.Instance.Log(true, callerName, errorText);
        }

        public void LogError(string text, Exception ex)
        {
            // A null exception logs only the text followed by ". "; an exception adds only its
            // Message, never its stack trace.
            EnvironmentManager.Instance.Log(true, callerName, $"{text}. {(ex == null ? "" : ex.Message)}");
        }

        public void LogInfo(string text)
        {
            EnvironmentManager.Instance.Log(false, callerName, text);
        }
    }
}
