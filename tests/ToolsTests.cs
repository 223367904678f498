/*
 * Drives a simulated Player through scripted steps (wait, tap, type, console, swipe, key, scroll)
 * and asserts on its screen text, the log each Do call returns, board rows and values in
 * SavingData. The checks cover localisation, the hidden tap spot in settings, console commands,
 * tall-screen anchoring, vibration and the reset flag. Each test disposes its Player with using.
 * Several tests change Options and call Start again on the same Player to check what survives a
 * relaunch.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ToolsTests
    {
        /// <summary>
        /// The language must be set before Start, because the asserts read the texts that startup
        /// produced. The 3-second wait comes before any screen check.
        /// </summary>
        static Player OnPhone(SystemLanguage language)
        {
            Player player = new Player();
            player.Options.Language = language;
            player.Start();
            player.Do("wait 3");
            return player;
        }

        /// <summary>
        /// Enumerable.Repeat builds, for example, five copies of "tap SecretSpot" for one Do call
        /// with no waits between them. The returned log lets callers check lines such as the
        /// mediation message.
        /// </summary>
        static string TapSecretSpot(Player player, int taps)
        {
            return player.Do(Enumerable.Repeat("tap SecretSpot", taps).ToArray());
        }

        [Fact]
        public void RussianPhoneShowsRussianTextsInTheCyrillicFont()
        {
            using (Player player = OnPhone(SystemLanguage.Russian))
            {
                string screen = player.Screen();
                // Each label line carries its font in brackets, so one Contains checks both the
                // text and the font.
                Assert.Contains("TitleLabel: \"БРОСАЙ И СОЕДИНЯЙ\" [CyrillicFont]", screen);
                Assert.Contains("PlayLabel: \"ИГРАТЬ\" [CyrillicFont]", screen);
                player.Do("tap SettingsButton", "wait 1");
                Assert.Contains("SettingsTitle: \"НАСТРОЙКИ\" [CyrillicFont]", player.Screen());
            }
        }

        [Fact]
        public void ChinesePhoneSwapsTheLogoAndOtherLanguagesFallBackToEnglish()
        {
            using (Player player = OnPhone(SystemLanguage.Chinese))
            {
                string screen = player.Screen();
                Assert.Contains("PlayLabel: \"开始\"", screen);
                Assert.Contains("ChineseLogo: \"[Chinese logo]\"", screen);
                // The two leading spaces separate the plain Logo line from "ChineseLogo:", which
                // also contains "Logo:".
                Assert.DoesNotContain("  Logo:", screen);
            }
            using (Player player = OnPhone(SystemLanguage.German))
            {
                string screen = player.Screen();
                Assert.Contains("PlayLabel: \"PLAY\"", screen);
                Assert.Contains("  Logo: \"[logo]\"", screen);
                Assert.DoesNotContain("ChineseLogo", screen);
                // A German phone gets the English texts, without the Cyrillic font tag.
                Assert.DoesNotContain("[CyrillicFont]", screen);
            }
        }

        [Fact]
        public void DebugPanelOpensOnFiveQuickTapsAndItsValuesResizeTheBoard()
        {
            // testBuild makes five quick taps open the debug panel. PastFirstRun is needed because
            // taps on the first run open nothing.
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                player.Do("tap SettingsButton", "wait 1");
                TapSecretSpot(player, 5);
                Assert.Contains("DebugPanel", player.Screen());
                Assert.Contains("ColumnsInput: \"5\"", player.Screen());
                // "x" is not a number, so the rows keep their saved value of 7. Only the columns
                // change, to 4, which shows in both the first row and the last, Row(6).
                player.Do("type ColumnsInput 4", "type RowsInput x", "tap DebugCloseButton", "wait 0.5");
                Assert.Equal(4, player.Row(0).Length);
                Assert.Equal(4, player.Row(6).Length);
                Assert.Equal(7, SavingData.GetData("FieldROWS"));

                // Restarting the same Player shows that the 4 columns were saved and loaded again.
                player.Start();
                player.Do("wait 3");
                Assert.Equal(4, player.Row(0).Length);
                player.Do("tap SettingsButton", "wait 1");
                TapSecretSpot(player, 5);
                // Reset brings back the default of 5 columns and also writes it to the save.
                player.Do("tap DebugResetButton", "tap DebugCloseButton", "wait 0.5");
                Assert.Equal(5, player.Row(0).Length);
                Assert.Equal(5, SavingData.GetData("FieldColumns"));
            }
        }

        [Fact]
        public void ReleaseBuildFiveTapsOpenTheMediationTestOnlyOnce()
        {
            // Without testBuild, the same five taps open the ads mediation test suite instead of
            // the debug panel.
            using (Player player = new Player().PastFirstRun())
            {
                player.Do("tap SettingsButton", "wait 1");
                Assert.Contains("[ads] mediation test suite opened", TapSecretSpot(player, 5));
                Assert.DoesNotContain("DebugPanel", player.Screen());
                // A second burst after 4 seconds, and another after a restart, both log nothing,
                // so the suite opens once even across launches.
                player.Do("wait 4");
                Assert.DoesNotContain("mediation", TapSecretSpot(player, 5));

                player.Start();
                player.Do("wait 3", "tap SettingsButton", "wait 1");
                Assert.DoesNotContain("mediation", TapSecretSpot(player, 5));
            }
        }

        [Fact]
        public void SecretTapsOnTheFirstRunOrSpreadOverThreeSecondsOpenNothing()
        {
            // No PastFirstRun here, so the first five taps fall on the first run and must not open
            // the panel.
            using (Player player = new Player(testBuild: true))
            {
                player.Do("wait 3", "tap SettingsButton", "wait 1");
                TapSecretSpot(player, 5);
                Assert.DoesNotContain("DebugPanel", player.Screen());

                player.Do("tap CloseSettingsButton", "wait 1");
                player.PastFirstRun();
                player.Do("tap SettingsButton", "wait 1");
                // Trace: 4 taps, a 3.5-second gap, then 1 tap. The gap breaks the count, so that 1
                // tap starts a new run. The next 4 taps bring it to 5 within the window, and the
                // panel opens.
                TapSecretSpot(player, 4);
                player.Do("wait 3.5");
                TapSecretSpot(player, 1);
                Assert.DoesNotContain("DebugPanel", player.Screen());
                TapSecretSpot(player, 4);
                Assert.Contains("DebugPanel", player.Screen());
            }
        }

        [Fact]
        public void ConsoleCommandsChangeWhatThePlayerSees()
        {
            using (Player player = new Player().PastFirstRun())
            {
                // A console line is "console", the command name, then space-separated arguments.
                // Each command's log line is returned by Do.
                Assert.Contains("Screen resolution 1920 * 1080", player.Do("console GetScreenResolution"));
                Assert.Contains("[ads] mediation test suite opened", player.Do("console MediationTest"));
                Assert.Contains("[promo] square shown at (10, 20)", player.Do("console KetchappSquareShow 10 20"));
                Assert.Contains("[promo] square removed", player.Do("console KetchappSquareHide"));
                Assert.Contains("[promo] square shown", player.Do("console KetchappSquareShowWOPosition"));

                // The coins and shop state are read after these commands, a shop visit and a
                // scroll of 3.
                player.Do("console AddCrystalls 30", "console SetOpenSkin 4", "tap ShopButton", "wait 3", "scroll 3", "wait 1");
                string screen = player.Screen();
                Assert.Contains("coins 30", screen);
                Assert.Contains("shop: skin 03 in the centre, open", screen);

                // After one block has landed, SetValueBlocksOnField makes row 0, column 2 read
                // 8192.
                player.Do("tap ShopPlayButton", "wait 2", "swipe down", "wait 1", "console SetValueBlocksOnField");
                Assert.Equal("8192", player.Row(0)[2]);
                // With time scale 0 the falling block keeps its position through a 2-second wait.
                // After time scale goes back to 1, its row number drops.
                player.Do("wait 1", "console SetSwipeDeltaPosition 1000", "swipe left", "console SetTimeScale 0");
                var falling = player.Falling();
                Assert.Equal(2, falling.column);
                player.Do("wait 2");
                Assert.Equal(falling, player.Falling());
                player.Do("console SetTimeScale 1", "wait 2");
                Assert.True(player.Falling().row < falling.row);
            }
        }

        [Fact]
        public void ConsoleResetAllDataReloadsWithFreshData()
        {
            using (Player player = new Player().PastFirstRun())
            {
                // ResetAllData reloads to the first-run clip with score, best and coins at 0, so
                // the 30 coins added just before are gone.
                player.Do("console AddCrystalls 30", "console ResetAllData", "wait 3");
                string screen = player.Screen();
                Assert.Contains("clip 01_FirstRun | score 0 | best 0 | coins 0", screen);
            }
        }

        [Fact]
        public void UnknownOrBadConsoleLinesAreReportedAndChangeNothing()
        {
            using (Player player = new Player())
            {
                player.Do("wait 3");
                // Extra arguments after an unknown name are ignored. A non-number, a missing
                // argument or too many arguments each give a "bad arguments" line for that
                // command.
                Assert.Contains("[console] unknown command Foo", player.Do("console Foo 10"));
                Assert.Contains("[console] bad arguments for AddCrystalls", player.Do("console AddCrystalls x"));
                Assert.Contains("[console] bad arguments for AddCrystalls", player.Do("console AddCrystalls"));
                Assert.Contains("[console] bad arguments for SetTimeScale", player.Do("console SetTimeScale 0 1"));
                player.Do("wait 1");
                string screen = player.Screen();
                Assert.Contains("coins 0", screen);
                // After the rejected lines coins are still 0. The prefix "screen at 4." is
                // matched, so the rest of that value is not fixed.
                Assert.Contains("screen at 4.", screen);
            }
        }

        [Fact]
        public void DebugGameOverButtonEndsTheRunAndSpaceFillsTheTopCentre()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                // Space places a block, which the swipe drops: "2" lands at row 1, column 2, and
                // something fills row 0 above it, where "." marks an empty cell.
                player.Do("tap PlayButton", "wait 1.5", "key Space", "swipe down", "wait 1");
                Assert.Equal("2", player.Row(1)[2]);
                Assert.NotEqual(".", player.Row(0)[2]);
                // The debug button ends the run, shows the GameOver panel and clears the cell that
                // held the "2".
                player.Do("tap DebugGameOverButton", "wait 3");
                string screen = player.Screen();
                Assert.Contains("state GameOver | clip 05_GameOver", screen);
                Assert.Contains("panels: UI, GameOver", screen);
                Assert.Equal(".", player.Row(1)[2]);

                // Here game over hits 0.15 seconds after a swipe, while a block may still be
                // falling. After 8 seconds Falling() reports row -1.
                player.Do("tap MenuButton", "wait 2", "tap PlayButton", "wait 1.5", "swipe down", "wait 0.15", "tap DebugGameOverButton", "wait 8");
                Assert.Contains("state GameOver", player.Screen());
                Assert.Equal(-1, player.Falling().row);
            }
        }

        [Fact]
        public void TallScreenMovesTheSideWidgetsAndANormalScreenDoesNot()
        {
            using (Player player = new Player())
            {
                player.Do("wait 3");
                // A normal screen produces no anchored lines.
                Assert.DoesNotContain("anchored:", player.Screen());

                // A 1125 by 2436 screen only takes effect after Start, which then moves
                // PauseButton and CoinsLabel in by 50 px.
                player.Options.Width = 1125;
                player.Options.Height = 2436;
                player.Start();
                player.Do("wait 3");
                string screen = player.Screen();
                Assert.Contains("anchored: PauseButton left 0 px, right +50 px", screen);
                Assert.Contains("anchored: CoinsLabel left +50 px", screen);
            }
        }

        [Fact]
        public void TappingAButtonVibrates()
        {
            using (Player player = new Player())
            {
                player.Do("wait 3");
                // The log of a single tap already contains the vibrate line, so no wait is needed.
                Assert.Contains("[device] vibrate", player.Do("tap SettingsButton"));
            }
        }

        [Fact]
        public void ResetAllDataFlagWipesTheSavedDataOnTheNextStart()
        {
            using (Player player = new Player().PastFirstRun())
            {
                player.Do("console AddCrystalls 30");
                Assert.Contains("best 20 | coins 30", player.Screen());
                // The flag does nothing until the next Start, which wipes the saved best and
                // coins.
                player.Options.ResetAllData = true;
                player.Start();
                player.Do("wait 3");
                Assert.Contains("clip 01_FirstRun | score 0 | best 0 | coins 0", player.Screen());
            }
        }
    }
}
