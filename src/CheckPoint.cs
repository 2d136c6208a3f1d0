using System;
using UnityEngine;
using RalviDex;

/// <summary>
/// Class that holds the checkpoint
/// </summary>
public class CheckPoint
{
    /// <summary>
    /// Checkpoint constructor
    /// </summary>
    public CheckPoint()
    { }

    /// <summary>
    /// Last player velocity
    /// </summary>
    public Vector3 RigidBodyVelocity { get; private set; }

    /// <summary>
    /// Player Position
    /// </summary>
    public Vector3 Position { get; private set; }

    /// <summary>
    /// Player Direction
    /// </summary>
    public Vector3 Direction { get; private set; }

    /// <summary>
    /// Gravity factor
    /// </summary>
    public Vector3 Gravity { get; private set; }

    /// <summary>
    /// Last Direction
    /// </summary>
    public DirectionType DirectionType { get; private set; }

    /// <summary>
    /// Action state
    /// </summary>
    public Player.ActionState ActionState { get; private set; }

    /// <summary>
    /// Last Platform
    /// </summary>
    public GameObject LastPlatform { get; private set; }

    /// <summary>
    /// Last active platform
    /// </summary>
    public GameObject LastActivePlatform { get; private set; }

    /// <summary>
    /// Platform type
    /// </summary>
    public PlatformType PlatformType { get; private set; }

    /// <summary>
    /// Did have a CheckPoint
    /// </summary>
    public bool HaveCheckPoint { get; private set; }

    /// <summary>
    /// Time spent in the level
    /// </summary>
    private float TimeSpent { get; set; }

    /// <summary>
    /// Reset the checkpoint
    /// </summary>
    public void Reset()
    {
        this.HaveCheckPoint = false;
        // The saved values remain but are ignored while HaveCheckPoint is false.
        GameManager.CheckPointFlag.Hide ( true );
    }

    /// <summary>
    /// Save the checkpoint
    /// </summary>
    /// <param name="rigidBodyVelocity">Last velocity</param>
    /// <param name="position">Position</param>
    /// <param name="direction">Direction</param>
    /// <param name="gravity">Gravity</param>
    /// <param name="directionType">Direction type</param>
    /// <param name="actionState">Action state</param>
    /// <param name="lastPlatform">Last Platform</param>
    /// <param name="lastActivePlatform">Last Active Platform</param>
    /// <param name="platformType">Platform type</param>
    public void SaveCheckPoint(Vector3 rigidBodyVelocity , Vector3 position , Vector3 direction , Vector3 gravity , DirectionType directionType
                                    , Player.ActionState actionState, GameObject lastPlatform , GameObject lastActivePlatform , PlatformType platformType)
    {
        // Overwrites any earlier checkpoint; only the latest is kept.
        this.RigidBodyVelocity = rigidBodyVelocity;
        this.Position = position;
        this.Direction = direction;
        this.Gravity = gravity;
        this.DirectionType = directionType;
        this.ActionState = actionState;
        this.HaveCheckPoint = true;
        this.LastPlatform = lastPlatform;
        this.LastActivePlatform = lastActivePlatform;
        this.PlatformType = platformType;
        GameManager.CheckPointFlag.Hide ( false );
        GameManager.CheckPointFlag.PlayAnim( "turn" );

        // Moves the flag to the saved position.
        GameManager.CheckPointFlag.transform.position = position;
        // Stores the time so a restore sets the score clock back to this moment.
        this.TimeSpent = GameManager.Score.TimeSpent;
    }

    /// <summary>
    /// Restore the check point
    /// </summary>
    /// <param name="player">Player instance</param>
    public void RestoreCheckPoint(Player player)
    {
        // Does nothing before the first save or after Reset.
        if(!this.HaveCheckPoint)
            return;

        player.RestoreCheckpoint(this.RigidBodyVelocity, this.Position , this.Direction , this.Gravity , this.DirectionType , this.ActionState , this.LastPlatform , this.LastActivePlatform , this.PlatformType);

        GameManager.Score.RestoreTime(TimeSpent);

        // In rush worlds a checkpoint can be used once: restoring it clears it and hides the flag.
        if ( GameManager.LevelManager.WorldStatistic.IsRush )
            this.Reset();
    }
}
