/*
 * Contract for view models that load data, exposing loading flags, indicator visibility and text.
 * Property changes are reported through INotifyPropertyChanged.
 */
using System.ComponentModel;
using System.Windows;

namespace DalsaBex.Interfaces
{
    public interface IDataLoadingViewModel : INotifyPropertyChanged
    {
        void LoadViewModelData(bool isFirstLoad);
        void ViewModelLoadComplete(bool isFirstLoad);

        bool IsViewModelLoading { get; }
        bool IsDataLoading { get; }
        Visibility LoadingIndicatorIsVisible { get; }
        string LoadingText { get; }

    }
}
