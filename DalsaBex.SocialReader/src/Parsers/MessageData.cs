/*
 * Data contract for one message of the Facebook JSON response, as the feed sends it.
 */
using System;
using System.Runtime.Serialization;

namespace DalsaBex.SocialReader.Parsers
{
	[DataContract]
	public class MessageData
	{
		[DataMember(Name = "id")]
		public string Id { get; set; }

		[DataMember(Name = "name")]
		public string Title { get; set; }

		[DataMember(Name = "message")]
		public string Message { get; set; }

		[DataMember(Name = "type")]
		public string Type { get; set; }

		[DataMember(Name = "link")]
		public string Link { get; set; }

		[DataMember(Name = "icon")]
		public string Icon { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "picture")]
		public string Picture { get; set; }

		[DataMember(Name = "created_time")]
		public string CreatedTime { get; set; }

		/// <summary>
		/// The message's link, else its page on Facebook.
		/// </summary>
		public string Url
		{
			get { return Link ?? "http://www.facebook.com/" + Id; }
		}

		public DateTime Created
		{
			get { return BaseParser.SafeParse(CreatedTime); }
		}
	}
}
