// Stand-in for the Google Play Games plugin and its servers, which don't run here.
// PlayGamesPlatform signs in the account that the host sets in DeviceAccount, and SavedGame is an
// in-memory cloud that keeps each account's saves by file name. Callbacks are called at once.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames.BasicApi
{
/// <summary>
/// The real plugin's DataSource has the same two members, but every method of this stub ignores the
/// source it is given, where the real client reads from its cache or from the network as asked.
/// </summary>
public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

public enum ConflictResolutionStrategy { UseOriginal }

public struct SavedGameMetadataUpdate { }

public interface ISavedGameMetadata
{
    string Filename { get; }
    DateTime LastModifiedTimestamp { get; }
}

public interface ISavedGameClient
{
    void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);
    void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback);
    void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    void Delete(ISavedGameMetadata metadata);
}
}

namespace GooglePlayGames
{
public class PlayGamesPlatform
{
    public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

    /// <summary>
    /// The account the device signs in with, set by the host; empty signs in nobody.
    /// </summary>
    public string DeviceAccount;

    private string signedInAccount;

    public ISavedGameClient SavedGame { get; } = new CloudSaves();

    public void Authenticate(Action<bool> callback)
    {
        signedInAccount = string.IsNullOrEmpty(DeviceAccount) ? null : DeviceAccount;
        callback(IsAuthenticated());
    }

    public bool IsAuthenticated()
    {
        return signedInAccount != null;
    }

    public string GetUserDisplayName()
    {
        return signedInAccount ?? string.Empty;
    }

    public void SignOut()
    {
        signedInAccount = null;
    }

    private class Save : ISavedGameMetadata
    {
        public string Filename { get; set; }
        public DateTime LastModifiedTimestamp { get; set; }
        public byte[] Data = new byte[0];
    }

    private class CloudSaves : ISavedGameClient
    {
        private readonly Dictionary<Tuple<string, string>, Save> saves = new Dictionary<Tuple<string, string>, Save>();

        public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback)
        {
            if(SignedOut(callback)) return;
            callback(SavedGameRequestStatus.Success, saves.Where(entry => entry.Key.Item1 == Instance.signedInAccount).Select(entry => (ISavedGameMetadata)entry.Value).ToList());
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if(SignedOut(callback)) return;
            callback(SavedGameRequestStatus.Success, saves.TryGetValue(Key(filename), out var save) ? save : new Save { Filename = filename });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback)
        {
            if(SignedOut(callback)) return;
            callback(SavedGameRequestStatus.Success, ((Save)metadata).Data);
        }

        /// <summary>
        /// The metadata update is ignored here, so no description or played time is stored, unlike
        /// the real client, which writes them to the save's metadata; the stored timestamp is the
        /// local clock at the commit.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if(SignedOut(callback)) return;
            var save = new Save { Filename = metadata.Filename, LastModifiedTimestamp = DateTime.Now, Data = updatedBinaryData };
            saves[Key(save.Filename)] = save;
            callback(SavedGameRequestStatus.Success, save);
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            saves.Remove(Key(metadata.Filename));
        }

        private Tuple<string, string> Key(string filename)
        {
            return Tuple.Create(Instance.signedInAccount, filename);
        }

        private bool SignedOut<T>(Action<SavedGameRequestStatus, T> callback)
        {
            if(Instance.IsAuthenticated()) return false;
            callback(SavedGameRequestStatus.AuthenticationError, default(T));
            return true;
        }
    }
}
}
