/*
 * Loads serialized level assets from Resources into packages, rebuilds the selected level from its
 * JSON into pooled reusable objects, and holds per-world and per-level statistics. The constructor
 * groups each asset by the pack and level numbers in its name and then fills the statistics
 * tables. NextLevel advances SelectedLevel and either reloads through the loading scene or calls
 * BuildLevel, which ResetLevel also calls. BuildLevel resets shared GameManager state, activates
 * one pooled object per JSON entry, registers their sprites through AddToSpriteManager, sets the
 * level bounds and destroys the pool's unused objects. SelectedLevel is zero-based and indexes a
 * package's level list, while the statistics and the displayed number use the one-based
 * TrueSelectedLevel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Procurios.Public;
using RalviDex.ReusableObject;
using UnityEngine;
using RalviDex;

/// <summary>
/// Manage difirents game stages.
/// </summary>
public class LevelManager
{
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="LevelManager"/> class.
    /// </summary>
    public LevelManager()
    {
        SelectedPackage = 0;
        // SelectedLevel starts at -1 so the first NextLevel increment lands on index 0; calling
        // BuildLevel before that would index the level list with -1 and throw.
        SelectedLevel = -1;
        this.Packages = new Dictionary<int, Package>();

        TextAsset[] levels = Resources.LoadAll<TextAsset>("SerializadedLevels");

        foreach (var item in levels)
        {
            // Asset names must have the form pack_level with both parts numeric, e.g. "1_12" gives
            // pack 1 and level 12; a name without an underscore or with a non-numeric part throws
            // and stops the constructor.
            var levelInfo = item.name.Split('_');

            var packId = System.Convert.ToInt32(levelInfo[0]);
            var levelId = System.Convert.ToInt32(levelInfo[1]);

            var level = new Level(packId, levelId, item.text);

            // The first asset seen for a pack creates its Package.
            if (!this.Packages.ContainsKey(packId)) this.Packages.Add(packId, new Package(packId));

            // Levels are appended in the order LoadAll returns the assets, and BuildLevel indexes
            // this list by position, so the level number parsed from the name does not itself
            // decide a level's index.
            this.Packages[packId].Levels.Add(level);
        }

        this.CreateStatistics();
    }

    #endregion

    #region Properties

    public int WorldId { get; set; }
    public int SelectedPackage { get; set; }
    public int SelectedLevel { get; set; }
    /// <summary>
    /// One-based form of SelectedLevel, e.g. index 5 is level 6; the statistics keys, Page,
    /// HaveJail and the scene-switch checks in NextLevel all use this value.
    /// </summary>
    public int TrueSelectedLevel { get { return this.SelectedLevel + 1; } }

    /// <summary>
    /// Keyed by the pack number parsed from the asset names; BuildLevel looks up SelectedPackage
    /// here.
    /// </summary>
    public IDictionary<Int32, Package> Packages { get; private set; }

    #endregion

    #region Public Fields

    /// <summary>
    /// Statistics by WorldId and then by one-based level number, filled by CreateStatistics through
    /// AddLevelStatistic.
    /// </summary>
    public IDictionary<Int32, IDictionary<Int32, LevelStatistic>> LevelStatistics = new Dictionary<Int32, IDictionary<Int32, LevelStatistic>>();

    #endregion

    #region Methods

    /// <summary>
    /// Rebuilds the current level without changing SelectedLevel.
    /// </summary>
    public void ResetLevel()
    {
        BuildLevel();
    }

    public void NextLevel()
    {
        this.SelectedLevel++;

        GameManager.ReusableObjectsFactory.DeactivateAll();

        // From world 1 the step to level 6, and from world 3 the step to level 14, go through the
        // loading scene with GoTo set to gameplay instead of a direct rebuild; SelectedLevel has
        // already been advanced when this happens.
        if ((this.WorldId == 1 && this.TrueSelectedLevel == 6)
                || (this.WorldId == 3 && this.TrueSelectedLevel == 14))
        {
            GameManager.DestroyAll();

            PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "gameplay");
            PlayerPrefs.Save();

            Application.LoadLevel("loading");
        }
        else if (this.TrueSelectedLevel == 31)
        {
            GameManager.MusicGamePlay.Stop();
            GameManager.MusicMenu.Play();

            GameManager.DestroyAll();

            PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "menu");
            PlayerPrefs.Save();

            Application.LoadLevel("loading");
        }
        else
        {
            BuildLevel();
        }
    }

    /// <summary>
    /// Builds Packages[SelectedPackage].Levels[SelectedLevel]. Done is set false partway in and
    /// true only at the very end, so an exception after that point leaves it false.
    /// </summary>
    public void BuildLevel()
    {
        GameManager.DestroyParallaxGrops();

        // HUD.Reset runs only when the HUD was hidden, so rebuilding while the HUD is already
        // visible keeps its state.
        if (!GameManager.HUD.gameObject.activeInHierarchy)
        {
            GameManager.HUD.gameObject.SetActive(true);
            GameManager.HUD.Reset();
        }

        GameManager.CheckPoint.Reset();
        GameManager.ConfigCameras(true);

        GameManager.IsLevelClear = false;

        // Runs before the loop below rises objects from the factory for this level's entries.
        GameManager.ReusableObjectsFactory.DeactivateAll();

        if (GameManager.CameraFollow != null)
        {
            GameManager.CameraFollow.Reset();
        }

        // Boss music plays for index 29 (level 30) in any package other than 0, and for index 19
        // (level 20) in package 2; all other levels get the gameplay music. Both branches stop the
        // same two effects and the menu music.
        if ((this.SelectedLevel == 29 && this.SelectedPackage != 0)
         || (this.SelectedPackage == 2 && this.SelectedLevel == 19))
        {
            GameManager.FX_LevelCleared.StopFX();
            GameManager.FX_TNT_Timer.StopFX();

            GameManager.MusicMenu.Stop();
            GameManager.MusicGamePlay.Stop();
            GameManager.MusicBoss.Play();
        }
        else
        {
            GameManager.FX_LevelCleared.StopFX();
            GameManager.FX_TNT_Timer.StopFX();

            GameManager.MusicMenu.Stop();
            GameManager.MusicGamePlay.Play();
            GameManager.MusicBoss.Stop();
        }

        this.Done = false;

        // Keeps the gravity magnitude but forces it downward, e.g. a y of 9.81 becomes -9.81,
        // while x and z stay as they are.
        Physics.gravity = new Vector3(Physics.gravity.x , -Mathf.Abs(Physics.gravity.y), Physics.gravity.z);

        // Throws if SelectedPackage is not a loaded pack or SelectedLevel is outside its list;
        // this lookup is outside the try block, so the exception leaves BuildLevel with Done
        // false.
        var levelActual = Packages[SelectedPackage].Levels[SelectedLevel];
        var levelObject = GameObject.Find("LevelText");

        if (levelObject != null)
        {
            // Shows the package and the one-based level, e.g. package 1 with SelectedLevel 4 shows
            // "1_5".
            levelObject.GetComponent<GUIText>().text = SelectedPackage + "_" + (SelectedLevel + 1);
        }

        // Bounds start at the opposite extremes so the first positioned entry sets all four; if no
        // entry qualifies, SetLevelBounds receives float.MinValue and float.MaxValue unchanged.
        var levelMaxY = float.MinValue;
        var levelMinY = float.MaxValue;
        var levelMinX = float.MaxValue;

        var levelMaxX = float.MinValue;

        try
        {
            // The level text must decode to a JSON array of objects, each read as a Hashtable. An
            // exception anywhere in the loop is only logged with the level number: entries before
            // it stay active, the rest are skipped, and the bounds cover only the processed
            // entries.
            ArrayList serializade = (ArrayList)JSON.JsonDecode(levelActual.Serializade);
            foreach (System.Object data in serializade)
            {
                Hashtable hash = (Hashtable)data;

                var typeOfObject = (ReusableObjectType)Convert.ToInt32(hash["ReusableObjectType"]);

                String serializationObjectType = null;

                if (hash.ContainsKey("SerializationType"))
                {
                    serializationObjectType = Convert.ToString(hash["SerializationType"]);
                }

                // Entries with X and Y widen the bounds unless their SerializationType is
                // DefaultEnvironment; entries with no SerializationType key still count.
                if (hash.ContainsKey("X") && hash.ContainsKey("Y") && serializationObjectType != "DefaultEnvironment")
                {
                    var x = Convert.ToSingle(hash["X"]);
                    var y = Convert.ToSingle(hash["Y"]);

                    levelMaxY = Mathf.Max(levelMaxY, y);
                    levelMinY = Mathf.Min(levelMinY, y);

                    levelMaxX = Mathf.Max(levelMaxX, x);
                    levelMinX = Mathf.Min(levelMinX, x);
                }

                // The factory supplies an object for the entry's type; it must implement
                // IHashtableSerializer, and the hash is assigned before Activate.
                var reusableObject = GameManager.ReusableObjectsFactory.RiseReusableObject(typeOfObject);
                ((IHashtableSerializer)reusableObject).Serialization = hash;
                reusableObject.Activate();

                // Only MonoBehaviour objects can carry PackedSprite components to register.
                if (reusableObject is MonoBehaviour)
                {
                    AddToSpriteManager((MonoBehaviour)reusableObject);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("error on:" + levelActual.Number + "\n" + ex);
        }

        // Argument order is max Y, min Y, min X, max X.
        GameManager.SetLevelBounds(levelMaxY, levelMinY, levelMinX, levelMaxX);

        // GameObject.Find only finds an active object named Player, so the camera starts on the
        // player placed by the entries above; without one this line throws and Done stays false.
        Camera.main.transform.position = GameObject.Find("Player").transform.position;

        GameManager.WallBackgroundManager.Reset();
        GameManager.Score.Reset();
        GameManager.HedgehogFeeling.Reset();

        GameManager.MusicGamePlay.Volume = 0.4f;

        // Logs Page, e.g. world 2 at SelectedLevel 9 logs "Game_2_10".
        Google.analytics.logPageView(this.Page);

        // Pooled objects this level did not take are destroyed, with Managed cleared first on
        // their PackedSprite components, the same flag AddToSpriteManager checks. A pooled item
        // that is not a MonoBehaviour throws, leaving Done false.
        foreach (IReusableObject<ReusableObjectType> item in GameManager.ReusableObjectsFactory.GetNotUsedObjects())
        {
            if (item is MonoBehaviour)
            {
                var monoBehaviour = (MonoBehaviour)item;

                var sprites = monoBehaviour.GetComponents<PackedSprite>();

                foreach (var sprite in sprites)
                {
                    sprite.Managed = false;
                }

                UnityEngine.Object.Destroy(monoBehaviour.gameObject);
            }
            else
            {
                throw new Exception(item.ToString() + "- invalid.");
            }
        }

        this.Done = true;
    }

    /// <summary>
    /// Registers the object's PackedSprite with one of three sprite managers chosen by layer, then
    /// recurses into each direct child that has its own PackedSprite, so deeper levels are reached
    /// as long as each level has one.
    /// </summary>
    private void AddToSpriteManager(MonoBehaviour mono)
    {
        var packedSprite = mono.GetComponent<PackedSprite>();

        // An object without a PackedSprite on itself returns here, so its children are not
        // examined either.
        if (packedSprite == null) return;

        // Adiciona os sprites a gerenciado de sprites
        if (!packedSprite.Managed)
        {
            // The Managed flag keeps a sprite from being added again when its object is reused by
            // a later BuildLevel.
            packedSprite.Managed = true;

            if (packedSprite != null)
            {
                // Layer 8 goes to the background manager, layer 9 to the foreground manager, and
                // any other layer to the main gameplay manager.
                if (mono.gameObject.layer == 8)
                {
                    GameManager.GamePlayBackgroundSpriteManager.AddSprite(packedSprite);
                }
                else if (mono.gameObject.layer == 9)
                {
                    GameManager.GamePlayFrontgroundSpriteManager.AddSprite(packedSprite);
                }
                else
                {
                    GameManager.GamePlaySpriteManager.AddSprite(packedSprite);
                }
            }
        }

        // Nivel um de hierarquia além tbm vii ser incluso no SpriteRoot pois parte de objetos tem sprites neles
        // Ex: Scores
        for (int i = 0; i < mono.transform.childCount; i++)
        {
            var childSprite = mono.transform.GetChild(i).GetComponent<PackedSprite>();

            if (childSprite != null)
            {
                AddToSpriteManager(childSprite);
            }
        }
    }

    /// <summary>
    /// Yields the text between semicolons one piece at a time; text after the last semicolon is
    /// never yielded, so "a;b;c" yields "a" and "b", and "a;;b;" yields "a", an empty string and
    /// "b".
    /// </summary>
    private IEnumerator<String> NextToken(string line)
    {
        string token = string.Empty;

        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] == ';')
            {
                yield return token;

                token = string.Empty;
            }
            else
            {
                token += line[i];
            }
        }
    }

    /// <summary>
    /// Statistic for the current world and one-based level; throws KeyNotFoundException when
    /// WorldId is outside 0 to 4 or SelectedLevel is outside 0 to 29.
    /// </summary>
    public LevelStatistic LevelStatistic
    {
        get
        {
            return this.LevelStatistics[this.WorldId][this.SelectedLevel + 1];
        }
    }

    /// <summary>
    /// Throws for a WorldId without an entry; CreateStatistics defines worlds 0 to 4.
    /// </summary>
    public WorldStatistic WorldStatistic
    {
        get
        {
            return this.WorldStatistics[this.WorldId];
        }
    }

    /// <summary>
    /// Replaced by CreateStatistics during construction.
    /// </summary>
    public IDictionary<Int32, WorldStatistic> WorldStatistics = new Dictionary<int, WorldStatistic>();

    /// <summary>
    /// No jail in world 0 or in levels 1 to 5 of world 1; world 1 from level 6 on and every other
    /// world have one. Level 6 of world 1 is also the step at which NextLevel reloads through the
    /// loading scene.
    /// </summary>
    public bool HaveJail { get 
    {
        return !(this.WorldId == 0 || (this.WorldId == 1 && this.TrueSelectedLevel <= 5));
    } }

    public string Page { get { return "Game_" + this.WorldId + "_" + this.TrueSelectedLevel; } }

    /// <summary>
    /// False while BuildLevel runs and after any exception in it past its reset; true once a build
    /// completes.
    /// </summary>
    public bool Done { get; private set; }

    #endregion

    #region CreateStatistics

    /// <summary>
    /// Each world's third WorldStatistic argument equals the Package value of the level entries
    /// that end up in that world: 0, 1, 1, 2, 2 for worlds 0 to 4.
    /// </summary>
    private void CreateStatistics()
    {
        WorldStatistics = new Dictionary<Int32, WorldStatistic>()
        {
            { 0, new WorldStatistic(0, StringsKeys.WorldPlatform, 0, 30, 90, false, 0, 0, 0) },
            { 1, new WorldStatistic(1, StringsKeys.World01Name, 1, 30, 90, false, 0, 0, 0) },
            { 2, new WorldStatistic(2, StringsKeys.World01RushName, 1, 30, 90, true, 60, 1, 55) },
            { 3, new WorldStatistic(3, StringsKeys.World02Name, 2, 30, 90, false, 120, 1, 100) },
            { 4, new WorldStatistic(4, StringsKeys.World02RushName, 2, 30, 90, true, 180, 3, 155) }
        };

        // Arguments follow the copy made in the loop below: WorldId, Package, Number, Agility,
        // Nuts, Efficiency. Entries are listed for worlds 0, 1 and 3 only, numbers 1 to 30 each.
        IList<LevelStatistic> genericLevelStatistics = new List<LevelStatistic>();
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 1, 10, 3, 4));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 2, 9, 3, 3));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 3, 16, 3, 4));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 4, 10, 3, 6));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 5, 10, 3, 6));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 6, 12, 3, 4));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 7, 12, 3, 4));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 8, 17, 3, 12));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 9, 11, 3, 7));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 10, 17, 6, 10));

        genericLevelStatistics.Add(new LevelStatistic(0, 0, 11, 15, 3, 6));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 12, 17, 3, 7));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 13, 17, 3, 11));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 14, 16, 3, 8));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 15, 19, 3, 10));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 16, 22, 3, 13));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 17, 16, 3, 5));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 18, 24, 3, 14));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 19, 10, 3, 3));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 20, 20, 3, 8));

        genericLevelStatistics.Add(new LevelStatistic(0, 0, 21, 36, 3, 6));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 22, 20, 3, 7));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 23, 11, 3, 8));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 24, 24, 3, 13));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 25, 15, 3, 11));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 26, 28, 3, 12));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 27, 19, 3, 14));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 28, 30, 3, 15));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 29, 30, 3, 23));
        genericLevelStatistics.Add(new LevelStatistic(0, 0, 30, 30, 8, 8));

        genericLevelStatistics.Add(new LevelStatistic(1, 1, 1, 12, 2, 2));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 2, 14, 2, 5));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 3, 11, 2, 5));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 4, 14, 2, 6));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 5, 17, 2, 10));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 6, 11, 2, 5));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 7, 15, 2, 9));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 8, 19, 2, 9));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 9, 20.5f, 2, 8));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 10, 19, 2, 6));

        genericLevelStatistics.Add(new LevelStatistic(1, 1, 11, 21, 5, 3));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 12, 18, 5, 9));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 13, 14.5f, 5, 8));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 14, 21, 5, 11));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 15, 17.5f, 5, 11));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 16, 25, 5, 16));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 17, 27, 5, 17));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 18, 31, 5, 20));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 19, 27, 5, 13));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 20, 20, 5, 9));

        genericLevelStatistics.Add(new LevelStatistic(1, 1, 21, 31, 10, 14));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 22, 28, 10, 14));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 23, 35, 10, 17));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 24, 36, 10, 26));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 25, 52, 10, 24));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 26, 29, 10, 19));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 27, 23.5f, 10, 20));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 28, 36, 10, 25));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 29, 37, 10, 22));
        genericLevelStatistics.Add(new LevelStatistic(1, 1, 30, 20.5f, 10, 14));

        genericLevelStatistics.Add(new LevelStatistic(3, 2, 1, 15.5f, 5, 10));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 2, 33.5f, 5, 19));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 3, 36.5f, 5, 20));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 4, 34.5f, 5, 20));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 5, 28, 5, 18));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 6, 33, 5, 23));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 7, 26, 5, 16));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 8, 19, 5, 17));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 9, 23, 5, 15));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 10, 22, 5, 13));

        genericLevelStatistics.Add(new LevelStatistic(3, 2, 11, 23.5f, 10, 18));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 12, 21, 10, 18));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 13, 24.5f, 10, 18));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 14, 23, 10, 12));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 15, 27, 10, 18));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 16, 14.5f, 10, 11));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 17, 19.5f, 10, 13));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 18, 20, 10, 15));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 19, 24, 10, 20));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 20, 65.5f, 10, 40));

        genericLevelStatistics.Add(new LevelStatistic(3, 2, 21, 40.6f, 10, 27));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 22, 22.2f, 10, 14));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 23, 23.2f, 10, 18));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 24, 26.8f, 10, 16));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 25, 40.3f, 10, 27));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 26, 23.7f, 10, 12));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 27, 14.22f, 10, 14));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 28, 32.7f, 10, 16));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 29, 28, 10, 19));
        genericLevelStatistics.Add(new LevelStatistic(3, 2, 30, 30, 10, 18));

        // Each entry is stored for its world and copied to the next world. World 0 entries come
        // first, so their copies into world 1 are overwritten by world 1's own entries with the
        // same Number; e.g. number 1 in world 1 ends with Agility 12, not 10. The result is worlds
        // 0 to 4 with numbers 1 to 30, world 2 mirroring world 1 and world 4 mirroring world 3.
        foreach (var item in genericLevelStatistics)
        {
            AddLevelStatistic(item);

            var nextWorldCopy = new LevelStatistic(item.WorldId + 1, item.Package, item.Number, item.Agility, item.Nuts, item.Efficiency);

            AddLevelStatistic(nextWorldCopy);
        }
    }

    /// <summary>
    /// Creates the inner dictionary for a new world on first use; a repeated world and number
    /// replaces the earlier entry instead of throwing.
    /// </summary>
    public void AddLevelStatistic(LevelStatistic levelStatistic)
    {
        if (!this.LevelStatistics.ContainsKey(levelStatistic.WorldId))
        {
            this.LevelStatistics[levelStatistic.WorldId] = new Dictionary<int, LevelStatistic>();
        }

        this.LevelStatistics[levelStatistic.WorldId][levelStatistic.Number] = levelStatistic;
    }

    #endregion
}
