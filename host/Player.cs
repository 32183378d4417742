using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Host
{
    /// <summary>
    /// Plays the Unity player's part: builds the first scene, runs the frame loop and carries out the
    /// user's typed actions (show, click, type, select, key, scroll, drag, wait, quit).
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Target frame length; Frame sleeps so that frames never run faster than this.
        /// </summary>
        const float FrameSeconds = 1f / 60f;
        /// <summary>
        /// Real time run after each acting command, so the listeners and scene loads it starts have
        /// run before the next command or show.
        /// </summary>
        const float SettleSeconds = 0.3f;

        readonly TextWriter output;
        readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Clock time of the last frame in seconds; zero until the first frame runs.
        /// </summary>
        double lastFrame;

        public Player(TextWriter output)
        {
            this.output = output;
        }

        public bool Quit => EngineHost.QuitRequested;

        /// <summary>
        /// Scenes are registered before the engine starts, and the project-wide installers are
        /// bound before the first scene loads so that its contexts can resolve them; the second of
        /// frames afterwards lets the first scene start up.
        /// </summary>
        public void Start()
        {
            Scenes.Register();
            EngineHost.Initialize();
            ProjectContext.Install(Scenes.ProjectInstallers());
            EngineHost.LoadFirstScene();
            Wait(1f);
        }

        public void Stop()
        {
            // One more frame lets the quit take effect, whether it was requested here or by an
            // earlier command.
            if (!EngineHost.QuitRequested) Application.Quit();
            Frame();
        }

        /// <summary>Runs frames for the given seconds of real time.</summary>
        public void Wait(float seconds)
        {
            // The loop stops early once a quit has been requested, so a wait after quitting
            // returns at once.
            var end = clock.Elapsed.TotalSeconds + seconds;
            while (!Quit && clock.Elapsed.TotalSeconds < end) Frame();
        }

        /// <summary>Runs frames until the condition holds or the time runs out; returns the condition.</summary>
        public bool WaitUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            var end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            // The condition is checked before each frame, so one that already holds returns true
            // without running a frame; a quit or running past the timeout returns false.
            while (!condition())
            {
                if (Quit || clock.Elapsed.TotalSeconds > end) return false;
                Frame();
            }
            return true;
        }

        void Frame()
        {
            // Sleeps off whatever remains of the frame length since the last frame, then measures
            // the real step again after the sleep.
            var now = clock.Elapsed.TotalSeconds;
            var wait = lastFrame + FrameSeconds - now;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            now = clock.Elapsed.TotalSeconds;
            // The step is capped at 0.1 s: after 2 s spent blocked on input, the next frame
            // advances by 0.1, not 2; the very first frame uses one frame length.
            var delta = lastFrame == 0 ? FrameSeconds : (float)Math.Min(now - lastFrame, 0.1);
            lastFrame = now;
            EngineHost.Frame(delta);
        }

        public void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            // "type Login/name Alice Smith" gives the command "type" and the rest "Login/name
            // Alice Smith"; SplitLast then cuts the rest at its first space, so text may hold
            // spaces but a path may not.
            var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            // An action lands within a frame, after the Starts of what the frame before loaded or enabled (Unity's input
            // module runs in Update): a click just after a scene load finds the listeners that its Starts add.
            if (parts[0] != "show" && parts[0] != "wait" && parts[0] != "quit") Frame();
            switch (parts[0])
            {
                case "show":
                    // show returns before the settle wait, so it only reports and never advances
                    // time.
                    output.Write(Show());
                    return;
                case "click":
                    Click(rest);
                    break;
                case "type":
                {
                    var (path, text) = SplitLast(rest);
                    var input = Find(path).GetComponent<InputField>();
                    if (input == null) throw new InvalidOperationException(path + " is not an input field");
                    input.Type(text);
                    break;
                }
                case "select":
                {
                    var (path, index) = SplitLast(rest);
                    // A slider is moved to the value given.
                    var slider = Find(path).GetComponent<Slider>();
                    // A slider takes precedence over a dropdown on the same object, and its value
                    // is read with the invariant culture, so "0.5" parses the same on every
                    // machine.
                    if (slider != null) { slider.value = float.Parse(index, System.Globalization.CultureInfo.InvariantCulture); break; }
                    var dropdown = Find(path).GetComponent<Dropdown>();
                    if (dropdown == null) throw new InvalidOperationException(path + " is not a dropdown");
                    dropdown.value = int.Parse(index);
                    break;
                }
                case "key":
                    // Key names are matched ignoring case, so "escape" gives KeyCode.Escape.
                    EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    break;
                case "scroll":
                {
                    var (path, notches) = SplitLast(rest);
                    PointAt(path);
                    // The pointer stays unpressed at the object's position while the notches are
                    // sent.
                    EngineHost.MovePointer(pointer, false, float.Parse(notches, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                }
                case "drag":
                {
                    var (path, by) = SplitLast(rest);
                    var d = by.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    PointAt(path);
                    // Pressed where the pointer is, moved by DX, DY pixels over ten frames, released there.
                    var from = pointer;
                    // Eleven pressed frames, from the start at i = 0 to the full offset at i = 10:
                    // "drag list 0 -200" moves the pointer 20 px down each frame.
                    for (var i = 0; i <= DragFrames; i++)
                    {
                        pointer = from + new Vector3(d[0], d[1]) * i / DragFrames;
                        EngineHost.MovePointer(pointer, true);
                        Frame();
                    }
                    // The release is sent at the final position; the settle wait after the switch
                    // runs the frames that handle it.
                    EngineHost.MovePointer(pointer, false);
                    break;
                }
                case "wait":
                    // wait and quit return before the settle wait, so a wait runs exactly the time
                    // given.
                    Wait(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
                    return;
                case "quit":
                    Application.Quit();
                    Frame();
                    return;
                default:
                    throw new InvalidOperationException("unknown command: " + parts[0] +
                        " (show, click PATH, type PATH TEXT, select PATH INDEX, key KEYCODE, scroll PATH NOTCHES, drag PATH DX DY, wait SECONDS, quit)");
            }
            Wait(SettleSeconds);
        }

        const int DragFrames = 10;
        /// <summary>
        /// The object that last got pointer enter; kept so the next PointAt can send it pointer
        /// exit.
        /// </summary>
        GameObject hovered;
        /// <summary>
        /// Last pointer position sent; a drag moves it away from the object's position.
        /// </summary>
        Vector3 pointer;

        /// <summary>Moves the pointer onto the object (its position, in pixels on an overlay canvas): the object it
        /// leaves gets pointer exit, this one pointer enter, as the input module sends them.</summary>
        void PointAt(string path)
        {
            var target = Find(path);
            // Pointing again at the hovered object keeps the pointer where it is, so a second drag
            // on it starts where the first ended.
            if (target == hovered) return;
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerEnter = target };
            if (hovered != null) UnityEngine.EventSystems.ExecuteEvents.ExecuteHierarchy(hovered, data, UnityEngine.EventSystems.ExecuteEvents.pointerExitHandler);
            hovered = target;
            UnityEngine.EventSystems.ExecuteEvents.ExecuteHierarchy(target, data, UnityEngine.EventSystems.ExecuteEvents.pointerEnterHandler);
            // Only x and y are taken; z is zero.
            pointer = new Vector3(target.transform.position.x, target.transform.position.y);
            EngineHost.MovePointer(pointer, false);
            Frame();
        }

        static (string, string) SplitLast(string rest)
        {
            var i = rest.IndexOf(' ');
            if (i < 0) return (rest, "");
            return (rest.Substring(0, i), rest.Substring(i + 1));
        }

        void Click(string path)
        {
            var target = Find(path);
            var button = target.GetComponent<Button>();
            if (button != null)
            {
                // A button takes precedence over a toggle on the same object.
                button.Press();
                return;
            }
            var toggle = target.GetComponent<Toggle>();
            if (toggle != null)
            {
                // A toggle that is not interactable is left unchanged, with no error.
                if (toggle.interactable) toggle.isOn = !toggle.isOn;
                return;
            }
            throw new InvalidOperationException(path + " is neither a button nor a toggle");
        }

        /// <summary>The active object whose name path ends with the given path (a unique tail); PATH#N is the Nth of
        /// copies that share one path (the rows of a list), counted as `show` lists them.</summary>
        public GameObject Find(string path)
        {
            var hash = path.LastIndexOf('#');
            // Only a # after the first character with a numeric tail counts: "row#3" gives nth 3
            // and path "row", while "row#x" keeps the whole string as the path with nth 0.
            var nth = hash > 0 && int.TryParse(path.Substring(hash + 1), out var n) ? n : 0;
            if (nth > 0) path = path.Substring(0, hash);
            // The "/" prefixes make the tail match whole names: "btnMenu" matches
            // "Canvas/Menu/btnMenu" but not "Canvas/xbtnMenu".
            var matches = Visible().Where(g => ("/" + PathOf(g)).EndsWith("/" + path, StringComparison.Ordinal)).ToList();
            if (matches.Count == 0) throw new InvalidOperationException("no active object at " + path);
            // Copies of one prefab under one parent (stacked popups): the last is drawn on top.
            if (matches.Count >= nth && matches.Select(PathOf).Distinct().Count() == 1) return matches[(nth > 0 ? nth : matches.Count) - 1];
            if (matches.Count > 1)
                throw new InvalidOperationException(path + " is ambiguous: " + string.Join(", ", matches.Select(PathOf)));
            return matches[0];
        }

        static IEnumerable<GameObject> Visible() =>
            EngineHost.AllLiveObjects().Where(g => g != null && g.activeInHierarchy && (g.hideFlags & HideFlags.HideInHierarchy) == 0);

        static string PathOf(GameObject g)
        {
            var names = new List<string>();
            // Walks up to the root and then reverses the names, giving "Canvas/Menu/btnMenu".
            for (var t = g.transform; t != null; t = t.parent) names.Add(t.gameObject.name);
            names.Reverse();
            return string.Join("/", names);
        }

        /// <summary>The active scene's visible UI: each active object with its text, value or state.</summary>
        public string Show()
        {
            var text = new System.Text.StringBuilder();
            text.AppendLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            foreach (var g in Visible())
            {
                var state = Describe(g);
                // Objects with nothing to describe are left out, so show lists only UI that has
                // text, state or a sprite.
                if (state != null) text.AppendLine(PathOf(g) + state);
            }
            return text.ToString();
        }

        static string Describe(GameObject g)
        {
            var parts = new List<string>();
            if (g.GetComponent<UIPopupBase>() != null) parts.Add("[popup]");
            var input = g.GetComponent<InputField>();
            if (input != null) parts.Add("[input] \"" + input.text + "\"");
            var dropdown = g.GetComponent<Dropdown>();
            if (dropdown != null)
            {
                // A value past the end of the options shows an empty option text instead of
                // throwing.
                var option = dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "";
                parts.Add("[dropdown " + dropdown.value + "] \"" + option + "\" of " +
                          string.Join("|", dropdown.options.Select(o => o.text)));
            }
            var toggle = g.GetComponent<Toggle>();
            if (toggle != null) parts.Add(toggle.isOn ? "[toggle on]" : "[toggle off]");
            var slider = g.GetComponent<Slider>();
            if (slider != null) parts.Add("[slider " + slider.value.ToString("0.##") + "]");
            var button = g.GetComponent<Button>();
            if (button != null) parts.Add(button.interactable ? "[button]" : "[button disabled]");
            // The Text of an input field or a dropdown is skipped, since their value is already
            // shown above.
            if (input == null && dropdown == null)
            {
                var label = g.GetComponent<Text>();
                if (label != null && !string.IsNullOrEmpty(label.text)) parts.Add("\"" + label.text + "\"");
                var tmp = g.GetComponent<TMPro.TMP_Text>();
                if (tmp != null && !string.IsNullOrEmpty(tmp.text)) parts.Add("\"" + tmp.text + "\"");
            }
            var image = g.GetComponent<Image>();
            // A sprite is named only when nothing else described the object, so the background of
            // a button or label adds nothing.
            if (image != null && image.sprite != null && parts.Count == 0) parts.Add("[image " + image.sprite.name + "]");
            return parts.Count == 0 ? null : " " + string.Join(" ", parts);
        }
    }
}
