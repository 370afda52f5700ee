// Stand-in for the device that runs Unity's player: reads the host's commands (wait, show, click,
// type, drag, touch, net, lowmemory, quit, and any that the host adds), feeds taps, drags and
// touches to the app, and prints the screen as text. Not Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UnityEngine
{
    public static partial class Player
    {
        public static TextWriter Out = Console.Out;
        public static readonly Dictionary<string, Action<string[]>> Commands = new Dictionary<string, Action<string[]>>();
        public static void Print(string line) => Out.WriteLine(line);

        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Frame();
        }

        /// <summary>Reads commands until quit or the end of input.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null && Execute(line)) { }
        }

        /// <summary>Runs one command line; false on quit. An exception in the app is logged, as Unity does.</summary>
        public static bool Execute(string line)
        {
            try { return Command(line); }
            catch (Exception e) { Debug.LogException(e); return true; }
        }

        static bool Command(string line)
        {
            var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#")) return true;
            float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
            switch (a[0])
            {
                case "quit": return false;
                case "wait": Wait(F(1)); break;
                case "show": Print(ScreenText()); break;
                case "net": Net = a[1] == "on"; Frame(); break;
                case "lowmemory": Application.RaiseLowMemory(); Frame(); break;
                case "click": Click(Find(a[1])); break;
                case "type": TypeText(Find(a[1]), string.Join(" ", a.Skip(2))); break;
                case "drag": Drag(Find(a[1]), F(2), F(3)); break;
                case "touch": Touch(a[1], F(2), a[1] == "move" ? F(3) : 0, a.Length > (a[1] == "move" ? 4 : 3) ? Find(a.Last()) : null); break;
                default:
                    if (Commands.TryGetValue(a[0], out var cmd)) { cmd(a.Skip(1).ToArray()); Frame(); }
                    else Print("unknown command: " + a[0]);
                    break;
            }
            return true;
        }

        /// <summary>An object by its path from its scene root, e.g. UIRoot/Normal_Panel/UIMePanel.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.TrimEnd('/').Split(new[] { '/' }, 2);
            foreach (var r in roots.Where(r => r.name == parts[0]).OrderBy(r => r.activeSelf ? 0 : 1))
            {
                var t = parts.Length == 1 ? r.transform : r.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        static bool Usable(GameObject go)
        {
            if (go == null) { Print("no such object"); return false; }
            if (!go.activeInHierarchy) { Print("not active: " + go.name); return false; }
            for (var t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && !g.blocksRaycasts) { Print("blocked: " + go.name); return false; }
            return true;
        }

        static void Handle<T>(GameObject go, Action<T> call)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers) call(h);
                return;
            }
        }

        /// <summary>
        /// Every tap and drag carries the screen centre as its pointer position, wherever the
        /// target sits. In Unity, a pointer event holds the point where the pointer really is.
        /// </summary>
        static PointerEventData Pointer() => new PointerEventData { position = new Vector2(Screen.width / 2f, Screen.height / 2f) };

        /// <summary>A tap: on UI the pointer handlers and buttons, on a 3D object its OnMouse messages.</summary>
        public static void Click(GameObject go)
        {
            if (!Usable(go)) return;
            foreach (var field in SceneObjects().SelectMany(g => g.GetComponents<InputField>()).ToArray())
                if (field.gameObject != go) field.DeactivateInputField();
            if (go.transform is RectTransform)
            {
                var data = Pointer();
                Handle<IPointerDownHandler>(go, h => h.OnPointerDown(data));
                Handle<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                Handle<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            }
            else foreach (var c in go.GetComponents<MonoBehaviour>().ToArray())
                {
                    // These OnMouse messages go to the object's own scripts with no collider
                    // check. Unity sends them only to an object that has a collider under the
                    // pointer.
                    Send(c, "OnMouseDown"); Send(c, "OnMouseUp"); Send(c, "OnMouseUpAsButton");
                }
            Frame();
        }

        static void TypeText(GameObject go, string text)
        {
            if (!Usable(go)) return;
            var field = go.GetComponent<InputField>();
            field.ActivateInputField();
            field.text = text;
            field.DeactivateInputField();
            Frame();
        }

        static void Drag(GameObject go, float dx, float dy)
        {
            if (!Usable(go)) return;
            var data = Pointer();
            var start = data.position;
            Handle<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
            for (int i = 1; i <= 10; i++)
            {
                var pos = start + new Vector2(dx, dy) * (i / 10f);
                data.delta = pos - data.position;
                data.position = pos;
                Handle<IDragHandler>(go, h => h.OnDrag(data));
                Frame();
            }
            Handle<IEndDragHandler>(go, h => h.OnEndDrag(data));
            Frame();
        }

        /// <summary>touch move DX DY [PATH]: one finger from PATH; touch pinch D: two fingers spread by D.</summary>
        static void Touch(string kind, float d1, float d2, GameObject over)
        {
            bool pinch = kind == "pinch";
            // Fingers start at these fixed screen points and move in equal steps. PATH does not
            // move them to where the object lies on screen, unlike real touches, whose positions
            // are where the fingers are.
            var start = pinch ? new[] { new Vector2(440, 960), new Vector2(640, 960) } : new[] { new Vector2(540, 960) };
            var step = pinch ? new[] { new Vector2(-d1 / 10, 0), new Vector2(d1 / 10, 0) } : new[] { new Vector2(d1 / 5, d2 / 5) };
            Touch[] At(int i, TouchPhase phase) => start.Select((p, f) => new Touch { fingerId = f, position = p + step[f] * i, deltaPosition = phase == TouchPhase.Moved ? step[f] : Vector2.zero, phase = phase }).ToArray();
            Input.Queue(new Input.FrameInput { touches = At(0, TouchPhase.Began), down = true, over = over });
            for (int i = 1; i <= 5; i++) Input.Queue(new Input.FrameInput { touches = At(i, TouchPhase.Moved), over = over });
            Input.Queue(new Input.FrameInput { touches = At(5, TouchPhase.Ended), up = true, over = over });
            while (Input.Busy) Frame();
            Frame();
        }

        /// <summary>Every active object with what it shows, the UI root first.</summary>
        public static string ScreenText()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "--- screen: scene {0}, {1:0.0}s ---", activeScene, Time.time));
            foreach (var r in roots.OrderBy(r => r.name == "UIRoot" ? 0 : 1).Where(r => r.activeSelf)) Dump(r, 0, sb);
            return sb.ToString().TrimEnd();
        }

        static string F(Vector3 v) => v.ToString();
        static void Dump(GameObject go, int depth, StringBuilder sb)
        {
            var parts = new List<string> { go.name };
            var t = go.transform;
            if (!(t is RectTransform))
            {
                if (t.localPosition != Vector3.zero) parts.Add("pos=" + F(t.localPosition));
                if (t.localEulerAngles != Vector3.zero) parts.Add("rot=" + F(t.localEulerAngles));
                if (t.localScale != Vector3.one) parts.Add("scale=" + F(t.localScale));
            }
            foreach (var c in go.components)
            {
                switch (c)
                {
                    case Text x: parts.Add("\"" + x.text + "\"" + (x.color != Color.white ? " " + x.color : "")); break;
                    case InputField x: parts.Add("[input \"" + x.text + "\"" + (x.isFocused ? " focused" : "") + "]"); break;
                    case Image x: parts.Add("[image" + (x.sprite != null ? " " + x.sprite.name : "") + (x.fillAmount != 1 ? " fill=" + x.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + (x.color != Color.white ? " " + x.color : "") + "]"); break;
                    case RawImage x: parts.Add("[raw " + (x.texture == null ? "empty" : x.texture.name ?? "texture") + "]"); break;
                    case Button _: parts.Add("[button]"); break;
                    case Slider x: parts.Add("[slider " + x.value.ToString("0.00", CultureInfo.InvariantCulture) + "]"); break;
                    case CanvasGroup x when x.alpha != 1 || !x.blocksRaycasts: parts.Add("[alpha " + x.alpha.ToString("0.00", CultureInfo.InvariantCulture) + (x.blocksRaycasts ? "" : " blocking off") + "]"); break;
                    case AudioSource x when x.isPlaying: parts.Add(string.Format(CultureInfo.InvariantCulture, "[audio {0} playing {1:0.00}s]", x.clip?.name, x.time)); break;
                    case VideoPlayer x: parts.Add("[video " + x.url + (x.isPlaying ? " playing" : " stopped") + "]"); break;
                    case SpriteRenderer x: parts.Add("[sprite" + (x.sprite != null ? " " + x.sprite.name : "") + " " + x.color + "]"); break;
                    case Animator x: var s = x.GetCurrentAnimatorStateInfo(0); parts.Add(string.Format(CultureInfo.InvariantCulture, "[animator {0} {1:0.00} speed={2}]", s.name, s.normalizedTime, x.speed)); break;
                    case Behaviour b when !b.enabled: parts.Add("[" + b.GetType().Name + " disabled]"); break;
                }
            }
            sb.Append(' ', depth * 2).AppendLine(string.Join(" ", parts));
            foreach (var child in t.children.ToArray())
                if (child.gameObject.activeSelf) Dump(child.gameObject, depth + 1, sb);
        }
    }
}
