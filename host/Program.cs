using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Backgammon.Host
{
    /// <summary>
    /// The start: does the engine's part as Unity would. It registers the scenes the game loads by
    /// name, loads "Launch", steps the player loop and reads typed commands from standard input,
    /// one a line, until "quit" or the end of input.
    /// Options: --data FOLDER (the data folder, BACKGAMMON_DATA), --seed N (UnityEngine.Random).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data":
                        Environment.SetEnvironmentVariable("BACKGAMMON_DATA", Path.GetFullPath(args[++i]));
                        break;
                    case "--seed":
                        UnityEngine.Random.InitState(int.Parse(args[++i], CultureInfo.InvariantCulture));
                        break;
                    case "-h":
                    case "--help":
                        Console.WriteLine("usage: host [--data FOLDER] [--seed N] < commands");
                        Console.WriteLine("commands: press NAME | tap POINT | wait SECONDS | show | moves | quit");
                        return 0;
                    default:
                        Console.Error.WriteLine("unknown option: " + args[i]);
                        return 2;
                }
            }

            Start();
            var commands = new Commands(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!commands.Execute(line))
                {
                    break;
                }
            }
            // The player quits the app: OnApplicationQuit runs, as on a device.
            Application.Quit();
            return 0;
        }

        /// <summary>Registers the scenes and loads "Launch", as the player does on start.</summary>
        public static void Start()
        {
            Scenes.SceneRegistry.RegisterAll();
            SceneManager.LoadScene("Launch");
            Engine.Step();
        }
    }
}
