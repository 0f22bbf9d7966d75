// Starts the player in the console host: dotnet run --project example -- [DATAFOLDER]
// Reads one command a line from standard input and keeps the frame loop going between them.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Engine.Reset(Path.GetFullPath(args.Length > 0 ? args[0] : "data"));
        Scene scene = new Scene();
        Engine.Frame();
        Console.WriteLine("commands: login URL USER PASS | user N [right] | press LABEL | refresh | list Live|Movie|Series|Episode | movie ID | series ID | episodes ID | epg | catchup ID NAME | live CAT N [SCREEN] | next | prev | fav | enter|exit|down|up NAME | open|close NAME | wait SECONDS | show");
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!lines.IsCompleted)
        {
            if (lines.TryTake(out string line, 10))
            {
                scene.Run(line);
            }
            Engine.Frame();
        }
    }
}
