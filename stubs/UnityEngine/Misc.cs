// Stand-in for the Unity engine: Time, Input, Screen, Debug, Application, PlayerPrefs (kept in a file) and WWWForm.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine;

public static class Time
{
    public static float deltaTime { get; internal set; }
}

// Set by the host's Touch for one frame.
public static class Input
{
    internal static bool down;

    public static Vector3 mousePosition { get; internal set; }
    public static bool GetMouseButtonDown(int button) => button == 0 && down;
}

public static class Screen
{
    /// <summary>
    /// The size is fixed at 1080 by 1920 here, whereas Unity reports the real window or display
    /// size.
    /// </summary>
    public static int width => 1080;
    public static int height => 1920;
    public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
}

public static class SleepTimeout
{
    public const int NeverSleep = -1;
    public const int SystemSetting = -2;
}

public static class Debug
{
    /// <summary>
    /// The message goes to standard error here; Unity sends it to its console and player log.
    /// </summary>
    public static void Log(object message) => Console.Error.WriteLine(message == null ? "Null" : message.ToString());
}

public enum NetworkReachability
{
    NotReachable,
    ReachableViaLocalAreaNetwork
}

public static class Application
{
    // Reachable when a network interface besides loopback is up.
    public static NetworkReachability internetReachability =>
        NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

    /// <summary>
    /// This only prints the address to standard output; Unity opens it in the system's browser.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
}

// One line a key: key, type (int or string), value, escaped; the file is written on every change.
public static class PlayerPrefs
{
    static readonly Dictionary<string, object> values = new Dictionary<string, object>();
    static string file;

    internal static void Load(string path)
    {
        file = path;
        values.Clear();
        foreach (string line in path != null && File.Exists(path) ? File.ReadAllLines(path) : new string[0])
        {
            string[] p = line.Split(' ');
            if (p.Length == 3)
            {
                string value = Uri.UnescapeDataString(p[2]);
                values[Uri.UnescapeDataString(p[0])] = p[1] == "int" ? int.Parse(value, CultureInfo.InvariantCulture) : value;
            }
        }
    }

    public static string GetString(string key, string defaultValue = "") => values.GetValueOrDefault(key) is string s ? s : defaultValue;
    public static int GetInt(string key, int defaultValue = 0) => values.GetValueOrDefault(key) is int i ? i : defaultValue;

    public static void SetString(string key, string value)
    {
        values[key] = value ?? "";
        Save();
    }

    public static void SetInt(string key, int value)
    {
        values[key] = value;
        Save();
    }

    public static void DeleteKey(string key)
    {
        if (values.Remove(key))
        {
            Save();
        }
    }

    public static void Save()
    {
        if (file != null)
        {
            File.WriteAllLines(file, values.Select(p => Uri.EscapeDataString(p.Key) + (p.Value is int ? " int " : " string ")
                + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }
    }
}

public class WWWForm
{
    internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

    public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
}
