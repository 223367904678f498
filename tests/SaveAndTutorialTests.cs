/*
 * Checks that a running game is saved and restored, that a finished game leaves nothing to load,
 * and how the first-run tutorial advances. Tests drive a Player with command strings and read the
 * board through Row, the falling block through Falling and other state through Screen and the
 * GUIController and WorldManager singletons. Falling returns a tuple whose middle item is the row,
 * as Falling().row shows, and whose last item moves with left and right swipes.
 */
using Obnerix;
using Xunit;

namespace Tests
{
    public class SaveAndTutorialTests
    {
        /// <summary>
        /// Replays the whole tutorial: two left moves to column 0, a drop, two right moves to
        /// column 4 and a second drop, the same steps FirstRunTutorial checks one by one.
        /// </summary>
        static readonly string[] Tutorial =
        {
            "wait 2", "tap PlayButton", "wait 1.5", "swipe left", "swipe left", "wait 1", "swipe down", "wait 3",
            "swipe right", "swipe right", "wait 1", "swipe down", "wait 4"
        };

        [Fact]
        public void PausedGameOpensPausedAfterARestartWithBoardScoreAndFlagsAndPlaysOn()
        {
            using (Player player = new Player())
            {
                player.Do(Tutorial);
                // One drop after the tutorial, then a pause 1.5 s later, while the next block is
                // still in the air.
                player.Do("swipe down", "wait 1.5", "tap PauseButton", "wait 1");
                string paused = player.Screen();
                Assert.Contains("state Pause", paused);
                // The block must be at row 4 or higher, so the later check that its row falls
                // shows play really went on after the restart.
                Assert.True(player.Falling().row >= 4, paused);
                string[] row0 = player.Row(0);
                string[] row1 = player.Row(1);
                int score = GUIController.Instance.Score;
                Assert.True(score > 0, paused);

                player.Start();
                player.Do("wait 3");
                string screen = player.Screen();
                // After the restart the game opens in Pause with clip 02_RunSaveGame2 and the
                // saved score, both in the state line and on ScoreLabel.
                Assert.Contains("state Pause | clip 02_RunSaveGame2 | score " + score + " ", screen);
                Assert.Contains("ScoreLabel: \"" + score + "\"", screen);
                Assert.Contains("PauseTitle", screen);
                Assert.Equal(row0, player.Row(0));
                Assert.Equal(row1, player.Row(1));
                // The record flag and _continueGame are restored along with the board rows.
                Assert.True(GUIController.Instance.IsRecord);
                Assert.True(WorldManager.Instance._continueGame);

                player.Do("tap ContinueButton", "wait 1");
                // The row is read one second after Continue and again two seconds later; a smaller
                // row means the block kept falling while row 0 stayed the same.
                int row = player.Falling().row;
                player.Do("wait 2");
                screen = player.Screen();
                Assert.Contains("state Game", screen);
                Assert.True(player.Falling().row < row, screen);
                Assert.Equal(row0, player.Row(0));
            }
        }

        [Fact]
        public void BackgroundDuringPlaySavesTheGameAndForegroundShowsThePause()
        {
            using (Player player = new Player().PastFirstRun())
            {
                // Going to the background during play saves the game and switches it to Pause
                // straight away.
                player.Do("tap PlayButton", "wait 3", "swipe down", "wait 1", "background");
                Assert.Contains("state Pause", player.Screen());
                string[] row0 = player.Row(0);
                player.Do("foreground", "wait 1");
                string screen = player.Screen();
                Assert.Contains("state Pause | clip 02_RunSaveGame2", screen);
                Assert.Contains("PauseTitle", screen);

                player.Start();
                player.Do("wait 3");
                // The same save is loaded after a restart, with the same bottom row.
                Assert.Contains("state Pause | clip 02_RunSaveGame2", player.Screen());
                Assert.Equal(row0, player.Row(0));
            }
        }

        [Fact]
        public void AFinishedGameLeavesNothingToLoad()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                // Leaving through Exit clears the save, so the restart lands in the menu with clip
                // 02_Menu rather than a restored pause.
                player.Do("tap PlayButton", "wait 2", "tap PauseButton", "wait 1", "tap ExitButton", "wait 3");
                player.Start();
                player.Do("wait 3");
                Assert.Contains("state Menu | clip 02_Menu", player.Screen());

                // A game that ends in GameOver likewise leaves nothing to load.
                player.Do("wait 2", "tap PlayButton", "wait 2", "tap PauseButton", "wait 1", "tap ContinueButton", "wait 1", "tap DebugGameOverButton", "wait 3");
                Assert.Contains("state GameOver", player.Screen());
                player.Start();
                player.Do("wait 3");
                Assert.Contains("state Menu | clip 02_Menu", player.Screen());
            }
        }

        [Fact]
        public void FirstRunTutorialLightsTheFourChecksThenNormalPlayEndsTheFirstRun()
        {
            using (Player player = new Player())
            {
                player.Do("wait 2", "tap PlayButton", "wait 1.5");
                string screen = player.Screen();
                Assert.Contains("state Tutorial", screen);
                // The \s+ separators allow any column padding; "." is an empty cell, and these two
                // rows are the fixed tutorial board.
                Assert.Matches(@"row 1:\s+\.\s+\.\s+4\s+2\s+\.\n", screen);
                Assert.Matches(@"row 0:\s+2\s+\.\s+8\s+4\s+8\n", screen);
                Assert.Equal((2, 6, 2), player.Falling());
                Assert.Contains("tutorial checks: - - - -", screen);
                Assert.Contains("HintLabel: \"Swipe to move the block\"", screen);

                // Two left swipes take the block from column 2 to 0, which lights the first check
                // and changes the hint.
                player.Do("swipe left", "swipe left", "wait 1");
                screen = player.Screen();
                Assert.Equal((2, 6, 0), player.Falling());
                Assert.Contains("tutorial checks: done - - -", screen);
                Assert.Contains("HintLabel: \"Swipe down to drop it\"", screen);

                player.Do("swipe down", "wait 3");
                screen = player.Screen();
                Assert.Contains("tutorial checks: done done - -", screen);
                // The 2 dropped in column 0 merges with the 2 at the bottom of that column, so row
                // 0 starts with 4, and the next block arrives at column 2.
                Assert.Matches(@"row 0:\s+4\s+\.\s+8\s+4\s+8\n", screen);
                Assert.Equal((8, 6, 2), player.Falling());

                player.Do("swipe right", "swipe right", "wait 1");
                Assert.Equal((8, 6, 4), player.Falling());
                Assert.Contains("tutorial checks: done done done -", player.Screen());

                // The fourth check ends the tutorial and play goes on in state Game with the
                // closing hint.
                player.Do("swipe down", "wait 2");
                screen = player.Screen();
                Assert.Contains("tutorial checks: done done done done", screen);
                Assert.Contains("HintLabel: \"Well done! Now play\"", screen);
                Assert.Contains("state Game", screen);

                // Ten seconds of normal play end the first run; after the restart the game opens
                // in the menu, not the tutorial.
                player.Do("wait 10");
                player.Start();
                player.Do("wait 3");
                Assert.Contains("state Menu | clip 02_Menu", player.Screen());
            }
        }

        [Fact]
        public void TutorialIgnoresARightSwipeAndADropBeforeColumnZero()
        {
            using (Player player = new Player())
            {
                // A right swipe does move the block, from column 2 to 3, but lights no check.
                player.Do("wait 2", "tap PlayButton", "wait 1.5", "swipe right", "wait 0.5");
                Assert.Equal((2, 6, 3), player.Falling());
                Assert.Contains("tutorial checks: - - - -", player.Screen());

                // Two left swipes reach only column 1, and the drop there is refused: the block
                // stays at row 6 and no check lights.
                player.Do("swipe left", "swipe left", "swipe down", "wait 2");
                Assert.Equal((2, 6, 1), player.Falling());
                Assert.Contains("tutorial checks: - - - -", player.Screen());

                // The third left swipe reaches column 0 and lights the first check.
                player.Do("swipe left", "wait 1");
                Assert.Contains("tutorial checks: done - - -", player.Screen());
            }
        }

        [Fact]
        public void TutorialButtonInTheSettingsReplaysTheTutorial()
        {
            using (Player player = new Player().PastFirstRun())
            {
                // The settings button restarts the tutorial with the same board, block and hint as
                // the first run.
                player.Do("tap SettingsButton", "wait 0.5", "tap TutorialButton", "wait 1.5");
                string screen = player.Screen();
                Assert.Contains("state Tutorial | clip 03_PlayTutorial", screen);
                Assert.Matches(@"row 0:\s+2\s+\.\s+8\s+4\s+8\n", screen);
                Assert.Equal((2, 6, 2), player.Falling());
                Assert.Contains("tutorial checks: - - - -", screen);
                Assert.Contains("HintLabel: \"Swipe to move the block\"", screen);

                player.Do("swipe left", "swipe left", "wait 1");
                Assert.Contains("tutorial checks: done - - -", player.Screen());
            }
        }
    }
}
