/*
 * Lets a view model save and restore its state through a keyed object dictionary, and work with a
 * string dictionary of control states.
 */
using System.Collections.Generic;

namespace DalsaBex.Interfaces
{
    public interface IPersistableViewModel
    {
        void Save(IDictionary<string, object> dictionary);
        void Restore(IDictionary<string, object> dictionary);
        void CurrentStates(IDictionary<string, string> controlStates);
    }
}
