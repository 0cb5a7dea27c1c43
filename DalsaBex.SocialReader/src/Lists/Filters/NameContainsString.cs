/*
 * Keeps activities whose feed source name contains SearchString, using a case-sensitive ordinal
 * match; XAML content sets SearchString.
 */
using System.Windows.Markup;

namespace DalsaBex.SocialReader.Lists.Filters
{
	[ContentProperty("SearchString")]
	public class NameContainsString : BaseListFilter
	{
		public string SearchString { get; set; }

		public override bool IncludeInList(SocialActivity activity)
		{
			if (!base.IncludeInList(activity))
			{
				return false;
			}
			return activity.FeedSource.Name.Contains(SearchString);
		}
	}
}
