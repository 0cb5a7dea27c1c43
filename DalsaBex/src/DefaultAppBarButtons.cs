/*
 * Placeholder application bar button enum for pages that have no buttons.
 */
namespace DalsaBex
{
    public enum DefaultAppBarButtons
    {
        None
    }
}
