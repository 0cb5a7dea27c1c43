/*
 * A named list whose filters decide which activities it shows; in XAML, child elements are added
 * to Filters.
 */
using DalsaBex.SocialReader.Lists.Filters;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DalsaBex.SocialReader.Lists
{
	[ContentProperty("Filters")]
	public class ReaderList : IReaderList
	{
		public string ListName { get; set; }
		public List<Filters.IListFilter> Filters { get; private set; }

		public ReaderList()
		{
			Filters = new List<Filters.IListFilter>();
		}
	}
}
