using Xunit;

namespace DalsaBex.Tests
{
    public class SettingsTests
    {
        /// <summary>An app's settings, as CoreSettings and the social networks' settings are written.</summary>
        class CoreStyleSettings : DalsaBex.ApplicationSettings
        {
            public string Name
            {
                get { return RetrieveSetting<string>("name"); }
                set { WriteSetting("name", value); }
            }

            public int Count
            {
                get { return RetrieveSetting(() => Count); }
                set { WriteSetting(() => Count, value); }
            }
        }

        class ReaderStyleSettings : DalsaBex.Settings.ApplicationSettings
        {
            public string Name
            {
                get { return RetrieveSetting<string>("name"); }
                set { WriteSetting("name", value); }
            }
        }

        [Fact]
        public void AWrittenValueReadsBackFromStorage()
        {
            new CoreStyleSettings { Name = "n", Count = 4 };
            var fresh = new CoreStyleSettings();
            Assert.Equal("n", fresh.Name);
            Assert.Equal(4, fresh.Count);

            new ReaderStyleSettings { Name = "r" };
            Assert.Equal("r", new ReaderStyleSettings().Name);
        }
    }
}
