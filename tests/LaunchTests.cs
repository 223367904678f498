/*
 * Starts the game through the Player and checks the console lines and the text screen at launch,
 * during the splash and in a first normal game. The screen text gives the state, the audio clip,
 * the open panels and the board rows; row 6 is the top row and the falling block is shown as [n].
 */
using Xunit;

namespace Tests
{
    public class LaunchTests
    {
        [Fact]
        public void LaunchShowsTheMenuSignsInAndStartsTheAds()
        {
            using (Player player = new Player())
            {
                string printed = player.Do("wait 5");
                Assert.Contains("[Google Play] signed in", printed);
                Assert.Contains("[ads] SDK started", printed);
                string screen = player.Screen();
                Assert.Contains("state Menu | clip 01_FirstRun", screen);
                Assert.Contains("panels: UI, Menu", screen);
            }
        }

        [Fact]
        public void SplashMutesSoundForFourSeconds()
        {
            using (Player player = new Player())
            {
                // At 3 s the splash still mutes the sound; at 4.5 s it is gone and the sound is
                // on, which brackets a four-second mute.
                player.Do("wait 3");
                Assert.Contains("sound off", player.Screen());
                Assert.Contains("Splash", player.Screen());
                player.Do("wait 1.5");
                Assert.Contains("sound on", player.Screen());
                Assert.DoesNotContain("Splash", player.Screen());
            }
        }

        [Fact]
        public void PlayDropsTheBlockRowByRowAndSwipesMoveIt()
        {
            using (Player player = new Player().PastFirstRun())
            {
                player.Do("tap PlayButton", "wait 0.5");
                string screen = player.Screen();
                Assert.Contains("state Game", screen);
                // The new block appears in row 6, the top row, in column 2, the third of five.
                Assert.Matches(@"row 6:\s+\.\s+\.\s+\[\d+\]", screen);
                Assert.Matches(@"next: \d+", screen);
                player.Do("wait 1");
                Assert.Matches(@"row 5:\s+\.\s+\.\s+\[\d+\]", player.Screen());
                // Swiping left moves it from column 2 to column 1.
                player.Do("swipe left");
                Assert.Matches(@"row 5:\s+\.\s+\[\d+\]", player.Screen());
                player.Do("swipe down", "wait 0.5");
                // After the drop, row 0 holds an unbracketed number in column 1, so the block has
                // landed and settled.
                Assert.Matches(@"row 0:\s+\.\s+\d+", player.Screen());
            }
        }
    }
}
