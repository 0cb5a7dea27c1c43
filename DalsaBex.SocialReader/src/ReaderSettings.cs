/*
 * Keeps the reader's persistent state through the inherited setting and disk-cache helpers of
 * ApplicationSettings, reached through one shared instance. Flags and the first-run time go into
 * the setting store, and activity arrays are cached in one file per source, named after that
 * source.
 */
using System;
using DalsaBex.Settings;

namespace DalsaBex.SocialReader
{
	public class ReaderSettings : ApplicationSettings
	{
		static ReaderSettings()
		{
			Instance = new ReaderSettings();
		}

		public static ReaderSettings Instance { get; private set; }

		public bool UpdateCompletedOnLaunch
		{
			get { return RetrieveSetting<bool>("UpdateCompleted"); }
			set { WriteSetting("UpdateCompleted", value); }
		}

		public DateTime FirstRun
		{
			get
			{
				var value = RetrieveSetting<DateTime>("FirstRun");

				// default(DateTime) means nothing has been stored yet, so the first read records
				// the current time and every later read returns that same value.
				if (value == default(DateTime))
				{
					value = DateTime.Now;
					WriteSetting("FirstRun", value);
				}

				return value;
			}
		}

		/// <summary>
		/// The source's link to older activities, as its feed gave it.
		/// </summary>
		public void WriteMoreLink(DalsaBex.SocialReader.SocialSource source, string link)
		{
			WriteSetting("MoreLink_" + source.Name, link);
		}

		public string RetrieveMoreLink(DalsaBex.SocialReader.SocialSource source)
		{
			return RetrieveSetting<string>("MoreLink_" + source.Name);
		}

		/// <summary>
		/// The source's link to newer activities, as its feed gave it.
		/// </summary>
		public void WriteRefreshLink(DalsaBex.SocialReader.SocialSource source, string link)
		{
			WriteSetting("RefreshLink_" + source.Name, link);
		}

		public string RetrieveRefreshLink(DalsaBex.SocialReader.SocialSource source)
		{
			return RetrieveSetting<string>("RefreshLink_" + source.Name);
		}

		private const string ActivitiesFileName = "socialactivities_{0}.json";
		public bool SaveActivities(DalsaBex.SocialReader.SocialActivity[] activities, DalsaBex.SocialReader.SocialSource source)
		{
			// A source named "Twitter" would map to socialactivities_Twitter.json, so saving and
			// loading the same source use the same file.
			var name = string.Format(ActivitiesFileName, source.Name);
			return CacheToDisk(activities, name);
		}

		public DalsaBex.SocialReader.SocialActivity[] LoadActivities(DalsaBex.SocialReader.SocialSource source)
		{
			var name = string.Format(ActivitiesFileName, source.Name);
			return LoadFromDisk<DalsaBex.SocialReader.SocialActivity[]>(name);
		}
    }
}
