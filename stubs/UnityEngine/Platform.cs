// Stand-in for the engine's time, input, audio and application services, and for the phone
// around it: keys and touches come from the start's typed commands, the speaker prints what
// it plays, a web link is printed, and the language is the machine's culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace UnityEngine {

public static class Time {
    public static float timeScale = 1;
    internal const float frame = 1 / 60f;

    public static float deltaTime { get { return frame * timeScale; } }
}

public enum KeyCode { None, Escape, Space, LeftArrow, RightArrow, UpArrow, DownArrow, Return }

public static class Input {
    internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
    // Keys that went down since the last frame's updates.
    internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
    internal static bool touchedThisFrame;
    internal static Vector3 touchPosition;
    internal static Vector3 tilt;

    public static bool GetKey(KeyCode key) { return held.Contains(key); }
    public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
    public static bool GetMouseButtonDown(int button) { return button == 0 && touchedThisFrame; }
    public static Vector3 mousePosition { get { return touchPosition; } }
    public static Vector3 acceleration { get { return tilt; } }

    public static void ResetInputAxes() {
        touchedThisFrame = false;
    }
}

public class AudioSource : Behaviour {
    public AudioClip clip;
    public float volume = 1;
    public bool loop;

    static void say(string kind, AudioClip c, float volume) {
        Console.WriteLine(kind + " " + (c == null ? "none" : c.name) + " volume " + volume.ToString("0.###", CultureInfo.InvariantCulture));
    }

    public void Play() {
        say("music", clip, volume);
    }

    public void Stop() {
    }

    public void PlayOneShot(AudioClip clip, float volumeScale) {
        say("sound", clip, volume * volumeScale);
    }
}

public enum SystemLanguage {
    Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Indonesian, Japanese,
    Korean, Portuguese, Spanish, Thai, Vietnamese, Unknown,
}

public static class Application {
    internal static bool quitting;

    public static void Quit() {
        quitting = true;
    }

    public static void OpenURL(string url) {
        Console.WriteLine("open " + url);
    }

    public static string persistentDataPath {
        get {
            string dir = Environment.GetEnvironmentVariable("SAVE_DIR");
            if (string.IsNullOrEmpty(dir)) {
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "submarine-game");
            }
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    // The language of the machine's culture, English where it has none.
    public static SystemLanguage systemLanguage {
        get {
            CultureInfo c = CultureInfo.CurrentUICulture;
            while (!c.Parent.Equals(CultureInfo.InvariantCulture) && !c.Equals(CultureInfo.InvariantCulture)) {
                c = c.Parent;
            }
            SystemLanguage lang;
            if (c.Equals(CultureInfo.InvariantCulture)) {
                return SystemLanguage.English;
            }
            return Enum.TryParse(c.EnglishName, out lang) ? lang : SystemLanguage.Unknown;
        }
    }
}

// The phone's Java side: the locale finder answers the culture, as zh_tw.
public class AndroidJavaClass {
    public AndroidJavaClass(string className) {
    }

    public T CallStatic<T>(string method) {
        return (T)(object)CultureInfo.CurrentUICulture.Name.Replace('-', '_');
    }
}

public class WWW {
    public static string EscapeURL(string s) {
        return WebUtility.UrlEncode(s);
    }
}

public static class Debug {
    public static void Log(object message) {
        Console.WriteLine(message);
    }
}

public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

// The UI kit's canvas keeps its values; layout is the renderer's.
public class Canvas : Behaviour {
    public RenderMode renderMode;
    public Camera worldCamera;
    public float planeDistance = 100;

    public static void ForceUpdateCanvases() {
    }
}

}

namespace UnityEngine.UI {

public class CanvasScaler : UnityEngine.Behaviour {
    public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

    public ScaleMode uiScaleMode;
    public UnityEngine.Vector2 referenceResolution;
}

public class GraphicRaycaster : UnityEngine.Behaviour {
}

public class Scrollbar : UnityEngine.Behaviour {
    public float value;
}

}
