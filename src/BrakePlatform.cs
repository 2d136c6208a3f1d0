/*
 * A pooled platform that plays an idle animation and switches to an active one while a
 * Player-tagged object is in contact. Activate and Deactivate move it in and out of the
 * reusable-object pool, and Serialization saves and restores its name, position and rotation
 * through a Hashtable.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;

public class BrakePlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType> {
    private PackedSprite _sprite;

    private void Start() {
        // Outside the gameplay scene the platform activates itself; inside it, activation is left
        // to whoever takes it from the pool.
        if (Application.loadedLevelName != "gameplay") {
            this.Activate();
        }
    }

    private void Update() {
    }

    public void Activate() {
        if (this._sprite == null) {
            // The sprite is looked up once, on first activation; the collision handlers use it, so
            // they rely on Activate having run.
            this._sprite = this.GetComponent<PackedSprite>();
        }

        this.gameObject.SetActive(true);
        this.IsActive = true;
        this._sprite.PlayAnim("idle");
    }

    public void Deactivate() {
        // The object is parked at z = -200, flagged inactive and handed back to the factory before
        // it is disabled.
        this.transform.position = new Vector3(0, 0, -200);
        this.IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        this.gameObject.SetActive(false);
    }

    public ReusableObjectType Type { get { return ReusableObjectType.BrakePlatform; } }

    public bool IsActive { get; private set; }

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
            obj["ReusableObjectType"] = (int)this.Type;
            return obj;
        }
        set {
            Hashtable obj = value;
            // Only name, position and rotation are read back; the stored type value is not used
            // here.
            this.name = Convert.ToString(obj["Name"]);
            this.transform.position = new Vector3(Convert.ToSingle(obj["X"]), Convert.ToSingle(obj["Y"]), Convert.ToSingle(obj["Z"]));
            this.transform.eulerAngles = new Vector3(Convert.ToSingle(obj["RotationX"]), Convert.ToSingle(obj["RotationY"]), Convert.ToSingle(obj["RotationZ"]));
        }
    }
}
