/*
 * Maps each item of an RSS feed to an activity with its guid (else its link), link, title,
 * description, author and publication date. No paging links are stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DalsaBex.SocialReader.Parsers
{
	public class RssParser<TSocialActivity> : BaseParser where TSocialActivity :
		SocialActivity, new()
	{
		public override IEnumerable<SocialActivity> Parse(SocialSource source, System.IO.Stream activityStream)
		{
			var root = XElement.Load(activityStream);
			return root.Descendants("item")
				.Select(item => new TSocialActivity
				{
					Id = Utilities.SafeElementValue(item, "guid") != string.Empty ? Utilities.SafeElementValue(item, "guid") : Utilities.SafeElementValue(item, "link"),
					Url = Utilities.SafeElementValue(item, "link"),
					Title = Utilities.SafeElementValue(item, "title"),
					Description = Utilities.SafeElementValue(item, "description"),
					Author = Utilities.SafeElementValue(item, "author"),
					TimeStamp = SafeParse(Utilities.SafeElementValue(item, "pubDate")),
				})
				.OfType<SocialActivity>();
		}
	}
}
