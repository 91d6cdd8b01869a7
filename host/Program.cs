// The start: does Unity's part for the program in src/. It registers the splash and main scenes,
// loads the splash scene and runs the frame loop until Application.Quit or the end of input.
// Typed commands (one a line on standard input) play the user; see README.md.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Register();
        var outbox = Environment.GetEnvironmentVariable("INSPEC_MAIL_OUTBOX");
        if (!string.IsNullOrEmpty(outbox)) Environment.SetEnvironmentVariable("INSPEC_MAIL_HOST", MailEndpoint.Start(outbox).Url);
        Environment.SetEnvironmentVariable("INSPEC_PING_HOST", Environment.GetEnvironmentVariable("INSPEC_PING_HOST") ?? "127.0.0.1"); // the services are stand-ins here
        EngineLoop.UseRealTime = true;
        var lines = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.In.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("== scene \"" + scene.name + "\" loaded ==");
        SceneManager.LoadScene("splash");
        var screen = new HostScreen();
        double waitUntil = 0;
        while (!EngineLoop.QuitRequested)
        {
            EngineLoop.Frame();
            screen.PrintChanges();
            Thread.Sleep(15);
            if (Time.realtimeSinceStartup < waitUntil) continue;
            if (lines.IsCompleted) { Application.Quit(); EngineLoop.Frame(); break; }
            if (!lines.TryTake(out var line)) continue;
            waitUntil = Time.realtimeSinceStartup + screen.Run(line);
        }
        return 0;
    }
}
