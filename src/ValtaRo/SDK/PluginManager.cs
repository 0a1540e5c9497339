using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace ValtaRo.SDK
{
/// <summary>
/// Signs the player in and out of Google Play Games and raises the events that the saved-data
/// module listens to.
/// </summary>
public static class PluginManager
{
    public static event Action LoginInGCSuccessfullEvent;

    public static event Action LoginInGCFailEvent;

    public static event Action LoggedOutGC;

    public static void LoginToGC()
    {
        PlayGamesPlatform.Instance.Authenticate(success => {
            Action handler = success ? LoginInGCSuccessfullEvent : LoginInGCFailEvent;
            if(handler != null) handler();
        });
    }

    public static void LogoutFromGC()
    {
        PlayGamesPlatform.Instance.SignOut();
        if(LoggedOutGC != null) LoggedOutGC();
    }

    public static bool GameCenterIsSignedIn()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    public static string GetGameCenterPlayerName()
    {
        return PlayGamesPlatform.Instance.GetUserDisplayName();
    }

    /// <summary>
    /// A save is deleted through its metadata, so it is opened first.
    /// </summary>
    public static void DeleteGame(string saveName)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseOriginal, (status, game) => {
            if(status == SavedGameRequestStatus.Success) savedGameClient.Delete(game);
        });
    }
}

}
