/*
 * Forwards application lifetime events and service start/stop calls to the locator object stored
 * in the application's resources under the key "Locator". Each forwarding method does nothing
 * while that lookup yields null, so calls made before a suitable resource exists are dropped.
 */
using System.Windows;
using DalsaBex.BaseClasses;

namespace DalsaBex.ApplicationServices
{
    public class LocatorApplicationService : IApplicationLifetimeAware, IApplicationService
    {
        private ApplicationServiceLocatorBase viewModelLocator;

        private ApplicationServiceLocatorBase ViewModelLocator
        {
            get
            {
                // A found locator is cached after the first success, but a null result is not
                // cached, so each later call tries the resource lookup again.
                if (viewModelLocator != null) return viewModelLocator;

                // The `as` cast gives null when the "Locator" entry is not an
                // ApplicationServiceLocatorBase, which every method treats the same as no locator.
                viewModelLocator = Application.Current.Resources["Locator"] as ApplicationServiceLocatorBase;

                return viewModelLocator;
            }
        }

        public void Starting()
        {
            if (ViewModelLocator == null) return;

            ViewModelLocator.Starting();
        }

        public void Started()
        {
            if (ViewModelLocator == null) return;

            ViewModelLocator.Started();
        }

        public void Exiting()
        {
            if (ViewModelLocator == null) return;
            
            ViewModelLocator.Exiting();
        }

        public void Exited()
        {
            if (ViewModelLocator == null) return;

            ViewModelLocator.Exited();
        }
        public void StartService(ApplicationServiceContext context)
        {
            if (ViewModelLocator == null) return;

            ViewModelLocator.StartService(context);
        }

        public void StopService()
        {
            if (ViewModelLocator == null) return;

            ViewModelLocator.StopService();
        }
    }
}
