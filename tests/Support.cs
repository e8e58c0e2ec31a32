// Test support: the stand-in servers on free ports, one game client in this process (stepping the host's
// frames) and game clients as host processes, driven by the commands that a user types.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Photon.Pun;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<Servers> { }

// stubs/Servers on free ports with its own accounts (user1..user60, password "pw", 500 coins each), and the
// settings that run.sh gives a client (http_proxy, PHOTON_SERVER) set for this process.
public sealed class Servers : IDisposable
{
    public static string Dir = AppContext.BaseDirectory;
    public readonly int ApiPort = FreePort(), PhotonPort = FreePort();
    int nextUser;
    readonly Process process;
    readonly string users;
    readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });

    public Servers()
    {
        users = Path.Combine(Path.GetTempPath(), "ludo-users-" + ApiPort + ".txt");
        File.WriteAllLines(users, Enumerable.Range(1, 60).Select(i => "user" + i + ",pw,500"));
        process = Start("Servers.dll", "--api-port " + ApiPort + " --photon-port " + PhotonPort + " --users " + users, false);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ApiPort);
        Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + PhotonPort);
        Eventually(() => Answers(ApiPort), 30);
    }

    // A seeded account that no other test has used.
    public string NewUser() => "user" + Interlocked.Increment(ref nextUser);

    // A form posted to a page of the web API, as the scripts post it; its answer.
    public string Post(string page, params (string, string)[] fields)
    {
        var form = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
        return http.PostAsync("http://127.0.0.1:" + ApiPort + "/" + page, form).Result.Content.ReadAsStringAsync().Result;
    }

    public Process Start(string dll, string arguments, bool input)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(Dir, dll) + " " + arguments)
        {
            RedirectStandardInput = input, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        info.Environment["http_proxy"] = "http://127.0.0.1:" + ApiPort;
        info.Environment["PHOTON_SERVER"] = "127.0.0.1:" + PhotonPort;
        var p = Process.Start(info);
        p.ErrorDataReceived += (s, e) => { };
        p.BeginErrorReadLine();
        if (!input)
        {
            p.OutputDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
        }
        return p;
    }

    public void Dispose()
    {
        process.Kill(true);
        File.Delete(users);
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static bool Answers(int port)
    {
        try
        {
            using var c = new TcpClient("127.0.0.1", port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public static void Eventually(Func<bool> condition, double seconds)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("not seen within " + seconds + " s");
            Thread.Sleep(50);
        }
    }
}

// The game client of this process: the host's scenes, stepped frame by frame (game time runs faster than real
// time), and the host's commands. One at a time: the engine's and Photon's state is static.
public sealed class Game : IDisposable
{
    public readonly Commands Commands = new Commands();
    public readonly string Prefs = Path.Combine(Path.GetTempPath(), "ludo-" + Guid.NewGuid() + ".prefs");

    public Game(string prefsText = null)
    {
        if (prefsText != null) File.WriteAllText(Prefs, prefsText);
        Scenes.Register();
        Host.Start(Prefs);
    }

    public string Run(string command) => Commands.Run(command);

    public string Show(string name = "") => Commands.Run("show " + name);

    public void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += 1 / 60f)
        {
            Host.Frame(1 / 60f);
        }
    }

    // Steps frames until the condition holds; a bound in real time, since the servers answer in real time.
    public void Until(Func<bool> condition, double seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("not seen within " + seconds + " s:\n" + Show());
            Host.Frame(1 / 60f);
            Thread.Sleep(2);
        }
    }

    public void UntilShows(string name, string text, double seconds = 20) => Until(() => Show(name).Contains(text), seconds);

    public void Login(string user, string password = "pw")
    {
        Run("type Username " + user);
        Run("type Password " + password);
        Run("press LoginButton");
        UntilShows("", "Challenges");
    }

    // Without saved credentials, so that the login scene that the disconnect loads doesn't connect again.
    public void Dispose()
    {
        PlayerPrefs.DeleteKey("username");
        PlayerPrefs.DeleteKey("password");
        PhotonNetwork.Disconnect();
        Frames(0.1f);
        Host.Reset();
        File.Delete(Prefs);
    }
}

// A game client as a host process, as a user runs it: each command written to its input, its output read up to
// the prompt line ">".
public sealed class Client : IDisposable
{
    readonly Process process;
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    public readonly string Prefs = Path.Combine(Path.GetTempPath(), "ludo-" + Guid.NewGuid() + ".prefs");

    public Client(Servers servers)
    {
        process = servers.Start("Example.dll", Prefs, true);
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
        process.BeginOutputReadLine();
    }

    public string Run(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        var output = new System.Text.StringBuilder();
        while (lines.TryTake(out string line, TimeSpan.FromSeconds(60)) && line != ">")
        {
            output.AppendLine(line);
        }
        return output.ToString();
    }

    public string Show(string name = "") => Run("show " + name);

    // Lets the game run until `show NAME` holds the text, bounded in time.
    public string UntilShows(string name, string text, double seconds = 30)
    {
        var clock = Stopwatch.StartNew();
        string screen;
        while (!(screen = Show(name)).Contains(text))
        {
            if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("not seen: " + text + "\n" + Show());
            Run("wait 0.2");
        }
        return screen;
    }

    public void Login(string user, string password = "pw")
    {
        Run("type Username " + user);
        Run("type Password " + password);
        Run("press LoginButton");
        UntilShows("", "Challenges");
    }

    public void Kill() => process.Kill(true);

    public void Dispose()
    {
        if (!process.HasExited) process.Kill(true);
        File.Delete(Prefs);
    }
}
