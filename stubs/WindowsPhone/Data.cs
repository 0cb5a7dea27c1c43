// Stand-in for the Windows Phone 7 platform (System.Windows.Data): value converters, and bindings
// that copy the source path's value to the target and again on each PropertyChanged of the source.
using System.ComponentModel;
using System.Globalization;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
        public object Source { get; set; }

        internal object Evaluate()
        {
            object value = Source;
            foreach (var name in Path.Split('.'))
                value = value == null ? null : value.GetType().GetProperty(name).GetValue(value, null);
            return value;
        }
    }

    public static class BindingOperations
    {
        public static void SetBinding(DependencyObject target, DependencyProperty dp, Binding binding)
        {
            target.SetValue(dp, binding.Evaluate());
            var notify = binding.Source as INotifyPropertyChanged;
            if (notify != null)
                notify.PropertyChanged += (s, e) => target.SetValue(dp, binding.Evaluate());
        }
    }
}
