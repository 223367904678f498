using System;
using System.IO;
using System.Text.RegularExpressions;
using Play;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A player at the start program: the scene from its builder, its commands, and what it
    /// printed. Each player gets a fresh data folder; a test fails when a script threw.
    /// </summary>
    public sealed class Player : IDisposable
    {
        readonly StringWriter _output = new StringWriter();
        readonly TextWriter _console = Console.Out;
        Session _session;
        int _read;

        public PlayOptions Options { get; } = new PlayOptions
        {
            DataPath = Path.Combine(Path.GetTempPath(), "play-tests", Guid.NewGuid().ToString("N"))
        };

        public Player(bool testBuild = false)
        {
            Options.TestBuild = testBuild;
            Console.SetOut(_output);
            Start();
        }

        /// <summary>
        /// Starts the game again on the same saved data, as after quitting it.
        /// </summary>
        public void Start()
        {
            _session?.Execute("quit");
            _session = new Session(Options);
        }

        /// <summary>
        /// Runs the commands; returns what the game printed meanwhile.
        /// </summary>
        public string Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                _session.Execute(command);
                Assert.True(Engine.ExceptionCount == 0, _output.ToString());
            }
            string all = _output.ToString();
            string printed = all.Substring(_read);
            _read = all.Length;
            return printed;
        }

        public string Screen()
        {
            return Do("screen");
        }

        /// <summary>
        /// Plays the first run's tutorial through, so the next play is a normal game.
        /// </summary>
        public Player PastFirstRun()
        {
            Do("wait 2", "tap PlayButton", "wait 1.5", "swipe left", "swipe left", "wait 1", "swipe down", "wait 3",
               "swipe right", "swipe right", "wait 1", "swipe down", "wait 4", "tap PauseButton", "wait 1", "tap ExitButton", "wait 3", "tap MenuButton", "wait 2");
            return this;
        }

        /// <summary>
        /// Leaves a saved game with this board (rows from the top, as the screen shows them,
        /// "." for an empty cell) and starts the game again: it opens paused on that board.
        /// </summary>
        public Player SavedGame(params string[] rows)
        {
            for (int row = 0; row < rows.Length; row++)
            {
                string[] cells = rows[rows.Length - 1 - row].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                for (int column = 0; column < cells.Length; column++)
                {
                    int value = cells[column] == "." ? 0 : (int)Math.Log2(int.Parse(cells[column]));
                    SavingData.SetData("SaveBlock" + row + "_" + column, value);
                }
            }
            SavingData.SetData("SaveRows", rows.Length);
            SavingData.SetData("SaveColumns", 5);
            SavingData.SetData("SaveScore", 0);
            SavingData.SetData("SaveIsRecord", 0);
            SavingData.SetData("SaveContinueGame", 1);
            SavingData.SetData("SaveIsAvailable", 1);
            Start();
            Do("wait 3");
            return this;
        }

        /// <summary>
        /// The falling block on the screen: the number it shows, its row and column.
        /// </summary>
        public (int number, int row, int column) Falling()
        {
            string screen = Screen();
            foreach (Match row in Regex.Matches(screen, @"row (\d):(.*)"))
            {
                string[] cells = row.Groups[2].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                for (int column = 0; column < cells.Length; column++)
                {
                    if (cells[column].StartsWith("["))
                    {
                        return (int.Parse(cells[column].Trim('[', ']')), int.Parse(row.Groups[1].Value), column);
                    }
                }
            }
            return (0, -1, -1);
        }

        /// <summary>
        /// The cells of a board row on the screen, "." for empty.
        /// </summary>
        public string[] Row(int row)
        {
            Match match = Regex.Match(Screen(), "row " + row + ":(.*)");
            return match.Groups[1].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        }

        public void Dispose()
        {
            _session.Execute("quit");
            Console.SetOut(_console);
            Directory.Delete(Options.DataPath, true);
        }
    }
}
