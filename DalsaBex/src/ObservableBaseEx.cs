/*
 * Lets observable objects raise property-change notifications from a lambda such as x => x.Title
 * instead of a string. Both RaisePropertyChanged overloads get the member name from
 * GetPropertyName and pass it to the object's own string-based RaisePropertyChanged.
 */
using System;
using System.Linq.Expressions;
using DalsaBex.BaseClasses;
using DalsaBex.Interfaces;

namespace DalsaBex
{
    public static class ObservableBaseEx
    {
        public static void RaisePropertyChanged<TRepository, T, TProperty>(this T observableBase, Expression<Func<T, TProperty>> expression) where T : TypedViewModelBase<TRepository> where TRepository : class, IBaseRepository
        {
            observableBase.RaisePropertyChanged(GetPropertyName(observableBase, expression));
        }

        public static void RaisePropertyChanged<T, TProperty>(this T observableBase, Expression<Func<T, TProperty>> expression) where T : NotifyBase
        {
            observableBase.RaisePropertyChanged(GetPropertyName(observableBase, expression));
        }

        public static string GetPropertyName<T, TProperty>(this T owner, Expression<Func<T, TProperty>> expression)
        {
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                // When the lambda's body is wrapped in a conversion, such as boxing a value-type
                // property to object, it arrives as a UnaryExpression whose operand holds the
                // member access.
                var ue = expression.Body as UnaryExpression;
                if (ue != null)
                {
                    memberExpression = ue.Operand as MemberExpression;
                    // Any other body, such as a method call, throws NotImplementedException.
                    if (memberExpression == null) throw new NotImplementedException();
                }
                else throw new NotImplementedException();
            }
            // Only the last member name is returned, so x => x.Address.City yields "City".
            return memberExpression.Member.Name;
        }
    }
}
