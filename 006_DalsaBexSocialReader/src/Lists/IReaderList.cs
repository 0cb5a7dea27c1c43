using System.Collections.Generic;
using DalsaBex.SocialReader.Lists.Filters;


namespace DalsaBex.SocialReader.Lists
{
  public interface IReaderList
  {
    string ListName { get; set; }
    List<IListFilter> Filters { get; }
  }
}
