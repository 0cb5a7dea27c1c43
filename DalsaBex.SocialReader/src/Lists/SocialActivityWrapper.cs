/*
 * Pairs a social activity with three visibility values that the views bind to for the full,
 * limited and trial-over states.
 */
using System.Windows;

namespace DalsaBex.SocialReader.Lists
{
	public class SocialActivityWrapper : ISocialActivityWrapper
	{
		public SocialActivity SocialActivity { get; set; }

		public Visibility FullFunctionalityVisibility { get; set; }
		public Visibility LimitedFunctionalityVisibility { get; set; }
		public Visibility TrialModeOverVisibility { get; set; }
	}
}
