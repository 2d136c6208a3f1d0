/*
 * Moves a hazard back and forth between a charge point and a strike point, hiding its sprite while
 * it sits inside a separate base sprite. A player it touches while striking gets smashed. Activate
 * places it at the charge point in the Striking state. FixedUpdate then alternates between
 * Striking and Charging, snapping to each end once it is within one step. A shielded touch
 * switches it to KilledByShield, a falling motion that ends in Deactivate and return to the pool.
 * The Serialization setter fills in the two points and speeds, which Activate then uses.
 */
using UnityEngine;
using System;
using System.Collections;
using RalviDex.ReusableObject;

public class Piston : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType> {
  public GameObject _pistonBotPrefab;
  public Vector3 _chargePosition;
  public Vector3 _strikePosition;
  public float _chargeSpeed;
  public float _strikeSpeed;
  /// <summary>
  /// Unit vector from the charge point to the strike point, recomputed in Activate. Charging moves
  /// along its negative.
  /// </summary>
  private Vector3 _direction;
  PistonState State { get; set; }
  PackedSprite _sprite;
  PackedSprite _bot;
  /// <summary>
  /// Last animation name given to the base, so BotPlayAnim can skip repeats.
  /// </summary>
  string _botAnim;
  DefaultFX _defaultFX;
  bool _isHide;
  /// <summary>
  /// Makes the first FixedUpdate after Activate hide the sprite, since the piston starts at the
  /// charge point inside the base.
  /// </summary>
  bool _firstUpdateAfterActivate;
  /// <summary>
  /// Set only when the player is smashed, so the "smash" checks rely on an earlier hit.
  /// </summary>
  Player _player;
  Vector3 _speed;
  Collider _insideCollider;


  void Start () {
    if ( Application.loadedLevelName != "gameplay" ) {
      Activate();
    }
  }


  void FixedUpdate () {
    if ( IsActive ) {

      // Runs before the lock check, so the sprite hides even while the game is locked.
      if ( _firstUpdateAfterActivate ) {
        _firstUpdateAfterActivate = false;
        _sprite.Hide( true );
        _isHide = true;
      }

      if ( GameManager.HaveInstance && GameManager.IsLocked ) return;

      switch ( State ) {
        case PistonState.Charging:
          // Step length for this tick; within one step of the end the piston snaps there instead
          // of overshooting. Example: charge speed 5 and a 0.02 s step give 0.1, so at 0.08 away
          // it lands on the charge point and turns to Striking.
          float distance = Time.deltaTime * _chargeSpeed;
          Vector3 position = transform.position;
          if ( Vector3.Distance( _chargePosition, position ) > distance ) {
            rigidbody.position -= _direction * distance;
          } else {
            rigidbody.position = _chargePosition;
            State = PistonState.Striking;
            _sprite.PlayAnim( "idle" );
          }
          // Visibility is tested on y only, against the base's lower edge (its centre minus half
          // its height). Rising past that edge hides the sprite and plays "with" on the base. A
          // smash still running at that moment kills the player.
          if ( !_isHide ) {
            if ( transform.position.y > _bot.transform.position.y - _bot.height / 2 ) {
              if ( _sprite.GetCurAnim() != null && _sprite.GetCurAnim().name == "smash" ) {
                _player.Die();
              }
              _sprite.Hide( true );
              _isHide = true;
              BotPlayAnim( "with" );
            }
          }
          break;

        case PistonState.Striking:
          distance = Time.deltaTime * _strikeSpeed;
          position = transform.position;
          if ( Vector3.Distance( _strikePosition, position ) > distance ) {
            rigidbody.position += _direction * distance;
          } else {
            rigidbody.position = _strikePosition;
            State = PistonState.Charging;
            // The strike effect is muted once the level is clear.
            if ( !GameManager.IsLevelClear ) {
              _defaultFX.PlayFX();
            }
          }
          if ( _isHide ) {
            // Dropping below the base's lower edge shows the sprite and plays "without" on the
            // base.
            if ( transform.position.y < _bot.transform.position.y - _bot.height / 2 ) {
              _sprite.Hide( false );
              _isHide = false;
              BotPlayAnim( "without" );
            }
          }
          break;
  
        case PistonState.KilledByShield:
          // Falls under gravity from its launch speed and is pooled once its speed passes about
          // 44.7. This state moves the transform, not the rigidbody position.
          _speed += Physics.gravity * Time.deltaTime;
          transform.position += _speed * Time.deltaTime;
          if ( _speed.sqrMagnitude > 2000 ) {
            Deactivate();
          }
          break;
      }
    }
  }


  public void Activate () {
    // The components, base sprite and inner collider are found or created once and reused across
    // pool cycles.
    if ( _defaultFX == null ) {
      _defaultFX = GetComponent<DefaultFX>();
    }
    if ( _sprite == null ) {
      _sprite = GetComponent<PackedSprite>();
      _sprite.SetAnimCompleteDelegate( AnimComplete );
      _bot = ( (GameObject)Instantiate( _pistonBotPrefab ) ).GetComponent<PackedSprite>();
      if ( _bot.Managed == false && null != GameManager.GamePlaySpriteManager ) {
        _bot.Managed = true;
        GameManager.GamePlaySpriteManager.AddSprite( _bot );
      }
      // FindChild needs a child named "InsideCollider".
      _insideCollider = transform.FindChild("InsideCollider").collider;
    }
    _bot.gameObject.SetActive( true );
    gameObject.SetActive( true );
    // Turns the inner collider back on after KilledByShield disabled it.
    _insideCollider.enabled = true;
    transform.position = _chargePosition;
    _direction = ( _strikePosition - _chargePosition ).normalized;
    // Starting at the charge point in the Striking state makes the first move a strike.
    State = PistonState.Striking;
    // Places the base one full base height below the charge point.
    _bot.transform.position = _chargePosition - new Vector3( 0, _bot.height, 0 );
    _sprite.PlayAnim( "idle" );
    BotPlayAnim( "with" );
    _firstUpdateAfterActivate = true;
    IsActive = true;
  }


  /// <summary>
  /// When the piston's "smash" animation ends, the smashed player dies.
  /// </summary>
  void AnimComplete ( SpriteBase sprite ) {
    if ( _sprite.GetCurAnim().name == "smash" ) {
      _player.Die();
    }
  }


  /// <summary>
  /// Hides the base and piston, parks them at z -200 and returns them to the pool. State is left as
  /// is, and Activate resets it.
  /// </summary>
  public void Deactivate () {
    _bot.gameObject.SetActive( false );
    gameObject.SetActive( false );
    transform.position = new Vector3( 0, 0, -200 );
    IsActive = false;
    GameManager.ReusableObjectsFactory.DownReusableObject( this );
  }


  public ReusableObjectType Type {
    get {
      return ReusableObjectType.Piston;
    }
  }
  public bool IsActive { get; private set; }


  /// <summary>
  /// A shielded touch knocks the piston away. Otherwise only the Striking phase smashes the player,
  /// so touches while charging do nothing.
  /// </summary>
  void OnTriggerEnter ( Collider other ) {
    if ( other.tag == "Player" && GameManager.IsShieldOn ) {
      if ( null!=GameManager.FX_ShieldDamage ) {
        GameManager.FX_ShieldDamage.PlayFX();
      }
      transform.SendMessage( "KilledByShield", other.transform.position );
    } else if ( State == PistonState.Striking && other.tag == "Player" ) {
      _player = other.GetComponent<Player>();
      _player.Smash();
    }
  }


  /// <summary>
  /// Plays on the base only when the name changes, so calling this every tick never restarts the
  /// animation.
  /// </summary>
  void BotPlayAnim ( string botAnim ) {
    if ( _botAnim != botAnim ) {
      _botAnim = botAnim;
      _bot.PlayAnim( _botAnim );
    }
  }


  /// <summary>
  /// The state guard lets only one knock apply. It launches the piston at 20 units per second away
  /// from the player's position.
  /// </summary>
  public void KilledByShield ( Vector3 dirPosition ) {
    if ( State != PistonState.KilledByShield ) {
      BotPlayAnim( "without" );
      _insideCollider.enabled = false;
      State = PistonState.KilledByShield;
      _speed = ( transform.position - dirPosition ).normalized * 20;
    }
  }

  #region SERIALIZER
  /// <summary>
  /// Stores the name, both points, both speeds, rotation and pool type. The current position is not
  /// saved, because Activate resets it to the charge point.
  /// </summary>
  public Hashtable Serialization {
    get {
      Hashtable hash = new Hashtable();
      hash["Name"] = name;
      Hashtable chargePositionHash = new Hashtable();
      chargePositionHash["X"] = _chargePosition.x;
      chargePositionHash["Y"] = _chargePosition.y;
      chargePositionHash["Z"] = _chargePosition.z;
      hash["ChargePosition"] = chargePositionHash;
      Hashtable strikePositionHash = new Hashtable();
      strikePositionHash["X"] = _strikePosition.x;
      strikePositionHash["Y"] = _strikePosition.y;
      strikePositionHash["Z"] = _strikePosition.z;
      hash["StrikePosition"] = strikePositionHash;
      hash["ChargeSpeed"] = _chargeSpeed;
      hash["StrikeSpeed"] = _strikeSpeed;
      hash["RotationX"] = transform.eulerAngles.x;
      hash["RotationY"] = transform.eulerAngles.y;
      hash["RotationZ"] = transform.eulerAngles.z;
      hash["ReusableObjectType"] = (int)Type;
      return hash;
    }
    // Does not recompute _direction, so Activate must run afterwards for new points to take
    // effect.
    set {
      Hashtable hash = value;
      name = Convert.ToString( hash["Name"] );
      transform.eulerAngles = new Vector3( Convert.ToSingle( hash["RotationX"] ), Convert.ToSingle( hash["RotationY"] ), Convert.ToSingle( hash["RotationZ"] ) );
      Hashtable chargeHash = (Hashtable)hash["ChargePosition"];
      _chargePosition = new Vector3( Convert.ToSingle( chargeHash["X"] ), Convert.ToSingle( chargeHash["Y"] ), Convert.ToSingle( chargeHash["Z"] ) );
      Hashtable strikeHash = (Hashtable)hash["StrikePosition"];
      _strikePosition = new Vector3( Convert.ToSingle( strikeHash["X"] ), Convert.ToSingle( strikeHash["Y"] ), Convert.ToSingle( strikeHash["Z"] ) );
      _chargeSpeed = Convert.ToSingle( hash["ChargeSpeed"] );
      _strikeSpeed = Convert.ToSingle( hash["StrikeSpeed"] );
    }
  }
  #endregion


  enum PistonState {
    Charging,
    Striking,
    KilledByShield,
  }

}
