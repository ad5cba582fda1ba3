// The Player: plays the engine's part for the game's scripts and reads a person's commands from standard input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    /// <summary>
    /// Starts the first scene and runs frames (60 a second of game time), and carries out the commands a
    /// person types: look at the screen, tap, type, drag, trace, press keys, wait, pause, resume, quit.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// One sixtieth of a second of game time: Frame steps the engine by this much, and Wait
        /// turns seconds into a count of these frames, so wait 1 runs 60 frames.
        /// </summary>
        public const float FrameTime = 1f / 60;
        readonly TextWriter output;
        readonly bool realTime;
        /// <summary>
        /// Only used in real-time mode, where nextFrameAt is kept in the same
        /// milliseconds-since-start as this clock.
        /// </summary>
        readonly Stopwatch clock = Stopwatch.StartNew();
        double nextFrameAt;
        /// <summary>
        /// Quitting is static, so it reaches the Host through this field; it points at the most
        /// recently constructed Host.
        /// </summary>
        static Host current;
        /// <summary>
        /// paused stops engine steps but not quit checks or pacing; quitRequested is set from the
        /// quitting event and acted on at the end of the next Frame.
        /// </summary>
        bool paused, quitRequested;

        public bool HasQuit { get; private set; }

        /// <param name="realTime">Frames at the pace of the clock; otherwise as fast as the game's worker threads allow (tests).</param>
        /// <param name="screen">The screen's size in pixels, 1920x1080 unless told.</param>
        public Host(string dataDir, bool offline, TextWriter output, bool realTime, Vector2? screen = null)
        {
            this.output = output;
            this.realTime = realTime;
            // Set before the quitting handler is attached so that Quitting always has an instance
            // to flag.
            current = this;
            UnityEngine.Debug.Writer = output;
            // The reset comes before every setting below, which are then made on the fresh engine
            // state.
            Engine.Reset();
            Directory.CreateDirectory(dataDir);
            // The directory is created if missing, and its full path is used, so a path given
            // relative to the working directory still reaches the scripts as an absolute one.
            Application.persistentDataPath = Path.GetFullPath(dataDir);
            Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            if (offline)
            {
                // No network: the game's addresses lead to a closed port on this machine.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9/");
                Environment.SetEnvironmentVariable("GAME_RESOURCES_URL", "http://127.0.0.1:9/");
            }
            // Without a size the screen is 1920x1080; a given size has any fraction cut off by the
            // int cast.
            Screen.width = (int)(screen?.x ?? 1920);
            Screen.height = (int)(screen?.y ?? 1080);
            // Removing before adding keeps a single subscription even when several Hosts are
            // constructed in one process.
            Application.quitting -= Quitting;
            Application.quitting += Quitting;
            // Assets first (it clears and refills the mixer list and sets up prefabs), then the
            // scene builders, and only then the first scene can be built by name.
            Assets.Register();
            Scenes.Register();
            Engine.LoadScene("Splash");
        }

        static void Quitting() => current.quitRequested = true;

        /// <summary>One frame of the game; none while the app is in the background.</summary>
        public void Frame()
        {
            if (!paused) Engine.Step(FrameTime);
            // A quit raised by a script during the step is carried out here, after the step has
            // returned.
            if (quitRequested) Quit();
            if (realTime)
            {
                // Each frame is due 16.67 ms after the previous one, but never more than 100 ms
                // behind the clock: with the clock at 1000 and nextFrameAt at 500, it becomes
                // max(516.67, 900) = 900, so only about six frames run without sleeping to catch
                // up.
                nextFrameAt = Math.Max(nextFrameAt + FrameTime * 1000, clock.Elapsed.TotalMilliseconds - 100);
                var sleep = nextFrameAt - clock.Elapsed.TotalMilliseconds;
                if (sleep > 0) Thread.Sleep((int)sleep);
            }
            else Thread.Sleep(1);
        }

        public void Wait(float seconds)
        {
            // The count is rounded: wait 0.5 runs 30 frames, wait 0.005 runs none; the loop also
            // stops as soon as the game quits.
            for (int i = 0; i < Math.Round(seconds / FrameTime) && !HasQuit; i++) Frame();
        }

        /// <summary>Runs one typed command; returns what the person sees (for show) or a short note.</summary>
        public string Command(string line)
        {
            // Only the first space splits: "type Canvas/SQPage/Answer 12" gives the command "type"
            // and the argument "Canvas/SQPage/Answer 12".
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "": return "";
                    case "show": return Show(arg == "" ? null : arg);
                    case "click": return Click(arg);
                    case "type": return Type(arg);
                    case "drag": return Drag(arg);
                    case "press": Press(Point(arg)); return "";
                    case "move": Move(Point(arg)); return "";
                    case "release": Release(); return "";
                    case "key": return Key(arg);
                    // The invariant culture makes "wait 1.5" mean one and a half seconds whatever
                    // the machine's locale.
                    case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); return "";
                    // Pausing sends loss of focus before the pause; resume sends them back in
                    // reverse order and runs one frame so scripts react at once.
                    case "pause": Engine.SendApplicationEvent("OnApplicationFocus", false); Engine.SendApplicationEvent("OnApplicationPause", true); paused = true; return "";
                    case "resume": paused = false; Engine.SendApplicationEvent("OnApplicationPause", false); Engine.SendApplicationEvent("OnApplicationFocus", true); Frame(); return "";
                    case "quit": Quit(); return "";
                    default: return "unknown command: " + parts[0] + "\n";
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                return e.Message + "\n";
            }
        }

        /// <summary>The app is closed: scripts get OnApplicationQuit and a second of frames to finish their work.</summary>
        void Quit()
        {
            // HasQuit is set before the quit event, so a second Quit during these steps returns at
            // once.
            if (HasQuit) return;
            HasQuit = true;
            Engine.SendApplicationEvent("OnApplicationQuit");
            // The engine is stepped directly rather than through Frame, so pausing and pacing are
            // ignored: 60 steps are one second of game time with a short real sleep after each.
            for (int i = 0; i < 60; i++) { Engine.Step(FrameTime); Thread.Sleep(5); }
            output.WriteLine("[quit]");
        }

        // ---- finding objects ----

        /// <summary>A path of names from a root, e.g. Canvas/TellNumberPage/Next; name[i] picks the i-th of same-named siblings.</summary>
        public static GameObject Find(string path)
        {
            // The search starts at the scene's root objects; each part of the path then picks
            // among the direct children of the previous match.
            IEnumerable<Transform> level = Engine.Roots.Select(r => r.transform);
            Transform found = null;
            foreach (var part in path.Split('/'))
            {
                var name = part;
                int index = 0;
                // "Page[2]" gives the name "Page" and index 2, the third sibling of that name
                // counting from zero; a part starting with "[" is taken as a plain name, and a
                // non-numeric index throws a FormatException.
                int open = part.LastIndexOf('[');
                if (open > 0 && part.EndsWith("]")) { name = part.Substring(0, open); index = int.Parse(part.Substring(open + 1, part.Length - open - 2)); }
                // An index past the last same-named sibling also gives null, reported with the
                // whole path.
                found = level.Where(t => t.name == name).Skip(index).FirstOrDefault();
                if (found == null) throw new ArgumentException("no object " + path);
                level = found.Cast<Transform>();
            }
            return found.gameObject;
        }

        /// <summary>
        /// The inverse of Find's indexing: "[i]" is added only when siblings share the name, so
        /// PathOf's result can be passed back to Find.
        /// </summary>
        static string NameOf(Transform t)
        {
            var siblings = t.parent == null ? Engine.Roots.Select(r => r.transform).ToList() : t.parent.Cast<Transform>().ToList();
            var same = siblings.Where(s => s.name == t.name).ToList();
            return same.Count > 1 ? t.name + "[" + same.IndexOf(t) + "]" : t.name;
        }

        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Insert(0, NameOf(t));
            return string.Join("/", names);
        }

        /// <summary>
        /// Two opposite corners of the rect are taken to world space and ordered with min and abs,
        /// so a flipped scale still gives a positive size; canvases sit at the screen's centre at
        /// the screen's size, so world units are pixels.
        /// </summary>
        static Rect ScreenRect(RectTransform rt)
        {
            var r = rt.rect;
            Vector3 a = rt.TransformPoint(new Vector3(r.x, r.y)), b = rt.TransformPoint(new Vector3(r.x + r.width, r.y + r.height));
            return new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
        }

        static Vector2 Centre(string path)
        {
            var go = Find(path);
            if (!go.activeInHierarchy) throw new ArgumentException(path + " is not on the screen");
            if (!(go.transform is RectTransform rt)) throw new ArgumentException(path + " is not a screen object");
            var at = ScreenRect(rt).center;
            // The centre must lie in 0..width by 0..height, so a page moved below the screen
            // cannot be tapped.
            if (at.x < 0 || at.y < 0 || at.x >= Screen.width || at.y >= Screen.height) throw new ArgumentException(path + " is off the screen");
            return at;
        }

        /// <summary>
        /// Exactly two numbers separated by one space, e.g. "press 960 540"; a doubled space makes
        /// three parts and is refused.
        /// </summary>
        static Vector2 Point(string arg)
        {
            var xy = arg.Split(' ');
            if (xy.Length != 2) throw new ArgumentException("expected X Y");
            return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        }

        // ---- touching the screen ----

        void Press(Vector2 at) { Input.MovePointer(at); Input.PressKey(KeyCode.Mouse0); Frame(); }
        void Release() { Input.ReleaseKey(KeyCode.Mouse0); Frame(); }

        /// <summary>Slides the pointer to a point, 20 pixels a frame.</summary>
        void Move(Vector2 to)
        {
            Vector2 from = Input.mousePosition;
            // One frame per 20 pixels, at least one: a 50-pixel move takes 3 frames, landing a
            // third, two thirds and all of the way.
            int steps = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(from, to) / 20));
            for (int i = 1; i <= steps; i++) { Input.MovePointer(Vector2.Lerp(from, to, (float)i / steps)); Frame(); }
        }

        string Click(string path)
        {
            // What lies on top is found before the press, and the tap happens even if it is
            // something else; only the note differs.
            var at = Centre(path);
            var hit = UnityEngine.EventSystems.EventSystem.Hit(at);
            var target = Find(path);
            Press(at);
            Release();
            if (ReferenceEquals(hit, null)) return "nothing to tap at " + at + "\n";
            // A hit on the target or any of its children, such as its label, counts as tapping the
            // target.
            return hit.transform.IsChildOf(target.transform) ? "" : "tapped " + PathOf(hit) + " (it covers " + path + ")\n";
        }

        string Drag(string arg)
        {
            var paths = arg.Split(' ');
            if (paths.Length != 2) throw new ArgumentException("expected drag PATH PATH");
            // The destination is checked before the press, so a bad destination never leaves the
            // pointer held down.
            var to = Centre(paths[1]);
            Press(Centre(paths[0]));
            Move(to);
            Release();
            return "";
        }

        string Type(string arg)
        {
            var parts = arg.Split(new[] { ' ' }, 2);
            var field = Find(parts[0]).GetComponent<InputField>() ?? throw new ArgumentException(parts[0] + " is not an input field");
            // The text is set at once rather than typed key by key and may contain spaces; with no
            // text the field is emptied.
            field.text = parts.Length > 1 ? parts[1] : "";
            Frame();
            return "";
        }

        string Key(string name)
        {
            if (!Enum.TryParse(name, out KeyCode key)) throw new ArgumentException("no key " + name);
            // Down and up fall in separate frames, so scripts that look for either see it once.
            Input.PressKey(key);
            Frame();
            Input.ReleaseKey(key);
            Frame();
            return "";
        }

        // ---- looking at the screen ----

        /// <summary>Every active object under the path (or all), with its pixel rect (centre and size) and state.</summary>
        public string Show(string path = null)
        {
            var sb = new StringBuilder();
            void Walk(Transform t, int depth)
            {
                // An inactive object is left out together with everything under it.
                if (!t.gameObject.activeSelf) return;
                sb.Append(' ', depth * 2).Append(NameOf(t));
                if (t is RectTransform rt)
                {
                    var r = ScreenRect(rt);
                    // Rounded to whole pixels, e.g. " (960,540 1920x1080)".
                    sb.AppendFormat(CultureInfo.InvariantCulture, " ({0:0},{1:0} {2:0}x{3:0})", r.center.x, r.center.y, r.width, r.height);
                }
                else sb.AppendFormat(CultureInfo.InvariantCulture, " at ({0:0.##},{1:0.##})", t.position.x, t.position.y);
                if (t.localEulerAngles != Vector3.zero) sb.Append(" turned ").Append(t.localEulerAngles);
                foreach (var c in t.gameObject.GetComponents<Component>()) State(c, sb);
                sb.Append('\n');
                foreach (Transform child in t) Walk(child, depth + 1);
            }
            if (path == null)
            {
                sb.Append("scene ").Append(Engine.CurrentScene).Append('\n');
                // A copy of the roots is walked in case the set of roots changes during the walk.
                foreach (var r in Engine.Roots.ToList()) Walk(r.transform, 0);
                foreach (var m in Assets.Mixers) sb.Append("mixer ").Append(m.name).Append(string.Concat(m.Values.Select(v => " " + v.Key + "=" + v.Value))).Append('\n');
            }
            else Walk(Find(path).transform, 0);
            return sb.ToString();
        }

        /// <summary>
        /// Falls back to the texture's name when the sprite's own name is empty.
        /// </summary>
        static string Name(Sprite s) => s == null ? "none" : s.name != "" ? s.name : s.texture.name;

        static void State(Component c, StringBuilder sb)
        {
            if (c is Behaviour b && !b.enabled && !(c is Outline)) return;
            switch (c)
            {
                case Image i: sb.Append(" image=").Append(Name(i.sprite)); break;
                case Text t: sb.Append(" text=\"").Append(t.text.Replace("\n", "\\n")).Append('"'); break;
                case Button bt: sb.Append(bt.interactable ? " button" : " button(disabled)"); break;
                case Toggle tg: sb.Append(" toggle=").Append(tg.isOn ? "on" : "off"); break;
                case InputField f: sb.Append(" input=\"").Append(f.text).Append('"').Append(f.isFocused ? "(selected)" : ""); break;
                case Slider s: sb.AppendFormat(CultureInfo.InvariantCulture, " slider={0:0.##}", s.value); break;
                case Scrollbar s: sb.AppendFormat(CultureInfo.InvariantCulture, " scrollbar={0:0.##}", s.value); break;
                case Dropdown d: sb.Append(" dropdown=").Append(d.value).Append(d.options.Count > 0 ? " \"" + d.options[d.value].text + "\"" : ""); break;
                case Outline o: sb.Append(o.enabled ? " outline" : ""); break;
                case UILineRenderer l: sb.Append(" line=").Append(l.Points.Count).Append(" points"); break;
                case Animator a:
                    // Only parameters that are not zero are listed: a trigger as "Jump!", a value
                    // of 1 as its bare name, any other value as "Speed=0.5".
                    var set = a.Parameters.Where(p => p.value != 0).Select(p => p.name + (p.isTrigger ? "!" : p.value == 1 ? "" : "=" + p.value.ToString(CultureInfo.InvariantCulture)));
                    sb.Append(" anim(").Append(a.CurrentState == "" ? "" : a.CurrentState + ": ").Append(string.Join(",", set)).Append(')');
                    break;
                // A source is listed only while it plays.
                case AudioSource s when s.isPlaying: sb.Append(" playing=").Append(s.clip.name); break;
                case PlayableDirector p when p.playableAsset != null:
                    sb.Append(" timeline=").Append(p.playableAsset.name).Append(p.state == PlayState.Playing ? " playing" : " paused"); break;
                case ParticleSystem ps: sb.Append(ps.IsAlive() ? " particles" : " particles(done)"); break;
                case SpriteRenderer sr: sb.Append(" sprite=").Append(Name(sr.sprite)); break;
            }
        }
    }
}
