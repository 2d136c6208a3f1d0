/*
 * Describes one world and derives its progress from the per-level statistics held by
 * GameManager.LevelManager: completion percentage, golden nuts collected, and whether the world is
 * unlocked. A world opens when it is world 1, when Unlock has stored its flag, or when the
 * player's golden nut count reaches GoldenNutsToUnlock.
 */
using UnityEngine;

public class WorldStatistic {

    public WorldStatistic(int id, StringsKeys name, int package, int levels, int goldenNuts, bool isRush, int reqGoldenNuts, int depWorldId, int depGoldenNuts) {
        this.Id = id;
        this.Name = name;
        this.Package = package;
        this.Levels = levels;
        this.GoldenNuts = goldenNuts;
        this.IsRush = isRush;
        this.ReqGoldenNuts = reqGoldenNuts;
        this.DepWorldId = depWorldId;
        this.DepGoldenNuts = depGoldenNuts;
    }

    public int Id { get; private set; }

    public StringsKeys Name { get; private set; }

    public int Package { get; private set; }

    public int Levels { get; private set; }

    public int GoldenNuts { get; private set; }

    public bool IsRush { get; private set; }

    public int ReqGoldenNuts { get; private set; }

    public int DepWorldId { get; private set; }

    public int DepGoldenNuts { get; private set; }

    public bool IsCompleted {
        get {
            return this.CompletedPercentage == 100;
        }
    }

    public int CompletedPercentage {
        get {
            int levelsCompleted = 0;
            // Levels are looked up by number, from 1 through Levels.
            for (int i = 1; i <= this.Levels; i++) {
                levelsCompleted += GameManager.LevelManager.LevelStatistics[this.Id][i].Completed ? 1 : 0;
            }
            // Integer division rounds down: 7 of 12 levels gives 700 / 12 = 58, and 11 of 12 gives
            // 91, so IsCompleted is true only when every level is completed.
            return (levelsCompleted * 100) / this.Levels;
        }
    }

    public int GoldenNutsCollected {
        get {
            int golden = 0;
            for (int i = 1; i <= this.Levels; i++) {
                golden += GameManager.LevelManager.LevelStatistics[this.Id][i].GoldenNutsCollected;
            }
            return golden;
        }
    }

    public bool IsUnlocked {
        get {
            if (this.Id == 1 || PlayerPrefs.GetInt(Key(PlayerPrefsKeys.WorldUnlocked), 0) == 1) {
                return true;
            } else {
                // Compares against the total golden nut item count, not just the nuts found in one
                // world.
                int goldenNuts = GameManager.ItemsManager[ItemType.GoldenNut].Quantity;
                return goldenNuts >= this.GoldenNutsToUnlock;
            }
        }
    }

    public int GoldenNutsToUnlock {
        get {
            // The lower of the two thresholds applies, and the dependency threshold counts only
            // once that world is completed: with ReqGoldenNuts 30 and DepGoldenNuts 20, the cost
            // is 20 after the dependency world is completed and 30 before.
            return Mathf.Min(this.ReqGoldenNuts, GameManager.LevelManager.WorldStatistics[this.DepWorldId].IsCompleted ? this.DepGoldenNuts : int.MaxValue);
        }
    }

    public void Unlock() {
        PlayerPrefs.SetInt(Key(PlayerPrefsKeys.WorldUnlocked), 1);
        PlayerPrefs.Save();
        //Force Unlock
        GameManager.LogEvent("WorldSelect", "ForceUnlock", "Unlock", this.Id.ToString(), 1);
    }

    private string Key(PlayerPrefsKeys type) {
        // Keyed by world id and package, for example WorldUnlocked_3_1.
        return string.Format("{0}_{1}_{2}", type.ToString(), this.Id, this.Package);
    }
}
