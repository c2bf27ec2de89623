// The start: the engine's player part. Builds what the scenes held, runs frames, feeds taps and prints the screen as text.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using ixreLia.UI;

namespace Player
{
    /// <summary>
    /// Drives the game from text commands read on standard input. Each command feeds input, then
    /// advances frames through PlayerLoop.Tick. Taps and drags are aimed at objects named by a path
    /// that PrintScreen prints and FindTarget reads back.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each tick advances this much game time. Run turns seconds into frames with it, and Run
        /// sleeps (int)(33.3) = 33 ms after each frame.
        /// </summary>
        const float frameTime = 1f / 30f;

        /// <summary>
        /// Lets the menu scene run for one second (30 frames) before the first command. It then
        /// executes one command per input line and always returns 0.
        /// </summary>
        public static int Main(string[] args)
        {
            Screen.SetResolution(720, 1280, false);
            Scenes.RegisterAll();
            Application.LoadLevel("MenuScene");
            Run(1f);
            string line;
            // The loop ends at end of input, on a "quit" command, or once a frame has set
            // quitRequested.
            while (!PlayerLoop.quitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with "#" are skipped, so a command script can
                // carry its own remarks.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                if (!Execute(line)) break;
            }
            // When input ran out or "quit" was given without the game quitting, a quit is
            // requested here, and one more frame runs after it.
            if (!PlayerLoop.quitRequested) Application.Quit();
            PlayerLoop.Tick(frameTime);
            return 0;
        }

        /// <summary>
        /// Returns false to stop Main's loop, either for "quit" or when a frame set quitRequested.
        /// "gps" and "size" need two numbers separated by spaces; "gps", "size" and "wait" parse
        /// them with the invariant culture, so decimals use a dot.
        /// </summary>
        public static bool Execute(string line)
        {
            // Splitting into at most two parts keeps the argument's inner spaces: "drag /Root/A 10
            // 0" gives "drag" and "/Root/A 10 0".
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "tap": Tap(arg); break;
                case "drag": Drag(arg); break;
                case "type": Input.SetInputString(arg); Run(0.5f); break;
                case "gps":
                    string[] c = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Input.SetLocation(float.Parse(c[0], CultureInfo.InvariantCulture), float.Parse(c[1], CultureInfo.InvariantCulture));
                    Run(0.5f);
                    break;
                case "wait": Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "screen": PrintScreen(); break;
                // "back" is delivered as an Escape key release followed by 15 frames.
                case "back": Input.SetKeyUp(KeyCode.Escape); Run(0.5f); break;
                case "pause": PlayerLoop.SetPaused(true); Run(0.5f); break;
                case "resume": PlayerLoop.SetPaused(false); Run(0.5f); break;
                case "size":
                    string[] wh = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Screen.SetResolution(int.Parse(wh[0], CultureInfo.InvariantCulture), int.Parse(wh[1], CultureInfo.InvariantCulture), false);
                    Run(0.5f);
                    break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + parts[0]); break;
            }
            return !PlayerLoop.quitRequested;
        }

        /// <summary>Runs frames for the given game time, paced in real time so network answers arrive.</summary>
        public static void Run(float seconds)
        {
            // The frame count is rounded and is at least 1. For example, 0.5 s gives 15 frames, 1
            // s gives 30, and 0.01 s rounds to 0 and becomes 1.
            int frames = Math.Max(1, (int)Math.Round(seconds / frameTime));
            for (int i = 0; i < frames && !PlayerLoop.quitRequested; i++)
            {
                PlayerLoop.Tick(frameTime);
                Thread.Sleep((int)(frameTime * 1000));
            }
        }

        /// <summary>"/Root/Child#2/..." : each part names an active child; "#n" picks the n-th of same-named siblings.</summary>
        public static GameObject FindTarget(string path)
        {
            // Leading and trailing slashes are ignored. The first part is looked up as a root
            // object; every later part is searched among the current object's children.
            string[] parts = path.Trim('/').Split('/');
            GameObject go = GameObject.Find("/" + parts[0]);
            for (int i = 1; i < parts.Length && go != null; i++)
            {
                string[] nameAndIndex = parts[i].Split('#');
                // The index counts from 1. "#0" makes Skip(-1), which skips nothing, so it picks
                // the first match like "#1".
                int index = nameAndIndex.Length > 1 ? int.Parse(nameAndIndex[1]) : 1;
                // Enumerating a Transform visits its direct children in order. Only active
                // children with exactly that name are counted toward the index.
                go = go.transform.Cast<Transform>().Select(t => t.gameObject)
                    .Where(g => g.activeSelf && g.name == nameAndIndex[0]).Skip(index - 1).FirstOrDefault();
            }
            // A missing object is reported and null is returned; Tap and Drag then do nothing.
            if (go == null) Console.WriteLine("no active object at " + path);
            return go;
        }

        /// <summary>
        /// The point is chosen in this order: the touchable's screen area centre, the collider
        /// bounds centre, the renderer bounds centre, then the transform position. The last three
        /// are world points, projected through the camera InputManager gives for the object.
        /// </summary>
        public static Vector2 ScreenPointOf(GameObject go)
        {
            TouchableGameObject touchable = go.GetComponent<TouchableGameObject>();
            Rect area;
            float depth;
            if (touchable != null && touchable.GetScreenArea(out area, out depth)) return area.center;
            Vector3 center = go.transform.position;
            Collider collider = go.GetComponent<Collider>();
            Renderer renderer = go.GetComponent<Renderer>();
            if (collider != null) center = collider.bounds.center;
            else if (renderer != null) center = renderer.bounds.center;
            Camera camera = InputManager.CameraFor(go);
            // With no camera, the world point's x and y are used directly as screen coordinates.
            return camera != null ? (Vector2)camera.WorldToScreenPoint(center) : (Vector2)center;
        }

        /// <summary>
        /// Each call sets exactly one touch and advances exactly one frame, so every touch phase is
        /// seen by its own frame.
        /// </summary>
        static void Touch(Vector2 position, Vector2 delta, TouchPhase phase)
        {
            Input.SetTouches(new Touch { position = position, deltaPosition = delta, phase = phase, tapCount = 1, deltaTime = frameTime });
            PlayerLoop.Tick(frameTime);
        }

        /// <summary>
        /// Began and Ended land on two consecutive frames at the same point. The touches are then
        /// cleared so later frames see no finger, and 15 frames follow.
        /// </summary>
        static void Tap(string path)
        {
            GameObject go = FindTarget(path);
            if (go == null) return;
            Vector2 p = ScreenPointOf(go);
            Touch(p, Vector2.zero, TouchPhase.Began);
            Touch(p, Vector2.zero, TouchPhase.Ended);
            Input.SetTouches();
            Run(0.5f);
        }

        /// <summary>
        /// The argument is "path dx dy". The move is split into ten steps of a tenth each, so dx =
        /// 100 moves 10 pixels per frame. The finger ends 100 pixels from the start over 12 touch
        /// frames.
        /// </summary>
        static void Drag(string arg)
        {
            string[] a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            GameObject go = FindTarget(a[0]);
            if (go == null) return;
            Vector2 p = ScreenPointOf(go);
            Vector2 step = new Vector2(float.Parse(a[1], CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture)) * 0.1f;
            Touch(p, Vector2.zero, TouchPhase.Began);
            for (int i = 0; i < 10; i++)
            {
                p = p + step;
                Touch(p, step, TouchPhase.Moved);
            }
            Touch(p, Vector2.zero, TouchPhase.Ended);
            Input.SetTouches();
            Run(0.5f);
        }

        /// <summary>The object's path as FindTarget reads it, with "#n" where active siblings share its name.</summary>
        static string PathOf(GameObject go)
        {
            // The path is built recursively up to a root, which never gets an index. Two active
            // siblings named "Button" give the second one ".../Button#2", which FindTarget
            // resolves back to it.
            Transform parent = go.transform.parent;
            if (parent == null) return "/" + go.name;
            GameObject[] twins = parent.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf && g.name == go.name).ToArray();
            return PathOf(parent.gameObject) + "/" + go.name + (twins.Length > 1 ? "#" + (Array.IndexOf(twins, go) + 1) : "");
        }

        /// <summary>
        /// Prints every non-empty Text2D and TextMesh text, then every visible touchable. Each
        /// carries a path that can be passed to "tap" or "drag".
        /// </summary>
        static void PrintScreen()
        {
            Console.WriteLine("-- screen --");
            foreach (Text2D t in UnityEngine.Object.FindObjectsOfType<Text2D>())
                if (!string.IsNullOrEmpty(t.text)) Console.WriteLine("text  " + PathOf(t.gameObject) + ": " + t.text);
            foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
                if (!string.IsNullOrEmpty(t.text)) Console.WriteLine("text  " + PathOf(t.gameObject) + ": " + t.text);
            foreach (TouchableGameObject t in UnityEngine.Object.FindObjectsOfType<TouchableGameObject>().Where(t => t.visible))
                Console.WriteLine("touch " + PathOf(t.gameObject));
            Console.WriteLine("-- end --");
        }
    }
}
