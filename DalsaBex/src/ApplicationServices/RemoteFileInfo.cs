/*
 * Describes one remote file that the app keeps a local copy of in isolated storage, with an
 * optional fallback copy packaged with the app. The path of the local copy is not stored on this
 * object but looked up through CoreSettings by RemoteFileUri, so it changes as soon as the
 * download service records a new copy. OpenFileStream returns the cached copy when it exists,
 * otherwise the packaged resource, otherwise null.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Windows;
using Microsoft.Phone.Net.NetworkInformation;

namespace DalsaBex.ApplicationServices
{
    [DataContract]
    public class RemoteFileInfo
    {
        private static readonly IsolatedStorageFile Store = IsolatedStorageFile.GetUserStoreForApplication();
        /// <summary>
        /// The download service starts every cached file name with this prefix, followed by a GUID
        /// and the file's Name.
        /// </summary>
        public const string LocalFilePrefix = "__Cached__";
        
        [DataMember]
        public string PackagedFilePath { get; set; }
        [DataMember]
        public string RemoteFileUri { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int UpdatePeriodInHours { get; set; }
        [DataMember]
        public bool MakeUnique { get; set; }
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public string Password { get; set; }
        /// <summary>
        /// Left out of serialization because the value is read from settings on every access and so
        /// always reflects the latest download.
        /// </summary>
        [IgnoreDataMember]
        public string CachedFile
        {
            get
            {
                return CoreSettings.Instance.RetrieveLocalFilePathForRemoteFile(RemoteFileUri);
            }
        }

        public Stream OpenFileStream()
        {
            if (!String.IsNullOrEmpty(CachedFile) && Store.FileExists(CachedFile))
                return Store.OpenFile(CachedFile, FileMode.Open, FileAccess.Read);
            if (String.IsNullOrEmpty(PackagedFilePath))
                return null;
            // PackagedFilePath is treated as a URI relative to the application package.
            return Application.GetResourceStream(new Uri(PackagedFilePath, UriKind.Relative)).Stream;
        }
        public void DeleteCachedFile()
        {
            if (Store.FileExists(CachedFile))
                Store.DeleteFile(CachedFile);
            // Resetting the last-download time to DateTime.MinValue makes the next update pass
            // treat this file as stale; this time is keyed by Name, while the cached path is keyed
            // by RemoteFileUri and is left in settings.
            CoreSettings.Instance.WriteRemoteFileLastDownloaded(Name, DateTime.MinValue);
        }
    }
}
