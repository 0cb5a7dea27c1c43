/*
 * Declares an application bar view model with settable, change-notifying visibility, plus events
 * that raise requests to hide, show, enable or update bar items identified by name.
 */
using System.ComponentModel;
using System.Windows;

namespace DalsaBex.Interfaces
{
    public interface IApplicationBarViewModel : INotifyPropertyChanged
    {
        Visibility ApplicationBarVisibility { get; set; }

        event System.EventHandler<ParameterEventArgs<string>> HideApplicationBarItemByName;
        event System.EventHandler<ParameterEventArgs<string>> ShowApplicationBarItemByName;
        event System.EventHandler<DualParameterEventArgs<string, bool>> EnableApplicationBarItemByName;
        event System.EventHandler<TripleParameterEventArgs<string, string, string>> UpdateApplicationBarItemByName;
    }
}
