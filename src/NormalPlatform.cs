/*
 * Pooled plain platform that picks a random "idle" animation each time it is activated. Deactivate
 * parks it at (0, 0, -200) and hands it to the factory, and Serialization saves or restores its
 * name, position and rotation.
 */
using System;
using UnityEngine;
using System.Collections;
using RalviDex.ReusableObject;

public class NormalPlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
	private PackedSprite _sprite;
	
	// Use this for initialization
	private void Start()
	{
		// Outside the "gameplay" scene the platform activates itself in Start.
		if (Application.loadedLevelName != "gameplay")
		{
			Activate();
		}
	}
	
	public void Activate()
	{
		gameObject.SetActive(true);
		IsActive = true;
		
		if (_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
		}
		// The integer overload of Range excludes its upper bound, so with 3 animations the name is
		// "idle0", "idle1" or "idle2". The sprite is cached just above because this line uses it.
		_sprite.PlayAnim("idle"+UnityEngine.Random.Range(0, _sprite.animations.Length));
	}
	
	public void Deactivate()
	{
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
		gameObject.SetActive(false);
	}
	
	public ReusableObjectType Type
	{
		get { return ReusableObjectType.NormalPlatform; }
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
