// Stand-in for the Unity engine's PlayerPrefs, which doesn't run here: the values are kept in memory
// for the life of the process, and Save() has nothing to write.
using System.Collections.Generic;

namespace UnityEngine
{
public static class PlayerPrefs
{
    private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public static string GetString(string key, string defaultValue)
    {
        return Get(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        values[key] = value;
    }

    public static int GetInt(string key, int defaultValue)
    {
        return Get(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        values[key] = value;
    }

    public static void Save()
    {
    }

    private static T Get<T>(string key, T defaultValue)
    {
        return values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
    }
}
}
