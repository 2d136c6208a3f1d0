/*
 * Pooled platform that shows its static frame when idle and plays "active" only while an object
 * tagged "Player" touches it. Activate caches the sprite and reverts it to static. Deactivate
 * parks the platform at (0, 0, -200), hides it and passes it to the factory. Serialization saves
 * or restores its name, position and rotation.
 */
using System;
using UnityEngine;
using System.Collections;
using RalviDex.ReusableObject;

public class NeutralPlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
	private PackedSprite _sprite;
	
	// Use this for initialization
	private void Start()
	{
		// Self-activation happens only outside the "gameplay" scene.
		if (Application.loadedLevelName != "gameplay")
		{
			Activate();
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
		_sprite.RevertToStatic();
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
		get { return ReusableObjectType.NeutralPlatform; }
	}
	
	public bool IsActive { get; private set; }
	
	public void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Player")
		{
			_sprite.PlayAnim("active");
		}
	}
	
	public void OnCollisionExit(Collision collision)
	{
		if (collision.gameObject.tag == "Player")
		{
			// Leaving returns the sprite to the same static frame that Activate sets, not to a
			// named idle animation.
			_sprite.RevertToStatic();
		}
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
			// Missing keys come back as null and convert to 0 or an empty name.
			Hashtable ht = value;
			name = Convert.ToString(ht["Name"]);
			transform.position = new Vector3(Convert.ToSingle(ht["X"]), Convert.ToSingle(ht["Y"]), Convert.ToSingle(ht["Z"]));
			transform.eulerAngles = new Vector3(Convert.ToSingle(ht["RotationX"]), Convert.ToSingle(ht["RotationY"]), Convert.ToSingle(ht["RotationZ"]));
		}
	}
}
