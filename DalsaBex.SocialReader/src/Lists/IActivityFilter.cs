/*
 * Defines a hook that adds filtered activity lists to a list it is given.
 */
using System.Collections.Generic;

namespace DalsaBex.SocialReader.Lists
{
    public interface IActivityFilter
    {
        void CreateActivityFilters(System.Collections.Generic.List<FilteredActivityList> activityFilters);
    }
}
