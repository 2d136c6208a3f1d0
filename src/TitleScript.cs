/*
 * Drives the title screen: each enable restarts the Escape delay and defers the sound-state sync
 * and the Title page view to the next Update. SetSound reads IsMute from PlayerPrefs into the
 * toggle and the AudioListener volume, SoundClick writes it back, and the click handlers play a
 * sound and bring in other panels.
 */
using System;
using UnityEngine;

public class TitleScript : MonoBehaviour {
	private float _waitToBack;
	private bool _logPageViewNextUpdate;

	private UIStateToggleBtn SoundButton { get; set; }

	void Start() {
		//Destroy the reset btn if any (it just have to be enabled to show in the editor)
		if (GameObject.Find("ResetButton") != null) Destroy(GameObject.Find("ResetButton").gameObject);

		// Portuguese players see the logo's pt animation.
		if (Strings.MyLanguage.Value == SystemLanguage.Portuguese) {
			GameObject.Find("Logo").GetComponent<PackedSprite>().PlayAnim("pt");
		}
	}

	private bool _setSoundNextUpdate;


	void OnEnable() {
		_waitToBack = Constants.WaitToBack;
		_setSoundNextUpdate = true;
		_logPageViewNextUpdate = true;
	}

	/// <summary>
	/// The toggle is looked up on first use and then reused.
	/// </summary>
	void SetSound() {
		if (SoundButton == null) {
			SoundButton = transform.parent.FindChild("SoundButton").GetComponent<UIStateToggleBtn>();
		}


		// A missing IsMute key counts as 0, so sound starts on.
		var isMute = PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), 0) == 1;
		if (!isMute) {
			SoundButton.SetToggleState("on");
			AudioListener.volume = 1f;
		} else {
			SoundButton.SetToggleState("off");
			AudioListener.volume = 0f;
		}
	}

	// Update is called once per frame
	void Update() {
		if (_logPageViewNextUpdate) {
			Google.analytics.logPageView("Title");
			_logPageViewNextUpdate = false;
		}

		if (_setSoundNextUpdate) {
			_setSoundNextUpdate = false;
			SetSound();
		}

		// Escape is ignored until Constants.WaitToBack seconds have passed since the last enable,
		// and also while GameManager.CanBack is false.
		if (_waitToBack > 0f) {
			_waitToBack -= Time.deltaTime;
		} else if (Input.GetKeyDown(KeyCode.Escape) && GameManager.CanBack) {
			// Choosing Yes only sets QuitWhenClose; checkQuit, passed as the popup's final action,
			// quits the application only when that flag is set.
			Action quitWhenClose = () => {
				GameManager.QuitWhenClose = true;
			};

			Action checkQuit = () => {
				if (GameManager.QuitWhenClose) {
					Application.Quit();
				}
			};
			GameManager.PopupScript.EnqueueShow(new PopupItem(
				Strings.Get(StringsKeys.PlayTomorrowTitle),
				Strings.Get(StringsKeys.PlayTomorrowContent),
				StringsKeys.No,
				() => {
				},
				StringsKeys.Free,
				null,
				StringsKeys.Yes,
				quitWhenClose,
				checkQuit
			));
		}
	}

	public void MoreGamesClick() {
		GameManager.FX_ButtonForward.Play();
		Application.OpenURL("market://search?q=pub:\"Sample Games Studio\"");

		Google.analytics.logEvent("Title", "MoreGames", "Show");
	}

	public void SoundClick() {
		// Any state name other than on or off leaves the setting unchanged.
		if (SoundButton.StateName == "on") {
			PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 0);
			PlayerPrefs.Save();
			AudioListener.volume = 1f;
		} else 	if (SoundButton.StateName == "off") {
			PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 1);
			PlayerPrefs.Save();
			AudioListener.volume = 0f;
		}
	}

	void CreditsClick() {
		GameManager.FX_ButtonForward.Play();
		GameManager.PanelManager.BringIn("Credits", UIPanelManager.MENU_DIRECTION.Forwards);
	}

	void StoreClick() {
		GameManager.FX_ButtonForward.Play();
		GameManager.PanelManager.BringIn("Store", UIPanelManager.MENU_DIRECTION.Forwards);
	}

	void PlayClick() {
		if (GameManager.IsPirated) return;
		GameManager.FX_ButtonForward.Play();
		GameManager.PanelManager.BringIn("WorldSelect", UIPanelManager.MENU_DIRECTION.Forwards);
	}

	void ResetClick() { }
}
