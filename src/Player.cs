// Animations: idle(0.8,true), run(0.4,true), jump(0.3,false), fall(0.4,true), win(1,true), die(0.6,false), shock(0.6,false), burn(0.6,false), cut(0.6,false), smash(0.6,false); child Shield: on(0.4,true)
using System;
using System.Collections;
using System.Collections.Generic;
using RalviDex.ReusableObject;
using UnityEngine;

/// <summary>
/// DIR, the robot. It waits a moment after the stage is built, then runs along Direction under the
/// game's gravity; a tap makes it jump. It does the effect of every platform it meets, dies on the
/// hazards unless the shield is on, goes back to the check point or rebuilds the stage, and clears
/// the stage when it reaches the hedgehog or beats the boss.
/// Direction.x is the sense of running along the axis across gravity: x when gravity is along y,
/// y when gravity is along x (the camera leads it the same way).
/// </summary>
public class Player : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
    #region Rules

    /// <summary>Length of the dying animations.</summary>
    private const float DieTime = 0.6f;

    /// <summary>A JumpPlatform throws the robot off its face at this times Constants.Jump.</summary>
    private const float PadJumpFactor = 1.3f;

    /// <summary>A BumpPlatform turns the robot back with a hop of this times Constants.Jump.</summary>
    private const float BumpFactor = 0.5f;

    /// <summary>Running speed on a SpeedPlatform and on a BrakePlatform, times Constants.Speed.</summary>
    private const float SpeedFactor = 1.5f;
    private const float BrakeFactor = 0.5f;

    /// <summary>Extra speed a BoostPlatform gives, and how much of it bleeds off each second.</summary>
    private const float BoostSpeed = 9f;
    private const float BoostBleed = 6f;

    /// <summary>Seconds in the air after which the robot is lost (sideways gravity has no floor bound).</summary>
    private const float LostTime = 5f;

    /// <summary>Gap under which a platform still touches the robot.</summary>
    private const float Skin = 0.1f;

    /// <summary>Overlap under which a touch counts as a corner, neither floor nor wall.</summary>
    private const float Corner = 0.05f;

    /// <summary>Physics steps between two shadows while the robot runs fast.</summary>
    private const int ShadowEvery = 4;

    /// <summary>Hazards the shield knocks away within Constants.ShieldRadius.</summary>
    private static readonly ReusableObjectType[] ShieldedHazards =
    {
        ReusableObjectType.X1, ReusableObjectType.CircularSaw, ReusableObjectType.Piston, ReusableObjectType.BossX2Saw, ReusableObjectType.BossX2Horn
    };

    #endregion

    #region Fields

    public Vector3 _direction = new Vector3(1, 0, 0);
    public Vector3 _gravity = new Vector3(0, -1, 0);

    private PackedSprite _sprite;
    private PackedSprite _shieldSprite;
    private string _anim;
    private readonly List<Contact> _contacts = new List<Contact>();

    private float _waitToStart;
    private Vector3 _resumeVelocity;
    private float _jumpRequest;
    private bool _isHolding;
    private GameObject _holdPlatform;
    private bool _canDoubleJump;
    private bool _wasGrounded;
    private float _speedFactor = 1f;
    private float _boost;
    private float _airTime;
    private float _shieldTime;
    private float _dieTime;
    private bool _isDying;
    private bool _isClear;
    private int _shadowStep;

    private GameObject _lastPlatform;
    private GameObject _lastActivePlatform;
    private PlatformType _platformType;

    private TeleportPlatform _pendingTeleport;
    private readonly List<TrapPlatform> _leftTraps = new List<TrapPlatform>();
    private Vector3? _teleportArrival;

    #endregion

    /// <summary>
    /// What the robot is doing; a check point keeps it, and the dying states name the killer.
    /// </summary>
    public enum ActionState
    {
        Start,
        Run,
        Jump,
        Fall,
        Hold,
        Clear,
        Die,
        DieByFall,
        DieBySpikes,
        DieByCircularSaw,
        DieBySmash,
        DieByTNT,
        DieByX1Shock,
        DieByX2Saw,
        DieByX3Beam,
        DieByX3Missile
    }

    /// <summary>
    /// A platform the robot touches: Done once its touch effect ran, Stood once the robot stood on it.
    /// </summary>
    private class Contact
    {
        public GameObject Platform;
        public PlatformType Kind;
        public bool Done;
        public bool Stood;
        public Vector3 Side;
    }

    #region Properties

    public Vector3 Direction
    {
        get { return this._direction; }
        set { this._direction = value; }
    }

    public Vector3 Gravity
    {
        get { return this._gravity; }
        set { this._gravity = value; }
    }

    public DirectionType DirectionType { get; set; }

    public ActionState State { get; private set; }

    public ReusableObjectType Type
    {
        get { return ReusableObjectType.Player; }
    }

    public bool IsActive { get; private set; }

    /// <summary>
    /// Unit vector of running: across gravity, in the sense of Direction.x.
    /// </summary>
    private Vector3 Forward
    {
        get
        {
            float sense = this._direction.x < 0 ? -1f : 1f;
            return this._gravity.y != 0 ? new Vector3(sense, 0, 0) : new Vector3(0, sense, 0);
        }
    }

    private bool IsClear
    {
        get { return this._isClear || (GameManager.HaveInstance && GameManager.IsLevelClear); }
    }

    #endregion

    #region Life cycle

    private void Start()
    {
        // Outside the gameplay scene nothing raises the robot from the pool, so it starts itself.
        if (Application.loadedLevelName != "gameplay")
        {
            this.Activate();
        }
    }

    private void Update()
    {
        if (!this.IsActive)
        {
            return;
        }

        if (this._isDying)
        {
            this._dieTime -= Time.deltaTime;
            if (this._dieTime <= 0)
            {
                // Going back may deactivate this robot and raise it again, so nothing follows.
                this.GoBack();
                return;
            }
        }
        else if (!this.IsClear && Time.timeScale > 0 && Constants.IsDown && this.IsGameTouch())
        {
            // A tap stays asked for TouchWait seconds, so one made just before landing still jumps.
            this._jumpRequest = Constants.TouchWait;
        }

        if (GameManager.HaveInstance)
        {
            GameManager.Score.Update(Time.deltaTime);
        }

        // While the camera glides with time frozen, its own Update moves it.
        if (GameManager.CameraFollow != null && Time.timeScale > 0)
        {
            GameManager.CameraFollow.ManualUpdate();
        }

        if (GameManager.HaveInstance)
        {
            if (GameManager.WallBackgroundManager != null)
            {
                GameManager.WallBackgroundManager.ManualUpdate();
            }
            GameManager.UpdateParallaxGrops();
        }
    }

    private void FixedUpdate()
    {
        if (!this.IsActive)
        {
            return;
        }

        float deltaTime = Time.fixedDeltaTime;

        if (this._isDying)
        {
            rigidbody.velocity = Vector3.zero;
            return;
        }

        if (this.IsClear)
        {
            // The robot stays where it reached the end.
            rigidbody.velocity = Vector3.zero;
            return;
        }

        this.BreakLeftTraps();
        bool grounded = this.RefreshContacts();
        // An effect may have killed the robot.
        if (this._isDying)
        {
            return;
        }

        if (this._pendingTeleport != null)
        {
            this.Teleport();
            grounded = false;
        }

        if (this._waitToStart > 0)
        {
            this._waitToStart -= deltaTime;
            this._jumpRequest = 0;
            rigidbody.velocity = Vector3.zero;
            if (this._waitToStart <= 0)
            {
                rigidbody.useGravity = true;
                rigidbody.velocity = this._resumeVelocity;
                if (GameManager.HaveInstance)
                {
                    GameManager.IsLocked = false;
                }
            }
            this.UpdateAnim(grounded);
            return;
        }

        this.UpdateShield(deltaTime);

        if (this._jumpRequest > 0)
        {
            if (this._isHolding)
            {
                // On a WaitPlatform the tap lets the robot go rather than jump.
                this._isHolding = false;
                this._jumpRequest = 0;
            }
            else if (grounded)
            {
                this.Jump(Constants.Jump);
                grounded = false;
                this._jumpRequest = 0;
            }
            else if (this._canDoubleJump)
            {
                this._canDoubleJump = false;
                this.Jump(Constants.Jump);
                this._jumpRequest = 0;
            }
            else
            {
                this._jumpRequest -= deltaTime;
            }
        }

        float speed = Constants.Speed * this._speedFactor + this._boost;
        if (this._isHolding)
        {
            // Held on a WaitPlatform: the robot comes to a stop over its middle.
            float ahead = this._holdPlatform == null ? 0 : Dot(this._holdPlatform.transform.position - transform.position, this.Forward);
            speed = Mathf.Clamp(ahead / deltaTime, 0, Constants.Speed);
        }
        this._boost = Mathf.Max(0, this._boost - BoostBleed * deltaTime);
        this.SetMotion(rigidbody.velocity, speed);

        // Running fast leaves a fading trail.
        if (speed > Constants.Speed * 1.2f && ++this._shadowStep % ShadowEvery == 0)
        {
            this.LeaveShadow();
        }

        this._airTime = grounded ? 0 : this._airTime + deltaTime;
        if (this._airTime > LostTime ||
            (GameManager.HaveInstance && (transform.position.y > GameManager.LevelTop || transform.position.y < GameManager.LevelBottom)))
        {
            this.Die(ActionState.DieByFall);
            return;
        }

        if (this._teleportArrival.HasValue && Vector3.Distance(transform.position, this._teleportArrival.Value) > Constants.StaticDistance)
        {
            this._teleportArrival = null;
        }

        this.UpdateAnim(grounded);
    }

    #endregion

    #region Motion

    /// <summary>
    /// Keeps the velocity along gravity and sets the running one.
    /// </summary>
    private void SetMotion(Vector3 velocity, float speed)
    {
        Vector3 gravity = this._gravity;
        rigidbody.velocity = gravity * Dot(velocity, gravity) + this.Forward * speed;
    }

    private void Jump(float strength)
    {
        Vector3 gravity = this._gravity;
        Vector3 velocity = rigidbody.velocity;
        rigidbody.velocity = velocity - gravity * Dot(velocity, gravity) - gravity * strength;
    }

    private void Turn()
    {
        this._direction = new Vector3(-this._direction.x, this._direction.y, this._direction.z);
        this.FixDirection();
    }

    /// <summary>
    /// Points gravity along the nearest axis, for the robot and for the game: Physics.gravity and
    /// GameManager.GravityDirection are kept together.
    /// </summary>
    private void SetGravity(Vector3 gravity)
    {
        if (Mathf.Abs(gravity.x) > Mathf.Abs(gravity.y))
        {
            this._gravity = new Vector3(Mathf.Sign(gravity.x), 0, 0);
            GameManager.GravityDirection = gravity.x > 0 ? DirectionType.Right : DirectionType.Left;
        }
        else
        {
            this._gravity = new Vector3(0, gravity.y > 0 ? 1 : -1, 0);
            GameManager.GravityDirection = gravity.y > 0 ? DirectionType.Up : DirectionType.Down;
        }
        Physics.gravity = this._gravity * Constants.Gravity;
        this.FixDirection();
    }

    /// <summary>
    /// Mirrors the sprite to face Direction and to stand on its gravity side, turned a quarter when
    /// gravity is along x, and names the running direction.
    /// </summary>
    private void FixDirection()
    {
        Vector3 scale = transform.localScale;
        float sense = this._direction.x < 0 ? -1f : 1f;
        if (this._gravity.y != 0)
        {
            transform.localScale = new Vector3(sense * Mathf.Abs(scale.x), -Mathf.Sign(this._gravity.y) * Mathf.Abs(scale.y), scale.z);
            transform.eulerAngles = Vector3.zero;
            this.DirectionType = sense > 0 ? DirectionType.Right : DirectionType.Left;
        }
        else
        {
            transform.localScale = new Vector3(sense * Mathf.Abs(scale.x), Mathf.Sign(this._gravity.x) * Mathf.Abs(scale.y), scale.z);
            transform.eulerAngles = new Vector3(0, 0, 90);
            this.DirectionType = sense > 0 ? DirectionType.Up : DirectionType.Down;
        }
    }

    private void UpdateAnim(bool grounded)
    {
        if (this._waitToStart > 0)
        {
            this.State = ActionState.Start;
            this.PlayAnim("idle");
        }
        else if (this._isHolding)
        {
            this.State = ActionState.Hold;
            this.PlayAnim("idle");
        }
        else if (grounded)
        {
            this.State = ActionState.Run;
            this.PlayAnim("run");
        }
        else if (Dot(rigidbody.velocity, this._gravity) < 0)
        {
            this.State = ActionState.Jump;
            this.PlayAnim("jump");
        }
        else
        {
            this.State = ActionState.Fall;
            this.PlayAnim("fall");
        }
    }

    private void PlayAnim(string anim)
    {
        if (this._anim != anim)
        {
            this._anim = anim;
            this._sprite.PlayAnim(anim);
        }
    }

    private bool IsGameTouch()
    {
        // Taps near the HUD buttons belong to the buttons.
        return !GameManager.HaveInstance || GameManager.HUD == null || !GameManager.HUD.gameObject.activeInHierarchy || GameManager.HUD.IsGameTouch();
    }

    private static float Dot(Vector3 a, Vector3 b)
    {
        return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    #endregion

    #region Platforms

    private void OnCollisionEnter(Collision collision)
    {
        GameObject platform = collision.gameObject;
        if (!this.IsActive || this._isDying || this.IsClear || this.FindContact(platform) != null)
        {
            return;
        }

        Contact contact = new Contact();
        contact.Platform = platform;
        contact.Kind = KindOf(platform);
        this._contacts.Add(contact);

        // These act on any touch; the others wait until it is known from which side it touches.
        switch (contact.Kind)
        {
            case PlatformType.Spikes:
            case PlatformType.SpikedBall:
            case PlatformType.SpikedBallSmall:
                this.Die(ActionState.DieBySpikes);
                break;
            case PlatformType.BridgeTrigger:
                this.MarkActive(contact);
                OwnerOf(platform).GetComponent<BridgeTriggerPlatform>().ActivateTrigger();
                break;
            case PlatformType.DoorTrigger:
                this.MarkActive(contact);
                OwnerOf(platform).GetComponent<DoorTriggerPlatform>().ActivateTrigger();
                break;
            case PlatformType.Teleport:
                // Just arrived through the partner: it must get StaticDistance away first.
                if (!this._teleportArrival.HasValue)
                {
                    this.MarkActive(contact);
                    this._pendingTeleport = OwnerOf(platform).GetComponent<TeleportPlatform>();
                }
                break;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        Contact contact = this.FindContact(collision.gameObject);
        if (contact != null)
        {
            this.RemoveContact(contact);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Spikes laid out as trigger areas kill like solid ones.
        PlatformType kind = KindOf(other.gameObject);
        if (kind == PlatformType.Spikes || kind == PlatformType.SpikedBall || kind == PlatformType.SpikedBallSmall)
        {
            this.Die(ActionState.DieBySpikes);
        }
    }

    private Contact FindContact(GameObject platform)
    {
        foreach (Contact contact in this._contacts)
        {
            if (contact.Platform == platform)
            {
                return contact;
            }
        }
        return null;
    }

    /// <summary>
    /// A trap gives way once the robot that stood on it has left (at the next step, after the trap's
    /// own goodbye).
    /// </summary>
    private void RemoveContact(Contact contact)
    {
        this._contacts.Remove(contact);
        if (contact.Kind == PlatformType.Trap && contact.Stood && !this._isDying)
        {
            this._leftTraps.Add(OwnerOf(contact.Platform).GetComponent<TrapPlatform>());
        }
    }

    private void BreakLeftTraps()
    {
        foreach (TrapPlatform trap in this._leftTraps)
        {
            if (trap.gameObject.activeInHierarchy && trap.collider.enabled)
            {
                trap.Break();
            }
        }
        this._leftTraps.Clear();
    }

    /// <summary>
    /// Finds from which side each touching platform is, drops the ones gone, does the effect of the
    /// new ones, and tells whether the robot stands on one.
    /// </summary>
    private bool RefreshContacts()
    {
        bool grounded = false;
        Contact landedOn = null;
        for (int i = this._contacts.Count - 1; i >= 0 && i < this._contacts.Count; i--)
        {
            Contact contact = this._contacts[i];
            GameObject platform = contact.Platform;
            bool touching;
            if (platform == null || !platform.activeInHierarchy || platform.collider == null || !platform.collider.enabled)
            {
                touching = false;
            }
            else
            {
                touching = this.SideOf(platform, out contact.Side);
            }
            if (!touching)
            {
                this.RemoveContact(contact);
                continue;
            }
            if (contact.Side.sqrMagnitude < 0.5f)
            {
                // A corner: wait until it is a floor or a wall.
                continue;
            }

            if (!contact.Done)
            {
                contact.Done = true;
                if (this.Touch(contact))
                {
                    // Thrown off it: no ground to jump from or to land on this step.
                    contact.Stood = true;
                    continue;
                }
            }

            if (Dot(contact.Side, this._gravity) > 0.5f)
            {
                grounded = true;
                if (!contact.Stood)
                {
                    contact.Stood = true;
                    landedOn = contact;
                }
            }
        }

        if (landedOn != null)
        {
            this.Land(landedOn, !this._wasGrounded);
        }
        this._wasGrounded = grounded;
        return grounded;
    }

    /// <summary>
    /// Effects of a touch from any side; tells whether the platform threw the robot off.
    /// </summary>
    private bool Touch(Contact contact)
    {
        Vector3 side = contact.Side;
        switch (contact.Kind)
        {
            case PlatformType.Jump:
                // Thrown off the pad's face, whose normal is the pad's up turned by its rotation.
                float angle = OwnerOf(contact.Platform).transform.eulerAngles.z * Mathf.PI / 180f;
                Vector3 normal = new Vector3(-Mathf.Sin(angle), Mathf.Cos(angle), 0);
                normal = Mathf.Abs(normal.x) > Mathf.Abs(normal.y) ? new Vector3(Mathf.Sign(normal.x), 0, 0) : new Vector3(0, Mathf.Sign(normal.y), 0);
                if (Dot(side, normal) < -0.5f)
                {
                    this.MarkActive(contact);
                    this.Throw(normal, Constants.Jump * PadJumpFactor);
                    return true;
                }
                break;
            case PlatformType.Bump:
                this.MarkActive(contact);
                this.Turn();
                this.Jump(Constants.Jump * BumpFactor);
                this._boost = 0;
                return true;
            case PlatformType.GravitySwitch:
                this.MarkActive(contact);
                this.SetGravity(this._gravity * -1f);
                break;
            case PlatformType.DirectionSwitch:
                this.MarkActive(contact);
                this.Turn();
                break;
            case PlatformType.WallWalk:
                // A wall ahead becomes the floor: gravity turns toward it and the robot runs up.
                if (Dot(side, this.Forward) > 0.5f)
                {
                    this.MarkActive(contact);
                    Vector3 up = this._gravity * -1f;
                    float speed = Mathf.Abs(Dot(rigidbody.velocity, this.Forward));
                    this.SetGravity(this.Forward);
                    this._direction = new Vector3(up.x + up.y, 0, 0);
                    this.FixDirection();
                    rigidbody.velocity = this.Forward * Mathf.Max(speed, Constants.Speed);
                    contact.Side = this._gravity;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Throws the robot along an axis: up is a jump, across gravity a burst of speed that way.
    /// </summary>
    private void Throw(Vector3 direction, float strength)
    {
        float along = Dot(direction, this._gravity);
        if (along < -0.5f)
        {
            this.Jump(strength);
        }
        else if (along > 0.5f)
        {
            this.Jump(-strength);
        }
        else
        {
            if (Dot(direction, this.Forward) < 0)
            {
                this.Turn();
            }
            this._boost = Mathf.Max(this._boost, strength - Constants.Speed);
        }
    }

    /// <summary>
    /// Effects of standing on a platform; a landing from the air on another platform counts it.
    /// </summary>
    private void Land(Contact contact, bool fromAir)
    {
        if (fromAir && this._waitToStart <= 0 && contact.Platform != this._lastPlatform &&
            contact.Kind != PlatformType.Neutral && GameManager.HaveInstance)
        {
            GameManager.Score.UsePlatform();
        }
        this._lastPlatform = contact.Platform;
        this._platformType = contact.Kind;

        this._speedFactor = contact.Kind == PlatformType.Speed ? SpeedFactor : contact.Kind == PlatformType.Brake ? BrakeFactor : 1f;
        this._canDoubleJump = contact.Kind == PlatformType.DoubleJump;
        switch (contact.Kind)
        {
            case PlatformType.Boost:
                this._boost = BoostSpeed;
                break;
            case PlatformType.Wait:
                this._isHolding = true;
                this._holdPlatform = contact.Platform;
                this._jumpRequest = 0;
                break;
        }
        if (contact.Kind != PlatformType.Normal && contact.Kind != PlatformType.Neutral)
        {
            this.MarkActive(contact);
        }
    }

    private void MarkActive(Contact contact)
    {
        this._lastActivePlatform = contact.Platform;
    }

    private void Teleport()
    {
        TeleportPlatform pad = this._pendingTeleport;
        this._pendingTeleport = null;
        transform.position = pad.TeleportPosition(transform);
        this._teleportArrival = transform.position;
        this._contacts.Clear();
        this._wasGrounded = false;
        // The camera glides to the far pad while the game waits.
        if (GameManager.HaveInstance && GameManager.CameraFollow != null)
        {
            GameManager.CameraFollow.DoFreezeTranslate();
        }
    }

    /// <summary>
    /// Tells whether the platform still touches the robot, and from which side: the unit axis from
    /// the robot toward it, or zero for a corner.
    /// </summary>
    private bool SideOf(GameObject platform, out Vector3 side)
    {
        Bounds mine = collider.bounds;
        Bounds theirs = platform.collider.bounds;
        Vector3 distance = theirs.center - mine.center;
        float overlapX = mine.extents.x + theirs.extents.x - Mathf.Abs(distance.x);
        float overlapY = mine.extents.y + theirs.extents.y - Mathf.Abs(distance.y);
        side = Vector3.zero;
        if (overlapX < -Skin || overlapY < -Skin)
        {
            return false;
        }
        if (overlapX < overlapY - Corner)
        {
            side = new Vector3(Mathf.Sign(distance.x), 0, 0);
        }
        else if (overlapY < overlapX - Corner)
        {
            side = new Vector3(0, Mathf.Sign(distance.y), 0);
        }
        return true;
    }

    /// <summary>
    /// The level object a collider belongs to: itself, or the parent of a child collider (the side
    /// colliders of a bridge, the open door).
    /// </summary>
    private static GameObject OwnerOf(GameObject go)
    {
        if (ReusableOf(go) == null && go.transform.parent != null)
        {
            return go.transform.parent.gameObject;
        }
        return go;
    }

    private static IReusableObject<ReusableObjectType> ReusableOf(GameObject go)
    {
        foreach (Component component in go.GetComponents(typeof(IHashtableSerializer)))
        {
            // A nut tells its kind by its name, and nuts are no platforms.
            if (component is IReusableObject<ReusableObjectType> && !(component is Nut))
            {
                return (IReusableObject<ReusableObjectType>)component;
            }
        }
        return null;
    }

    private static PlatformType KindOf(GameObject go)
    {
        IReusableObject<ReusableObjectType> reusable = ReusableOf(OwnerOf(go));
        if (reusable == null)
        {
            return PlatformType.None;
        }
        switch (reusable.Type)
        {
            case ReusableObjectType.NormalPlatform: return PlatformType.Normal;
            case ReusableObjectType.NeutralPlatform: return PlatformType.Neutral;
            case ReusableObjectType.JumpPlatform: return PlatformType.Jump;
            case ReusableObjectType.BumpPlatform: return PlatformType.Bump;
            case ReusableObjectType.BoostPlatform: return PlatformType.Boost;
            case ReusableObjectType.SpeedPlatform: return PlatformType.Speed;
            case ReusableObjectType.BrakePlatform: return PlatformType.Brake;
            case ReusableObjectType.DoubleJumpPlatform: return PlatformType.DoubleJump;
            case ReusableObjectType.DirectionSwitchPlatform: return PlatformType.DirectionSwitch;
            case ReusableObjectType.GravitySwitchPlatform: return PlatformType.GravitySwitch;
            case ReusableObjectType.WallWalkPlatform: return PlatformType.WallWalk;
            case ReusableObjectType.WaitPlatform: return PlatformType.Wait;
            case ReusableObjectType.TeleportPlatform: return PlatformType.Teleport;
            case ReusableObjectType.TrapPlatform: return PlatformType.Trap;
            case ReusableObjectType.BridgePlatform: return PlatformType.Bridge;
            case ReusableObjectType.BridgeTriggerPlatform: return PlatformType.BridgeTrigger;
            case ReusableObjectType.DoorPlatform: return PlatformType.Door;
            case ReusableObjectType.DoorTriggerPlatform: return PlatformType.DoorTrigger;
            case ReusableObjectType.TNTPlatform: return PlatformType.TNT;
            case ReusableObjectType.SpikesPlatform: return PlatformType.Spikes;
            case ReusableObjectType.SpikedBallPlatform: return PlatformType.SpikedBall;
            case ReusableObjectType.SpikedBallSmallPlatform: return PlatformType.SpikedBallSmall;
            default: return PlatformType.None;
        }
    }

    #endregion

    #region Shield and shadows

    public void ActivateShield()
    {
        if (!this.IsActive || this._isDying)
        {
            return;
        }
        this._shieldTime = Constants.ShieldTime;
        GameManager.IsShieldOn = true;
        if (this._shieldSprite != null)
        {
            this._shieldSprite.Hide(false);
            this._shieldSprite.PlayAnim("on");
        }
    }

    /// <summary>
    /// Counts the shield down and knocks away the hazards within its radius.
    /// </summary>
    private void UpdateShield(float deltaTime)
    {
        if (this._shieldTime <= 0)
        {
            return;
        }
        this._shieldTime -= deltaTime;
        if (this._shieldTime <= 0)
        {
            this.ShieldOff();
            return;
        }
        if (GameManager.ReusableObjectsFactory == null)
        {
            return;
        }
        foreach (ReusableObjectType hazard in ShieldedHazards)
        {
            // A copy: a knocked horn leaves the live list at once.
            List<IReusableObject<ReusableObjectType>> live = new List<IReusableObject<ReusableObjectType>>(GameManager.ReusableObjectsFactory.GetLiveObjects(hazard));
            foreach (IReusableObject<ReusableObjectType> item in live)
            {
                MonoBehaviour behaviour = item as MonoBehaviour;
                if (behaviour != null && behaviour.gameObject.activeInHierarchy &&
                    Vector3.Distance(behaviour.transform.position, transform.position) < Constants.ShieldRadius)
                {
                    behaviour.SendMessage("KilledByShield", transform.position);
                }
            }
        }
    }

    private void ShieldOff()
    {
        this._shieldTime = 0;
        GameManager.IsShieldOn = false;
        if (this._shieldSprite != null)
        {
            this._shieldSprite.Hide(true);
        }
    }

    private void LeaveShadow()
    {
        if (GameManager.ReusableObjectsFactory == null)
        {
            return;
        }
        Shadow shadow = (Shadow)GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.Shadow);
        shadow.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.1f);
        shadow.transform.eulerAngles = transform.eulerAngles;
        shadow.transform.localScale = transform.localScale;
        PackedSprite sprite = shadow.GetComponent<PackedSprite>();
        if (!sprite.Managed && GameManager.GamePlaySpriteManager != null)
        {
            sprite.Managed = true;
            GameManager.GamePlaySpriteManager.AddSprite(sprite);
        }
        shadow.Activate();
        shadow.SetColor(this._sprite.color);
    }

    #endregion

    #region Dying

    public void Die()
    {
        this.Die(ActionState.Die);
    }

    public void DieByCircularSaw()
    {
        this.Die(ActionState.DieByCircularSaw);
    }

    public void Smash()
    {
        this.Die(ActionState.DieBySmash);
    }

    /// <summary>
    /// The shield saves the robot from everything but a fall; otherwise it plays its end, the game
    /// holds still, and after DieTime and WaitToBack it goes back.
    /// </summary>
    public void Die(ActionState state)
    {
        if (!this.IsActive || this._isDying || this.IsClear)
        {
            return;
        }
        if (GameManager.IsShieldOn && state != ActionState.DieByFall)
        {
            return;
        }

        this._isDying = true;
        this.State = state;
        this._dieTime = DieTime + Constants.WaitToBack;
        this.ShieldOff();
        this._contacts.Clear();
        rigidbody.velocity = Vector3.zero;
        rigidbody.useGravity = false;
        collider.enabled = false;
        if (GameManager.HaveInstance)
        {
            GameManager.IsLocked = true;
        }

        switch (state)
        {
            case ActionState.DieByX1Shock:
            case ActionState.DieByX3Beam:
                this.PlayAnim("shock");
                break;
            case ActionState.DieByTNT:
            case ActionState.DieByX3Missile:
                this.PlayAnim("burn");
                break;
            case ActionState.DieByCircularSaw:
            case ActionState.DieByX2Saw:
                this.PlayAnim("cut");
                break;
            case ActionState.DieBySmash:
                this.PlayAnim("smash");
                break;
            case ActionState.DieByFall:
                break;
            default:
                this.PlayAnim("die");
                break;
        }
    }

    /// <summary>
    /// Back to the saved check point, else the stage is built again; outside the gameplay scene the
    /// scene itself starts again.
    /// </summary>
    private void GoBack()
    {
        if (!GameManager.HaveInstance)
        {
            this.IsActive = false;
            Application.LoadLevel(Application.loadedLevelName);
            return;
        }

        GameManager.IsLocked = false;
        if (GameManager.CheckPoint.HaveCheckPoint)
        {
            GameManager.CheckPoint.RestoreCheckPoint(this);
        }
        else
        {
            GameManager.LevelManager.ResetLevel();
        }
    }

    #endregion

    #region Check points

    public void SaveCheckPoint()
    {
        if (!this.IsActive || this._isDying || this.IsClear || !GameManager.HaveInstance)
        {
            return;
        }
        Vector3 velocity = this._waitToStart > 0 ? this._resumeVelocity : rigidbody.velocity;
        GameManager.CheckPoint.SaveCheckPoint(velocity, transform.position, this.Direction, this.Gravity, this.DirectionType,
            this.State, this._lastPlatform, this._lastActivePlatform, this._platformType);
    }

    /// <summary>
    /// Puts back everything a check point kept; the robot then waits WaitToStart, as at the start,
    /// before it moves on with the kept velocity.
    /// </summary>
    public void RestoreCheckpoint(Vector3 velocity, Vector3 position, Vector3 direction, Vector3 gravity, DirectionType directionType,
        ActionState actionState, GameObject lastPlatform, GameObject lastActivePlatform, PlatformType platformType)
    {
        this.ResetMotion();
        transform.position = position;
        this._direction = direction;
        this.SetGravity(gravity);
        this.DirectionType = directionType;
        this.State = actionState;
        this._lastPlatform = lastPlatform;
        this._lastActivePlatform = lastActivePlatform;
        this._platformType = platformType;
        this._speedFactor = platformType == PlatformType.Speed ? SpeedFactor : platformType == PlatformType.Brake ? BrakeFactor : 1f;
        this._canDoubleJump = platformType == PlatformType.DoubleJump;
        this._isHolding = actionState == ActionState.Hold;
        this._holdPlatform = lastPlatform;
        this._resumeVelocity = velocity;
        this.Wait();
    }

    #endregion

    #region The end

    /// <summary>
    /// Called by the Vortex when the robot reaches the hedgehog.
    /// </summary>
    public void ReachHedgehog()
    {
        if (!this.IsActive || this._isDying || this.IsClear)
        {
            return;
        }
        this.Victory();
    }

    /// <summary>
    /// Called by a boss as it goes: only a boss that has lost its lives ends the stage (a boss
    /// cleared away with the stage does not).
    /// </summary>
    public void BossVictory()
    {
        if (!this.IsActive || this._isDying || this.IsClear || !IsBossBeaten())
        {
            return;
        }
        this.Victory();
    }

    private static bool IsBossBeaten()
    {
        if (GameManager.ReusableObjectsFactory == null)
        {
            return true;
        }
        foreach (IReusableObject<ReusableObjectType> item in GameManager.ReusableObjectsFactory.GetLiveObjects(ReusableObjectType.BossX2))
        {
            if (((BossX2)item)._lives > 0)
            {
                return false;
            }
        }
        foreach (IReusableObject<ReusableObjectType> item in GameManager.ReusableObjectsFactory.GetLiveObjects(ReusableObjectType.BossX3))
        {
            if (((BossX3)item)._lives >= 0)
            {
                return false;
            }
        }
        return true;
    }

    private void Victory()
    {
        this._isClear = true;
        this.State = ActionState.Clear;
        this._isHolding = false;
        this.ShieldOff();
        rigidbody.velocity = Vector3.zero;
        rigidbody.useGravity = false;
        this.PlayAnim("win");

        GameObject vortexObject = GameObject.Find("Vortex");
        Vortex vortex = vortexObject == null ? null : vortexObject.GetComponent<Vortex>();
        if (!GameManager.HaveInstance)
        {
            if (vortex != null)
            {
                vortex.NoJailVictory();
            }
            return;
        }

        GameManager.IsLevelClear = true;
        GameManager.IsLocked = false;
        GameManager.Score.EndOfLevel();
        if (vortex != null)
        {
            if (GameManager.LevelManager.HaveJail)
            {
                vortex.Unlock();
            }
            else
            {
                vortex.NoJailVictory();
            }
        }
        if (GameManager.FX_LevelCleared != null)
        {
            GameManager.FX_LevelCleared.PlayFX();
        }
        GameManager.LevelClearScript.Show();
    }

    #endregion

    #region IReusableObject

    public void Activate()
    {
        if (this._sprite == null)
        {
            this._sprite = GetComponent<PackedSprite>();
            Transform shield = transform.FindChild("Shield");
            if (shield != null)
            {
                this._shieldSprite = shield.GetComponent<PackedSprite>();
            }
        }
        gameObject.SetActive(true);
        this.IsActive = true;
        this._isClear = false;
        this._lastPlatform = null;
        this._lastActivePlatform = null;
        this._platformType = PlatformType.None;
        this._speedFactor = 1f;
        this._canDoubleJump = false;
        this._isHolding = false;
        this._teleportArrival = null;
        this.ResetMotion();
        this.SetGravity(this._gravity);
        this._resumeVelocity = Vector3.zero;
        this.Wait();
    }

    /// <summary>
    /// Clears what a fall, a death or a jump left, keeping the place and the kept platform.
    /// </summary>
    private void ResetMotion()
    {
        this._isDying = false;
        this._contacts.Clear();
        this._leftTraps.Clear();
        this._pendingTeleport = null;
        this._jumpRequest = 0;
        this._boost = 0;
        this._airTime = 0;
        this._wasGrounded = false;
        this._anim = null;
        this.ShieldOff();
        collider.enabled = true;
    }

    /// <summary>
    /// The robot holds still for WaitToStart, and so does the rest of the game (GameManager.IsLocked).
    /// </summary>
    private void Wait()
    {
        this._waitToStart = Constants.WaitToStart;
        rigidbody.velocity = Vector3.zero;
        rigidbody.useGravity = false;
        if (GameManager.HaveInstance)
        {
            GameManager.IsLocked = true;
        }
        this.UpdateAnim(false);
    }

    public void Deactivate()
    {
        // Outside the pool (no GameManager) the robot is never put away.
        if (GameManager.HaveInstance)
        {
            this.ShieldOff();
            GameManager.IsLocked = false;
            this._contacts.Clear();
            rigidbody.velocity = Vector3.zero;
            transform.position = new Vector3(0, 0, -200);
            this.IsActive = false;
            GameManager.ReusableObjectsFactory.DownReusableObject(this);
            gameObject.SetActive(false);
        }
    }

    #endregion

    #region SERIALIZER

    public Hashtable Serialization
    {
        get
        {
            Hashtable hash = new Hashtable();
            hash["Name"] = name;
            hash["X"] = transform.position.x;
            hash["Y"] = transform.position.y;
            hash["Z"] = transform.position.z;
            hash["RotationX"] = transform.eulerAngles.x;
            hash["RotationY"] = transform.eulerAngles.y;
            hash["RotationZ"] = transform.eulerAngles.z;
            Hashtable directionHash = new Hashtable();
            directionHash["X"] = this.Direction.x;
            directionHash["Y"] = this.Direction.y;
            directionHash["Z"] = this.Direction.z;
            hash["Direction"] = directionHash;
            Hashtable gravityHash = new Hashtable();
            gravityHash["X"] = this.Gravity.x;
            gravityHash["Y"] = this.Gravity.y;
            gravityHash["Z"] = this.Gravity.z;
            hash["Gravity"] = gravityHash;
            hash["ReusableObjectType"] = (int)this.Type;
            return hash;
        }
        set
        {
            rigidbody.velocity = Vector3.zero;
            Hashtable hash = value;
            name = Convert.ToString(hash["Name"]);
            transform.position = new Vector3(Convert.ToSingle(hash["X"]), Convert.ToSingle(hash["Y"]), Convert.ToSingle(hash["Z"]));
            transform.eulerAngles = new Vector3(Convert.ToSingle(hash["RotationX"]), Convert.ToSingle(hash["RotationY"]), Convert.ToSingle(hash["RotationZ"]));
            Hashtable directionHash = (Hashtable)hash["Direction"];
            this.Direction = new Vector3(Convert.ToSingle(directionHash["X"]), Convert.ToSingle(directionHash["Y"]), Convert.ToSingle(directionHash["Z"]));
            Hashtable gravityHash = (Hashtable)hash["Gravity"];
            this.Gravity = new Vector3(Convert.ToSingle(gravityHash["X"]), Convert.ToSingle(gravityHash["Y"]), Convert.ToSingle(gravityHash["Z"]));
        }
    }

    #endregion
}
