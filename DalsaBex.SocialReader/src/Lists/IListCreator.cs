/*
 * Declares one operation that builds activity lists from a repository.
 */
namespace DalsaBex.SocialReader.Lists
{
  public interface IListCreator
  {
    void CreateActivityLists(IRepository repository);
  }
}
