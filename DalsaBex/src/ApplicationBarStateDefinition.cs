/*
 * Describes an application bar state as delegates that are evaluated each time a property is read,
 * so visibility, mode and per-item predicates follow current conditions rather than values fixed
 * at construction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Phone.Shell;

namespace DalsaBex
{
    /// <summary>
    /// defines the state of the ApplicationBar elements
    /// </summary>
    public class ApplicationBarStateDefinition<TApplicationBarState, TApplicationBarItems>
    {
        System.Func<Visibility> ApplicationBarVisibilityCallback { get; set; }
        
        /// <summary>
        /// Maps each item key to a predicate; the dictionary is stored as passed, without a copy.
        /// </summary>
        public IDictionary<TApplicationBarItems, System.Func<bool>> ApplicationBarItems { get; private set; }
        
        public Visibility ApplicationBarVisibility
        {
            get
            {
                // Without a visibility callback the bar reports Collapsed.
                if (ApplicationBarVisibilityCallback != null)
                    return ApplicationBarVisibilityCallback();
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }
        
        public ApplicationBarMode Mode
        {
            get
            {
                // Without a mode callback the mode is ApplicationBarMode.Default.
                if (ApplicationBarModeCallback != null)
                    return ApplicationBarModeCallback();
                else
                    return ApplicationBarMode.Default;
            }
        }

        System.Func<ApplicationBarMode> ApplicationBarModeCallback { get; set; }


        /// <summary>
        /// Null callbacks are accepted; the Visibility and Mode getters then fall back to their
        /// defaults.
        /// </summary>
        public ApplicationBarStateDefinition(
            Func<Visibility> applicationBarVisibility,
            Func<ApplicationBarMode> applicationBarMode,
            IDictionary<TApplicationBarItems, System.Func<bool>> applicationBarItems)
        {
            this.ApplicationBarVisibilityCallback = applicationBarVisibility;
            this.ApplicationBarModeCallback = applicationBarMode;
            this.ApplicationBarItems = applicationBarItems;
        }
    }
}
