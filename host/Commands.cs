using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BAT.Host
{
    /// <summary>
    /// The typed commands: tap, hold, type, show, wait, pause, resume, quit. Each command is followed by a short run of frames.
    /// </summary>
    public static class Commands
    {
        public const float SettleSeconds = 2f;

        /// <summary>
        /// Runs one command line; false when the host should stop.
        /// </summary>
        public static bool Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "show":
                    Console.Write(Show());
                    return true;
                case "wait":
                    Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    return true;
                case "tap":
                    Report(Tap(arg));
                    break;
                case "hold":
                    Report(Hold(arg));
                    break;
                // The application goes to the background (no frames run there) and comes back.
                case "pause":
                    Engine.Pause(true);
                    return true;
                case "resume":
                    Engine.Pause(false);
                    break;
                case "type":
                    var typed = arg.Split(new[] { ' ' }, 2);
                    Report(Type(typed[0], typed.Length > 1 ? typed[1] : ""));
                    break;
                default:
                    Console.WriteLine("commands: tap <path or name>, hold <path or name>, type <path> <text>, show, wait <seconds>, pause, resume, quit");
                    return true;
            }
            Engine.Run(SettleSeconds);
            return true;
        }

        static void Report(string error)
        {
            if (error != null)
            {
                Console.WriteLine(error);
            }
        }

        /// <summary>
        /// Clicks the Button or flips the Toggle found by path or name; returns an error or null.
        /// </summary>
        public static string Tap(string path)
        {
            var go = Find(path);
            if (go == null)
            {
                return "not found: " + path;
            }
            var toggle = Get<Toggle>(go);
            if (toggle != null)
            {
                toggle.isOn = !toggle.isOn;
                return null;
            }
            var button = Get<Button>(go);
            if (button == null)
            {
                // A character or cell on the battlefield: a finger on its place, for the game's own touch input.
                if (Get<Collider2D>(go) != null && Camera.main != null)
                {
                    Input.Touch(Camera.main.WorldToScreenPoint(go.transform.position));
                    return null;
                }
                return "nothing to tap on " + path;
            }
            if (!button.interactable)
            {
                return "not interactable: " + path;
            }
            // As a finger does: press, then click (a long-press button answers the click with its short click).
            button.OnPointerDown(null);
            button.OnPointerClick(null);
            return null;
        }

        /// <summary>
        /// Presses the Button found by path or name, holds it two frames past a long-press button's delay, then releases it.
        /// </summary>
        public static string Hold(string path)
        {
            var button = Get<Button>(Find(path));
            if (button == null || !button.interactable)
            {
                return "no interactable button: " + path;
            }
            button.OnPointerDown(null);
            Engine.Run(((button as GuiLongPressButton)?.delay ?? 0f) + 2 * Engine.FrameStep);
            button.OnPointerClick(null);
            return null;
        }

        /// <summary>
        /// Types into the InputField found by path or name and ends the edit.
        /// </summary>
        public static string Type(string path, string text)
        {
            var input = Get<InputField>(Find(path));
            if (input == null)
            {
                return "no input field: " + path;
            }
            input.text = text;
            input.onEndEdit.Invoke(text);
            return null;
        }

        /// <summary>
        /// The active object whose path is the given one, or ends with it, or whose name it is.
        /// </summary>
        public static GameObject Find(string path)
        {
            var all = UnityEngine.Object.FindObjectsOfType<Transform>().Where(Visible).ToList();
            return (all.FirstOrDefault(t => PathOf(t) == path)
                ?? all.FirstOrDefault(t => PathOf(t).EndsWith("/" + path))
                ?? all.FirstOrDefault(t => t.name == path))?.gameObject;
        }

        /// <summary>
        /// Active, and not under a disabled Canvas (a screen hidden by its canvas).
        /// </summary>
        static bool Visible(Transform t)
        {
            return t.gameObject.activeInHierarchy && t.GetComponentsInParent<Canvas>(true).All(c => c.enabled);
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>
        /// The scene, then each active screen with its texts, buttons, toggles and input fields.
        /// </summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
            var shown = new HashSet<Transform>();
            var screens = UnityEngine.Object.FindObjectsOfType<Transform>()
                .Where(t => t.gameObject.activeInHierarchy && t.GetComponents<MonoBehaviour>().OfType<IGuiScreen>().Any(s => s.IsActive))
                .OrderBy(PathOf);
            foreach (var screen in screens)
            {
                sb.AppendLine("[" + PathOf(screen) + "]");
                Describe(screen, screen, sb, shown);
            }
            var rest = UnityEngine.Object.FindObjectsOfType<Transform>()
                .Where(t => Visible(t) && !shown.Contains(t) && Line(t) != null)
                .OrderBy(PathOf);
            foreach (var t in rest)
            {
                sb.AppendLine("  " + PathOf(t) + " " + Line(t));
            }
            // The battlefield as the screen shows it: who stands on each cell, health, effects and highlight.
            foreach (var cell in UnityEngine.Object.FindObjectsOfType<BAT.BattlefieldCell>().Where(c => c.BCharacter != null).OrderBy(c => PathOf(c.transform)))
            {
                var ch = cell.BCharacter;
                sb.AppendLine("  " + PathOf(cell.transform) + " " + ch.DataId + " " + ch.CurrentHealth + "/" + ch.Health.healthMax + " hp"
                    + (ch.State != BAT.TypeOfStatusEffect.Nothing ? " " + ch.State : "") + (cell.Selection != BAT.TypeOfCellSelection.None ? " (" + cell.Selection + ")" : ""));
            }
            return sb.ToString();
        }

        static void Describe(Transform t, Transform screen, StringBuilder sb, HashSet<Transform> shown)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            shown.Add(t);
            var line = Line(t);
            if (line != null)
            {
                sb.AppendLine("  " + PathOf(t).Substring(PathOf(screen).Length).TrimStart('/') + " " + line);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Describe(t.GetChild(i), screen, sb, shown);
            }
        }

        /// <summary>
        /// GetComponents never adds a blank engine component, as GetComponent does on built objects.
        /// </summary>
        static T Get<T>(GameObject go)
        {
            return go == null ? default : go.GetComponents<T>().FirstOrDefault();
        }

        static string Line(Transform t)
        {
            var toggle = Get<Toggle>(t.gameObject);
            if (toggle != null)
            {
                return "(toggle " + (toggle.isOn ? "on" : "off") + ")";
            }
            var button = Get<Button>(t.gameObject);
            if (button != null)
            {
                return button.interactable ? "(button)" : "(button, disabled)";
            }
            var input = Get<InputField>(t.gameObject);
            if (input != null)
            {
                return "(input \"" + input.text + "\")";
            }
            var text = Get<Text>(t.gameObject)?.text ?? Get<TMP_Text>(t.gameObject)?.text;
            return string.IsNullOrEmpty(text) ? null : "\"" + text.Replace("\n", " ") + "\"";
        }
    }
}
