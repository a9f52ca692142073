using System;
using System.Globalization;
using UnityEngine;

namespace Zaltanix.Zombies.Host
{
    public static class Program
    {
        private const int MaxFrames = 60 * 60 * 2;
        private const string Usage = "Commands: frames N, wait SECONDS, tree, click NAME, tap X Y, drag X1 Y1 X2 Y2, drag NAME X Y, type FIELD TEXT, pause SECONDS, quit";

        public static int Main(string[] args)
        {
            GameHost.Start();
            if (!GameHost.RunUntilIdle(MaxFrames))
            {
                Console.WriteLine("The kernel still waits on " + GameHost.Kernel?.CurrentTask?.GetType().Name);
                return 1;
            }
            if (Array.IndexOf(args, "tutorial") >= 0)
            {
                foreach (GameServer.Player player in GameHost.Server.Players)
                {
                    player.User["tutorialFinishTime"] = -1;
                    player.DynamicData["progress"]["TUTORIAL"]["currentLevel"] = 0;
                }
                UnityEngine.Object.FindObjectOfType<zaltanix.kernel.RestartManager>().Restart();
                GameHost.RunUntilIdle(MaxFrames);
                GameHost.Click("AcceptButton");
                GameHost.RunUntilIdle(MaxFrames);
            }
            GameServer.SocialCommands.SeedWorld(GameHost.Server);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                try
                {
                    switch (words[0])
                    {
                        case "frames":
                            GameHost.Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
                            break;
                        case "wait":
                            EngineLoop.Step(float.Parse(words[1], CultureInfo.InvariantCulture));
                            GameHost.Frames(1);
                            break;
                        case "tree":
                            Console.Write(GameHost.Tree());
                            break;
                        case "click":
                            if (words.Length < 2 || !GameHost.Click(line.Trim().Substring(6)))
                            {
                                Console.WriteLine("Nothing to click named '" + (words.Length > 1 ? line.Trim().Substring(6) : string.Empty) + "'");
                            }
                            break;
                        case "tap":
                            GameHost.Tap(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                            break;
                        case "drag":
                            float x1;
                            if (!float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x1))
                            {
                                if (!GameHost.Drag(words[1], float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)))
                                {
                                    Console.WriteLine("Nothing to drag named '" + words[1] + "'");
                                }
                                break;
                            }
                            GameHost.Drag(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture));
                            break;
                        case "type":
                            if (words.Length < 2 || !GameHost.Type(words[1], string.Join(" ", words, 2, words.Length - 2)))
                            {
                                Console.WriteLine("No input field named '" + (words.Length > 1 ? words[1] : string.Empty) + "'");
                            }
                            break;
                        case "pause":
                            GameHost.Pause(float.Parse(words[1], CultureInfo.InvariantCulture));
                            break;
                        case "quit":
                            return 0;
                        default:
                            Console.WriteLine(Usage);
                            break;
                    }
                }
                catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
                {
                    Console.WriteLine(Usage);
                }
            }
            return 0;
        }
    }
}
