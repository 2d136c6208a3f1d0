/// <summary>
/// Medals from lowest to highest; LevelClearScript compares them.
/// </summary>
public enum TrophyType
{
    None,
    Bronze,
    Silver,
    Gold,
    Diamond
}
