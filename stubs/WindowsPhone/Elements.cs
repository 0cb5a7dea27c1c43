// Stand-in for the Windows Phone 7 platform (Silverlight): UI elements are plain objects that hold
// what is set on them; nothing is drawn. FindName looks through the element tree and resources.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ResourceDictionary : Dictionary<object, object>
    {
        /// <summary>A missing key reads as null, as on the phone.</summary>
        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }

    public class UIElement : DependencyObject
    {
        public UIElement()
        {
            Opacity = 1;
        }

        public double Opacity { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        public FrameworkElement()
        {
            Resources = new ResourceDictionary();
        }

        public event RoutedEventHandler Loaded;

        public string Name { get; set; }
        public object DataContext { get; set; }
        public ResourceDictionary Resources { get; set; }
        public Thickness Margin { get; set; }
        /// <summary>
        /// Unset, this reads as Left, the enum's first value, while Silverlight's FrameworkElement
        /// defaults HorizontalAlignment to Stretch.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; }
        /// <summary>
        /// Unset, this reads as 0, while Silverlight defaults MaxHeight to positive infinity.
        /// </summary>
        public double MaxHeight { get; set; }

        public object FindName(string name)
        {
            return Find(this, name) ?? Resources[name];
        }

        private static object Find(object element, string name)
        {
            var fe = element as FrameworkElement;
            if (fe == null) return null;
            if (fe.Name == name) return fe;
            IEnumerable children = null;
            if (fe is UserControl) children = new[] { ((UserControl)fe).Content };
            else if (fe is ContentControl) children = new[] { ((ContentControl)fe).Content };
            else if (fe is Panel) children = ((Panel)fe).Children;
            else if (fe is ItemsControl) children = ((ItemsControl)fe).Items;
            if (children != null)
                foreach (var child in children)
                {
                    var found = Find(child, name);
                    if (found != null) return found;
                }
            return null;
        }

        /// <summary>
        /// Loaded fires only when the host calls this. Silverlight raises it when the element joins
        /// the visual tree.
        /// </summary>
        internal void RaiseLoaded()
        {
            if (Loaded != null) Loaded(this, new RoutedEventArgs());
        }
    }

    public static class VisualStateManager
    {
        /// <summary>
        /// Any state name is accepted and true is returned. Silverlight returns false when the
        /// control's template defines no such state.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            control.CurrentVisualState = stateName;
            return true;
        }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Documents;

    public class Control : FrameworkElement
    {
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public Brush Foreground { get; set; }

        /// <summary>The state that VisualStateManager last moved it to (the host's view of it).</summary>
        public string CurrentVisualState { get; internal set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class StackPanel : Panel
    {
    }

    public class ItemsControl : Control
    {
        public List<object> Items { get; } = new List<object>();
    }

    public class TextBlock : FrameworkElement
    {
        public InlineCollection Inlines { get; } = new InlineCollection();
        public TextWrapping TextWrapping { get; set; }
        public LineStackingStrategy LineStackingStrategy { get; set; }
        public double LineHeight { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class HyperlinkButton : ContentControl
    {
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }
    }
}

namespace System.Windows.Documents
{
    public abstract class Inline : DependencyObject
    {
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public TextDecorationCollection TextDecorations { get; set; }
    }

    public sealed class Run : Inline
    {
        public string Text { get; set; }
    }

    public sealed class LineBreak : Inline
    {
    }

    public sealed class InlineCollection : List<Inline>
    {
        public void Add(string text)
        {
            Add(new Run { Text = text });
        }
    }
}

namespace System.Windows
{
    public enum TextWrapping { NoWrap, Wrap }

    public enum LineStackingStrategy { MaxHeight, BlockLineHeight }

    public struct FontWeight
    {
        internal int Weight;
    }

    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { Weight = 400 }; } }
        public static FontWeight Bold { get { return new FontWeight { Weight = 700 }; } }
    }

    public struct FontStyle
    {
        internal bool IsItalic;
    }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle(); } }
        public static FontStyle Italic { get { return new FontStyle { IsItalic = true }; } }
    }

    public sealed class TextDecorationCollection
    {
    }

    public static class TextDecorations
    {
        public static TextDecorationCollection Underline { get; } = new TextDecorationCollection();
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
