/*
 * A pooled trigger that closes its paired bridge: ActivateTrigger calls Close on the
 * BridgePlatform found by this object's name with Trigger removed, then plays its own on
 * animation. The trigger also carries a colour, which the Serialization setter applies to its
 * sprite and Activate reads back into MyColor for the getter to write out. Deactivate clears the
 * cached bridge, so a reused trigger pairs again under its next name.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;

public class BridgeTriggerPlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType> {
    private PackedSprite _packedSprite;
    private BridgePlatform _bridgePlatform;

    private void Start() {
        if (Application.loadedLevelName != "gameplay") {
            this.Activate();
        }
    }

    private void Update() {
    }

    public BridgePlatform BridgePlatform {
        get {
            if (this._bridgePlatform == null) {
                // The pairing is by name: a trigger named BridgeTrigger2 looks for an object named
                // Bridge2. Replace drops every occurrence of Trigger, and the result is cached
                // until Deactivate.
                this._bridgePlatform = GameObject.Find(this.name.Replace("Trigger", string.Empty)).GetComponent<BridgePlatform>();
            }
            return this._bridgePlatform;
        }
    }

    /// <summary>
    /// Relies on Activate or the Serialization setter having fetched _packedSprite first.
    /// </summary>
    public void ActivateTrigger() {
        //Bridge.
        this.BridgePlatform.Close();
        //Trigger.
        this._packedSprite.PlayAnim("on");
    }

    public void Activate() {
        this.gameObject.SetActive(true);
        this.IsActive = true;

        if (this._packedSprite == null) {
            this._packedSprite = this.GetComponent<PackedSprite>();
        }
        // MyColor is copied from the sprite at activation, so the Serialization getter writes out
        // the colour the sprite had at that moment.
        this.MyColor = this._packedSprite.color;
    }

    public void Deactivate() {
        // Clearing the cached bridge forces a fresh name lookup after reuse.
        this._bridgePlatform = null;
        this._packedSprite.PlayAnim("off");
        this.transform.position = new Vector3(0, 0, -200);
        this.IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        this.gameObject.SetActive(false);
    }

    public ReusableObjectType Type { get { return ReusableObjectType.BridgeTriggerPlatform; } }

    public Color MyColor { get; private set; }

    public bool IsActive { get; private set; }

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
            Hashtable colorTable = new Hashtable();
            colorTable["r"] = this.MyColor.r;
            colorTable["g"] = this.MyColor.g;
            colorTable["b"] = this.MyColor.b;
            colorTable["a"] = this.MyColor.a;
            // The colour is nested as its own Hashtable with r, g, b and a keys.
            obj["Color"] = colorTable;
            obj["ReusableObjectType"] = (int)this.Type;
            return obj;
        }
        set {
            Hashtable obj = value;
            this.name = Convert.ToString(obj["Name"]);
            this.transform.position = new Vector3(Convert.ToSingle(obj["X"]), Convert.ToSingle(obj["Y"]), Convert.ToSingle(obj["Z"]));
            this.transform.eulerAngles = new Vector3(Convert.ToSingle(obj["RotationX"]), Convert.ToSingle(obj["RotationY"]), Convert.ToSingle(obj["RotationZ"]));
            if (this._packedSprite == null) {
                this._packedSprite = this.GetComponent<PackedSprite>();
            }
            // The table must contain a Color entry that is a nested Hashtable with r, g, b and a.
            Hashtable colorTable = (Hashtable)obj["Color"];
            this._packedSprite.Color = new Color(Convert.ToSingle(colorTable["r"]), Convert.ToSingle(colorTable["g"]), Convert.ToSingle(colorTable["b"]), Convert.ToSingle(colorTable["a"]));
            // Calling Start here activates the trigger when outside the gameplay scene, which also
            // copies the newly applied colour into MyColor.
            this.Start();
        }
    }
}
