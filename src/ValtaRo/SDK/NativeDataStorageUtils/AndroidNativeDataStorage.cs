/*
 * Keeps Android key/value game data in an offline and an online dictionary held by
 * AndroidNativeDataStorageData, and matches the online one against a Google Play Games saved game.
 * The static constructor loads prefs, restores the account name, subscribes to PluginManager
 * sign-in events and fetches the save list at once if already signed in. A save whose timestamp
 * equals LastTimeSave lets the offline data be copied online and the state become Ready; otherwise
 * the save is opened, read and passed to AndroidNativeDataStorageLoader. Failed callbacks and
 * caught exceptions switch to OfflineMode and report an error, and Synchronize then writes prefs,
 * or in Ready the cloud save too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARRILIA.Utils;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace ValtaRo.SDK.NativeDataStorageUtils
{
public static class AndroidNativeDataStorage
{
    #region properties

    /// <summary>
    /// Compared for exact equality with the cloud save's LastModifiedTimestamp in HandleFetchSaves;
    /// TurnOfflineMode resets it to default(DateTime).
    /// </summary>
    internal static DateTime LastTimeSave;

    internal static string LastTimeSaveKey = "lastSave";

    /// <summary>
    /// Restored from PlayerPrefs in Init; TurnOfflineMode empties and persists it, while
    /// GetAccountName overwrites it without persisting.
    /// </summary>
    private static string accountName = string.Empty;

    internal static string accountNameKey = "accName";

    /// <summary>
    /// Filename of the saved game that HandleFetchSaves looks for and OpenSaveData opens, exposed
    /// through SaveNameKey.
    /// </summary>
    private static string saveName = "cloudsave";

    internal static string SaveNameKey {
        get { return saveName; }

        set { saveName = value; }
    }

    internal static string AccountName {
        get { return accountName; }

        set { accountName = value; }
    }

    /// <summary>
    /// Set by OnOpenSave when an open succeeds, so it holds the metadata of the last save opened.
    /// </summary>
    internal static ISavedGameMetadata Metadata {
        get { return metadata; }

        set { metadata = value; }
    }

    /// <summary>
    /// Read from PlayGamesPlatform.Instance on each access rather than cached.
    /// </summary>
    internal static ISavedGameClient SavedGameClient {
        get { return PlayGamesPlatform.Instance.SavedGame; }
    }

    private static ISavedGameMetadata metadata;

    #endregion

    #region setters

    /// <summary>
    /// The setters and getters only forward to AndroidNativeDataStorageData and never call
    /// Synchronize themselves.
    /// </summary>
    public static void SetInt(string key, int value)
    {
        AndroidNativeDataStorageData.SetInt(key, value);
    }

    public static void SetString(string key, string value)
    {
        AndroidNativeDataStorageData.SetString(key, value);
    }

    public static void SetFloat(string key, float value)
    {
        AndroidNativeDataStorageData.SetFloat(key, value);
    }

    #endregion

    #region getters

    public static int GetInt(string key, int defaultValue)
    {
        return AndroidNativeDataStorageData.GetInt(key, defaultValue);
    }

    public static string GetString(string key, string defaultValue)
    {
        return AndroidNativeDataStorageData.GetString(key, defaultValue);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        return AndroidNativeDataStorageData.GetFloat(key, defaultValue);
    }

    #endregion

    #region public

    /// <summary>
    /// Opens and reads the save directly, skipping the list fetch and the timestamp check, so a
    /// successful open always downloads; it changes neither state nor user type before the open.
    /// </summary>
    public static void TryReinit()
    {
        OpenSaveData(SaveNameKey, OnOpenSave);
    }

    #endregion

    #region private

    /// <summary>
    /// Runs Init once, before the first use of any member, so even a first GetInt loads prefs and
    /// subscribes the sign-in handlers.
    /// </summary>
    static AndroidNativeDataStorage() { Init(); }

    private static void Init()
    {
        AndroidNativeDataStorageLoader.PrefsLoad();

        accountName = UnityEngine.PlayerPrefs.GetString(accountNameKey, string.Empty);

        NativeDataStorage.SetUserType(NativeDataStorage.UserType.Unknown);
        NativeDataStorage.SetState(NativeDataStorage.SystemState.Initializing);

        // A stored 0 marks offline mode and reports an authentication error, but Init goes on:
        // handlers are still subscribed, and a sign-in already in place still fetches, which sets
        // FetchingData.
        if (UnityEngine.PlayerPrefs.GetInt("GPGS_ENABLED", 1) == 0)
        {
            NativeDataStorage.SetState(NativeDataStorage.SystemState.OfflineMode);
            NativeDataStorage.ReportError(NativeDataStorage.ErrorType.AuthenticationError);
        }

        PluginManager.LoggedOutGC += TurnOfflineMode;

        PluginManager.LoginInGCSuccessfullEvent += HandleLoginToGC;

        PluginManager.LoginInGCFailEvent += HandleLoginFailToGC;

        // Fetches immediately when already signed in instead of waiting for
        // LoginInGCSuccessfullEvent.
        if (PluginManager.GameCenterIsSignedIn()) HandleLoginToGC();
    }
    private static void HandleLoginFailToGC()
    {
        BBLogger.Info("CloudSavesError: HandleLoginFailToGC");

        NativeDataStorage.SetState(NativeDataStorage.SystemState.OfflineMode);

        NativeDataStorage.ReportError(NativeDataStorage.ErrorType.AuthenticationError);
    }

    private static void HandleLoginToGC()
    {
        GetCloudSaves();
    }

    /// <summary>
    /// FetchingData is set before the request; the try only catches exceptions thrown by the call
    /// itself, while request failures arrive through OnGetSavedCallback.
    /// </summary>
    private static void GetCloudSaves()
    {
        NativeDataStorage.SetState(NativeDataStorage.SystemState.FetchingData);

        try {
            SavedGameClient.FetchAllSavedGames(DataSource.ReadCacheOrNetwork, OnGetSavedCallback);
        } catch(Exception _e) {
            BBLogger.Info("CheckCloudSaves: ex.Message = " + _e.Message);

            NativeDataStorage.SetState(NativeDataStorage.SystemState.OfflineMode);

            NativeDataStorage.ReportError(NativeDataStorage.ErrorType.InternalError);
        }
    }

    private static void OnGetSavedCallback(SavedGameRequestStatus status, List<ISavedGameMetadata> listSaveGames)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            if(BBLogger.DEBUG) BBLogger.Info("-----> OnGetSavedCallback SUCCESS " + listSaveGames.Count);

            HandleFetchSaves(listSaveGames);
        } else
        {
            if(BBLogger.DEBUG) BBLogger.Info("-----> OnGetSavedCallback FAILED OR CANCELED");

            NativeDataStorage.SetState(NativeDataStorage.SystemState.OfflineMode);

            NativeDataStorage.ReportError(GetErrorType(status));
        }
    }

    /// <summary>
    /// Stops at the first entry named SaveNameKey. An equal timestamp copies offline into online
    /// and sets Ready; a different one (ours 10:00, cloud 10:05) sets DownloadingSave and opens the
    /// save. Both mark the user Old. An empty list or no match copies offline data, sets Ready and
    /// marks the user New.
    /// </summary>
    private static void HandleFetchSaves(List<ISavedGameMetadata> listSaveGames)
    {
        for(int i = 0; i < listSaveGames.Count; i++)
        {
            if(listSaveGames[i].Filename == SaveNameKey) {
                if(BBLogger.DEBUG) BBLogger.Info("Name " + listSaveGames[i].Filename);
                if(listSaveGames[i].LastModifiedTimestamp == LastTimeSave) {
                    if(BBLogger.DEBUG) BBLogger.Info("TimeStamp same");
                    // ToDictionary builds a new dictionary, so the online and offline dictionaries
                    // are separate instances holding the same values.
                    AndroidNativeDataStorageData.OverrideOnlineDictionary(AndroidNativeDataStorageData.OfflineDictionary.ToDictionary(entry => entry.Key, entry => entry.Value));
                    NativeDataStorage.SetState(NativeDataStorage.SystemState.Ready);
                } else {
                    if(BBLogger.DEBUG) BBLogger.Info("TimeStamp not same, our: " + LastTimeSave + " Cloud " + listSaveGames[i].LastModifiedTimestamp);
                    NativeDataStorage.SetState(NativeDataStorage.SystemState.DownloadingSave);
                    OpenSaveData(SaveNameKey, OnOpenSave);
                }
                NativeDataStorage.SetUserType(NativeDataStorage.UserType.Old);
                return;
            }
        }
        AndroidNativeDataStorageData.OverrideOnlineDictionary(AndroidNativeDataStorageData.OfflineDictionary.ToDictionary(entry => entry.Key, entry => entry.Value));
        NativeDataStorage.SetState(NativeDataStorage.SystemState.Ready);
        NativeDataStorage.SetUserType(NativeDataStorage.UserType.New);
    }

    /// <summary>
    /// ReadNetworkOnly skips any cached copy and UseOriginal picks the conflict side; only
    /// exceptions thrown during this call are caught, and the outcome reaches the callback later.
    /// </summary>
    internal static void OpenSaveData(string saveName, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
    {
        try {
            SavedGameClient.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseOriginal, callback);
        } catch(Exception _e) {
            BBLogger.Info("CheckCloudSaves: ex.Message = " + _e.Message);

            NativeDataStorage.SetState(NativeDataStorage.SystemState.OfflineMode);

            NativeDataStorage.ReportError(NativeDataStorage.ErrorType.InternalError);
        }
    }

    private static void OnOpenSave(SavedGameRequestStatus status, ISavedGameMetadata savedGame)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            // Stored before reading because the read is made against this metadata.
            metadata = savedGame;

            LoadGameData(metadata);
        } else
        {
            NativeDataStorage.SetState(NativeDataStorage.SystemState.OfflineMode);

            NativeDataStorage.ReportError(GetErrorType(status));
        }
    }

    private static void LoadGameData(ISavedGameMetadata game)
    {
        SavedGameClient.ReadBinaryData(game, OnLoadGameDataRead);
    }

    /// <summary>
    /// The downloaded bytes go to HandleLoadCloud first, and ResolveConflict is called only after
    /// that.
    /// </summary>
    private static void OnLoadGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            AndroidNativeDataStorageLoader.HandleLoadCloud(data);
            AndroidNativeDataStorageLoader.ResolveConflict();
        } else
        {
            NativeDataStorage.SetState(NativeDataStorage.SystemState.OfflineMode);

            NativeDataStorage.ReportError(GetErrorType(status));
        }
    }

    public static void GetAccountName()
    {
        accountName = PluginManager.GetGameCenterPlayerName();
    }

    private static void TurnOfflineMode()
    {
        // With cloud saves disabled the sign-out changes nothing: account name, data and state
        // stay as they are.
        if(!AndroidGameCenterProvider.IsCloudSaveEnabled) return;

        accountName = string.Empty;

        // Persisting the empty name makes the next Init start with no account name.
        UnityEngine.PlayerPrefs.SetString(accountNameKey, accountName);

        // Cleared before Synchronize, which in OfflineMode writes prefs. This persists the emptied
        // local data, and the forgotten save time makes the next sign-in download the cloud copy.
        AndroidNativeDataStorageData.OfflineDictionary.Clear();
        LastTimeSave = default(DateTime);

        // Set before Synchronize so that it takes the prefs-only branch and makes no cloud save.
        NativeDataStorage.SetState(NativeDataStorage.SystemState.OfflineMode);

        Synchronize();
    }

    /// <summary>
    /// Acts only in OfflineMode or Ready; in Initializing, FetchingData or DownloadingSave it does
    /// nothing. In Ready the offline dictionary is replaced by a copy of the online one before
    /// PrefsSave, so prefs get the same entries.
    /// </summary>
    public static void Synchronize()
    {
        if(NativeDataStorage.State == NativeDataStorage.SystemState.OfflineMode)
            AndroidNativeDataStorageSaver.PrefsSave();

        if(NativeDataStorage.State == NativeDataStorage.SystemState.Ready)
        {
            AndroidNativeDataStorageSaver.CloudSave();

            AndroidNativeDataStorageData.OverrideOfflineDictionary(AndroidNativeDataStorageData.OnlineDictionary.ToDictionary(entry => entry.Key, entry => entry.Value));
            AndroidNativeDataStorageSaver.PrefsSave();
        }
    }

    /// <summary>
    /// Removes the key only from the dictionary of the current state; in other states, or for a
    /// missing key, nothing changes, and nothing is persisted here.
    /// </summary>
    public static void RemoveKey(string key)
    {
        if(NativeDataStorage.State == NativeDataStorage.SystemState.OfflineMode &&
                AndroidNativeDataStorageData.OfflineDictionary.ContainsKey(key)) {
            AndroidNativeDataStorageData.OfflineDictionary.Remove(key);
        }

        if(NativeDataStorage.State == NativeDataStorage.SystemState.Ready &&
                AndroidNativeDataStorageData.OnlineDictionary.ContainsKey(key)) {
            AndroidNativeDataStorageData.OnlineDictionary.Remove(key);
        }
    }

    /// <summary>
    /// Clears both dictionaries whatever the state and deletes the cloud save, but does not write
    /// prefs itself.
    /// </summary>
    public static void ResetAllValues()
    {
        AndroidNativeDataStorageData.OfflineDictionary.Clear();
        AndroidNativeDataStorageData.OnlineDictionary.Clear();
        PluginManager.DeleteGame(SaveNameKey);
    }

    /// <summary>
    /// Meant for non-success statuses only: Success throws ArgumentException, and any status not
    /// listed throws ArgumentOutOfRangeException. For example, TimeoutError maps to
    /// ErrorType.TimeoutError. The callers here call it only after the status has failed the
    /// Success check.
    /// </summary>
    internal static NativeDataStorage.ErrorType GetErrorType(SavedGameRequestStatus status)
    {
        switch(status)
        {
            case SavedGameRequestStatus.Success:
                throw new ArgumentException("No error for success");
            case SavedGameRequestStatus.TimeoutError:
                return NativeDataStorage.ErrorType.TimeoutError;
            case SavedGameRequestStatus.InternalError:
                return NativeDataStorage.ErrorType.InternalError;
            case SavedGameRequestStatus.AuthenticationError:
                return NativeDataStorage.ErrorType.AuthenticationError;
            case SavedGameRequestStatus.BadInputError:
                return NativeDataStorage.ErrorType.BadInputError;
            default:
                throw new ArgumentOutOfRangeException(status.ToString(), status, null);
        }
    }
    #endregion
}

}
