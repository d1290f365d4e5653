// The example: it does the engine's part for the game. It builds the scene, runs the frame loop
// in real time and reads typed commands from standard input, one a line, between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // Scripts register with Host as they are attached in Build, so Host.Reset comes first.
        Host.Reset();
        GameScene scene = GameScene.Build();
        BlockingCollection<string> commands = new BlockingCollection<string>();
        // ReadLine blocks, so it runs on its own thread; when input ends, CompleteAdding lets the
        // loop see that no more commands will arrive, and as a background thread it does not keep
        // the process alive.
        new Thread(() =>
        {
            for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double lastFrame = 0;
        double holdUntil = 0;
        bool quit = false;
        while (!quit && !Host.QuitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            // Each frame steps by the real seconds since the previous one, and the first frame
            // steps by the time since the clock started.
            Host.Step((float)(now - lastFrame));
            lastFrame = now;

            // A tap or a key belongs to the next frame, so it ends this frame's commands.
            bool nextFrame = false;
            // TryTake never blocks, so frames keep running while input is idle or a wait holds
            // commands back.
            while (!nextFrame && !quit && now >= holdUntil && commands.TryTake(out string command))
            {
                string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    // A blank or all-space line splits into no words and falls into the empty
                    // case.
                    switch (words.Length == 0 ? string.Empty : words[0])
                    {
                        case "click":
                            Console.WriteLine(scene.Click(words[1]) ?? "clicked " + words[1]);
                            break;
                        case "tap":
                            Host.Press(new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0));
                            nextFrame = true;
                            break;
                        case "key":
                            Host.PressKey(Enum.Parse<KeyCode>(words[1]));
                            nextFrame = true;
                            break;
                        case "wait":
                            // Frames go on during a wait, so wait 1.5 at now = 3 leaves commands
                            // queued until 4.5.
                            holdUntil = now + double.Parse(words[1], CultureInfo.InvariantCulture);
                            break;
                        case "show":
                            Console.Write(scene.Show());
                            break;
                        case "quit":
                            quit = true;
                            break;
                        case "":
                            break;
                        default:
                            Console.WriteLine("commands: click NAME, tap X Y, key Escape, wait SECONDS, show, quit");
                            break;
                    }
                }
                catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
                {
                    Console.WriteLine("could not read: " + command);
                }
            }
            // IsCompleted is true only once input has ended and every command has been taken, so a
            // pending wait or a just-queued tap still gets its frames.
            if (commands.IsCompleted && now >= holdUntil && !nextFrame)
            {
                quit = true;
            }
            // About 15 ms between frames, so Time.deltaTime follows real time at roughly 60 frames
            // a second.
            Thread.Sleep(15);
        }
    }
}
