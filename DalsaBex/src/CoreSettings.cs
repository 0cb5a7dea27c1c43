/*
 * Singleton settings store for the file-cache bookkeeping, built on ApplicationSettings'
 * WriteSetting and RetrieveSetting. A remote file's local path is stored under "CoreSettings_"
 * plus the remote URI, and its last download time under "CoreSettings_LastUpdated_" plus the key
 * that callers pass in. The static constructor creates the single Instance before first use.
 */
using System;
using System.Collections.Generic;

namespace DalsaBex
{
    public class CoreSettings : ApplicationSettings
    {
        private const string CoreSettingsKeyPrefix = "CoreSettings_";
        private const string LastUpdatedKeyPrefix = "LastUpdated_";

        private const string ApplicationExceptionKey = CoreSettingsKeyPrefix + "ApplicationException_";
        /// <summary>
        /// ApplicationExceptionKey already begins with the prefix, so these keys contain it twice,
        /// for example "CoreSettings_CoreSettings_ApplicationException_Message".
        /// </summary>
        private const string ExceptionMessageKey = CoreSettingsKeyPrefix + ApplicationExceptionKey + "Message";
        private const string ExceptionStackKey = CoreSettingsKeyPrefix + ApplicationExceptionKey + "Stack";


        public static CoreSettings Instance { get; private set; }

        static CoreSettings()
        {
            Instance = new CoreSettings();
        }

        public void WriteLocalFilePathForRemoteFile(string remoteFilePath, string localFilePath)
        {
            WriteSetting(CoreSettingsKeyPrefix + remoteFilePath, localFilePath);
        }
        public string RetrieveLocalFilePathForRemoteFile(string remoteFilePath)
        {
            return RetrieveSetting<string>(CoreSettingsKeyPrefix + remoteFilePath);
        }
        /// <summary>
        /// The download code passes a file's Name here rather than its URI, so last-download times
        /// are keyed by Name.
        /// </summary>
        public void WriteRemoteFileLastDownloaded(string remoteFilePath, DateTime updated)
        {
            WriteSetting(CoreSettingsKeyPrefix + LastUpdatedKeyPrefix + remoteFilePath, updated);
        }
        public DateTime RetrieveRemoteFileLastDownloaded(string remoteFilePath)
        {
            return RetrieveSetting<DateTime>(CoreSettingsKeyPrefix + LastUpdatedKeyPrefix + remoteFilePath);
        }

        public void LogException(Exception ex)
        {
        }

        public void LookForLoggedException()
        {
        }
    }
}
