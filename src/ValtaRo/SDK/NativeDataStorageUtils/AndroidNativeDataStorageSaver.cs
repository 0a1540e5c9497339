using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GooglePlayGames.BasicApi.SavedGame;

namespace ValtaRo.SDK.NativeDataStorageUtils
{
/// <summary>
/// Writes the offline values, the last save time and the account name to prefs, and the online
/// values to the cloud save.
/// </summary>
internal static class AndroidNativeDataStorageSaver
{
    internal static void PrefsSave()
    {
        UnityEngine.PlayerPrefs.SetString(AndroidNativeDataStorage.SaveNameKey, Convert.ToBase64String(ToBytes(AndroidNativeDataStorageData.OfflineDictionary)));
        UnityEngine.PlayerPrefs.SetString(AndroidNativeDataStorage.LastTimeSaveKey, AndroidNativeDataStorage.LastTimeSave.Ticks.ToString(CultureInfo.InvariantCulture));
        UnityEngine.PlayerPrefs.SetString(AndroidNativeDataStorage.accountNameKey, AndroidNativeDataStorage.AccountName);
        UnityEngine.PlayerPrefs.Save();
    }

    /// <summary>
    /// A commit closes a save, so the save is opened first and the online values are committed to it.
    /// </summary>
    internal static void CloudSave()
    {
        AndroidNativeDataStorage.OpenSaveData(AndroidNativeDataStorage.SaveNameKey, OnOpenSave);
    }

    private static void OnOpenSave(SavedGameRequestStatus status, ISavedGameMetadata savedGame)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            AndroidNativeDataStorage.Metadata = savedGame;

            AndroidNativeDataStorage.SavedGameClient.CommitUpdate(savedGame, new SavedGameMetadataUpdate(), ToBytes(AndroidNativeDataStorageData.OnlineDictionary), OnCommit);
        } else
        {
            NativeDataStorage.SetState(NativeDataStorage.SystemState.OfflineMode);

            NativeDataStorage.ReportError(AndroidNativeDataStorage.GetErrorType(status));
        }
    }

    private static void OnCommit(SavedGameRequestStatus status, ISavedGameMetadata savedGame)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            AndroidNativeDataStorage.LastTimeSave = savedGame.LastModifiedTimestamp;

            PrefsSave();
        } else
        {
            NativeDataStorage.SetState(NativeDataStorage.SystemState.OfflineMode);

            NativeDataStorage.ReportError(AndroidNativeDataStorage.GetErrorType(status));
        }
    }

    /// <summary>
    /// The one byte form of a dictionary, in prefs and in the cloud save: the count, then each key
    /// and value. AndroidNativeDataStorageLoader.FromBytes reads it.
    /// </summary>
    internal static byte[] ToBytes(Dictionary<string, string> dictionary)
    {
        using(var stream = new MemoryStream())
        using(var writer = new BinaryWriter(stream))
        {
            writer.Write(dictionary.Count);
            foreach(var entry in dictionary)
            {
                writer.Write(entry.Key);
                writer.Write(entry.Value);
            }
            writer.Flush();
            return stream.ToArray();
        }
    }
}

}
