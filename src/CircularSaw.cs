/*
 * Moves a saw sprite along a list of waypoints at a fixed speed, looping from the last waypoint
 * back to the first. A player who touches it dies unless the shield is on. Activate creates the
 * path markers and a second "mini" sprite, and Update then drives the movement. A shielded touch
 * calls KilledByShield, which switches Update to a falling motion until Deactivate returns the saw
 * to the pool. Activate does not move the saw, so its starting point comes from the Serialization
 * setter, which places it on the first waypoint.
 */
using UnityEngine;
using System;
using System.Collections;
using RalviDex.ReusableObject;

public class CircularSaw : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType> {
  public GameObject _circularSawPathPrefab;
  public GameObject _circularSawMiniPrefab;
  /// <summary>
  /// Waypoints in travel order, with index 0 as the start the loop returns to. Update reads index 1
  /// right after Activate, so at least two points are needed.
  /// </summary>
  public Vector3[] _sequencePositions;
  /// <summary>
  /// Index of the waypoint the saw is heading to. Index 0 is never targeted, because reaching the
  /// end teleports the saw onto point 0 and aims it at 1.
  /// </summary>
  int _nextPosition;
  PackedSprite _sprite;
  bool _killedByShield;
  Vector3 _vectorSpeed;
  /// <summary>
  /// Marker sprite shown at the start point as the saw nears the end of an open path. It is then
  /// moved to the end point and faded out when the saw jumps back. It is never shown when the first
  /// and last waypoints are equal.
  /// </summary>
  PackedSprite _mini;
  Transform _player;

  /// <summary>
  /// Finds the object named "Player" on first use and caches it. The .transform access throws if no
  /// such object exists.
  /// </summary>
  Transform Player {
    get {
      if ( _player == null ) _player = GameObject.Find("Player").transform;
      return _player;
    }
  }

  void Start () {
    if ( Application.loadedLevelName != "gameplay" ) {
      Activate();
    }
  }

  void Update () {
    
    if ( IsActive ) {
      if ( GameManager.HaveInstance && GameManager.IsLocked ) return;

      if ( !_killedByShield ) {
        
        Vector3 lastSequencePosition = _sequencePositions[_sequencePositions.Length - 1];
        Vector3 position = transform.position;
        Vector3 destination = _sequencePositions[_nextPosition];
        bool isLastPosition = _nextPosition == _sequencePositions.Length - 1;

        Vector3 dir = ( destination - position ).normalized;

        // Moves 6 units per second toward the current target.
        transform.position += dir * 6 * Time.deltaTime;
        // Overshoot test: once the saw passes or lands on the destination, the direction to it
        // flips or becomes zero and no longer equals dir. Example: from x 0 toward x 1 with a 1.2
        // step, the new direction is -x, so the next waypoint is taken. The position is not
        // snapped back.
        if ( ( destination - transform.position ).normalized != dir ) {
          // Beyond the destination position
          if ( isLastPosition ) {
            _nextPosition = 1;
            transform.position = _sequencePositions[0];
            // Back to start position, play the reset-path-position animation
            if ( lastSequencePosition != _sequencePositions[0] ) {
              _mini.transform.position = lastSequencePosition;
              _mini.Hide( false );
              _mini.PlayAnim( "hide" );
            }
          } else {
            _nextPosition++;
          }
        }

        // Within 2 units of the last waypoint on an open path, the mini appears at the start
        // point, where the saw will reappear. The IsHidden check stops it from restarting "show"
        // every frame.
        if ( Vector3.Distance( transform.position, lastSequencePosition ) < 2 && lastSequencePosition != _sequencePositions[0] && _mini.IsHidden() ) {
          _mini.transform.position = _sequencePositions[0];
          _mini.Hide( false );
          _mini.PlayAnim( "show" );
        }

      } else {
        // After a shield knock, gravity bends the launch velocity each frame. The saw is pooled
        // once its speed passes about 44.7, the square root of 2000.
        _vectorSpeed += Physics.gravity * Time.deltaTime;
        transform.position += _vectorSpeed * Time.deltaTime;
        if ( _vectorSpeed.sqrMagnitude > 2000 ) {
          Deactivate();
        }

        // Points the saw along its flight path: Atan2 of the velocity, converted from radians to
        // degrees and turned half a circle.
        transform.eulerAngles = new Vector3( 0, 0, 180 + 57.29578f * Mathf.Atan2( _vectorSpeed.y, _vectorSpeed.x ) );

      }

      // The saw sound's volume follows the distance to the player on every active frame.
      if ( GameManager.FX_SawArea != null ) {
        float distance = Vector3.Distance( transform.position, Player.position );
        GameManager.FX_SawArea.UpdateVolume( distance );
      }

    }

  }


  public void Activate () {
    // The sprite and mini are created once per object and kept across pool reuse. Under
    // GameManager, the mini is handed to the gameplay sprite manager.
    if ( _sprite == null ) {
      _sprite = GetComponent<PackedSprite>();
    }
    if ( _mini == null ) {
      _mini = ( (GameObject)Instantiate( _circularSawMiniPrefab ) ).GetComponent<PackedSprite>();
      if ( GameManager.HaveInstance ) {
        _mini.Managed = true;
        GameManager.GamePlaySpriteManager.AddSprite( _mini );
      }
      _mini.Hide( true );
      _mini.SetAnimCompleteDelegate( MiniAnimComplete );
    }
    gameObject.SetActive( true );
    IsActive = true;
    // Restarts the route toward waypoint 1 without moving the saw.
    _nextPosition = 1;
    _sprite.PlayAnim( "active" );
    collider.enabled = true;
    // Path markers are laid again on every activation.
    FillPath();
    if ( GameManager.FX_SawArea != null ) {
      GameManager.FX_SawArea.PlayFX();
    }
  }


  /// <summary>
  /// Hides the mini only when its "hide" animation ends, so after "show" it stays visible.
  /// </summary>
  void MiniAnimComplete ( SpriteBase sprite ) {
    if ( _mini.GetCurAnim().name == "hide" ) {
      _mini.Hide( true );
    }
  }


  /// <summary>
  /// Lays path markers one marker width apart along each segment, plus one on every waypoint.
  /// Example: waypoints (0,0) and (10,0) with width 4 give markers at 0, 4, 8 and 10, leaving a
  /// shorter last gap.
  /// </summary>
  void FillPath () {
    Vector3 lastCreatedPosition = _sequencePositions[0];
    for ( int i = 1; i < _sequencePositions.Length; i++ ) {
      Vector3 endPosition = _sequencePositions[i];
      CreatePath( lastCreatedPosition );
      Vector3 dir = ( endPosition - lastCreatedPosition ).normalized;
      // The width must be positive, since the while loop only ends when the remaining distance
      // drops to it.
      float spacing = _circularSawPathPrefab.GetComponent<PackedSprite>().width;
      while ( Vector3.Distance( lastCreatedPosition, endPosition ) > spacing ) {
        lastCreatedPosition += dir * spacing;
        CreatePath( lastCreatedPosition );
      }
      lastCreatedPosition = endPosition;
    }
    CreatePath( lastCreatedPosition );
  }


  /// <summary>
  /// With GameManager present, markers come from the pool and are registered with the sprite
  /// manager only once, tracked by the Managed flag. Otherwise the prefab is instantiated directly.
  /// </summary>
  void CreatePath ( Vector3 position ) {
    if ( GameManager.HaveInstance ) {
      BasicReusableObject go = (BasicReusableObject)GameManager.ReusableObjectsFactory.RiseReusableObject( ReusableObjectType.CircularSawPath );
      go.Activate();
      go.transform.position = position;
      PackedSprite packedSprite = go.GetComponent<PackedSprite>();
      if ( packedSprite.Managed == false ) {
        packedSprite.Managed = true;
        GameManager.GamePlaySpriteManager.AddSprite( packedSprite );
      }
    } else {
      GameObject go = (GameObject)Instantiate( _circularSawPathPrefab );
      go.transform.position = position;
    }
  }


  /// <summary>
  /// Clears the shield state so a reused saw follows its path again. It then parks the saw at z
  /// -200 and returns it to the pool, which requires GameManager.
  /// </summary>
  public void Deactivate () {
    _killedByShield = false;
    _vectorSpeed = Vector3.zero;
    gameObject.SetActive( false );
    transform.position = new Vector3( 0, 0, -200 );
    IsActive = false;
    GameManager.ReusableObjectsFactory.DownReusableObject( this );
  }


  public ReusableObjectType Type {
    get {
      return ReusableObjectType.CircularSaw;
    }
  }
  public bool IsActive { get; private set; }


  /// <summary>
  /// A shielded player sends KilledByShield to this object with the player's position. An
  /// unshielded player dies.
  /// </summary>
  void OnTriggerEnter ( Collider other ) {
    if ( other.tag == "Player" && GameManager.IsShieldOn ) {
      if ( null!=GameManager.FX_ShieldDamage ) {
        GameManager.FX_ShieldDamage.PlayFX();
      }
      transform.SendMessage( "KilledByShield", other.transform.position );
    } else if ( other.tag == "Player" ) {
      other.GetComponent<Player>().DieByCircularSaw();
    }
  }

  
  /// <summary>
  /// Launches the saw away from the given point at 20 units per second. It disables the collider so
  /// no more touches register, and repeat calls are ignored.
  /// </summary>
  public void KilledByShield ( Vector3 dirPosition ) {
    if ( !_killedByShield ) {
      collider.enabled = false;
      _killedByShield = true;
      _vectorSpeed = ( transform.position - dirPosition ).normalized * 20;
    }
  }


  /// <summary>
  /// The mini is a separate object, so it is destroyed together with the saw.
  /// </summary>
  void OnDestroy () {
    if ( _mini != null ) {
      Destroy( _mini.gameObject );
    }
  }


#region SERIALIZER
  /// <summary>
  /// Saves the name, rotation, pool type as an int and the waypoints as X/Y/Z tables. Position is
  /// not stored because the setter derives it from the first waypoint.
  /// </summary>
  public Hashtable Serialization {
    get {
      Hashtable hash = new Hashtable();
      hash["Name"] = name;
      hash["RotationX"] = transform.eulerAngles.x;
      hash["RotationY"] = transform.eulerAngles.y;
      hash["RotationZ"] = transform.eulerAngles.z;
      hash["ReusableObjectType"] = (int)Type;
      ArrayList positions = new ArrayList();
      foreach ( Vector3 position in _sequencePositions ) {
        Hashtable positionHash = new Hashtable();
        positionHash["X"] = position.x;
        positionHash["Y"] = position.y;
        positionHash["Z"] = position.z;
        positions.Add( positionHash );
      }
      hash["SequencePositions"] = positions;
      return hash;
    }
    set {
      Hashtable hash = value;
      name = Convert.ToString( hash["Name"] );
      transform.eulerAngles = new Vector3( Convert.ToSingle( hash["RotationX"] ), Convert.ToSingle( hash["RotationY"] ), Convert.ToSingle( hash["RotationZ"] ) );
      // Expects an ArrayList of Hashtables. An empty list leaves no first waypoint, and the last
      // line then throws.
      ArrayList positions = (ArrayList)hash["SequencePositions"];
      _sequencePositions = new Vector3[positions.Count];
      for ( int i = 0; i < positions.Count; i++ ) {
        Hashtable positionHash = (Hashtable)positions[i];
        _sequencePositions[i] = new Vector3( Convert.ToSingle( positionHash["X"] ), Convert.ToSingle( positionHash["Y"] ), Convert.ToSingle( positionHash["Z"] ) );
      }
      transform.position = _sequencePositions[0];
    }
  }
#endregion

}
