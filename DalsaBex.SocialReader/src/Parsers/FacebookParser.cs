/*
 * Reads a Facebook JSON feed into DataWrapper, records its next and previous paging links for
 * "more" and refresh, and maps each message to an activity. Video, link and photo messages also
 * carry one enclosure, whose image address is taken from the picture URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;

namespace DalsaBex.SocialReader.Parsers
{
	public class FacebookParser<TSocialActivity> : BaseParser where TSocialActivity : 
		SocialActivity, new()
	{
		#region Overrides
		public override IEnumerable<SocialActivity> Parse(SocialSource source, Stream activityStream)
		{
			var json = new DataContractJsonSerializer(typeof(DataWrapper));
			var wrapper = json.ReadObject(activityStream) as DataWrapper;

			// Missing or empty data returns no activities and leaves the stored paging links
			// unchanged.
			if (wrapper == null || wrapper.Data == null || wrapper.Data.Length == 0)
			{
				return new SocialActivity[0];
			}

			// Next serves "more" requests and previous serves refreshes; a reply without paging
			// leaves the stored links unchanged.
			if (wrapper.Paging != null)
			{
				ReaderSettings.Instance.WriteMoreLink(source, wrapper.Paging.Next);
				ReaderSettings.Instance.WriteRefreshLink(source, wrapper.Paging.Previous);
			}

			//Load the socialActivities from the message data
			return wrapper.Data
				.Select(msg => new TSocialActivity
				{
					Id = msg.Id,
					Title = msg.Title,
					Description =  msg.Message,
					Url = msg.Url,
					TimeStamp = msg.Created,
					Enclosures = BuildLinks(msg),
				}).OfType<SocialActivity>();
		}
		#endregion

		/// <summary>
		/// The three handled types differ only in enclosure Type; any other type gives an empty
		/// array.
		/// </summary>
		private static Enclosure[] BuildLinks(MessageData msg)
		{
			var links = new List<Enclosure>();

			switch (msg.Type)
			{
				case "video":
					links.Add(new Enclosure
					{
						Url = msg.Link,
						IconUrl = msg.Icon,
						Caption = msg.Description,
						ImageUrl = ExtractUrl(msg.Picture),
						Type = EnclosureOptions.Video
					});
					break;
				case "link":
					links.Add(new Enclosure
					{
						Url = msg.Link,
						IconUrl = msg.Icon,
						Caption = msg.Description,
						ImageUrl = ExtractUrl(msg.Picture),
						Type = EnclosureOptions.Link
					});
					break;
				case "photo":
					links.Add(new Enclosure
					{
						Url = msg.Link,
						IconUrl = msg.Icon,
						Caption = msg.Description,
						ImageUrl = ExtractUrl(msg.Picture),
						Type = EnclosureOptions.Image
					});
					break;
			}

			return links.ToArray();
		}

		private static string ExtractUrl(string picture)
		{
			if (string.IsNullOrEmpty(picture)) return null;

			var urlArguments = picture.Split(new[] { '=', '&' });
			for (var argIndex = 0; argIndex < urlArguments.Length; argIndex++)
			{
				if (urlArguments[argIndex] != "url") continue;

				var src = urlArguments[argIndex + 1];
				return HttpUtility.UrlDecode(src);
			}

			return picture;
		}
	}
}
