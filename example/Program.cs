// The host: runs one game client: loads scene 0, runs the frames in real time (about 60 a second) and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    const double FrameTime = 1.0 / 60;

    // Argument: the PlayerPrefs file (default player.prefs). Commands come one a line on standard input; after each
    // command's output a line ">" follows (after a wait, once the time has passed). `quit` or the end of input stops.
    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.Start(args.Length > 0 ? args[0] : "player.prefs");

        var lines = new ConcurrentQueue<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Enqueue(line);
            lines.Enqueue(null);
        });
        reader.IsBackground = true;
        reader.Start();

        var commands = new Commands();
        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = -1;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            Frame((float)(now - last));
            last = now;
            if (waitUntil >= 0 && clock.Elapsed.TotalSeconds >= waitUntil)
            {
                waitUntil = -1;
                Console.WriteLine(">");
            }
            // One command between two frames, so that each one's effect (a touch, a press) is taken before the next.
            if (waitUntil < 0 && lines.TryDequeue(out string command))
            {
                if (command == null) break;
                string output = commands.Run(command);
                Console.Write(output);
                if (commands.Quit) break;
                if (commands.Wait > 0) waitUntil = clock.Elapsed.TotalSeconds + commands.Wait;
                else Console.WriteLine(">");
            }
            double sleep = now + FrameTime - clock.Elapsed.TotalSeconds;
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
        Console.Out.Flush();
        Environment.Exit(0);
    }

    // A script's exception is logged and the game goes on, as in the engine.
    static void Frame(float deltaTime)
    {
        try
        {
            Host.Frame(deltaTime);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
        }
    }
}
