/*
 * Implements a pooled platform that shows its static sprite frame while idle and plays "active"
 * only while a Player-tagged object touches it. Activate and Deactivate bring it in and out of
 * use, and its name, position and rotation round-trip through a Hashtable.
 */
using UnityEngine;
using System.Collections;
using System;

public class WaitPlatform : MonoBehaviour, IHashtableSerializer, RalviDex.ReusableObject.IReusableObject<ReusableObjectType>
{
	private PackedSprite _sprite;
	
	public bool IsActive { get; private set; }
	
	void Start()
	{
		// Outside the "gameplay" scene the platform activates itself on Start.
		if (Application.loadedLevelName != "gameplay")
			Activate();
	}
	
	void Update()
	{
		
	}
	
	#region IReusableObject implementation
	public void Activate ()
	{
		if (_sprite == null)
			_sprite = GetComponent<PackedSprite>();
		
		gameObject.SetActive(true);
		
		IsActive = true;

		// Reverting to static on Activate clears any animation left over from a previous use.
		_sprite.RevertToStatic ();
	}
	
	public void Deactivate ()
	{
		// The platform is parked at z -200 before it goes back to the factory.
		transform.position = new Vector3 (0, 0, -200);
		
		IsActive = false;
		
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
		
		gameObject.SetActive(false);
	}
	
	public ReusableObjectType Type {
		get {
			return ReusableObjectType.WaitPlatform;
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
			// Leaving contact returns the sprite to its static frame rather than to a named idle
			// animation.
			_sprite.RevertToStatic ();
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
			
			// The type is written as an int; the setter does not restore it.
			hashtable["ReusableObjectType"] = (int) Type;
			
			return hashtable;
		}
		set {
			Hashtable hashtable = value;
			
			name = Convert.ToString( hashtable["Name"] );
			
			// A missing key reads as null, which Convert.ToSingle turns into 0.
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
		}
	}
	#endregion
}
