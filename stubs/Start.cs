// The start: the engine's part. It builds the first scene as the engine would load it, then
// runs frames and takes typed commands, one a line, from the keyboard or a piped file.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class GameStart {
    static GameObject tagged(string name, string tag) {
        GameObject g = new GameObject(name);
        g.tag = tag;
        return g;
    }

    static void run(int frames) {
        for (int i = 0; i < frames && !Engine.quitting; i++) {
            Engine.frame();
        }
    }

    // Touches the target at a screen point for a frame, and lets go in the next where asked.
    static void press(GameObject target, Vector3 at, bool release) {
        Engine.touchDown(target, at);
        run(1);
        if (release) {
            Engine.touchUp();
            run(1);
        }
    }

    public static void Main(string[] args) {
        // The project's layers: the UI layer meets nothing in the game, and the drilling hull
        // passes breakable rocks, which its body breaks.
        for (int layer = 0; layer < 32; layer++) {
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("UI"), layer);
        }
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("drillPlayer"), LayerMask.NameToLayer("breakRock"));
        Camera cam = tagged("Main Camera", "MainCamera").AddComponent<Camera>();
        cam.orthographicSize = 640;
        cam.transform.position = new Vector3(0, 0, -10);
        tagged("MainAudio", "MainAudio").AddComponent<AudioSource>();
        tagged("effectAudio", "effectAudio").AddComponent<AudioSource>();
        GameObject game = tagged("Game", "GameController");
        game.AddComponent<InputHandler>();
        Main main = game.AddComponent<Main>();
        main.anylytic = game.AddComponent<GoogleAnalyticsV3>();
        run(1);
        commands();
    }

    // Takes the typed commands until quit, the end of the input, or the game quits.
    public static void commands() {
        string line;
        while (!Engine.quitting && (line = Console.ReadLine()) != null) {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = w.Length > 1 ? string.Join(" ", w.Skip(1)) : "";
            switch (w.Length == 0 ? "" : w[0]) {
            case "wait":
                run((int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) * 60));
                break;
            case "tap":
            case "down":
                GameObject target = Engine.touchable(rest);
                if (target == null) {
                    Console.WriteLine("nothing to touch named " + rest);
                    break;
                }
                press(target, Engine.screenPoint(target), w[0] == "tap");
                break;
            case "up":
                Engine.touchUp();
                run(1);
                break;
            case "point":
                Vector3 p = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
                press(Engine.touchableAt(p), p, true);
                break;
            case "key":
                KeyCode key = Enum.Parse<KeyCode>(rest);
                Input.held.Add(key);
                Input.pressed.Add(key);
                run(1);
                Input.held.Remove(key);
                break;
            case "hold":
                Input.held.Add(Enum.Parse<KeyCode>(rest));
                Input.pressed.Add(Enum.Parse<KeyCode>(rest));
                break;
            case "release":
                Input.held.Remove(Enum.Parse<KeyCode>(rest));
                break;
            case "tilt":
                Input.tilt = new Vector3(float.Parse(rest, CultureInfo.InvariantCulture), 0, 0);
                break;
            case "show":
                show();
                break;
            case "quit":
                return;
            case "":
                break;
            default:
                Console.WriteLine("unknown command " + line);
                break;
            }
        }
    }

    // What the screen shows: the screen up, what can be touched, counters, texts and switches.
    static void show() {
        Console.WriteLine("screen " + string.Join(" ", UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour))
            .Where(b => b.GetType().Name.StartsWith("Scene")).Select(b => b.GetType().Name)));
        Console.WriteLine("touch " + string.Join(" ", UnityEngine.Object.FindObjectsOfType(typeof(Collider2D)).Cast<Collider2D>()
            .Where(c => c.enabled && Engine.listens(c.gameObject))
            .Select(c => c.name).Distinct()));
        foreach (SpriteCounter c in UnityEngine.Object.FindObjectsOfType(typeof(SpriteCounter))) {
            Console.WriteLine("counter " + c.name + " " + c.getValue());
        }
        foreach (SysFontText t in UnityEngine.Object.FindObjectsOfType(typeof(SysFontText))) {
            Console.WriteLine("text " + t.name + " " + (t.Text ?? "").Replace("\n", "\\n"));
        }
        foreach (ValueSprite v in UnityEngine.Object.FindObjectsOfType(typeof(ValueSprite))) {
            Console.WriteLine("switch " + v.name + " " + v.getValue());
        }
    }
}
