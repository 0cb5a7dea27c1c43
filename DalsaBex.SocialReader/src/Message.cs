/*
 * Defines the serializable model for a social feed reader: activities with their media enclosures
 * and source, the source descriptor, and the reader's configuration. SocialActivity derives from
 * NotifyBase, and its read flag raises change notifications so the bound visibility properties
 * refresh with it. Many read-only properties turn state into a Visibility through ToVisibility, so
 * views can bind to them directly. ReaderConfiguration gathers service credentials, trial
 * settings, the source list and the display mode, which can be set as either text or an enum.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using DalsaBex.BaseClasses;

namespace DalsaBex.SocialReader
{
	[DataContract]
	public class Enclosure
	{
		[DataMember]
		public EnclosureOptions Type { get; set; }

		[DataMember]
		public string Url { get; set; }

		[DataMember]
		public string IconUrl { get; set; }

		[DataMember]
		public string Caption { get; set; }

		[DataMember]
		public string ImageUrl { get; set; }
	}

	[DataContract]
	public class SocialActivity : NotifyBase
	{
		/// <summary>
		/// Unique identifier for this social activity
		/// </summary>
		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public System.DateTime TimeStamp { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public string Author { get; set; }

		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public string Url { get; set; }

		[DataMember]
		public SocialSource FeedSource { get; set; }

		[DataMember]
		public Enclosure[] Enclosures { get; set; }
		
		#region Read State

		[DataMember]
		public bool Read
		{
			get { return read; }
			set 
			{
				// Returning early when the value is unchanged avoids needless notifications.
				// ReadVisibility and NotReadVisibility have no setters and derive from Read, so
				// they are announced here alongside it.
				if (Read == value)
					return;

				read = value; 
				RaisePropertyChanged(() => Read);
				RaisePropertyChanged(() => ReadVisibility);
				RaisePropertyChanged(() => NotReadVisibility);
			}
		}
		/// <summary>
		/// Derived from Read, so it is left out of serialization and rebuilt from the stored flag.
		/// </summary>
		[IgnoreDataMember]
		public Visibility ReadVisibility
		{
			get { return Read.ToVisibility(); }
		}
		[IgnoreDataMember]
		public Visibility NotReadVisibility
		{
			get { return (!Read).ToVisibility(); }
		}

		private bool read;

		#endregion

		#region Enclosure Helper properties

		public Enclosure[] ImageEnclosures
		{
			get
			{
				// Returns null rather than an empty array when there are no enclosures, so callers
				// must check for null.
				if (Enclosures == null)
					return null;

				// Builds a new filtered array on each get. For example, one image and two video
				// enclosures give a one-element array here.
				return Enclosures.Where(enc => enc.Type == EnclosureOptions.Image).ToArray();
			}
		}
		public Enclosure[] VideoEnclosures
		{
			get
			{
				if (Enclosures == null)
					return null;

				return Enclosures.Where(enc => enc.Type == EnclosureOptions.Video).ToArray();
			}
		}
		public Visibility ImageEnclosuresVisibility
		{
			get
			{
				// Collapsed both when Enclosures is null and when none of the enclosures is an
				// image.
				if (Enclosures == null)
					return Visibility.Collapsed;

				return (Enclosures.Where(enc => enc.Type == EnclosureOptions.Image).FirstOrDefault() != null).ToVisibility();
			}
		}
		public Visibility VideoEnclosuresVisibility
		{
			get
			{
				if (Enclosures == null)
					return Visibility.Collapsed;

				return (Enclosures.Where(enc => enc.Type == EnclosureOptions.Video).FirstOrDefault() != null).ToVisibility();
			}
		}

		#endregion

		#region URL Shortened

		public bool HasShortenedUrl
		{
			// Reads the backing field rather than ShortenedUrl, because that getter falls back to
			// Url and would hide whether a distinct short form was stored.
			get { return !string.IsNullOrEmpty(shortenedUrl) && shortenedUrl != Url; }
		}

		[DataMember]
		public string ShortenedUrl
		{
			// When nothing or an empty string is stored, Url is returned, so binding sites always
			// get some link.
			get { return string.IsNullOrEmpty(shortenedUrl) ? Url : shortenedUrl; }
			set { shortenedUrl = value; }
		}
		private string shortenedUrl;

		#endregion

		#region Source Image

		private const string BlogSourceLogoUrl = "/DalsaBex.SocialReader;component/Images/rss_logo.png";
		private const string TwitterSourceLogoUrl = "/DalsaBex.SocialReader;component/Images/twitter_logo.png";
		private const string FacebookSourceLogoUrl = "/DalsaBex.SocialReader;component/Images/facebook_logo.png";

		public string SourceImage
		{ 
			get 
			{
				// FeedSource must be set before this is read. Any source other than RSS, Atom or
				// Twitter gets the Facebook logo.
				switch (FeedSource.Source)
				{
					case Source.RSS:
					case Source.Atom:
						return BlogSourceLogoUrl;
			
					case Source.Twitter:
						return TwitterSourceLogoUrl;
			
					default:
						return FacebookSourceLogoUrl;
				}
			}
		}

		#endregion

		public Visibility TitleVisibility
		{
			// Hides the title element for activities that carry no title.
			get { return (!string.IsNullOrEmpty(Title)).ToVisibility(); }
		}
	}



	public class ReaderConfiguration
	{
		public string FeedbackEmailAddress { get; set; }

		#region Twitter / Facebook Configuration

		public string TwitterApiKey { get; set; }
		public string TwitterSecret { get; set; }
		public string FacebookApiId { get; set; }

		#endregion

		#region BitLY Configuration

		public string BitLyApiKey { get; set; }
		public string BitLyUserName { get; set; }
	
		#endregion

		#region AdMob Configuration

		public string AdGacAppId { get; set; }
	#endregion

		#region Trial Configuration

		public bool FullFunctionalityInTrialMode { get; set; }
		public int FullFunctionalityTrialModeLengthInDays { get; set; }
		public int TrialModeLengthInDays { get; set; }

		#endregion

		#region Sources

		public List<SocialSource> Sources { get; set; }

		#endregion

		#region Lists

		public Lists.IActivityFilter Lists { get; set; }

		#endregion

		#region Display Mode

		public string DisplayMode
		{
			// DisplayMode and Mode are two views of one stored value: setting the text parses it
			// into Mode, and reading it gives back Mode's name.
			get { return Mode.ToString(); }
			set { Mode = Utilities.EnumParse<DisplayModeOptions>(value, true); }
		}
		public DisplayModeOptions Mode { get; set; }

		#endregion

		public ReaderConfiguration()
		{
			// Sources starts as an empty list so callers can add to it without a null check. Lists
			// is left null.
			Sources = new List<SocialSource>();
		}
	}
	[DataContract]
	public class SocialSource
	{
		[DataMember]
		public Source Source { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public bool OnDemand { get; set; }
	}
}
