using System.Windows;

namespace DalsaBex.BaseClasses
{
    /// <summary>
    /// A locator that takes part in the application's lifetime: LocatorApplicationService, listed in
    /// the app's ApplicationLifetimeObjects, passes each lifetime call on to the "Locator" resource.
    /// </summary>
    public class ApplicationServiceLocatorBase : LocatorBase
    {
        public virtual void StartService(ApplicationServiceContext context)
        {
        }

        public virtual void Starting()
        {
        }

        public virtual void Started()
        {
        }

        public virtual void Exiting()
        {
        }

        public virtual void Exited()
        {
        }

        public virtual void StopService()
        {
        }
    }
}
