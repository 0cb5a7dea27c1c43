/*
 * Wraps one SocialActivity that can be read or replaced.
 */
namespace DalsaBex.SocialReader.Lists
{
    public interface ISocialActivityWrapper
    {
        SocialActivity SocialActivity { get; set; }
    }
}
