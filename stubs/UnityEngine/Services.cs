// Stand-in for the Unity engine: time, input, screen, application, player prefs, logging, JSON, camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; }
        internal static void Reset() { deltaTime = 0; time = 0; }
    }

    /// <summary>
    /// Members here take consecutive values from zero, unlike Unity, whose KeyCode values follow
    /// character codes, so a key stored or cast as a number does not match.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0, Mouse1, Mouse2
    }

    /// <summary>Keys and the pointer, as the host feeds them; "down" and "up" last one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>"Horizontal": -1 with the left arrow or A held, 1 with the right arrow or D.</summary>
        public static float GetAxis(string axisName)
        {
            if (axisName != "Horizontal") throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            // Jumps straight to -1, 0 or 1, with both directions held giving 0, unlike Unity's
            // Horizontal axis, which eases towards these values.
            return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1 : 0);
        }

        // host side
        public static void PressKey(KeyCode key) { if (s_Held.Add(key)) s_Down.Add(key); }
        public static void ReleaseKey(KeyCode key) { if (s_Held.Remove(key)) s_Up.Add(key); }
        public static void MovePointer(Vector2 position) => mousePosition = position;
        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }
        internal static void Reset() { s_Held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// These stay 1920 by 1080 unless the host sets them, while in Unity both are read-only and
        /// follow the real display.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>Set by the host before the first scene.</summary>
        public static string persistentDataPath { get; set; } = Path.GetTempPath();
        /// <summary>
        /// Fixed unless the host sets it, unlike Unity, which reports the device's actual network
        /// state.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Raised by Quit; the host then ends the program.</summary>
        public static event Action quitting;

        /// <summary>
        /// Only logs the address, where Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);
        public static void Quit()
        {
            Debug.Log("[Quit]");
            quitting?.Invoke();
        }
    }

    /// <summary>Kept in PlayerPrefs.json in the data folder, written at each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> s_Ints;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, int> Ints
        {
            get
            {
                if (s_Ints == null)
                    s_Ints = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
                return s_Ints;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Ints[key] = value; Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Ints));
        internal static void Reload() => s_Ints = null;
    }

    public static class Debug
    {
        /// <summary>Where logs go; the host may point it elsewhere.</summary>
        public static TextWriter Writer = Console.Out;
        static readonly object s_Lock = new object();

        static void Write(string prefix, object message) { lock (s_Lock) Writer.WriteLine(prefix + message); }
        public static void Log(object message) => Write("[log] ", message);
        public static void LogWarning(object message) => Write("[warning] ", message);
        public static void LogError(object message) => Write("[error] ", message);
        public static void LogException(Exception exception) => Write("[exception] ", exception);
    }

    /// <summary>JSON of public fields (and [SerializeField] ones), as Unity writes it; strings stay strings.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            DateParseHandling = DateParseHandling.None,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, s_Settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, s_Settings);

        sealed class FieldResolver : DefaultContractResolver
        {
            /// <summary>
            /// GetFields does not return private fields declared in base classes, so a private
            /// [SerializeField] field of a base class is left out, unlike Unity, which writes it.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first running camera.</summary>
        public static Camera main => Engine.Live().OfType<Camera>().FirstOrDefault();
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    /// <summary>The phone's own keyboard: up while an input field is selected.</summary>
    public static class TouchScreenKeyboard
    {
        public static bool visible => EventSystems.EventSystem.s_Selected && EventSystems.EventSystem.s_Selected.GetComponent<UI.InputField>() != null;
    }

    /// <summary>Java classes exist only on Android; this host is not Android.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) => throw new PlatformNotSupportedException("AndroidJavaObject: " + className + " is only available on Android.");
        protected AndroidJavaObject() => throw new PlatformNotSupportedException("Java objects are only available on Android.");
        public T GetStatic<T>(string fieldName) => throw new PlatformNotSupportedException();
        public void Call(string methodName, params object[] args) => throw new PlatformNotSupportedException();
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
