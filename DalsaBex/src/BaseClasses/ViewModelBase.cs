/*
 * Base for view models that adds dispatcher and navigation services, which only derived classes
 * may assign, and a design-mode flag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DalsaBex.Interfaces;

namespace DalsaBex.BaseClasses
{
    public abstract class ViewModelBase : NotifyBase
    {
        public IDispatcher Dispatcher { get; protected set; }
        public INavigation Navigation { get; protected set; }

        /// <summary>
        /// Shared by all view models: DesignerProperties.IsInDesignTool is read on first access,
        /// and the cached value is returned afterwards.
        /// </summary>
        static bool? isInDesignMode;
        public bool IsInDesignMode
        {
            get
            {
                return IsInDesignModeStatic;
            }
        }

        public static bool IsInDesignModeStatic
        {
            get
            {
                if (!isInDesignMode.HasValue)
                {
                    isInDesignMode = DesignerProperties.IsInDesignTool;
                }
                return isInDesignMode.GetValueOrDefault();
            }
        }
    }
}
