// Stand-in for the Windows Phone 7 platform's MessageBox: nothing is shown; it keeps what it was
// asked to show and returns the answer that the host set for it (OK unless set).
using System.Collections.Generic;

namespace System.Windows
{
    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        public static readonly List<string> Shown = new List<string>();

        public static MessageBoxResult Answer = MessageBoxResult.OK;

        public static MessageBoxResult Show(string text)
        {
            return Show(text, null, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            lock (Shown)
                Shown.Add(text);
            return button == MessageBoxButton.OK ? MessageBoxResult.OK : Answer;
        }
    }
}
