/*
 * Bit flags that combine with |, e.g. Profile | Post = 3.
 */
using System;
namespace DalsaBex.Social
{
    [Flags()]
    public enum SocialPermission
    {
        None = 0,
        Profile = 1,
        Post = 2,
        CheckIn = 4
    }
}
