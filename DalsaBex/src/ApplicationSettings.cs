/*
 * Stores typed settings under string keys, with an in-memory dictionary for each instance in front
 * of IsolatedStorageSettings.ApplicationSettings, and caches whole objects as JSON files in the
 * application's isolated store. A key comes from a type name, a property expression, a key
 * function or a plain string, and every overload reduces to the string form. Reads look in memory
 * first, then in stored settings, and copy a stored hit into memory; writes go to both. A cast
 * that fails drops that setting, and a storage error while reading or clearing wipes every
 * setting. Settings calls share one static lock, and the file cache has its own lock for each
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.IO;

namespace DalsaBex
{
    public abstract class ApplicationSettings
    {
        /// <summary>
        /// Static, so every settings instance serializes on it; Monitor is re-entrant, which lets
        /// ClearSetting call ClearInMemorySetting and ClearAllSettings while holding it.
        /// </summary>
        private readonly static object LockObject = new object();
        /// <summary>
        /// Kept for each instance: once another instance has cached a key, it keeps reading its own
        /// copy and does not see writes made through this one.
        /// </summary>
        private readonly Dictionary<string, object> inMemorySettings = new Dictionary<string, object>();
        private IsolatedStorageFile Store = IsolatedStorageFile.GetUserStoreForApplication();
        private object cacheLock = new object();

        protected ApplicationSettings()
        {
        }

        protected T RetrieveSetting<T>()
        {
            // For example, RetrieveSetting<DateTime>() reads the key "DateTime".
            return RetrieveSetting<T>(typeof(T).Name);
        }

        protected T RetrieveSetting<T>(Expression<Func<T>> propertySelector)
        {
            return RetrieveSetting<T>(SettingKeyFromProperty(propertySelector));
        }

        protected T RetrieveSetting<T>(Func<string> keyMethod)
        {
            return RetrieveSetting<T>(keyMethod());
        }

        protected T RetrieveSetting<T>(string settingKey)
        {
            lock (LockObject)
            {
                object setting;
                try
                {
                    // A memory hit of the wrong type throws on the cast, is dropped from memory by
                    // the catch, and the read then tries storage.
                    if (inMemorySettings.TryGetValue(settingKey, out setting))
                        return (T)setting;
                }
                catch
                {
                    // Some mangling has fouled up %AppData%\Local\Microsoft\Windows\IsolatedStore, so blow it away (will throw UnauthorizedAccessException)
                    ClearInMemorySetting(settingKey);
                }

                try
                {
                    if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(settingKey, out setting))
                    {
                        // Cached before the cast; if the cast fails, ClearSetting removes the
                        // entry from both memory and storage.
                        inMemorySettings[settingKey] = setting;
                        try
                        {
                            return (T)setting;
                        }
                        catch
                        {
                            // Some mangling has fouled up %AppData%\Local\Microsoft\Windows\IsolatedStore, so blow it away (will throw UnauthorizedAccessException)
                            ClearSetting(settingKey);
                        }
                    }
                }
                catch
                {
                    // Some mangling has fouled up %AppData%\Local\Microsoft\Windows\IsolatedStore, so blow it away (will throw UnauthorizedAccessException)
                    ClearAllSettings();
                }
            }
            // Reached when neither store holds the key or a cast failed, giving default(T), such
            // as null or 0.
            return default(T);
        }
        protected void ClearInMemorySetting(string settingKey)
        {
            lock (LockObject)
            {
                if (inMemorySettings.ContainsKey(settingKey))
                    inMemorySettings.Remove(settingKey);
            }
        }
        protected void ClearInMemorySetting<T>(Expression<Func<T>> propertySelector)
        {
            ClearInMemorySetting(SettingKeyFromProperty(propertySelector));
        }
        protected void ClearInMemorySetting(Func<string> keyMethod)
        {
            ClearInMemorySetting(keyMethod());
        }

        protected void ClearSetting(string settingKey)
        {
            lock (LockObject)
            {
                try
                {
                    ClearInMemorySetting(settingKey);
                    if (IsolatedStorageSettings.ApplicationSettings.Contains(settingKey))
                        IsolatedStorageSettings.ApplicationSettings.Remove(settingKey);
                }
                catch
                {
                    ClearAllSettings();
                }
            }
        }
        protected void ClearSetting<T>(Expression<Func<T>> propertySelector)
        {
            ClearSetting(SettingKeyFromProperty(propertySelector));
        }
        protected void ClearSetting(Func<string> keyMethod)
        {
            ClearSetting(keyMethod());
        }

        private string SettingKeyFromProperty<T>(Expression<Func<T>> propertySelector)
        {
            // The prefix is the runtime type's name: on an object of type Prefs, () => Theme gives
            // "Prefs:Theme", while a body that is not a member access gives just "Prefs".
            var settingKeyPrefix = GetType().Name;

            var propertyLambda = propertySelector.Body as MemberExpression;
            return propertyLambda != null
                       ? settingKeyPrefix + ":" + propertyLambda.Member.Name
                       : settingKeyPrefix;
        }

        protected void WriteSetting<T>(Expression<Func<T>> propertySelector, T value)
        {
            WriteSetting(SettingKeyFromProperty(propertySelector), value);
        }
        protected void WriteSetting<T>(T value) where T : class
        {
            WriteSetting(typeof(T).Name, value);
        }
        protected void WriteSetting<T>(Func<string> keyMethod, T value)
        {
            WriteSetting(keyMethod(), value);
        }

        protected void WriteSetting(string settingKey, object value)
        {
            lock (LockObject)
            {
                // Memory is updated first and kept even when storage rejects the value, so this
                // instance still reads the new value back.
                inMemorySettings[settingKey] = value;
                try
                {
                    IsolatedStorageSettings.ApplicationSettings[settingKey] = value;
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
                // Looks only in storage, not in the in-memory copies.
                return IsolatedStorageSettings.ApplicationSettings.Contains(settingKey);
            }
        }

        protected bool ValueExists<T>(Expression<Func<T>> propertySelector)
        {
            return ValueExists(SettingKeyFromProperty(propertySelector));
        }

        public void ClearAllSettings()
        {
            lock (LockObject)
            {
                inMemorySettings.Clear();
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
                lock (cacheLock)
                {
                    // A null deletes the file, so a later LoadFromDisk gives default(T).
                    if (dataToCache == null)
                    {
                        if (Store.FileExists(fileName))
                            Store.DeleteFile(fileName);
                        return true;
                    }
                    // Serializes by the object's runtime type; knownTypes names the other types
                    // its graph may hold.
                    var dcjs = new DataContractJsonSerializer(dataToCache.GetType(), knownTypes);
                    // FileMode.Create replaces any earlier file of that name.
                    using (var isolatedStorageFileStream =
                        Store.OpenFile(fileName, FileMode.Create, FileAccess.Write))
                    {
                        dcjs.WriteObject(isolatedStorageFileStream, dataToCache);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure, in the lock, the serializer or the file, returns false.
                return false;
            }
        }

        protected T LoadFromDisk<T>(string fileName, IEnumerable<Type> knownTypes = null)
        {
            try
            {
                lock (cacheLock)
                {
                    var dcjs = new DataContractJsonSerializer(typeof(T), knownTypes);
                    // A missing file gives default(T), and so does any read or deserialization
                    // error below.
                    if (!Store.FileExists(fileName)) return default(T);
                    using (var isolatedStorageFileStream = Store.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                    {
                        var result = dcjs.ReadObject(isolatedStorageFileStream);
                        return (T)result;
                    }
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
