// Stand-in-only: the console player that drives the game in place of a phone (replaces the Unity player's input).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    /// <summary>Reads console commands (frames, waits, clicks, touches, back, pause, show) and runs
    /// the engine's frames with that input. See the README's "The player's commands" for the commands.</summary>
    public static partial class Player
    {
        /// <summary>
        /// Unlike the Unity player, which reads a device's input every frame, input here comes only
        /// from command lines: a command queues touches or keys, the engine's input hook hands them
        /// to Input for exactly one frame and then clears them, and a frame runs only when a
        /// command asks for one, so sleep passes real time without running any frame.
        /// </summary>
        const float FrameTime = 1f / 30f;

        static Touch[] frameTouches = new Touch[0];
        static KeyCode[] frameKeys = new KeyCode[0];
        static Vector2 mousePosition;
        static bool quitDone;

        /// <summary>Loads build index 0 and runs the commands of input until quit or its end, then quits.</summary>
        public static void Run(TextReader input)
        {
            Start();
            string line;
            while (!quitDone && (line = input.ReadLine()) != null)
                Execute(line);
            if (!quitDone)
                Engine.Quit();
            quitDone = true;
        }

        /// <summary>What Run does before reading input: loads build index 0 and runs one frame.</summary>
        public static void Start()
        {
            quitDone = false;
            Install();
            SceneManager.LoadScene(0);
            RunFrames(1);
        }

        /// <summary>Runs one command line; errors print a line and are otherwise ignored.</summary>
        public static void Execute(string line)
        {
            Install();
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return;
            List<int> ends;
            string[] a = Tokens(line, out ends);
            string cmd = a[0].ToLowerInvariant();
            try
            {
                switch (cmd)
                {
                    case "frames": Need(a, 2); RunFrames(Int(a[1])); break;
                    case "wait": Need(a, 2); RunFrames(Mathf.RoundToInt(Num(a[1]) / FrameTime)); break;
                    case "sleep": Need(a, 2); System.Threading.Thread.Sleep((int)(Num(a[1]) * 1000f)); break;
                    case "click": Need(a, 2); Click(a[1]); break;
                    case "set": Need(a, 3); Set(a[1], Unquote(line.Substring(ends[1]).Trim())); break;
                    case "tap": Need(a, 3); Gesture(P(a, 1), P(a, 1), 0f, false); break;
                    case "hold": Need(a, 4); Gesture(P(a, 1), P(a, 1), Num(a[3]), false); break;
                    case "drag": Need(a, 6); Gesture(P(a, 1), P(a, 3), Num(a[5]), true); break;
                    case "tapat": Need(a, 2); Vector2 p = WorldPoint(a[1]); Gesture(p, p, 0f, false); break;
                    case "dragto": Need(a, 3); Gesture(WorldPoint(a[1]), WorldPoint(a[2]), a.Length > 3 ? Num(a[3]) : 0.5f, true); break;
                    case "back": frameKeys = new KeyCode[] { KeyCode.Escape }; RunFrames(1); break;
                    case "pause": Engine.Pause(true); break;
                    case "resume": Engine.Pause(false); break;
                    case "quit":
                        if (!quitDone)
                            Engine.Quit();
                        quitDone = true;
                        break;
                    case "show": Show(); break;
                    default: throw new PlayerError("unknown command '" + a[0] + "'");
                }
            }
            catch (PlayerError e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        sealed class PlayerError : Exception
        {
            public PlayerError(string message) : base(message) { }
        }

        static void Install()
        {
            Engine.InputHook = Hook;
        }

        /// <summary>The engine's input hook: feeds this frame's touches (the mouse mirrors the first
        /// touch) and keys to Input, lays out the UI and sends the UI pointer events.</summary>
        static void Hook()
        {
            Touch[] touches = frameTouches;
            KeyCode[] keys = frameKeys;
            frameTouches = new Touch[0];
            frameKeys = new KeyCode[0];
            bool held = false;
            if (touches.Length > 0)
            {
                mousePosition = touches[0].position;
                held = touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
            }
            Input.StandInSetFrame(touches, false, mousePosition, held, keys);
            RefreshUI();
            ProcessPointers(touches);
        }

        static void RefreshUI()
        {
            Canvas.UpdateAll();
            Graphic.RebuildDirty();
        }

        static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
                Engine.RunFrame();
        }

        /// <summary>A touch from a to b over seconds: Began, Stationary or Moved frames, then Ended.</summary>
        static void Gesture(Vector2 a, Vector2 b, float seconds, bool move)
        {
            // Unlike a device, each touch phase here lasts exactly one frame. A tap has one step,
            // so it is a Began frame and then an Ended frame. A drag over 0.5 s has 15 steps: a
            // Began frame at a, Moved frames 1 to 15 along the line with the 15th at b, then an
            // Ended frame at b with zero delta.
            int steps = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            Vector2 last = a;
            RunTouch(a, Vector2.zero, TouchPhase.Began);
            for (int i = 1; i < steps || (move && i == steps); i++)
            {
                Vector2 p = move ? Vector2.Lerp(a, b, (float)i / steps) : a;
                RunTouch(p, p - last, move ? TouchPhase.Moved : TouchPhase.Stationary);
                last = p;
            }
            RunTouch(b, b - last, TouchPhase.Ended);
        }

        static void RunTouch(Vector2 position, Vector2 delta, TouchPhase phase)
        {
            frameTouches = new Touch[] { new Touch(0, position, delta, phase) };
            RunFrames(1);
        }

        static void Click(string name)
        {
            List<GameObject> found = Find(name);
            GameObject target = null;
            string why = "has no button, toggle or click handler";
            foreach (GameObject go in found)
            {
                Selectable s = go.GetComponent<Selectable>();
                if (s != null && (s is Button || s is Toggle) && (!s.isActiveAndEnabled || !s.IsInteractable()))
                {
                    why = "is not interactable";
                    continue;
                }
                if (ExecuteEvents.CanHandleEvent<IPointerClickHandler>(go))
                {
                    target = go;
                    break;
                }
            }
            if (target == null)
                throw new PlayerError("click " + name + ": " + (found.Count == 0 ? "no active object of that name" : Path(found[0]) + " " + why));
            // In Unity a click reaches an object only through the input module, after a pointer
            // down and a pointer up found by raycast. This sends the click event straight to the
            // first interactable handler found, with no down, up or raycast, so an object covered
            // by another graphic still receives it.
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = ScreenCentre(target);
            data.pressPosition = data.position;
            data.pointerPress = target;
            data.rawPointerPress = target;
            data.eligibleForClick = true;
            data.clickCount = 1;
            data.clickTime = Time.unscaledTime;
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
            RunFrames(1);
        }

        static void Set(string name, string value)
        {
            foreach (GameObject go in Find(name))
            {
                Slider slider = go.GetComponent<Slider>();
                InputField field = go.GetComponent<InputField>();
                Toggle toggle = go.GetComponent<Toggle>();
                if (slider != null)
                    slider.value = Num(value);
                else if (field != null)
                {
                    field.text = value;
                    field.onEndEdit.Invoke(field.text);
                }
                else if (toggle != null)
                {
                    string v = value.ToLowerInvariant();
                    if (v != "on" && v != "off" && v != "true" && v != "false")
                        throw new PlayerError("set " + name + ": a toggle takes on or off");
                    toggle.isOn = v == "on" || v == "true";
                }
                else
                    continue;
                RunFrames(1);
                return;
            }
            throw new PlayerError("set " + name + ": no active slider, input field or toggle of that name");
        }

        /// <summary>The screen point of a world object (its collider's bounds centre, else its
        /// position, through the main camera), or of a UI object's centre.</summary>
        static Vector2 WorldPoint(string name)
        {
            List<GameObject> found = Find(name);
            if (found.Count == 0)
                throw new PlayerError(name + ": no active object of that name");
            GameObject go = found[0];
            foreach (GameObject g in found)
                if (EnabledCollider(g) != null)
                {
                    go = g;
                    break;
                }
            Collider col = EnabledCollider(go);
            if (col == null && go.transform is RectTransform && go.GetComponentInParent<Canvas>() != null)
                return ScreenCentre(go);
            Camera cam = Camera.main;
            if (cam == null)
                throw new PlayerError(name + ": no main camera");
            Vector3 s = cam.WorldToScreenPoint(col != null ? col.bounds.center : go.transform.position);
            if (s.z <= 0f)
                throw new PlayerError(name + ": behind the camera");
            return new Vector2(s.x, s.y);
        }

        static Collider EnabledCollider(GameObject go)
        {
            foreach (Collider c in go.GetComponents<Collider>())
                if (c.enabled)
                    return c;
            return null;
        }

        /// <summary>The centre of a UI object on the screen (of a world object through the main camera).</summary>
        static Vector2 ScreenCentre(GameObject go)
        {
            RectTransform rt = go.transform as RectTransform;
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (rt == null || canvas == null)
            {
                Camera cam = Camera.main;
                return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
            }
            RefreshUI();
            return RectTransformUtility.WorldToScreenPoint(canvas.EventCamera, rt.TransformPoint(rt.rect.center));
        }

        /// <summary>Active objects whose path ends with name's segments (a/b/c), in hierarchy order.
        /// A segment may end with #N: the N-th active sibling of that name (copies share names).</summary>
        static List<GameObject> Find(string name)
        {
            string[] want = name.Split('/');
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Hierarchy())
            {
                Transform t = go.transform;
                int i = want.Length - 1;
                for (; i >= 0 && t != null && Matches(t, want[i]); i--)
                    t = t.parent;
                if (i < 0)
                    found.Add(go);
            }
            return found;
        }

        static bool Matches(Transform t, string segment)
        {
            int hash = segment.LastIndexOf('#');
            int n;
            if (hash < 0 || !int.TryParse(segment.Substring(hash + 1), out n))
                return t.name == segment;
            string name = segment.Substring(0, hash);
            if (t.name != name || t.parent == null)
                return false;
            int ordinal = 0;
            for (int c = 0; c < t.parent.childCount && t.parent.GetChild(c) != t; c++)
                if (t.parent.GetChild(c).name == name && t.parent.GetChild(c).gameObject.activeSelf)
                    ordinal++;
            return ordinal + 1 == n;
        }

        /// <summary>The active objects, depth first from the roots in creation order.</summary>
        static List<GameObject> Hierarchy()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.transform.parent == null)
                    Collect(go.transform, list);
            return list;
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            if (!t.gameObject.activeSelf)
                return;
            list.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++)
                Collect(t.GetChild(i), list);
        }

        static string Path(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                path = t.name + "/" + path;
            return path;
        }

        static void Need(string[] a, int count)
        {
            if (a.Length < count)
                throw new PlayerError(a[0] + ": needs " + (count - 1) + " argument(s)");
        }

        /// <summary>Splits on blanks; "double quotes" keep a name with blanks in one token. ends[i]
        /// is where token i ends in line.</summary>
        static string[] Tokens(string line, out List<int> ends)
        {
            List<string> tokens = new List<string>();
            ends = new List<int>();
            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i]))
                {
                    i++;
                    continue;
                }
                int start = i;
                if (line[i] == '"')
                {
                    int close = line.IndexOf('"', i + 1);
                    i = close < 0 ? line.Length : close + 1;
                }
                else
                    while (i < line.Length && !char.IsWhiteSpace(line[i]))
                        i++;
                tokens.Add(Unquote(line.Substring(start, i - start)));
                ends.Add(i);
            }
            return tokens.ToArray();
        }

        static string Unquote(string s)
        {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        static float Num(string s)
        {
            float v;
            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                throw new PlayerError("'" + s + "' is not a number");
            return v;
        }

        static int Int(string s)
        {
            return Mathf.RoundToInt(Num(s));
        }

        static Vector2 P(string[] a, int i)
        {
            return new Vector2(Num(a[i]), Num(a[i + 1]));
        }
    }
}
