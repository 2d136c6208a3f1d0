/*
 * Drives the boss's saw as a two-state machine stepped in FixedUpdate. Reset starts an attack in
 * which the saw traces most of an ellipse whose long axis runs from the scene's SawPoint to the
 * target. The saw then follows SawPoint until the next Reset. It kills the player only while the
 * idle animation, which Attack plays, is current.
 */
using UnityEngine;
using RalviDex.ReusableObject;

public class BossX2Saw : MonoBehaviour, IReusableObject<ReusableObjectType> {
	
	private PackedSprite _sprite;
	
	private string _myAnim;
	private float _time;
	
	private float _angle;
	
	private float _a = 20.0f;
	private float _b = 7.0f;
	
	private float _speed = 1.4f;
	
	public enum Rotation {
		CW,
		CCW
	}
	
	private enum State {
		Attack,
		Follow
	}
	
	private Vector3 _center;
	private Rotation _rotation;
	private State _myState;

	private Transform _sawPoint;
	
	/// <summary>
	/// Found by name in the whole scene and cached; Deactivate clears the cache.
	/// </summary>
	private Transform SawPoint {
		get {
			if (_sawPoint == null) {
				_sawPoint = GameObject.Find("SawPoint").transform;
			}
			return _sawPoint;
		}
	}
	
	void Start() {
		if (Application.loadedLevelName != "gameplay") {
			Activate();
		}
	}
	
	#region Updates
	
	void FixedUpdate() {
		if (IsActive) {
			switch (_myState) {
			case State.Attack:
				DoAttack();
				break;
			case State.Follow:
				DoFollow();
				break;
			}
		}
	}
	
	private void DoAttack() {
		
		PlayAnim("idle");
		
		switch (_rotation) {
		case Rotation.CW:
			_time -= Time.deltaTime * _speed;
			break;
		case Rotation.CCW:
			_time += Time.deltaTime * _speed;
			break;
		}
		
		// The attack ends after 1.8 pi radians, in either direction. At speed 1.4 that takes about
		// 4.04 seconds.
		if (Mathf.Abs(_time) > Mathf.PI * 1.8f) {
			_myState = State.Follow;
			return;
		}
		
		float x = _a * Mathf.Cos(_time);
		float y = _b * Mathf.Sin(_time);
	
		// Rotates the ellipse point by _angle and offsets it by the center; z becomes 0.
		transform.position = new Vector3(
			x	* Mathf.Cos(_angle) - 
			y	* Mathf.Sin(_angle) + 
			_center.x,
		
			x	* Mathf.Sin(_angle) + 
			y	* Mathf.Cos(_angle) +
			_center.y);
		
		transform.Rotate(new Vector3(0,0,400 * Time.deltaTime));
	}
	
	private void DoFollow() {

		Vector3 currPos = transform.position;
		Vector3 targetPos = SawPoint.position;

		Vector3 dir = (targetPos - currPos).normalized;
		// Homes at 60 units per second and snaps on when it is closer than one step.
		float amount = 6.0f * Time.deltaTime * 10f;
	
		
		if (Vector3.Distance(targetPos, currPos) > amount) {
			transform.position += dir * amount;
		} else if (transform.position != targetPos) {
			transform.position = targetPos;
		}

		transform.Rotate(new Vector3(0, 0, 400 * Time.deltaTime));
	
		PlayAnim ("off");
	}
	
	#endregion
	
	public void Reset(Vector3 target, Rotation rotation, float b, float speed) {
		_speed = speed;
		_rotation = rotation;
		_b = b;
		_time = 0;
		// A negative half-distance puts the time-0 point on SawPoint; at time pi the saw reaches
		// the target.
		_a = -(target - SawPoint.position).magnitude / 2.0f;
		// Signed angle, so a target above the SawPoint tilts the ellipse up and one below tilts it
		// down.
		_angle = Mathf.Atan2(target.y - SawPoint.position.y, target.x - SawPoint.position.x);
		_center = ( SawPoint.position + target) / 2.0f;
		_myState = State.Attack;
	}
	
	#region ReusableObject
	public ReusableObjectType Type {
		get {
			return ReusableObjectType.BossX2Saw;
		}
	}
	
	public bool IsActive {
		get;
		private set;
	}
	
	public void Activate() {
		if (_sprite == null) {
			_sprite = GetComponent<PackedSprite>();
		}
		// The saw starts in Follow, so it stays at SawPoint until the first Reset.
		_myState = State.Follow;
		gameObject.SetActive(true);
		IsActive = true;
		
		PlayAnim("idle");
	}
	
	public void Deactivate() {
		_sawPoint = null;
		gameObject.SetActive(false);
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		
		if (GameManager.ReusableObjectsFactory != null) {
			GameManager.ReusableObjectsFactory.DownReusableObject(this);
		} else {
			Destroy(gameObject);	
		}
	}
	#endregion
	
#region Collision
	private void PlayAnim (string anim) {
		if (_myAnim != anim) {
			_myAnim = anim;
			if (_sprite == null) {
				_sprite = GetComponent<PackedSprite>();
			}
			_sprite.PlayAnim(_myAnim);
		}
	}
	
	public void OnTriggerEnter(Collider other) {
		// Follow plays off, so a returning saw cannot kill.
		if (other.tag == "Player" && _myAnim == "idle") {
			
			if (GameManager.FX_X2_Haha != null) {
				GameManager.FX_X2_Haha.PlayFX();
			}
			
			other.GetComponent<Player>().Die(Player.ActionState.DieByX2Saw);
		}
	}
	
	/// <summary>
	/// A shield hit cuts an attack short and sends the saw back.
	/// </summary>
	public void KilledByShield(Vector3 dirPosition) {
		if (_myState == State.Attack) {
			_myState = State.Follow;
		}
	}
#endregion
}
