/*
 * Parses a Twitter search Atom response. It first stores the feed's refresh and next links so
 * later downloads can page. It then maps each entry to an activity with decoded text, an
 * @-prefixed author and a parsed date. The entries are built lazily, but the links are saved as
 * soon as Parse runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace DalsaBex.SocialReader.Parsers
{
	public class TwitterParser<TSocialActivity> : BaseParser where TSocialActivity : SocialActivity, new()
	{
		#region Overrides
		public override IEnumerable<SocialActivity> Parse(SocialSource source, 
			System.IO.Stream activityStream)
		{
			//Read the source stream, and turn it into a list of Atom entries
			var root = XElement.Load(activityStream);
			var ns = XNamespace.Get("http://www.w3.org/2005/Atom");

			// All link elements are scanned, including those inside entries; only rel values
			// refresh and next are kept, each written in document order.
			var links = root.Descendants(ns.GetName("link")).ToArray();

			foreach (var link in links)
			{
				var rel = Utilities.SafeAttributeValue(link, "rel");
				switch (rel)
				{
					case "refresh":
						var href = Utilities.SafeAttributeValue(link, "href");
						ReaderSettings.Instance.WriteRefreshLink(source, href);
						break;
					case "next":
						href = Utilities.SafeAttributeValue(link, "href");
						ReaderSettings.Instance.WriteMoreLink(source, href);
						break;
				}
			}

			return root.Descendants(ns.GetName("entry"))
				.Select(entry => new {entry, content = Utilities.SafeElementValue(entry, ns.GetName("content"))})
				.Select(a => new
					{
						a.entry,
						a.content,
						desc = TwitterContentDecode(a.content)
					})
				.Select(a => new TSocialActivity
				{
					Id = Utilities.SafeElementValue(a.entry, ns.GetName("id")),
					Url = Utilities.SafeAttributeValue(a.entry.Element(ns.GetName("link")), "href"),
					Title = a.desc, 
					Description = a.desc,
					Author = TwitterAuthorFromAuthorString(Utilities.SafeElementValue(a.entry.Element(ns.GetName("author")), ns.GetName("name"))),
					TimeStamp = SafeParse(Utilities.SafeElementValue(a.entry, ns.GetName("published"))),
				})
				.OfType<SocialActivity>();
		}
		#endregion

		#region Private Methods
		private static string TwitterContentDecode(string content)
		{
			// Tweet content arrives HTML-encoded, so it is decoded, &apos; is turned into an
			// apostrophe, and then the markup is stripped.
			return Utilities.StripMarkup(HttpUtility.HtmlDecode(content).Replace("&apos;", "'"));
		}

		private static string TwitterAuthorFromAuthorString(string authorString)
		{
			if (string.IsNullOrEmpty(authorString)) return null;
			var index = authorString.IndexOf(" ");
			if (index < 0) return "@" + authorString;
			return "@" + authorString.Substring(0, index);
		}
		#endregion
	}
}
