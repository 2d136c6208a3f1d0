/*
 * Tracks one level attempt: elapsed time after a start delay, platforms used and nuts and golden
 * nuts collected. Reset starts an attempt and Update advances the clock each frame. EndOfLevel
 * stops the clock and turns the counters into agility, nut and efficiency points measured against
 * the current level's statistics. It then snapshots the values previously stored there into the
 * Saved* properties before overwriting them with this run's results.
 */
using System;
using UnityEngine;

public class Score
{
    private float _waitToStart;
    /// <summary>
    /// Starts false, so Update accumulates no time until Reset has been called, and EndOfLevel sets
    /// it back to false.
    /// </summary>
    private bool IsActive { get; set; }

    private int PlatformsUsed { get; set; }

    public float TimeSpent { get; private set; }

    private int NutsCollected { get; set; }

    public int CurrentAgility { get; private set; }
    public int CurrentNuts { get; private set; }
    public int CurrentEfficiency { get; private set; }
    public int CurrentTotalscore { get; private set; }
    public bool CurrentGoldenNutA { get; private set; }
    public bool CurrentGoldenNutB { get; private set; }
    public bool CurrentGoldenNutC { get; private set; }
    public Int32 CurrentClock { get; private set; }

    public int SavedAgility { get; private set; }
    public int SavedNuts { get; private set; }
    public int SavedEfficiency { get; private set; }
    public int SavedTotalscore { get; private set; }
    public bool SavedGoldenNutA { get; private set; }
    public bool SavedGoldenNutB { get; private set; }
    public bool SavedGoldenNutC { get; private set; }

    public Int32 SavedClock { get; private set; }

    /// <summary>
    /// TimeSpent rounded to hundredths of a second, e.g. 12.347 s becomes 1234.7, rounds to 1235
    /// and yields 12.35 s.
    /// </summary>
    public TimeSpan Clock
    {
        get
        {
            return TimeSpan.FromSeconds(Mathf.Round(TimeSpent*100)/100);
        }
    }

    private int EfficiencyPoints {
        get 
        {
            // The level's Efficiency is a par platform count. With Efficiency 10, using 5
            // platforms gives (20-5)*100/10 = 150, 10 gives 100, and 20 or more gives 0 after
            // clamping. Convert.ToInt32 rounds a float to the nearest integer.
            var value = Convert.ToInt32(
                ((2f * GameManager.LevelManager.LevelStatistic.Efficiency) - PlatformsUsed) * 
                100f / GameManager.LevelManager.LevelStatistic.Efficiency);
            if (value < 0)
            {
                value = 0;
            }
            return value;
        }
    }

    private int AgilityPoints
    {
        get 
        {
            // The same formula as efficiency, but using seconds against the par time Agility. With
            // Agility 30 and 45 s spent, (60-45)*100/30 = 50.
            var value = Convert.ToInt32((2f * GameManager.LevelManager.LevelStatistic.Agility - TimeSpent) * 100f /
                                        GameManager.LevelManager.LevelStatistic.Agility);
            if (value < 0)
            {
                value = 0;
            }
            return value;
        }
    }

    private int NutsPoints {
        get 
        {
            // The share of the level's nut count collected, in percent, clamped to 0..100. For
            // example, 7 of 20 nuts gives 35.
            var value = Convert.ToInt32(NutsCollected * 100f /
                                        GameManager.LevelManager.LevelStatistic.Nuts);
            if (value > 100)
            {
                value = 100;
            }
            else if (value < 0)
            {
                value = 0;
            }
            return value;
        }
    }

    public void Update(float deltaTime)
    {
        // While the start delay runs, time is not counted. The frame that crosses zero also adds
        // nothing, so the leftover fraction is dropped.
        if (_waitToStart > 0)
        {
            _waitToStart -= deltaTime;
            return;
        }

        if (IsActive)
        {
            TimeSpent += deltaTime;
        }
    }

    public void RestoreTime(float timeSpent)
    {
        TimeSpent = timeSpent;
    }

    public void Reset()
    {
        // The clock starts WaitToStart seconds after reset, as the robot does.
        _waitToStart = Constants.WaitToStart;

        PlatformsUsed = 0;
        TimeSpent = 0f;
        NutsCollected = 0;

        IsActive = true;

        CurrentGoldenNutA = false;
        CurrentGoldenNutB = false;
        CurrentGoldenNutC = false;

        // The on-screen hit counter is refreshed only if a "HitsText" object exists in the scene.
        var hitsText = GameObject.Find("HitsText");
        if(hitsText != null)
            hitsText.GetComponent<GUIText>().text = PlatformsUsed.ToString();
    }

    public void CollectNut()
    {
        NutsCollected++;
    }

    public void CollectGoldenNutA()
    {
        CurrentGoldenNutA = true;
    }
    
    public void CollectGoldenNutB()
    {
        CurrentGoldenNutB = true;
    }
    
    public void CollectGoldenNutC()
    {
        CurrentGoldenNutC = true;
    }

    public void UsePlatform()
    {
        PlatformsUsed++;
        var hitsText = GameObject.Find("HitsText");
        if(hitsText != null)
            hitsText.GetComponent<GUIText>().text = PlatformsUsed.ToString();
    }

    /// <summary>
    /// The order matters: points are computed from the counters, then the stored level values are
    /// copied into Saved*, and only then overwritten. Reversing the last two steps would make
    /// Saved* equal Current*.
    /// </summary>
    public void EndOfLevel()
    {
        IsActive = false;
        
        CurrentAgility = AgilityPoints;
        CurrentNuts = NutsPoints;
        CurrentEfficiency = EfficiencyPoints;
        CurrentTotalscore = CurrentAgility + CurrentNuts + CurrentEfficiency;
        // Milliseconds, e.g. 12.3456 s becomes 12346.
        CurrentClock = Mathf.RoundToInt(TimeSpent * 1000f);

        SavedAgility = GameManager.LevelManager.LevelStatistic.BestAgility;
        SavedNuts = GameManager.LevelManager.LevelStatistic.BestNuts;
        SavedEfficiency = GameManager.LevelManager.LevelStatistic.BestEfficiency;
        SavedTotalscore = GameManager.LevelManager.LevelStatistic.BestTotalScore;
        SavedGoldenNutA = GameManager.LevelManager.LevelStatistic.GoldenNutA;
        SavedGoldenNutB = GameManager.LevelManager.LevelStatistic.GoldenNutB;
        SavedGoldenNutC = GameManager.LevelManager.LevelStatistic.GoldenNutC;
        SavedClock = GameManager.LevelManager.LevelStatistic.BestClock;
        
        GameManager.LevelManager.LevelStatistic.BestAgility = CurrentAgility;
        GameManager.LevelManager.LevelStatistic.BestNuts = CurrentNuts;
        GameManager.LevelManager.LevelStatistic.BestEfficiency = CurrentEfficiency;
        GameManager.LevelManager.LevelStatistic.BestTotalScore = CurrentTotalscore;
        GameManager.LevelManager.LevelStatistic.GoldenNutA = CurrentGoldenNutA;
        GameManager.LevelManager.LevelStatistic.GoldenNutB = CurrentGoldenNutB;
        GameManager.LevelManager.LevelStatistic.GoldenNutC = CurrentGoldenNutC;
        GameManager.LevelManager.LevelStatistic.BestClock = CurrentClock;

        // Nuts collected are also credited to the player's nut inventory and logged as an
        // analytics event.
        GameManager.ItemsManager[ItemType.Nut].Add(NutsCollected);
        GameManager.LogEvent(GameManager.LevelManager.Page,
                             "Statistic", "Nuts", NutsCollected.ToString(), NutsCollected);
    }
}
