/*
 * A poolable trigger volume that asks the scene's BossX2 to change its saw state whenever a
 * collider tagged Player enters it. It activates, parks at z -200 and returns to the pool in the
 * same way as the other markers, and it shows a saw icon in the editor.
 */
using System;
using RalviDex.ReusableObject;
using UnityEngine;

public class BossX2SawTrigger : MonoBehaviour, IReusableObject<ReusableObjectType>
{
  private BossX2 _bossX2;

  /// <summary>
  /// Finds the object named BossX2 on first use and caches its component. If no such object exists
  /// when the player first enters, the lookup throws.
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
      BossX2.ChangeSawState();
    }
  }

  public void OnTriggerExit(Collider collider)
  {
  }

  void OnDrawGizmos() {
    Gizmos.DrawIcon (this.transform.position, "saw.png", false);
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
      return ReusableObjectType.BossX2SawTrigger;
    }
  }

  public bool IsActive {
    get;
    private set;
  }
}
