/*
 * Describes a named reader list and the filters attached to it.
 */
using System.Collections.Generic;
using DalsaBex.SocialReader.Lists.Filters;


namespace DalsaBex.SocialReader.Lists
{
  public interface IReaderList
  {
    string ListName { get; set; }
    List<Filters.IListFilter> Filters { get; }
  }
}
