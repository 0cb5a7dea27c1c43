/*
 * One named reading list: an observable collection of wrapped activities plus the rule that
 * decides which activities belong to it. When built from a filter definition, it copies the name
 * once and passes the rule on to that definition's IncludeInList.
 */
using System;
using System.Collections.ObjectModel;
using DalsaBex.SocialReader;
using System.Windows;

namespace DalsaBex.SocialReader.Lists
{
	public class FilteredActivityList
	{
		private ObservableCollection<ISocialActivityWrapper> activities = new ObservableCollection<ISocialActivityWrapper>();

		public FilteredActivityList()
		{
		}

		public FilteredActivityList(IListFilter filterDefinition)
			: this()
		{
			ListName = filterDefinition.ListName;
			// The lambda keeps the definition, so later changes to its properties change what this
			// rule accepts.
			this.FilterRule = (act) => filterDefinition.IncludeInList(act);
		}

		public ObservableCollection<ISocialActivityWrapper> Activities
		{
			get { return activities; }
		}

		public Func<SocialActivity, bool> FilterRule { get; set; }

		public string ListName { get; set; }
    }
}
