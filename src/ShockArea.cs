/*
 * A reusable shock area that can be enabled with its DefaultFX sound, disabled and handed back to
 * the factory, and saved to or restored from a Hashtable of name, position and rotation. Outside
 * the scene named gameplay it activates itself in Start; in that scene activation is left to
 * callers, and it deactivates on its own once the level is cleared.
 */
using System.Collections;
using UnityEngine;
using RalviDex.ReusableObject;

public class ShockArea : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
    private DefaultFX _defaultFx;

    private void Start()
    {
        if (Application.loadedLevelName != "gameplay")
            Activate();
    }

    private void Update()
    {
        if (IsActive && GameManager.IsLevelClear)
            Deactivate();
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        IsActive = true;
        if (_defaultFx == null)
            _defaultFx = GetComponent<DefaultFX>();
        _defaultFx.PlayFX();
    }

    public void Deactivate()
    {
        // Relies on Activate having run first, since _defaultFx is cached there.
        _defaultFx.StopFX();
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.SetActive(false);
    }

    public ReusableObjectType Type
    {
        get
        {
            return ReusableObjectType.ShockArea;
        }
    }

    public bool IsActive
    {
        get;

        private set;
    }

    public Hashtable Serialization
    {
        get
        {
            Hashtable serialization = new Hashtable();
            serialization["Name"] = name;
            serialization["X"] = transform.position.x;
            serialization["Y"] = transform.position.y;
            serialization["Z"] = transform.position.z;
            serialization["RotationX"] = transform.eulerAngles.x;
            serialization["RotationY"] = transform.eulerAngles.y;
            serialization["RotationZ"] = transform.eulerAngles.z;
            // The type is stored as its integer value; the setter does not read it back.
            serialization["ReusableObjectType"] = (int)Type;
            return serialization;
        }
        set
        {
            Hashtable serialization = value;
            name = System.Convert.ToString(serialization["Name"]);
            // Convert.ToSingle accepts the boxed floats the getter writes as well as other numeric
            // or string values.
            transform.position = new Vector3(System.Convert.ToSingle(serialization["X"]), System.Convert.ToSingle(serialization["Y"]), System.Convert.ToSingle(serialization["Z"]));
            transform.eulerAngles = new Vector3(System.Convert.ToSingle(serialization["RotationX"]), System.Convert.ToSingle(serialization["RotationY"]), System.Convert.ToSingle(serialization["RotationZ"]));
        }
    }
}
