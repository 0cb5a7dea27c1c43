/*
 * Supplies a repository, a dispatcher and a navigation service through interfaces, so
 * implementations can be swapped behind one access point.
 */
namespace DalsaBex.BaseClasses
{
    using Interfaces;

    /// <summary>
    /// A baseline repository and dispatcher but allows for extending into brand specific sub classes where necessary whilst ensuring testability.
    /// </summary>
    public interface ILocator
    {
        IBaseRepository Repository { get; }
        IDispatcher Dispatcher { get; }
        INavigation Navigation { get; }
    }
}
