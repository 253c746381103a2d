// Stand-in for the Unity player loop (the host's part): resets the stand-in, runs frames and carries out the typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Host
{
    /// <summary>
    /// Runs the scene frame by frame, as the Unity player does: pending Start calls, FixedUpdate, Update,
    /// coroutines, LateUpdate, destruction, OnGUI, destruction. Commands act between frames.
    /// </summary>
    public class Runner
    {
        private const int DragSteps = 5;

        internal readonly TextWriter Output;

        /// <summary>The object the pointer rests on after `hover` or `drag`.</summary>
        private GameObject Hovered;

        public Runner(TextWriter output)
        {
            Output = output;
        }

        public static Runner Current { get; private set; }

        public bool HasQuit { get; private set; }

        /// <summary>Resets every piece of stand-in state and makes the working directory current; preferences are read from its UserData folder.</summary>
        public void Start(string workingDirectory, int screenWidth = 1920, int screenHeight = 1080)
        {
            if (Current != null && !Current.HasQuit)
            {
                Current.Shutdown();
            }

            Current = this;
            HasQuit = false;
            Hovered = null;
            SceneState.Reset();
            Coroutines.Reset();
            Time.Reset();
            Input.Reset();
            UnityEngine.Screen.Reset(screenWidth, screenHeight);
            Resources.Reset();
            GUI.LastPass.Clear();
            GUI.PendingClick = null;
            Application.QuitRequested = false;

            lock (Debug.RecentLines)
            {
                Debug.RecentLines.Clear();
            }

            Directory.CreateDirectory(workingDirectory);
            Environment.CurrentDirectory = Path.GetFullPath(workingDirectory);
            Application.WorkingDirectory = Environment.CurrentDirectory;
            Application.persistentDataPath = Path.Combine(Environment.CurrentDirectory, "UserData");
            PlayerPrefs.Load();
        }

        /// <summary>Reads commands line by line until `quit`, the end of the input, or Application.Quit.</summary>
        public void Run(TextReader input)
        {
            string line;

            while (!HasQuit && (line = input.ReadLine()) != null)
            {
                Execute(line);
            }

            if (!HasQuit)
            {
                Shutdown();
            }
        }

        /// <summary>Runs one command, then one frame (`frames N` runs N frames). False once the program has quit.</summary>
        public bool Execute(string command)
        {
            if (HasQuit)
            {
                return false;
            }

            string line = command.Trim();

            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }

            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();

            switch (verb)
            {
                case "frames":
                    int count;

                    if (!int.TryParse(rest, out count) || count < 0)
                    {
                        Print("frames needs a count: " + line);
                        break;
                    }

                    for (int i = 0; i < count && !HasQuit; i++)
                    {
                        Frame();
                    }

                    return !HasQuit;
                case "quit":
                    Shutdown();
                    return false;
                case "key":
                    KeyCode key;
                    (string keyName, string then) = SplitTarget(rest);

                    if (!Enum.TryParse(keyName, true, out key))
                    {
                        Print("Unknown key: " + keyName);
                        break;
                    }

                    Input.HeldKeys.Add(key);

                    // `key NAME COMMAND` holds the key through the command and its frame (Left Shift and a click).
                    if (then.Length > 0)
                    {
                        return Execute(then);
                    }

                    break;
                case "click":
                case "rclick":
                    Click(rest, verb == "click" ? PointerEventData.InputButton.Left : PointerEventData.InputButton.Right);
                    break;
                case "hover":
                    Hover(rest);
                    break;
                case "drag":
                    Drag(rest);
                    break;
                case "type":
                    TypeText(rest);
                    break;
                case "screen":
                    Screen();
                    break;
                default:
                    Print("Unknown command: " + line);
                    break;
            }

            Frame();
            return !HasQuit;
        }

        /// <summary>One frame: Start for what has not started, FixedUpdate, Update, coroutines, LateUpdate, OnGUI; destruction after LateUpdate and at the end.</summary>
        public void Frame()
        {
            if (HasQuit)
            {
                return;
            }

            Time.Advance();
            RunStarts();
            RunPhase("FixedUpdate");
            RunPhase("Update");
            Coroutines.Step();
            RunPhase("LateUpdate");
            SceneState.FlushDestroyed();
            GUI.BeginPass();
            RunPhase("OnGUI");
            GUI.EndPass();
            SceneState.FlushDestroyed();
            Input.HeldKeys.Clear();

            if (Application.QuitRequested)
            {
                Shutdown();
            }
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                List<Behaviour> pending = SceneState.Behaviours.Where(b => !b.Started && b.isActiveAndEnabled).ToList();

                if (pending.Count == 0)
                {
                    return;
                }

                foreach (Behaviour behaviour in pending)
                {
                    if (!behaviour.Started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                    {
                        behaviour.Started = true;
                        SceneState.Send(behaviour, "Start");
                    }
                }
            }
        }

        /// <summary>
        /// As Unity: only what is enabled when the phase begins takes part (what a call enables waits for the
        /// next phase), and what a call disables is skipped.
        /// </summary>
        private static void RunPhase(string message)
        {
            foreach (Behaviour behaviour in SceneState.Behaviours.Where(b => SceneState.HasMessage(b, message) && b.isActiveAndEnabled).ToList())
            {
                if (behaviour.Started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                {
                    SceneState.Send(behaviour, message);
                }
            }
        }

        /// <summary>Ends the program as Unity does on quitting: every object is destroyed (OnDisable, OnDestroy).</summary>
        private void Shutdown()
        {
            foreach (GameObject root in SceneState.Roots.ToList())
            {
                Object.Destroy(root);
            }

            SceneState.FlushDestroyed();
            HasQuit = true;
        }

        /// <summary>Prints the active objects that show something (text, sprites, toggle state, disabled controls) and the last OnGUI pass; returns the same text.</summary>
        public string Screen()
        {
            StringBuilder sb = new StringBuilder();

            foreach (GameObject root in SceneState.Roots.ToList())
            {
                Describe(root, 0, sb);
            }

            foreach ((string kind, string text) in GUI.LastPass.Where(p => !string.IsNullOrEmpty(p.Item2)))
            {
                sb.Append("GUI ").Append(kind).Append(": \"").Append(text.Replace("\n", " | ")).Append("\"\n");
            }

            string screen = sb.ToString();
            Output.Write(screen);
            return screen;
        }

        private static void Describe(GameObject gameObject, int depth, StringBuilder sb)
        {
            if (!gameObject.activeInHierarchy || UIQueries.IsHidden(gameObject))
            {
                return;
            }

            List<string> parts = new List<string>();
            TMP_Text text = gameObject.GetComponent<TMP_Text>();

            if (text != null && text.enabled && text.VisibleText.Trim().Length > 0)
            {
                parts.Add("\"" + text.VisibleText.Trim().Replace("\n", " | ") + "\"");
            }

            Image image = gameObject.GetComponent<Image>();

            if (image != null && image.enabled && image.sprite != null)
            {
                parts.Add("[" + image.sprite.name + "]");
            }

            RawImage rawImage = gameObject.GetComponent<RawImage>();

            if (rawImage != null && rawImage.enabled && rawImage.texture != null)
            {
                parts.Add("[" + rawImage.texture.name + "]");
            }

            Toggle toggle = gameObject.GetComponent<Toggle>();

            if (toggle != null)
            {
                parts.Add(toggle.isOn ? "[x]" : "[ ]");
            }

            Selectable selectable = gameObject.GetComponent<Selectable>();

            if (selectable != null && !selectable.IsInteractable())
            {
                parts.Add("(disabled)");
            }

            if (parts.Count > 0)
            {
                sb.Append(' ', depth * 2).Append(gameObject.name).Append(": ").Append(string.Join(" ", parts)).Append('\n');
                depth++;
            }

            foreach (Transform child in gameObject.transform.Children.ToList())
            {
                Describe(child.gameObject, depth, sb);
            }
        }

        #region Pointer commands

        /// <summary>What a command's target names: an object, and where the pointer goes on it.</summary>
        private sealed class Target
        {
            internal GameObject GameObject;
            internal Vector2 Position;
            internal string GuiButton;
        }

        /// <summary>
        /// Finds the first shown match in scene order (with a `#N` suffix, `NAME#3`, the Nth): (1) an object
        /// whose path ends with the name, (2) an object whose visible text is the name (on its link if the
        /// text is one), or whose image shows the sprite named in [brackets], (3) a text with a link whose
        /// visible text is the name (the pointer goes over the link), (4) a button label of the last OnGUI pass.
        /// </summary>
        private Target Find(string name)
        {
            string typed = name;
            Match numbered = Regex.Match(name, @"^(.+)#(\d+)$");
            int skip = numbered.Success ? int.Parse(numbered.Groups[2].Value) - 1 : 0;
            name = numbered.Success ? numbered.Groups[1].Value : name;
            List<GameObject> objects = SceneState.AllActiveObjects().Where(IsShown).ToList();
            GameObject found = objects.Where(g => ("/" + PathOf(g)).EndsWith("/" + name)).Skip(skip).FirstOrDefault();

            if (found == null)
            {
                found = objects.Where(g => g.GetComponent<TMP_Text>() is TMP_Text t && t.enabled && t.VisibleText.Trim() == name).Skip(skip).FirstOrDefault();
            }

            if (found == null && name.StartsWith("[") && name.EndsWith("]"))
            {
                // An icon, as `screen` shows it: [sprite name].
                found = objects.Where(g => g.GetComponent<Image>() is Image i && i.enabled && i.sprite != null && "[" + i.sprite.name + "]" == name).Skip(skip).FirstOrDefault();
            }

            if (found != null)
            {
                // A text that is one link (an entity's name) is pointed at on the link, not on its rect's centre.
                TMP_Text foundText = found.GetComponent<TMP_Text>();
                int foundLink = foundText != null && foundText.enabled ? foundText.LinkIndex(name) : -1;
                return new Target { GameObject = found, Position = foundLink >= 0 ? foundText.LinkPosition(foundLink) : Centre(found) };
            }

            foreach (GameObject g in objects)
            {
                TMP_Text text = g.GetComponent<TMP_Text>();
                int link = text != null && text.enabled ? text.LinkIndex(name) : -1;

                if (link >= 0 && skip-- == 0)
                {
                    return new Target { GameObject = g, Position = text.LinkPosition(link) };
                }
            }

            if (GUI.LastPass.Any(p => p.Item1 == "Button" && p.Item2 == name))
            {
                return new Target { GuiButton = name };
            }

            Print("Target not found: " + typed);
            return null;
        }

        /// <summary>Not under a CanvasGroup with alpha 0 or a disabled Canvas.</summary>
        private static bool IsShown(GameObject gameObject)
        {
            for (Transform t = gameObject.transform; t != null; t = t.parent)
            {
                if (UIQueries.IsHidden(t.gameObject))
                {
                    return false;
                }
            }

            return true;
        }

        private static string PathOf(GameObject gameObject)
        {
            Transform parent = gameObject.transform.parent;
            return parent == null ? gameObject.name : PathOf(parent.gameObject) + "/" + gameObject.name;
        }

        private static Vector2 Centre(GameObject gameObject)
        {
            if (gameObject.transform is RectTransform rect)
            {
                Vector3[] corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                return new Vector2((corners[0].x + corners[2].x) / 2, (corners[0].y + corners[2].y) / 2);
            }

            return gameObject.transform.position;
        }

        /// <summary>Splits off a leading target, quoted when it has spaces; the rest follows.</summary>
        private static (string, string) SplitTarget(string text)
        {
            if (text.StartsWith("\""))
            {
                int close = text.IndexOf('"', 1);

                if (close > 0)
                {
                    return (text.Substring(1, close - 1), text.Substring(close + 1).TrimStart());
                }
            }

            int space = text.IndexOf(' ');
            return space < 0 ? (text, string.Empty) : (text.Substring(0, space), text.Substring(space + 1).TrimStart());
        }

        private static string Unquote(string text)
        {
            return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }

        private PointerEventData NewPointer(Vector2 position, PointerEventData.InputButton button)
        {
            MovePointer(position);
            return new PointerEventData(EventSystem.current)
            {
                button = button,
                pointerId = button == PointerEventData.InputButton.Left ? -1 : button == PointerEventData.InputButton.Right ? -2 : -3,
                position = position,
                pressPosition = position,
                clickCount = 1
            };
        }

        private static void MovePointer(Vector2 position)
        {
            Input.mousePosition = new Vector3(position.x, position.y, 0);
        }

        /// <summary>The object and its parents: enter and exit reach every one of them, as in Unity.</summary>
        private static List<GameObject> Chain(GameObject gameObject)
        {
            List<GameObject> chain = new List<GameObject>();

            for (Transform t = gameObject == null ? null : gameObject.transform; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }

            return chain;
        }

        /// <summary>Moves the pointer onto a new object: exit for what it leaves, enter for what it reaches.</summary>
        private void MoveOver(GameObject target, PointerEventData data)
        {
            if (Hovered == target)
            {
                return;
            }

            List<GameObject> from = Chain(Hovered);
            List<GameObject> to = Chain(target);
            data.pointerEnter = target;

            foreach (GameObject g in from.Where(g => !to.Contains(g)))
            {
                ExecuteEvents.Execute(g, data, ExecuteEvents.pointerExitHandler);
            }

            foreach (GameObject g in to.Where(g => !from.Contains(g)).Reverse())
            {
                ExecuteEvents.Execute(g, data, ExecuteEvents.pointerEnterHandler);
            }

            Hovered = target;
        }

        private void Click(string text, PointerEventData.InputButton button)
        {
            Target target = Find(Unquote(text));

            if (target == null)
            {
                return;
            }

            if (target.GuiButton != null)
            {
                GUI.PendingClick = target.GuiButton;
                return;
            }

            PointerEventData data = NewPointer(target.Position, button);
            MoveOver(target.GameObject, data);

            // As Unity: the press goes to the first down handler up the parents (else the click handler), and
            // the click only when that object is also the click handler.
            GameObject press = ExecuteEvents.ExecuteHierarchy(target.GameObject, data, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target.GameObject);
            data.pointerPress = press;
            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);

            if (press != null && press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target.GameObject))
            {
                ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
            }

            MoveOver(null, data);
        }

        private void Hover(string text)
        {
            Target target = Find(Unquote(text));

            if (target != null && target.GameObject != null)
            {
                PointerEventData data = NewPointer(target.Position, PointerEventData.InputButton.Left);
                MoveOver(target.GameObject, data);
            }
        }

        /// <summary>Pointer onto FROM (resting a frame), press, begin drag, drag steps to TO's centre, release (up, drop on TO, end drag: Unity's order).</summary>
        private void Drag(string text)
        {
            (string fromName, string rest) = SplitTarget(text);
            Target from = Find(fromName);
            Target to = from == null ? null : Find(Unquote(rest));

            if (from?.GameObject == null || to?.GameObject == null)
            {
                return;
            }

            PointerEventData data = NewPointer(from.Position, PointerEventData.InputButton.Left);

            // A pointer rests on what it is about to drag for at least a frame, so per-frame hover
            // tracking (a text's link under the pointer) has run before the press.
            if (Hovered != from.GameObject)
            {
                MoveOver(from.GameObject, data);
                Frame();

                if (HasQuit)
                {
                    return;
                }
            }

            GameObject press = ExecuteEvents.ExecuteHierarchy(from.GameObject, data, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(from.GameObject);
            data.pointerPress = press;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(from.GameObject);

            if (data.pointerDrag != null)
            {
                data.dragging = true;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
            }

            for (int step = 1; step <= DragSteps; step++)
            {
                Vector2 position = from.Position + (to.Position - from.Position) * ((float)step / DragSteps);
                data.delta = position - data.position;
                data.position = position;
                MovePointer(position);

                if (step == DragSteps)
                {
                    data.pointerCurrentRaycast = new RaycastResult { gameObject = to.GameObject };
                    MoveOver(to.GameObject, data);
                }

                if (data.pointerDrag != null)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                }
            }

            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);

            if (data.pointerDrag != null)
            {
                ExecuteEvents.ExecuteHierarchy(to.GameObject, data, ExecuteEvents.dropHandler);
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                data.dragging = false;
            }
        }

        private void TypeText(string text)
        {
            (string name, string value) = SplitTarget(text);
            Target target = Find(name);

            if (target?.GameObject == null)
            {
                return;
            }

            TMP_InputField field = target.GameObject.GetComponentInParent<TMP_InputField>() ?? target.GameObject.GetComponentInChildren<TMP_InputField>();

            if (field == null)
            {
                Print("No input field at " + name);
                return;
            }

            MoveOver(field.gameObject, NewPointer(target.Position, PointerEventData.InputButton.Left));
            field.Type(value);
        }

        #endregion

        private void Print(string line)
        {
            Debug.Write(line);
        }
    }
}
