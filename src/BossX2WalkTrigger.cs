/*
 * A poolable trigger volume that calls ChangeWalkState on the scene's BossX2 whenever a collider
 * tagged Player enters it. Like the other markers, it parks at z -200 and returns to the pool on
 * deactivation, and it shows an icon in the editor.
 */
using System;
using RalviDex.ReusableObject;
using UnityEngine;

public class BossX2WalkTrigger : MonoBehaviour, IReusableObject<ReusableObjectType>
{
  private BossX2 _bossX2;

  /// <summary>
  /// Finds the object named BossX2 once and caches its component. If that object is missing when
  /// the player first enters, the lookup throws.
  /// </summary>
  private BossX2 BossX2
  {
    get
    {
      if (_bossX2 == null)
      {
        _bossX2 = GameObject.Find("BossX2").GetComponent<BossX2>();
      }
      return _bossX2;
    }
  }
	
  public void OnTriggerEnter(Collider collider)
  {
    if (collider.tag == "Player")
    {
      BossX2.ChangeWalkState();
    }
  }

  public void OnTriggerExit(Collider collider)
  {
  }

  void OnDrawGizmos() {
    Gizmos.DrawIcon (this.transform.position, "walk.png", false);
  }

  public void Activate() {
    gameObject.SetActive (true);
    IsActive = true;
  }
  public void Deactivate() {
    gameObject.SetActive (false);
    this.transform.position = new Vector3 (0, 0, -200);
    IsActive = false;
    if (GameManager.ReusableObjectsFactory != null) {
      GameManager.ReusableObjectsFactory.DownReusableObject (this);
    } else {
      UnityEngine.Object.Destroy (this.gameObject);
    }
  }

  public ReusableObjectType Type {
    get {
      return ReusableObjectType.BossX2WalkTrigger;
    }
  }

  public bool IsActive {
    get;
    private set;
  }
}
