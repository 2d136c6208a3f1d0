/*
 * Runs a boss that cycles through three looping lists of configured states: walk targets it moves
 * toward, shoot steps that may fire a horn, and saw steps that launch a saw. Each list keeps its
 * own index. Advancing an index also moves that list's trigger object, and for shoot and saw its
 * target object, to the next state's configured position. The helpers come from the reusable
 * object factory when one exists and from scene lookup otherwise, chosen by _inGame, so Activate
 * must set that flag before any helper is read. Each player contact costs a life, and at zero the
 * die animation ends in Deactivate, which releases every helper.
 */
using UnityEngine;
using System.Collections;
using RalviDex.ReusableObject;

public class BossX2 : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType> {
	
	/// <summary>
	/// Used only when no reusable object factory exists; in game the horn and saw come from the
	/// factory.
	/// </summary>
	public Object _hornPrefab;
	public Object _sawPrefab;
	
	/// <summary>
	/// Each array is walked cyclically with modulo, so it needs at least one entry; an empty array
	/// makes the modulo throw. The Serialization setter replaces all three.
	/// </summary>
	public BossX2WalkState[] _bossX2WalkState;
	public BossX2ShootState[] _bossX2ShootState;
	public BossX2SawState[] _bossX2SawState;

	public int _lives = 5;
	
	public int _walkAt;
	public int _shootAt;
	public int _sawAt;

	/// <summary>
	/// Activate sets the walk and shoot indices to -1 before advancing them, so the first advance
	/// lands on 0. The shoot index stays -1 until the next FixedUpdate applies the deferred change.
	/// </summary>
	public int _walkStateIndex;
	public int _shootStateIndex;
	public int _sawStateIndex;
	
	private PackedSprite _sprite;
	private Transform _player;
	
	
	/// <summary>
	/// Set in Activate when a factory exists; decides whether helpers are pooled or found by scene
	/// name.
	/// </summary>
	private bool _inGame;
	
	/// <summary>
	/// Lets ChangeShootState defer the horn and the index advance to FixedUpdate instead of doing
	/// them in the caller.
	/// </summary>
	private bool _changeShootStateNextUpdate;
	private bool _doShootNextUpdate;
	
	
	/// <summary>
	/// Seconds of invulnerability left after a hit; while it is above zero the collider stays
	/// disabled.
	/// </summary>
	private float _invTime;

	
	/// <summary>
	/// Resolves the helper on first use and caches it until Deactivate clears the field. In game it
	/// takes a factory instance and activates it; otherwise it expects a scene object with exactly
	/// this name. The other helper properties follow the same pattern.
	/// </summary>
	private BossX2WalkTrigger WalkTrigger {
		get {
			if (_walkTrigger != null) {
				return _walkTrigger;
			}
			
			if (_inGame) {
				_walkTrigger = (BossX2WalkTrigger) GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.BossX2WalkTrigger);
				_walkTrigger.Activate();
			} else {
				_walkTrigger = GameObject.Find("BossX2WalkTrigger").GetComponent<BossX2WalkTrigger>();
			}
			
			return _walkTrigger;
		}
	}
	private BossX2WalkTrigger _walkTrigger;
	
	private BossX2ShootTrigger ShootTrigger {
		get {
			if (_shootTrigger != null) {
				return _shootTrigger;
			}
			
			if (_inGame) {
				_shootTrigger = (BossX2ShootTrigger) GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.BossX2ShootTrigger);
				_shootTrigger.Activate();
			} else {
				_shootTrigger = GameObject.Find("BossX2ShootTrigger").GetComponent<BossX2ShootTrigger>();
			}
			
			return _shootTrigger;
		}
	}
	private BossX2ShootTrigger _shootTrigger;
	
	
	private BossX2ShootTarget ShootTarget {
		get {
			if (_shootTarget != null) {
				return _shootTarget;
			}
			
			if (_inGame) {
				_shootTarget = (BossX2ShootTarget) GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.BossX2ShootTarget);
				_shootTarget.Activate();
			} else {
				_shootTarget = GameObject.Find("BossX2ShootTarget").GetComponent<BossX2ShootTarget>();
			}
			
			return _shootTarget;
		}
	}
	private BossX2ShootTarget _shootTarget;
	
	
	private BossX2SawTrigger SawTrigger {
		get {
			if (_sawTrigger != null) {
				return _sawTrigger;
			}
			
			if (_inGame) {
				_sawTrigger = (BossX2SawTrigger) GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.BossX2SawTrigger);
				_sawTrigger.Activate();
			} else {
				_sawTrigger = GameObject.Find("BossX2SawTrigger").GetComponent<BossX2SawTrigger>();
			}
			
			return _sawTrigger;
		}
	}
	private BossX2SawTrigger _sawTrigger;
	
	
	private BossX2SawTarget SawTarget {
		get {
			if (_sawTarget != null) {
				return _sawTarget;
			}
			
			if (_inGame) {
				_sawTarget = (BossX2SawTarget) GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.BossX2SawTarget);
				_sawTarget.Activate();
			} else {
				_sawTarget = GameObject.Find("BossX2SawTarget").GetComponent<BossX2SawTarget>();
			}
			
			return _sawTarget;
		}
	}
	private BossX2SawTarget _sawTarget;
	
	private BossX2Saw Saw {
		get {
			if (_saw != null) {
				return _saw;
			}
			
			if (_inGame) {
				_saw = (BossX2Saw) GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.BossX2Saw);
				PackedSprite sawSprite = _saw.GetComponent<PackedSprite>();
				// The Managed flag keeps a reused pooled saw's sprite from being added to the
				// sprite manager twice.
				if (!sawSprite.Managed) {
					sawSprite.Managed = true;
					GameManager.GamePlaySpriteManager.AddSprite(sawSprite);
				}
				_saw.Activate();
			} else {
				_saw = ((GameObject) Instantiate(_sawPrefab, transform.FindChild("SawPoint").transform.position, Quaternion.identity)).GetComponent<BossX2Saw>();
			}
			
			return _saw;
		}
	}
	private BossX2Saw _saw;
	
	void Start () {
		// In the gameplay level Start does nothing, so Activate must be called explicitly there.
		if (Application.loadedLevelName != "gameplay") {
			Activate();
		}
	}
		
	#region ReusableObject
	
	public ReusableObjectType Type {
		get {
			return ReusableObjectType.BossX2;
		}
	}
	
	public bool IsActive {
		get;
		private set;
	}
	
	private string _myAnim;
	
	/// <summary>
	/// Starts an animation only when its name differs from the last one requested, so calling it
	/// every step does not restart it.
	/// </summary>
	private void PlayAnim (string anim) {
		if (_myAnim != anim) {
			_myAnim = anim;
			_sprite.PlayAnim(_myAnim);
		}
	}
	
	/// <summary>
	/// Shooting and damage return to walk when they finish; die ends the fight through Deactivate.
	/// </summary>
	private void AnimComplete(SpriteBase sprite) {
		if (_sprite.GetCurAnim().name == "shooting") {
			PlayAnim("walk");
		} else if (_sprite.GetCurAnim().name == "die") {
			Deactivate();
		} else if (_sprite.GetCurAnim().name == "damage") {
			PlayAnim("walk");
		}
	}
	
	#endregion
		
	#region FixedUpdate
	
	public void FixedUpdate() {
		if (IsActive) {
			
			// While the game manager is locked the boss freezes entirely, including the
			// invulnerability countdown.
			if (GameManager.HaveInstance && GameManager.IsLocked) {
				return;
			}
			
			// Once the countdown passes zero the collider is enabled again so the next contact can
			// hurt.
			if (_invTime > 0f) {
				_invTime -= Time.deltaTime;
				if (_invTime <= 0f) {
					collider.enabled = true;
				}
			}
			
			if (_changeShootStateNextUpdate) {
				_changeShootStateNextUpdate = false;
				TrueChangeShootState();
			}
			
			// About one physics step in a thousand plays the laugh effect.
			if (Random.value < 0.001f && GameManager.FX_X2_Haha != null) {
				GameManager.FX_X2_Haha.PlayFX();
			}
			
			// Moves toward the current walk state's end position at Speed units per second. It
			// snaps onto that position when the remaining distance is shorter than one step. With
			// Speed 5 and a 0.02 s step it moves 0.1 units, so from 0.07 away it lands exactly on
			// target. It then rests there until the walk state changes.
			BossX2WalkState currentState = _bossX2WalkState[_walkStateIndex];
			Vector3 currPosition = transform.position;
			Vector3 targetPosition = new Vector3(currentState.EndPosition[0], currentState.EndPosition[1], currentState.EndPosition[2]);
			Vector3 dir = (targetPosition - currPosition).normalized;
			float amount = currentState.Speed * Time.deltaTime;
			if (Vector3.Distance(targetPosition, currPosition) < amount) {
				if (targetPosition != currPosition) {
					transform.position = targetPosition;
				}
			} else {
				transform.position += dir * amount;
			}
			
			// fromPlayer points from the player to the boss. With the player on the left, a player
			// level with the boss gives (d, 0) and angle 0 at normal scale. With the player on the
			// right, the sprite is mirrored on x and 180 degrees are added so the mirrored art
			// still faces the player.
			Vector3 fromPlayer = transform.position - _player.position;
			if (_player.position.x < transform.position.x) {
				Vector3 localScale = new Vector3(1, 1, 1);
				if (transform.localScale != localScale) {
					transform.localScale = localScale;
				}
				
				localScale = new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(fromPlayer.y, fromPlayer.x));
				if (transform.eulerAngles != localScale) {
					transform.eulerAngles = localScale;
				}
				
			} else {
				Vector3 localScale = new Vector3(-1, 1, 1);
				if (localScale != transform.localScale) {
					transform.localScale = localScale;
				}
				
				localScale = new Vector3(0, 0, 180.0f + Mathf.Rad2Deg * Mathf.Atan2(fromPlayer.y, fromPlayer.x));
				if (transform.eulerAngles != localScale) {
					transform.eulerAngles = localScale;
				}
			}
		}
	}
	
	#endregion
	
	#region ChangeState
	
	/// <summary>
	/// Wraps to state 0 after the last one and moves the walk trigger to the new state's trigger
	/// position and z rotation. FixedUpdate then heads for the new end position.
	/// </summary>
	public void ChangeWalkState() {
		_walkStateIndex = (_walkStateIndex + 1) % _bossX2WalkState.Length;
		float[] trigger = _bossX2WalkState[_walkStateIndex].TriggerPosition;
		WalkTrigger.transform.position = new Vector3(trigger[0], trigger[1], trigger[2]);
		
		WalkTrigger.transform.rotation = Quaternion.Euler(0, 0, _bossX2WalkState[_walkStateIndex].TriggerRotation);
		
		if (_walkStateIndex == 1 && GameManager.FX_X2_Haha != null) {
			GameManager.FX_X2_Haha.PlayFX();	
		}
	}
	
	/// <summary>
	/// Only records the request and starts the shooting animation. A second call before the next
	/// FixedUpdate overwrites doShoot, so one change is applied.
	/// </summary>
	public void ChangeShootState(bool doShoot) {
		
		_doShootNextUpdate = doShoot;
		
		_changeShootStateNextUpdate = true;
		
		PlayAnim("shooting");
	}
	
	/// <summary>
	/// Fires from the HornPoint child with the current state's speed and aims at the shoot target
	/// before it moves. It then advances the index and relocates the trigger and target for the
	/// next state.
	/// </summary>
	public void TrueChangeShootState() {
		
		if (_doShootNextUpdate) {
			BossX2Horn horn;
			if (_inGame) {
				horn = (BossX2Horn) GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.BossX2Horn);
				horn.transform.position = transform.FindChild("HornPoint").transform.position; 
				PackedSprite hornSprite = horn.GetComponent<PackedSprite>();
				if (!hornSprite.Managed) {
					hornSprite.Managed = true;
					GameManager.GamePlaySpriteManager.AddSprite(hornSprite);
				}
				horn.Activate();
			} else {
				 horn = ((GameObject) Instantiate(_hornPrefab, transform.FindChild("HornPoint").transform.position, Quaternion.identity)).GetComponent<BossX2Horn>();
			}
			// The angle is the boss's z rotation plus 180 when mirrored, matching the facing
			// chosen in FixedUpdate.
			horn.Reset(_bossX2ShootState[_shootStateIndex].Speed, transform.eulerAngles.z + (transform.localScale.x == -1 ? 180 : 0), ShootTarget.transform.position);
			
			if (GameManager.FX_X2_Horn != null) {
				GameManager.FX_X2_Horn.PlayFX();
			}
		} 
		

		_shootStateIndex = (_shootStateIndex + 1) % _bossX2ShootState.Length;
		float[] trigger = _bossX2ShootState[_shootStateIndex].TriggerPosition;
		ShootTrigger.transform.position = new Vector3(trigger[0], trigger[1], trigger[2]);
		ShootTrigger.transform.rotation = Quaternion.Euler(0, 0, _bossX2ShootState[_shootStateIndex].TriggerRotation);
		
		float[] targetPosition = _bossX2ShootState[_shootStateIndex].TargetPosition; 
		ShootTarget.transform.position = new Vector3(targetPosition[0], targetPosition[1], targetPosition[2]);
	}
	
	/// <summary>
	/// Unlike shooting, the saw launches with the current state before the index advances. Because
	/// Activate sets the index to 0 without launching, the first call uses state 0.
	/// </summary>
	public void ChangeSawState() {
		float[] sawTarget = _bossX2SawState[_sawStateIndex].TargetPosition;
		Saw.Reset(new Vector3(sawTarget[0], sawTarget[1], sawTarget[2]), _bossX2SawState[_sawStateIndex].Rotation, _bossX2SawState[_sawStateIndex].B, _bossX2SawState[_sawStateIndex].Speed);
		
		_sawStateIndex = (_sawStateIndex + 1) % _bossX2SawState.Length;
		float[] trigger = _bossX2SawState[_sawStateIndex].TriggerPosition;
		SawTrigger.transform.position = new Vector3(trigger[0], trigger[1], trigger[2]);
		SawTrigger.transform.rotation = Quaternion.Euler(0, 0, _bossX2SawState[_sawStateIndex].TriggerRotation);
		
		float[] targetPosition = _bossX2SawState[_sawStateIndex].TargetPosition; 
		SawTarget.transform.position = new Vector3(targetPosition[0], targetPosition[1], targetPosition[2]);
		
		if (GameManager.FX_X2_Saw != null) {
			GameManager.FX_X2_Saw.PlayFX();	
		}
	}
	
	#endregion
	
	#region Activate/Deactivate
	
	public void Activate() {
		
		// Must come first, because every helper property reads _inGame.
		_inGame = GameManager.ReusableObjectsFactory != null;
		
		// Reads Saw only to obtain the saw now.
		_saw = Saw;
		
		if (_player == null) {
			_player = GameObject.Find("Player").transform;
		}
		
		if (_sprite == null) {
			_sprite = GetComponent<PackedSprite>();
			// The delegate is set only when the sprite is first cached.
			_sprite.SetAnimCompleteDelegate(AnimComplete);	
		}
		_walkStateIndex = -1;
		ChangeWalkState();
		_shootStateIndex = -1;
		// Queues a non-firing change, so the first FixedUpdate sets the shoot index to 0 and
		// places that state's trigger and target.
		ChangeShootState(false);
		// The saw list is not advanced here; state 0's trigger and target are placed directly.
		_sawStateIndex = 0;
		float[] sawTriggerPosition = _bossX2SawState[_sawStateIndex].TriggerPosition;
		SawTrigger.transform.position = new Vector3(sawTriggerPosition[0], sawTriggerPosition[1], sawTriggerPosition[2]);
		SawTrigger.transform.rotation = Quaternion.Euler(0, 0, _bossX2SawState[_sawStateIndex].TriggerRotation);
		
		float[] sawTargetPosition = _bossX2SawState[_sawStateIndex].TargetPosition; 
		SawTarget.transform.position = new Vector3(sawTargetPosition[0], sawTargetPosition[1], sawTargetPosition[2]);
		
		// Starts at walk state 0's end position, the same point the Serialization getter stores.
		transform.position = new Vector3(_bossX2WalkState[0].EndPosition[0], _bossX2WalkState[0].EndPosition[1], _bossX2WalkState[0].EndPosition[2]);
		
		gameObject.SetActive(true);
		IsActive = true;
		
		PlayAnim("walk");
	}
	
	public void Deactivate() {
		
		// _player is set only in Activate, so Deactivate needs an earlier Activate.
		_player.GetComponent<Player>().BossVictory();

		// Clearing each field lets the lazy properties fetch fresh helpers on the next Activate.
		if (_walkTrigger != null) {
			_walkTrigger.Deactivate();
			_walkTrigger = null;
		}
		if (_shootTrigger != null) {
			_shootTrigger.Deactivate();
			_shootTrigger = null;
		}
		if (_shootTarget != null) {
			_shootTarget.Deactivate();
			_shootTarget = null;
		}
		if (_sawTrigger != null) {
			_sawTrigger.Deactivate();
			_sawTrigger = null;
		}
		if (_sawTarget != null) {
			_sawTarget.Deactivate();
			_sawTarget = null;
		}
		if (_saw != null) {
			_saw.Deactivate();
			_saw = null;
		}
		gameObject.SetActive(false);
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		
		
		// Pooled bosses go back to the factory; otherwise the object is destroyed.
		if (GameManager.ReusableObjectsFactory != null) {
			GameManager.ReusableObjectsFactory.DownReusableObject(this);
		} else {
			Destroy(gameObject);	
		}
		
	}
	
	#endregion
	
	#region Serializations
	public System.Collections.Hashtable Serialization {
		get {
			// Stores walk state 0's end position and zero rotation, not the current transform, so
			// a saved boss reloads at its start. The states are saved as their own tables, in
			// array order.
			System.Collections.Hashtable table = new System.Collections.Hashtable();
			table["Name"] = name;
			float[] endPosition = _bossX2WalkState[0].EndPosition;
			Vector3 position = new Vector3(endPosition[0], endPosition[1], endPosition[2]);
			table["X"] = position.x;
			table["Y"] = position.y;
			table["Z"] = position.z;
			table["RotationX"] = 0;
			table["RotationY"] = 0;
			table["RotationZ"] = 0;
			table["ReusableObjectType"] = (int)Type;
			table["Lives"] = _lives;
			System.Collections.ArrayList walkStates = new System.Collections.ArrayList();
			foreach (BossX2WalkState state in _bossX2WalkState) {
				walkStates.Add(state.Serialization);
			}
			table["BossX2WalkState"] = walkStates;
			System.Collections.ArrayList shootStates = new System.Collections.ArrayList();
			foreach (BossX2ShootState state in _bossX2ShootState) {
				shootStates.Add(state.Serialization);
			}
			table["BossX2ShootState"] = shootStates;
			System.Collections.ArrayList sawStates = new System.Collections.ArrayList();
			foreach (BossX2SawState state in _bossX2SawState) {
				sawStates.Add(state.Serialization);
			}
			table["BossX2SawState"] = sawStates;
			return table;
		}
		set {
			// A missing key or a list of another type makes a conversion or cast fail. The indices
			// are left as they are; Activate resets them.
			System.Collections.Hashtable table = value;
			
			name = System.Convert.ToString(table["Name"]);
			transform.position = new Vector3(System.Convert.ToSingle(table["X"]), System.Convert.ToSingle(table["Y"]), System.Convert.ToSingle(table["Z"]));
			transform.eulerAngles = new Vector3(System.Convert.ToSingle(table["RotationX"]), System.Convert.ToSingle(table["RotationY"]), System.Convert.ToSingle(table["RotationZ"]));
			
			_lives = System.Convert.ToInt32(table["Lives"]);
			
			
			System.Collections.ArrayList walkStates = (System.Collections.ArrayList) table["BossX2WalkState"];
			_bossX2WalkState = new BossX2WalkState[walkStates.Count];
			for (int i = 0; i < walkStates.Count; i++) {
				BossX2WalkState state = new BossX2WalkState();
				state.Serialization = (System.Collections.Hashtable) walkStates[i];
				_bossX2WalkState[i] = state;
			}
			
			System.Collections.ArrayList shootStates = (System.Collections.ArrayList) table["BossX2ShootState"];
			_bossX2ShootState = new BossX2ShootState[shootStates.Count];
			for (int i = 0; i < shootStates.Count; i++) {
				BossX2ShootState state = new BossX2ShootState();
				state.Serialization = (System.Collections.Hashtable) shootStates[i];
				_bossX2ShootState[i] = state;
			}
			
			System.Collections.ArrayList sawStates = (System.Collections.ArrayList) table["BossX2SawState"];
			_bossX2SawState = new BossX2SawState[sawStates.Count];
			for (int i = 0; i < sawStates.Count; i++) {
				BossX2SawState state = new BossX2SawState();
				state.Serialization = (System.Collections.Hashtable) sawStates[i];
				_bossX2SawState[i] = state;
			}
			
		}
	}
	#endregion
	
	#region Collisions
	private void OnTriggerEnter(Collider other) {
		
		// With 5 lives the fifth accepted contact plays die. Each hit disables the collider for
		// one second, so contacts within that second are ignored.
		if (other.gameObject.tag == "Player" && _invTime <= 0f)	{
			_invTime = 1f;
			_lives--;
			collider.enabled = false;
			if (_lives > 0) {
				if (GameManager.FX_X2_Damage != null) {
					GameManager.FX_X2_Damage.PlayFX();	
				}
				PlayAnim("damage");
			} else {
				if (GameManager.FX_X2_LethalDamage != null) {
					GameManager.FX_X2_LethalDamage.PlayFX();	
				}
				PlayAnim("die");
			}
		}
	}
	#endregion
}
