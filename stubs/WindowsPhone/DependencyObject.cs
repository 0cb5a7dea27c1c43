// Stand-in for the Windows Phone 7 platform (Silverlight): dependency properties with metadata
// defaults and change callbacks, stored per object.
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.UI; }
        }

        public object GetValue(DependencyProperty dp)
        {
            lock (values)
            {
                object value;
                return values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
            }
        }

        /// <summary>
        /// Any thread may set a value here, because the store is guarded by a lock. Silverlight
        /// throws an UnauthorizedAccessException when a dependency object is changed off its UI
        /// thread.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            object old;
            lock (values)
            {
                old = GetValue(dp);
                values[dp] = value;
            }
            if (!Equals(old, value) && dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(dp, old, value));
        }
    }

    public sealed class DependencyProperty
    {
        private DependencyProperty() { }

        internal PropertyMetadata Metadata { get; private set; }
        internal object DefaultValue { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var value = typeMetadata != null ? typeMetadata.DefaultValue : null;
            if (value == null && propertyType.IsValueType)
                value = Activator.CreateInstance(propertyType);
            return new DependencyProperty { Metadata = typeMetadata, DefaultValue = value };
        }
    }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }
}
