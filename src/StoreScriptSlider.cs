/*
 * Keeps a store scroll list as wide as the screen by resetting its viewable width every frame. On
 * each enable after the first, it registers any unmanaged packed sprites and buttons under the
 * Mover child with the shared SpriteManager, and points each such button at StoreScript for its
 * click methods.
 */
using UnityEngine;

public class StoreScriptSlider : MonoBehaviour {
	private SpriteManager _spriteManager;
	private StoreScript _script;
	private bool _firstOnEnable = true;

	// Use this for initialization
	void Start() {
		_spriteManager = transform.parent.parent.FindChild("SpriteManager").GetComponent<SpriteManager>();
		_script = transform.parent.parent.FindChild("Script").GetComponent<StoreScript>();


	}

	// Update is called once per frame
	void Update() {
		var lst = this.GetComponent<UIScrollList>();

		lst.viewableArea = new Vector2(GameManager.ScreenWidth, lst.viewableArea.y);
	}

	private void OnEnable() {
		// The first enable is skipped because it comes before Start, while the manager and script
		// references are still null.
		if (_firstOnEnable) {
			_firstOnEnable = false;
			return;
		}

		var mover = transform.FindChild("Mover");
		var sprites = mover.GetComponentsInChildren<PackedSprite>();

		foreach (var sprite in sprites) {
			if (sprite.Managed == false) {
				sprite.Managed = true;
				sprite.manager = _spriteManager;
				_spriteManager.AddSprite(sprite);
			}
		}

		var btns = mover.GetComponentsInChildren<UIButton>();
		foreach (var btn in btns) {
			if (btn.Managed == false) {
				btn.Managed = true;
				btn.manager = _spriteManager;
				_spriteManager.AddSprite(btn);

				btn.scriptWithMethodToInvoke = _script;
			}
		}

	}
}
