/*
 * Drives a scripted Player through menus, game overs, gifts, rewarded videos, the prize wheel and
 * store purchases, then checks the printed log and the text dump of the screen. Each test builds a
 * Player, moves it past the first run and issues command strings such as "tap X" or "wait N"
 * through Do, whose return value is the log those commands printed; Screen returns the current
 * dump that Sees searches. HZIncentivizedAd.TestIncomplete and TestUnavailable are static switches
 * shared by every test, so each test that sets one clears it again. player.Start() restarts the
 * game inside the same Player, which is how these tests check that values were saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Heyzap;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RewardsAndAdsTests
    {
        [Fact]
        public void GiftComesOnItsPeriodAndPaysFallingCrystalsKeptAcrossRestarts()
        {
            // PastFirstRun returns the same Player, so it can be chained inside the using and the
            // test begins in the menu with the first run already over; testBuild: true is used
            // wherever a test reaches game over through DebugGameOverButton.
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                // The first game over fills the slot with the rate button and the second with the
                // present, so the gift appears on the second game over.
                NextGameOver(player);
                Sees(player, ", RateGameButton,");
                NextGameOver(player);
                Sees(player, ", PresentButton,");
                // Opening the gift pays 50 at once and then offers a video for a further gift.
                player.Do("tap PresentButton", "wait 6");
                Sees(player, "coins 50 |", ", PresentVideoButton,");
                int coins = 50;
                // Each full video pays ten less than the one before, down to a floor of 10, which
                // the last two 10s show; after the loop coins = 50 + 40 + 30 + 20 + 10 + 10 = 160.
                foreach (int gift in new[] { 40, 30, 20, 10, 10 })
                {
                    // The present panel must be closed and given a second to settle before the
                    // video button can be tapped; Do returns the log, so the assertion sees
                    // whether the video started.
                    Assert.Contains("[ads] rewarded video playing", player.Do("tap ClosePresentButton", "wait 1", "tap PresentVideoButton"));
                    // Eleven seconds cover the video and the coins falling onto the counter before
                    // the clip returns to 13_AfterPresent.
                    player.Do("wait 11");
                    coins += gift;
                    Sees(player, "state GameOver | clip 13_AfterPresent", "coins " + coins + " |");
                }

                // After the restart the next four game overs show the rate button and only the
                // fifth shows the present again.
                player.Start();
                player.Do("wait 5");
                for (int i = 0; i < 4; i++)
                {
                    NextGameOver(player);
                    Sees(player, ", RateGameButton,");
                }
                NextGameOver(player);
                player.Do("tap PresentButton", "wait 6");
                // The gift value reached before the restart is kept, so opening the present now
                // pays 10 rather than the first 50: 160 + 10 = 170.
                Sees(player, "coins " + (coins + 10) + " |");
            }
        }

        [Fact]
        public void GiftForVideoPaysNothingWhenTheVideoIsIncompleteOrNotReady()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                NextGameOver(player);
                NextGameOver(player);
                player.Do("tap PresentButton", "wait 6", "tap ClosePresentButton", "wait 1");
                // With TestIncomplete set the video ends without a completed reward, so the panel
                // shows PresentNoResult and, three seconds later, returns to the GameOver clip
                // 13_ClosePresent with coins still 50.
                HZIncentivizedAd.TestIncomplete = true;
                player.Do("tap PresentVideoButton", "wait 5");
                Sees(player, "PresentNoResult: \"");
                player.Do("wait 3");
                Sees(player, "state GameOver | clip 13_ClosePresent", "coins 50 |");
                HZIncentivizedAd.TestIncomplete = false;
                // With TestUnavailable set no video plays at all, and the not-ready text appears
                // instead.
                HZIncentivizedAd.TestUnavailable = true;
                Assert.DoesNotContain("[ads] rewarded video playing", player.Do("tap PresentVideoButton"));
                Sees(player, "PresentVideoNotReady: \"");
                HZIncentivizedAd.TestUnavailable = false;
                // A full video after the two failures still pays the first video gift of 40: 50 +
                // 40 = 90, so failed attempts do not lower the value.
                player.Do("wait 1", "tap PresentVideoButton", "wait 11");
                Sees(player, "coins 90 |");
            }
        }

        [Fact]
        public void VideoRewardAtGameOverPaysFallingCrystalsAndTheValueIsSaved()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                NextGameOver(player);
                NextGameOver(player);
                // No present is opened here, so coins start at 0 and grow by the shown price on
                // each video: 50, 90, 120, 140, 160.
                int coins = 0;
                foreach (int reward in new[] { 50, 40, 30, 20, 20 })
                {
                    // VideoPrice is checked before each tap, so the falling price is read from the
                    // screen rather than assumed.
                    Sees(player, ", VideoRewardButton", "VideoPrice: \"+" + reward + "\"");
                    player.Do("tap VideoRewardButton", "wait 11");
                    coins += reward;
                    Sees(player, "state GameOver | clip 10_AfterVideoRewarded", "coins " + coins + " |");
                }

                player.Start();
                player.Do("wait 5");
                NextGameOver(player);
                // After the restart the price is still the floor of 20, showing the lowered value
                // was saved.
                Sees(player, ", VideoRewardButton", "VideoPrice: \"+20\"");
            }
        }

        [Fact]
        public void ShopVideoShowsOnALockedSkinWithoutCoinsAndPaysInTheMenu()
        {
            using (Player player = new Player().PastFirstRun())
            {
                // Scroll 0 centres the first skin, where no video button is shown; scroll 1
                // centres a locked skin, and with no coins the video button appears with +50.
                player.Do("tap ShopButton", "wait 1", "scroll 0", "wait 1");
                Assert.Contains("no button 'ShopVideoButton'", player.Do("tap ShopVideoButton"));
                player.Do("scroll 1", "wait 1");
                Sees(player, "ShopVideoPrice: \"+50\"");
                HZIncentivizedAd.TestUnavailable = true;
                player.Do("tap ShopVideoButton");
                // The not-ready screen is captured before the switch is cleared and checked only
                // at the end, so the later tap is not affected by it.
                string notReady = player.Screen();
                HZIncentivizedAd.TestUnavailable = false;
                Assert.Contains("[ads] rewarded video playing", player.Do("wait 1", "tap ShopVideoButton", "wait 10"));
                // In the menu the reward plays the in-menu clip and the shop stays centred on skin
                // 01, still locked, with 50 coins.
                Sees(player, "state Menu | clip 10_AfterVideoRewardedInMenu", "coins 50 |", "shop: skin 01 in the centre, locked");
                Assert.Contains("VideoNotReady: \"", notReady);
            }
        }

        [Fact]
        public void VideoRewardNotReadyIncompleteOrTappedTwicePaysOnlyForOneFullVideo()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                NextGameOver(player);
                NextGameOver(player);
                HZIncentivizedAd.TestUnavailable = true;
                Assert.DoesNotContain("[ads] rewarded video playing", player.Do("tap VideoRewardButton"));
                Sees(player, "VideoNotReady: \"");
                HZIncentivizedAd.TestUnavailable = false;
                HZIncentivizedAd.TestIncomplete = true;
                player.Do("wait 1", "tap VideoRewardButton", "wait 5");
                Sees(player, "VideoNoResult: \"");
                player.Do("wait 3");
                // After one unavailable and one incomplete attempt the game is back at clip
                // 05_GameOver with coins 0 and the price still +50.
                Sees(player, "state GameOver | clip 05_GameOver", "coins 0 |", "VideoPrice: \"+50\"");
                HZIncentivizedAd.TestIncomplete = false;

                // The second tap comes one second into the first video; Assert.Single counts regex
                // matches in the whole log, so exactly one video started and exactly 50 was paid.
                string printed = player.Do("tap VideoRewardButton", "wait 1", "tap VideoRewardButton", "wait 11");
                Assert.Single(Regex.Matches(printed, "rewarded video playing"));
                Sees(player, "state GameOver | clip 10_AfterVideoRewarded", "coins 50 |");
            }
        }

        [Fact]
        public void PrizeWheelFirstSpinIsFreeLaterOnesNeedAFullVideoAndPayTheSectorItStopsOn()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                NextGameOver(player);
                Sees(player, ", FreeSpinButton");
                // The first spin at game over needs no video, so no "rewarded video" text is
                // printed at all.
                Assert.DoesNotContain("rewarded video", player.Do("tap FreeSpinButton", "wait 1"));
                // Every SectorPrice label on the screen is parsed; sorting before the comparison
                // checks the twelve values as a set regardless of their order on the wheel.
                int[] prices = Regex.Matches(player.Screen(), "SectorPrice: \"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
                Assert.Equal(new[] { 5, 10, 15, 20, 25, 30, 35, 40, 50, 60, 75, 100 }, prices.OrderBy(p => p));
                // Sixteen seconds let the wheel spin, stop and pay before the screen is read.
                player.Do("tap CollectButton", "wait 16");
                // The prize is read from the label the wheel stops on, so the expected coin count
                // follows the random result.
                int coins = StoppedOnPrice();
                Sees(player, "state GameOver | clip 11_AfterSpinner", "coins " + coins + " |", ", VideoSpinButton");

                HZIncentivizedAd.TestUnavailable = true;
                Assert.DoesNotContain("rewarded video playing", player.Do("tap CloseWheelButton", "wait 1", "tap VideoSpinButton"));
                Sees(player, "WheelVideoNotReady: \"");
                HZIncentivizedAd.TestUnavailable = false;
                HZIncentivizedAd.TestIncomplete = true;
                player.Do("wait 1", "tap VideoSpinButton", "wait 5");
                Sees(player, "WheelNoResult: \"");
                player.Do("wait 3");
                Sees(player, "state GameOver | clip 11_CloseSpinner", "coins " + coins + " |");
                // "." does not match a newline, so the match holds only the panels line, and no
                // Wheel in it means the incomplete video closed the wheel.
                Assert.DoesNotContain("Wheel", Regex.Match(player.Screen(), "panels: .*").Value);
                HZIncentivizedAd.TestIncomplete = false;

                // The switches are cleared, so this tap starts a full video and the second spin
                // follows five seconds later.
                Assert.Contains("[ads] rewarded video playing", player.Do("tap VideoSpinButton"));
                player.Do("wait 5", "tap CollectButton", "wait 16");
                int second = StoppedOnPrice();
                // The second prize must be one of the twelve sector prices read earlier, and it is
                // added to the first.
                Assert.Contains(second, prices);
                Sees(player, "state GameOver | clip 11_AfterSpinner", "coins " + (coins + second) + " |");
                // Later game overs alternate: the next one offers the video reward and the one
                // after it the video spin again.
                NextGameOver(player);
                Sees(player, ", VideoRewardButton");
                NextGameOver(player);
                Sees(player, ", VideoSpinButton");
            }
        }

        [Fact]
        public void SoundButtonSwitchesAllSoundAndTheSplashRestoresTheSavedChoice()
        {
            using (Player player = new Player().PastFirstRun())
            {
                // The settings panel needs half a second to open before its sound button can be
                // tapped.
                player.Do("tap SettingsButton", "wait 0.5", "tap SoundButton");
                Sees(player, "sound off");
                player.Start();
                player.Do("wait 2");
                // Two seconds after the restart the splash is still on screen and already shows
                // the saved "sound off".
                Sees(player, "sound off", "Splash");
                player.Do("wait 3");
                Sees(player, "sound off");
                player.Do("tap SettingsButton", "wait 0.5", "tap SoundButton");
                Sees(player, "sound on");
            }
        }

        [Fact]
        public void RewardedVideoAndHopPanelMuteAndRestoreSoundOnlyWhenItWasOn()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                NextGameOver(player);
                NextGameOver(player);
                // One second into the video sound is off; after the video ends it is on again.
                player.Do("tap VideoRewardButton", "wait 1");
                Sees(player, "sound off");
                player.Do("wait 10");
                Sees(player, "sound on");
                // GameOversUntilHopPanel waits only 0.3 s after each game over, so the panel is
                // caught while it still has sound muted; one second later sound is restored.
                GameOversUntilHopPanel(player);
                Sees(player, "sound off");
                player.Do("wait 1");
                Sees(player, "sound on");

                // This chain closes the hop panel, goes to the menu and turns sound off in the
                // settings before the second round.
                player.Do("tap HopCloseButton", "tap MenuButton", "wait 2", "tap SettingsButton", "wait 0.5", "tap SoundButton", "tap CloseSettingsButton", "wait 0.5");
                NextGameOver(player);
                NextGameOver(player);
                // With sound already off, neither the finished video nor the hop panel turns it
                // back on.
                Assert.Contains("[ads] rewarded video finished", player.Do("tap VideoRewardButton", "wait 11"));
                Sees(player, "sound off");
                GameOversUntilHopPanel(player);
                player.Do("wait 2");
                Sees(player, "sound off");
            }
        }

        [Fact]
        public void UnpaidStoreLeavesTheAdsAndTheButtons()
        {
            using (Player player = new Player().PastFirstRun())
            {
                // Without a paid answer from BillingStore the purchase reports "not paid" and a
                // restore finds nothing owned, so both buttons stay.
                string printed = player.Do("tap SettingsButton", "wait 0.5", "tap RemoveAdsButton", "tap RestoreButton");
                Assert.Contains("[store] purchase of noads: not paid", printed);
                Assert.Contains("[store] restore: nothing owned", printed);
                // A second purchase attempt is still offered, and the following game shows the
                // banner and a pause interstitial.
                Assert.Contains("[store] purchase of noads", player.Do("tap RemoveAdsButton", "tap CloseSettingsButton", "wait 0.5"));
                printed = player.Do("tap PlayButton", "wait 2", "tap PauseButton", "wait 1");
                Assert.Contains("[ads] banner shown", printed);
                Assert.Contains("[ads] interstitial shown", printed);
            }
        }

        [Fact]
        public void PaidNoAdsRemovesBannerButtonsSplashAndInterstitials()
        {
            using (Player player = new Player().PastFirstRun())
            {
                Assert.Contains("[ads] banner shown", player.Do("tap PlayButton", "wait 2"));
                // The game is left through pause and exit and the menu reopened so the settings
                // panel can be reached.
                player.Do("tap PauseButton", "wait 1", "tap ExitButton", "wait 4", "tap MenuButton", "wait 2", "tap SettingsButton", "wait 0.5");
                // AnswerPaid(true) makes the next purchase paid; the banner is removed at once and
                // both store buttons disappear.
                BillingStore.AnswerPaid(true);
                string printed = player.Do("tap RemoveAdsButton");
                Assert.Contains("[store] purchase of noads: paid", printed);
                Assert.Contains("[ads] banner removed", printed);
                Assert.Contains("no button 'RemoveAdsButton'", player.Do("tap RemoveAdsButton"));
                Assert.Contains("no button 'RestoreButton'", player.Do("tap RestoreButton"));

                player.Start();
                // Half a second after the restart no splash is shown and the saved sound setting
                // is already applied.
                player.Do("wait 0.5");
                Sees(player, "sound on");
                Assert.DoesNotContain("Splash", player.Screen());
                // Three drops, two pauses and an exit are played, all the points where the other
                // tests see a banner or an interstitial.
                printed = player.Do("wait 4", "tap PlayButton", "wait 2", "swipe down", "wait 2", "swipe down", "wait 2", "swipe down", "wait 2",
                    "tap PauseButton", "wait 1", "tap ContinueButton", "wait 1", "tap PauseButton", "wait 4", "tap ExitButton", "wait 4");
                Sees(player, "state GameOver");
                Assert.DoesNotContain("[ads] banner shown", printed);
                Assert.DoesNotContain("[ads] interstitial shown", printed);
            }
        }

        [Fact]
        public void BannerComesAfterTheThirdDropAndAnInterstitialAtPause()
        {
            using (Player player = new Player().PastFirstRun())
            {
                player.Start();
                // After a restart the first drop brings no banner; it appears only after the
                // third.
                Assert.DoesNotContain("[ads] banner shown", player.Do("wait 5", "tap PlayButton", "wait 2", "swipe down", "wait 0.5"));
                Assert.Contains("[ads] banner shown", player.Do("swipe down", "wait 1", "swipe down", "wait 2"));
                Assert.Contains("[ads] interstitial shown", player.Do("tap PauseButton", "wait 1"));
            }
        }

        [Fact]
        public void GameOversShowInterstitialHopCrossPromoSquareAndRatePromptOnTheirPeriods()
        {
            using (Player player = new Player().PastFirstRun())
            {
                // Six game overs are played in a row; AdsAtNaturalGameOver joins what each one
                // showed in the fixed order interstitial, square, cross, hop, rate, so
                // "interstitial square" means both appeared on the sixth.
                string[] shown = Enumerable.Range(0, 6).Select(i => AdsAtNaturalGameOver(player)).ToArray();
                Assert.Equal(new[] { "", "square", "rate", "cross", "hop", "interstitial square" }, shown);
            }
        }

        [Fact]
        public void RateLaterKeepsThePromptComingRateNowOpensTheStoreAndStopsIt()
        {
            using (Player player = new Player(testBuild: true).PastFirstRun())
            {
                List<int> prompts = new List<int>();
                string printed = "";
                // Game overs are numbered from 2 here; when the rate panel appears, the first
                // prompt is answered with later and any later one with rate now.
                for (int gameOver = 2; gameOver <= 14; gameOver++)
                {
                    NextGameOver(player);
                    if (Regex.IsMatch(player.Screen(), "panels: .*RatePanel"))
                    {
                        prompts.Add(gameOver);
                        printed += player.Do(prompts.Count == 1 ? "tap RateLaterButton" : "tap RateNowButton");
                    }
                }
                // Prompts come on game overs 4 and 9, five apart; no entry at 14 shows that rate
                // now stops the prompt, and the now answer opens the store page.
                Assert.Equal(new[] { 4, 9 }, prompts);
                Assert.Contains("[device] open market://details?id=com.example.dropmerge", printed);
            }
        }

        /// <summary>
        /// All texts are checked against one snapshot of the screen, and a failure prints the whole
        /// screen after the missing text.
        /// </summary>
        static void Sees(Player player, params string[] texts)
        {
            string screen = player.Screen();
            foreach (string text in texts)
            {
                Assert.True(screen.Contains(text), "no \"" + text + "\" on\n" + screen);
            }
        }

        /// <summary>
        /// From a GameOver screen the menu must be reopened before Play can be tapped; the wait
        /// argument lets callers read the screen sooner than the default three seconds.
        /// </summary>
        static void NextGameOver(Player player, string wait = "wait 3")
        {
            if (player.Screen().Contains("state GameOver"))
            {
                player.Do("tap MenuButton", "wait 2");
            }
            player.Do("tap PlayButton", "wait 1", "tap DebugGameOverButton", wait);
        }

        static void GameOversUntilHopPanel(Player player)
        {
            // Gives up after ten game overs so a panel that never appears fails the test instead
            // of looping forever.
            for (int i = 0; i < 10; i++)
            {
                NextGameOver(player, "wait 0.3");
                if (Regex.IsMatch(player.Screen(), "panels: .*HopPanel"))
                {
                    return;
                }
            }
            Assert.Fail("no hop panel in 10 game overs");
        }

        /// <summary>
        /// Plays a real game with no debug button: blocks are dropped until GameOver or 60 drops,
        /// about 42 seconds of waits, then the offer is refused with NoThanksButton.
        /// </summary>
        static string AdsAtNaturalGameOver(Player player)
        {
            string printed = player.Do("tap MenuButton", "wait 2", "tap PlayButton", "wait 1.5");
            for (int i = 0; i < 60 && !player.Screen().Contains("state GameOver"); i++)
            {
                printed += player.Do("swipe down", "wait 0.7");
            }
            printed += player.Do("tap NoThanksButton", "wait 3");
            string screen = player.Screen();
            // The interstitial and square promo are found in the printed log, the cross promo, hop
            // and rate panels on the screen left after the game over.
            string[] shown =
            {
                printed.Contains("[ads] interstitial shown") ? "interstitial" : "", printed.Contains("[promo] square shown") ? "square" : "",
                screen.Contains("CrossPromo: \"") ? "cross" : "", Regex.IsMatch(screen, "panels: .*HopPanel") ? "hop" : "",
                Regex.IsMatch(screen, "panels: .*RatePanel") ? "rate" : ""
            };
            // Both panels are closed so the next game over starts clean; when a button is not on
            // screen Do only prints "no button", as other tests show, so tapping both is harmless.
            player.Do("tap HopCloseButton", "tap RateLaterButton");
            return string.Join(" ", shown.Where(ad => ad != ""));
        }

        static int StoppedOnPrice()
        {
            // The sector the wheel stops on is the single SectorPrice label coloured white; Single
            // throws unless exactly one such label exists among Engine.Objects.
            UILabel pointed = Engine.Objects.Select(go => go.GetComponent<UILabel>()).Single(l => l != null && l.name == "SectorPrice" && l.color == Color.white);
            return int.Parse(pointed.text);
        }
    }
}
