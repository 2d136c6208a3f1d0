/*
 * Builds the "menu" scene as a tree of named objects. Make's helpers create each object, place it
 * at its parent's origin and add components; controls are wired by method name to the script of
 * their panel. MenuScene.Build adds the popup first, then MenuScript with its two prefabs, then
 * the panel manager with its five panels in a fixed child order, and the GameManager last.
 * InitialPanel sits on the panel manager: after the first frame's updates it leaves only "Title"
 * active.
 */
using System;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Small helpers that the scene builders share: named objects, labels and controls wired to
    /// the method of the script they belong to.
    /// </summary>
    internal static class Make
    {
        /// <summary>
        /// A child is moved to its parent's origin once parented. A root object keeps the position
        /// new GameObject gives it.
        /// </summary>
        public static GameObject Object(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.parent = parent;
                go.transform.localPosition = Vector3.zero;
            }
            return go;
        }

        /// <summary>
        /// Creates a fresh object and returns the added component, not the object; callers reach
        /// the object through .gameObject or .transform.
        /// </summary>
        public static T Add<T>(string name, Transform parent) where T : Component
        {
            return Object(name, parent).AddComponent<T>();
        }

        public static SpriteText Label(string name, Transform parent, string text)
        {
            var label = Add<SpriteText>(name, parent);
            label.Text = text;
            return label;
        }

        /// <summary>A control (UIButton, UIStateToggleBtn or UIRadioBtn) that calls script.method.</summary>
        public static T Control<T>(string name, Transform parent, MonoBehaviour script, string method) where T : AutoSpriteControlBase
        {
            // Every control starts at size 2 by 1; callers that need another size call SetSize
            // again, as the world cards do with 5 by 7.
            var control = Add<T>(name, parent);
            // The control calls the named method on this script, so the string must match a method
            // of the script's type exactly.
            control.scriptWithMethodToInvoke = script;
            control.methodToInvoke = method;
            control.SetSize(2f, 1f);
            return control;
        }

        public static UIButton Button(string name, Transform parent, MonoBehaviour script, string method)
        {
            return Control<UIButton>(name, parent, script, method);
        }

        public static Vector3 At(float x, float y)
        {
            return new Vector3(x, y, 0f);
        }
    }

    /// <summary>
    /// Deactivates every panel but the first one at the end of the scene's first frame. The panels
    /// are built active, as in the game's scene, so that each panel script gets its first enable,
    /// Start and first Update (StoreScript finds its labels there) before only the title is shown.
    /// </summary>
    public class InitialPanel : MonoBehaviour
    {
        /// <summary>
        /// Name of the child left active. Names are compared exactly, so a name that matches no
        /// child deactivates every panel.
        /// </summary>
        public string _panel;
        private bool _done;

        /// <summary>
        /// LateUpdate runs after the frame's Update calls, so each panel script has had its first
        /// Update before being hidden.
        /// </summary>
        private void LateUpdate()
        {
            if (this._done)
            {
                return;
            }
            // The flag is set before the loop, so later frames never touch the panels, whatever
            // the game activates.
            this._done = true;
            for (var i = 0; i < this.transform.childCount; i++)
            {
                var panel = this.transform.GetChild(i).gameObject;
                // The chosen panel is also explicitly set active, not just left as it was.
                panel.SetActive(panel.name == this._panel);
            }
        }
    }

    /// <summary>
    /// The "menu" scene: GameManager, popup, MenuScript with its two prefabs, and the panel manager
    /// holding the panels Title, Credits, WorldSelect, StageSelect and Store.
    /// </summary>
    public static class MenuScene
    {
        public static void Build()
        {
            // The popup comes first because AddGameManager looks up "PopupCamera" by name to give
            // it the first UI camera.
            SceneParts.AddPopup();

            var menu = Make.Add<MenuScript>("MenuScript", null);
            var music = Make.Object("MusicMenu", null);
            // 44100 * 90 sample frames at 44100 Hz make a 90-second stereo clip.
            music.AddComponent<AudioSource>().clip = AudioClip.Create("MusicMenu", 44100 * 90, 2, 44100, false);
            music.AddComponent<MusicGamePlay>();
            // The music object becomes a prefab held by MenuScript rather than staying in the
            // scene as built.
            menu._musicMenu = EngineHost.MakePrefab(music);
            menu._googleAnalytics = EngineHost.MakePrefab(Make.Object("GoogleAnalytics", null));

            var panels = Make.Add<UIPanelManager>("PanelManager", null);
            // The panels below are built active; InitialPanel hides all but "Title" after the
            // first frame.
            panels.gameObject.AddComponent<InitialPanel>()._panel = "Title";
            // Call order sets the panel manager's child order, which show's "panels" line follows.
            BuildTitle(panels.transform);
            BuildCredits(panels.transform);
            BuildWorldSelect(panels.transform);
            BuildStageSelect(panels.transform);
            BuildStore(panels.transform);

            // Last, so that it wakes after every other object of the scene.
            SceneParts.AddGameManager(false);
        }

        private static void BuildTitle(Transform panels)
        {
            var title = Make.Object("Title", panels).transform;
            var script = Make.Add<TitleScript>("Script", title);
            Make.Add<PackedSprite>("Logo", title).transform.localPosition = Make.At(0f, 3f);
            Make.Button("PlayButton", title, script, "PlayClick").transform.localPosition = Make.At(0f, -1f);
            Make.Button("StoreButton", title, script, "StoreClick").transform.localPosition = Make.At(-3f, -4f);
            Make.Button("CreditsButton", title, script, "CreditsClick").transform.localPosition = Make.At(0f, -4f);
            Make.Button("MoreGamesButton", title, script, "MoreGamesClick").transform.localPosition = Make.At(3f, -4f);
            // A toggle rather than a plain button, so the sound control keeps a state.
            Make.Control<UIStateToggleBtn>("SoundButton", title, script, "SoundClick").transform.localPosition = Make.At(6f, -4f);
            // Shown in the editor only: TitleScript destroys it at Start.
            Make.Button("ResetButton", title, script, "ResetClick").transform.localPosition = Make.At(-6f, 4f);
        }

        private static void BuildCredits(Transform panels)
        {
            var credits = Make.Object("Credits", panels).transform;
            var script = Make.Add<CreditsScript>("Script", credits);
            Make.Button("BackButton", credits, script, "BackClick").transform.localPosition = Make.At(-6f, 4f);
            Make.Button("FacebookButton", credits, script, "FacebookClick").transform.localPosition = Make.At(-2f, -4f);
            Make.Button("TwitterButton", credits, script, "TwitterClick").transform.localPosition = Make.At(2f, -4f);
        }

        private static void BuildWorldSelect(Transform panels)
        {
            var worldSelect = Make.Object("WorldSelect", panels).transform;
            var script = Make.Add<WorldSelectScript>("Script", worldSelect);
            Make.Add<SpriteManager>("SpriteManager", worldSelect);

            var list = Make.Add<UIScrollList>("ScrollList", worldSelect);
            list.gameObject.AddComponent<WorldSelectSlider>();
            // Gives the chain ScrollList/Mover/WorldsList, so a path such as "WorldSelect/World02"
            // still finds a card several levels down.
            var worlds = Make.Object("WorldsList", Make.Object("Mover", list.transform).transform).transform;

            // Two pages: the scroll position 0 shows the first three cards, 1 the last two.
            var cards = new[]
            {
                new { Name = "Platform", Method = "GoToPlatform", Text = StringsKeys.WorldPlatform },
                new { Name = "World01", Method = "GoToWorld01", Text = StringsKeys.World01Name },
                new { Name = "World01Rush", Method = "GoToWorld01Rush", Text = StringsKeys.World01RushName },
                new { Name = "World02", Method = "GoToWorld02", Text = StringsKeys.World02Name },
                new { Name = "World02Rush", Method = "GoToWorld02Rush", Text = StringsKeys.World02RushName },
            };
            for (var i = 0; i < cards.Length; i++)
            {
                var card = Make.Button(cards[i].Name, worlds, script, cards[i].Method);
                card.SetSize(5f, 7f);
                // Cards sit 6 units apart from x = -6: Platform at -6, World01 at 0, World01Rush
                // at 6, World02 at 12, World02Rush at 18.
                card.transform.localPosition = Make.At(-6f + 6f * i, 0f);
                var t = card.transform;
                // The localized name is flattened to one line by turning newlines into spaces.
                Make.Label("NameLabel", t, Strings.Get(cards[i].Text).Replace("\n", " ")).transform.localPosition = Make.At(0f, 2.5f);
                Make.Add<PackedSprite>("Icon", t);
                Make.Label("CompleteLabel", t, string.Empty);
                Make.Add<PackedSprite>("GoldenNuts", t).transform.localPosition = Make.At(-1f, -2f);
                Make.Label("GoldenNutsLabel", t, string.Empty).transform.localPosition = Make.At(0.5f, -2f);
                Make.Add<PackedSprite>("Locker", t);
                Make.Add<UIProgressBar>("Battery", t).transform.localPosition = Make.At(0f, -3f);
            }

            Make.Button("LeftButton", worldSelect, script, "LeftClick").transform.localPosition = Make.At(-7f, 0f);
            Make.Button("RightButton", worldSelect, script, "RightClick").transform.localPosition = Make.At(7f, 0f);
            Make.Button("BackButton", worldSelect, script, "BackClick").transform.localPosition = Make.At(-7f, 4f);
            Make.Button("RateButton", worldSelect, script, "RateClick").transform.localPosition = Make.At(7f, 4f);
        }

        /// <summary>One button per stage, "Stage01".."Stage30", each with its "Label".</summary>
        private static void BuildStageSelect(Transform panels)
        {
            // StageSelect is both the panel object and the script its stage buttons call; every
            // stage button invokes the same StageClick.
            var stageSelect = Make.Add<StageSelect>("StageSelect", panels);
            for (var i = 1; i <= 30; i++)
            {
                // The "00" format pads to two digits: 1 gives "Stage01", 30 gives "Stage30".
                var name = "Stage" + i.ToString("00");
                var button = Make.Button(name, stageSelect.transform, stageSelect, "StageClick");
                // Seven buttons a row, 2 units apart. Stage01 is at (-6, 4), Stage07 at (6, 4),
                // Stage08 at (-6, 2), and Stage30 has index 29, giving column 1 and row 4, so (-4,
                // -4). The fifth row holds only stages 29 and 30.
                button.transform.localPosition = Make.At(-6f + 2f * ((i - 1) % 7), 4f - 2f * ((i - 1) / 7));
                Make.Label("Label", button.transform, string.Empty);
            }
        }

        private static void BuildStore(Transform panels)
        {
            var store = Make.Object("Store", panels).transform;
            var script = Make.Add<StoreScript>("Script", store);
            Make.Add<SpriteManager>("SpriteManager", store);

            var lists = Make.Object("ScrollLists", store).transform;
            // The list items carry the names the scroll lists give the clones of their prefab items.
            BuildStoreList(lists, "NutsScrollList", "StoreNuts(Clone)", "BuyNut", 4, false, script);
            // The magnet list gets only its Mover; its single item is StoreMagnet below.
            BuildStoreList(lists, "MagnetScrollList", null, null, 0, false, script);
            // With priced true each bundle gets a PriceLabel; the nuts list passes false, so its
            // bundles have none.
            BuildStoreList(lists, "ShieldScrollList", "StoreShield(Clone)", "BuyShield", 3, true, script);
            BuildStoreList(lists, "CheckpointScrollList", "StoreCheckpoint(Clone)", "BuyCheckpoint", 3, true, script);
            BuildStoreList(lists, "SkipScrollList", "StoreSkip(Clone)", "BuySkip", 3, true, script);

            // Added to the magnet list by StoreScript's first Update.
            var magnet = Make.Add<UIListItemContainer>("StoreMagnet", store);
            Make.Add<UIProgressBar>("MagnetProgressBar", magnet.transform);
            Make.Label("PriceLabel", magnet.transform, string.Empty).transform.localPosition = Make.At(0f, -1f);
            Make.Button("UpgradeButton", magnet.transform, script, "UpgradeMagnetClick").transform.localPosition = Make.At(0f, -2f);
            script._storeMagnet = magnet;

            Make.Button("BackButton", store, script, "BackClick").transform.localPosition = Make.At(-6f, 4f);
            var freeNuts = Make.Button("TopFreeNutsButton", store, script, "FreeNutsBannerClick");
            freeNuts.transform.localPosition = Make.At(6f, 4f);
            Make.Label("NutsLabel", freeNuts.transform, string.Empty);

            var bar = Make.Object("BottomBar", store).transform;
            bar.localPosition = Make.At(0f, -4f);
            var tabs = new[] { "Nut", "Magnet", "Shield", "Checkpoint", "Skip" };
            for (var i = 0; i < tabs.Length; i++)
            {
                // Each tab is a radio button calling "<Tab>Click", e.g. "NutClick". Tabs sit 3
                // units apart from x = -6 to 6.
                var tab = Make.Control<UIRadioBtn>(tabs[i] + "Button", bar, script, tabs[i] + "Click");
                tab.transform.localPosition = Make.At(-6f + 3f * i, 0f);
                Make.Label("QuantityLabel", tab.transform, string.Empty);
            }
        }

        /// <summary>A store list with its "Mover" and, when named, one item of bundle panels.</summary>
        private static void BuildStoreList(Transform lists, string name, string item, string buy, int bundles, bool priced, StoreScript script)
        {
            // Every list gets a StoreScriptSlider and a "Mover" child, even when no item follows.
            var list = Make.Add<UIScrollList>(name, lists);
            list.gameObject.AddComponent<StoreScriptSlider>();
            var mover = Make.Object("Mover", list.transform).transform;
            if (item == null)
            {
                return;
            }

            // The item object is named as a clone, such as "StoreNuts(Clone)", and holds the
            // bundle panels.
            var content = Make.Object(item, mover).transform;
            for (var i = 1; i <= bundles; i++)
            {
                // The name is built as "Bundle0" plus the index, so only one-digit counts give
                // two-digit names; the counts used here are 3 or 4.
                var bundle = Make.Object("Bundle0" + i + "Panel", content).transform;
                // Bundles sit 4 units apart: for four bundles x = -6, -2, 2, 6.
                bundle.localPosition = Make.At(-6f + 4f * (i - 1), 0f);
                Make.Label("QuantityLabel", bundle, string.Empty).transform.localPosition = Make.At(0f, 1f);
                if (priced)
                {
                    Make.Label("PriceLabel", bundle, string.Empty).transform.localPosition = Make.At(0f, -1f);
                }
                // Each buy button calls its own numbered method: the nuts list gives
                // "BuyNut1Click" through "BuyNut4Click".
                Make.Button("BuyButton", bundle, script, buy + i + "Click").transform.localPosition = Make.At(0f, -2f);
            }
        }
    }
}
