/*
 * Drives the game from text commands. The constructor registers the scene builders and starts
 * "menu"; each Execute call then splits a line into a verb and an argument, acts through
 * EngineHost, Input, GUI or a found control, and advances the engine one or more frames. Start
 * resets EngineHost and the static GameManager managers before loading, so a reloaded scene
 * behaves like a fresh process. Find and Matches resolve slash paths against the live object list
 * for click, and show and prefs print the current state and the saved preferences one fact per
 * line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// One run of the game driven by typed commands: registers the scenes, loads "menu", and runs
    /// the frames that follow each command. Every command is followed by at least one frame.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Every line the session prints goes here: echoes, command results, errors, and the show
        /// and prefs reports.
        /// </summary>
        private readonly TextWriter _out;
        /// <summary>
        /// When true, each executed line is written back with a "&gt; " prefix, so a transcript
        /// shows which command produced which output.
        /// </summary>
        private readonly bool _echo;

        /// <summary>
        /// Scenes must be registered before Start("menu") loads one. SceneFallback lets
        /// unregistered names such as "03_12" resolve through EditorScene.Builder, which gives null
        /// when no level file exists for the name.
        /// </summary>
        public Session(TextWriter output, bool echo = false)
        {
            this._out = output;
            this._echo = echo;

            EngineHost.RegisterScene("menu", MenuScene.Build);
            EngineHost.RegisterScene("loading", LoadingScene.Build);
            EngineHost.RegisterScene("gameplay", SceneParts.BuildGameplay);
            EngineHost.SceneFallback = EditorScene.Builder;
            this.Start("menu");
        }

        /// <summary>
        /// Starts the game afresh in that scene, as the player starts in "menu" and the editor opens a
        /// level-editor scene: nothing is kept, the managers read the saved progress again and
        /// MenuScript's once-a-process setup runs again.
        /// </summary>
        private void Start(string scene)
        {
            // Reset runs first so nothing from the previous scene survives. The managers are then
            // nulled so the new GameManager builds them again from the saved progress.
            EngineHost.Reset();
            GameManager.LevelManager = null;
            GameManager.ItemsManager = null;
            GameManager.SkillsManager = null;
            // The reflection call clears MenuScript's private static flag so its one-time setup
            // runs again. It throws if that field is renamed or removed.
            typeof(MenuScript).GetField("_doneInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            EngineHost.LoadScene(scene);
            // The new scene has advanced a frame before the next command is read.
            this.Frame();
        }

        /// <summary>True once `quit` was typed or the game called Application.Quit.</summary>
        public bool Ended
        {
            // Either source stops the session: Execute ignores every later line, and Program's
            // loop stops reading.
            get { return this._quit || EngineHost.QuitRequested; }
        }

        /// <summary>
        /// Set only by the quit command. The engine's own quit request is read live in Ended rather
        /// than copied here.
        /// </summary>
        private bool _quit;

        /// <summary>Runs one command line; blank lines and lines starting with # are skipped.</summary>
        public void Execute(string line)
        {
            // A null line is treated as empty, so it never throws here.
            line = (line ?? string.Empty).Trim();
            // Blank and comment lines get no echo and no frame. Once the session has ended, every
            // line is ignored without output.
            if (line.Length == 0 || line.StartsWith("#") || this.Ended)
            {
                return;
            }

            if (this._echo)
            {
                this._out.WriteLine("> " + line);
            }

            // The verb is the text before the first space, lowercased so "WAIT" matches "wait";
            // the argument is the trimmed rest. "click  WorldSelect/World02" gives "click" and
            // "WorldSelect/World02", and a line with no space gets an empty argument.
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();

            try
            {
                switch (verb)
                {
                    case "wait":
                        // Seconds become whole frames by dividing by the engine's frame time and
                        // rounding, with a floor of one, so "wait 0" still runs one frame. A
                        // non-numeric argument makes float.Parse throw; the catch below reports it
                        // and no frame runs.
                        var frames = Math.Max(1, (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / EngineHost.FrameDelta));
                        // Stops early when the game asks to quit midway, so no frame runs after
                        // Application.Quit.
                        for (var i = 0; i < frames && !EngineHost.QuitRequested; i++)
                        {
                            EngineHost.Frame();
                        }
                        break;
                    case "tap":
                        // A tap always lands at the screen's centre.
                        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                        Input.Tap();
                        break;
                    case "key":
                        // Key names are parsed without regard to case; an unknown name throws and
                        // is reported as an error.
                        Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                        break;
                    case "button":
                        Input.PressButton(arg);
                        break;
                    case "click":
                        this.Click(arg);
                        break;
                    case "panel":
                        // Returns before the frame, so nothing advances.
                        if (GameManager.PanelManager == null)
                        {
                            this._out.WriteLine("panel " + arg + ": no panel manager in this scene");
                            return;
                        }
                        GameManager.PanelManager.BringIn(arg, UIPanelManager.MENU_DIRECTION.Forwards);
                        break;
                    case "scene":
                        // A level-editor name whose level file exists goes through Start, which
                        // runs its own frame, hence the return. Any other name goes to
                        // Application.LoadLevel and gets the frame below.
                        if (EditorScene.Builder(arg) != null)
                        {
                            this.Start(arg);
                            return;
                        }
                        Application.LoadLevel(arg);
                        break;
                    case "gui":
                        GUI.Press(arg);
                        break;
                    case "show":
                        this.Show();
                        break;
                    case "prefs":
                        this.Prefs();
                        break;
                    case "quit":
                        this._quit = true;
                        return;
                    default:
                        // An unknown verb echoes the whole line and runs no frame.
                        this._out.WriteLine("unknown command: " + line);
                        return;
                }
                // wait has already run its frames; every other verb that reaches this point gets
                // one frame here to take effect.
                if (verb != "wait")
                {
                    this.Frame();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from methods invoked by reflection arrive wrapped in
                // TargetInvocationException; printing the inner one shows the real cause. The
                // session carries on after any error.
                this._out.WriteLine("error: " + (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex));
            }
        }

        /// <summary>
        /// No frame runs once quit is requested, so the game does not update after asking to stop.
        /// </summary>
        private void Frame()
        {
            if (!EngineHost.QuitRequested)
            {
                EngineHost.Frame();
            }
        }

        #region Finding objects

        /// <summary>Names from the root down, joined by '/'.</summary>
        public static string PathOf(Transform t)
        {
            // Each name is inserted at the front while walking up, so the root comes first: Mover
            // under ScrollList under WorldSelect gives "WorldSelect/ScrollList/Mover".
            var names = new List<string>();
            for (; t != null; t = t.parent)
            {
                names.Insert(0, t.name);
            }
            return string.Join("/", names);
        }

        /// <summary>
        /// The live object named by the path's last part whose ancestors hold the path's other parts
        /// in that order ("WorldSelect/World02" finds "PanelManager/WorldSelect/ScrollList/Mover/
        /// WorldsList/World02"); an active one is preferred.
        /// </summary>
        public static GameObject Find(string path)
        {
            // Leading and trailing slashes are ignored. With a single part, Matches gets -1 and
            // accepts any object of that name.
            var parts = path.Trim('/').Split('/');
            GameObject found = null;
            // ToList scans a snapshot of the object list, and null entries are skipped.
            foreach (var go in EngineHost.Objects.ToList())
            {
                if (go == null || go.name != parts[parts.Length - 1] || !Matches(go.transform.parent, parts, parts.Length - 2))
                {
                    continue;
                }
                // The first active match is returned at once; otherwise the first inactive match
                // seen, or null when nothing matches.
                if (go.activeInHierarchy)
                {
                    return go;
                }
                found = found ?? go;
            }
            return found;
        }

        /// <summary>
        /// Walks up from t, matching parts[last] down to parts[0] and skipping ancestors that don't
        /// match, so the parts need not be direct parents. For {"WorldSelect","World02"} with last
        /// 0, the walk from WorldsList passes Mover and ScrollList, matches WorldSelect and returns
        /// true. Running out of ancestors first returns false.
        /// </summary>
        private static bool Matches(Transform t, string[] parts, int last)
        {
            for (; last >= 0 && t != null; t = t.parent)
            {
                if (t.name == parts[last])
                {
                    last--;
                }
            }
            return last < 0;
        }

        /// <summary>
        /// Prints one of four outcomes: not found, not a control (no AutoSpriteControlBase), or
        /// Click's result as pressed or not pressed.
        /// </summary>
        private void Click(string path)
        {
            var go = Find(path);
            var control = go == null ? null : go.GetComponent<AutoSpriteControlBase>();
            bool? pressed = control == null ? (bool?)null : control.Click();
            this._out.WriteLine("click " + path + ": " + (go == null ? "not found" : pressed == null ? "not a control" : pressed.Value ? "pressed" : "not pressed"));
        }

        #endregion

        #region show and prefs

        /// <summary>
        /// Prints in a fixed order: scene, the panels of each panel manager, visible labels, scroll
        /// lists, popup, player, volume, items and skills. The popup, player, items and skills
        /// lines are left out when their object is absent.
        /// </summary>
        private void Show()
        {
            this._out.WriteLine("scene " + Application.loadedLevelName);

            var panelManagers = UnityEngine.Object.FindObjectsOfType(typeof(UIPanelManager)).Cast<UIPanelManager>();
            foreach (var panelManager in panelManagers)
            {
                var shown = new List<string>();
                for (var i = 0; i < panelManager.transform.childCount; i++)
                {
                    var panel = panelManager.transform.GetChild(i);
                    // Uses activeSelf, so a panel's own flag counts even when its manager is
                    // inactive.
                    if (panel.gameObject.activeSelf)
                    {
                        shown.Add(panel.name);
                    }
                }
                this._out.WriteLine("panels " + string.Join(" ", shown));
            }

            foreach (var go in EngineHost.Objects.ToList())
            {
                // Prints only labels that are active in the hierarchy, not hidden and not empty.
                // Newlines become a literal "\n" so each label stays on one output line.
                var label = go == null || !go.activeInHierarchy ? null : go.GetComponent<SpriteText>();
                if (label != null && !label.IsHidden() && !string.IsNullOrEmpty(label.Text))
                {
                    this._out.WriteLine("label " + PathOf(go.transform) + " = " + label.Text.Replace("\n", "\\n"));
                }
            }

            foreach (var go in EngineHost.Objects.ToList())
            {
                var list = go == null || !go.activeInHierarchy ? null : go.GetComponent<UIScrollList>();
                if (list != null)
                {
                    // The position prints with at most two decimals in invariant culture: 0.5 as
                    // "0.5", 1 as "1".
                    this._out.WriteLine(string.Format(CultureInfo.InvariantCulture, "list {0} position={1:0.##}", PathOf(go.transform), list.ScrollPosition));
                }
            }

            var popup = GameManager.PopupScript;
            if (popup != null && popup.State != PopupScript.PopupState.Hide)
            {
                // The labels and side buttons are siblings of PopupScript, so lookups start at its
                // parent. A side button is listed only when its own object is active.
                var root = popup.transform.parent;
                var line = "popup " + popup.State + ": " + Text(root, "TitleLabel") + " | " + Text(root, "ContentLabel").Trim().Replace("\n", "\\n");
                foreach (var side in new[] { "Left", "Center", "Right" })
                {
                    var button = root.FindChild(side + "Button");
                    if (button != null && button.gameObject.activeSelf)
                    {
                        line += " | " + side + "Button=" + Text(button, side + "Label");
                    }
                }
                this._out.WriteLine(line);
            }

            var player = GameObject.Find("Player");
            if (player != null)
            {
                var p = player.transform.position;
                var robot = player.GetComponent<Player>();
                var sprite = player.GetComponent<PackedSprite>();
                // A missing PackedSprite, no current animation, or a missing Player component
                // prints "-".
                var anim = sprite == null || sprite.GetCurAnim() == null ? "-" : sprite.GetCurAnim().name;
                this._out.WriteLine(string.Format(CultureInfo.InvariantCulture, "player x={0:0.00} y={1:0.00} state={2} anim={3}",
                    p.x, p.y, robot == null ? "-" : robot.State.ToString(), anim));
            }

            this._out.WriteLine(string.Format(CultureInfo.InvariantCulture, "volume {0:0.##}", AudioListener.volume));
            if (GameManager.ItemsManager != null)
            {
                var items = GameManager.ItemsManager;
                // The five item types are listed in a fixed order with the quantities from
                // ItemsManager's indexer.
                this._out.WriteLine("items " + string.Join(" ", new[] { ItemType.Nut, ItemType.GoldenNut, ItemType.Shield, ItemType.Checkpoint, ItemType.Skip }
                    .Select(t => t + "=" + items[t].Quantity)));
            }
            if (GameManager.SkillsManager != null)
            {
                var magnet = GameManager.SkillsManager[SkillType.MagnetArea];
                this._out.WriteLine("skills MagnetArea=" + magnet.Points + "/" + magnet.MaxPoints);
            }
        }

        /// <summary>
        /// Returns an empty string when the child is missing, has no SpriteText, or its text is
        /// null, so callers can concatenate without checks.
        /// </summary>
        private static string Text(Transform parent, string child)
        {
            var t = parent.FindChild(child);
            var label = t == null ? null : t.GetComponent<SpriteText>();
            return label == null ? string.Empty : label.Text ?? string.Empty;
        }

        /// <summary>Saves, then lists the saved keys and values of the PlayerPrefs file.</summary>
        private void Prefs()
        {
            // Saves first so the file read below matches the values the game holds.
            PlayerPrefs.Save();
            this._out.WriteLine("prefs " + PlayerPrefs.FilePath);
            // A missing file prints only the path line, and a root that is not a JSON object
            // prints nothing more.
            if (!File.Exists(PlayerPrefs.FilePath))
            {
                return;
            }
            using (var doc = JsonDocument.Parse(File.ReadAllText(PlayerPrefs.FilePath)))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    return;
                }
                // Ordinal sorting keeps the listing identical between runs.
                foreach (var property in doc.RootElement.EnumerateObject().OrderBy(p => p.Name, StringComparer.Ordinal))
                {
                    // String values print without quotes; numbers and other kinds print as raw
                    // JSON.
                    var value = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                    this._out.WriteLine("  " + property.Name + " = " + value);
                }
            }
        }

        #endregion
    }
}
