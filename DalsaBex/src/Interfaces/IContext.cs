/*
 * Posts work asynchronously through a WPF dispatcher, as an action or a delegate with arguments.
 */
using System;
using System.Windows.Threading;

namespace DalsaBex.Interfaces
{
    public interface IContext
    {
        DispatcherOperation BeginInvoke(Action action);
        DispatcherOperation BeginInvoke(Delegate d, params object[] args);
    }
}
