// Stand-in for Prime31's iCloud plug-in (P31Prefs, the iCloud key-value store): there is no iCloud here. The store keeps its
// values in memory for the whole run, as the cloud would across restarts; synchronize always succeeds.
using System.Collections.Generic;
using System.Globalization;

public static class P31Prefs
{
    private static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();

    public static bool synchronize()
    {
        return true;
    }

    public static void removeAll()
    {
        s_values.Clear();
    }

    public static bool hasKey(string key)
    {
        return s_values.ContainsKey(key);
    }

    public static string getString(string key)
    {
        string value;
        return s_values.TryGetValue(key, out value) ? value : string.Empty;
    }

    public static void setString(string key, string value)
    {
        s_values[key] = value;
    }

    public static int getInt(string key)
    {
        int value;
        return int.TryParse(getString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    public static void setInt(string key, int value)
    {
        s_values[key] = value.ToString(CultureInfo.InvariantCulture);
    }
}
