/*
 * Runs the in-game overlay. Init looks up the pause screen, its labels and the four gameplay
 * buttons by name, then pins those buttons at fixed offsets from the left screen edge. Update
 * turns Escape or the Pause button into pause or resume, and maps the Reset, Checkpoint and Shield
 * buttons to the same handlers the on-screen buttons use. Checkpoint, shield and skip spend stock
 * through GameManager.ItemsManager, refresh the labels and log use or shortage to analytics.
 * Pausing freezes Time.timeScale and silences audio, and resume restores both. PauseScreen is
 * assigned only in Init, so Init has to run before Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUD : MonoBehaviour
{
    /// <summary>
    /// Radius in menu-camera world units around each HUD button; a touch inside it counts as a
    /// button press rather than gameplay input (see IsGameTouch).
    /// </summary>
    private float _safeDistance = 2.0f;
    /// <summary>
    /// Time left before another pause key press is accepted; set to 0.2 on each toggle and counted
    /// down in Update.
    /// </summary>
    private float _waitEscape;
    private Camera _menuCamera;
    private Player _player;
    /// <summary>
    /// Set when pausing and cleared by the next Update that gets past the pause key check.
    /// </summary>
    private bool _firstUpdateAfterPause;
    /// <summary>
    /// Cache of display names keyed by world id 0 to 4, built on first use by GetWorldName.
    /// </summary>
    private IDictionary<int, string> _worldName;

    #region UIElements

    private UIButton CheckPointButton { get; set; }

    private UIButton RestartButton { get; set; }

    private UIButton ShieldButton { get; set; }

    private SpriteText ShieldLabel { get; set; }

    private SpriteText CheckpointLabel { get; set; }

    private SpriteText LevelLabel { get; set; }

    private SpriteText SkipLabel { get; set; }

    private UIButton PauseButton { get; set; }

    private UIStateToggleBtn SoundButton { get; set; }

    private GameObject PauseScreen { get; set; }

    #endregion //UIElements

    /// <summary>
    /// Builds the name table on the first call from localized strings, replacing line breaks with
    /// spaces so multi-line names read as one line in the level label. An id outside 0..4 makes the
    /// dictionary lookup throw KeyNotFoundException.
    /// </summary>
    private string GetWorldName(int id)
    {
        if (_worldName == null)
        {
            _worldName = new Dictionary<int, string>();
            _worldName[0] = Strings.Get(StringsKeys.WorldPlatform).Replace("\n", " ");
            _worldName[1] = Strings.Get(StringsKeys.World01Name).Replace("\n", " ");
            _worldName[2] = Strings.Get(StringsKeys.World01RushName).Replace("\n", " ");
            _worldName[3] = Strings.Get(StringsKeys.World02Name).Replace("\n", " ");
            _worldName[4] = Strings.Get(StringsKeys.World02RushName).Replace("\n", " ");
        }
        return _worldName[id];
    }

    /// <summary>
    /// Relies on Init having already assigned PauseScreen; hides the pause overlay at start.
    /// </summary>
    private void Start()
    {
        PauseScreen.gameObject.SetActive(false);
    }

    /// <summary>
    /// Must be called once before the HUD is used. It resolves every UI reference by GameObject
    /// name and child path, so renaming any of those scene objects fails at the first lookup.
    /// Afterwards it moves the four buttons horizontally relative to the left screen edge and keeps
    /// their y. For example, with ScreenWidth 16 the restart button lands at x = -8 + 4.85 = -3.15.
    /// </summary>
    public void Init()
    {
        #region OnAwake

        PauseScreen = GameObject.Find("Pause").gameObject;
        SoundButton =
            PauseScreen.transform.FindChild("LeftPanel").FindChild("SoundButton").GetComponent
                <UIStateToggleBtn>();
        LevelLabel =
            PauseScreen.transform.FindChild("MainPanel").FindChild("LevelLabel").GetComponent<SpriteText>();
        SkipLabel =
            PauseScreen.transform.FindChild("LeftPanel").FindChild("SkipButton").FindChild("SkipLabel").GetComponent<SpriteText>();
        
        CheckPointButton = GameObject.Find("CheckPointButton").GetComponent<UIButton>();
        RestartButton = GameObject.Find("RestartButton").GetComponent<UIButton>();
        ShieldButton = GameObject.Find("ShieldButton").GetComponent<UIButton>();
        PauseButton = GameObject.Find("PauseButton").GetComponent<UIButton>();

        ShieldLabel = ShieldButton.transform.FindChild("ShieldLabel").GetComponent<SpriteText>();
        CheckpointLabel = CheckPointButton.transform.FindChild("CheckpointLabel").GetComponent<SpriteText>();
        // The HUD's parent must carry the camera that IsGameTouch uses to map mouse positions.
        _menuCamera = transform.parent.GetComponent<Camera>();

        #endregion //OnAwake

        RestartButton.transform.position = new Vector3(-GameManager.ScreenWidth/2 + 4.85f,
            RestartButton.transform.position.y, 0.0f);
        PauseButton.transform.position = new Vector3(-GameManager.ScreenWidth/2 + 1.89f,
            PauseButton.transform.position.y, 0.0f);
        CheckPointButton.transform.position = new Vector3(-GameManager.ScreenWidth/2 + 1.97f,
            CheckPointButton.transform.position.y, 0.0f);
        ShieldButton.transform.position = new Vector3(-GameManager.ScreenWidth/2 + 4.68f,
            ShieldButton.transform.position.y, 0.0f);
    }

    /// <summary>
    /// The countdown uses fixedDeltaTime, which unlike deltaTime does not drop to zero while
    /// timeScale is 0, so the window still runs out during pause. It lasts a number of frames times
    /// the fixed step, for example 10 frames at a step of 0.02.
    /// </summary>
    private void Update()
    {
        if (_waitEscape > 0.0f)
        {
            _waitEscape -= Time.fixedDeltaTime;
        }

        if (_waitEscape <= 0.0f)
        {
            // GetKeyDown is true only in the frame the key goes down, so holding it toggles pause
            // once; the 0.2 s delay ignores a second press right after.
            if ((Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Pause")))
            {
                _waitEscape = 0.2f;
                if (GameManager.IsPaused)
                {
                    ResumeClick();
                }
                else if (!GameManager.IsTutorialTip)
                {
                    PauseClick();
                }
                // Returning here stops the other shortcuts from firing in the same frame as a
                // pause toggle.
                return;
            }
        }

        if (_firstUpdateAfterPause)
        {
            _firstUpdateAfterPause = false;
        }

        // Pause does not block these shortcuts here; each handler makes its own checks (tutorial
        // tip, stock).
        if (Input.GetButtonDown("Reset"))
        {
            RestartClick();
        }

        if (Input.GetButtonDown("Checkpoint"))
        {
            CheckPointClick();
        }

        if (Input.GetButtonDown("Shield"))
        {
            ShieldClick();
        }
    }

    #region Events

    /// <summary>
    /// Returns false when the pointer, mapped into the menu camera's world space at depth 1, lies
    /// within _safeDistance of any of the four HUD buttons, so callers can ignore touches aimed at
    /// the buttons. For example, a touch 1.5 units from the pause button gives false, and 2.0 or
    /// more from all four gives true.
    /// </summary>
    public bool IsGameTouch()
    {
        Vector3 mPos = _menuCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1.0f));

        if (Vector3.Distance(mPos, PauseButton.transform.position) < _safeDistance ||
            Vector3.Distance(mPos, CheckPointButton.transform.position) < _safeDistance ||
            Vector3.Distance(mPos, RestartButton.transform.position) < _safeDistance ||
            Vector3.Distance(mPos, ShieldButton.transform.position) < _safeDistance)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Does nothing while a tutorial tip is shown. It spends one checkpoint; on success it plays
    /// the effect, stores the player's checkpoint and refreshes the counters, otherwise it plays
    /// the fail sound. Both outcomes are logged under the current level page.
    /// </summary>
    public void CheckPointClick()
    {
        if (GameManager.IsTutorialTip)
        {
            return;
        }

        // The player is found once and cached for later calls.
        if (_player == null)
        {
            _player = GameObject.Find("Player").GetComponent<Player>();
        }

        if (GameManager.ItemsManager[ItemType.Checkpoint].Use(1))
        {
            GameManager.FX_Checkpoint.PlayFX();
            _player.SaveCheckPoint();
            Refresh();
            Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Checkpoint.ToString(), "Use");
            return;
        }

        //message not enough
        GameManager.FX_PurchaseFail.Play();
        Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Checkpoint.ToString(), "Insufficient");
    }

    /// <summary>
    /// Reads the quantities from ItemsManager, so call it after any Use or Add to keep the labels
    /// in step.
    /// </summary>
    public void Refresh()
    {
        CheckpointLabel.Text = GameManager.ItemsManager[ItemType.Checkpoint].Quantity.ToString();
        ShieldLabel.Text = GameManager.ItemsManager[ItemType.Shield].Quantity.ToString();
    }

    /// <summary>
    /// Restores the in-play layout for a new attempt: all buttons shown except restart in rush
    /// worlds, pause screen hidden, counters reloaded.
    /// </summary>
    public void Reset()
    {
        PauseButton.gameObject.SetActive(true);
        CheckPointButton.gameObject.SetActive(true);
        ShieldButton.gameObject.SetActive(true);
        RestartButton.gameObject.SetActive(!GameManager.LevelManager.WorldStatistic.IsRush);
        PauseScreen.gameObject.SetActive(false);
        CheckpointLabel.Text = GameManager.ItemsManager[ItemType.Checkpoint].Quantity.ToString();
        ShieldLabel.Text = GameManager.ItemsManager[ItemType.Shield].Quantity.ToString();
    }

    /// <summary>
    /// Returns early during a tutorial tip or when already paused, so repeated calls from the key,
    /// the button or an app pause do not stack.
    /// </summary>
    public void PauseClick()
    {
        if (GameManager.IsTutorialTip || GameManager.IsPaused)
        {
            return;
        }
        GameManager.IsPaused = true;

        // The sound toggle shows the saved mute flag (1 = muted; 0 when the key is absent). The
        // listener is silenced regardless of the flag while paused.
        bool isMute = PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), 0) == 1;

        Time.timeScale = 0.0f;
        AudioListener.volume = 0;
        CheckPointButton.gameObject.SetActive(false);
        ShieldButton.gameObject.SetActive(false);
        RestartButton.gameObject.SetActive(false);
        PauseButton.gameObject.SetActive(false);
        if (!isMute)
        {
            SoundButton.SetToggleState("on");
        }
        else
        {
            SoundButton.SetToggleState("off");
        }
        PauseScreen.gameObject.SetActive(true);
        // For example, world id 1 and level 4 give the first world's name followed by " 4".
        LevelLabel.Text = GetWorldName(GameManager.LevelManager.WorldStatistic.Id) + " " +
                          GameManager.LevelManager.LevelStatistic.Number;
        SkipLabel.Text = GameManager.ItemsManager[ItemType.Skip].Quantity.ToString();
        _firstUpdateAfterPause = true;
    }

    /// <summary>
    /// Rebuilds the current level through LevelManager; only a tutorial tip blocks it.
    /// </summary>
    public void RestartClick()
    {
        if (GameManager.IsTutorialTip)
        {
            return;
        }

        GameManager.LevelManager.BuildLevel();
        Google.analytics.logEvent(GameManager.LevelManager.Page, "Restart", "Use");
    }

    /// <summary>
    /// Same flow as CheckPointClick, but the player is found by name on each call instead of being
    /// cached.
    /// </summary>
    public void ShieldClick()
    {
        if (GameManager.IsTutorialTip)
        {
            return;
        }

        if (GameManager.ItemsManager[ItemType.Shield].Use(1))
        {
            GameManager.FX_ShieldOn.PlayFX();
            GameObject.Find("Player").GetComponent<Player>().ActivateShield();
            Refresh();
            Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Shield.ToString(), "Use");
            return;
        }

        //message not enough
        GameManager.FX_PurchaseFail.Play();
        Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Shield.ToString(), "Insufficient");
    }

    /// <summary>
    /// Unity calls this with true when the app is suspended and false when it resumes. Both cases
    /// go to PauseClick, whose guard makes the call on resume do nothing because the game is
    /// already paused.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        PauseClick();
    }

    #region PauseMenu

    /// <summary>
    /// Reverses PauseClick: buttons shown again (restart hidden in rush worlds), time scale 1,
    /// volume taken from the saved mute flag, overlay hidden, paused flag cleared.
    /// </summary>
    private void ResumeClick()
    {
        bool isMute = PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), 0) == 1;

        CheckPointButton.gameObject.SetActive(true);
        ShieldButton.gameObject.SetActive(true);
        RestartButton.gameObject.SetActive(!GameManager.LevelManager.WorldStatistic.IsRush);
        PauseButton.gameObject.SetActive(true);
        Time.timeScale = 1.0f;
        AudioListener.volume = (isMute ? 0 : 1);
        PauseScreen.SetActive(false);
        GameManager.IsPaused = false;
    }

    /// <summary>
    /// Ends the level from the pause menu. It restores audio and time, leaves the pause state,
    /// returns every pooled object to the factory, switches to the menu and destroys the whole HUD
    /// hierarchy.
    /// </summary>
    private void MenuClick()
    {
        bool isMute = PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), 0) == 1;

        AudioListener.volume = (isMute ? 0 : 1);
        Time.timeScale = 1.0f;
        GameManager.MusicMenu.Play();
        ResumeClick();

        GameManager.ReusableObjectsFactory.DeactivateAll();
        GameManager.GoToMenu();
        Destroy(transform.root.gameObject);
    }

    /// <summary>
    /// Spends a skip to mark the level as skipped and advance. With no skips left, it offers to
    /// trade nuts for the first skip pack: Prices[0] nuts for Quantities[0] skips, which is 125
    /// nuts for 3 with the ItemsManager values. If the player cannot afford that and nut buying is
    /// enabled, it offers the second nut package from the store instead.
    /// </summary>
    private void SkipClick()
    {
        var skips = GameManager.ItemsManager[ItemType.Skip];

        if (skips.Use(1))
        {
            GameManager.LevelManager.LevelStatistic.Skipped = true;
            GameManager.LevelManager.NextLevel();
            ResumeClick();
            Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Skip.ToString(), "Use");
        }
        else
        {
            Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Skip.ToString(), "Insufficient");

            Item nuts = GameManager.ItemsManager[ItemType.Nut];
            int price = (int) skips.Prices[0];
            int quantity = skips.Quantities[0];

            // For example, 130 nuts against a price of 125 shows the trade popup, while 100 nuts
            // falls through to the store offer.
            if (price <= nuts.Quantity)
            {
                Action cancel = (() => { GameManager.FX_ButtonBackward.Play(); });
                Action accept = (() =>
                {
                    // Use re-reads the stored balance when the player accepts, so the trade does
                    // nothing if the nuts were spent in the meantime.
                    if (nuts.Use(price))
                    {
                        skips.Add(quantity);
                        GameManager.FX_Purchase.Play();
                        SkipLabel.Text = GameManager.ItemsManager[ItemType.Skip].Quantity.ToString();
                    }
                });

                string message = string.Format(Strings.Get(StringsKeys.NotEnoughSkipsContent), quantity.ToString(),
                    price.ToString(), nuts.Quantity.ToString());
                GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.NotEnoughSkipsTitle), message,
                    StringsKeys.No, cancel, StringsKeys.Yes, accept, () => { }));
            }
            else if (Constants.CanBuyNuts)
            {
                // Index 1 is the second nut pack, 800 nuts for 4.99 with the ItemsManager values;
                // the purchase itself goes to StoreScript with that package's product id.
                int quantity1 = nuts.Quantities[1];

                float price1 = nuts.Prices[1];
                Action cancel = (() => { GameManager.FX_ButtonBackward.Play(); });
                Action accept = (() =>
                {
                    GameManager.FX_ButtonForward.Play();
                    StoreScript.BuyNuts("nutspackage02");
                });

                string message = string.Format(Strings.Get(StringsKeys.NotEnoughSkipsContent2), quantity1.ToString(),
                    price1.ToString());
                GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.NotEnoughSkipsTitle), message,
                    StringsKeys.No, cancel, StringsKeys.Yes, accept, () => { }));
            }
        }
    }

    /// <summary>
    /// Saves the toggle's new state as the mute flag (on = 0, off = 1) and ignores any other state
    /// name. The listener volume itself is applied on resume or when going to the menu.
    /// </summary>
    private void SoundClick()
    {
        if (SoundButton.StateName == "on")
        {
            PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 0);
            PlayerPrefs.Save();
        }
        else if (SoundButton.StateName == "off")
        {
            PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 1);
            PlayerPrefs.Save();
        }
    }

    #endregion //PauseMenu

    #endregion //Events
}
