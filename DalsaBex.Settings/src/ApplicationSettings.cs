/*
 * Keeps settings in two layers, a per-instance dictionary in front of the application's
 * IsolatedStorageSettings, and serializes whole objects as JSON files in isolated storage.
 * Subclasses expose typed properties over RetrieveSetting and WriteSetting; SecuritySettings, for
 * instance, reads "TwitterUserInfo" this way. Reads that fail are repaired: a bad cast drops the
 * entry, and a storage failure wipes every setting. The file helpers report failure through false
 * or default(T) instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;

namespace DalsaBex.Settings
{
    public abstract class ApplicationSettings
    {
        /// <summary>
        /// Per-instance cache, so two subclasses share the stored values but not each other's
        /// cached copies.
        /// </summary>
        private readonly Dictionary<string, object> inMemorySettings = new Dictionary<string, object>();

        /// <summary>
        /// Static, so one lock guards every subclass instance. Monitor locks are reentrant, which
        /// lets the methods below call each other while already holding it.
        /// </summary>
        private static readonly object LockObject = new object();
        /// <summary>
        /// Used only by CacheToDisk and LoadFromDisk, which take no lock.
        /// </summary>
        private IsolatedStorageFile Store = IsolatedStorageFile.GetUserStoreForApplication();

        protected T RetrieveSetting<T>(string settingKey)
        {
            lock (LockObject)
            {
                object setting;
                try
                {
                    if (this.inMemorySettings.TryGetValue(settingKey, out setting))
                    {
                        // A cached value of another type throws InvalidCastException here; the
                        // entry is then dropped and the stored value is tried instead.
                        return (T)setting;
                    }
                }
                catch
                {
                    this.ClearInMemorySetting(settingKey);
                }

                try
                {
                    if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(settingKey, out setting))
                    {
                        // The stored value is cached before the cast, so the cache matches storage
                        // even when the cast then fails.
                        this.inMemorySettings[settingKey] = setting;
                        try
                        {
                            return (T)setting;
                        }
                        catch
                        {
                            // A stored value that cannot be cast to T is removed from both layers,
                            // so the next read returns default(T) straight away.
                            this.ClearSetting(settingKey);
                        }
                    }
                }
                catch
                {
                    // Any other failure reading storage clears the whole application store, not
                    // just this key.
                    this.ClearAllSettings();
                }

                // Reached when the key is absent or was just removed; reference types give null.
                return default(T);
            }
        }

        protected void ClearInMemorySetting(string settingKey)
        {
            lock (LockObject)
            {
                if (this.inMemorySettings.ContainsKey(settingKey))
                {
                    this.inMemorySettings.Remove(settingKey);
                }
            }
        }

        protected void ClearSetting(string settingKey)
        {
            lock (LockObject)
            {
                try
                {
                    this.ClearInMemorySetting(settingKey);

                    if (IsolatedStorageSettings.ApplicationSettings.Contains(settingKey))
                    {
                        IsolatedStorageSettings.ApplicationSettings.Remove(settingKey);
                    }
                }
                catch
                {
                    this.ClearAllSettings();
                }
            }
        }

        /// <summary>
        /// The cache is updated first, so if saving throws, the new value still answers
        /// RetrieveSetting for this instance until it is restarted.
        /// </summary>
        protected void WriteSetting(string settingKey, object value)
        {
            lock (LockObject)
            {
                this.inMemorySettings[settingKey] = value;
                try
                {
                    IsolatedStorageSettings.ApplicationSettings[settingKey] = value;
                    // Saved on every write, so each setter pays a full save.
                    IsolatedStorageSettings.ApplicationSettings.Save();
                }
                catch
                {
                }
            }
        }

        protected bool ValueExists(string settingKey)
        {
            lock (LockObject)
            {
                // Checks storage only, so a value that lives just in the cache after a failed save
                // is reported as absent.
                return IsolatedStorageSettings.ApplicationSettings.Contains(settingKey);
            }
        }

        /// <summary>
        /// Clears the application-wide IsolatedStorageSettings, including keys written by other
        /// subclasses.
        /// </summary>
        public void ClearAllSettings()
        {
            lock (LockObject)
            {
                this.inMemorySettings.Clear();
                try
                {
                    IsolatedStorageSettings.ApplicationSettings.Clear();
                    IsolatedStorageSettings.ApplicationSettings.Save();
                }
                catch
                {
                }
            }
        }

        protected bool CacheToDisk(object dataToCache, string fileName, IEnumerable<Type> knownTypes = null)
        {
            try
            {
                // Passing null means delete: an absent file is not an error, so this returns true
                // either way.
                if (dataToCache == null)
                {
                    // Remove file
                    if (this.Store.FileExists(fileName))
                    {
                        this.Store.DeleteFile(fileName);
                    }

                    return true;
                }

                // Uses the runtime type rather than a declared one; knownTypes lets members typed
                // as a base class carry derived instances.
                var serializer = new DataContractJsonSerializer(dataToCache.GetType(), knownTypes);

                // FileMode.Create truncates an existing file, so a shorter object leaves no old
                // bytes behind.
                using (var fs = this.Store.OpenFile(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    serializer.WriteObject(fs, dataToCache);
                }

                return true;
            }
            catch (Exception)
            {
                // Any I/O or serialization error is reported only as false.
                return false;
            }
        }

        /// <summary>
        /// Returns default(T) both for a missing file and for one that fails to read, so callers
        /// cannot tell the two apart.
        /// </summary>
        protected T LoadFromDisk<T>(string fileName, IEnumerable<Type> knownTypes = null)
        {
            try
            {
                var serializer = new DataContractJsonSerializer(typeof(T), knownTypes);

                if (!this.Store.FileExists(fileName))
                {
                    return default(T); // Not in store
                }

                using (var fs = this.Store.OpenFile(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    return (T)serializer.ReadObject(fs);
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
