using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The parts of the "menu" and "gameplay" scenes that GameManager finds: its sounds and music, the
    /// UI manager, and in gameplay the cameras, sprite managers, backdrops, check point flag, hedgehog
    /// feeling, HUD (with its pause panel) and level clear panel; the popup of both scenes; and the
    /// "gameplay" scene itself. Objects carry the names the scripts look them up by; controls call the
    /// method of the script they belong to.
    /// </summary>
    public static class SceneParts
    {
        private const int Frequency = 44100;

        /// <summary>The layer of the popup's objects: only the popup camera takes input from it.</summary>
        private const int PopupLayer = 8;
        private const int PopupMask = 1 << PopupLayer;

        /// <summary>The "gameplay" scene: the popup, then the GameManager and what it finds.</summary>
        public static void BuildGameplay()
        {
            AddPopup();
            AddGameManager(true);
        }

        /// <summary>
        /// The GameManager with its scene objects. The GameManager comes last, so that it wakes after
        /// every other object and builds the stage after every other Start.
        /// </summary>
        public static void AddGameManager(bool gameplay)
        {
            AddSounds();

            var ui = Make.Add<UIManager>("UIManager", null);
            var popupCamera = GameObject.Find("PopupCamera");
            if (popupCamera != null)
            {
                ui.AddCamera(popupCamera.GetComponent<Camera>(), PopupMask, 100f, 0);
            }

            // After the popup's, the UI camera of every other layer: the one a popup takes away while up.
            if (gameplay)
            {
                AddStage();
                AddMusic();
                ui.AddCamera(AddHud(), ~PopupMask, 100f, ui.uiCameras.Length);
                AddLevelClear();
            }
            else
            {
                ui.AddCamera(Make.Add<Camera>("UICamera", null), ~PopupMask, 100f, ui.uiCameras.Length);
            }

            Make.Add<GameManager>("GameManager", null);
        }

        /// <summary>
        /// The popup: PopupScript beside its title, content, three buttons with their labels, camera and
        /// black background, on a layer of their own. AddGameManager, which follows, makes its camera the
        /// first UI camera (the one the popup keeps while up), taking input from that layer alone.
        /// </summary>
        public static void AddPopup()
        {
            var root = Make.Object("Popup", null).transform;
            var script = Make.Add<PopupScript>("PopupScript", root);
            Make.Label("TitleLabel", root, string.Empty).transform.localPosition = Make.At(0f, 3f);
            Make.Label("ContentLabel", root, string.Empty).transform.localPosition = Make.At(0f, 1f);
            var sides = new[] { "Left", "Center", "Right" };
            for (var i = 0; i < sides.Length; i++)
            {
                var button = Make.Button(sides[i] + "Button", root, script, sides[i] + "Click");
                button.transform.localPosition = Make.At(-4f + 4f * i, -3f);
                Make.Label(sides[i] + "Label", button.transform, string.Empty);
            }
            var camera = Make.Add<Camera>("PopupCamera", root);
            camera.orthographicSize = 8f;
            Make.Add<PackedSprite>("BlackBackground", root).SetSize(40f, 30f);
            SetLayer(root, PopupLayer);
        }

        private static void SetLayer(Transform t, int layer)
        {
            t.gameObject.layer = layer;
            for (var i = 0; i < t.childCount; i++)
            {
                SetLayer(t.GetChild(i), layer);
            }
        }

        #region Sounds

        /// <summary>One object per FX_ member of GameManager, named as the member, with the component of its type.</summary>
        private static void AddSounds()
        {
            foreach (var property in typeof(GameManager).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                if (!property.Name.StartsWith("FX_"))
                {
                    continue;
                }

                var source = Make.Add<AudioSource>(property.Name, null);
                var clip = Clip(property.Name, property.Name == "FX_LevelCleared" ? 3f : 1f);
                if (property.PropertyType == typeof(DefaultFX))
                {
                    source.gameObject.AddComponent<DefaultFX>()._fxs = new[] { clip };
                }
                else if (property.PropertyType == typeof(NutsFX))
                {
                    source.gameObject.AddComponent<NutsFX>()._fxs = new[] { clip, Clip(property.Name + "2", 1f), Clip(property.Name + "3", 1f) };
                }
                else if (property.PropertyType == typeof(FX_SawArea))
                {
                    source.gameObject.AddComponent<FX_SawArea>()._audioClip = clip;
                    source.loop = true;
                }
                else
                {
                    if (property.PropertyType == typeof(FX_ShockArea))
                    {
                        source.gameObject.AddComponent<FX_ShockArea>();
                        source.loop = true;
                    }
                    source.clip = clip;
                }
            }
        }

        /// <summary>The gameplay and boss music, and the menu music when no scene before made it.</summary>
        private static void AddMusic()
        {
            Music("MusicGamePlay", null, 120f).gameObject.AddComponent<MusicGamePlay>();
            var boss = Make.Add<MusicBoss>("MusicBoss", null).transform;
            Music("Intro", boss, 6f).loop = false;
            Music("Music", boss, 120f);
            if (GameObject.Find("MusicMenu") == null)
            {
                Music("MusicMenu", null, 90f).gameObject.AddComponent<MusicGamePlay>();
            }
        }

        private static AudioSource Music(string name, Transform parent, float seconds)
        {
            var source = Make.Add<AudioSource>(name, parent);
            source.clip = Clip(name, seconds);
            source.loop = true;
            return source;
        }

        private static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * Frequency), 1, Frequency, false);
        }

        #endregion

        #region Stage

        /// <summary>
        /// The main camera (tagged "MainCamera", with CameraFollow) and its layer cameras, the sprite
        /// managers of the layers, the wall background and two parallax groups, the check point flag
        /// and the hedgehog feeling.
        /// </summary>
        private static void AddStage()
        {
            var main = Make.Object("Main Camera", null);
            main.tag = "MainCamera";
            main.transform.position = new Vector3(0f, 0f, -1f);
            main.AddComponent<Camera>().orthographicSize = 8f;
            main.AddComponent<CameraFollow>();
            foreach (var name in new[] { "GamePlayBackgroundCamera", "GamePlayFrontgroundCamera", "GamePlayWallBackgroundCamera" })
            {
                Make.Add<Camera>(name, main.transform).orthographicSize = 8f;
            }

            foreach (var name in new[] { "GamePlaySpriteManager", "GamePlayBackgroundSpriteManager", "GamePlayFrontgroundSpriteManager" })
            {
                Make.Add<SpriteManager>(name, null);
            }
            var wallSprites = Make.Add<SpriteManager>("GamePlayWallBackgroundSpriteManager", null);
            Backdrop("WallBackground", wallSprites, 0.9f, 40f, 30f);
            Backdrop("ParallaxGroup1", wallSprites, 0.6f, 60f, 10f).tag = "ParallaxGroup";
            Backdrop("ParallaxGroup2", wallSprites, 0.3f, 60f, 6f).tag = "ParallaxGroup";

            var flag = Make.Add<PackedSprite>("CheckPointFlag", null);
            flag.animations = new[] { new UVAnimation("turn", 0.5f, false) };
            flag.Hide(true);
            flag.gameObject.AddComponent<CheckPointFlag>();

            var feeling = Make.Add<PackedSprite>("HedgehogFeeling", null);
            feeling.SetSize(1.5f, 1.5f);
            feeling.Hide(true);
            for (var i = 1; i <= 3; i++)
            {
                var hedgehog = Make.Add<PackedSprite>("Hedgehog" + i, feeling.transform);
                hedgehog.animations = new[] { new UVAnimation("happy", 1f, true), new UVAnimation("sad", 1f, true) };
            }
            feeling.gameObject.AddComponent<HedgehogFeeling>();
        }

        /// <summary>A sprite of the wall layer that follows the main camera at a factor (a WallBackgroundManager).</summary>
        private static GameObject Backdrop(string name, SpriteManager layer, float factor, float width, float height)
        {
            var sprite = Make.Add<PackedSprite>(name, layer.transform);
            sprite.SetSize(width, height);
            sprite.transform.position = new Vector3(0f, 0f, 10f);
            layer.AddSprite(sprite);
            sprite.gameObject.AddComponent<WallBackgroundManager>()._factor = factor;
            return sprite.gameObject;
        }

        #endregion

        #region HUD

        /// <summary>
        /// The HUD under its camera: pause, restart, check point and shield buttons (HUD.Init places
        /// them from the left edge: pause and restart at the top, check point and shield at the
        /// bottom) and the "Pause" panel. Returns the HUD's camera.
        /// </summary>
        private static Camera AddHud()
        {
            var camera = Make.Add<Camera>("HUDCamera", null);
            camera.orthographicSize = 8f;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            var hud = Make.Add<HUD>("HUD", camera.transform);
            var t = hud.transform;
            t.position = Vector3.zero;

            Make.Button("PauseButton", t, hud, "PauseClick").transform.localPosition = Make.At(0f, 6.5f);
            Make.Button("RestartButton", t, hud, "RestartClick").transform.localPosition = Make.At(0f, 6.5f);
            var checkPoint = Make.Button("CheckPointButton", t, hud, "CheckPointClick");
            checkPoint.transform.localPosition = Make.At(0f, -6.5f);
            Make.Label("CheckpointLabel", checkPoint.transform, string.Empty);
            var shield = Make.Button("ShieldButton", t, hud, "ShieldClick");
            shield.transform.localPosition = Make.At(0f, -6.5f);
            Make.Label("ShieldLabel", shield.transform, string.Empty);

            var pause = Make.Object("Pause", t).transform;
            var left = Make.Object("LeftPanel", pause).transform;
            left.localPosition = Make.At(-6f, 0f);
            Make.Control<UIStateToggleBtn>("SoundButton", left, hud, "SoundClick").transform.localPosition = Make.At(0f, 2f);
            var skip = Make.Button("SkipButton", left, hud, "SkipClick");
            skip.transform.localPosition = Make.At(0f, -2f);
            Make.Label("SkipLabel", skip.transform, string.Empty);
            var main = Make.Object("MainPanel", pause).transform;
            Make.Label("LevelLabel", main, string.Empty).transform.localPosition = Make.At(0f, 3f);
            Make.Button("ResumeButton", main, hud, "ResumeClick").transform.localPosition = Make.At(0f, 0f);
            Make.Button("MenuButton", main, hud, "MenuClick").transform.localPosition = Make.At(0f, -2f);
            return camera;
        }

        /// <summary>
        /// The level clear panel: LevelClearScript beside the left panel (counted scores, total and
        /// best), the right panel (clock, golden nuts, trophy) and the buttons of its events.
        /// </summary>
        private static void AddLevelClear()
        {
            var root = Make.Object("LevelClear", null).transform;
            var script = Make.Add<LevelClearScript>("LevelClearScript", root);

            var left = Make.Object("LeftPanel", root).transform;
            left.localPosition = Make.At(-5f, 0f);
            var labels = new[] { "TimeLabel", "NutsLabel", "PlatformsLabel", "TotalLabel", "BestTotalLabel" };
            for (var i = 0; i < labels.Length; i++)
            {
                Make.Label(labels[i], left, string.Empty).transform.localPosition = Make.At(0f, 3f - 1.5f * i);
            }
            Effect("TotalScoreEffect", left);

            var right = Make.Object("RightPanel", root).transform;
            right.localPosition = Make.At(5f, 0f);
            Make.Label("ClockLabel", right, string.Empty).transform.localPosition = Make.At(0f, 3f);
            Make.Label("BestClockLabel", right, string.Empty).transform.localPosition = Make.At(0f, 2f);
            Effect("ClockEffect", right);
            foreach (var nut in new[] { "GoldenNutA", "GoldenNutB", "GoldenNutC" })
            {
                Make.Add<PackedSprite>(nut, right).animations = new[] { new UVAnimation("on", 1f, true), new UVAnimation("off", 1f, true) };
            }
            var trophy = Make.Add<PackedSprite>("Trophy", right);
            trophy.animations = new[]
            {
                new UVAnimation("bronze", 1f, true), new UVAnimation("silver", 1f, true),
                new UVAnimation("gold", 1f, true), new UVAnimation("diamond", 1f, true)
            };

            var events = new[] { "Menu", "Replay", "Next", "Twitter", "Facebook" };
            for (var i = 0; i < events.Length; i++)
            {
                Make.Button(events[i] + "Button", root, script, events[i] + "Event").transform.localPosition = Make.At(-6f + 3f * i, -5f);
            }
        }

        private static void Effect(string name, Transform parent)
        {
            var effect = Make.Add<PackedSprite>(name, parent);
            effect.animations = new[] { new UVAnimation("effect", 0.5f, false) };
            effect.Hide(true);
        }

        #endregion
    }
}
