// Stand-in for the Windows Phone 7 platform's launchers (Microsoft.Phone.Tasks): nothing is
// launched; the last one shown stands in Shown.
namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public string URL { get; set; }

        public static WebBrowserTask Shown { get; private set; }

        public void Show()
        {
            Shown = this;
        }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public static EmailComposeTask Shown { get; private set; }

        public void Show()
        {
            Shown = this;
        }
    }
}
