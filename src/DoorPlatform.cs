/*
 * Pooled door that is solid while idle and, when Open is called, swaps its own collider for a
 * child object named "OpenCollider". Activate caches the sprite and that child on first use and
 * resets the door to the closed state. Deactivate undoes this and hands the object to the shared
 * factory. Serialization saves or restores the door's placement.
 */
using System;
using UnityEngine;
using System.Collections;
using RalviDex.ReusableObject;

public class DoorPlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
	private PackedSprite _sprite;
	private GameObject _openCollider;
	
	// Use this for initialization
	private void Start()
	{
		// Outside the "gameplay" scene the door activates itself; inside that scene, something
		// else must call Activate.
		if (Application.loadedLevelName != "gameplay")
		{
			Activate();
		}
	}
	
	// Update is called once per frame
	private void Update()
	{
	}
	
	public void Activate()
	{
		if (_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
		}
		
		if (_openCollider == null)
		{
			_openCollider = transform.FindChild("OpenCollider").gameObject;
		}
		
		// Resetting here means a door reused after being opened comes back closed, with its main
		// collider on again.
		_openCollider.gameObject.SetActive(false);
		gameObject.SetActive(true);
		IsActive = true;
		_sprite.PlayAnim("idle");
		collider.enabled = true;
	}
	
	public void Deactivate()
	{
		_openCollider.gameObject.SetActive(false);
		collider.enabled = false;
		_sprite.RevertToStatic();
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
		gameObject.SetActive(false);
	}
	
	public ReusableObjectType Type
	{
		get { return ReusableObjectType.DoorPlatform; }
	}
	
	public bool IsActive { get; private set; }
	
	/// <summary>
	/// Disabling the main collider also marks the door as opened, and DoorTriggerPlatform checks
	/// that flag before opening it.
	/// </summary>
	public void Open()
	{
		_sprite.PlayAnim("open");
		collider.enabled = false;
		_openCollider.gameObject.SetActive(true);
	}
	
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
