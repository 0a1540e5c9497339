// The game's part: enables cloud saves, signs the device's account in, saves a few values and reads
// them back. The first argument is the device's account ("player" when none; "" signs in nobody).
using System;
using GooglePlayGames;
using ValtaRo.SDK;
using ValtaRo.SDK.NativeDataStorageUtils;

AndroidGameCenterProvider.IsCloudSaveEnabled = true;
PlayGamesPlatform.Instance.DeviceAccount = args.Length > 0 ? args[0] : "player";

// The first access starts the storage, which then listens for the sign-in.
AndroidNativeDataStorage.GetInt("level", 0);
PluginManager.LoginToGC();

AndroidNativeDataStorage.SetInt("level", 3);
AndroidNativeDataStorage.SetString("name", "Valta");
AndroidNativeDataStorage.SetFloat("volume", 0.5f);
AndroidNativeDataStorage.Synchronize();

Console.WriteLine("State: " + NativeDataStorage.State + ", user: " + NativeDataStorage.CurrentUserType);
Console.WriteLine("level = " + AndroidNativeDataStorage.GetInt("level", 0) + ", name = " + AndroidNativeDataStorage.GetString("name", "")
    + ", volume = " + AndroidNativeDataStorage.GetFloat("volume", 0f));
