/*
 * Abstracts frame navigation for view models and builds page URIs from page types and key/value
 * parameters. NavigationWrapper forwards to a Frame, and the back-stack members need the Frame to
 * be a PhoneApplicationFrame. When navigating, parameters are appended as a URL-encoded query
 * string. On the receiving page, the Find methods use a property selector lambda to derive the
 * same key the sender used and read it back from NavigationContext.QueryString.
 * NavigationParameter creates the keys, and can also read values from an instance.
 */
using System.Collections.Generic;
using System.Windows.Navigation;

namespace DalsaBex.Interfaces
{
    using System;
    using System.Linq.Expressions;
    using System.Text;
    using System.Reflection;
    using System.Net;

    public interface INavigation
    {
        bool CanGoBack { get; }

        void GoBack();

        void Navigate(Uri source);

        void Navigate(Type pageType, params INavigationParameter[] parameters);

        INavigationParameter FindNavigationParameter<TSource, TParameterValue>(NavigationContext context, Expression<Func<TSource, TParameterValue>> propertySelector);

        TParameterValue FindParameterValue<TSource, TParameterValue>(NavigationContext context, Expression<Func<TSource, TParameterValue>> propertySelector, Func<string, TParameterValue> converter);

        IEnumerable<JournalEntry> BackStack { get; }

        void RemoveBackEntry();
    }

    /// <summary>
    /// Entry point that adapts a Frame to INavigation.
    /// </summary>
    internal static class NavigationEx
    {
        internal static INavigation AsInterface(this System.Windows.Controls.Frame phoneFrame)
        {
            return new NavigationWrapper(phoneFrame);
        }

	    /// <summary>
	    /// Every member forwards to the wrapped frame. The back-stack members cast it with "as", so
	    /// they need a PhoneApplicationFrame, or the member access throws.
	    /// </summary>
	    private class NavigationWrapper : INavigation
	    {
		    public NavigationWrapper(System.Windows.Controls.Frame phoneFrame)
		    {
			    Service = phoneFrame;
		    }

		    private System.Windows.Controls.Frame Service { get; set; }

			public IEnumerable<System.Windows.Navigation.JournalEntry> BackStack { get { return (Service as Microsoft.Phone.Controls.PhoneApplicationFrame).BackStack; } }

			public void RemoveBackEntry()
			{
				(Service as Microsoft.Phone.Controls.PhoneApplicationFrame).RemoveBackEntry();
			}

			public bool CanGoBack
			{
				get { return Service.CanGoBack; }
			}

			public void GoBack()
			{
				Service.GoBack();
			}

			public void Navigate(Uri source)
			{
				Service.Navigate(source);
			}

			/// <summary>
			/// Navigates to the page minus the file extension.
			/// work from 
			/// http://windowsphonegeek.com/articles/pass-parameters-to-windows-phone-viewmodels-and-responsively-change-views
			/// credit to 
			/// http://stackoverflow.com/questions/7480123/database-driven-windows-phone-navigation
			/// </summary>
			/// <param name="pageType">minus the ("/PHONENAME;component/" and ".xaml")</param>
			/// <param name="parameters">NavigationParameters will be URL-encoded and appended to the url</param>
			public void Navigate(Type pageType, params INavigationParameter[] parameters)
			{
                // build query string
                StringBuilder queryString = new StringBuilder();
                // The first parameter is prefixed with "?" and the rest with "&". Only values are
                // URL-encoded, not keys. For example, Id="5" and Tag="a&b" give "?Id=5&Tag=a%26b".
                foreach (INavigationParameter parameter in parameters)
                {
                    queryString.Append(queryString.Length == 0 ? "?" : "&");
                    queryString.AppendFormat("{0}={1}", parameter.Key, HttpUtility.UrlEncode(parameter.Value));
                }

				// navigate
				string pageUri = string.Format("/{0};component/{1}.xaml{2}", pageType.Assembly.FullName.Substring(0, pageType.Assembly.FullName.IndexOf(",")), pageType.Name, queryString);
				Service.Navigate(new Uri(pageUri, UriKind.Relative));
		    }

			/// <summary>
			/// Should be used by ViewModels themselves to wire up and/or retrieve strong typed named references
			/// to the INavigationParameters
			/// </summary>
		    /// <remarks>
			/// should return null if the named parameter value is requested when no park exists
			/// </remarks>
		    public INavigationParameter FindNavigationParameter<TSource, TParameterValue>(NavigationContext context, Expression<Func<TSource, TParameterValue>> propertySelector)
		    {
			    // Create is called without an instance only to turn the selector into a key: x =>
			    // x.Id gives "Id". The selector must be a plain member access.
			    var match = NavigationParameter<TSource, TParameterValue>.Create(default(TSource), propertySelector);

                string value;
                // A missing key returns null. A found one is wrapped as a string parameter holding
                // the value as the query string gives it.
                if (context.QueryString.TryGetValue(match.Key, out value))
                {
                    return NavigationParameter<string, string>.StringParameter(match.Key, value);
                }
			    return null;
		    }

			/// <summary>
			/// Strip the INavigationParameter interface and return the TParameterValue
			/// </summary>
		    /// <returns>null if no parameter for "propertySelector" exists</returns>
		    public TParameterValue FindParameterValue<TSource, TParameterValue>(NavigationContext context, Expression<Func<TSource, TParameterValue>> propertySelector, Func<string, TParameterValue> converter)
		    {
			    var match = this.FindNavigationParameter(context, propertySelector);
			    if (match == null)
			    {
				    // For a missing parameter the converter is not called, and the result is null,
				    // 0 or false depending on the type. Use a nullable TParameterValue to tell
				    // "absent" from a real zero.
				    return default(TParameterValue);
			    }
			    return converter(match.Value);
		    }
	    }
    }

    /// <summary>
    /// Key and Value are always strings. The type parameters only shape the selector that Create
    /// accepts.
    /// </summary>
    public class NavigationParameter<TSource, TProperty> : INavigationParameter
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public static NavigationParameter<string, string> StringParameter(string key, string value)
        {
            return new NavigationParameter<string, string>()
            {
                Key = key,
                Value = value
            };
        }

	    public static NavigationParameter<TSource, TProperty> Create(TSource instance, Expression<Func<TSource, TProperty>> propertySelector)
        {
            var memberExpressionBody = propertySelector.Body as MemberExpression;
            if (memberExpressionBody != null)
            {
                var parameter = new NavigationParameter<TSource, TProperty>() { Key = memberExpressionBody.Member.Name };
                if (instance != null)
                {
                    // The value is read from the property of that name on the instance's runtime
                    // type and converted with ToString. A null property value throws here.
                    parameter.Value = instance.GetType().GetProperty(memberExpressionBody.Member.Name).GetValue(instance, null).ToString();
                }

                return parameter;
            }

            return null;
        }
    }
}
