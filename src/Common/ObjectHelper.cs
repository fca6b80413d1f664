using System;
using Newtonsoft.Json;
using Zenvodor.XQuest1.Common.Storage;

namespace Zenvodor.XQuest1.Common
{
    /// <summary>
    /// JSON conversion and deep copy for the game's data objects. Objects held through a base
    /// type (for example the GameCardItem and GameCardEquipment entries of a List&lt;GameCard&gt;)
    /// are written with a "$type" entry, so they come back as the same concrete types.
    /// </summary>
    public static class ObjectHelper<T>
    {
        /// <summary>
        /// Shared settings: concrete types are recorded only where the declared type differs from
        /// the runtime type, so plain data (and hand-written level files) stays plain JSON.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        /// <summary>
        /// Converts the object to a JSON string.
        /// </summary>
        public static string JSonSerialize(T obj)
        {
            return JsonConvert.SerializeObject(obj, typeof(T), settings);
        }

        /// <summary>
        /// Builds an object from a JSON string; enum values may be given as numbers or names.
        /// </summary>
        public static T JSonDeserialize(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        /// <summary>
        /// Deep copy through a JSON round trip: only serialized members are copied, so fields
        /// marked JsonIgnore come back at their defaults and must be rebuilt by the caller
        /// (Init / InitAfterLoad).
        /// </summary>
        public static T Clone(T obj)
        {
            return JSonDeserialize(JSonSerialize(obj));
        }

        /// <summary>
        /// Reads the object saved as JSON in a storage file; the default (null) when the file is
        /// missing or unreadable, the error being logged.
        /// </summary>
        public static T LoadFile(string folder, string fileName)
        {
            try
            {
                if (StorageEngine.FileExists(folder, fileName))
                {
                    return JSonDeserialize(StorageEngine.ReadFile(folder, fileName));
                }
            }
            catch (Exception e)
            {
                LogHelper.LogDebug("Load Error (" + folder + "/" + fileName + "): " + e);
            }
            return default(T);
        }

        /// <summary>
        /// Saves the object as JSON in a storage file; a failed write is only logged.
        /// </summary>
        public static void SaveFile(string folder, string fileName, T obj)
        {
            try
            {
                StorageEngine.WriteFile(folder, fileName, JSonSerialize(obj));
            }
            catch (Exception e)
            {
                LogHelper.LogDebug("Save Error (" + folder + "/" + fileName + "): " + e);
            }
        }
    }
}
