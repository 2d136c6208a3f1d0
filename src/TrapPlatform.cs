/*
 * Implements a pooled platform that, when Break is called, disables its collider, plays "break"
 * and falls under Physics.gravity each frame. Completion of the "break" animation deactivates it.
 * Player contact toggles the "active" and "idle" animations, and the transform is saved to and
 * loaded from a Hashtable.
 */
using UnityEngine;
using System.Collections;
using System;

public class TrapPlatform : MonoBehaviour, IHashtableSerializer, RalviDex.ReusableObject.IReusableObject<ReusableObjectType>
{
	private PackedSprite _sprite;
	private bool _isBreaking;
	/// <summary>
	/// Holds the fall velocity, which Break resets to zero and gravity grows every frame while
	/// breaking.
	/// </summary>
	private Vector3 _speed;

	public bool IsActive { get; private set; }

	void Start()
	{
		if (Application.loadedLevelName != "gameplay")
			Activate();
	}

	public void Update()
	{
		if (_isBreaking) {
			// Velocity is updated before position. With gravity of -9.81 on y and a 0.02 s frame,
			// the first step sets speed to -0.1962 and moves the platform by about -0.0039.
			_speed += Physics.gravity * Time.deltaTime;
			transform.position = transform.position + (_speed * Time.deltaTime);
		}
	}

	public void Break()
	{
		if (GameManager.FX_Trap != null)
			GameManager.FX_Trap.PlayFX ();

		// With the collider off, nothing collides with the platform while it falls.
		collider.enabled = false;
		_sprite.PlayAnim ("break");
		_isBreaking = true;
		_speed = Vector3.zero;
	}

	#region IReusableObject implementation
	public void Activate ()
	{
		// Clearing _isBreaking here and re-enabling the collider below undo Break for a reused
		// instance.
		_isBreaking = false;

		if (_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
			_sprite.SetAnimCompleteDelegate (AnimCompleteDelegate);
		}

		gameObject.SetActive(true);
		
		IsActive = true;

		_sprite.PlayAnim ("idle");

		collider.enabled = true;
	}
	
	public void Deactivate ()
	{
		transform.position = new Vector3 (0, 0, -200);
		
		IsActive = false;

		// Without a GameManager instance the object is destroyed instead of pooled. Destroy takes
		// effect at the end of the frame, so the SetActive call below still runs.
		if(GameManager.HaveInstance)
			GameManager.ReusableObjectsFactory.DownReusableObject(this);
		else
			Destroy(gameObject);
		
		gameObject.SetActive(false);
	}
	
	public ReusableObjectType Type {
		get {
			return ReusableObjectType.TrapPlatform;
		}
	}
	#endregion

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
		}
	}
	#endregion

	public void OnCollisionEnter(Collision collision)
	{
		string tagHit = collision.gameObject.tag;
		
		if (tagHit == "Player") {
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

	void AnimCompleteDelegate(SpriteBase sprite) {
		if (_sprite.GetCurAnim ().name == "break") {
			Deactivate ();
		}
	}
}
