/// <summary>
/// The four axis directions.
/// </summary>
public enum DirectionType
{
    Up,
    Down,
    Left,
    Right
}
