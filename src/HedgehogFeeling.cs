/*
 * Shows a hedgehog sprite that marks the direction of the object named "Vortex" while a happy or
 * sad hedgehog effect plays. Reset must run first: it lazily caches sprites, picks one of three
 * child hedgehogs, finds Vortex and Player, and only then sets IsActive. Each Update either places
 * and animates the sprite, or hides it.
 */
using UnityEngine;

public class HedgehogFeeling : MonoBehaviour {

	Transform _jail, _camera, _player;
	PackedSprite _sprite;
	PackedSprite[] _hedgehog = new PackedSprite[3];
	float _side;
	int _id;


	bool IsActive { get; set; }




	void Init() {
		_sprite = GetComponent<PackedSprite>();
		// Edge margin from the larger sprite side, e.g. a 50x40 sprite gives _side = 40.
		_side = Mathf.Max(_sprite.height, _sprite.width) * 0.8f;
		for (int i = 0; i < _hedgehog.Length; i++) {
			// Expects children named Hedgehog1, Hedgehog2 and Hedgehog3.
			_hedgehog[i] = transform.FindChild("Hedgehog" + (i + 1)).GetComponent<PackedSprite>();
		}
	}

	public void Reset() {
		if (_sprite == null) Init();

		IsActive = false;
		// Level 7 gives 7 % 3 = 1, i.e. Hedgehog2. Without a GameManager, the integer Random.Range
		// picks 0 to 2.
		_id = GameManager.HaveInstance ? GameManager.LevelManager.SelectedLevel % 3 : Random.Range(0, 3);
		for (int i = 0; i < _hedgehog.Length; i++) {
			_hedgehog[i].RevertToStatic();
			_hedgehog[i].Hide(true);
		}
		GameObject temp = GameObject.Find("Vortex");
		// If either object is missing, IsActive stays false and Update does nothing.
		if (temp != null) _jail = temp.transform;
		else return;
		temp = GameObject.Find("Player");
		if (temp != null) _player = temp.transform;
		else return;
		_camera = Camera.main.transform;
		IsActive = true;
	}


	void Update() {
		if (!IsActive) return;
		Vector3 pos = new Vector3(_player.position.x, _player.position.y, 0);
		// A timeScale of 0 falls through to the hiding code below.
		if (Time.timeScale > 0) {
			if (GameManager.FX_Hedgehog_Happy.IsPlaying || GameManager.FX_Hedgehog_Sad.IsPlaying) {
				if (Vector3.Distance(_jail.position, _player.position) > 5 && !GameManager.IsTutorialTip) {
					float _angle = Mathf.Atan2(_jail.position.y - pos.y, _jail.position.x - pos.x);
					while (_angle < 0) _angle += 2 * Mathf.PI;
					// Screen bounds around the camera, inset 0.8*_side vertically and _side
					// horizontally.
					float _t = _camera.position.y + GameManager.ScreenHeight / 2 - _side * 0.8f;
					float _b = _camera.position.y - GameManager.ScreenHeight / 2 + _side * 0.8f;
					float _l = _camera.position.x - GameManager.ScreenWidth / 2 + _side;
					float _r = _camera.position.x + GameManager.ScreenWidth / 2 - _side;
					// The diagonal angle splits directions into top, left, bottom and right
					// sectors. A 16x9 screen gives about 0.51 rad, so π/2 falls in the top sector.
					float _angleMin = Mathf.Atan2(GameManager.ScreenHeight, GameManager.ScreenWidth);
					float _tg = Mathf.Tan(_angle);
					Vector3 _cross = Vector3.zero;
					if (_angle >= _angleMin && _angle <= Mathf.PI - _angleMin) {
						// Intersects the line through the Vortex and player with y = _t.
						_cross = new Vector3((_t - _jail.position.y) / _tg + _jail.position.x, _t, 0);
					} else if (_angle >= Mathf.PI - _angleMin && _angle <= Mathf.PI + _angleMin) {
						_cross = new Vector3(_l, _jail.position.y + (_l - _jail.position.x) * _tg, 0);
					} else if (_angle >= Mathf.PI + _angleMin && _angle <= 2 * Mathf.PI - _angleMin) {
						_cross = new Vector3((_b - _jail.position.y) / _tg + _jail.position.x, _b, 0);
					} else if (_angle <= _angleMin || _angle >= 2 * Mathf.PI - _angleMin) {
						_cross = new Vector3(_r, _jail.position.y + (_r - _jail.position.x) * _tg, 0);
					}
						
					Vector3 _mean = (_jail.position + pos) / 2;
					// Takes whichever is nearer the player: the edge point or the midpoint.
					if (Vector3.Distance(_cross, pos) < Vector3.Distance(_mean, pos))
						transform.position = _cross;
					else 
						transform.position = _mean;

					if (_sprite.IsHidden()) {
						_sprite.Hide(false);
						_hedgehog[_id].Hide(false);
					}

					if (GameManager.FX_Hedgehog_Happy.IsPlaying) {
						// Restarts only after the clip ends, so it loops while the effect plays.
						if (!_hedgehog[_id].IsAnimating())
							_hedgehog[_id].PlayAnim("happy");
					} else if (GameManager.FX_Hedgehog_Sad.IsPlaying) {
						if (!_hedgehog[_id].IsAnimating())
							_hedgehog[_id].PlayAnim("sad");
					}
					return;
				}
			}
		} 
		// Reached when inactive, paused, near, during a tip, or with no effect playing.
		if (!_sprite.IsHidden()) {
			_sprite.RevertToStatic();
			_hedgehog[_id].RevertToStatic();
			_sprite.Hide(true);
			_hedgehog[_id].Hide(true);
		}
	}

}
