using System;
using System.IO;

namespace Start
{
    /// <summary>
    /// dotnet run --project start -- [--data DIR] [SCRIPT]: opens the main menu and plays the
    /// script (or standard input) line by line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Path.GetTempPath(), "game-data");
            string script = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else
                    script = args[i];
            }

            Host.Boot(data);
            TextReader reader = script == null ? Console.In : new StreamReader(script);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                Host.Run(line);
            }
            return 0;
        }
    }
}
