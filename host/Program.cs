// Host entry point (stands in for launching the Unity player): options, then commands from
// standard input, one a line.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null, lang = "en", server = null;
        int seed = 1;
        bool noFill = false, skipVideo = false;
        // Each option that takes a value reads the argument after it and skips that argument with
        // i++, so "--seed 7 --lang zh" reads as two pairs.
        for (int i = 0; i < args.Length; i++)
        {
            // next is null when the option is the last argument.
            string next = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--data": data = next; i++; break;
                case "--seed": seed = int.Parse(next); i++; break;
                case "--lang": lang = next; i++; break;
                case "--server": server = next; i++; break;
                case "--no-fill": noFill = true; break;
                case "--skip-video": skipVideo = true; break;
                case "--help":
                    Console.WriteLine("dotnet run --project host -- [--data DIR] [--seed N] [--lang zh|en] [--server URL] [--no-fill] [--skip-video]");
                    Console.WriteLine(Player.Help);
                    return 0;
                default:
                    Console.Error.WriteLine("unknown option " + args[i] + " (--help)");
                    // Exit code 2 marks bad options; help and a normal end return 0.
                    return 2;
            }
        }
        if (lang != "zh" && lang != "en")
        {
            Console.Error.WriteLine("--lang is zh or en");
            return 2;
        }
        if (data == null)
        {
            // Without --data, saved state goes in a .data folder under the directory that
            // Player.RepoRoot returns.
            data = Path.Combine(Player.RepoRoot(), ".data");
        }
        Player player = new Player(data, seed, lang, server, noFill, skipVideo);
        // When input comes from a pipe or file, each nonblank command is echoed with "> ", so the
        // transcript shows each command above its reply.
        bool echo = Console.IsInputRedirected;
        string line;
        // Reading stops at end of input or at a trimmed quit or exit; blank lines still go to
        // Execute.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit" || line == "exit")
            {
                break;
            }
            if (echo && line.Length > 0)
            {
                Console.WriteLine("> " + line);
            }
            string output = player.Execute(line);
            // An empty reply prints nothing, not a blank line.
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
        return 0;
    }
}
