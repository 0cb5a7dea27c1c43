/*
 * Data contracts for the Facebook JSON response: the data array of messages and the paging object
 * holding the previous and next page addresses.
 */
using System.Runtime.Serialization;

namespace DalsaBex.SocialReader.Parsers
{
	[DataContract]
	public class DataWrapper
	{
		[DataMember(Name = "data")]
		public MessageData[] Data { get; set; }

		[DataMember(Name = "paging")]
		public PagingData Paging { get; set; }
	}

	[DataContract]
	public class LikesData
	{
		[DataMember(Name = "count")]
		public int Count { get; set; }
	}

	[DataContract]
	public class PagingData
	{
		[DataMember(Name = "previous")]
		public string Previous { get; set; }

		[DataMember(Name = "next")]
		public string Next { get; set; }
	}
}
