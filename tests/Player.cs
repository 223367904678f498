using System;
using System.IO;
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

        public void Dispose()
        {
            _session.Execute("quit");
            Console.SetOut(_console);
            Directory.Delete(Options.DataPath, true);
        }
    }
}
