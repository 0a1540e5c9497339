using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ValtaRo.SDK.NativeDataStorageUtils
{
/// <summary>
/// Reads the values that AndroidNativeDataStorageSaver wrote to prefs and to the cloud save.
/// </summary>
internal static class AndroidNativeDataStorageLoader
{
    /// <summary>
    /// With nothing stored, the offline values are empty and LastTimeSave is default(DateTime).
    /// </summary>
    internal static void PrefsLoad()
    {
        AndroidNativeDataStorageData.OverrideOfflineDictionary(FromBytes(Convert.FromBase64String(UnityEngine.PlayerPrefs.GetString(AndroidNativeDataStorage.SaveNameKey, string.Empty))));

        AndroidNativeDataStorage.LastTimeSave = new DateTime(long.Parse(UnityEngine.PlayerPrefs.GetString(AndroidNativeDataStorage.LastTimeSaveKey, "0"), CultureInfo.InvariantCulture));
    }

    internal static void HandleLoadCloud(byte[] data)
    {
        AndroidNativeDataStorageData.OverrideOnlineDictionary(FromBytes(data));
    }

    /// <summary>
    /// The cloud copy was saved after the one that the local values rest on, so it wins locally too.
    /// </summary>
    internal static void ResolveConflict()
    {
        AndroidNativeDataStorage.LastTimeSave = AndroidNativeDataStorage.Metadata.LastModifiedTimestamp;

        AndroidNativeDataStorageData.OverrideOfflineDictionary(AndroidNativeDataStorageData.OnlineDictionary.ToDictionary(entry => entry.Key, entry => entry.Value));
        AndroidNativeDataStorageSaver.PrefsSave();

        NativeDataStorage.SetState(NativeDataStorage.SystemState.Ready);
    }

    /// <summary>
    /// No bytes, as in a save that was never committed, make an empty dictionary.
    /// </summary>
    private static Dictionary<string, string> FromBytes(byte[] data)
    {
        var dictionary = new Dictionary<string, string>();
        using(var reader = new BinaryReader(new MemoryStream(data)))
        {
            for(int count = data.Length == 0 ? 0 : reader.ReadInt32(); count > 0; count--)
            {
                string key = reader.ReadString();
                dictionary[key] = reader.ReadString();
            }
        }
        return dictionary;
    }
}

}
