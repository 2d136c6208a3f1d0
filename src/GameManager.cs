using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using RalviDex.ReusableObject;
using UnityEngine;

/// <summary>
/// The hub every script reaches the rest of the game through; all of it is static. One lives in the
/// "menu" and the "gameplay" scenes. The managers (stages, items, skills) and the social helpers are
/// made on first use and live across scenes; the pool of level objects exists in "gameplay" only
/// (null elsewhere); the scene objects are found again by each new GameManager.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region Fields

    /// <summary>Margin above the highest and below the lowest level object: leaving it kills.</summary>
    private const float LevelMargin = 10f;

    /// <summary>The nut packs of the store, in the order of the Nut item's Quantities.</summary>
    private static readonly string[] NutsPackageIds =
    {
        Constants.NutsPackageId01, Constants.NutsPackageId02, Constants.NutsPackageId03, Constants.NutsPackageId04
    };

    /// <summary>The cameras that draw the stage's layers, switched by ConfigCameras.</summary>
    private static readonly string[] LayerCameras =
    {
        "GamePlayBackgroundCamera", "GamePlayFrontgroundCamera", "GamePlayWallBackgroundCamera"
    };

    private static GameManager _instance;
    private static LevelManager _levelManager;
    private static ItemsManager _itemsManager;
    private static SkillsManager _skillsManager;
    private static Score _score;
    private static CheckPoint _checkPoint;
    private static TwitterHelper _twitterHelper;
    private static FacebookHelper _facebookHelper;
    private static ReusableObjectsFactory<ReusableObjectType> _reusableObjectsFactory;
    private static MusicGamePlay _musicMenu;
    private static IList<WallBackgroundManager> _parallaxGroups;
    private static float _screenHeight = 16f;

    #endregion

    #region Managers

    public static LevelManager LevelManager
    {
        get { return _levelManager ?? (_levelManager = new LevelManager()); }
        set { _levelManager = value; }
    }

    public static ItemsManager ItemsManager
    {
        get { return _itemsManager ?? (_itemsManager = new ItemsManager()); }
        set { _itemsManager = value; }
    }

    public static SkillsManager SkillsManager
    {
        get { return _skillsManager ?? (_skillsManager = new SkillsManager()); }
        set { _skillsManager = value; }
    }

    public static Score Score
    {
        get { return _score ?? (_score = new Score()); }
    }

    public static CheckPoint CheckPoint
    {
        get { return _checkPoint ?? (_checkPoint = new CheckPoint()); }
    }

    /// <summary>Made once: it listens to the static events of the Twitter plugin.</summary>
    public static TwitterHelper TwitterHelper
    {
        get { return _twitterHelper ?? (_twitterHelper = new TwitterHelper()); }
    }

    /// <summary>Made once: it listens to the static events of the Facebook plugin.</summary>
    public static FacebookHelper FacebookHelper
    {
        get { return _facebookHelper ?? (_facebookHelper = new FacebookHelper()); }
    }

    /// <summary>The pool of level objects: only while a GameManager of the "gameplay" scene lives.</summary>
    public static ReusableObjectsFactory<ReusableObjectType> ReusableObjectsFactory
    {
        get { return HaveInstance ? _reusableObjectsFactory : null; }
    }

    public static IDictionary<string, IAPProduct> IAPProducts { get; set; } = new Dictionary<string, IAPProduct>();

    /// <summary>Called after a nut pack was paid for (the store redraws its labels).</summary>
    public static Action NutsPurchased { get; set; }

    #endregion

    #region Scene objects

    public static HUD HUD { get; set; }
    public static PopupScript PopupScript { get; set; }
    public static LevelClearScript LevelClearScript { get; set; }
    public static StoreScript StoreScript { get; set; }
    public static CameraFollow CameraFollow { get; set; }
    public static HedgehogFeeling HedgehogFeeling { get; set; }
    public static WallBackgroundManager WallBackgroundManager { get; set; }
    public static UIPanelManager PanelManager { get; set; }
    public static UIManager UIManager { get; set; }
    public static SpriteManager GamePlaySpriteManager { get; set; }
    public static SpriteManager GamePlayBackgroundSpriteManager { get; set; }
    public static SpriteManager GamePlayFrontgroundSpriteManager { get; set; }
    public static PackedSprite CheckPointFlag { get; set; }
    public static MusicGamePlay MusicGamePlay { get; set; }
    public static MusicBoss MusicBoss { get; set; }

    /// <summary>
    /// The menu music, made once by MenuScript (or by the gameplay scene when the game starts there)
    /// and kept through every scene.
    /// </summary>
    public static MusicGamePlay MusicMenu
    {
        get
        {
            if (_musicMenu == null)
            {
                _musicMenu = Named<MusicGamePlay>("MusicMenu");
                if (_musicMenu != null)
                {
                    DontDestroyOnLoad(_musicMenu.gameObject);
                }
            }
            return _musicMenu;
        }
    }

    #endregion

    #region Sounds

    // Each is the scene object of the same name (see FindSounds).
    public static AudioSource FX_Achievement { get; set; }
    public static AudioSource FX_ButtonBackward { get; set; }
    public static AudioSource FX_ButtonForward { get; set; }
    public static AudioSource FX_Purchase { get; set; }
    public static AudioSource FX_PurchaseFail { get; set; }
    public static NutsFX FX_Nuts { get; set; }
    public static FX_SawArea FX_SawArea { get; set; }
    public static FX_ShockArea FX_ShockArea { get; set; }
    public static DefaultFX FX_Bridge { get; set; }
    public static DefaultFX FX_Checkpoint { get; set; }
    public static DefaultFX FX_Checkpoint2 { get; set; }
    public static DefaultFX FX_Count { get; set; }
    public static DefaultFX FX_Door { get; set; }
    public static DefaultFX FX_Hedgehog_Happy { get; set; }
    public static DefaultFX FX_Hedgehog_Sad { get; set; }
    public static DefaultFX FX_LevelCleared { get; set; }
    public static DefaultFX FX_Record_Points { get; set; }
    public static DefaultFX FX_Record_Time { get; set; }
    public static DefaultFX FX_ShieldDamage { get; set; }
    public static DefaultFX FX_ShieldOn { get; set; }
    public static DefaultFX FX_TNT_Explosion { get; set; }
    public static DefaultFX FX_TNT_Timer { get; set; }
    public static DefaultFX FX_Trap { get; set; }
    public static DefaultFX FX_X1 { get; set; }
    public static DefaultFX FX_X2_Damage { get; set; }
    public static DefaultFX FX_X2_Haha { get; set; }
    public static DefaultFX FX_X2_Horn { get; set; }
    public static DefaultFX FX_X2_LethalDamage { get; set; }
    public static DefaultFX FX_X2_Saw { get; set; }
    public static DefaultFX FX_X3_BeamAlert { get; set; }
    public static DefaultFX FX_X3_BeamFire { get; set; }
    public static DefaultFX FX_X3_Damage { get; set; }
    public static DefaultFX FX_X3_Death { get; set; }
    public static DefaultFX FX_X3_MissileAlert { get; set; }
    public static DefaultFX FX_X3_MissileExplosion { get; set; }
    public static DefaultFX FX_X3_MissileFire { get; set; }
    public static DefaultFX FX_X3_Speak { get; set; }

    #endregion

    #region Flags and values

    public static bool HaveInstance
    {
        get { return _instance != null; }
    }

    public static bool IsLevelClear { get; set; }
    public static bool IsLocked { get; set; }
    public static bool IsPaused { get; set; }
    public static bool IsShieldOn { get; set; }
    public static bool IsTutorialTip { get; set; }
    public static bool QuitWhenClose { get; set; }
    public static bool CanDoIAP { get; set; }

    /// <summary>Escape may go back only while no popup is up (or on its way).</summary>
    public static bool CanBack
    {
        get { return PopupScript == null || PopupScript.State == PopupScript.PopupState.Hide; }
    }

    /// <summary>The engine's licence check; a build it cannot vouch for counts as pirated.</summary>
    public static bool IsPirated
    {
        get { return Application.genuineCheckAvailable && !Application.genuine; }
    }

    /// <summary>World units the main camera sees from bottom to top (the last value when there is none).</summary>
    public static float ScreenHeight
    {
        get
        {
            Camera camera = Camera.main;
            if (camera != null)
            {
                _screenHeight = 2f * camera.orthographicSize;
            }
            return _screenHeight;
        }
    }

    /// <summary>World units the main camera sees from left to right.</summary>
    public static float ScreenWidth
    {
        get { return ScreenHeight * Screen.width / Screen.height; }
    }

    /// <summary>Leaving the stage above this height kills (see SetLevelBounds).</summary>
    public static float LevelTop { get; private set; }

    /// <summary>Leaving the stage below this height kills.</summary>
    public static float LevelBottom { get; private set; }

    /// <summary>Where the robot's gravity points; kept together with Physics.gravity.</summary>
    public static DirectionType GravityDirection { get; set; }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Runs after every other Awake of the scene (the GameManager is the scene's last object): the
    /// scene objects all exist, and the HUD is set up while its parts are still active.
    /// </summary>
    private void Awake()
    {
        _instance = this;

        Physics.gravity = new Vector3(0, -Constants.Gravity, 0);
        GravityDirection = DirectionType.Down;
        IsLevelClear = false;
        IsLocked = false;
        IsPaused = false;
        IsShieldOn = false;
        IsTutorialTip = false;
        _parallaxGroups = null;

        this.FindSceneObjects();
        this.FindSounds();

        if (Application.loadedLevelName == "gameplay")
        {
            _reusableObjectsFactory = new ReusableObjectsFactory<ReusableObjectType>(new ReusableObjectCreator());

            // The HUD waits hidden until LevelManager.Do shows and resets it for the first stage.
            HUD.Init();
            HUD.gameObject.SetActive(false);
        }
        else
        {
            _reusableObjectsFactory = null;
        }
    }

    /// <summary>After every Start of the scene: builds the chosen stage, or plays the menu music.</summary>
    private void Start()
    {
        if (_reusableObjectsFactory != null)
        {
            LevelManager.BuildLevel();
        }
        else if (MusicMenu != null)
        {
            MusicMenu.Play();
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
            _reusableObjectsFactory = null;
        }
    }

    private void FindSceneObjects()
    {
        HUD = Named<HUD>("HUD");
        PopupScript = Named<PopupScript>("PopupScript");
        LevelClearScript = Named<LevelClearScript>("LevelClearScript");
        HedgehogFeeling = Named<HedgehogFeeling>("HedgehogFeeling");
        WallBackgroundManager = Named<WallBackgroundManager>("WallBackground");
        PanelManager = Named<UIPanelManager>("PanelManager");
        UIManager = Named<UIManager>("UIManager");
        GamePlaySpriteManager = Named<SpriteManager>("GamePlaySpriteManager");
        GamePlayBackgroundSpriteManager = Named<SpriteManager>("GamePlayBackgroundSpriteManager");
        GamePlayFrontgroundSpriteManager = Named<SpriteManager>("GamePlayFrontgroundSpriteManager");
        CheckPointFlag = Named<PackedSprite>("CheckPointFlag");
        MusicGamePlay = Named<MusicGamePlay>("MusicGamePlay");
        MusicBoss = Named<MusicBoss>("MusicBoss");
        CameraFollow = Camera.main == null ? null : Camera.main.GetComponent<CameraFollow>();
    }

    /// <summary>Each FX_ member is the component of its type on the scene object of the same name.</summary>
    private void FindSounds()
    {
        foreach (PropertyInfo property in typeof(GameManager).GetProperties(BindingFlags.Public | BindingFlags.Static))
        {
            if (property.Name.StartsWith("FX_"))
            {
                GameObject sound = GameObject.Find(property.Name);
                property.SetValue(null, sound == null ? null : sound.GetComponent(property.PropertyType));
            }
        }
    }

    private static T Named<T>(string name) where T : Component
    {
        GameObject found = GameObject.Find(name);
        return found == null ? null : found.GetComponent<T>();
    }

    #endregion

    #region Stage

    /// <summary>Medal for a stage's total score, by the thresholds in Constants.</summary>
    public static TrophyType Trophy(int score)
    {
        if (score >= Constants.Diamond)
        {
            return TrophyType.Diamond;
        }
        if (score >= Constants.Gold)
        {
            return TrophyType.Gold;
        }
        if (score >= Constants.Silver)
        {
            return TrophyType.Silver;
        }
        if (score >= Constants.Bronze)
        {
            return TrophyType.Bronze;
        }
        return TrophyType.None;
    }

    /// <summary>
    /// Takes the extent of the stage's objects. The margin exceeds a jump's height (Jump²/2·Gravity,
    /// about 5.8), so only a fall, either way the gravity points, leaves the stage. A stage ends at its
    /// Vortex, so the horizontal extent bounds nothing.
    /// </summary>
    public static void SetLevelBounds(float maxY, float minY, float minX, float maxX)
    {
        LevelTop = maxY + LevelMargin;
        LevelBottom = minY - LevelMargin;
    }

    /// <summary>Switches the cameras of the stage's background, foreground and wall layers.</summary>
    public static void ConfigCameras(bool value)
    {
        foreach (string name in LayerCameras)
        {
            Camera camera = Named<Camera>(name);
            if (camera != null)
            {
                camera.enabled = value;
            }
        }
    }

    /// <summary>
    /// Ends the stage before a scene change: every pooled object goes back to the pool and is destroyed
    /// (its sprites let go first, as LevelManager does), and the pool is gone.
    /// </summary>
    public static void DestroyAll()
    {
        DestroyParallaxGrops();

        ReusableObjectsFactory<ReusableObjectType> factory = ReusableObjectsFactory;
        if (factory == null)
        {
            return;
        }

        factory.DeactivateAll();
        foreach (IReusableObject<ReusableObjectType> item in factory.GetNotUsedObjects())
        {
            MonoBehaviour monoBehaviour = (MonoBehaviour)item;
            foreach (PackedSprite sprite in monoBehaviour.GetComponents<PackedSprite>())
            {
                sprite.Managed = false;
            }
            Destroy(monoBehaviour.gameObject);
        }

        _reusableObjectsFactory = null;
        ConfigCameras(false);
    }

    /// <summary>Leaves the stage for the menu through the loading scene.</summary>
    public static void GoToMenu()
    {
        DestroyAll();

        PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "menu");
        PlayerPrefs.Save();

        Application.LoadLevel("loading");
    }

    #endregion

    #region Parallax

    /// <summary>
    /// Moves the parallax groups (the scene objects tagged "ParallaxGroup") with the camera, each at
    /// its own factor. They are gathered, and start from the camera, on the first update of a stage.
    /// </summary>
    public static void UpdateParallaxGrops()
    {
        if (_parallaxGroups == null)
        {
            _parallaxGroups = new List<WallBackgroundManager>();
            foreach (GameObject group in GameObject.FindGameObjectsWithTag("ParallaxGroup"))
            {
                WallBackgroundManager follower = group.GetComponent<WallBackgroundManager>();
                follower.Reset();
                _parallaxGroups.Add(follower);
            }
        }

        foreach (WallBackgroundManager follower in _parallaxGroups)
        {
            follower.ManualUpdate();
        }
    }

    /// <summary>Lets the groups of the last stage go; the next update gathers them again.</summary>
    public static void DestroyParallaxGrops()
    {
        _parallaxGroups = null;
    }

    #endregion

    #region Store and bonus

    /// <summary>
    /// A paid nut pack: its nuts (the Nut item's quantity at the pack's index) are added, the buyer
    /// sees no more ads, and the store redraws.
    /// </summary>
    public static void NutsPurchaseSucceeded(string productId)
    {
        int pack = Array.IndexOf(NutsPackageIds, productId);
        if (pack < 0)
        {
            Debug.Log("Unknown nut pack: " + productId);
            return;
        }

        Item nuts = ItemsManager[ItemType.Nut];
        nuts.Add(nuts.Quantities[pack]);

        PlayerPrefs.SetInt(PlayerPrefsKeys.BoughtNuts.ToString(), 1);
        PlayerPrefs.Save();

        if (FX_Purchase != null)
        {
            FX_Purchase.Play();
        }
        LogEvent("Store_" + ItemType.Nut, "Nuts", "Success", productId, nuts.Quantities[pack]);

        // The handler belongs to the store panel, which is gone outside the menu.
        if (NutsPurchased != null && StoreScript != null)
        {
            NutsPurchased();
        }
    }

    public static void NutsPurchaseFailed(string productId)
    {
        if (FX_PurchaseFail != null)
        {
            FX_PurchaseFail.Play();
        }
        LogEvent("Store_" + ItemType.Nut, "Nuts", "Fail", productId, 1);

        PopupScript.EnqueueShow(new PopupItem(
            Strings.Get(StringsKeys.PurchaseFailedTitle),
            Strings.Get(StringsKeys.PurchaseFailedContent),
            StringsKeys.Ok,
            () => { },
            () => { }));
    }

    /// <summary>
    /// The daily bonus: on the first call of each calendar day, Constants.DailyBonus nuts are added and
    /// a popup says so. The day is kept in PlayerPrefs.
    /// </summary>
    public static void GiveBonus()
    {
        string today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        string key = PlayerPrefsKeys.LastBonusDay.ToString();
        if (PlayerPrefs.GetString(key, string.Empty) == today)
        {
            return;
        }

        PlayerPrefs.SetString(key, today);
        PlayerPrefs.Save();
        ItemsManager[ItemType.Nut].Add(Constants.DailyBonus);

        string message = string.Format(Strings.Get(StringsKeys.YouReceivedNutsContent), Constants.DailyBonus);
        PopupScript.EnqueueShow(new PopupItem(
            Strings.Get(StringsKeys.YouReceivedNutsTitle),
            message,
            StringsKeys.Ok,
            () => { FX_Achievement.Play(); },
            () => { }));
    }

    #endregion

    #region Analytics

    /// <summary>One analytics event: the page, the category, then the action with its label and value.</summary>
    public static void LogEvent(string page, string category, string action, string label, int value)
    {
        Google.analytics.logEvent(page, category, action + " " + label + " (" + value + ")");
    }

    #endregion
}
