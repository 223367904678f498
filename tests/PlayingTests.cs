/*
 * Tests gameplay on a restarted game. Most tests write a board into the save with SavedGame and
 * continue it from the pause menu through Playing. Falling, Row and Screen parse the text screen.
 * Row 0 is the bottom row, and board strings list rows from the top. DropInto steers the falling
 * block one swipe per column and then drops it. DropOnMatch looks for a column whose top equals
 * the falling number, so that merges happen. UntilCountdown waits for the continue offer. The next
 * block's number is random, so some tests branch on it to pick the column that gives the merge
 * they expect.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class PlayingTests
    {
        [Fact]
        public void EqualBlocksMergeFallAndChainScoringWithPopUpsAndOneRecordCelebration()
        {
            using (Player player = Playing(
                ". 4 . . .",
                "2 8 . 8 .",
                "4 16 . 16 .",
                "8 64 . 32 ."))
            {
                int number = player.Falling().number;
                (int row, int column) chain = number == 2 ? (0, 0) : number == 4 ? (1, 1) : (0, 3);
                DropInto(player, chain.column);
                // The first merge scores its resulting value, number*2.
                Assert.Contains("Score: \"" + number * 2 + "\"", player.Do("wait 0.5", "screen"));
                player.Do("wait 2");
                Assert.Equal((number * 8).ToString(), player.Row(chain.row)[chain.column]);
                // The three merges score 2n + 4n + 8n = 14n; with 2 that is 4 + 8 + 16 = 28.
                int score = number * 14;
                // The first score in this save counts as a record, so the best-score clip plays
                // and best equals score.
                Assert.Contains("clip 12_BestScore | score " + score + " | best " + score + " ", player.Screen());

                player.Do("tap PauseButton", "wait 0.5", "tap ContinueButton", "wait 0.5");
                // Drops up to ten blocks on matching columns until the score moves past the
                // record.
                for (int drop = 0; drop < 10 && player.Screen().Contains("score " + score + " "); drop++)
                {
                    DropOnMatch(player);
                }
                Match more = Regex.Match(player.Screen(), @"clip (\S+) \| score (\d+)");
                // Beating the record again in the same game plays the ordinary 08_PauseOff clip
                // and not the best-score one, so the record is celebrated once.
                Assert.Equal("08_PauseOff", more.Groups[1].Value);
                Assert.True(int.Parse(more.Groups[2].Value) > score);

                player.Do("tap PauseButton", "wait 0.5", "tap ExitButton", "wait 3");
                player.Start();
                player.Do("wait 3");
                // After exiting and restarting, the menu's best label shows the higher score, so
                // the record was saved.
                Assert.Contains("BestLabel: \"" + more.Groups[2].Value + "\"", player.Screen());
            }
        }

        [Fact]
        public void AThreeBlockMergeRaisesTheValueByTwo()
        {
            using (Player player = Playing(
                "2 . 2 . .",
                "64 128 8 . .",
                "256 512 1024 8 .",
                "64 128 256 4 .",
                "512 1024 64 128 4"))
            {
                int number = player.Falling().number;
                (int row, int column, int target) merge = number == 2 ? (4, 1, 1) : number == 4 ? (0, 4, 4) : (2, 3, 3);
                DropInto(player, merge.target);
                player.Do("wait 2");
                Assert.Equal((number * 4).ToString(), player.Row(merge.row)[merge.column]);
                // A three-block merge yields number*4, and the score rises by that value.
                Assert.Contains("score " + number * 4 + " ", player.Screen());
            }
        }

        [Fact]
        public void TheFallDelayDropsByTwoHundredthsAfterEveryFiveSettledBlocks()
        {
            using (Player player = new Player().PastFirstRun())
            {
                player.Do("tap PlayButton", "wait 1");
                // Alternates outer and inner columns.
                int[] columns = { 0, 4, 1, 3, 0, 4, 1, 3, 0, 4 };
                for (int drop = 1; drop <= 10; drop++)
                {
                    DropInto(player, columns[drop - 1]);
                    player.Do("wait 1.5");
                    string delay = Regex.Match(player.Screen(), @"fall delay (\S+) s").Groups[1].Value;
                    // Expects 1.00 s after drops 1 to 4, 0.98 after drops 5 to 9 and 0.96 after
                    // the tenth drop.
                    Assert.Equal(drop < 5 ? "1.00" : drop < 10 ? "0.98" : "0.96", delay);
                }
            }
        }

        [Fact]
        public void TheFallDelayNeverDropsBelowItsFloor()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                // In a test build, five taps on SecretSpot lead to the inputs typed into next,
                // which DebugCloseButton closes.
                player.Do("tap SettingsButton", "wait 0.5", "tap SecretSpot", "tap SecretSpot", "tap SecretSpot", "tap SecretSpot", "tap SecretSpot");
                // The game starts at a 0.52 s delay. The previous test's step of 0.02 would bring
                // it to 0.50, and the loop expects it to stay at 0.50 after each of three drops.
                player.Do("type InitialSpeedInput 0.52", "type SpeedUpStartInput 1", "type SpeedUpStepsInput 1", "tap DebugCloseButton",
                          "tap CloseSettingsButton", "wait 0.5", "tap PlayButton", "wait 1");
                Assert.Contains("fall delay 0.52 s", player.Screen());
                for (int drop = 0; drop < 3; drop++)
                {
                    // Drops into columns 0, 2 and 4.
                    DropInto(player, drop * 2);
                    player.Do("wait 1.5");
                    Assert.Contains("fall delay 0.50 s", player.Screen());
                }
            }
        }

        [Fact]
        public void CoinsAppearAfterMergingDropsAndALandingOnTheCoinCollectsIt()
        {
            // One bottom row of distinct values. Up to 20 merging drops are made until the screen
            // reports a coin.
            using (Player player = Playing("2 4 8 16 32"))
            {
                for (int drop = 0; drop < 20 && !player.Screen().Contains("coin at"); drop++)
                {
                    DropOnMatch(player);
                }
                Match coin = Regex.Match(player.Screen(), @"coin at row \d, column (\d)");
                Assert.True(coin.Success, "no coin appeared");
                // The coin on the board is not counted until a block lands on it.
                Assert.Contains("coins 0 ", player.Screen());

                DropInto(player, int.Parse(coin.Groups[1].Value));
                player.Do("wait 2");
                string screen = player.Screen();
                Assert.DoesNotContain("coin at", screen);
                Assert.Contains("coins 1 ", screen);
                Assert.Contains("CoinsLabel: \"1\"", screen);
                // Collecting the coin also writes 1 to the saved Coins value.
                Assert.Equal(1, SavingData.GetData("Coins"));
            }
        }

        [Fact]
        public void LeftAloneTheContinueOfferCountsDownToTheGameOverScreen()
        {
            using (Player player = new Player().PastFirstRun())
            {
                player.Do("tap PlayButton");
                // With no swipes, blocks pile up in column 2 until the stack reaches row 6 and the
                // continue countdown starts.
                string screen = UntilCountdown(player);
                Assert.Matches(@"row 6:\s+\.\s+\.\s+\d+", screen);
                string counts = "";
                string printed = "";
                for (int step = 0; step < 40 && !screen.Contains("GameOverTitle"); step++)
                {
                    string count = Regex.Match(screen, "CountdownLabel: \"(\\d)\"").Groups[1].Value;
                    // The screen is sampled every 0.25 s, and each digit is added only when it
                    // differs from the last one added, so a 3-2-1 countdown gives "321".
                    counts += counts.EndsWith(count) ? "" : count;
                    printed += player.Do("wait 0.25");
                    screen = player.Screen();
                }
                Assert.Equal("321", counts);
                Assert.Contains("state GameOver | clip 05_GameOverNoContinue |", screen);
                // No empty slot is listed on the game-over screen.
                Assert.DoesNotMatch(@"slots:.*empty", screen);

                printed += player.Do("wait 2");
                screen = player.Screen();
                Match result = Regex.Match(screen, @"score (\d+) \| best (\d+)");
                Assert.True(int.Parse(result.Groups[2].Value) >= int.Parse(result.Groups[1].Value));
                // The best score, not the last score, is the one sent to Google Play and saved as
                // BestScore.
                Assert.Contains("[Google Play] score " + result.Groups[2].Value + " sent", printed);
                Assert.Equal(int.Parse(result.Groups[2].Value), SavingData.GetData("BestScore"));
                // No board row shows a digit, so the board is cleared.
                Assert.DoesNotMatch(@"row \d:.*\d", screen);
            }
        }

        [Fact]
        public void ContinueByVideoClearsTheTopThreeRowsAndTheNextGameOverOffersNoSecondContinue()
        {
            using (Player player = new Player().PastFirstRun())
            {
                player.Do("tap PlayButton");
                UntilCountdown(player);
                Assert.Contains("[ads] rewarded video finished", player.Do("wait 1", "tap ContinueVideoButton", "wait 4.5"));
                string screen = player.Screen();
                Assert.Contains("state Game |", screen);
                // Row 6 holds only the new falling block, and rows 5 and 4 are empty. Row 3 still
                // has its settled number, so exactly the top three rows were cleared.
                Assert.Matches(@"row 6:\s+\.\s+\.\s+\[\d+\]\s+\.\s+\.\s*\n", screen);
                Assert.Matches(@"row 5:(\s+\.){5}\s*\n", screen);
                Assert.Matches(@"row 4:(\s+\.){5}\s*\n", screen);
                Assert.Matches(@"row 3:\s+\.\s+\.\s+\d+", screen);

                // Polls once a second for up to 300 s. No countdown may appear, and the game ends
                // with 05_GameOver rather than 05_GameOverNoContinue.
                for (int step = 0; step < 300 && !screen.Contains("GameOverTitle"); step++)
                {
                    Assert.DoesNotContain("CountdownLabel", screen);
                    player.Do("wait 1");
                    screen = player.Screen();
                }
                Assert.Contains("state GameOver | clip 05_GameOver |", screen);
            }
        }

        [Fact]
        public void AnIncompleteContinueVideoShowsTheNoticeAndEndsTheGame()
        {
            using (Player player = new Player().PastFirstRun())
            {
                // Set before play, so the rewarded video reports that it was closed before the
                // end.
                Heyzap.HZIncentivizedAd.TestIncomplete = true;
                player.Do("tap PlayButton");
                UntilCountdown(player);
                Assert.Contains("[ads] rewarded video closed before the end", player.Do("wait 1", "tap ContinueVideoButton", "wait 4.5"));
                Assert.Contains("ContinueNoResult: \"Watch the whole video to get the reward\"", player.Screen());
                player.Do("wait 3");
                Assert.Contains("state GameOver | clip 05_GameOverNoContinue |", player.Screen());
            }
        }

        [Fact]
        public void GameOverScreenGoesToTheMenuOrTheShopAndTheFifthResetWithANewSkinToTheShop()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                player.Do("console AddCrystalls 200");
                // The 200 coins added first let NewSkinButton head the game-over slots in every
                // round, and each round ends the game through DebugGameOverButton.
                for (int reset = 1; reset <= 5; reset++)
                {
                    player.Do("tap PlayButton", "wait 1", "tap DebugGameOverButton", "wait 2");
                    Assert.Contains("slots: NewSkinButton,", player.Screen());
                    player.Do("tap MenuButton", "wait 2");
                    string screen = player.Screen();
                    // The first four trips from game over to the menu stay in the menu; the fifth
                    // also opens the shop.
                    Assert.Contains(reset < 5 ? "clip 06_GameOverToMenu" : "clip 06_GameOverToShop", screen);
                    Assert.Equal(reset == 5, screen.Contains("panels: UI, Menu, Shop"));
                }

                // NewSkinButton on the game-over screen leads to the shop as well.
                player.Do("tap CloseShopButton", "wait 1", "tap PlayButton", "wait 1", "tap DebugGameOverButton", "wait 2", "tap NewSkinButton", "wait 2");
                Assert.Contains("state Menu | clip 06_GameOverToShop", player.Screen());
                Assert.Contains("panels: UI, Menu, Shop", player.Screen());
            }
        }

        [Fact]
        public void PauseStopsTheBlockAsksForAnInterstitialContinuesAndExitsToGameOver()
        {
            using (Player player = new Player().PastFirstRun())
            {
                player.Do("tap PlayButton", "wait 1.5");
                // Pausing in the Game state shows an interstitial.
                Assert.Contains("[HZInterstitialAd.Show()]", player.Do("tap PauseButton", "wait 0.5"));
                (int number, int row, int column) paused = player.Falling();
                Assert.Contains("state Pause", player.Screen());
                Assert.Contains("PauseTitle: \"PAUSE\"", player.Screen());
                player.Do("wait 2");
                // Two seconds of pause leave the block's number, row and column unchanged.
                Assert.Equal(paused, player.Falling());

                player.Do("tap ContinueButton", "wait 0.5");
                Assert.Contains("state Game |", player.Screen());
                player.Do("wait 1");
                // Rows count up from the bottom, so a falling block has a lower row number than
                // before.
                Assert.True(player.Falling().row < paused.row);

                player.Do("tap PauseButton", "wait 0.5", "tap ExitButton", "wait 1");
                Assert.Contains("state GameOver | clip 05_GameOver |", player.Screen());
            }
        }

        [Fact]
        public void PausingOutsideTheGameStateDoesNothing()
        {
            using (Player player = new Player().PastFirstRun())
            {
                player.Do("tap PlayButton", "wait 1.5", "tap PauseButton", "wait 0.5");
                // A second tap while already paused shows no interstitial.
                Assert.DoesNotContain("HZInterstitialAd.Show", player.Do("tap PauseButton", "wait 0.5"));
                player.Do("tap ContinueButton", "wait 0.5");
                Assert.Contains("state Game |", player.Screen());

                UntilCountdown(player);
                // During the countdown the state is GameOver, so the tap neither shows an
                // interstitial nor pauses; the countdown runs on to 05_GameOverNoContinue.
                Assert.DoesNotContain("HZInterstitialAd.Show", player.Do("tap PauseButton", "wait 0.5"));
                Assert.Contains("state GameOver |", player.Screen());
                player.Do("wait 8");
                Assert.Contains("clip 05_GameOverNoContinue", player.Screen());
            }
        }

        [Fact]
        public void ATurnIntoAFilledCellIsRefused()
        {
            // Column 1 is filled in all seven rows with different values.
            using (Player player = Playing(
                ". 64 . . .",
                ". 32 . . .",
                ". 16 . . .",
                ". 8 . . .",
                ". 4 . . .",
                ". 2 . . .",
                ". 128 . . ."))
            {
                player.Do("swipe left");
                // The block starts in column 2; a left swipe into full column 1 leaves it there,
                // and a right swipe into empty column 3 works.
                Assert.Equal(2, player.Falling().column);
                player.Do("swipe right");
                Assert.Equal(3, player.Falling().column);
            }
        }

        /// <summary>
        /// A saved game on this board, continued from the pause menu.
        /// </summary>
        static Player Playing(params string[] rows)
        {
            // SavedGame leaves the game open and paused, so ContinueButton resumes it.
            Player player = new Player().PastFirstRun().SavedGame(rows);
            player.Do("tap ContinueButton", "wait 0.5");
            return player;
        }

        static void DropInto(Player player, int column)
        {
            int from = player.Falling().column;
            // Steps one column per swipe toward the target, using the column read before the
            // swipes. For example, from 2 to 0 it swipes left twice. A column of -1, meaning no
            // falling block, skips the loop.
            for (int at = from; at >= 0 && at != column; at += Math.Sign(column - at))
            {
                player.Do(column < at ? "swipe left" : "swipe right");
            }
            player.Do("swipe down");
        }

        /// <summary>
        /// Drops the falling block on a column whose top shows its number, else on the lowest
        /// column.
        /// </summary>
        static void DropOnMatch(Player player)
        {
            string number = player.Falling().number.ToString();
            string screen = player.Screen();
            // Entry [r][c] is the cell at row r, column c, with row 0 at the bottom.
            string[][] board = Enumerable.Range(0, 7)
                .Select(row => Regex.Match(screen, "row " + row + ":(.*)").Groups[1].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .ToArray();
            // Counts cells that start with a digit, so the bracketed falling block is left out; a
            // height h puts the top settled cell at row h-1.
            int[] heights = Enumerable.Range(0, 5).Select(column => board.Count(cells => char.IsDigit(cells[column][0]))).ToArray();
            // Defaults to the lowest column, the leftmost on ties.
            int target = Array.IndexOf(heights, heights.Min());
            for (int column = 0; column < 5; column++)
            {
                if (heights[column] > 0 && board[heights[column] - 1][column] == number)
                {
                    // Later matches replace earlier ones, so the rightmost matching column wins.
                    target = column;
                }
            }
            DropInto(player, target);
            // Two seconds let the landing and any merges settle.
            player.Do("wait 2");
        }

        static string UntilCountdown(Player player)
        {
            string screen = player.Screen();
            // Polls once a second for up to 200 s until the countdown appears, then requires that
            // it starts at 3.
            for (int second = 0; second < 200 && !screen.Contains("CountdownLabel"); second++)
            {
                player.Do("wait 1");
                screen = player.Screen();
            }
            Assert.Contains("CountdownLabel: \"3\"", screen);
            return screen;
        }
    }
}
