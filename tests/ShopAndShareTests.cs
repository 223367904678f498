/*
 * Exercises the skin shop, sharing, night mode and outside links by driving a Player and reading
 * its screen dump and printed log. Coins are added with the "console AddCrystalls N" command, Skin
 * and Panels pull single values out of the screen text, and SavingData.GetData reads a saved value
 * directly. Several tests restart with player.Start() to check that unlocks and settings were
 * saved.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class ShopAndShareTests
    {
        static string Skin(string screen)
        {
            // Returns the word after "| skin " in the state line, such as "skin3"; when the
            // pattern is absent the group value is an empty string.
            return Regex.Match(screen, @"\| skin (\w+)").Groups[1].Value;
        }

        static string Panels(string screen)
        {
            // "." stops at the end of the line, so this returns only the panels list, trimmed,
            // such as "UI, GameOver".
            return Regex.Match(screen, @"panels: (.*)").Groups[1].Value.Trim();
        }

        [Fact]
        public void ShopUnlocksALockedSkinForItsPriceAndPlaysWithIt()
        {
            using (Player player = new Player().PastFirstRun())
            {
                // 150 coins are added and the shop is scrolled to skin 03, which costs 100.
                player.Do("console AddCrystalls 150", "tap ShopButton", "wait 3", "scroll 3", "wait 1");
                string screen = player.Screen();
                Assert.Contains("shop: skin 03 in the centre, locked", screen);
                Assert.Contains("PriceLabel: \"100\"", screen);
                player.Do("tap UnlockButton", "wait 1");
                screen = player.Screen();
                Assert.Contains("shop: skin 03 in the centre, open", screen);
                // After unlocking, 150 - 100 = 50 coins are left, and playing from the shop uses
                // skin3.
                Assert.Contains("coins 50", screen);
                player.Do("tap ShopPlayButton", "wait 2");
                screen = player.Screen();
                Assert.Contains("state Game", screen);
                Assert.Equal("skin3", Skin(screen));

                player.Start();
                player.Do("wait 3", "tap ShopButton", "wait 3");
                // The unlock is saved, so after the restart skin 03 is still open.
                Assert.Contains("shop: skin 03 in the centre, open", player.Screen());
            }
        }

        [Fact]
        public void TooFewCoinsOfferNoUnlockAndBuyNothing()
        {
            using (Player player = new Player())
            {
                // 99 coins are one short of the 100 price, so no unlock button is offered and the
                // coin count is unchanged.
                player.Do("wait 3", "console AddCrystalls 99", "tap ShopButton", "wait 3", "scroll 3", "wait 1");
                Assert.Contains("no button 'UnlockButton' on the screen", player.Do("tap UnlockButton", "wait 1"));
                string screen = player.Screen();
                Assert.Contains("shop: skin 03 in the centre, locked", screen);
                Assert.Contains("coins 99", screen);
            }
        }

        [Fact]
        public void SpecialSkinsOpenTheirPageAndStayUnlockedAfterARestart()
        {
            using (Player player = new Player())
            {
                player.Do("wait 3", "tap ShopButton", "wait 3", "scroll 6", "wait 1");
                Assert.Contains("shop: skin 06 in the centre, locked", player.Screen());
                // The special skins are unlocked by opening their outside page, not by coins.
                Assert.Contains("[device] open fb://facewebmodal/f?href=https://www.facebook.com/publisher.page", player.Do("tap SpecialButton", "wait 1"));
                Assert.Contains("shop: skin 06 in the centre, open", player.Screen());
                player.Do("scroll 7", "wait 1");
                Assert.Contains("[device] open https://twitter.com/publisher_page", player.Do("tap SpecialButton", "wait 1"));
                Assert.Contains("shop: skin 07 in the centre, open", player.Screen());

                player.Start();
                player.Do("wait 3", "tap ShopButton", "wait 3", "scroll 6", "wait 1");
                Assert.Contains("shop: skin 06 in the centre, open", player.Screen());
                // After the restart skin 06 is still open and tapping its button no longer opens
                // the page.
                Assert.DoesNotContain("[device] open", player.Do("tap SpecialButton", "wait 1"));
            }
        }

        [Fact]
        public void RandomEntryPlaysAnOpenSkinNeverTheSameTwiceRunning()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                // Exactly 100 coins unlock skin 03, and scroll 10 centres the random entry.
                player.Do("console AddCrystalls 100", "tap ShopButton", "wait 3", "scroll 3", "wait 1", "tap UnlockButton", "wait 1", "scroll 10", "wait 1");
                Assert.Contains("RandomLabel: \"RANDOM\"", player.Screen());
                string last = null;
                for (int play = 0; play < 3; play++)
                {
                    player.Do("tap ShopPlayButton", "wait 2");
                    string skin = Skin(player.Screen());
                    // With only skin0 and skin3 open, each play must pick the other one; last
                    // starts as null, so the first check always passes.
                    Assert.Contains(skin, new[] { "skin0", "skin3" });
                    Assert.NotEqual(last, skin);
                    last = skin;
                    // Back in the shop the random entry is still centred after each game.
                    player.Do("tap DebugGameOverButton", "wait 3", "tap MenuButton", "wait 2", "tap ShopButton", "wait 3");
                    Assert.Contains("shop: skin 10 in the centre, open", player.Screen());
                }
            }
        }

        [Fact]
        public void NewSkinAtGameOverOpensTheShopOnARandomLockedSkin()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                // With 100 coins the first game over fills the slot with NewSkinButton.
                player.Do("console AddCrystalls 100", "tap PlayButton", "wait 2", "tap DebugGameOverButton", "wait 3");
                Assert.Contains("slots: NewSkinButton,", player.Screen());
                player.Do("tap NewSkinButton", "wait 3");
                string screen = player.Screen();
                Match shop = Regex.Match(screen, @"shop: skin (\d\d) in the centre, locked");
                Assert.True(shop.Success, screen);
                // The shop opens on a random locked skin, never 00, 06, 07 or 10, which the other
                // tests show as the open first skin, the two special skins and the random entry.
                Assert.DoesNotContain(shop.Groups[1].Value, new[] { "00", "06", "07", "10" });
                player.Do("tap UnlockButton", "wait 1");
                // That unlock spends all 100 coins, leaving 0.
                Assert.Contains("coins 0", player.Screen());
                Assert.Contains("in the centre, open", player.Screen());
            }
        }

        [Fact]
        public void ShareButtonAtGameOverHandsTheCaptureWithTheRecordText()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                player.Do("tap PlayButton", "wait 2", "tap DebugGameOverButton", "wait 3");
                string printed = player.Do("tap ShareButton", "wait 3");
                // \S+ stands for the capture that is handed over, and the text carries the score
                // of the game just ended.
                Assert.Matches(@"\[device\] open share:\S+\?text=My new record: 20!", printed);
                // The share panel is added on top of the game-over panels and closing it restores
                // the list exactly.
                Assert.Equal("UI, GameOver, Share", Panels(player.Screen()));
                player.Do("tap ShareCloseButton", "wait 1");
                string screen = player.Screen();
                Assert.Contains("state GameOver", screen);
                Assert.Equal("UI, GameOver", Panels(screen));
            }
        }

        [Fact]
        public void CameraButtonSharesAtOnceWithThePlainTextAndCloseResumesTheGame()
        {
            using (Player player = new Player().PastFirstRun())
            {
                player.Do("tap PlayButton", "wait 2");
                // Sharing from the camera button during play uses the plain text, pauses the game,
                // and closing it returns to state Game.
                string printed = player.Do("tap CameraButton", "wait 3");
                Assert.Contains("?text=Look at my game!", printed);
                Assert.DoesNotContain("My new record", printed);
                Assert.Contains("state Pause", player.Screen());
                player.Do("tap ShareCloseButton", "wait 1");
                Assert.Contains("state Game", player.Screen());
                Assert.DoesNotContain("Share", Panels(player.Screen()));
            }
        }

        [Fact]
        public void ShareForRewardPaysFortyCrystalsAndNextTimeThirtyFive()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                player.Do("tap PlayButton", "wait 2", "tap DebugGameOverButton", "wait 3");
                Assert.Contains("slots: ShareEarnButton,", player.Screen());
                Assert.Contains("SharePrice: \"+40\"", player.Screen());
                // The share offer opens a panel; after sharing, the take button pays the +40
                // shown.
                player.Do("tap ShareEarnButton", "wait 2");
                Assert.Contains("[device] open share:", player.Do("tap ShareForRewardButton", "wait 2"));
                player.Do("tap TakeShareRewardButton", "wait 6");
                string screen = player.Screen();
                Assert.Contains("coins 40", screen);
                // The slot is emptied after the reward, and the next share reward is saved as 35.
                Assert.Contains("slots: empty,", screen);
                Assert.Equal(35, SavingData.GetData("ShareReward"));
            }
        }

        [Fact]
        public void NightModeSwitchesTheColoursAndLabelAndIsSaved()
        {
            using (Player player = new Player())
            {
                player.Do("wait 3", "tap SettingsButton", "wait 1");
                Assert.Contains("night off", player.Screen());
                Assert.Contains("NightModeLabel: \"NIGHT MODE\"", player.Screen());
                player.Do("tap NightModeButton");
                string screen = player.Screen();
                // Night mode changes both the background and board colours and swaps the label to
                // DAY MODE.
                Assert.Contains("night on (background #1E1E28, board #776E65)", screen);
                Assert.Contains("NightModeLabel: \"DAY MODE\"", screen);

                player.Start();
                player.Do("wait 3", "tap SettingsButton", "wait 1");
                // The mode is saved: after the restart it is still on, and one tap switches it off
                // again.
                Assert.Contains("night on (background #1E1E28, board #776E65)", player.Screen());
                player.Do("tap NightModeButton");
                Assert.Contains("night off", player.Screen());
                Assert.Contains("NightModeLabel: \"NIGHT MODE\"", player.Screen());
            }
        }

        [Fact]
        public void SocialButtonsOpenTheirPagesAndTheLeaderboardShowsTheBestSent()
        {
            using (Player player = new Player())
            {
                player.Do("wait 3");
                // These three buttons work before the first run ends, each printing the page it
                // opens.
                Assert.Contains("[device] open market://details?id=com.example.dropmerge", player.Do("tap RateButton"));
                Assert.Contains("[device] open fb://facewebmodal/f?href=https://www.facebook.com/publisher.page", player.Do("tap FacebookButton"));
                Assert.Contains("[device] open market://details?id=com.example.turn", player.Do("tap OtherGameButton"));

                player.PastFirstRun();
                // Once past the first run, the leaderboard button prints the best score.
                Assert.Contains("[Google Play] leaderboard leaderboard_best_score: best 20", player.Do("tap LeaderboardButton"));

                // Each of the two promo buttons on the pause panel is tapped from a fresh pause.
                player.Do("tap PlayButton", "wait 2", "tap PauseButton", "wait 1");
                Assert.Contains("[device] open market://details?id=com.example.hop", player.Do("tap PausePromoHop"));
                player.Do("tap ContinueButton", "wait 1", "tap PauseButton", "wait 1");
                Assert.Contains("[device] open market://details?id=com.example.turn", player.Do("tap PausePromoTurn"));

                player.Start();
                // Within three seconds of a restart the leaderboards are loaded.
                Assert.Contains("[OnLeaderBoardsLoaded]", player.Do("wait 3"));
            }
        }
    }
}
