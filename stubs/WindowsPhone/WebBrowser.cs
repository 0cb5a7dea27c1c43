// Stand-in for the Windows Phone 7 platform's WebBrowser control: it loads pages for real over
// HTTP (through the machine's proxy settings), keeping cookies and following redirects itself, and
// raises Navigating (which may cancel) for each URL, then Navigated and LoadCompleted for the page
// it stops on, on the UI thread. Nothing is drawn and no script runs.
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    using System;

    public class NavigatingEventArgs : CancelEventArgs
    {
        public NavigatingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class WebBrowser : Control
    {
        private readonly CookieContainer cookies = new CookieContainer();
        private string html;

        /// <summary>
        /// Kept but ignored in this stub, since no script ever runs; on the phone setting it true
        /// lets the page's JavaScript run.
        /// </summary>
        public bool IsScriptEnabled { get; set; }

        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationEventArgs> LoadCompleted;

        public void Navigate(Uri uri)
        {
            ThreadPool.QueueUserWorkItem(state => Load(uri));
        }

        public string SaveToString()
        {
            return html;
        }

        private void Load(Uri uri)
        {
            try
            {
                while (true)
                {
                    var navigating = new NavigatingEventArgs(uri);
                    Dispatcher.Invoke(() => { if (Navigating != null) Navigating(this, navigating); });
                    if (navigating.Cancel) return;

                    var request = (HttpWebRequest)WebRequest.Create(uri);
                    request.AllowAutoRedirect = false;
                    request.CookieContainer = cookies;
                    HttpWebResponse response;
                    try { response = (HttpWebResponse)request.GetResponse(); }
                    catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
                    using (response)
                    {
                        var location = response.Headers["Location"];
                        if ((int)response.StatusCode / 100 == 3 && location != null)
                        {
                            uri = new Uri(uri, location);
                            continue;
                        }
                        using (var reader = new StreamReader(response.GetResponseStream()))
                            html = reader.ReadToEnd();
                    }
                    var loaded = new NavigationEventArgs(null, uri);
                    Dispatcher.Invoke(() =>
                    {
                        if (Navigated != null) Navigated(this, loaded);
                        if (LoadCompleted != null) LoadCompleted(this, loaded);
                    });
                    return;
                }
            }
            catch (Exception e)
            {
                // A failed load is only written to the console in this stub, and no event is
                // raised, unlike the phone's control, which raises NavigationFailed.
                Console.Error.WriteLine("WebBrowser could not load " + uri + ": " + e.Message);
            }
        }
    }
}
