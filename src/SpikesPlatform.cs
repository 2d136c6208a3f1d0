/*
 * Runs the same distance-driven hazard logic as SpikedBallSmallPlatform but reports
 * ReusableObjectType.SpikesPlatform. It animates and sets the shock-sound volume from its distance
 * to Player, and round-trips its name, position and rotation through a Hashtable.
 */
using UnityEngine;
using System.Collections;
using System;

public class SpikesPlatform : MonoBehaviour, IHashtableSerializer, RalviDex.ReusableObject.IReusableObject<ReusableObjectType>
{
	private PackedSprite _sprite;
	private Transform _player;
	private bool _onAnim;
	
	public bool IsActive { get; private set; }
	
	void Start()
	{
		if (Application.loadedLevelName != "gameplay")
			Activate();
	}
	
	void Update()
	{
		if (IsActive)
		{
			// Until an object named Player exists, Update returns before any distance check. Once
			// found, the transform is reused every frame.
			if (_player == null) {
				GameObject player = GameObject.Find ("Player");
				
				if (player == null)
					return;
				_player = player.transform;
			}
			
			float dist = Vector3.Distance (transform.position, _player.position);
			
			// Hysteresis example: at a distance of 31 a playing animation stops, and it restarts
			// only once the distance drops to 24, not at 29.
			if (_onAnim && dist > 30) {
				_sprite.StopAnim ();
				_onAnim = false;
			}
			
			if (!_onAnim && dist < 25) {
				_sprite.PlayAnim ("active");
				_onAnim = true;
			}

			if(dist < 30 && GameManager.FX_ShockArea != null)
				GameManager.FX_ShockArea.UpdateVolume(dist);
		}
	}
	
	#region IReusableObject implementation
	public void Activate ()
	{
		// The sprite is fetched on the first Activate and reused on every later activation of this
		// pooled instance.
		if (_sprite == null)
			_sprite = GetComponent<PackedSprite>();
		
		gameObject.SetActive(true);
		
		IsActive = true;

		// The shared FX_ShockArea is started here and stopped in Deactivate; each call is skipped
		// while it is null.
		if (GameManager.FX_ShockArea != null)
			GameManager.FX_ShockArea.PlayFX ();
		
		_sprite.Hide (false);
		_sprite.PlayAnim ("active");
		_onAnim = true;
	}
	
	public void Deactivate ()
	{
		transform.position = new Vector3 (0, 0, -200);
		
		IsActive = false;

		GameManager.ReusableObjectsFactory.DownReusableObject(this);
		
		gameObject.SetActive(false);
		
		_onAnim = false;
		_sprite.StopAnim ();

		if (GameManager.FX_ShockArea != null)
			GameManager.FX_ShockArea.StopFX ();
	}
	
	public ReusableObjectType Type {
		get {
			return ReusableObjectType.SpikesPlatform;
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
			
			// The type is stored as its int value; the setter below does not read it back, since
			// the class fixes its own Type.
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
