/// <summary>
/// Save keys; their names are stored in PlayerPrefs.
/// </summary>
public enum PlayerPrefsKeys
{
    BestAgility,
    BestClock,
    BestEfficiency,
    BestNuts,
    BestTotalScore,
    BoughtNuts,
    CanOfferMagnet,
    DoneRating,
    GoTo,
    GoldenNutA,
    GoldenNutB,
    GoldenNutC,
    IsFollowingOnTwitter,
    IsMute,
    Skipped,
    WorldUnlocked,
    /// <summary>The day (yyyy-MM-dd) the daily bonus was last given.</summary>
    LastBonusDay
}
