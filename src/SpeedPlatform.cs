/*
 * Pooled platform that mirrors itself horizontally to follow the player's facing. On each active
 * frame, Update finds the "Player" object once, snaps its own z rotation to a quarter turn, and
 * calls UpdateAnim only when gravity, the player's Direction.x or that angle has changed.
 * UpdateAnim sets the x scale to the player's direction or its negative, depending on how the
 * platform lies relative to gravity. Contact with an object tagged "Player" switches the animation
 * between "active" and "idle".
 */
using System;
using UnityEngine;
using System.Collections;
using RalviDex.ReusableObject;

public class SpeedPlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
	private DirectionType _tempGravityDirection;
	private PackedSprite _sprite;
	private Player _player;
	
	/// <summary>
	/// The player's Direction.x and the snapped angle from the last UpdateAnim call. Both start at
	/// 0, so any nonzero Direction.x triggers an update on the first active frame.
	/// </summary>
	private float _direction;
	private int _angle;
	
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
				_player = GameObject.Find("Player").GetComponent<Player>();
			}
			
			// Snapped the same way on every frame: z 180 gives 2, and z 359.9 rounds to 4, which
			// wraps to 0.
			int angle = Convert.ToInt32(transform.eulerAngles.z / 90) % 4;
			if (_tempGravityDirection != GameManager.GravityDirection || _direction != _player.Direction.x || _angle != angle)
			{
				_tempGravityDirection = GameManager.GravityDirection;
				_direction = _player.Direction.x;
				_angle = angle;
				UpdateAnim();
			}
		}
	}
	
	private void UpdateAnim()
	{
		switch (_tempGravityDirection)
		{
		case DirectionType.Down:
			// Under vertical gravity only angles 0 and 2 flip the platform: with direction 1,
			// angle 0 gives x scale 1 and angle 2 gives -1, while angles 1 and 3 keep the previous
			// scale.
			switch (_angle)
			{
			case 0:
				// Setting localScale this way also forces the y and z scale to 1.
				transform.localScale = new Vector3(_direction, 1, 1);
				break;
			case 1:
				break;
			case 2:
				transform.localScale = new Vector3(-_direction, 1, 1);
				break;
			case 3:
				break;
			}
			break;
		case DirectionType.Up:
			switch (_angle)
			{
			case 0:
				transform.localScale = new Vector3(_direction, 1, 1);
				break;
			case 1:
				break;
			case 2:
				transform.localScale = new Vector3(-_direction, 1, 1);
				break;
			case 3:
				break;
			}
			break;
		case DirectionType.Left:
			// Under sideways gravity the roles swap: angles 1 and 3 set the scale, and angles 0
			// and 2 leave it unchanged.
			switch (_angle)
			{
			case 0:
				break;
			case 1:
				transform.localScale = new Vector3(_direction, 1, 1);
				break;
			case 2:
				break;
			case 3:
				transform.localScale = new Vector3(-_direction, 1, 1);
				break;
			}
			break;
		case DirectionType.Right:
			switch (_angle)
			{
			case 0:
				break;
			case 1:
				transform.localScale = new Vector3(_direction, 1, 1);
				break;
			case 2:
				break;
			case 3:
				transform.localScale = new Vector3(-_direction, 1, 1);
				break;
			}
			break;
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
		_sprite.PlayAnim("idle");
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
		get { return ReusableObjectType.SpeedPlatform; }
	}
	
	public bool IsActive { get; private set; }
	
	public void OnCollisionEnter(Collision collision)
	{
		switch (collision.gameObject.tag)
		{
		case "Player":
			_sprite.PlayAnim("active");
			break;
		}
	}
	
	public void OnCollisionExit(Collision collision)
	{
		switch (collision.gameObject.tag)
		{
		case "Player":
			_sprite.PlayAnim("idle");
			break;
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
			Hashtable ht = value;
			name = Convert.ToString(ht["Name"]);
			transform.position = new Vector3(Convert.ToSingle(ht["X"]), Convert.ToSingle(ht["Y"]), Convert.ToSingle(ht["Z"]));
			transform.eulerAngles = new Vector3(Convert.ToSingle(ht["RotationX"]), Convert.ToSingle(ht["RotationY"]), Convert.ToSingle(ht["RotationZ"]));
		}
	}
}
