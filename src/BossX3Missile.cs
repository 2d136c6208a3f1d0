/*
 * A missile launched by BossX3 that flies toward where the player was at launch, speeding up over
 * time while also carrying the boss's horizontal speed. It explodes when it leaves the screen area
 * around the camera or touches anything other than the boss, its beam or nuts. Exploding tells the
 * boss it may fire again and plays the explode animation and sound. The end of that animation
 * destroys the object.
 */
using System;
using RalviDex.ReusableObject;
using UnityEngine;

public class BossX3Missile : MonoBehaviour,IReusableObject<ReusableObjectType>
{
  private Vector3 _direction;
  private float _speedX;
  private float _speed = 10;
  private float _acc = 1;
  private BossX3 _x3;
  private PackedSprite _sprite;
  private bool _isExplosion;

  void Start ()
  {
  }

  /// <summary>
  /// Must be called on each new missile before it moves, since it sets the sprite callback, aim,
  /// speed and owner.
  /// </summary>
  public void Reset(Vector3 position, Vector3 target, float speedX, BossX3 x3)
  {
    if (_sprite == null)
    {
      _sprite = GetComponent<PackedSprite> ();
      _sprite.SetAnimCompleteDelegate(AnimComplete);
    }

    transform.position = position;

    // The direction is not normalized, so its length is the distance to the target, and the aimed
    // part of the velocity grows with that distance.
    _direction = target - transform.position;
    // 57.29578 converts radians to degrees, so the sprite points along the aim.
    transform.eulerAngles = new Vector3 (0, 0, 57.29578f * Mathf.Atan2 (_direction.y, _direction.x)); 

    // The aimed speed starts at zero, so at launch the missile drifts only with the boss's
    // x-speed.
    _speed = 0;

    _speedX = speedX;
    _x3 = x3;

    _sprite.PlayAnim ("idle");
    _isExplosion = false;

    Activate ();

    if (GameManager.FX_X3_MissileFire != null) {
      GameManager.FX_X3_MissileFire.PlayFX ();
    }
  }

  private void AnimComplete(SpriteBase sprite)
  {
    if (_sprite.GetCurAnim().name == "explode")
    {
      Destroy(gameObject);
    }
  }

  void FixedUpdate()
  {
    if (_isExplosion) {
      return;
    }

    // With _acc at 1, _speed reaches 1 after one second. For a target 10 units to the right and a
    // boss speed of 6, the velocity is then (6 + 10, 0, 0), or 16 along x.
    _speed += _acc * Time.deltaTime;
    Vector3 vdir = new Vector3 (_speedX, 0, 0) + _direction * _speed;
    Vector3 norm = vdir.normalized;
    transform.position += vdir * Time.deltaTime;
    transform.eulerAngles = new Vector3 (0, 0, 57.29578f * Mathf.Atan2 (norm.y, norm.x));

    // The missile explodes once it is more than half a screen width or height from the camera.
    Vector3 offRange = transform.position - Camera.main.transform.position;
    if (offRange.x < -GameManager.ScreenWidth / 2f || offRange.x > GameManager.ScreenWidth / 2f ||
      offRange.y > GameManager.ScreenHeight / 2f || offRange.y < -GameManager.ScreenHeight / 2f)
    {
      Explode();
    }
  }
	
  /// <summary>
  /// With the shield on, KilledByShield runs Explode, which sets _isExplosion, so the check below
  /// returns and the player is not hit.
  /// </summary>
  void OnTriggerEnter(Collider collider)
  {    
    if(collider.tag == "Player" && GameManager.IsShieldOn) {

      if (GameManager.FX_ShieldDamage != null) {
        GameManager.FX_ShieldDamage.PlayFX ();
      }

			transform.SendMessage ("KilledByShield", collider.transform.position);
		}

    if (_isExplosion) {
      return;
    }

    // The boss, its beam and nuts pass through without effect.
    if (collider.tag == "BossX3" || 
        collider.tag == "BossX3Beam" ||
        collider.tag == "Nut" ||
        collider.tag.StartsWith("GoldenNut")) {
      return;
    }

    if (collider.tag == "Player") {
      collider.gameObject.GetComponent<Player>().Die(Player.ActionState.DieByX3Missile);
    }

    Explode ();
  }

  /// <summary>
  /// The guard makes this run once per missile, so MissileExploded and the explosion sound fire
  /// only once even when the screen exit and a collision both call it.
  /// </summary>
  public void Explode()
  {    
    if (_isExplosion == false)
    {
      _x3.MissileExploded ();

			_isExplosion = true;
      _sprite.PlayAnim ("explode");
      if (GameManager.FX_X3_MissileFire != null) {
        GameManager.FX_X3_MissileFire.StopFX ();
      }

      if (GameManager.FX_X3_MissileExplosion != null) {
        GameManager.FX_X3_MissileExplosion.PlayFX ();
      }
    }
  }


  #region IReusableObject implementation

  public void Activate ()
  {    
    gameObject.SetActive (true);
    IsActive = true;
  }
  public void Deactivate (){
    IsActive = false;
    gameObject.SetActive (false);
    transform.position = new Vector3 (0, 0, -200);
    if (GameManager.ReusableObjectsFactory != null) {
      GameManager.ReusableObjectsFactory.DownReusableObject (this);
    } else {
      UnityEngine.Object.Destroy (this.gameObject);
    }
  }
  public ReusableObjectType Type {
    get {
      return ReusableObjectType.BossX3Missile;
    }
  }

  public bool IsActive {
    get;
    private set;
  }

  #endregion

  public void KilledByShield()
  {
    Explode ();
  }
}
