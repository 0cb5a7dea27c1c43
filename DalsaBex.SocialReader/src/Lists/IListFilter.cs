/*
 * Filters activities by an inclusion test under a settable list name.
 */
namespace DalsaBex.SocialReader.Lists
{
    public interface IListFilter
    {
		bool IncludeInList(SocialActivity activity);
		string ListName {get;set;}
	}
}
