/// <summary>
/// Items of the store; their names are save keys.
/// </summary>
public enum ItemType
{
    Nut,
    GoldenNut,
    Shield,
    Checkpoint,
    Skip
}
