/*
 * Relays a shielded player's touch to the parent's KilledByShield with the player's position,
 * after playing the shield-damage effect.
 */
using UnityEngine;

public class ShieldAffectedCollider : MonoBehaviour {

  void OnTriggerEnter ( Collider other ) {
    if ( other.tag == "Player" && GameManager.IsShieldOn ) {
      if ( null!=GameManager.FX_ShieldDamage ) {
        GameManager.FX_ShieldDamage.PlayFX();
      }
      transform.parent.SendMessage( "KilledByShield", other.transform.position );
    }
  }

}
