/*
 * Lets a view model show or hide items of a named panorama or pivot control through events, with
 * an optional index when showing.
 */
using Microsoft.Phone.Controls;

namespace DalsaBex.Interfaces
{
    using System;

    public interface IPanoramaOrPivotViewModel
    {
        string ControlName { get; }

        event EventHandler<DualParameterEventArgs<String, int?>> ShowPanoramaOrPivotItem;
        event EventHandler<ParameterEventArgs<String>> HidePanoramaOrPivotItem;

    }
}
