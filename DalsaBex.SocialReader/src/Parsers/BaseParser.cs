/*
 * Base for feed parsers, giving subclasses a date parser that never throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalsaBex.SocialReader.Parsers
{
  public abstract class BaseParser : ISourceParser
  {
    #region ISourceParser Members

    public abstract IEnumerable<SocialActivity> Parse(SocialSource source,
      Stream activityStream);

    #endregion

    /// <summary>
    /// Tries a plain parse first. On failure it applies each TimeZones pair in order, replacing the
    /// pair's first string with its second, and parses again. It returns DateTime.MinValue if both
    /// attempts fail.
    /// </summary>
    protected internal static DateTime SafeParse(string dateString)
    {
      try
      {
        return DateTime.Parse(dateString);
      }
      catch
      {
        try
        {
          dateString = RunTimeRepository
            .TimeZones.Aggregate(dateString, (current, timeZone) 
              => current.Replace(timeZone[0], timeZone[1]));
          return DateTime.Parse(dateString);
        }
        catch (Exception)
        {
        }
        return DateTime.MinValue;
      }
    }
  }
}
