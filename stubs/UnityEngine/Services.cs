// Stand-in for the game engine (UnityEngine): plain replacement that runs the game's code; draws nothing.
// Time, input, screen, application, log, camera, value holders, the social platform and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    // Simulated from the frames Engine.Frame runs, so runs repeat exactly.
    public static class Time
    {
        internal static double gameTime, fixedGameTime, realTime;
        internal static bool inFixedStep;
        static float frameDelta;

        public static float time => (float)(inFixedStep ? fixedGameTime : gameTime);
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledTime => (float)realTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup => (float)realTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(double dt)
        {
            realTime += dt;
            unscaledDeltaTime = (float)dt;
            frameDelta = (float)dt * timeScale;
            gameTime += frameDelta;
        }

        internal static void Reset()
        {
            gameTime = fixedGameTime = realTime = 0;
            frameDelta = unscaledDeltaTime = 0f;
            inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, BackQuote = 96, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    }

    // One finger and the keyboard, fed by Engine.Touch / Release / PressKey and updated once a frame.
    public static class Input
    {
        static bool down, began, released;
        static Vector2 finger;
        static Touch touch;
        static int count;
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();

        public static int touchCount => count;
        public static Touch GetTouch(int index) => index < count ? touch : throw new ArgumentException("Index out of bounds.");
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        internal static void SetTouch(Vector2 position)
        {
            finger = position;
            if (!down) down = began = true;
        }

        internal static void SetRelease() => released = down;
        internal static void SetKey(KeyCode key) => nextKeys.Add(key);

        // A touch is Began on its first frame, Moved when moved, Stationary otherwise, Ended on the frame after Release.
        internal static void Update()
        {
            keys = nextKeys;
            nextKeys = new HashSet<KeyCode>();
            if (!down)
            {
                count = 0;
                return;
            }
            TouchPhase phase = TouchPhase.Stationary;
            if (began) phase = TouchPhase.Began;
            else if (released) phase = TouchPhase.Ended;
            else if (finger != touch.position) phase = TouchPhase.Moved;
            if (!began && released) down = released = false;
            began = false;
            touch = new Touch { position = finger, phase = phase };
            count = 1;
        }

        internal static void Reset()
        {
            down = began = released = false;
            count = 0;
            touch = default;
            keys.Clear();
            nextKeys.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 × 1920 here; Unity reports the real screen size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        /// <summary>
        /// A fixed "1.0" here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        public static string productName => "Game";
        public static string persistentDataPath => Engine.DataPath;
        public static void Quit()
        {
            Engine.QuitRequested = true;
            Engine.CallAll("OnApplicationQuit");
        }
        /// <summary>
        /// Only prints the address; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    // To standard output, as the lines happen.
    public static class Debug
    {
        public static bool isDebugBuild => Engine.DevelopmentBuild;
        public static void Log(object message) => Console.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));
        // The message and the game's part of the stack (up to where the engine called it).
        public static void LogException(Exception exception) => Console.WriteLine(exception.GetType().Name + ": " + exception.Message
            + "\n" + string.Join("\n", (exception.StackTrace ?? "").Split('\n').TakeWhile(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_") && !l.Contains(" UnityEngine.Engine."))));
        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    // Orthographic only: the view is 2 * orthographicSize high, centred on the camera.
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.objects)
                    if (g.tag == "MainCamera" && g.Live && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * aspect;
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * w, (position.y / Screen.height * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only prints; Unity vibrates the device.
        /// </summary>
        public static void Vibrate() => Console.WriteLine("Vibrate");
    }

    // Value holders (nothing is drawn).
    public class Texture : Object
    {
        protected Texture() { }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        /// <summary>
        /// Ignores the texture, rect and pivot, which Unity uses to build the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name; Unity returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { objName = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        internal Material() { }
        public Material(Shader shader) { }

        public Material(Material source)
        {
            objName = source.objName;
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        internal override Object CloneAsset() => new Material(this);

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
    }

    // Goes to the active platform (set by the sign-in service's Activate).
    public static class Social
    {
        /// <summary>
        /// Null until set here, so any call before that throws; Unity starts with a default
        /// platform.
        /// </summary>
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }

    // Inspector attributes: markers only (SerializeField also makes a private field serialized).
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        /// <summary>
        /// Always true here; Unity reports false while the splash screen is still playing.
        /// </summary>
        public static bool isFinished => true;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}
