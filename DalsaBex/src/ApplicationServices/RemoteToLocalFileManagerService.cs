/*
 * Keeps local copies of a list of remote files up to date in isolated storage. Starting the
 * service walks Files once on a thread-pool thread and downloads each file whose last download is
 * older than its UpdatePeriodInHours, or whose cached copy is missing, while a network is
 * available. Downloads run one at a time, because the loop waits on an AutoResetEvent until each
 * asynchronous response has been handled. Each download goes to a new uniquely named file;
 * CoreSettings is then pointed at it, FileUpdated is raised and the previous cached file is
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Windows;
using System.IO;
using Microsoft.Phone.Net.NetworkInformation;
using System.Threading;

namespace DalsaBex.ApplicationServices
{
    public class RemoteToLocalFileManagerService : IApplicationService
    {
        private static readonly IsolatedStorageFile Store = IsolatedStorageFile.GetUserStoreForApplication();
        /// <summary>
        /// Guards the two settings writes that record a finished download, and the cancel flag set
        /// by StopService.
        /// </summary>
        private readonly object fileAccesLockObject = new object();

        public RemoteToLocalFileManagerService()
        {
            Files = new List<RemoteFileInfo>();
        }

        /// <summary>
        /// Files should be filled before StartService; the background pass enumerates this list,
        /// and a List&lt;T&gt; changed during enumeration throws, which would end the pass early.
        /// </summary>
        public List<RemoteFileInfo> Files { get; set; }

        /// <summary>
        /// Set by StopService and read, without the lock, after each download and inside the
        /// response callback.
        /// </summary>
        private bool CancelUpdate { get; set; }
        
        public void StartService(ApplicationServiceContext context)
        {
            // Call this simply to test whether CoreSettings needs initialising
            CoreSettings.Instance.RetrieveRemoteFileLastDownloaded("");

            // The whole update pass runs on a thread-pool thread, so StartService returns at once.
            ThreadPool.QueueUserWorkItem(UpdateAllFiles);
        }

        public void StopService()
        {
            lock (fileAccesLockObject)
            {
                CancelUpdate = true;
            }
        }

        public event EventHandler<ParameterEventArgs<RemoteFileInfo>> FileUpdated;

        /// <summary>
        /// Returns the first file whose Name matches, or null when none does.
        /// </summary>
        public RemoteFileInfo this[string name]
        {
            get
            {
                return Files.Where(f => f.Name == name).FirstOrDefault();
            }
        }

        private void UpdateAllFiles(object async)
        {
            // One Set per download releases the single WaitOne below, so the next file is not
            // started until the current one is finished.
            var waitForDownload = new AutoResetEvent(false);
            foreach (var remoteFile in Files)
            {
                var lastUpdate = CoreSettings.Instance.RetrieveRemoteFileLastDownloaded(remoteFile.Name);
                if (NetworkInterface.GetIsNetworkAvailable() && NetworkInterface.NetworkInterfaceType != NetworkInterfaceType.None)
                {
                    // Example: with UpdatePeriodInHours 24, a file last downloaded 30 hours ago is
                    // earlier than now minus 24 hours and is downloaded again, while one
                    // downloaded 2 hours ago is skipped unless its cached file is gone.
                    if (lastUpdate < DateTime.Now.AddHours(-remoteFile.UpdatePeriodInHours) || !Store.FileExists(remoteFile.CachedFile))
                    {
                        var fileToOpen = remoteFile.RemoteFileUri;
                        // Gives each request a distinct URL: "feed.xml" becomes "feed.xml?" plus a
                        // GUID, and "feed.xml?v=1" becomes "feed.xml?v=1&" plus a GUID.
                        if (remoteFile.MakeUnique)
                        {
                            if (fileToOpen.Contains("?")) fileToOpen += "&" + Guid.NewGuid();
                            else fileToOpen += "?" + Guid.NewGuid();
                        }


                        try
                        {
                            var request = WebRequest.Create(fileToOpen);
                            // Credentials are attached only when a Username is set; the Password
                            // is sent as stored.
                            if (!String.IsNullOrEmpty(remoteFile.Username))
                                request.Credentials = new NetworkCredential(remoteFile.Username, remoteFile.Password);
                            // remoteFile is passed as the async state so the callback handles the
                            // file of this iteration.
                            request.BeginGetResponse(result =>
                                                         {
                                                             try
                                                             {

                                                                 var returnedRemoteFileInfo = result.AsyncState as RemoteFileInfo;

                                                                 if (returnedRemoteFileInfo != null)
                                                                 {
                                                                     using (var response = request.EndGetResponse(result))
                                                                     {
                                                                         using (var remoteStream = response.GetResponseStream())
                                                                         {
                                                                             // Each new copy gets a fresh name, so it never
                                                                             // overwrites the file that readers may currently be
                                                                             // opening through CachedFile.
                                                                             var tempCachedFile = RemoteFileInfo.LocalFilePrefix +
                                                                                                  Guid.NewGuid() +
                                                                                                  returnedRemoteFileInfo.Name;

                                                                             using (var isolatedStorageFileStream = Store.OpenFile(tempCachedFile, FileMode.OpenOrCreate, FileAccess.Write))
                                                                             {
                                                                                 remoteStream.CopyToStream(isolatedStorageFileStream);
                                                                             }
                                                                             {
                                                                                 // The old path has to be read before the settings
                                                                                 // are changed, because afterwards CachedFile returns
                                                                                 // the new file.
                                                                                 var filePathToDelete =
                                                                                     returnedRemoteFileInfo.CachedFile;
                                                                                 lock (fileAccesLockObject)
                                                                                 {
                                                                                     CoreSettings.Instance.WriteLocalFilePathForRemoteFile(returnedRemoteFileInfo.RemoteFileUri,
                                                                                                                                           tempCachedFile);
                                                                                     CoreSettings.Instance.WriteRemoteFileLastDownloaded(returnedRemoteFileInfo.Name, DateTime.Now);
                                                                                 }
                                                                                 // On cancel the settings already point at the new
                                                                                 // file, but FileUpdated is not raised and the old
                                                                                 // file is not deleted.
                                                                                 if (CancelUpdate) return;

                                                                                 // FileUpdated is raised on the thread that runs the
                                                                                 // response callback, not on the UI thread.
                                                                                 FileUpdated.SafeRaise(this, returnedRemoteFileInfo);
                                                                                 if (Store.FileExists(filePathToDelete))
                                                                                     Store.DeleteFile(filePathToDelete);
                                                                             }
                                                                         }
                                                                     }
                                                                 }
                                                             }
                                                             catch
                                                             {
                                                             }
                                                             finally
                                                             {
                                                                 // Set runs even when the download fails, so the
                                                                 // waiting loop is always released.
                                                                 waitForDownload.Set();
                                                             }
                                                         }, remoteFile);
                            // This wait is skipped if BeginGetResponse itself throws, since the
                            // catch below handles that case and the loop moves on.
                            waitForDownload.WaitOne();
                            // A cancel also stops the pass before any remaining files are handled.
                            if (CancelUpdate) return;
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }
}
