/*
 * A pooled platform that mirrors itself horizontally to match the player's facing, and swaps its
 * sprite animation while the player touches it. Each frame while it is active, Update compares the
 * gravity direction, the player's x direction and the platform's quarter-turn rotation with cached
 * copies, and only when one of them changes does UpdateAnim rewrite the x scale. Activate and
 * Deactivate move the object in and out of the reusable-object pool, and Serialization turns name,
 * position and rotation into a Hashtable and back.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;

public class BoostPlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType> {
    private PackedSprite _sprite;
    /// <summary>
    /// The last gravity, player x direction and rotation step seen by Update; UpdateAnim reads
    /// these cached copies rather than the live values.
    /// </summary>
    private DirectionType _tempGravityDirection;
    private Player _player;
    private float _direction;
    private int _angle;

    private void Start() {
        // Outside the scene named gameplay the platform activates itself on start; in that scene
        // it stays inactive until Activate is called from elsewhere.
        if (Application.loadedLevelName != "gameplay") {
            this.Activate();
        }
    }

    private void Update() {
        if (this.IsActive) {
            // Rotation about z in quarter turns: z / 90 is rounded to the nearest integer, then %
            // 4 folds a full turn back to 0. So z = 270 gives 3, while z = 359 gives 3.99, which
            // rounds to 4 and becomes 0.
            int angle = Convert.ToInt32(transform.eulerAngles.z / 90) % 4;
            if (this._player == null) {
                // The player is looked up by object name once and cached, so an object named
                // Player with a Player component must exist while the platform is active.
                this._player = GameObject.Find("Player").GetComponent<Player>();
            }
            // The scale is recomputed only when gravity, player direction or rotation step differs
            // from the cached copy, so UpdateAnim does not run every frame.
            if (this._tempGravityDirection != GameManager.GravityDirection || this._direction != this._player.Direction.x || this._angle != angle) {
                this._tempGravityDirection = GameManager.GravityDirection;
                this._direction = this._player.Direction.x;
                this._angle = angle;
                this.UpdateAnim();
            }
        }
    }

    private void UpdateAnim() {
        // With gravity Up or Down only rotation steps 0 and 2 set the scale; with Left or Right
        // only steps 1 and 3 do, and the other steps leave it as it was. For example gravity Down,
        // z = 180 (step 2) and player direction x = 1 give an x scale of -1.
        switch (this._tempGravityDirection) {
            case DirectionType.Down:
                switch (this._angle) {
                    case 0:
                        this.transform.localScale = new Vector3(this._direction, 1, 1);
                        break;
                    case 1:
                        break;
                    case 2:
                        this.transform.localScale = new Vector3(-this._direction, 1, 1);
                        break;
                    case 3:
                        break;
                }
                break;
            case DirectionType.Up:
                switch (this._angle) {
                    case 0:
                        this.transform.localScale = new Vector3(this._direction, 1, 1);
                        break;
                    case 1:
                        break;
                    case 2:
                        this.transform.localScale = new Vector3(-this._direction, 1, 1);
                        break;
                    case 3:
                        break;
                }
                break;
            case DirectionType.Left:
                switch (this._angle) {
                    case 0:
                        break;
                    case 1:
                        this.transform.localScale = new Vector3(this._direction, 1, 1);
                        break;
                    case 2:
                        break;
                    case 3:
                        this.transform.localScale = new Vector3(-this._direction, 1, 1);
                        break;
                }
                break;
            case DirectionType.Right:
                switch (this._angle) {
                    case 0:
                        break;
                    case 1:
                        this.transform.localScale = new Vector3(this._direction, 1, 1);
                        break;
                    case 2:
                        break;
                    case 3:
                        this.transform.localScale = new Vector3(-this._direction, 1, 1);
                        break;
                }
                break;
        }
    }

    public void Activate() {
        if (this._sprite == null) {
            this._sprite = this.GetComponent<PackedSprite>();
        }

        this.gameObject.SetActive(true);
        this.IsActive = true;
        this._sprite.PlayAnim("idle");
    }

    public void Deactivate() {
        // The pooled copy is parked at z = -200, flagged inactive and handed to the factory, and
        // only then is the GameObject disabled.
        this.transform.position = new Vector3(0, 0, -200);
        this.IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        this.gameObject.SetActive(false);
    }

    public ReusableObjectType Type { get { return ReusableObjectType.BoostPlatform; } }

    public bool IsActive { get; private set; }

    /// <summary>
    /// Only objects tagged Player change the animation: contact plays active and leaving contact
    /// goes back to idle.
    /// </summary>
    public void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.tag == "Player") {
            this._sprite.PlayAnim("active");
        }
    }

    public void OnCollisionExit(Collision collision) {
        if (collision.gameObject.tag == "Player") {
            this._sprite.PlayAnim("idle");
        }
    }

    public Hashtable Serialization {
        get {
            Hashtable obj = new Hashtable();
            obj["Name"] = this.name;
            obj["X"] = this.transform.position.x;
            obj["Y"] = this.transform.position.y;
            obj["Z"] = this.transform.position.z;
            obj["RotationX"] = this.transform.eulerAngles.x;
            obj["RotationY"] = this.transform.eulerAngles.y;
            obj["RotationZ"] = this.transform.eulerAngles.z;
            // The type is stored as its integer value.
            obj["ReusableObjectType"] = (int)this.Type;
            return obj;
        }
        set {
            Hashtable obj = value;
            // The setter restores name, position and rotation only and does not read the type
            // entry. A missing key reads as null, which Convert.ToSingle turns into 0.
            this.name = Convert.ToString(obj["Name"]);
            this.transform.position = new Vector3(Convert.ToSingle(obj["X"]), Convert.ToSingle(obj["Y"]), Convert.ToSingle(obj["Z"]));
            this.transform.eulerAngles = new Vector3(Convert.ToSingle(obj["RotationX"]), Convert.ToSingle(obj["RotationY"]), Convert.ToSingle(obj["RotationZ"]));
        }
    }
}
