/*
 * Drives a boss that runs beside the player, follows the world's gravity flips after a delay, and
 * at random charges either a missile aimed at the player or a beam. Its horizontal speed is
 * replayed from a 25-entry queue of the player's past x-velocities, never below 6. Attacks run
 * through animation completion: FixedUpdate starts a charge, AnimComplete spawns the missile or
 * lights the beams, and MissileExploded or BeamFireEnded reopen firing. Activate resets all state
 * and must run before the boss acts. Damage counts lives down, and the end of the explosion
 * animation reports victory and returns the boss to the pool.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;
using System.Collections.Generic;

public class BossX3 : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
  /// <summary>
  /// Death triggers only when the count drops below zero, so 5 lives take six hits.
  /// </summary>
  public int _lives = 5;

  public GameObject _bossX3MissilePrefab;

  private Rigidbody _dir;

  private Vector3 _gravity;
  private float _timeToChangeGravity;

  private Queue<float> _queue;

  private Transform _launch;
  private PackedSprite _sprite;

  /// <summary>
  /// This goes false as soon as a charge starts and returns to true only when the missile explodes
  /// or the beam ends, so only one attack runs at a time.
  /// </summary>
  private bool _canFire = true;

  private BossX3Missile _missile;
  private bool _inBeam;
  /// <summary>
  /// _inBeam covers the whole beam from charge to end and holds back gravity changes. _inBeamFire
  /// covers only the firing phase, during which touching a beam kills the player.
  /// </summary>
  private bool _inBeamFire;

  private bool _isDead = false;

  private float _waitToBeam;
  private float _waitToMissile;

  /// <summary>
  /// This defers work to the next Update: fixing the facing, returning to idle and hiding the beam
  /// sprites.
  /// </summary>
  private bool _hideNextUpdate;

  private PackedSprite[] _beams;
  private PackedSprite _beamCharge;

  /// <summary>
  /// Outside a GameManager-run scene the boss activates itself; otherwise the pool calls Activate.
  /// </summary>
  void Start()
  {
    if (!GameManager.HaveInstance)
      Activate();
  }

  /// <summary>
  /// Decides what happens next from the name of the animation that just finished. Damage returns to
  /// idle, explosion ends the fight, missileCharge launches the missile, beamCharge starts firing,
  /// and beamFire closes the beam attack.
  /// </summary>
  private void AnimComplete(SpriteBase sprite)
  {
    if (_sprite.GetCurAnim().name == "damage")
    {
      _sprite.PlayAnim("idle");
    }
    else if (_sprite.GetCurAnim().name == "explosion")
    {
      GameObject.Find("Player").GetComponent<Player>().BossVictory ();
      Deactivate ();
    }
    else if (_sprite.GetCurAnim().name == "missileCharge")
    {
      // Each missile is a new instance from the prefab, aimed at the player's current position and
      // given the boss's own x-velocity. It stays in _missile until it reports back through
      // MissileExploded.
      _missile = ((GameObject)GameObject.Instantiate(_bossX3MissilePrefab)).GetComponent<BossX3Missile>();
      _missile.Reset(_launch.transform.position, _dir.transform.position, rigidbody.velocity.x, this);
      _sprite.PlayAnim ("idle");
    }
    else if (_sprite.GetCurAnim().name == "beamCharge")
    {
      _sprite.PlayAnim ("beamFire");
      if (GameManager.FX_X3_BeamFire != null) {
        GameManager.FX_X3_BeamFire.PlayFX ();
      }
      for (int i = 0; i < _beams.Length; ++i) {
        _beams[i].Hide (false);
        _beams[i].PlayAnim ("idle");
      }
      _inBeamFire = true;
    }
    else if (_sprite.GetCurAnim().name == "beamFire")
    {
      // This two-second cooldown starts when firing ends, not when the charge begins.
      _waitToBeam = 2f;
      _sprite.PlayAnim ("idle");

      BeamFireEnded ();
    }
  }

  /// <summary>
  /// Does nothing while inactive or while the game is locked. The player's rigidbody is fetched on
  /// the first active step.
  /// </summary>
  void FixedUpdate()
  {
    if (IsActive)
    {
      if (_dir == null)
        _dir = GameObject.Find("Player").rigidbody;

      if (GameManager.HaveInstance && GameManager.IsLocked)
      {
        return;
      }

      if (UnityEngine.Random.value < .001f && GameManager.FX_X3_Speak != null) {
        GameManager.FX_X3_Speak.PlayFX ();
      }

      if (Time.timeScale == 1f)
      {
        // The queue always holds 25 entries, so each step replays the player's x-velocity from 25
        // steps earlier. For example, a past speed of 4 gives the boss 6, and a past speed of 9
        // gives 9. When the time scale is not 1, no speed is recorded or set and the boss's own
        // gravity is not applied.
        rigidbody.velocity = new Vector3 (Mathf.Max (6f, _queue.Dequeue ()), rigidbody.velocity.y, 0f);
        _queue.Enqueue (_dir.velocity.x);

        rigidbody.AddForce (_gravity);
      }

      // A 0.6 second countdown starts when world gravity differs from the boss's and no countdown
      // is running. If the countdown expires during a beam, it restarts here on the next step, so
      // the flip waits until up to 0.6 seconds after the beam ends.
      if (Physics.gravity != _gravity && _timeToChangeGravity <= 0)
      {
        _timeToChangeGravity = .6f;
      }

      if (_isDead == false)
      {
        // A dead boss never adopts new gravity. After Activate, the first adoption comes after the
        // initial 2 seconds, and FixDirection then flips the sprite to match.
        if (_timeToChangeGravity > 0 || _gravity != Physics.gravity)
        {
          _timeToChangeGravity -= Time.deltaTime;
          if (_timeToChangeGravity <= 0 && _inBeam == false)
          {
            _timeToChangeGravity = 0;
            _gravity = Physics.gravity;
            FixDirection ();
          }
        }
      }

      if (_waitToBeam > 0)
      {
        _waitToBeam -= Time.deltaTime;
      }

      if (_waitToMissile > 0)
      {
        _waitToMissile -= Time.deltaTime;
      }

      // Each physics step has a 3% chance to try an attack, split evenly between missile and beam.
      // A missile also needs its cooldown finished. A beam needs a vertical speed under 0.06 and
      // its cooldown finished. If the chosen branch's condition fails, nothing fires this step.
      // _waitToMissile is set only by Activate.
      if (_canFire && _isDead == false && UnityEngine.Random.value < .03f)
      {
        if (UnityEngine.Random.value < .50f)
        {
          if (_waitToMissile <= 0)
          {
            _canFire = false;

            if (GameManager.FX_X3_MissileAlert != null) {
              GameManager.FX_X3_MissileAlert.PlayFX ();
            }

						_sprite.PlayAnim ("missileCharge");
          }
        }
        else
        {
          if (Mathf.Abs (rigidbody.velocity.y) < .06f && _waitToBeam <= 0)
          {
            _canFire = false;
            _inBeam = true;

            if (GameManager.FX_X3_BeamAlert != null) {
              GameManager.FX_X3_BeamAlert.PlayFX ();
            }

            _sprite.PlayAnim ("beamCharge");
            _beamCharge.Hide (false);
						_beamCharge.PlayAnim ("charge");
          }
        }
      }
    }
  }
		
  /// <summary>
  /// Applies the deferred cleanup once: fixes the facing, returns to idle unless dead, and stops
  /// and hides every beam sprite.
  /// </summary>
  void Update()
  {
    if (IsActive && _hideNextUpdate)
    {
      FixDirection ();
      _hideNextUpdate = false;
      if (_isDead == false) {
        _sprite.PlayAnim ("idle");
      }

      for (int i = 0; i < _beams.Length; ++i) {
        _beams [i].RevertToStatic ();
        _beams [i].Hide (true);
      }
    }
  }

  /// <summary>
  /// The missile calls this from Explode, which allows the next attack.
  /// </summary>
  public void MissileExploded()
  {
    _canFire = true;
    _missile = null;
  }

  /// <summary>
  /// Tracing from 5 lives: hits one to four leave 4 to 1 and play the damage sound and animation.
  /// The fifth hit leaves 0 and shows nothing. The sixth leaves -1 and starts the death. Hits after
  /// death only lower the count further.
  /// </summary>
  public void Damage()
  {
    _lives--;
    if (_lives < 0 && _isDead == false)
    {
      _isDead = true;
      _hideNextUpdate = true;
      // In a GameManager-run scene these sounds are used without null checks.
      if (GameManager.HaveInstance) {
        GameManager.FX_X3_Death.PlayFX ();
        GameManager.FX_X3_MissileAlert.StopFX ();
        GameManager.FX_X3_BeamAlert.StopFX ();
      }
      if (_missile != null) {
        _missile.Explode ();
      }
      // When this animation ends, AnimComplete calls BossVictory on the object named Player and
      // then Deactivate.
      this._sprite.PlayAnim ("explosion");
      GetComponent<Collider> ().enabled = false;
    }
    else
    {
      if (_lives > 0)
      {
        if (GameManager.FX_X3_Damage != null) {
          GameManager.FX_X3_Damage.PlayFX ();
        }
        // De todos los ataques, no es recomendable que el boss salte la animaci√≥n
        if (this._sprite.GetCurAnim () != null && this._sprite.GetCurAnim ().name != "missileCharge" && this._sprite.GetCurAnim ().name != "beamCharge" && this._sprite.GetCurAnim ().name != "beamFire")
        {
          this._sprite.PlayAnim ("damage");
        }
      }
    }
  }

  /// <summary>
  /// Closes a beam attack: hides the charge sprite now, leaves hiding the beams to the next Update,
  /// and reopens both firing and gravity changes.
  /// </summary>
  public void BeamFireEnded()
  {
    _beamCharge.RevertToStatic ();
    _beamCharge.Hide (true);
    _hideNextUpdate = true;
    _canFire = true;
    _inBeam = false;
    _inBeamFire = false;
  }

  /// <summary>
  /// Resets the boss for reuse from the pool. It stops leftover sounds and sets a 3 second beam
  /// cooldown and a 1 second missile cooldown. It forces gravity downward, with 2 seconds before it
  /// follows the world's gravity, and refills the speed queue. Child lookups run only on the first
  /// activation.
  /// </summary>
  public void Activate()
  {
    if (GameManager.HaveInstance) {
      GameManager.FX_X3_MissileAlert.StopFX ();
      GameManager.FX_X3_MissileFire.StopFX ();
      GameManager.FX_X3_MissileExplosion.StopFX ();
      GameManager.FX_X3_BeamAlert.StopFX ();
      GameManager.FX_X3_BeamFire.StopFX ();
    }

    GetComponent<Collider> ().enabled = true;
    _waitToBeam = 3;
    _waitToMissile = 1;

    _gravity = new Vector3 (0f, -Mathf.Abs (Physics.gravity.y), 0f);
    _timeToChangeGravity = 2f;

    if (_queue == null)
    {
      _queue = new Queue<float>();
    }
    else
    {
      _queue.Clear();
    }

    // Filling 25 entries of 6 makes the boss move at its minimum speed for its first 25 steps and
    // fixes the replay delay at 25 steps.
    for (int i = 0; i < 25; ++i)
    {
      _queue.Enqueue(6f);
    }

    if (_launch == null)
      _launch = transform.FindChild ("Launch");

    if (_sprite == null)
    {
      _sprite = GetComponent<PackedSprite>();
      _sprite.SetAnimCompleteDelegate(AnimComplete);
    }

		if (_beamCharge == null) {
			_beamCharge = this.transform.FindChild ("BossX3BeamCharge").GetComponent<PackedSprite> ();
			_beamCharge.Hide (true);
		}

    if (_beams == null)
    {
      // This expects 14 children named BossX3Beam0 to BossX3Beam13; if any is missing, Activate
      // throws.
      _beams = new PackedSprite[14];
      for(int i = 0; i < _beams.Length; ++i)
      {
        _beams[i] = this.transform.FindChild ("BossX3Beam" + i).GetComponent<PackedSprite> ();
        _beams[i].Hide (true);
      }
    }

    _inBeam = false;
    rigidbody.velocity = Vector3.zero;
    _sprite.Hide (false);
    _hideNextUpdate = true;
    _canFire = true;
    _isDead = false;
    _inBeamFire = false;

    gameObject.SetActive(true);
    IsActive = true;
  }

  /// <summary>
  /// Hides the beam charge, parks the boss at z -200, and returns it to the pool, or destroys it if
  /// there is no pool.
  /// </summary>
  public void Deactivate()
  {
		_beamCharge.RevertToStatic ();
		_beamCharge.Hide (true);
    IsActive = false;
    gameObject.SetActive (false);
    transform.position = new Vector3 (0, 0, -200);
    if (GameManager.ReusableObjectsFactory != null) {
      GameManager.ReusableObjectsFactory.DownReusableObject (this);
    } else {
      UnityEngine.Object.Destroy (this.gameObject);
    }
  }


  public ReusableObjectType Type
  {
    get
    {
      return ReusableObjectType.BossX3;
    }
  }

  public bool IsActive {
    get;
    private set;
  }

  /// <summary>
  /// Sets the vertical scale opposite to the sign of gravity: downward gravity gives 1 and upward
  /// gravity gives -1, which flips the sprite.
  /// </summary>
  private void FixDirection()
  {
    float dir = -Mathf.Sign(_gravity.y);
    if (dir != transform.localScale.y)
      transform.localScale = new Vector3(1f, dir, 1);
  }

  /// <summary>
  /// Each beam child calls this every physics step the player overlaps it. Only the firing phase
  /// kills; overlap during the charge is ignored.
  /// </summary>
  public void BeamDamagedDIR()
  {
    if (_inBeamFire) {
      _dir.GetComponent<Player> ().Die (Player.ActionState.DieByX3Beam);
    }
  }

	#region Serialization
	/// <summary>
	/// Stores the name, the position, the Euler rotation, the type as an int and the remaining
	/// lives. The setter restores all of these except the type, which is fixed by the class.
	/// </summary>
	public Hashtable Serialization {
		get {

			Hashtable data = new Hashtable ();

			data ["Name"] = name;
			data ["X"] = transform.position.x;
			data ["Y"] = transform.position.y;
			data ["Z"] = transform.position.z;
			data ["RotationX"] = transform.eulerAngles.x;
			data ["RotationY"] = transform.eulerAngles.y;
			data ["RotationZ"] = transform.eulerAngles.z;

			data ["ReusableObjectType"] = (int)Type;
			data ["Lives"] = _lives;

			return data;
		}

		set {
			Hashtable data = value;
			name = Convert.ToString (data ["Name"]);
			transform.position = new Vector3 (Convert.ToSingle (data ["X"]), 
                                        Convert.ToSingle (data ["Y"]), 
                                        Convert.ToSingle (data ["Z"]));

			transform.eulerAngles = new Vector3 (Convert.ToSingle (data ["RotationX"]), 
                                           Convert.ToSingle (data ["RotationY"]), 
                                           Convert.ToSingle (data ["RotationZ"]));


			_lives = Convert.ToInt32 (data ["Lives"]);
		}
	}
	#endregion
}
