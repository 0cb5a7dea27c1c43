/*
 * Picks the download address for a Twitter search source: a stored "more" or refresh link if one
 * exists, else a new Atom search built from the URL-encoded source Id.
 */
using System.Net;

namespace DalsaBex.SocialReader.SourceUrls
{
	public class TwitterSourceUrl : ISourceUrl
	{
		public string SourceDownloadUrl(SocialSource source, bool more)
		{
			string downloadUrl;

			if (more)
			{
				downloadUrl = ReaderSettings.Instance.RetrieveMoreLink(source);
			}
			else
			{
				downloadUrl = ReaderSettings.Instance.RetrieveRefreshLink(source);
			}

			if (!string.IsNullOrEmpty(downloadUrl)) return downloadUrl;

			return string.Format("http://search.twitter.com/search.atom?q={0}", 
				HttpUtility.UrlEncode(source.Id));
		}
	}
}
