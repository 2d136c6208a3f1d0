// Stand-in for the rest of Unity 4's UnityEngine that the game calls: Input (fed by the start program and
// the tests), Screen (a fixed size that may be set), Camera (orthographic view and screen/world
// conversion), AudioClip/AudioSource/AudioListener (no sound: a source is "playing" for its clip's length
// and its timeSamples advance with unscaled time), PlayerPrefs (a JSON file), Resources/TextAsset (files
// under <dataPath>/Resources), Application (scenes, URLs and quitting write a line or go to EngineHost),
// Debug (lines on standard output), GUI.Button, GUIText, Gizmos (draws nothing), KeyCode, SystemLanguage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum SystemLanguage
    {
        English, Portuguese,
    }

    /// <summary>
    /// Input as the start program gives it: a press made between frames shows at the next Frame() (down,
    /// and held during that frame) and comes up at the frame after.
    /// </summary>
    public static class Input
    {
        private sealed class Press
        {
            public string Id;
            public int Stage;
        }

        private static readonly List<Press> _presses = new List<Press>();
        private static readonly HashSet<string> _down = new HashSet<string>(), _up = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>Mouse button 0 goes down at mousePosition at the next frame and up at the one after.</summary>
        public static void Tap() { Queue("mouse0"); }
        public static void PressKey(KeyCode key) { Queue("key" + key); }
        public static void PressButton(string buttonName) { Queue("button" + buttonName); }

        public static bool GetKeyDown(KeyCode key) { return _down.Contains("key" + key); }
        public static bool GetButtonDown(string buttonName) { return _down.Contains("button" + buttonName); }
        public static bool GetButtonUp(string buttonName) { return _up.Contains("button" + buttonName); }
        public static bool GetMouseButtonDown(int button) { return _down.Contains("mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return _up.Contains("mouse" + button); }

        private static void Queue(string id) { _presses.Add(new Press { Id = id }); }

        internal static void NextFrame()
        {
            _down.Clear();
            _up.Clear();
            foreach (var p in _presses)
            {
                if (p.Stage == 0) _down.Add(p.Id);
                else _up.Add(p.Id);
                p.Stage++;
            }
            _presses.RemoveAll(p => p.Stage >= 2);
        }

        internal static void Reset()
        {
            _presses.Clear();
            _down.Clear();
            _up.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; }
    }

    /// <summary>An orthographic camera looking along +z; it draws nothing.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.LiveObjects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        /// <summary>Pixels (0,0 bottom left) to world; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(
                c.x + (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
                c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize,
                c.z + p.z);
        }
    }

    /// <summary>A sound without samples: a name, a length in samples and a frequency.</summary>
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    /// <summary>Plays nothing; isPlaying holds for the clip's length (or until Stop when looping).</summary>
    public sealed class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> _playing = new List<AudioSource>();
        [NonSerialized] private bool _isPlaying;
        [NonSerialized] private double _position;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get { return _isPlaying; } }

        public int timeSamples
        {
            get { return clip == null ? 0 : (int)(_position * clip.frequency); }
            set { _position = clip == null || clip.frequency == 0 ? 0 : (double)value / clip.frequency; }
        }

        /// <summary>Starts the clip from its beginning; a disabled or inactive source does not play.</summary>
        public void Play()
        {
            if (clip == null) return;
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            _position = 0;
            _isPlaying = true;
            if (!_playing.Contains(this)) _playing.Add(this);
        }

        public void Stop()
        {
            _isPlaying = false;
            _position = 0;
        }

        internal static void AdvanceAll(float unscaled)
        {
            foreach (var s in _playing.ToArray())
            {
                if (s._isPlaying && (s._destroyed || s.clip == null || !s.isActiveAndEnabled)) s.Stop();
                if (!s._isPlaying)
                {
                    _playing.Remove(s);
                    continue;
                }
                s._position += unscaled * s.pitch;
                if (s._position < s.clip.length) continue;
                if (s.loop && s.clip.length > 0f) s._position %= s.clip.length;
                else s.Stop();
            }
        }

        internal static void Reset()
        {
            foreach (var s in _playing) s.Stop();
            _playing.Clear();
            AudioListener.volume = 1f;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>
    /// Saved values in a JSON object of key to value (FilePath: ROBOTDIR_PREFS, else ~/.robotdir/PlayerPrefs.json).
    /// Floats are written with a decimal point, so that a whole number reads back as an int.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string _filePath;
        private static Dictionary<string, object> _values;

        /// <summary>Setting it reloads the values from that file (none when it does not exist).</summary>
        public static string FilePath
        {
            get
            {
                return _filePath ??= Environment.GetEnvironmentVariable("ROBOTDIR_PREFS") is string env && env.Length > 0
                    ? env
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".robotdir", "PlayerPrefs.json");
            }
            set
            {
                _filePath = value;
                _values = null;
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        using (var doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                            foreach (var p in doc.RootElement.EnumerateObject())
                            {
                                int i;
                                if (p.Value.ValueKind == JsonValueKind.String) _values[p.Name] = p.Value.GetString();
                                else if (p.Value.ValueKind != JsonValueKind.Number) continue;
                                else if (p.Value.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && p.Value.TryGetInt32(out i)) _values[p.Name] = i;
                                else _values[p.Name] = p.Value.GetSingle();
                            }
                }
                catch (Exception ex) when (ex is JsonException || ex is IOException || ex is InvalidOperationException)
                {
                    Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + ex.Message);
                }
                return _values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T t ? t : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            using (var stream = File.Create(FilePath))
            using (var json = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                json.WriteStartObject();
                foreach (var kv in Values.OrderBy(kv => kv.Key, StringComparer.Ordinal))
                {
                    if (kv.Value is string text) json.WriteString(kv.Key, text);
                    else if (kv.Value is int i) json.WriteNumber(kv.Key, i);
                    else
                    {
                        var f = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture);
                        json.WritePropertyName(kv.Key);
                        json.WriteRawValue(f.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? f + ".0" : f);
                    }
                }
                json.WriteEndObject();
            }
        }
    }

    /// <summary>A text file under Resources; its name is the file name without extension.</summary>
    public sealed class TextAsset : Object
    {
        private readonly string _path;
        private string _text;

        internal TextAsset(string path)
        {
            _path = path;
            name = Path.GetFileNameWithoutExtension(path);
        }

        public string text { get { return _text ??= File.ReadAllText(_path); } }
        public override string ToString() { return text; }
    }

    /// <summary>Text assets from &lt;Application.dataPath&gt;/Resources.</summary>
    public static class Resources
    {
        private static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        /// <summary>Every file in the folder and below, ordered by file name (ordinal).</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".meta", StringComparison.Ordinal))
                .OrderBy(Path.GetFileName, StringComparer.Ordinal)
                .Select(f => (T)(Object)new TextAsset(f)).ToArray();
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;

        /// <summary>The folder that holds Resources/ (the build output by default).</summary>
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>The stand-in cannot vouch for the build, so it is not genuine.</summary>
        public static bool genuine { get { return false; } }
        public static bool genuineCheckAvailable { get { return true; } }

        /// <summary>At the start of the next frame: destroys every object not kept by DontDestroyOnLoad, then builds the scene.</summary>
        public static void LoadLevel(string name) { EngineHost.RequestLoad(name); }

        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }

        public static void Quit()
        {
            Console.Out.WriteLine("Application.Quit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class Debug
    {
        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.Out.WriteLine(Text(message)); }
        public static void LogError(object message) { Console.Out.WriteLine(Text(message)); }
    }

    /// <summary>Immediate-mode GUI: Button(rect, text) is true in the OnGUI that follows GUI.Press(text).</summary>
    public static class GUI
    {
        private static HashSet<string> _pending = new HashSet<string>(), _pressed = new HashSet<string>();
        private static bool _inOnGUI;

        public static void Press(string text) { _pending.Add(text); }

        public static bool Button(Rect position, string text) { return _inOnGUI && _pressed.Contains(text); }

        internal static void BeginOnGUI()
        {
            _pressed = _pending;
            _pending = new HashSet<string>();
            _inOnGUI = true;
        }

        internal static void EndOnGUI()
        {
            _pressed.Clear();
            _inOnGUI = false;
        }

        internal static void Reset()
        {
            _pending.Clear();
            _pressed.Clear();
            _inOnGUI = false;
        }
    }

    /// <summary>A text label on screen; only its text is kept.</summary>
    public sealed class GUIText : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    /// <summary>Editor drawing aids: draw nothing here.</summary>
    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}
