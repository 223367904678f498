// The start program: Unity is not here, so this console program plays its part. It builds the
// scene, runs the engine frame by frame and reads the player's commands from standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Play
{
    public static class Program
    {
        const string Usage = "usage: dotnet run --project Play -- [--seed N] [--data DIR] [--language NAME] [--screen WxH] [--test-build]";

        public static int Main(string[] args)
        {
            PlayOptions options = new PlayOptions
            {
                DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "drop-merge")
            };
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--seed":
                            options.Seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
                            break;
                        case "--data":
                            options.DataPath = args[++i];
                            break;
                        case "--language":
                            options.Language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[++i], true);
                            break;
                        case "--screen":
                            string[] size = args[++i].Split('x');
                            options.Width = int.Parse(size[0], CultureInfo.InvariantCulture);
                            options.Height = int.Parse(size[1], CultureInfo.InvariantCulture);
                            break;
                        case "--test-build":
                            options.TestBuild = true;
                            break;
                        default:
                            throw new ArgumentException(args[i]);
                    }
                }
            }
            catch (Exception)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            Console.WriteLine("commands: {0}", Session.Commands);
            Session session = new Session(options);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                try
                {
                    if (!session.Execute(line))
                    {
                        return 0;
                    }
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
                {
                    Console.WriteLine("could not read '{0}'; commands: {1}", line, Session.Commands);
                }
            }
            session.Execute("quit");
            return 0;
        }
    }
}
