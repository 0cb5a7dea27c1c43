/*
 * Helpers shared by the libraries: null-safe event raising (also building the parameter event
 * arguments), null-safe dictionary reads, enum parsing, collection helpers, UI-thread dispatch and
 * the phone's application, theme and licence state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DalsaBex.BaseClasses;
using DalsaBex.Interfaces;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Tasks;

namespace DalsaBex
{
    public static class Utilities
    {
        #region Events
        public static void SafeRaise(this EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null)
                handler(sender, e);
        }

        public static void SafeRaise<TArgs>(this EventHandler<TArgs> handler, object sender, TArgs e) where TArgs : EventArgs
        {
            if (handler != null)
                handler(sender, e);
        }

        public static void SafeRaise<T>(this EventHandler<ParameterEventArgs<T>> handler, object sender, T parameter1)
        {
            handler.SafeRaise(sender, new ParameterEventArgs<T>(parameter1));
        }

        public static void SafeRaise<T1, T2>(this EventHandler<DualParameterEventArgs<T1, T2>> handler, object sender, T1 parameter1, T2 parameter2)
        {
            handler.SafeRaise(sender, new DualParameterEventArgs<T1, T2>(parameter1, parameter2));
        }

        public static void SafeRaise<T1, T2, T3>(this EventHandler<TripleParameterEventArgs<T1, T2, T3>> handler, object sender, T1 parameter1, T2 parameter2, T3 parameter3)
        {
            handler.SafeRaise(sender, new TripleParameterEventArgs<T1, T2, T3>(parameter1, parameter2, parameter3));
        }
        #endregion Events

        #region Dictionaries and enums
        /// <summary>
        /// The value stored under the key, or default when the dictionary is null or lacks the key.
        /// </summary>
        public static TValue SafeDictionaryValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.SafeDictionaryValue<TKey, TValue, TValue>(key);
        }

        /// <summary>
        /// The value stored under the key as a TResult, or default when the dictionary is null, lacks
        /// the key or holds a value of another type.
        /// </summary>
        public static TResult SafeDictionaryValue<TKey, TValue, TResult>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            if (dictionary != null && dictionary.TryGetValue(key, out value) && value is TResult)
                return (TResult)(object)value;
            return default(TResult);
        }

        /// <summary>
        /// Parses an enum member's name; null or empty gives the enum's default.
        /// </summary>
        public static T EnumParse<T>(this string value, bool ignoreCase) where T : struct
        {
            if (string.IsNullOrEmpty(value))
                return default(T);
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }

        public static IEnumerable<object> GetEnumValues(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<object>();
        }

        public static Visibility ToVisibility(this bool isVisible)
        {
            return isVisible ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion Dictionaries and enums

        #region Collections and actions
        /// <summary>
        /// Adds the items to the collection and returns the collection.
        /// </summary>
        public static TCollection Fill<TCollection, T>(this TCollection collection, IEnumerable<T> items) where TCollection : ICollection<T>
        {
            foreach (var item in items)
                collection.Add(item);
            return collection;
        }

        public static void DoForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }

        public static void ExecuteIfNotNull<T>(this T target, Action action) where T : class
        {
            if (target != null)
                action();
        }

        /// <summary>
        /// Runs the action at once on the UI thread, else queues it to the UI thread.
        /// </summary>
        public static void DoThreadSafeAction(this DependencyObject element, Action action)
        {
            if (element.Dispatcher.CheckAccess())
                action();
            else
                element.Dispatcher.BeginInvoke(action);
        }

        public static void CopyToStream(this Stream source, Stream target)
        {
            var buffer = new byte[4096];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                target.Write(buffer, 0, read);
        }
        #endregion Collections and actions

        #region Application
        public static PhoneApplicationFrame RootFrame
        {
            get { return Application.Current.RootVisual as PhoneApplicationFrame; }
        }

        public static bool IsDarkTheme
        {
            get { return (Visibility)Application.Current.Resources["PhoneDarkThemeVisibility"] == Visibility.Visible; }
        }

        /// <summary>
        /// Whether the store licence is a trial.
        /// </summary>
        public static bool IsInTrialMode()
        {
            return new LicenseInformation().IsTrial();
        }

        /// <summary>
        /// The name of the application's assembly (that of the Application object's class).
        /// </summary>
        public static string ApplicationTitle
        {
            get { return Application.Current.GetType().Assembly.GetName().Name; }
        }

        public static void DisplayInWebBrowser(string url)
        {
            new WebBrowserTask { URL = url }.Show();
        }
        #endregion Application

        #region View models
        public static void Navigate(this ViewModelBase viewModel, Uri uri)
        {
            viewModel.Navigation.Navigate(uri);
        }

        /// <summary>
        /// Navigates to the page of the assembly: "/Pages/Page" and "Assembly" give
        /// "/Assembly;component/Pages/Page.xaml", with the parameters as its query.
        /// </summary>
        public static void Navigate(this ViewModelBase viewModel, string page, string assembly, params INavigationParameter[] parameters)
        {
            var query = string.Join("&", (parameters ?? new INavigationParameter[0]).Select(p => p.Key + "=" + HttpUtility.UrlEncode(p.Value)));
            viewModel.Navigate(new Uri("/" + assembly + ";component" + page + ".xaml" + (query.Length > 0 ? "?" + query : ""), UriKind.Relative));
        }

        /// <summary>
        /// Runs the action on the view model's UI thread.
        /// </summary>
        public static void BeginInvoke(this ViewModelBase viewModel, Action action)
        {
            viewModel.Dispatcher.BeginInvoke(action);
        }
        #endregion View models

        #region XML and text
        /// <summary>
        /// The child element's value, or an empty string when the parent or the child is missing.
        /// </summary>
        public static string SafeElementValue(XElement parent, XName name)
        {
            var element = parent == null ? null : parent.Element(name);
            return element == null ? string.Empty : element.Value;
        }

        /// <summary>
        /// The attribute's value, or an empty string when the element or the attribute is missing.
        /// </summary>
        public static string SafeAttributeValue(XElement element, string name)
        {
            var attribute = element == null ? null : element.Attribute(name);
            return attribute == null ? string.Empty : attribute.Value;
        }

        /// <summary>
        /// The text without its markup tags.
        /// </summary>
        public static string StripMarkup(string text)
        {
            return Regex.Replace(text, "<[^>]*>", string.Empty);
        }
        #endregion XML and text
    }
}
