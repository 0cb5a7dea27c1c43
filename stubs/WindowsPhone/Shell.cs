// Stand-in for the Windows Phone 7 platform (Microsoft.Phone.Shell): the application bar, the
// system tray's progress indicator and the live tile's schedule, as plain objects that keep what
// they are given.
using System;
using System.Collections;
using System.Windows;

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode { Default, Minimized }

    public interface IApplicationBarMenuItem
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
        bool IsVisible { get; set; }
        ApplicationBarMode Mode { get; set; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public ApplicationBar()
        {
            // These ArrayLists take any number and any kind of item in this stub; the phone's
            // application bar allows at most four icon buttons.
            Buttons = new ArrayList();
            MenuItems = new ArrayList();
            IsVisible = true;
        }

        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
        public bool IsVisible { get; set; }
        public ApplicationBarMode Mode { get; set; }
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
            IsEnabled = true;
        }

        public string Text { get; set; }
        public bool IsEnabled { get; set; }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
    }

    public class ProgressIndicator : DependencyObject
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(ProgressIndicator), null);
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressIndicator), null);
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ProgressIndicator), null);

        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
    }

    public static class SystemTray
    {
        private static readonly DependencyProperty ProgressIndicatorProperty = DependencyProperty.Register("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);

        /// <summary>The indicator of the whole app, if one was set.</summary>
        public static ProgressIndicator ProgressIndicator { get; set; }

        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator)
        {
            element.SetValue(ProgressIndicatorProperty, progressIndicator);
        }

        public static ProgressIndicator GetProgressIndicator(DependencyObject element)
        {
            return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty);
        }
    }

    public enum UpdateRecurrence { Onetime, Interval }

    public enum UpdateInterval { EveryHour, EveryDay, EveryWeek, EveryMonth }

    /// <summary>Keeps what it is asked to schedule; the last started one stands in Started.</summary>
    public class ShellTileSchedule
    {
        public UpdateRecurrence Recurrence { get; set; }
        public DateTime StartTime { get; set; }
        public UpdateInterval Interval { get; set; }
        public Uri RemoteImageUri { get; set; }

        public static ShellTileSchedule Started { get; private set; }

        public void Start()
        {
            // This only records the schedule in this stub, while the phone's Start asks the system
            // to fetch RemoteImageUri for the live tile on that schedule.
            Started = this;
        }
    }
}
