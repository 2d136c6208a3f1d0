/*
 * Pooled platform whose idle animation points in one of four directions, chosen from the current
 * gravity direction and the platform's z rotation. Update chooses it again whenever
 * GameManager.GravityDirection changes, and Activate chooses it once after caching the sprite. On
 * contact with an object tagged "Player" it removes the "idle_" prefix to play the matching action
 * animation, and on exit it adds the prefix back.
 */
using System;
using UnityEngine;
using System.Collections;
using RalviDex.ReusableObject;

public class JumpPlatform : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
	/// <summary>
	/// Gravity direction the animation was last chosen for; Update compares against it so the work
	/// is redone only on a change.
	/// </summary>
	private DirectionType _tempGravityDirection;
	private PackedSprite _sprite;
	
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
			// Rotation is read only here and in Activate, so turning the platform while it is
			// active does not change the animation until gravity changes.
			if (_tempGravityDirection != GameManager.GravityDirection)
			{
				_tempGravityDirection = GameManager.GravityDirection;
				UpdateAnim();
			}
		}
	}
	
	private void UpdateAnim()
	{
		// Rotation snapped to quarter turns: z 270 gives 3, and z 359.9 rounds to 4, which % 4
		// folds back to 0.
		int angle = Convert.ToInt32(transform.eulerAngles.z / 90) % 4;
		// Each gravity table rotates the same four names: under Down, angle 0 gives "idle_up",
		// while under Up the same angle gives "idle_down".
		switch (_tempGravityDirection)
		{
		case DirectionType.Down:
			switch (angle)
			{
			case 0:
				_sprite.PlayAnim("idle_up");
				break;
			case 1:
				_sprite.PlayAnim("idle_right");
				break;
			case 2:
				_sprite.PlayAnim("idle_down");
				break;
			case 3:
				_sprite.PlayAnim("idle_left");
				break;
			}
			break;
		case DirectionType.Up:
			switch (angle)
			{
			case 0:
				_sprite.PlayAnim("idle_down");
				break;
			case 1:
				_sprite.PlayAnim("idle_left");
				break;
			case 2:
				_sprite.PlayAnim("idle_up");
				break;
			case 3:
				_sprite.PlayAnim("idle_right");
				break;
			}
			break;
		case DirectionType.Left:
			switch (angle)
			{
			case 0:
				_sprite.PlayAnim("idle_right");
				break;
			case 1:
				_sprite.PlayAnim("idle_down");
				break;
			case 2:
				_sprite.PlayAnim("idle_left");
				break;
			case 3:
				_sprite.PlayAnim("idle_up");
				break;
			}
			break;
		case DirectionType.Right:
			switch (angle)
			{
			case 0:
				_sprite.PlayAnim("idle_left");
				break;
			case 1:
				_sprite.PlayAnim("idle_up");
				break;
			case 2:
				_sprite.PlayAnim("idle_right");
				break;
			case 3:
				_sprite.PlayAnim("idle_down");
				break;
			}
			break;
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
		// The sprite must be cached above before this call, because UpdateAnim plays animations on
		// it.
		UpdateAnim();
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
		get { return ReusableObjectType.JumpPlatform; }
	}
	
	public bool IsActive { get; private set; }
	
	public void OnCollisionEnter(Collision collision)
	{
		switch (collision.gameObject.tag)
		{
		case "Player":
			if (_sprite != null && _sprite.GetCurAnim() != null)
			{
				// For example, "idle_left" becomes "left".
				_sprite.PlayAnim(_sprite.GetCurAnim().name.Replace("idle_", string.Empty));
			}
			break;
		}
	}
	
	public void OnCollisionExit(Collision collision)
	{
		switch (collision.gameObject.tag)
		{
		case "Player":
			if (_sprite.GetCurAnim() != null)
			{
				string str = _sprite.GetCurAnim().name;
				// The prefix is added only when it is missing, so an animation still named
				// "idle_..." is replayed unchanged.
				str = str.Contains("idle") ? str : "idle_" + str;
				_sprite.PlayAnim(str);
			}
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
