/*
 * Chooses a design-time or run-time repository. When the configuration is set outside the
 * designer, it builds the filtered lists from the configuration's list definitions into that
 * repository.
 */
using System.Windows.Controls;
using System.ComponentModel;
using DalsaBex;
using DalsaBex.Interfaces;
using DalsaBex.BaseClasses;

namespace DalsaBex.SocialReader
{
	public class ViewModelLocator : LocatorBase
	{
		public ViewModelLocator()
		{
			if (DesignerProperties.IsInDesignTool)
			{
				Repository = new DesignTimeRepository();
			}
			else
			{
				Repository = new RunTimeRepository();
			}
		}

		public DalsaBex.SocialReader.ReaderConfiguration Configuration
		{
			get { return (Repository as IRepository).Configuration; }
			set
			{
				(Repository as IRepository).Configuration = value;

				if ((value != null) &&
					(!DesignerProperties.IsInDesignTool))
				{
					// The lists are appended to the repository's existing FilteredLists and do not
					// replace them.
					value.Lists.CreateActivityFilters((Repository as IRepository).FilteredLists);
				}
			}
		}
	}
}
