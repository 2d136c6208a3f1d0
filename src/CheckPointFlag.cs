/*
 * Keeps a checkpoint flag mirrored to face the player, and plays a checkpoint effect when its turn
 * animation finishes.
 */
using UnityEngine;

public class CheckPointFlag : MonoBehaviour {
		
	private PackedSprite _sprite;
		
	private Transform _player;
	private int _direction = 1;
	
	void Start () {
		_sprite = GetComponent<PackedSprite>();
		_sprite.SetAnimCompleteDelegate(AnimComplete);
	}
	
	void AnimComplete(SpriteBase sprite) {
		if (_sprite.GetCurAnim().name == "turn") {
			GameManager.FX_Checkpoint2.PlayFX();
		}
	}
		
		
	void Update () {
		
		if (_player == null && GameObject.Find("Player") != null) {
			_player = GameObject.Find("Player").transform;
		}
		
		if (_player == null) {
			return;
		}
		
		// A 2-unit dead zone prevents flicker. With the flag at x 10, it mirrors once the player
		// passes 12 and turns back only when the player goes below 8.
		if (_player.transform.position.x - 2f > transform.position.x && 
			_direction != -1) {
			transform.localScale = new Vector3(-1, 1, 1);
			_direction = -1;
		} else if (_player.transform.position.x + 2f < transform.position.x &&
			_direction != 1) {
			transform.localScale = new Vector3(1, 1, 1);
			_direction = 1;
		}
	}
}
