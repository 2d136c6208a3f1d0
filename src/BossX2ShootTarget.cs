/*
 * A poolable marker for a shoot target that draws an editor icon at its position and is switched
 * on and off through the reusable-object interface. On deactivation it parks at z -200 and returns
 * to the shared factory, or destroys itself if there is no factory.
 */
using System;
using RalviDex.ReusableObject;
using UnityEngine;

public class BossX2ShootTarget : MonoBehaviour, IReusableObject<ReusableObjectType>
{ 
  void OnDrawGizmos() {
    Gizmos.DrawIcon (this.transform.position, "targetHorn.png", false);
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
      return ReusableObjectType.BossX2ShootTarget;
    }
  }

  public bool IsActive {
    get;
    private set;
  }
}
