/*
 * Base for objects that report property changes to data binding, either by a string name or by a
 * lambda such as () => Title, from which the member name is taken.
 */
using System.Runtime.Serialization;
using System.Linq.Expressions;
using System.ComponentModel;
using System;

namespace DalsaBex.BaseClasses
{
    [DataContract()]
    public class NotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<TValue>(Expression<Func<TValue>> propertySelector)
        {
            // Only lambdas whose body is a member access are used; any other body raises nothing.
            var body = propertySelector.Body as MemberExpression;
            if (body != null)
            {
                RaisePropertyChanged(body.Member.Name);
            }
        }
    }
}
