using System;
using System.Globalization;
using System.Linq;
using DRARITEC.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The engine's part: registers the scenes and bundles, loads the boot scene, runs frames, and
    /// reads commands from standard input (tap, hold, drag, back, wait, show, quit).
    /// </summary>
    public static class Program
    {
        /// <summary>Starts the game, or the scene named by the first argument (MRGS: the SDK's test screen).</summary>
        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : Services.Preload);
            string line;
            while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
            {
                try
                {
                    Run(line.Trim());
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + (e is ArgumentException ? e.Message : (e.InnerException ?? e).ToString()));
                }
            }
            EngineHost.Quit();
        }

        public static void Start(string scene = Services.Preload)
        {
            EngineHost.Reset();
            Boot(scene);
        }

        /// <summary>
        /// Registers what the game loads by name, loads the first scene (or the one named) and runs
        /// two frames (the first scene loads the boot scene).
        /// </summary>
        public static void Boot(string scene = Services.Preload)
        {
            Scenes.Register();
            SceneManager.LoadScene(scene);
            EngineHost.RunFrames(2);
        }

        public static void Run(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            switch (words[0])
            {
                case "tap":
                    EngineHost.Tap(Find(words[1]));
                    break;
                case "hold":
                    EngineHost.Tap(Find(words[1]), Number(words[2]));
                    break;
                case "drag":
                    var go = Find(words[1]);
                    var from = go.transform is RectTransform ? (Vector2)go.transform.position : (Vector2)Camera.main.WorldToScreenPoint(go.transform.position);
                    EngineHost.Drag(go, from, from + new Vector2(Number(words[2]), Number(words[3])), 10);
                    break;
                case "back":
                    EngineHost.PressKey(KeyCode.Escape);
                    EngineHost.RunFrames(1);
                    break;
                case "wait":
                    EngineHost.RunSeconds(Number(words[1]));
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "quit":
                    EngineHost.Quit();
                    break;
                default:
                    Console.WriteLine("! commands: tap <path>, hold <path> <seconds>, drag <path> <dx> <dy>, back, wait <seconds>, show, quit");
                    break;
            }
        }

        /// <summary>
        /// The open interface and windows, each with its active texts and buttons (by path).
        /// </summary>
        public static string Show()
        {
            var ui = UnityEngine.Object.FindObjectOfType<BaseUiController>();
            var text = "scene " + SceneManager.GetActiveScene().name + "\n";
            var screens = new Component[] { ui == null ? null : ui.OpenedInterface }
                .Concat(UnityEngine.Object.FindObjectsOfType<Window>())
                .Concat(UnityEngine.Object.FindObjectsOfType<DRARITEC.DormeNo.MinigameBase>())
                .Concat(UnityEngine.Object.FindObjectsOfType<MasterController>())
                .Where(c => c != null && c.gameObject.activeInHierarchy);
            foreach (var screen in screens)
            {
                text += (screen is Window ? "window " : "interface ") + Path(screen.transform) + "\n";
                foreach (var label in screen.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
                {
                    text += "  text " + Named(label.transform) + ": " + label.text + "\n";
                }
                foreach (var button in screen.GetComponentsInChildren<Button>())
                {
                    text += "  button " + Named(button.transform) + "\n";
                }
                foreach (var piece in screen.GetComponentsInChildren<Transform>().Where(Piece))
                {
                    text += "  piece " + Named(piece) + string.Concat(piece.GetComponentsInChildren<Image>()
                        .Where(i => i.sprite != null && i.sprite.name != "").Select(i => " " + i.sprite.name)) + "\n";
                }
            }
            return text;
        }

        private static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        private static string Path(Transform t)
        {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        /// <summary>The path, and "#N" when other active objects share it (N counts them in Find's order).</summary>
        private static string Named(Transform t)
        {
            var same = Active().Where(o => o.name == t.name && Path(o) == Path(t)).ToList();
            return Path(t) + (same.Count > 1 ? "#" + (same.IndexOf(t) + 1) : "");
        }

        private static System.Collections.Generic.IEnumerable<Transform> Active()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy);
        }

        /// <summary>A game's piece that takes taps (a 2D collider) or drags (a pointer handler other than a control): a Memory card, a snake's ghost.</summary>
        private static bool Piece(Transform t)
        {
            return t.GetComponent<Selectable>() == null
                && (t.GetComponent<Collider2D>() != null || t.GetComponent<UnityEngine.EventSystems.IEventSystemHandler>() != null);
        }

        /// <summary>
        /// An object by its path from a root ("UIController/GameplayInterface/NpcButton"; "(Clone)"
        /// may be left out), or by its name alone; "#N" at the end takes the N-th match ("Card#3").
        /// </summary>
        private static GameObject Find(string path)
        {
            var parts = path.Split('#');
            var found = Active().Where(t => Matches(t, parts[0].Split('/')))
                .Skip(parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0).FirstOrDefault();
            if (found == null)
            {
                throw new ArgumentException("no object " + path);
            }
            return found.gameObject;
        }

        private static bool Matches(Transform t, string[] names)
        {
            for (var i = names.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || (t.name != names[i] && t.name != names[i] + "(Clone)"))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
