using System.Collections.Generic;
using System.Globalization;

namespace ValtaRo.SDK.NativeDataStorageUtils
{
/// <summary>
/// The offline and online dictionaries, with values kept as invariant-culture text. Set and Get use
/// the online one in Ready and the offline one in every other state.
/// </summary>
internal static class AndroidNativeDataStorageData
{
    internal static Dictionary<string, string> OfflineDictionary { get; private set; } = new Dictionary<string, string>();

    internal static Dictionary<string, string> OnlineDictionary { get; private set; } = new Dictionary<string, string>();

    private static Dictionary<string, string> CurrentDictionary {
        get { return NativeDataStorage.State == NativeDataStorage.SystemState.Ready ? OnlineDictionary : OfflineDictionary; }
    }

    internal static void OverrideOnlineDictionary(Dictionary<string, string> dictionary)
    {
        OnlineDictionary = dictionary;
    }

    internal static void OverrideOfflineDictionary(Dictionary<string, string> dictionary)
    {
        OfflineDictionary = dictionary;
    }

    internal static void SetInt(string key, int value)
    {
        CurrentDictionary[key] = value.ToString(CultureInfo.InvariantCulture);
    }

    internal static void SetString(string key, string value)
    {
        CurrentDictionary[key] = value;
    }

    internal static void SetFloat(string key, float value)
    {
        CurrentDictionary[key] = value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A missing key, or a value that is not an int, answers defaultValue; so do GetString and
    /// GetFloat.
    /// </summary>
    internal static int GetInt(string key, int defaultValue)
    {
        return CurrentDictionary.TryGetValue(key, out var text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
    }

    internal static string GetString(string key, string defaultValue)
    {
        return CurrentDictionary.TryGetValue(key, out var text) ? text : defaultValue;
    }

    internal static float GetFloat(string key, float defaultValue)
    {
        return CurrentDictionary.TryGetValue(key, out var text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
    }
}

}
