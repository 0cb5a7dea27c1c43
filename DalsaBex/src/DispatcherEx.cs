/*
 * Adapts a Silverlight Dispatcher to IDispatcher, running work inline when already on the
 * dispatcher's thread and queuing it otherwise.
 */
using System;
using System.Windows.Threading;
using DalsaBex.Interfaces;

namespace DalsaBex
{
    static class DispatcherEx
    {
        /// <summary>
        /// Each call creates a new wrapper around the given dispatcher.
        /// </summary>
        internal static IDispatcher AsInterface(this Dispatcher dispatcher)
        {
            return new DispatcherWrapper(dispatcher);
        }

        class DispatcherWrapper : IDispatcher
        {
            Dispatcher Dispatcher { get; set; }

            public DispatcherWrapper(Dispatcher dispatcher)
            {
                this.Dispatcher = dispatcher;
            }

            /// <summary>
            /// On the dispatcher's own thread the action runs synchronously and null is returned
            /// instead of a DispatcherOperation, so callers must allow for a null result.
            /// </summary>
            public DispatcherOperation BeginInvoke(Action action)
            {
                if (this.Dispatcher.CheckAccess())
                {
                    action();
                    return null;
                }
                else
                    return this.Dispatcher.BeginInvoke(action);
            }

            
            public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
            {
                if (this.Dispatcher.CheckAccess())
                {
                    // DynamicInvoke wraps exceptions thrown by d in TargetInvocationException,
                    // unlike the direct call in the Action overload.
                    d.DynamicInvoke(args);
                    return null;
                }
                else
                    return this.Dispatcher.BeginInvoke(d, args);
            }

            public bool CheckAccess()
            {
                return this.Dispatcher.CheckAccess();
            }
        }
    }
}
