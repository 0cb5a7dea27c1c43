/*
 * Wraps a WCF proxy so its event-based asynchronous operations can be called as if they were
 * blocking. Invoke takes a lambda that calls the proxy's "…Async" method. It finds the matching
 * "…Completed" event by name, subscribes a handler, starts the call and blocks on a shared wait
 * handle until the handler stores the event arguments and signals. It then unsubscribes, throws
 * any reported error and returns the arguments. Calls are serialized by a lock, and Dispose
 * signals the wait handle to release a blocked caller.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ComponentModel;
using System.Threading;

namespace DalsaBex.BaseClasses
{
  /// <summary>
  /// Represents a WCF service proxy that allows the service to be called synchronously by exposing a special Invoke method that 
  /// is used for calling async methods synchronously.
  /// </summary>
  /// <typeparam name="TClientBase">The description of your service. e.g. ServiceClient</typeparam>
  /// <typeparam name="TServiceInterface">The ServiceContract of your service. e.g. IService</typeparam>
  public class SyncClientBase<TClientBase, TServiceInterface> : System.IDisposable where TClientBase : System.ServiceModel.ClientBase<TServiceInterface>, TServiceInterface, new() where TServiceInterface : class
  {
    /// <summary>
    /// Static fields are per closed generic type, so all wrappers of the same proxy and contract
    /// pair share this lock and take turns in Invoke.
    /// </summary>
    private static readonly object DownloadLock = new object();            // Synchronization object.
    /// <summary>
    /// An auto-reset event starts unsignaled, and each Set releases exactly one waiting thread
    /// before it resets itself.
    /// </summary>
    private static readonly AutoResetEvent DownloadWait = new AutoResetEvent(false);  // Wait object.

    /// <summary>
    /// Gets or sets the "inner" service proxy used for calling service methods.
    /// </summary>
    /// <value>
    /// The proxy.
    /// </value>
    public TClientBase Proxy { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SyncClientBase&lt;TClientBase, TServiceInterface&gt;"/> class.
    /// Creates an instance of the service object.
    /// </summary>
    public SyncClientBase()
    {
      // The new() constraint lets every wrapper build its own proxy through the parameterless
      // constructor.
      this.Proxy = new TClientBase();
    }

    /// <summary>
    /// Invokes the specified async method - in a synchronous manner.
    /// </summary>
    /// <typeparam name="TResult">The type of the T result.</typeparam>
    /// <param name="asyncMethod">The async method to call.</param>
    /// <returns>A result class containing the results (if any) of the call.</returns>
    public TResult Invoke<TResult>(Expression<System.Action> asyncMethod) where TResult : AsyncCompletedEventArgs
    {
      // Check the call is a method.
      MethodCallExpression callExpression = asyncMethod.Body as MethodCallExpression;
      // Only a lambda whose body is a single method call is handled. Anything else returns
      // default(TResult), which is null because TResult must derive from AsyncCompletedEventArgs.
      if (callExpression == null)
      {
        return default(TResult);
      }

      // Get the method and its completed event counterpart (by replacing Async with Completed).
      var asyncMethodInfo = callExpression.Method;
      // The event name comes from the method name, so "GetDataAsync" looks up "GetDataCompleted".
      // Replace changes every "Async" in the name, not only the suffix.
      string eventName = asyncMethodInfo.Name.Replace("Async", "Completed");

      // Get the completed event. The proxy is kept here, since Dispose may drop it while this call waits.
      var proxy = this.Proxy;
      var completedEvent = proxy.GetType().GetEvent(eventName);

      // Set the data attribute.
      TResult data = default(TResult);

      // Synchronize download (multiple threads may come in at once).
      lock (DownloadLock)
      {
        // Handler for the complete event.
        EventHandler<TResult> handler = (s, e) =>
        {
          // Runs on whichever thread raises the completed event. It stores the arguments in the
          // captured local before signalling, so the waiting thread sees them when WaitOne
          // returns.
          data = e;
          DownloadWait.Set();
        };

        // Drop a signal left by a Dispose that released no caller, then add handler and invoke asynchronous method.
        DownloadWait.Reset();
        completedEvent.AddEventHandler(this.Proxy, handler);
        try
        {
          // The arguments written inside the lambda are evaluated and passed to the async method.
          asyncMethodInfo.Invoke(this.Proxy, callExpression.Arguments.Select(argument => Expression.Lambda(argument).Compile().DynamicInvoke()).ToArray());

          // Wait for an result.
          DownloadWait.WaitOne();
        }
        finally
        {
          // Unsubscribe the event (remove our handler), also when the call failed.
          completedEvent.RemoveEventHandler(proxy, handler);
        }


            // Check for errors. A caller released by Dispose has no result.
            if (data != null && data.Error != null)
            {
                // An error occurred - throw it.
                throw data.Error;
            }
      }


        // Return the result class from which the results can be parsed.
        return data;
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      // Standard dispose pattern: the managed cleanup runs once here, and finalization is
      // suppressed.
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
      // Release any pending wait and drop the proxy.
      if (disposing && this.Proxy != null)
      {
        // The handle is shared, so this wakes one thread blocked in Invoke for this closed type,
        // not necessarily a call made through this instance. Dropping the proxy then leaves Proxy
        // null for this wrapper.
        DownloadWait.Set();
        this.Proxy = null;
      }
    }
  }
}
