/*
 * Holds the configured list filter definitions and turns each one into a FilteredActivityList,
 * appended to a list the caller supplies, in definition order. CreateFilter is virtual so
 * subclasses can build a different list type.
 */
using System.Collections.Generic;
using System.Linq;
using DalsaBex.SocialReader;
using System.Windows;

namespace DalsaBex.SocialReader.Lists
{
	public class ActivityListFilter : IActivityFilter
	{

		public ActivityListFilter()
		{
			Filters = new System.Collections.Generic.List<IListFilter>();
		}

		public System.Collections.Generic.List<IListFilter> Filters { get; private set; }

		public void CreateActivityFilters(System.Collections.Generic.List<FilteredActivityList> activityFilters)
		{
			if (Filters == null)
				return;

			// OfType also skips any null entries in Filters.
			foreach (var item in Filters.OfType<IListFilter>())
			{
				var filter = CreateFilter(item);
				activityFilters.Add(filter);
			}
		}

		public virtual FilteredActivityList CreateFilter(IListFilter filterDefinition)
		{
			return new FilteredActivityList(filterDefinition);
		}
	}
}
