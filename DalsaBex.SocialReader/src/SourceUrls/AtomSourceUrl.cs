/*
 * The Atom feed address is the source Id; there is no "more" page, so that case returns null.
 */
namespace DalsaBex.SocialReader.SourceUrls
{
	public class AtomSourceUrl : ISourceUrl
	{
		public string SourceDownloadUrl(SocialSource source, bool more)
		{
			if (more)
			{
				return null;
			}
			return source.Id;
		}
	}
}
