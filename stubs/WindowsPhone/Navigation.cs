// Stand-in for the Windows Phone 7 platform: the root frame and its pages. Navigate resolves
// "/Assembly;component/Folder/Page.xaml?query" (or an app-relative "/Folder/Page.xaml") to the page
// class of that name, keeps the back stack of page instances and raises Loaded, on the UI thread.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; private set; }
        public Uri Uri { get; private set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public sealed class NavigationContext
    {
        public NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class JournalEntry
    {
        internal JournalEntry(Uri source, Page page)
        {
            Source = source;
            Page = page;
        }

        public Uri Source { get; private set; }
        internal Page Page { get; private set; }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
    }

    public class Frame : ContentControl
    {
        internal readonly Stack<JournalEntry> Journal = new Stack<JournalEntry>();

        public Uri CurrentSource { get; private set; }

        public bool CanGoBack
        {
            get { return Journal.Count > 0; }
        }

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Go(source, null));
            return true;
        }

        public void GoBack()
        {
            // With an empty journal this does nothing in this stub, whereas the platform's GoBack
            // throws InvalidOperationException when there is no entry to go back to.
            Dispatcher.BeginInvoke(() => { if (Journal.Count > 0) Go(Journal.Peek().Source, Journal.Peek()); });
        }

        private void Go(Uri uri, JournalEntry back)
        {
            var old = Content as Page;
            if (old != null)
            {
                var navigating = new NavigatingCancelEventArgs(uri);
                old.OnNavigatingFrom(navigating);
                if (navigating.Cancel) return;
            }
            var page = back != null ? back.Page : CreatePage(uri);
            if (old != null)
                old.OnNavigatedFrom(new NavigationEventArgs(page, uri));
            if (back != null) Journal.Pop();
            else if (old != null) Journal.Push(new JournalEntry(CurrentSource, old));

            var parts = uri.OriginalString.Split(new[] { '?' }, 2);
            var query = new Dictionary<string, string>();
            if (parts.Length > 1)
                foreach (var pair in parts[1].Split('&').Where(p => p.Length > 0))
                {
                    var keyValue = pair.Split(new[] { '=' }, 2);
                    query[HttpUtility.UrlDecode(keyValue[0])] = keyValue.Length > 1 ? HttpUtility.UrlDecode(keyValue[1]) : string.Empty;
                }
            page.NavigationContext = new NavigationContext(query);
            Content = page;
            CurrentSource = uri;
            page.OnNavigatedTo(new NavigationEventArgs(page, uri));
            Dispatcher.BeginInvoke(page.RaiseLoaded);
        }

        private static Page CreatePage(Uri uri)
        {
            // The page is found by the class whose name matches the file name, and the first such
            // type in the assembly wins in this stub; the phone instead loads the XAML file at
            // that path and creates the class that file names.
            var path = uri.OriginalString.Split('?')[0];
            var component = path.IndexOf(";component/", StringComparison.Ordinal);
            Assembly assembly;
            if (component >= 0)
            {
                var name = path.Substring(1, component - 1);
                assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.Load(name);
            }
            else
            {
                assembly = Application.Current.GetType().Assembly;
                if (assembly == typeof(Application).Assembly) assembly = Assembly.GetEntryAssembly();
            }
            var pageName = Path.GetFileNameWithoutExtension(path);
            var type = assembly.GetTypes().FirstOrDefault(t => t.Name == pageName && typeof(Page).IsAssignableFrom(t));
            if (type == null) throw new InvalidOperationException("No page for " + uri);
            return (Page)Activator.CreateInstance(type);
        }
    }
}

namespace Microsoft.Phone.Controls
{
    using System;
    using System.Windows.Controls;

    public class PhoneApplicationFrame : Frame
    {
        public IEnumerable<JournalEntry> BackStack
        {
            get { return Journal.ToArray(); }
        }

        public JournalEntry RemoveBackEntry()
        {
            return Journal.Count > 0 ? Journal.Pop() : null;
        }

        /// <summary>The host's back key: the page may cancel, else the frame goes back.</summary>
        public void PressBackKey()
        {
            Dispatcher.BeginInvoke(() =>
            {
                var page = Content as PhoneApplicationPage;
                var e = new CancelEventArgs();
                if (page != null) page.OnBackKeyPress(e);
                // On the first page nothing happens here in this stub, while on the phone an
                // uncancelled back key press with no back entry closes the app.
                if (!e.Cancel && CanGoBack) GoBack();
            });
        }
    }

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        protected internal virtual void OnBackKeyPress(CancelEventArgs e) { }
    }

    public class Panorama : ItemsControl
    {
        public object DefaultItem { get; set; }
    }

    public class Pivot : ItemsControl
    {
        public object SelectedItem { get; set; }
    }
}
