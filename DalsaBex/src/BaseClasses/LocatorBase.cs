using System;
using System.Windows;
using System.Windows.Controls;
using DalsaBex.ApplicationServices;
using DalsaBex.Interfaces;

namespace DalsaBex.BaseClasses
{
    /// <summary>
    /// This is a base class for any locator responsible for creating view models
    /// </summary>
    public class LocatorBase : ILocator
    {
        public LocatorBase()
        {
            Dispatcher = Application.Current.RootVisual.Dispatcher.AsInterface();
        }

        /// <summary>
        /// Creates a view model of the requested type
        /// </summary>
        /// <typeparam name="T">View model / data context to create</typeparam>
        /// <returns>View model for the requested type</returns>
        public T CurrentViewModel<T> () where T:ViewModelBase
        {
            if (Navigation == null)
            {
                var rootFrame = Utilities.RootFrame;
                if (rootFrame != null)
                {
                    Navigation = rootFrame.AsInterface();
                }
            }
            return Activator.CreateInstance(typeof(T), new object[] { Repository, Dispatcher, Navigation }) as T;
        }

        public IBaseRepository Repository
        {
            get; protected set;
        }

        public IDispatcher Dispatcher
        {
            get; protected set;
        }

        public INavigation Navigation
        {
            get; protected set;
        }
    }
}
