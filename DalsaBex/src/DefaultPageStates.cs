/*
 * Placeholder page state enum with a single base state value.
 */
namespace DalsaBex
{
    public enum DefaultPageStates
    {
        Base
    }
}
