/*
 * Switch that opens its paired door. It finds the door by name, and ActivateTrigger opens it,
 * plays the door sound and shows the "on" animation, but only while the door's main collider is
 * still enabled. Activate and Deactivate clear the cached door, and Serialization saves or
 * restores placement.
 */
using System;
using UnityEngine;
using System.Collections;
using RalviDex.ReusableObject;

public class DoorTriggerPlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
	private PackedSprite _sprite;
	private GameObject _doorPlatform;
	
	public GameObject DoorPlatform
	{
		get
		{
			// The door is looked up by this object's name with "Trigger" removed, so
			// "DoorTrigger2" finds "Door2". The result is cached until Activate or Deactivate
			// clears it.
			if (_doorPlatform == null)
			{_doorPlatform = GameObject.Find(name.Replace("Trigger", string.Empty));}
			
			return _doorPlatform;
		}
	}
	
	// Use this for initialization
	private void Start()
	{
		if (Application.loadedLevelName != "gameplay")
		{
			Activate();
		}
	}
	
	// Update is called once per frame
	private void Update()
	{
	}
	
	public void ActivateTrigger()
	{
		// An enabled collider means the door is still closed; once Open disables it, later calls
		// do nothing.
		if (DoorPlatform.collider.enabled)
		{
			if (GameManager.FX_Door != null)
			{
				GameManager.FX_Door.PlayFX();
			}
			DoorPlatform.GetComponent<DoorPlatform>().Open();
			_sprite.PlayAnim("on");
		}
	}
	
	public void Activate()
	{
		if (_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
		}
		
		gameObject.SetActive(true);
		IsActive = true;
		// Clearing the cache makes a reused trigger look the door up again, because the
		// Serialization setter may have given it a new name.
		_doorPlatform = null;
	}
	
	public void Deactivate()
	{
		_doorPlatform = null;
		_sprite.PlayAnim("off");
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
		gameObject.SetActive(false);
	}
	
	public ReusableObjectType Type
	{
		get { return ReusableObjectType.DoorTriggerPlatform; }
	}
	
	public bool IsActive { get; private set; }
	
	public Hashtable Serialization
	{
		get
		{
			Hashtable ht = new Hashtable();
			ht["Name"] = name;
			ht["X"] = transform.position.x;
			ht["Y"] = transform.position.y;
			ht["Z"] = transform.position.z;
			ht["RotationX"] = transform.eulerAngles.x;
			ht["RotationY"] = transform.eulerAngles.y;
			ht["RotationZ"] = transform.eulerAngles.z;
			ht["ReusableObjectType"] = (int)Type;
			return ht;
		}
		set
		{
			Hashtable ht = value;
			name = Convert.ToString(ht["Name"]);
			transform.position = new Vector3(Convert.ToSingle(ht["X"]), Convert.ToSingle(ht["Y"]), Convert.ToSingle(ht["Z"]));
			transform.eulerAngles = new Vector3(Convert.ToSingle(ht["RotationX"]), Convert.ToSingle(ht["RotationY"]), Convert.ToSingle(ht["RotationZ"]));
		}
	}
}
