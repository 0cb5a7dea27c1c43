/*
 * Maps each entry of an Atom feed to an activity with its id, first link, title, summary and
 * published date. No paging links are stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DalsaBex.SocialReader.Parsers
{
	public class AtomParser<TSocialActivity> : BaseParser where TSocialActivity :
		SocialActivity, new()
	{
		public override IEnumerable<SocialActivity> Parse(SocialSource source, System.IO.Stream activityStream)
		{
			//Read the source stream, and turn it into a list of Atom entries
			var root = XElement.Load(activityStream);
			var ns = XNamespace.Get("http://www.w3.org/2005/Atom");

			return root.Descendants(ns.GetName("entry"))
				.Select(entry => new {entry, title = Utilities.SafeElementValue(entry, ns.GetName("title"))})
				.Select(a => new {a.entry, a.title, descContainer = Utilities.SafeElementValue(a.entry, ns.GetName("content"))})
				.Select(a => new
				{
					a.entry,
					a.title,
					description = Utilities.SafeElementValue(a.entry, ns.GetName("summary")).Replace("[...]", "")
				})
				.Select(a => new TSocialActivity
				{
					Id = Utilities.SafeElementValue(a.entry, ns.GetName("id")),
					Url = Utilities.SafeAttributeValue(a.entry.Element(ns.GetName("link")), "href"),
					Title = a.title,
					Description = a.description,
					TimeStamp = SafeParse(Utilities.SafeElementValue(a.entry, ns.GetName("published"))),
				})
				.OfType<SocialActivity>();
		}
	}
}
