/*
 * Implements a pooled teleporter that pairs with another object, found by the name in
 * _otherTeleportPlatformName, and computes where a player lands there. It switches between the
 * "idle" and "active" animations as Player contact starts and ends. It also stores the partner's
 * name alongside its own transform in the Hashtable.
 */
using UnityEngine;
using System.Collections;
using System;

public class TeleportPlatform : MonoBehaviour, IHashtableSerializer, RalviDex.ReusableObject.IReusableObject<ReusableObjectType>
{
	/// <summary>
	/// This must match the GameObject name of the partner platform. GameObject.Find uses it, and it
	/// is saved under "OtherTeleportPlatformName".
	/// </summary>
	public string _otherTeleportPlatformName;

	private PackedSprite _sprite;
	private GameObject _otherPlatform;
	
	public bool IsActive { get; private set; }
	
	void Start()
	{
		if (Application.loadedLevelName != "gameplay")
			Activate();
	}
	
	void Update()
	{
		
	}

	public Vector3 TeleportPosition(Transform player)
	{
		if (_otherPlatform == null)
			_otherPlatform = GameObject.Find (_otherTeleportPlatformName);

		// The player's offset from this platform is kept. For example, with this platform at
		// (10,0,0), the partner at (50,5,0) and the player at (12,1,0), the result is (52,6,0).
		return _otherPlatform.transform.position + (player.position - transform.position);
	}
	
	#region IReusableObject implementation
	public void Activate ()
	{
		if (_sprite == null)
			_sprite = GetComponent<PackedSprite>();
		
		if (_otherPlatform == null)
			_otherPlatform = GameObject.Find(_otherTeleportPlatformName);

		gameObject.SetActive(true);
		
		IsActive = true;

		_sprite.PlayAnim ("idle");
	}
	
	public void Deactivate ()
	{
		// Clearing the cached partner makes a reused instance look it up again by whatever name it
		// is given next.
		_otherPlatform = null;

		transform.position = new Vector3 (0, 0, -200);
		
		IsActive = false;
		
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
		
		gameObject.SetActive(false);
	}
	
	public ReusableObjectType Type {
		get {
			return ReusableObjectType.TeleportPlatform;
		}
	}
	#endregion

	public void OnCollisionEnter(Collision collision)
	{
		string tagHit = collision.gameObject.tag;

		if (tagHit == "Player") 
		{
			_sprite.PlayAnim("active");
		}
	}

	public void OnCollisionExit(Collision collision)
	{
		string tagHit = collision.gameObject.tag;

		if(tagHit == "Player")
		{
			_sprite.PlayAnim ("idle");
		}
	}

	#region IHashtableSerializer implementation
	public Hashtable Serialization {
		get {
			Hashtable hashtable = new Hashtable();
			
			hashtable["Name"] = name;
			
			hashtable["X"] = transform.position.x;
			hashtable["Y"] = transform.position.y;
			hashtable["Z"] = transform.position.z;
			
			hashtable["RotationX"] = transform.eulerAngles.x;
			hashtable["RotationY"] = transform.eulerAngles.y;
			hashtable["RotationZ"] = transform.eulerAngles.z;
			
			hashtable["ReusableObjectType"] = (int) Type;

			hashtable["OtherTeleportPlatformName"] = _otherTeleportPlatformName;
			
			return hashtable;
		}
		set {
			Hashtable hashtable = value;
			
			name = Convert.ToString( hashtable["Name"] );
			
			transform.position = new Vector3(
				Convert.ToSingle( hashtable["X"] ),
				Convert.ToSingle( hashtable["Y"] ),
				Convert.ToSingle( hashtable["Z"] )
				);
			
			transform.eulerAngles = new Vector3(
				Convert.ToSingle( hashtable["RotationX"] ),
				Convert.ToSingle( hashtable["RotationY"] ),
				Convert.ToSingle( hashtable["RotationZ"] )
				);

			if(_sprite == null)
				_sprite = GetComponent<PackedSprite>();
			
			_otherTeleportPlatformName = Convert.ToString( hashtable["OtherTeleportPlatformName"] );
			
			// Calling Start after loading lets an instance outside the "gameplay" scene activate
			// at once, so Activate looks up the partner by the name just read.
			Start();
		}
	}
	#endregion
}
