/*
 * Runs the game from a console. Command-line flags fill HostOptions, GameHost.Start boots the
 * game, and each stdin line becomes a host call (Click, Wait, ScreenTexts, Quit). Reading stops
 * when input ends, quit is typed or the application requests to quit. Afterwards it prints the
 * current scene's name and shuts the host down.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: boots the game and reads typed lines on stdin: `click NAME`, `wait SECONDS`,
    /// `screen`, `quit`. With no stdin it boots, runs a while and exits.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Unity keeps PlayerPrefs on disk; the server stand-in keeps its users and saves beside them.
            var options = new HostOptions
            {
                PrefsFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(GameServer.GameServer.DefaultStateFile), "playerprefs.json"),
                ServerStateFile = GameServer.GameServer.DefaultStateFile,
            };
            // Used only when stdin yields no lines at all.
            float runSeconds = 30f;
            // Each flag takes the next argument as its value. A flag in last position and any
            // unknown argument are ignored, and a later flag overrides an earlier one and the
            // defaults above.
            for (int i = 0; i < args.Length; i++)
            {
                // InvariantCulture makes --seconds 2.5 parse the same under any locale; a value
                // that is not a number throws FormatException.
                if (args[i] == "--server" && i + 1 < args.Length) options.ServerUrl = args[++i];
                else if (args[i] == "--prefs" && i + 1 < args.Length) options.PrefsFile = args[++i];
                else if (args[i] == "--server-state" && i + 1 < args.Length) options.ServerStateFile = args[++i];
                else if (args[i] == "--seconds" && i + 1 < args.Length) runSeconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
            }

            GameHost host = GameHost.Start(options);
            // Gives the boot one second before the first command is read.
            host.Wait(1f);

            string line;
            bool readAny = false;
            while ((line = Console.ReadLine()) != null)
            {
                readAny = true;
                // Splitting into at most two parts keeps a name with spaces whole: "click Enter
                // Button" gives the command click and the name "Enter Button".
                string[] parts = line.Trim().Split(new[] { ' ' }, 2);
                switch (parts[0])
                {
                    case "":
                        break;
                    case "click":
                        Console.WriteLine(host.Click(parts.Length > 1 ? parts[1] : "") ? "> clicked " + parts[1] : "> nothing clicked");
                        break;
                    case "wait":
                        host.Wait(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f);
                        break;
                    case "screen":
                        foreach (string text in host.ScreenTexts()) Console.WriteLine("> " + text);
                        break;
                    case "quit":
                        host.Quit();
                        return 0;
                    default:
                        Console.WriteLine("> commands: click NAME, wait SECONDS, screen, quit");
                        break;
                }
                // Stops reading once the game itself has requested to quit, then falls through to
                // the scene report.
                if (Application.quitRequested) break;
            }

            // With no lines, as with an empty stdin, the game runs for runSeconds instead.
            if (!readAny)
            {
                host.Wait(runSeconds);
            }
            Console.WriteLine("> scene: " + (host.Kernel.currentScene != null ? host.Kernel.currentScene.sceneName : "none"));
            host.Quit();
            return 0;
        }
    }
}
