/// <summary>
/// Kinds of platform the robot meets; the robot does each one's effect (see Player), and a check
/// point keeps the kind it stood on.
/// </summary>
public enum PlatformType
{
    None,
    Normal,
    Neutral,
    Jump,
    Bump,
    Boost,
    Speed,
    Brake,
    DoubleJump,
    DirectionSwitch,
    GravitySwitch,
    WallWalk,
    Wait,
    Teleport,
    Trap,
    Bridge,
    BridgeTrigger,
    Door,
    DoorTrigger,
    TNT,
    Spikes,
    SpikedBall,
    SpikedBallSmall
}
