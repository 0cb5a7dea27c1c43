/*
 * List filters that decide whether an activity belongs in a named list. The base accepts any
 * non-null activity, and subclasses call it before their own test.
 */
using System;
using System.Linq;

namespace DalsaBex.SocialReader.Lists
{
	public class BaseListFilter : IListFilter
	{
		public string ListName { get; set; }

		public virtual bool IncludeInList(DalsaBex.SocialReader.SocialActivity activity)
		{
			if (activity == null)
				return false;

			return true;
		}
    }

	public class FilterByNameContainsString : BaseListFilter
	{
		public string SearchString { get; set; }
		public override bool IncludeInList(SocialActivity activity)
		{
			if (!base.IncludeInList(activity))
				return false;

			// Case-sensitive substring match on the name of the feed source.
			return activity.FeedSource.Name.Contains(this.SearchString);
		}
    }


}
