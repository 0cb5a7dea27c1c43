/*
 * Declares the dispatcher operations view models use to reach the user interface thread.
 * CheckAccess tells whether the caller is already on it. Either BeginInvoke overload queues a
 * delegate to run there later and returns the framework's DispatcherOperation instead of running
 * it at once. Because callers hold only this interface, the concrete
 * System.Windows.Threading.Dispatcher can be replaced by another implementation.
 */
using System;
using System.Windows.Threading;

namespace DalsaBex.Interfaces
{
    public interface IDispatcher
    {
      /// <summary>
      /// Similar to the WPF / Silverlight one. Dispatches an operation to the user interface thread.
      /// </summary>
      /// <param name="action">An action that can be invoked on the user interface thread.</param>
      /// <returns>An object that manages the operation.</returns>
      DispatcherOperation BeginInvoke(Action action);

      /// <summary>
      /// Executes the specified delegate asynchronously with the specified arguments on the user interface (UI) thread.
      /// </summary>
      /// <param name="d">A delegate to a method that takes parameters specified in the args parameter.</param>
      /// <param name="args">An array of objects to pass as arguments to the given method.</param>
      /// <returns>An object that manages the operation.</returns>
      DispatcherOperation BeginInvoke(Delegate d, params object[] args);

      /// <summary>
      /// Determines whether the calling thread has access to this Dispatcher.
      /// </summary>
      /// <returns>true if the calling thread has access to this Dispatcher; otherwise, false.</returns>
      bool CheckAccess();
    }
}
