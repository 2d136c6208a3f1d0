/*
 * A pooled platform that shows its static frame when idle and plays active while a Player-tagged
 * object touches it. Activate and Deactivate move it in and out of the reusable-object pool, and
 * Serialization carries name, position and rotation through a Hashtable.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;

public class DirectionSwitchPlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType> {
    private PackedSprite _sprite;

    private void Start() {
        if (Application.loadedLevelName != "gameplay") {
            this.Activate();
        }
    }

    private void Update() {
    }

    public void Activate() {
        if (this._sprite == null) {
            // The sprite is fetched on first activation and reused afterwards; the collision
            // handlers depend on it being set.
            this._sprite = this.GetComponent<PackedSprite>();
        }

        this.gameObject.SetActive(true);
        this.IsActive = true;
        // The idle look is the sprite's static frame, here and when the player leaves, rather than
        // a named animation.
        this._sprite.RevertToStatic();
    }

    public void Deactivate() {
        // The object is parked at z = -200, marked inactive and returned to the factory before it
        // is disabled.
        this.transform.position = new Vector3(0, 0, -200);
        this.IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        this.gameObject.SetActive(false);
    }

    public ReusableObjectType Type { get { return ReusableObjectType.DirectionSwitchPlatform; } }

    public bool IsActive { get; private set; }

    public void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.tag == "Player") {
            this._sprite.PlayAnim("active");
        }
    }

    public void OnCollisionExit(Collision collision) {
        if (collision.gameObject.tag == "Player") {
            this._sprite.RevertToStatic();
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
            obj["ReusableObjectType"] = (int)this.Type;
            return obj;
        }
        set {
            Hashtable obj = value;
            // The setter restores name, position and rotation; a missing coordinate key converts
            // to 0.
            this.name = Convert.ToString(obj["Name"]);
            this.transform.position = new Vector3(Convert.ToSingle(obj["X"]), Convert.ToSingle(obj["Y"]), Convert.ToSingle(obj["Z"]));
            this.transform.eulerAngles = new Vector3(Convert.ToSingle(obj["RotationX"]), Convert.ToSingle(obj["RotationY"]), Convert.ToSingle(obj["RotationZ"]));
        }
    }
}
