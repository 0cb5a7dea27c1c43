/*
 * Tests the two ApplicationSettings base classes through small subclasses that expose their
 * protected members. A fresh instance reads what another wrote, so values live in a shared store
 * and not in the object. The restart test unloads IsolatedStorageSettings.ApplicationSettings
 * after the app exits, to show that values were saved and come back with their types. Both classes
 * also cache an object graph to a file in isolated storage and remove it when asked to cache null.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using DalsaBex.Social;
using DalsaBex.Social.BaseClasses;
using Xunit;

namespace DalsaBex.Tests
{
    /// <summary>
    /// Recursive data contract, so caching must serialise a nested list.
    /// </summary>
    [DataContract]
    public class Cached
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public List<Cached> Children { get; set; }
    }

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
                // The key comes from the expression; an unset or cleared Count reads as 0.
                get { return RetrieveSetting(() => Count); }
                set { WriteSetting(() => Count, value); }
            }

            public DateTime Stamp
            {
                get { return RetrieveSetting<DateTime>(StampKey); }
                set { WriteSetting(StampKey, value); }
            }

            private string StampKey() { return "stamp"; }

            public bool Exists(string key) { return ValueExists(key); }
            public bool CountExists() { return ValueExists(() => Count); }
            public void ClearName() { ClearSetting("name"); }
            public void ClearCount() { ClearSetting(() => Count); }
            public void ClearStamp() { ClearSetting(StampKey); }
            public bool Cache(object data) { return CacheToDisk(data, "settings-test.json"); }
            public T Load<T>() { return LoadFromDisk<T>("settings-test.json"); }
            public void Put(string key, object value) { WriteSetting(key, value); }
            public T Get<T>(string key) { return RetrieveSetting<T>(key); }
        }

        class ReaderStyleSettings : DalsaBex.Settings.ApplicationSettings
        {
            public string Name
            {
                get { return RetrieveSetting<string>("reader-name"); }
                set { WriteSetting("reader-name", value); }
            }

            public bool Exists() { return ValueExists("reader-name"); }
            public void Clear() { ClearSetting("reader-name"); }
            public bool Cache(object data) { return CacheToDisk(data, "reader-test.json"); }
            public T Load<T>() { return LoadFromDisk<T>("reader-test.json"); }
        }

        [Fact]
        public void SettingsWriteReadClearAndCacheToDisk()
        {
            var settings = new CoreStyleSettings { Name = "n", Count = 4, Stamp = new DateTime(2012, 1, 2) };
            var fresh = new CoreStyleSettings();
            Assert.Equal("n", fresh.Name);
            Assert.Equal(4, fresh.Count);
            Assert.Equal(new DateTime(2012, 1, 2), fresh.Stamp);
            // The expression key can also be found by its built name, so both ways of asking
            // agree.
            Assert.True(fresh.Exists("CoreStyleSettings:Count") && fresh.CountExists() && fresh.Exists("stamp"));

            settings.ClearName();
            settings.ClearCount();
            settings.ClearStamp();
            Assert.Null(settings.Name);
            Assert.Equal(0, settings.Count);
            // A cleared DateTime reads back as DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, settings.Stamp);
            Assert.False(settings.CountExists());
            settings.Name = "again";
            // Removes the literal-key setting too.
            settings.ClearAllSettings();
            Assert.Null(settings.Name);

            var graph = new Cached { Name = "root", Children = new List<Cached> { new Cached { Name = "leaf" } } };
            Assert.True(settings.Cache(graph));
            Assert.Equal("leaf", new CoreStyleSettings().Load<Cached>().Children[0].Name);
            // Caching null removes the file instead of writing an empty one, and loading a missing
            // file gives null.
            Assert.True(settings.Cache(null));
            Assert.False(IsolatedStorageFile.GetUserStoreForApplication().FileExists("settings-test.json"));
            Assert.Null(settings.Load<Cached>());

            var reader = new ReaderStyleSettings { Name = "r" };
            Assert.Equal("r", new ReaderStyleSettings().Name);
            Assert.True(reader.Exists());
            reader.Clear();
            Assert.Null(reader.Name);
            reader.Name = "r2";
            reader.ClearAllSettings();
            Assert.Null(reader.Name);
            Assert.True(reader.Cache(graph));
            Assert.Equal("root", reader.Load<Cached>().Name);
            Assert.True(reader.Cache(null));
            Assert.Null(reader.Load<Cached>());
        }

        [Fact]
        public void SettingsSurviveARestart()
        {
            // Clears values earlier tests may have left, before the new app starts.
            new CoreStyleSettings().ClearAllSettings();
            var app = Phone.NewApp();
            // The instance is not kept; setting Name writes to the shared store at once.
            new ReaderStyleSettings { Name = "r" };
            var stamp = DateTime.Now;
            var id = Guid.NewGuid();
            var core = new CoreStyleSettings { Name = "n", Count = 4, Stamp = stamp };
            core.Put("id", id);
            core.Put("list", new List<string> { "a", "b" });
            core.Put("profile", new BaseProfile { AccessToken = "t", Id = "7", Permissions = SocialPermission.Profile });
            // Values are saved when the app exits. After Unload, the reads below must come from
            // what was saved.
            app.Exit();

            IsolatedStorageSettings.ApplicationSettings.Unload();
            var fresh = new CoreStyleSettings();
            Assert.Equal("r", new ReaderStyleSettings().Name);
            Assert.Equal("n", fresh.Name);
            Assert.Equal(4, fresh.Count);
            Assert.Equal(stamp, fresh.Stamp);
            // A Guid, a list and a profile round-trip with their types; the profile is read back
            // through the ISocialProfile interface.
            Assert.Equal(id, fresh.Get<Guid>("id"));
            Assert.Equal(new List<string> { "a", "b" }, fresh.Get<List<string>>("list"));
            var profile = fresh.Get<ISocialProfile>("profile");
            Assert.Equal("t 7 Profile", profile.AccessToken + " " + profile.Id + " " + profile.Permissions);
            fresh.ClearAllSettings();
        }
    }
}
