/// <summary>
/// Skills of the store; their names are save keys.
/// </summary>
public enum SkillType
{
    MagnetArea
}
