/*
 * Turns a raw activity stream from one social source into activities.
 */
using System.Collections.Generic;
using System.IO;


namespace DalsaBex.SocialReader.Parsers
{
  public interface ISourceParser
  {
    IEnumerable<SocialActivity> Parse(SocialSource source, Stream activityStream);
  }
}
