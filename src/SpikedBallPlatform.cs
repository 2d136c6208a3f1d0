/*
 * Pooled hazard whose "active" animation runs only while the player is near. On each active frame,
 * Update finds the "Player" object and skips the frame if none exists. It then measures the
 * distance, starts or stops the animation, and passes the distance to the shock-area sound when
 * the player is within 30 units. Activate starts both the sound and the animation, and Deactivate
 * stops both after handing the object to the factory.
 */
using System;
using UnityEngine;
using System.Collections;
using RalviDex.ReusableObject;

public class SpikedBallPlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
	private PackedSprite _sprite;
	private Transform _player;
	/// <summary>
	/// Tracks whether "active" is playing, so PlayAnim and StopAnim run only when the state
	/// changes.
	/// </summary>
	private bool _onAnim;
	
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
		if (IsActive)
		{
			if (_player == null)
			{
				GameObject player = GameObject.Find("Player");
				if (player == null)
				{return;}
				_player = player.transform;
			}
			
			float distance = Vector3.Distance(transform.position, _player.position);
			// The animation stops above 30 and starts below 25, and between the two the state
			// holds. At 27, a running animation keeps running and a stopped one stays stopped, so
			// the animation does not toggle back and forth at a single threshold.
			if (_onAnim && distance > 30)
			{
				_sprite.StopAnim();
				_onAnim = false;
			}
			
			if (!_onAnim && distance < 25)
			{
				_sprite.PlayAnim("active");
				_onAnim = true;
			}
			
			if (distance < 30 && GameManager.FX_ShockArea != null)
			{
				GameManager.FX_ShockArea.UpdateVolume(distance);
			}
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
		
		if (GameManager.FX_ShockArea != null)
		{
			GameManager.FX_ShockArea.PlayFX();
		}
		_sprite.Hide(false);
		_sprite.PlayAnim("active");
		// The animation starts as playing, so if the player is farther than 30 the next Update
		// stops it.
		_onAnim = true;
	}
	
	public void Deactivate()
	{
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
		gameObject.SetActive(false);
		_onAnim = false;
		_sprite.StopAnim();
		if (GameManager.FX_ShockArea != null)
		{
			GameManager.FX_ShockArea.StopFX();
		}
	}
	
	public ReusableObjectType Type
	{
		get { return ReusableObjectType.SpikedBallPlatform; }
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
