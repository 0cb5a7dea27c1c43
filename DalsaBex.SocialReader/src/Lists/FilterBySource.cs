/*
 * Keeps activities whose feed source matches a configured Source enum name, parsed without regard
 * to case.
 */
using System.Collections.Generic;

namespace DalsaBex.SocialReader.Lists
{
	public class FilterBySource : BaseListFilter
	{
		public FilterBySource()
		{
			Sources = new List<string>();
		}

		public string Source { get; set; }
		public List<string> Sources { get; set; }

		public override bool IncludeInList(SocialActivity activity)
		{
			if (!base.IncludeInList(activity))
				return false;

			// A non-empty Source takes precedence over Sources, and with neither set the activity
			// is rejected. The names are parsed again on every call, so each activity tested costs
			// one parse per name.
			if (!string.IsNullOrEmpty(this.Source))
			{
				var source = Utilities.EnumParse<Source>(this.Source, true);
				return activity.FeedSource.Source == source;
			}

			if (Sources != null && Sources.Count > 0)
			{
				foreach (var item in Sources)
				{
					var source = Utilities.EnumParse<Source>(item, true);
					if (activity.FeedSource.Source == source)
						return true;
				}
			}

			return false;
		}
	}
}
