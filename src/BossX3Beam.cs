/*
 * A beam segment under the boss that reports to the parent BossX3 every physics step a collider
 * tagged Player stays inside it. The boss then decides whether the contact kills, based on whether
 * the beam is in its firing phase.
 */
using UnityEngine;

public class BossX3Beam : MonoBehaviour
{
  private BossX3 _bossX3;

  private BossX3 BossX3
  {
    get
    {
      if (_bossX3 == null)
      {
        _bossX3 = transform.parent.GetComponent<BossX3>();
      }
      return _bossX3;
    }
  }

  void Start ()
  {
  }

  void OnTriggerStay(Collider collider)
  {
    if (collider.tag == "Player")
    {
      BossX3.BeamDamagedDIR();
    }
  }
}
