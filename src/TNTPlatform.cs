/*
 * Implements a pooled explosive. The first contact by a Player- or BossX3-tagged object starts the
 * timer sound and the "active" animation. When that animation completes, ExplodeNow plays
 * "explode" and the explosion sound, then kills the player or damages the boss if one is still in
 * contact. When "explode" completes, the object deactivates. _inExplosion blocks re-triggering
 * until the next Activate.
 */
using UnityEngine;
using System.Collections;
using System;

public class TNTPlatform : MonoBehaviour, IHashtableSerializer, RalviDex.ReusableObject.IReusableObject<ReusableObjectType>
{
	private PackedSprite _sprite;
	/// <summary>
	/// These flags are set on collision enter and cleared on exit; ExplodeNow reads them to decide
	/// who is hit.
	/// </summary>
	private bool _playerInside;
	private bool _bossX3Inside;
	private bool _inExplosion;

	/// <summary>
	/// Holds the last animation requested through PlayAnim, so a repeated request for the same name
	/// does not restart it.
	/// </summary>
	private string _myAnim;

	public bool IsActive { get; private set; }

	void Start()
	{
		if (Application.loadedLevelName != "gameplay")
			Activate();
	}

	void Update()
	{

	}
	
	public void OnCollisionEnter(Collision collision)
	{
		string tagHit = collision.gameObject.tag;
		
		if (tagHit == "Player") {
			// Contact is recorded even during the countdown, so a player who steps back on before
			// the fuse ends is still caught.
			_playerInside = true;

			if(_inExplosion)
				return;

			// Play Timer Sound
			if(GameManager.FX_TNT_Timer != null)
				GameManager.FX_TNT_Timer.PlayFX();

			// Play anim timed explosion
			PlayAnim ("active");

			_inExplosion = true;
		}
		else if(tagHit == "BossX3")
		{
			_bossX3Inside = true;

			if(_inExplosion)
				return;

			// Play Timer Sound
			if(GameManager.FX_TNT_Timer != null)
				GameManager.FX_TNT_Timer.PlayFX();
			
			// Play anim timed explosion
			PlayAnim ("active");

			_inExplosion = true;
		}
	}

	public void OnCollisionExit(Collision collision)
	{
		string tagHit = collision.gameObject.tag;
		
		if(tagHit == "Player")
		{
			_playerInside = false;
		}
		else if(tagHit == "BossX3") _bossX3Inside = false;
	}

	void AnimComplete(SpriteBase sprite) 
	{
		// Completion of "active" means the fuse has run out; completion of "explode" ends the
		// cycle.
		if (_sprite.GetCurAnim ().name == "active") 
		{
			// Explode
			ExplodeNow();
		}
		else if(_sprite.GetCurAnim ().name == "explode") 
		{
			Deactivate ();
		}
	}

	void PlayAnim(string anim)
	{
		// Activate requests "idle", which differs from the "explode" left in _myAnim by the last
		// cycle, so a reused TNT does play idle again.
		if (_myAnim != anim) 
		{
			_myAnim = anim;
			_sprite.PlayAnim (_myAnim);
		}
	}
	
	#region IReusableObject implementation
	public void Activate()
	{
		if (_sprite == null) 
		{
			_sprite = GetComponent<PackedSprite> ();
			// The completion delegate is registered only when the sprite is first fetched, so it
			// is attached once per component.
			_sprite.SetAnimCompleteDelegate(AnimComplete);
		}

		gameObject.SetActive(true);
		IsActive = true;
		
		PlayAnim ("idle");
		
		// Clearing all three flags re-arms the trigger for a reused instance.
		_playerInside = false;
		_bossX3Inside = false;
		_inExplosion = false;
	}

	public void Deactivate()
	{
		transform.position = new Vector3 (0, 0, -200);
		
		IsActive = false;
		
		if(GameManager.ReusableObjectsFactory != null) // Null when this object is subposed to be reusable, but it is editable (from gameplay to main menu we have an order problem)
			GameManager.ReusableObjectsFactory.DownReusableObject(this);
		
		gameObject.SetActive(false);
	}

	public ReusableObjectType Type {
		get {
			return ReusableObjectType.TNTPlatform;
		}
	}
	#endregion

	public void ExplodeNow()
	{
		if(GameManager.FX_TNT_Timer != null && GameManager.FX_TNT_Timer.IsPlaying)
			GameManager.FX_TNT_Timer.StopFX ();
		
		// Play anim explode
		PlayAnim ("explode");
		
		// Play Explosion Sound
		if(GameManager.FX_TNT_Explosion != null)
			GameManager.FX_TNT_Explosion.PlayFX();

		// Check if the player is closed
		if (_playerInside) 
		{
			GameObject.Find("Player").GetComponent<Player>().Die(Player.ActionState.DieByTNT);
		}
		else if (_bossX3Inside) 
		{
			// Any exception from finding or damaging the boss is logged to the console instead of
			// propagating.
			try
			{
				if(GameObject.Find("BossX3") != null)
					GameObject.Find("BossX3").GetComponent<BossX3>().Damage();
			}
			catch(Exception e)
			{
				Debug.Log(e.ToString());
			}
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
}
