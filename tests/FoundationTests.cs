/*
 * Checks the save layer, the object pool, singleton lookup and the SafeInt and SafeFloat value
 * types. The save tests change coins through the console, edit the tab-separated PlayerPrefs.txt
 * in the player's data folder by hand, and call player.Start() so the game rereads it. The last
 * test uses the value types directly, with no game running.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnerix;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FoundationTests
    {
        [Fact]
        public void HandEditedSavedValueAndMissingKeyReadAsTheirDefault()
        {
            using (Player player = new Player())
            {
                player.Do("wait 3", "console AddCrystalls 150");
                Assert.Contains("| coins 150 |", player.Screen());
                string file = Path.Combine(player.Options.DataPath, "PlayerPrefs.txt");
                string[] lines = File.ReadAllLines(file);
                // The second tab-separated field of each line is the key name, so this finds the
                // line that stores Coins.
                int coins = System.Array.FindIndex(lines, line => line.Split('\t')[1] == "Coins");
                Assert.EndsWith("\t150", lines[coins]);
                // The stored 150 becomes 9999 by hand; after the restart the test expects coins to
                // read 0 and HasKey to report no Coins key.
                lines[coins] = lines[coins].Replace("\t150", "\t9999");
                File.WriteAllLines(file, lines);

                player.Start();
                player.Do("wait 5", "tap PlayButton", "wait 1");
                string screen = player.Screen();
                Assert.Contains("| coins 0 |", screen);
                Assert.Contains("CoinsLabel: \"0\"", screen);
                Assert.False(EncryptedPlayerPrefs.HasKey("Coins"));
                // A key that was never written reads as 0.
                Assert.Equal(0, SavingData.GetData("NoSuchKey"));
            }
        }

        [Fact]
        public void PoolWithNoFreeCopyMakesAnotherAndReusesAFreedOne()
        {
            using (Player player = new Player())
            {
                player.Do("wait 1");
                PoolCollection.Pool pool = PoolCollection.GetPool(EPoolType.VisualizeScore);
                // Seven elements are taken and none is freed; seven distinct transforms show that
                // the pool made a new copy whenever none was free.
                List<Transform> taken = Enumerable.Range(0, 7).Select(i => pool.GetElement()._transform).ToList();
                Assert.Equal(7, taken.Distinct().Count());
                Assert.All(taken, t => Assert.NotNull(t.GetComponent<VisualizeScore>()));

                pool.FreeElement(taken[6]);
                // Freeing the seventh element and asking again returns that same transform.
                Assert.Same(taken[6], pool.GetElement()._transform);

                // Shown at (200, 400, 0) with the value 8; after 0.1 s its localPosition is
                // expected to equal that point.
                taken[6].GetComponent<VisualizeScore>().Show(new Vector3(200f, 400f, 0f), 8);
                player.Do("wait 0.1");
                Assert.Equal(new Vector3(200f, 400f, 0f), taken[6].localPosition);
            }
        }

        [Fact]
        public void SingletonInstanceIsTheSceneObjectAndTheSaveKeysAreSetBeforeAnyRead()
        {
            using (Player player = new Player())
            {
                player.Do("wait 5", "console AddCrystalls 7");
                Assert.Same(Object.FindObjectOfType<WorldManager>(), WorldManager.Instance);
                Assert.Same(Object.FindObjectOfType<GameController>(), GameController.Instance);

                // The key array and private key are emptied before the restart, yet the sound
                // setting and the 7 coins still read back afterwards.
                EncryptedPlayerPrefs.keys = new string[0];
                EncryptedPlayerPrefs.SetPrivatKey = "";
                player.Start();
                player.Do("wait 5");
                Assert.Contains("sound on", player.Screen());
                player.Do("tap PlayButton", "wait 1");
                Assert.Contains("CoinsLabel: \"7\"", player.Screen());
            }
        }

        [Fact]
        public void SafeNumbersAddSubtractAndDisposeAsTheReadmeShows()
        {
            EncryptedVariables.SafeInt coins = new EncryptedVariables.SafeInt(100);
            // 100 + 25 - 5 = 120.
            coins = coins + new EncryptedVariables.SafeInt(25) - new EncryptedVariables.SafeInt(5);
            Assert.Equal(120, coins.GetValue());
            Assert.Equal("120", coins.ToString());
            EncryptedVariables.SafeInt copy = coins;
            // The copy taken before Dispose keeps 120, while the disposed value reads 0.
            coins.Dispose();
            Assert.Equal(0, coins.GetValue());
            Assert.Equal(120, copy.GetValue());

            EncryptedVariables.SafeFloat speed = new EncryptedVariables.SafeFloat(0.5f);
            speed = speed + new EncryptedVariables.SafeFloat(0.25f);
            // Compared to 3 decimal places.
            Assert.Equal(0.75f, speed.GetValue(), 3);
            speed.Dispose();
            Assert.Equal(0f, speed.GetValue());
        }
    }
}
