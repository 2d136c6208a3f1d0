/*
 * Runs a physics walker that falls along its own gravity vector and paces back and forth at about
 * 6 units per second. It turns around when blocked and kills a player it collides with. Activate
 * derives a DirectionType axis from Gravity and Direction and orients the sprite. FixedUpdate then
 * applies the down force and the walking speed on that axis every step. A shielded touch only
 * records the player's position. The next step applies an impulse and lets the body fall until it
 * leaves the level bounds and is pooled.
 */
using UnityEngine;
using System;
using System.Collections;
using RalviDex.ReusableObject;

public class X1 : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType> {
  /// <summary>
  /// Only the sign of x drives walking, and it is mirrored on every turn.
  /// </summary>
  public Vector3 _direction = new Vector3( 1, -1, 0 );
  /// <summary>
  /// Direction of this walker's own gravity, scaled by the global gravity magnitude in DownForce. A
  /// y component means floor or ceiling walking, an x component wall walking.
  /// </summary>
  public Vector3 _gravity = new Vector3( 0, -1, 0 );
  PackedSprite _sprite;
  /// <summary>
  /// Skips the blocked check for one step after Activate, while the velocity is still zero and
  /// would trigger an immediate turn.
  /// </summary>
  bool _dontChangeDirectionNextUpdate;
  PackedSprite _talkSprite;
  bool _killedByShield;
  /// <summary>
  /// Player position stored by KilledByShield. It is reset to zero once the impulse is applied,
  /// which marks it as used.
  /// </summary>
  Vector3 _dirPosition;
  Transform _dir;
  /// <summary>
  /// Finds "Player" lazily and caches it. It stays null while no such object exists, which turns
  /// off the speech check.
  /// </summary>
  Transform DIR {
    get {
      if ( _dir == null && GameObject.Find( "Player" ) != null ) _dir = GameObject.Find( "Player" ).transform;
      return _dir;
    }
  }

  Vector3 Direction {
    get {
      return _direction;
    }
    set {
      _direction = value;
    }
  }
  Vector3 Gravity {
    get {
      return _gravity;
    }
    set {
      _gravity = value;
    }
  }

  DirectionType DirectionType { get; set; }
  /// <summary>
  /// Cached down force, cleared by the Serialization setter so a new Gravity takes effect.
  /// </summary>
  Vector3? _downForce;
  /// <summary>
  /// Example: Gravity (0,-1,0) with a global gravity magnitude of 9.81 gives (0,-9.81,0).
  /// </summary>
  Vector3 DownForce {
    get {
      if ( !_downForce.HasValue ) {
        _downForce = Physics.gravity.magnitude * Gravity;
      }
      return _downForce.Value;
    }
  }
	

  void Start () {
    if ( Application.loadedLevelName != "gameplay" ) {
      Activate();
    }
  }


  void FixedUpdate () {
    if ( IsActive ) {
      if ( GameManager.HaveInstance && GameManager.IsLocked ) return;

      Vector3 velocity = rigidbody.velocity;
      // Full force at a 0.002 s fixed step, half force at any other step length.
      if ( Time.fixedDeltaTime == 0.002f ) {
        rigidbody.AddForce( DownForce );
      } else {
        rigidbody.AddForce( DownForce * 0.5f );
      }
      // Walking axis in the velocity vector: 0 (x) for Left and Right, 1 (y) for Up and Down.
      int velocityIndex = DirectionType == DirectionType.Left || DirectionType == DirectionType.Right ? 0 : 1;
      
      if ( _killedByShield ) {
        if ( _dirPosition != Vector3.zero ) {
          // One-off knock: a 25-unit impulse away from the player and against three times its own
          // gravity. The collider then turns off, so the walker falls without further contact.
          rigidbody.AddForce( ( transform.position - _dirPosition - Gravity*3 ).normalized * 25, ForceMode.Impulse );
          _dirPosition = Vector3.zero;
          collider.enabled = false;
        }
      } else {
        // About a 0.2% chance per step of a remark, only while speech is hidden and the level is
        // still running. It is skipped on low-performance devices.
        if ( !Constants.IsLowPerformance && DIR != null && UnityEngine.Random.value < 0.002f && _talkSprite.IsHidden() && !GameManager.IsLevelClear ) {
          float distance = Vector3.Distance( transform.position, DIR.position );
          if ( distance < 10 ) {
            // Volume drops with distance but stays at or above 0.5 inside the 10-unit range.
            // Example: 4 units away gives 1 - 4/20 = 0.8.
            float percentage = 1 - distance / 20;
            if ( null != GameManager.FX_X1 && !GameManager.IsLevelClear ) {
              GameManager.FX_X1.PlayFX( percentage );
              _talkSprite.PlayAnim( "show" );
              _talkSprite.Hide( false );
            }
          }
        }

        if ( !_dontChangeDirectionNextUpdate ) {
          // No movement, change direction
          if ( Mathf.Abs( velocity[velocityIndex] ) < 0.01f ) {
            switch ( DirectionType ) {
              case DirectionType.Right:
                DirectionType = DirectionType.Left;
                break;
              case DirectionType.Left:
                DirectionType = DirectionType.Right;
                break;
              case DirectionType.Up:
                DirectionType = DirectionType.Down;
                break;
              case DirectionType.Down:
                DirectionType = DirectionType.Up;
                break;
            }
            Direction = new Vector3( -Direction.x, Direction.y, Direction.z );
            FixDirection();
          }
        } else {
          _dontChangeDirectionNextUpdate = false;
        }

        // The sign of the walking speed follows Direction.x below.
        float walkVelocity = velocity[velocityIndex];

        if ( Direction.x > 0 ) {
          // Above 6, the speed decays by 0.005 for every 0.002 s of step time, which is 0.05 per
          // 0.02 s step. Below 6 it jumps straight to 6. The negative branch mirrors this.
          if ( walkVelocity > 6 ) {
            walkVelocity -= 0.005f * Time.fixedDeltaTime / 0.002f;
          } else if ( walkVelocity < 6 ) {
            walkVelocity = 6;
          }
        } else {
          if ( walkVelocity < -6 ) {
            walkVelocity += 0.005f * Time.fixedDeltaTime / 0.002f;
          } else if ( walkVelocity > -6 ) {
            walkVelocity = -6;
          }
        }

        // Writes the walking speed back on its axis, keeps the other axis for falling and zeroes
        // z.
        if ( DirectionType == DirectionType.Left || DirectionType == DirectionType.Right ) {
          rigidbody.velocity = new Vector3( walkVelocity, velocity.y, 0 );
        } else {
          rigidbody.velocity = new Vector3( velocity.x, walkVelocity, 0 );
        }
      }

      // Leaving the level's vertical bounds removes the walker, including after a shield knock.
      if ( transform.position.y > GameManager.LevelTop || transform.position.y < GameManager.LevelBottom ) {
        Die();
      }
    }
  }


  /// <summary>
  /// Dying just returns the walker to the pool.
  /// </summary>
  public void Die () {
    Deactivate();
  }


  public void Activate () {
    _killedByShield = false;
    _dontChangeDirectionNextUpdate = true;
    if ( _talkSprite == null ) {
      _talkSprite = transform.FindChild("Talk").GetComponent<PackedSprite>();
      _talkSprite.SetAnimCompleteDelegate( TalkAnimComplete );
    }
    if ( _sprite == null ) {
      _sprite = GetComponent<PackedSprite>();
    }
    gameObject.SetActive( true );
    collider.enabled = true;
    IsActive = true;

    // Vertical gravity gives Right, and sideways gravity picks Up or Down from the signs of
    // Gravity.x and Direction.x. If Direction.x is zero, or Gravity is zero on both axes, nothing
    // matches and the previous DirectionType stays.
    if ( Gravity.y > 0 && Direction.x > 0 ) {
      DirectionType = DirectionType.Right;
    } else if ( Gravity.y > 0 && Direction.x < 0 ) {
      DirectionType = DirectionType.Right;
    } else if ( Gravity.y < 0 && Direction.x > 0 ) {
      DirectionType = DirectionType.Right;
    } else if ( Gravity.y < 0 && Direction.x < 0 ) {
      DirectionType = DirectionType.Right;
    } else if ( Gravity.x > 0 && Direction.x > 0 ) {
      DirectionType = DirectionType.Down;
    } else if ( Gravity.x > 0 && Direction.x < 0 ) {
      DirectionType = DirectionType.Up;
    } else if ( Gravity.x < 0 && Direction.x > 0 ) {
      DirectionType = DirectionType.Up;
    } else if ( Gravity.x < 0 && Direction.x < 0 ) {
      DirectionType = DirectionType.Down;
    }

    FixDirection();
    _sprite.PlayAnim( "active" );
    _talkSprite.Hide( true );
  }


  /// <summary>
  /// "show" chains into one of "show0", "show1" or "show2", since Range excludes 3. When any of
  /// those ends, the speech sprite hides.
  /// </summary>
  void TalkAnimComplete ( SpriteBase sprite ) {
    if ( _talkSprite.GetCurAnim().name == "show" ) {
      _talkSprite.PlayAnim( "show"+UnityEngine.Random.Range(0, 3) );
    } else if ( _talkSprite.GetCurAnim().name.StartsWith("show") ) {
      _talkSprite.Hide( true );
    }
  }


  /// <summary>
  /// Mirrors x by the walking sign and y against the gravity sign. Sideways gravity also turns the
  /// walker 90 degrees.
  /// </summary>
  void FixDirection () {
    if ( Gravity.y != 0 ) {
      transform.localScale = new Vector3( Mathf.Sign( Direction.x ) * Mathf.Abs(transform.localScale.x), -Mathf.Sign( Gravity.y ) * Mathf.Abs(transform.localScale.y), transform.localScale.z);
      transform.eulerAngles = Vector3.zero;
    } else {
      transform.localScale = new Vector3( Mathf.Sign( Direction.x ) * Mathf.Abs(transform.localScale.x), Mathf.Sign( Gravity.x ) * Mathf.Abs(transform.localScale.y), transform.localScale.z);
      transform.eulerAngles = new Vector3( 0, 0, 90 );
    }

    // Gives the speech child the same x sign as the parent, so their combined scale stays positive
    // and the text is never mirrored.
    Vector3 talkDescale = new Vector3( transform.localScale.x > 0 ? 1 : -1, 1, 1 );
    if ( _talkSprite.transform.localScale != talkDescale ) {
      _talkSprite.transform.localScale = talkDescale;
    }
  }


  /// <summary>
  /// Does nothing without a GameManager, so the walker stays active in other scenes.
  /// </summary>
  public void Deactivate () {
    if ( GameManager.HaveInstance ) {
      rigidbody.velocity = Vector3.zero;
      transform.position = new Vector3( 0, 0, -200 );
      IsActive = false;
      GameManager.ReusableObjectsFactory.DownReusableObject( this );
      gameObject.SetActive( false );
    }
  }

  public ReusableObjectType Type {
    get {
      return ReusableObjectType.X1;
    }
  }
  public bool IsActive { get; private set; }

  /// <summary>
  /// Only records the player's position; the impulse waits for the next FixedUpdate.
  /// </summary>
  public void KilledByShield ( Vector3 dirPosition ) {
    if ( !_killedByShield ) {
      _killedByShield = true;
      _dirPosition = dirPosition;
    }
  }


  /// <summary>
  /// Physical contact, not a trigger, kills the player unless the walker has already been knocked
  /// by the shield.
  /// </summary>
  void OnCollisionEnter ( Collision collision ) {
    if ( collision.gameObject.tag == "Player" && !_killedByShield ) {
      collision.gameObject.GetComponent<Player>().Die( Player.ActionState.DieByX1Shock );
    }
  }


  #region SERIALIZER
  /// <summary>
  /// Saves the position, rotation, Direction and Gravity as X/Y/Z tables, plus the pool type as an
  /// int.
  /// </summary>
  public Hashtable Serialization {
    get {
      Hashtable hash = new Hashtable();
      hash["Name"] = name;
      hash["X"] = transform.position.x;
      hash["Y"] = transform.position.y;
      hash["Z"] = transform.position.z;
      hash["RotationX"] = transform.eulerAngles.x;
      hash["RotationY"] = transform.eulerAngles.y;
      hash["RotationZ"] = transform.eulerAngles.z;
      Hashtable directionHash = new Hashtable();
      directionHash["X"] = Direction.x;
      directionHash["Y"] = Direction.y;
      directionHash["Z"] = Direction.z;
      hash["Direction"] = directionHash;
      Hashtable gravityHash = new Hashtable();
      gravityHash["X"] = Gravity.x;
      gravityHash["Y"] = Gravity.y;
      gravityHash["Z"] = Gravity.z;
      hash["Gravity"] = gravityHash;
      hash["ReusableObjectType"] = (int)Type;
      return hash;
    }
    set {
      // Clears leftover velocity and the cached down force before the new values load.
      rigidbody.velocity = Vector3.zero;
      _downForce = null;
      Hashtable hash = value;
      name = Convert.ToString( hash["Name"] );
      transform.position = new Vector3( Convert.ToSingle( hash["X"] ), Convert.ToSingle( hash["Y"] ), Convert.ToSingle( hash["Z"] ) );
      transform.eulerAngles = new Vector3( Convert.ToSingle( hash["RotationX"] ), Convert.ToSingle( hash["RotationY"] ), Convert.ToSingle( hash["RotationZ"] ) );
      Hashtable directionHash = (Hashtable)hash["Direction"];
      Direction = new Vector3( Convert.ToSingle( directionHash["X"] ), Convert.ToSingle( directionHash["Y"] ), Convert.ToSingle( directionHash["Z"] ) );
      Hashtable gravityHash = (Hashtable)hash["Gravity"];
      Gravity = new Vector3( Convert.ToSingle( gravityHash["X"] ), Convert.ToSingle( gravityHash["Y"] ), Convert.ToSingle( gravityHash["Z"] ) );
    }
  }
  #endregion
}
