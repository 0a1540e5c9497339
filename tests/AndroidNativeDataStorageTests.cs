using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using ValtaRo.SDK.NativeDataStorageUtils;
using Xunit;
using static ValtaRo.SDK.NativeDataStorageUtils.AndroidNativeDataStorage;
using static ValtaRo.SDK.NativeDataStorageUtils.NativeDataStorage;

namespace ValtaRo.SDK.Tests
{
/// <summary>
/// AndroidNativeDataStorage starts once per process, so every test that touches it is here. Each test
/// signs in an account of its own in the stand-in cloud, or sets the state that it needs.
/// </summary>
public class AndroidNativeDataStorageTests
{
    /// <summary>
    /// The start is captured once, in the static constructor, because the tests run in any order
    /// and each of them changes the shared state.
    /// </summary>
    private static readonly object start;

    static AndroidNativeDataStorageTests()
    {
        AndroidGameCenterProvider.IsCloudSaveEnabled = true;
        PlayerPrefs.SetInt("GPGS_ENABLED", 0);
        // The prefs keys hold the offline values {coins: 7} in the saver's byte form, a last save
        // of 42 ticks and the account name "saved", which the start tuple expects back.
        PlayerPrefs.SetString("cloudsave", Convert.ToBase64String(AndroidNativeDataStorageSaver.ToBytes(new Dictionary<string, string> { { "coins", "7" } })));
        PlayerPrefs.SetString("lastSave", "42");
        PlayerPrefs.SetString("accName", "saved");
        SignIn("first");
        start = (GetInt("coins", 0), LastTimeSave, AccountName, LastError, State, CurrentUserType);
    }

    private static void SignIn(string account)
    {
        PlayGamesPlatform.Instance.DeviceAccount = account;
        PluginManager.LoginToGC();
    }

    [Fact]
    public void StartLoadsPrefsReportsTheDisabledServiceAndFetchesForASignedInPlayer()
    {
        Assert.Equal((7, new DateTime(42), "saved", (ErrorType?)ErrorType.AuthenticationError, SystemState.Ready, UserType.New), start);
    }

    /// <summary>
    /// In FetchingData the offline dictionary is used, and GetInt("string", 9) finds "text", which
    /// does not parse as an int, so it answers the default 9. Ready then uses the other dictionary,
    /// where "int" is missing (-1), and the 6 set there leaves the offline 5 untouched.
    /// </summary>
    [Fact]
    public void SetAndGetUseTheOnlineValuesInReadyAndTheOfflineOnesOtherwise()
    {
        SetState(SystemState.FetchingData);
        SetInt("int", 5);
        SetString("string", "text");
        SetFloat("float", 2.5f);
        Assert.Equal((5, "text", 2.5f, 9), (GetInt("int", 0), GetString("string", ""), GetFloat("float", 0f), GetInt("string", 9)));

        SetState(SystemState.Ready);
        Assert.Equal(-1, GetInt("int", -1));
        SetInt("int", 6);
        SetState(SystemState.OfflineMode);
        Assert.Equal(5, GetInt("int", 0));
    }

    /// <summary>
    /// The account "fetch" has no cloud save, so it is a new user. After Synchronize, the cloud
    /// copy's timestamp equals LastTimeSave, so the next sign-in keeps the local 2 and marks the
    /// user as Old. After LastTimeSave is reset to default and prefs are written, the timestamps
    /// differ, so the cloud's 1 is downloaded. PrefsLoad then shows that 1 also reached prefs.
    /// </summary>
    [Fact]
    public void FetchMarksANewUserKeepsLocalValuesOnTheSameTimestampAndDownloadsOnAnother()
    {
        SetUserType(UserType.Unknown);
        SignIn("fetch");
        Assert.Equal(UserType.New, CurrentUserType);
        SetInt("fetched", 1);
        Synchronize();

        SetState(SystemState.OfflineMode);
        SetInt("fetched", 2);
        SignIn("fetch");
        Assert.Equal((SystemState.Ready, UserType.Old, 2), (State, CurrentUserType, GetInt("fetched", 0)));

        SetState(SystemState.OfflineMode);
        LastTimeSave = default(DateTime);
        Synchronize();
        SignIn("fetch");
        Assert.Equal((SystemState.Ready, 1), (State, GetInt("fetched", 0)));
        AndroidNativeDataStorageLoader.PrefsLoad();
        SetState(SystemState.OfflineMode);
        Assert.Equal(1, GetInt("fetched", 0));
    }

    [Fact]
    public void FailedSignInTurnsOfflineWithAnAuthenticationError()
    {
        // Ready and InternalError are set first, so the assert proves that the failed sign-in
        // changed both of them.
        SetState(SystemState.Ready);
        ReportError(ErrorType.InternalError);
        SignIn("");
        Assert.Equal((SystemState.OfflineMode, (ErrorType?)ErrorType.AuthenticationError), (State, LastError));
    }

    [Fact]
    public void SynchronizeWritesPrefsOfflineSavesToTheCloudWhenReadyAndWritesNothingOtherwise()
    {
        SetState(SystemState.OfflineMode);
        SetInt("synced", 1);
        Synchronize();
        SetState(SystemState.DownloadingSave);
        SetInt("synced", 2);
        Synchronize();
        AndroidNativeDataStorageLoader.PrefsLoad();
        Assert.Equal(1, GetInt("synced", 0));

        SignIn("sync");
        SetInt("synced", 3);
        Synchronize();
        AndroidNativeDataStorageLoader.PrefsLoad();
        SetState(SystemState.OfflineMode);
        Assert.Equal(3, GetInt("synced", 0));

        PlayGamesPlatform.Instance.SignOut();
        SetState(SystemState.Ready);
        ReportError(ErrorType.InternalError);
        Synchronize();
        Assert.Equal((SystemState.OfflineMode, (ErrorType?)ErrorType.AuthenticationError), (State, LastError));
    }

    /// <summary>
    /// TryReinit replaces the unsynchronized 2 with the cloud's 1. Signed out, the same call fails
    /// with AuthenticationError.
    /// </summary>
    [Fact]
    public void TryReinitDownloadsTheCloudCopyOrTurnsOfflineOnAFailedStatus()
    {
        SignIn("reinit");
        SetInt("reinit", 1);
        Synchronize();
        SetInt("reinit", 2);
        SetState(SystemState.FetchingData);
        TryReinit();
        Assert.Equal((SystemState.Ready, 1), (State, GetInt("reinit", 0)));

        PlayGamesPlatform.Instance.SignOut();
        ReportError(ErrorType.InternalError);
        TryReinit();
        Assert.Equal((SystemState.OfflineMode, (ErrorType?)ErrorType.AuthenticationError), (State, LastError));
    }

    [Fact]
    public void RemoveKeyRemovesFromTheDictionaryOfOfflineModeOrReadyOnly()
    {
        // The two instances are taken first and checked directly; this works because nothing in
        // this test signs in or loads, which would replace them.
        Dictionary<string, string> offline = AndroidNativeDataStorageData.OfflineDictionary, online = AndroidNativeDataStorageData.OnlineDictionary;
        offline["removed"] = online["removed"] = "1";
        SetState(SystemState.FetchingData);
        RemoveKey("removed");
        Assert.Equal((true, true), (offline.ContainsKey("removed"), online.ContainsKey("removed")));
        SetState(SystemState.OfflineMode);
        RemoveKey("removed");
        Assert.Equal((false, true), (offline.ContainsKey("removed"), online.ContainsKey("removed")));
        SetState(SystemState.Ready);
        RemoveKey("removed");
        Assert.False(online.ContainsKey("removed"));
    }

    /// <summary>
    /// Signing in again finds no cloud save for "reset", so the user counts as New.
    /// </summary>
    [Fact]
    public void ResetAllValuesEmptiesBothDictionariesAndDeletesTheCloudSave()
    {
        SignIn("reset");
        SetInt("reset", 1);
        Synchronize();
        ResetAllValues();
        Assert.Empty(AndroidNativeDataStorageData.OfflineDictionary);
        Assert.Empty(AndroidNativeDataStorageData.OnlineDictionary);
        SignIn("reset");
        Assert.Equal(UserType.New, CurrentUserType);
    }

    [Fact]
    public void GetAccountNameTakesTheSignedInPlayersNameForTheNextPrefsWrite()
    {
        SignIn("named");
        GetAccountName();
        SetState(SystemState.OfflineMode);
        Synchronize();
        Assert.Equal("named", PlayerPrefs.GetString("accName", ""));
    }

    [Fact]
    public void SignOutEmptiesAndWritesTheLocalValuesAndSigningInAgainBringsTheCloudValuesBack()
    {
        SignIn("returning");
        GetAccountName();
        SetInt("returned", 5);
        Synchronize();
        PluginManager.LogoutFromGC();
        Assert.Equal((SystemState.OfflineMode, ""), (State, PlayerPrefs.GetString("accName", null)));
        AndroidNativeDataStorageLoader.PrefsLoad();
        Assert.Empty(AndroidNativeDataStorageData.OfflineDictionary);

        SignIn("returning");
        Assert.Equal((SystemState.Ready, 5), (State, GetInt("returned", 0)));
    }

    /// <summary>
    /// Assert.Throws checks the exact exception type, so Success, which throws ArgumentException,
    /// is told apart from 0, which is not a member of the enum and throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    [Fact]
    public void GetErrorTypeMapsEachFailedStatusAndThrowsForOthers()
    {
        var failed = new[] { SavedGameRequestStatus.TimeoutError, SavedGameRequestStatus.InternalError, SavedGameRequestStatus.AuthenticationError, SavedGameRequestStatus.BadInputError };
        Assert.Equal(new[] { ErrorType.TimeoutError, ErrorType.InternalError, ErrorType.AuthenticationError, ErrorType.BadInputError }, failed.Select(GetErrorType));
        Assert.Throws<ArgumentException>(() => GetErrorType(SavedGameRequestStatus.Success));
        Assert.Throws<ArgumentOutOfRangeException>(() => GetErrorType((SavedGameRequestStatus)0));
    }
}

}
