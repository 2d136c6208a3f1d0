/*
 * Drives the game through a text session's commands (panel, click, wait, key, tap, scene, gui) and
 * checks scene names, manager state, saved prefs and the objects in the world. Level content is
 * compared as sorted "Name x y" keys, built the same way from the live objects and from a stage's
 * JSON file, so a loaded, restarted, skipped or edited stage can be matched against its file.
 * GameplayTests start on a save whose daily bonus is already taken, while DailyBonusTests pass
 * true to the base so the bonus comes on the first wait. Tests that redirect Console.Out or change
 * Application.dataPath or LevelManager put them back in finally blocks, because the world is
 * static and shared by the tests that follow.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Prime31;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The gameplay, played through the start program's scenes behind the licence check.
    /// </summary>
    public class GameplayTests : GameTest
    {
        /// <summary>World 0, stage 1 (it clears in about 1.5 s without input), rated already, so no rating popup may come by chance.</summary>
        private void PlayFirstStage()
        {
            PlayerPrefs.SetInt(PlayerPrefsKeys.DoneRating.ToString(), 1);
            // The clicks leave the game in the "loading" scene, and the short wait lets it hand
            // over to "gameplay"; the assertion after it stops the test early if that handover did
            // not happen.
            this.Do("panel WorldSelect", "click WorldSelect/Platform", "click StageSelect/Stage01", "wait 0.1");
            Assert.Equal("gameplay", Application.loadedLevelName);
        }

        /// <summary>"Name x y" of each active level object (one holding a serializer), sorted; nuts, which the magnet moves, by name.</summary>
        private static List<string> LevelObjects()
        {
            // The ordinal sort makes the list independent of creation order and culture, so
            // Assert.Equal compares the two lists as sets of keys, with duplicates counted.
            return EngineHost.Objects.Where(go => go != null && go.activeInHierarchy && go.GetComponents(typeof(IHashtableSerializer)).Length > 0)
                .Select(go => Key(go.name, go.transform.position.x, go.transform.position.y)).OrderBy(k => k, StringComparer.Ordinal).ToList();
        }

        /// <summary>"Name x y" of each entry of a stage file, sorted.</summary>
        private static List<string> FileObjects(string file)
        {
            // The list is built with ToList inside the using block, so nothing reads the
            // JsonDocument after it is disposed.
            using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                // The file's root must be a JSON array of objects carrying Name, X and Y;
                // GetSingle throws if a coordinate is not a number that fits a float.
                return doc.RootElement.EnumerateArray()
                    .Select(e => Key(e.GetProperty("Name").GetString(), e.GetProperty("X").GetSingle(), e.GetProperty("Y").GetSingle()))
                    .OrderBy(k => k, StringComparer.Ordinal).ToList();
            }
        }

        private static string Key(string name, float x, float y)
        {
            // Two decimals in invariant culture hide float noise and locale commas, e.g. "Vortex"
            // at (3.004, 1) gives "Vortex 3.00 1.00"; a nut keeps only its name, so a nut the
            // magnet has moved still matches its file entry.
            return name.Contains("Nut") ? name : string.Format(CultureInfo.InvariantCulture, "{0} {1:0.00} {2:0.00}", name, x, y);
        }

        private static string StageFile(string name)
        {
            // The path hangs off Application.dataPath, so when a test points dataPath at a copy,
            // stage files are read from and written to that copy.
            return Path.Combine(Application.dataPath, "Resources", "SerializadedLevels", name + ".bytes");
        }

        [Fact]
        public void ChoosingAStageLoadsItThroughLoadingWithItsObjectsAndThePlayer()
        {
            this.Do("panel WorldSelect", "click WorldSelect/Platform", "click StageSelect/Stage01");
            // The scene switches to "loading" as soon as the stage is chosen, before any time
            // passes.
            Assert.Equal("loading", Application.loadedLevelName);
            this.Do("wait 0.1");

            Assert.Equal("gameplay", Application.loadedLevelName);
            // SelectedLevel is zero-based here: Stage01 of the first world reads as 0.
            Assert.Equal(0, GameManager.LevelManager.SelectedLevel);
            Assert.Equal(FileObjects(StageFile("00_01")), LevelObjects());
            var player = GameObject.Find("Player");
            Assert.Equal("Player", player.tag);
            Assert.Equal(new Vector3(0f, 0.9f, 0f), player.transform.position);
        }

        [Fact]
        public void PauseStopsTheStageUntilResumedByTheButtonOrEscape()
        {
            this.PlayFirstStage();
            // The 0.8 s wait lets the player travel first, so the later check that x has grown
            // shows the stage really ran on after the resume.
            this.Do("wait 0.8", "click HUD/PauseButton");
            Assert.True(GameManager.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GameObject.Find("Pause").activeInHierarchy);
            var x = GameObject.Find("Player").transform.position.x;
            this.Do("wait 0.5");
            // Exact equality holds only if a time scale of 0 keeps every fixed step from moving
            // the player.
            Assert.Equal(x, GameObject.Find("Player").transform.position.x);

            Assert.True(this.Clicked("Pause/ResumeButton"));
            Assert.False(GameManager.IsPaused);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(GameObject.Find("HUD/PauseButton").activeInHierarchy);

            // Escape toggles the pause, and the 0.3 s wait between presses gives each press its
            // own frame to be handled.
            this.Do("key Escape", "wait 0.3");
            Assert.True(GameManager.IsPaused);
            this.Do("key Escape", "wait 0.3");
            Assert.False(GameManager.IsPaused);
            Assert.True(GameObject.Find("Player").transform.position.x > x);
        }

        [Fact]
        public void RestartBuildsTheStageAgainFromItsStart()
        {
            this.PlayFirstStage();
            this.Do("wait 1");
            // Past 0.5 in x proves the stage ran before the restart, so seeing the start position
            // again afterwards shows a rebuild rather than a stage that never moved.
            Assert.True(GameObject.Find("Player").transform.position.x > 0.5f);

            Assert.True(this.Clicked("HUD/RestartButton"));
            Assert.Equal(new Vector3(0f, 0.9f, 0f), GameObject.Find("Player").transform.position);
            Assert.Equal(FileObjects(StageFile("00_01")), LevelObjects());
        }

        [Fact]
        public void MenuFromThePausePanelGoesBackThroughLoading()
        {
            this.PlayFirstStage();
            this.Do("click HUD/PauseButton", "click Pause/MenuButton");
            Assert.Equal("loading", Application.loadedLevelName);
            // The reusable-object factory is already gone while "loading" is up, before the menu
            // scene arrives.
            Assert.Null(GameManager.ReusableObjectsFactory);
            this.Do("wait 0.5");

            Assert.Equal("menu", Application.loadedLevelName);
            Assert.Equal("Title", ShownPanel());
            Assert.False(GameManager.IsPaused);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void ASkipItemSkipsToTheNextStage()
        {
            // With a skip in stock, the pause panel's skip button uses it directly instead of
            // offering to buy one.
            GameManager.ItemsManager[ItemType.Skip].Add(1);
            this.PlayFirstStage();
            this.Do("click HUD/PauseButton", "click Pause/SkipButton", "wait 0.1");

            Assert.Equal(0, Quantity(ItemType.Skip));
            // The statistics' second index is one above SelectedLevel here: skipping SelectedLevel
            // 0 marks [0][1] and unlocks [0][2].
            Assert.True(GameManager.LevelManager.LevelStatistics[0][1].Skipped);
            Assert.True(GameManager.LevelManager.LevelStatistics[0][2].IsUnlocked);
            Assert.Equal(1, GameManager.LevelManager.SelectedLevel);
            Assert.False(GameManager.IsPaused);
            Assert.Equal("gameplay", Application.loadedLevelName);
            Assert.Equal(FileObjects(StageFile("00_02")), LevelObjects());
        }

        [Fact]
        public void WithoutSkipsTheSkipButtonOffersNutsOrATrade()
        {
            this.PlayFirstStage();
            this.Do("click HUD/PauseButton", "click Pause/SkipButton", "wait 0.5");
            Assert.Contains("Buy 800 nuts", this.Popup());

            // Yes buys the second nut pack, which the store stand-in answers unpaid.
            this.Do("click Popup/RightButton", "wait 1");
            Assert.Contains(Strings.Get(StringsKeys.PurchaseFailedTitle), this.Popup());
            Assert.Equal(0, Quantity(ItemType.Nut));
            this.Do("click Popup/CenterButton", "wait 0.5");

            var skips = GameManager.ItemsManager[ItemType.Skip];
            // Giving exactly the first bundle's price means a completed trade must leave 0 nuts,
            // which the assertions below check.
            var price = (int)skips.Prices[0];
            GameManager.ItemsManager[ItemType.Nut].Add(price);
            this.Do("click Pause/SkipButton", "wait 0.5");
            Assert.Contains(Strings.Get(StringsKeys.NotEnoughSkipsTitle), this.Popup());
            this.Do("click Popup/RightButton", "wait 0.5");
            // The trade adds the first bundle's quantity of skips but does not use one, so
            // SelectedLevel stays at 0.
            Assert.Equal(skips.Quantities[0], Quantity(ItemType.Skip));
            Assert.Equal(0, Quantity(ItemType.Nut));
            Assert.Equal(0, GameManager.LevelManager.SelectedLevel);
        }

        [Fact]
        public void NextLevelGoesThroughLoadingWithTheCutSceneOfWorld1Stage6AndWorld3Stage14()
        {
            // Each tuple names the world, package and stage that NextLevel should reach, and the
            // cut-scene clone expected on the way.
            foreach (var (world, package, stage, cutScene) in new[] { (1, 1, 6, "CutScene02(Clone)"), (3, 2, 14, "CutScene05(Clone)") })
            {
                this.PlayFirstStage();
                var levels = GameManager.LevelManager;
                levels.WorldId = world;
                levels.SelectedPackage = package;
                // SelectedLevel is set two below the target stage; for (1, 1, 6) that is 4, and
                // after NextLevel TrueSelectedLevel must read 6.
                levels.SelectedLevel = stage - 2;
                levels.NextLevel();
                this.Do("wait 1");

                Assert.Equal("loading", Application.loadedLevelName);
                // GoTo records where the loading scene continues once the cut scene is dismissed
                // by the tap below.
                Assert.Equal("gameplay", PlayerPrefs.GetString(PlayerPrefsKeys.GoTo.ToString(), null));
                Assert.NotNull(GameObject.Find(cutScene));
                this.Do("tap", "wait 1");

                Assert.Equal("gameplay", Application.loadedLevelName);
                Assert.Equal(stage, levels.TrueSelectedLevel);
                Assert.True(levels.Done);
                Assert.NotNull(GameObject.Find("Player"));
                // Returning to the menu lets the next pass of the loop start PlayFirstStage from
                // the title panels again.
                this.Do("click HUD/PauseButton", "click Pause/MenuButton", "wait 0.5");
            }
        }

        [Fact]
        public void NextLevelAfterStage30GoesBackToTheMenuAfterTheWorldsLastCutScene()
        {
            this.PlayFirstStage();
            var levels = GameManager.LevelManager;
            levels.WorldId = 1;
            levels.SelectedPackage = 1;
            // By the offset used in the test above, SelectedLevel 29 is stage 30, the last one, so
            // there is no next stage to load.
            levels.SelectedLevel = 29;
            levels.NextLevel();
            this.Do("wait 1");

            Assert.Equal("loading", Application.loadedLevelName);
            // Here GoTo is "menu", so the loading scene leads back to the title after the cut
            // scene.
            Assert.Equal("menu", PlayerPrefs.GetString(PlayerPrefsKeys.GoTo.ToString(), null));
            Assert.NotNull(GameObject.Find("CutScene03(Clone)"));
            this.Do("tap", "wait 1");

            Assert.Equal("menu", Application.loadedLevelName);
            Assert.Equal("Title", ShownPanel());
        }

        [Fact]
        public void APaidNutPackAddsItsNutsAndStopsTheAds()
        {
            // Recording the purchase as paid makes the store answer this buy as completed, unlike
            // the unpaid answer in the skip test.
            IAP.RecordPaidPurchaseForTest(Constants.NutsPackageId01);
            this.Do("click Title/StoreButton", "wait 0.5", "click Store/NutButton", "wait 0.5",
                "click NutsScrollList/Bundle01Panel/BuyButton", "wait 0.5");

            var pack = GameManager.ItemsManager[ItemType.Nut].Quantities[0];
            Assert.Equal(pack, Quantity(ItemType.Nut));
            // The BoughtNuts pref set to 1 is how the test checks that ads are stopped.
            Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKeys.BoughtNuts.ToString(), 0));
            Assert.Null(this.Popup());
            // The title's free-nuts label shows the new total once the purchase is counted.
            Assert.Contains("TopFreeNutsButton/NutsLabel = " + pack, this.Show());
        }

        [Fact]
        public void TrophyThresholds()
        {
            // Each threshold yields its own trophy, and one below it still yields the one before.
            Assert.Equal(TrophyType.None, GameManager.Trophy(Constants.Bronze - 1));
            Assert.Equal(TrophyType.Bronze, GameManager.Trophy(Constants.Bronze));
            Assert.Equal(TrophyType.Bronze, GameManager.Trophy(Constants.Silver - 1));
            Assert.Equal(TrophyType.Silver, GameManager.Trophy(Constants.Silver));
            Assert.Equal(TrophyType.Silver, GameManager.Trophy(Constants.Gold - 1));
            Assert.Equal(TrophyType.Gold, GameManager.Trophy(Constants.Gold));
            Assert.Equal(TrophyType.Gold, GameManager.Trophy(Constants.Diamond - 1));
            Assert.Equal(TrophyType.Diamond, GameManager.Trophy(Constants.Diamond));
        }

        [Fact]
        public void SharingFromTheLevelClearPanelSignsInPostsAndPaysThePrize()
        {
            var console = Console.Out;
            var lines = new StringWriter();
            // Social posts are written to Console.Out, so it is captured here to read them and
            // restored in finally even when an assertion fails.
            Console.SetOut(lines);
            try
            {
                this.PlayFirstStage();
                // The stage clears in about 1.5 s; 3.5 s leaves time for the LevelClear panel to
                // come up.
                this.Do("wait 3.5");
                Assert.True(GameObject.Find("LevelClear").activeInHierarchy);
                var statistic = GameManager.LevelManager.LevelStatistic;
                // BestClock is in milliseconds; 75500 ms, for example, is shown as "1'15''".
                var time = TimeSpan.FromMilliseconds(statistic.BestClock);
                var message = string.Format(Strings.Get(StringsKeys.SocialNetworkStageClear), 0, 1, statistic.BestTotalScore,
                    time.Minutes + "'" + time.Seconds + "''", Constants.DisplayName, Constants.Url);

                foreach (var network in new[] { "Twitter", "Facebook" })
                {
                    Assert.True(this.Clicked("LevelClear/" + network + "Button"));
                    this.Do("wait 0.5");
                    Assert.Contains(network == "Twitter" ? "Twitter post \"" + message + "\"" : "Facebook share \"" + message + "\"", lines.ToString());
                    Assert.Contains(Strings.Get(StringsKeys.MessageSentTitle), this.Popup());

                    var nuts = Quantity(ItemType.Nut);
                    this.Do("click Popup/CenterButton", "wait 0.5");
                    // Each network pays the prize once its popup is closed, so the count grows by
                    // MessageSentPrize per network.
                    Assert.Equal(nuts + Constants.MessageSentPrize, Quantity(ItemType.Nut));
                }
                Assert.True(TwitterCombo.isLoggedIn());
                Assert.True(FacebookCombo.isSessionValid());
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void FollowingPaysItsPrizeOnceAndAPostAfterAnotherFollowStillPays()
        {
            this.PlayFirstStage();
            this.Do("wait 3.5");
            // Follow is called on the helper directly; no button is clicked.
            GameManager.TwitterHelper.Follow();
            this.Do("wait 0.5");
            Assert.Contains(Strings.Get(StringsKeys.YouReceivedNutsTitle), this.Popup());
            var nuts = Quantity(ItemType.Nut);
            this.Do("click Popup/CenterButton", "wait 0.5");
            Assert.Equal(nuts + Constants.FollowPrize, Quantity(ItemType.Nut));

            GameManager.TwitterHelper.Follow();
            this.Do("wait 0.5");
            // A second follow only shows the already-following popup, and a post after it must
            // still report success.
            Assert.Contains(Strings.Get(StringsKeys.YouAreAlredyFollowingTitle), this.Popup());
            this.Do("click Popup/CenterButton", "wait 0.5");
            Assert.True(this.Clicked("LevelClear/TwitterButton"));
            this.Do("wait 0.5");
            Assert.Contains(Strings.Get(StringsKeys.MessageSentTitle), this.Popup());
        }

        /// <summary>X1, SpikesPlatform and SpikedBallSmallPlatform (and the Vortex) wait for a "Player" instead of throwing.</summary>
        [Theory]
        [InlineData("00_05")]
        [InlineData("00_08")]
        [InlineData("00_25")]
        public void AnEditorStageWhoseRobotIsRemovedRunsOnWithoutErrors(string stage)
        {
            var console = Console.Out;
            var lines = new StringWriter();
            Console.SetOut(lines);
            try
            {
                this.Do("scene " + stage, "wait 0.2");
                // Destroying the player leaves the stage's objects running with no "Player" to
                // find.
                UnityEngine.Object.Destroy(GameObject.Find("Player"));
                this.Do("wait 0.5");
            }
            finally
            {
                Console.SetOut(console);
            }
            // The check relies on any error reaching Console.Out with "Exception" in its text.
            Assert.DoesNotContain("Exception", lines.ToString());
        }

        [Fact]
        public void TheEditorSceneRunsWithoutGameManagerAndCreateLevelWritesWhatTheGameBuilds()
        {
            var dataPath = Application.dataPath;
            var copy = Path.Combine(Path.GetTempPath(), "robotdir-data-" + Guid.NewGuid().ToString("N"));
            // Resources is copied into a temp folder, keeping its relative layout, so Create Level
            // writes into the copy and never over the real stage files.
            foreach (var file in Directory.GetFiles(Path.Combine(dataPath, "Resources"), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(copy, Path.GetRelativePath(dataPath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            try
            {
                Application.dataPath = copy;
                this.Do("scene 00_01");
                Assert.Equal("00_01", Application.loadedLevelName);
                // An editor stage scene runs without a GameManager instance.
                Assert.False(GameManager.HaveInstance);
                Assert.Equal(FileObjects(StageFile("00_01")), LevelObjects());

                // Edit the stage, then save it over a file that is gone.
                GameObject.Find("Vortex").transform.position += new Vector3(0f, 1f, 0f);
                var edited = LevelObjects();
                // Deleting the file first proves that Create Level writes a new file rather than
                // the old one being left behind.
                File.Delete(StageFile("00_01"));
                this.Do("gui Create Level");
                Assert.Equal(edited, FileObjects(StageFile("00_01")));

                // Clearing LevelManager makes the next access build a new one, as the base
                // constructor relies on.
                GameManager.LevelManager = null;
                GameManager.LevelManager.SelectedLevel = 0;
                this.Do("scene gameplay", "wait 0.1");
                Assert.Equal("gameplay", Application.loadedLevelName);
                // The gameplay scene reads the edited file from the copied data path, so it must
                // build the edited positions.
                Assert.Equal(edited, LevelObjects());

                // The boss of 01_30 finds by name the triggers and targets that saved stages leave out.
                this.Do("scene 01_30");
                // TargetPosition holds x, y and z as three numbers, compared here with the
                // position of the target found by name.
                var target = GameObject.Find("BossX2").GetComponent<BossX2>()._bossX2SawState[0].TargetPosition;
                Assert.Equal(new Vector3(target[0], target[1], target[2]), GameObject.Find("BossX2SawTarget").transform.position);
            }
            finally
            {
                // Restoring dataPath and LevelManager keeps later tests off the deleted copy.
                Application.dataPath = dataPath;
                GameManager.LevelManager = null;
                Directory.Delete(copy, true);
            }
        }
    }

    /// <summary>The daily bonus, on a save that has not had today's.</summary>
    public class DailyBonusTests : GameTest
    {
        /// <summary>
        /// Passing true leaves LastBonusDay unset, so the first session pays the bonus.
        /// </summary>
        public DailyBonusTests() : base(true)
        {
        }

        [Fact]
        public void TheBonusIsGivenOnceADay()
        {
            this.Do("wait 0.5");
            Assert.Contains(string.Format(Strings.Get(StringsKeys.YouReceivedNutsContent), Constants.DailyBonus), this.Popup());
            Assert.Equal(Constants.DailyBonus, Quantity(ItemType.Nut));
            // The date is formatted in invariant culture to match the value the game saves.
            var today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            Assert.Equal(today, PlayerPrefs.GetString(PlayerPrefsKeys.LastBonusDay.ToString(), null));

            // A second session on the same save and the same day must show no popup and pay
            // nothing more.
            var again = new Host.Session(this.Output);
            again.Execute("wait 0.5");
            Assert.Null(this.Popup());
            Assert.Equal(Constants.DailyBonus, Quantity(ItemType.Nut));

            // Moving the last bonus day back to yesterday makes the next session pay again,
            // doubling the nuts.
            PlayerPrefs.SetString(PlayerPrefsKeys.LastBonusDay.ToString(), DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            new Host.Session(this.Output).Execute("wait 0.5");
            Assert.Contains("CenterButton=Ok", this.Popup());
            Assert.Equal(2 * Constants.DailyBonus, Quantity(ItemType.Nut));
        }

        [Fact]
        public void TheBonusPopupBlocksTheControlsBehindItUntilClosed()
        {
            // While the bonus popup is up, clicks on the title are expected to be ignored; once it
            // is closed, the same button responds.
            this.Do("wait 1");
            Assert.False(this.Clicked("Title/CreditsButton"));
            Assert.True(this.Clicked("Popup/CenterButton"));
            this.Do("wait 1");
            Assert.True(this.Clicked("Title/CreditsButton"));
        }
    }
}
