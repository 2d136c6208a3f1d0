/*
 * A pooled bridge that starts open, with two side colliders active, and is closed once by Close.
 * Close turns those colliders off, enables the bridge's own collider and plays the on animation.
 * Activate resets the bridge to the open state each time it is taken from the pool, and Deactivate
 * turns its own collider off before returning it. Serialization stores name, position and rotation
 * in a Hashtable.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;

public class BridgePlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType> {
    private PackedSprite _sprite;
    private GameObject _leftCollider;
    private GameObject _rightCollider;
    private bool _isClosed;

    private void Start() {
        if (Application.loadedLevelName != "gameplay") {
            this.Activate();
        }
    }

    private void Update() {
    }

    public void Activate() {
        if (this._sprite == null) {
            this._sprite = this.GetComponent<PackedSprite>();
        }

        if (this._leftCollider == null) {
            // The children named LeftCollider and RightCollider are found once and cached; if
            // either child is absent, FindChild returns null and reading gameObject throws.
            this._leftCollider = this.transform.FindChild("LeftCollider").gameObject;
        }
        if (this._rightCollider == null) {
            this._rightCollider = this.transform.FindChild("RightCollider").gameObject;
        }
        // Activate does not touch the bridge's own collider, so after a Deactivate it stays
        // disabled until Close enables it.
        this._leftCollider.SetActive(true);
        this._rightCollider.SetActive(true);

        this.gameObject.SetActive(true);
        this.IsActive = true;
        this._sprite.PlayAnim("off");
        this._isClosed = false;
    }

    public void Deactivate() {
        this.collider.enabled = false;
        this.GetComponent<PackedSprite>().PlayAnim("off");
        this.transform.position = new Vector3(0, 0, -200);
        this.IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        this.gameObject.SetActive(false);
    }

    public ReusableObjectType Type { get { return ReusableObjectType.BridgePlatform; } }

    public bool IsActive { get; private set; }

    public void Close() {
        // _isClosed makes Close take effect once per activation; later calls do nothing until
        // Activate clears the flag.
        if (!this._isClosed) {
            // The sound effect is optional and is skipped when GameManager has none.
            if (GameManager.FX_Bridge != null) {
                GameManager.FX_Bridge.PlayFX();
            }
            this._leftCollider.SetActive(false);
            this._rightCollider.SetActive(false);
            this.collider.enabled = true;
            this._sprite.PlayAnim("on");
            this._isClosed = true;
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
            this.name = Convert.ToString(obj["Name"]);
            this.transform.position = new Vector3(Convert.ToSingle(obj["X"]), Convert.ToSingle(obj["Y"]), Convert.ToSingle(obj["Z"]));
            this.transform.eulerAngles = new Vector3(Convert.ToSingle(obj["RotationX"]), Convert.ToSingle(obj["RotationY"]), Convert.ToSingle(obj["RotationZ"]));
        }
    }
}
