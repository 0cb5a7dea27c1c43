/*
 * Read-only key/value pair appended to navigation URIs as a query-string entry.
 */
namespace DalsaBex.Interfaces
{
    public interface INavigationParameter
    {
        string Key { get; }
        string Value { get; }
    }
}
