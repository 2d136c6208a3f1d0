using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start program: `Host [--prefs FILE] [COMMANDS_FILE]`. Reads typed commands, one a line,
    /// from the file or from standard input, until `quit`, Application.Quit or the end of input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string file = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--prefs" && i + 1 < args.Length) PlayerPrefs.FilePath = args[++i];
                else file = args[i];
            }

            var input = file != null ? new StreamReader(file) : Console.In;
            var session = new Session(Console.Out, file != null || Console.IsInputRedirected);
            string line;
            while (!session.Ended && (line = input.ReadLine()) != null)
            {
                session.Execute(line);
            }
            return 0;
        }
    }
}
