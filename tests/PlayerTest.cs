using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using XtreamServer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: the panel stand-in on a free loopback port with its own copy of the sample data, and the example's scene.
public abstract class PlayerTest : IDisposable
{
    /// <summary>
    /// Saved data is keyed by user name plus host; a login through "localhost" gets a separate key.
    /// </summary>
    protected const string DemoKey = "demo127.0.0.1";
    protected readonly string PanelData;
    protected readonly string Url;
    protected Scene Scene;
    /// <summary>
    /// A fresh folder per test keeps saved player data and panel data from leaking between tests.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
    readonly Server panel;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected PlayerTest()
    {
        Directory.CreateDirectory(root);
        PanelData = Path.Combine(root, "panel.json");
        // Tests rewrite PanelData, so each one works on a copy and sample.json stays unchanged.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "sample.json"), PanelData);
        // Port 0 lets the server pick a free port; Url uses the port it got.
        panel = new Server(0, PanelData);
        Url = "http://127.0.0.1:" + panel.Port;
        // Redirected before the first Start so that run's output is captured too.
        Console.SetOut(output);
        Start();
    }

    protected int Port => panel.Port;

    // The panel goes away: its port refuses connections from now on.
    protected void StopPanel()
    {
        panel.Dispose();
    }

    protected string Output => output.ToString();

    // A new run of the example on the same data folder, with its output starting empty.
    protected void Start()
    {
        // Earlier toasts would otherwise satisfy WaitForOutput in the new run.
        output.GetStringBuilder().Clear();
        Engine.Reset(Path.Combine(root, "player"));
        Scene = new Scene();
        Engine.Frame();
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Scene.Run(command);
            Engine.Frame();
        }
    }

    protected string Show()
    {
        // Only the text printed by "show" is returned, not earlier output.
        int from = output.GetStringBuilder().Length;
        Scene.Run("show");
        return Output.Substring(from);
    }

    protected static string TextOf(string name)
    {
        // GameObject.Find returns null for an inactive or missing object, so this throws instead
        // of returning text.
        return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;
    }

    protected void WaitFor(Func<bool> condition, float seconds = 20f)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            // The message carries the whole output so a timeout shows what the player printed.
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out; output:\n" + Output);
            Engine.Frame();
            Thread.Sleep(5);
        }
    }

    protected void WaitForOutput(string text, int times = 1)
    {
        // n occurrences split into n + 1 pieces. Output is kept for the whole run, so a second
        // toast of the same text needs times = 2.
        WaitFor(() => Output.Split(text).Length > times);
    }

    // Adds demo from the login form and waits for his channel lists.
    protected void LoginDemo()
    {
        Run("login " + Url + " demo demo");
        WaitForOutput("[toast] Channels refreshed successfully");
    }

    public void Dispose()
    {
        // The console is restored before the folder goes, and the panel is stopped before its data
        // file is deleted.
        Console.SetOut(console);
        panel.Dispose();
        Directory.Delete(root, true);
    }
}
