/*
 * Default filter that includes every activity except null.
 */
namespace DalsaBex.SocialReader.Lists.Filters
{
	public class BaseListFilter : IListFilter
	{
		public virtual bool IncludeInList(SocialActivity activity)
		{
			if (activity == null) return false;
			return true;
		}
	}
}
