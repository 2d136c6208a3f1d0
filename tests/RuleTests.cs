/*
 * Tests that drive the game's managers through GameManager and check the results, including values
 * persisted in PlayerPrefs: item spending, skill caps, per-stage records, stage and world
 * unlocking, score formulas and a JSON round trip of level data. Each test sets values through the
 * public properties and then asserts on derived values.
 */
using System;
using System.Collections;
using Procurios.Public;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the game rests on: items, skills, records, worlds, the score and the level data.
    /// </summary>
    public class RuleTests : GameTest
    {
        /// <summary>
        /// Indexes the level statistics by world first, then by stage number within that world.
        /// </summary>
        private static LevelStatistic Stage(int world, int number)
        {
            return GameManager.LevelManager.LevelStatistics[world][number];
        }

        [Fact]
        public void ItemUseFailsWithoutSpendingWhenShortAndSkillPointsAreCapped()
        {
            var nuts = GameManager.ItemsManager[ItemType.Nut];
            nuts.Add(5);
            // Asking for 6 when only 5 are held must return false and leave the quantity
            // untouched.
            Assert.False(nuts.Use(6));
            Assert.Equal(5, nuts.Quantity);
            Assert.True(nuts.Use(5));
            // The spent quantity is persisted under the item's Id, so the stored 0 confirms the
            // write; the -1 default would show a missing key.
            Assert.Equal(0, PlayerPrefs.GetInt(nuts.Id, -1));

            var magnet = GameManager.SkillsManager[SkillType.MagnetArea];
            // Adding two points past MaxPoints checks that extra points are ignored and that a
            // maxed skill has no price.
            for (var i = 0; i < magnet.MaxPoints + 2; i++)
            {
                magnet.AddPoint();
            }
            Assert.Equal(magnet.MaxPoints, magnet.Points);
            Assert.Null(magnet.Price);
        }

        [Fact]
        public void RecordsOnlyImproveAndGoldenNutsCountOnce()
        {
            var stage = Stage(0, 1);
            stage.BestAgility = 120;
            // Agility is better when higher, so 80 must not replace 120.
            stage.BestAgility = 80;
            Assert.Equal(120, stage.BestAgility);

            // Setting the flag twice and then clearing it must still count one golden nut.
            stage.GoldenNutA = true;
            stage.GoldenNutA = true;
            stage.GoldenNutA = false;
            Assert.True(stage.GoldenNutA);
            Assert.Equal(1, Quantity(ItemType.GoldenNut));

            // The clock is better lower, and 0 means never finished.
            Assert.Equal(TrophyType.None, stage.Trophy);
            stage.BestClock = 9000;
            // With 9000 already held, 12000 is rejected and 7000 replaces it.
            stage.BestClock = 12000;
            stage.BestClock = 7000;
            Assert.Equal(7000, stage.BestClock);
            Assert.Equal(7000, PlayerPrefs.GetInt("BestClock_0_0_1", 0));
        }

        [Fact]
        public void AStageUnlocksWhenThePreviousIsFinishedOrSkipped()
        {
            Assert.True(Stage(0, 1).IsUnlocked);
            Assert.False(Stage(0, 2).IsUnlocked);
            // Any nonzero clock marks stage 1 finished, which unlocks stage 2.
            Stage(0, 1).BestClock = 5000;
            Assert.True(Stage(0, 2).IsUnlocked);

            Assert.False(Stage(0, 3).IsUnlocked);
            // Skipping stage 2 unlocks stage 3 just as finishing it would.
            Stage(0, 2).Skipped = true;
            Assert.True(Stage(0, 3).IsUnlocked);
        }

        [Fact]
        public void WorldCompletionAndUnlockByGoldenNutsOrByDependency()
        {
            var world1 = GameManager.LevelManager.WorldStatistics[1];
            var world2 = GameManager.LevelManager.WorldStatistics[3];
            Stage(1, 1).BestClock = 1000;
            Stage(1, 2).BestClock = 1000;
            // Two of the world's 30 stages give 2/30 = 6.67 percent, which is expected as 6.
            Assert.Equal(6, world1.CompletedPercentage);
            Assert.False(world1.IsCompleted);

            Assert.Equal(120, world2.GoldenNutsToUnlock);
            GameManager.ItemsManager[ItemType.GoldenNut].Add(100);
            // 100 golden nuts fall short of the 120 needed while world 1 is unfinished.
            Assert.False(world2.IsUnlocked);

            for (var i = 3; i <= 30; i++)
            {
                Stage(1, i).BestClock = 1000;
            }
            Assert.True(world1.IsCompleted);
            // Completing world 1 lowers the requirement from 120 to 100, so the 100 nuts already
            // held now unlock the world.
            Assert.Equal(100, world2.GoldenNutsToUnlock);
            Assert.True(world2.IsUnlocked);
        }

        /// <summary>Stage 0_1 sets agility 10 s, 3 nuts and 4 platforms as its par.</summary>
        private static Score Play(float seconds, int nuts, int platforms)
        {
            GameManager.LevelManager.WorldId = 0;
            GameManager.LevelManager.SelectedLevel = 0;
            var score = new Score();
            score.Reset();
            // The expected clock of 5000 shows that only the second Update, with the given
            // seconds, counts toward the run.
            score.Update(0.7f);
            score.Update(seconds);
            for (var i = 0; i < nuts; i++) score.CollectNut();
            for (var i = 0; i < platforms; i++) score.UsePlatform();
            score.EndOfLevel();
            return score;
        }

        [Fact]
        public void ScoreFormulasAndTheirClamps()
        {
            // Against the par of 10 s, 3 nuts and 4 platforms, this run gives agility 150, nuts
            // 2/3 = 67, efficiency 150 and a total of 150 + 67 + 150 = 367.
            var good = Play(5f, 2, 2);
            Assert.Equal(150, good.CurrentAgility);
            Assert.Equal(67, good.CurrentNuts);
            Assert.Equal(150, good.CurrentEfficiency);
            Assert.Equal(367, good.CurrentTotalscore);
            Assert.Equal(5000, good.CurrentClock);
            Assert.Equal(2, Quantity(ItemType.Nut));

            // 25 s and 10 platforms push agility and efficiency down to the 0 clamp, and 5 nuts
            // over a par of 3 cap at 100.
            var poor = Play(25f, 5, 10);
            Assert.Equal(0, poor.CurrentAgility);
            Assert.Equal(100, poor.CurrentNuts);
            Assert.Equal(0, poor.CurrentEfficiency);
            // The records keep the better run.
            Assert.Equal(367, Stage(0, 1).BestTotalScore);
        }

        [Fact]
        public void ALevelTableSurvivesTheJsonRoundTrip()
        {
            var text = GameManager.LevelManager.Packages[0].Levels[0].Serializade;
            var table = (ArrayList)JSON.JsonDecode(text);
            // Decoding the re-encoded table lets each entry be compared with the first decode.
            var again = (ArrayList)JSON.JsonDecode(JSON.JsonEncode(table));

            Assert.Equal(table.Count, again.Count);
            for (var i = 0; i < table.Count; i++)
            {
                var a = (Hashtable)table[i];
                var b = (Hashtable)again[i];
                // Convert normalizes the boxed values, so the comparison does not depend on which
                // numeric type the decoder returns.
                Assert.Equal(Convert.ToInt32(a["ReusableObjectType"]), Convert.ToInt32(b["ReusableObjectType"]));
                Assert.Equal(Convert.ToString(a["Name"]), Convert.ToString(b["Name"]));
                Assert.Equal(Convert.ToSingle(a["X"]), Convert.ToSingle(b["X"]));
                Assert.Equal(Convert.ToSingle(a["Y"]), Convert.ToSingle(b["Y"]));
            }
        }
    }
}
