// The start's entry point: seeds Random, builds the scenes, loads scene 0 and runs typed commands from standard input.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>`dotnet run --project play [-- --seed N]`: one command a line from standard input, as Commands runs them.</summary>
public static class Program
{
    /// <summary>Loads scene 0 (the splash, which loads scene 1) and runs commands until `quit` or the end of input.</summary>
    public static int Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seed" && i + 1 < args.Length)
            {
                if (!int.TryParse(args[i + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int seed))
                {
                    Console.Error.WriteLine("--seed needs a whole number, not '" + args[i + 1] + "'");
                    return 2;
                }
                UnityEngine.Random.InitState(seed);
                i++;
            }
        }

        Scenes.Register();
        SceneManager.LoadScene(0);

        string line;
        while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            Console.Write(Commands.Run(line));
            Console.Out.Flush();
        }

        // The end of input quits as `quit` does.
        if (!EngineHost.HasQuit)
        {
            Console.Write(Commands.Run("quit"));
        }
        return 0;
    }
}
