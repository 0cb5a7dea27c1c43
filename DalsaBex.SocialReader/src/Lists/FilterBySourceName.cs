/*
 * Keeps activities whose feed source name exactly matches a configured name.
 */
using System.Collections.Generic;

namespace DalsaBex.SocialReader.Lists
{
	public class FilterBySourceName : BaseListFilter
	{
		public FilterBySourceName()
		{
			SourceNames = new List<string>();
		}

		public string SourceName { get; set; }
		public List<string> SourceNames { get; set; }

		public override bool IncludeInList(SocialActivity activity)
		{
			if (!base.IncludeInList(activity))
				return false;

			// A non-empty SourceName takes precedence and SourceNames is then ignored. If neither
			// is set, every activity is rejected.
			if (!string.IsNullOrEmpty(this.SourceName))
			{
				return activity.FeedSource.Name == SourceName;
			}

			if (this.SourceNames != null && SourceNames.Count > 0)
			{
				foreach (var item in SourceNames)
				{
					if (activity.FeedSource.Name == item)
						return true;
				}
			}

			return false;
		}
	}
}
