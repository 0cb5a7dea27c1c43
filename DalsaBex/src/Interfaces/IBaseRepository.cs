/*
 * Marks an application's repository, the data source that a locator hands to its view models.
 */
namespace DalsaBex.Interfaces
{
    public interface IBaseRepository
    {
    }
}
