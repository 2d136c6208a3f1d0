/// <summary>
/// A per-level record for one world, package and level number, holding fixed target values passed
/// to the constructor and best results kept in PlayerPrefs. Each stored value is read from
/// PlayerPrefs on first access and cached in a nullable field, and each setter writes only when the
/// new value improves on the stored one, logging an event and saving PlayerPrefs at once. A nonzero
/// BestClock marks the level as finished, which Trophy, Completed and the next level's IsUnlocked
/// all rely on, and each newly set golden nut also adds one to the shared golden nut item count.
/// </summary>
public class LevelStatistic {

    /// <summary>
    /// Nullable caches: null means the value has not been read from PlayerPrefs yet, and after the
    /// first read the getters no longer consult PlayerPrefs.
    /// </summary>
    private int? _bestAgility;
    private int? _bestNuts;
    private int? _bestEfficiency;
    private bool? _goldenNutA;
    private bool? _goldenNutB;
    private bool? _goldenNutC;
    private int? _bestTotalScore;
    private int? _bestClock;
    private bool? _skipped;

    public LevelStatistic(int worldId, int package, int number, float agility, int nuts, int efficiency) {
        this.WorldId = worldId;
        this.Package = package;
        this.Number = number;
        this.Agility = agility;
        this.Nuts = nuts;
        this.Efficiency = efficiency;
    }

    public int WorldId { get; private set; }

    public int Package { get; private set; }

    public int Number { get; private set; }

    public float Agility { get; private set; }

    public int Nuts { get; private set; }

    public int Efficiency { get; private set; }

    public int BestAgility {
        get {
            if (_bestAgility == null) {
                _bestAgility = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.BestAgility), 0);
            }
            return _bestAgility.Value;
        }
        set {
            // Higher is better: a stored 120 is replaced by 150 but not by 90. A level with no
            // saved value reads 0, so any positive value is saved.
            if (this.BestAgility < value) {
                GameManager.LogEvent(Page, "Statistic", "BestAgility", value.ToString(), value);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.BestAgility), value);
                _bestAgility = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    public int BestNuts {
        get {
            if (_bestNuts == null) {
                _bestNuts = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.BestNuts), 0);
            }
            return _bestNuts.Value;
        }
        set {
            if (this.BestNuts < value) {
                GameManager.LogEvent(Page, "Statistic", "BestNuts", value.ToString(), value);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.BestNuts), value);
                _bestNuts = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    public int BestEfficiency {
        get {
            if (_bestEfficiency == null) {
                _bestEfficiency = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.BestEfficiency), 0);
            }
            return _bestEfficiency.Value;
        }
        set {
            if (this.BestEfficiency < value) {
                GameManager.LogEvent(Page, "Statistic", "BestEfficiency", value.ToString(), value);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.BestEfficiency), value);
                _bestEfficiency = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    public bool GoldenNutA {
        get {
            if (_goldenNutA == null) {
                _goldenNutA = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.GoldenNutA), 0) == 1;
            }
            return _goldenNutA.Value;
        }
        set {
            // Only a change from false to true is saved; setting false, or true again, does
            // nothing, so this setter adds to the golden nut item once per nut.
            if (value && !this.GoldenNutA) {
                GameManager.LogEvent(Page, "Statistic", "GoldenNutA", "1", 1);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.GoldenNutA), value ? 1 : 0);
                _goldenNutA = value;
                UnityEngine.PlayerPrefs.Save();
                GameManager.ItemsManager[ItemType.GoldenNut].Add(1);
            }
        }
    }

    public bool GoldenNutB {
        get {
            if (_goldenNutB == null) {
                _goldenNutB = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.GoldenNutB), 0) == 1;
            }
            return _goldenNutB.Value;
        }
        set {
            // Same rule as GoldenNutA: only the first change from false to true is saved and adds
            // one golden nut.
            if (value && !this.GoldenNutB) {
                GameManager.LogEvent(Page, "Statistic", "GoldenNutB", "1", 1);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.GoldenNutB), value ? 1 : 0);
                _goldenNutB = value;
                UnityEngine.PlayerPrefs.Save();
                GameManager.ItemsManager[ItemType.GoldenNut].Add(1);
            }
        }
    }

    public bool GoldenNutC {
        get {
            if (_goldenNutC == null) {
                _goldenNutC = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.GoldenNutC), 0) == 1;
            }
            return _goldenNutC.Value;
        }
        set {
            // Same rule as GoldenNutA: only the first change from false to true is saved and adds
            // one golden nut.
            if (value && !this.GoldenNutC) {
                GameManager.LogEvent(Page, "Statistic", "GoldenNutC", "1", 1);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.GoldenNutC), value ? 1 : 0);
                _goldenNutC = value;
                UnityEngine.PlayerPrefs.Save();
                GameManager.ItemsManager[ItemType.GoldenNut].Add(1);
            }
        }
    }

    public int BestTotalScore {
        get {
            if (_bestTotalScore == null) {
                _bestTotalScore = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.BestTotalScore), 0);
            }
            return _bestTotalScore.Value;
        }
        set {
            // Higher is better, as with the other best values; the unsaved default is 0.
            if (this.BestTotalScore < value) {
                GameManager.LogEvent(Page, "Statistic", "BestTotalScore", value.ToString(), value);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.BestTotalScore), value);
                _bestTotalScore = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    public int BestClock {
        get {
            if (_bestClock == null) {
                _bestClock = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.BestClock), 0);
            }
            return _bestClock.Value;
        }
        set {
            // Lower is better, with 0 meaning never finished: a stored 4500 is replaced by 4200
            // but not by 4800, and any value replaces 0. The first save also logs the level as
            // done.
            if (this.BestClock > value || this.BestClock == 0) {
                if (this.BestClock == 0) {
                    Google.analytics.logEvent(Page, "Statistic", "UniqueDone");
                    //Done
                    GameManager.LogEvent("Global", "Level", "Done", Page, 1);
                }
                GameManager.LogEvent(Page, "Statistic", "BestClock", value.ToString(), value);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.BestClock), value);
                _bestClock = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    public bool Skipped {
        get {
            if (_skipped == null) {
                _skipped = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.Skipped), 0) == 1;
            }
            return _skipped.Value;
        }
        set {
            // Skipped can only be turned on; assigning false leaves the stored flag as it is.
            if (value) {
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.Skipped), value ? 1 : 0);
                _skipped = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    private string Key(PlayerPrefsKeys type) {
        // Keys join the enum name with world, package and level, so BestNuts for world 2, package
        // 1, level 5 gives BestNuts_2_1_5.
        return string.Format("{0}_{1}_{2}_{3}", type.ToString(), this.WorldId, this.Package, this.Number);
    }

    public TrophyType Trophy {
        get {
            // A level with no best clock has no trophy; after that the trophy comes from the best
            // total score.
            if (this.BestClock == 0) {
                return TrophyType.None;
            } else {
                return GameManager.Trophy(this.BestTotalScore);
            }
        }
    }

    public bool Completed {
        get {
            return this.BestClock != 0;
        }
    }

    public int GoldenNutsCollected {
        get {
            int golden = 0;
            if (this.GoldenNutA) {
                golden++;
            }
            if (this.GoldenNutB) {
                golden++;
            }
            if (this.GoldenNutC) {
                golden++;
            }
            return golden;
        }
    }

    public bool IsUnlocked {
        get {
            // Level 1 is always open; any other level opens once the previous level of the same
            // world is completed or skipped. LevelStatistics is indexed by world id, then by level
            // number.
            return (this.Number == 1) || GameManager.LevelManager.LevelStatistics[this.WorldId][this.Number - 1].Completed || GameManager.LevelManager.LevelStatistics[this.WorldId][this.Number - 1].Skipped;
        }
    }

    /// <summary>
    /// The analytics page name uses world and level number but not the package, for example
    /// Game_2_5.
    /// </summary>
    private string Page { get { return "Game_" + this.WorldId + "_" + this.Number; } }
}
