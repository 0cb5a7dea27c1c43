// Stand-in for the Windows Phone 7 platform (Silverlight): the application object with the phone's
// theme resources, its root visual and lifetime objects, and the host's Start and Exit.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media;
using System.Windows.Resources;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary
            {
                { "PhoneAccentBrush", new SolidColorBrush(Color.FromArgb(255, 27, 161, 226)) },
                { "PhoneDarkThemeVisibility", Visibility.Visible }
            };
            ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }

        /// <summary>Reads a file of the app's folder ("/Folder/File" or "/Assembly;component/Folder/File").</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var path = uriResource.OriginalString.TrimStart('/');
            var component = path.IndexOf(";component/", StringComparison.Ordinal);
            if (component >= 0) path = path.Substring(component + ";component/".Length);
            path = Path.Combine(AppContext.BaseDirectory, path);
            return File.Exists(path) ? new StreamResourceInfo(File.OpenRead(path)) : null;
        }

        /// <summary>The host starts the app: its lifetime objects start, on the UI thread.</summary>
        public void Start()
        {
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                foreach (var service in Lifetime<IApplicationService>()) service.StartService(new ApplicationServiceContext());
                foreach (var aware in Lifetime<IApplicationLifetimeAware>()) aware.Starting();
                foreach (var aware in Lifetime<IApplicationLifetimeAware>()) aware.Started();
            });
        }

        /// <summary>The host ends the app: its lifetime objects stop, on the UI thread, and its settings are saved.</summary>
        public void Exit()
        {
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                foreach (var aware in Lifetime<IApplicationLifetimeAware>()) aware.Exiting();
                foreach (var aware in Lifetime<IApplicationLifetimeAware>()) aware.Exited();
                foreach (var service in Lifetime<IApplicationService>()) service.StopService();
                IsolatedStorageSettings.ApplicationSettings.Save();
            });
        }

        private List<T> Lifetime<T>()
        {
            var found = new List<T>();
            foreach (var item in ApplicationLifetimeObjects)
                if (item is T) found.Add((T)item);
            return found;
        }
    }

    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }

    public interface IApplicationLifetimeAware
    {
        void Starting();
        void Started();
        void Exiting();
        void Exited();
    }

    public class ApplicationServiceContext
    {
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}
