// Stand-in for the Unity player's window: runs the frames and takes typed input, one command a line (README.md).
// The OS file panel stand-in reads its answer from the same input.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        /// <summary>The typed input; NativePanels reads the chosen path from it too.</summary>
        public static TextReader In { get; set; } = Console.In;

        /// <summary>Starts the scene and runs its first frame if it is not running yet, then runs each command until the input ends or says quit.</summary>
        public static void Run(TextReader input)
        {
            In = input;
            if (!EngineLoop.Running)
            {
                EngineLoop.Begin();
                EngineLoop.Frame();
            }
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                try { Execute(line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries)); }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    Console.Error.WriteLine($"Bad command '{line}': {e.Message}");
                }
            }
        }

        public static void Run(string commands) => Run(new StringReader(commands));

        static void Execute(string[] words)
        {
            if (words.Length == 0) return;
            float Number(int i) => float.Parse(words[i].Split(' ')[0], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "click": Click(Find(words[1])); break;
                case "type": Find(words[1]).GetComponent<TMP_InputField>().text = words.Length > 2 ? words[2] : ""; break;
                case "select":
                    var dropdown = Find(words[1]).GetComponent<TMP_Dropdown>();
                    dropdown.value = (int)Number(2);
                    dropdown.Hide();
                    break;
                case "key":
                    var key = Enum.Parse<KeyCode>(words[1]);
                    Input.SetKey(key, true);
                    for (int i = words.Length > 2 ? (int)Number(2) : 1; i > 0; i--) EngineLoop.Frame();
                    Input.SetKey(key, false);
                    break;
                case "mouse":
                    Press(new Vector3(Number(1), Number(2)));
                    Input.SetMouse(false);
                    break;
                case "drag":
                    var numbers = string.Join(' ', words.Skip(1)).Split(' ').Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    var from = new Vector3(numbers[0], numbers[1]);
                    Press(from);
                    for (int step = 1; step <= 5; step++)
                    {
                        Input.mousePosition = from + (new Vector3(numbers[2], numbers[3]) - from) * (step / 5f);
                        EngineLoop.Frame();
                    }
                    Input.SetMouse(false);
                    break;
                case "wait":
                    var clock = Stopwatch.StartNew();
                    while (clock.Elapsed.TotalSeconds < Number(1))
                    {
                        EngineLoop.Frame();
                        Thread.Sleep(16);
                    }
                    break;
                case "show": Console.WriteLine(Show(Find(words[1], true))); return;
                default: throw new FormatException("unknown command");
            }
            EngineLoop.Frame();
        }

        static void Press(Vector3 point)
        {
            Input.mousePosition = point;
            Input.SetMouse(true);
            EngineLoop.Frame();
        }

        static GameObject Find(string name, bool includeInactive = false) =>
            Object.FindObjectsOfType<Transform>(includeInactive).FirstOrDefault(t => t.name == name)?.gameObject
            ?? throw new ArgumentException("no object named " + name + (includeInactive ? "" : " is active"));

        /// <summary>A pointer click: the object's EventTrigger, Button, Toggle and TMP_Dropdown each take it.</summary>
        static void Click(GameObject target)
        {
            // The click goes straight to the named object without a raycast, so it lands even
            // where another graphic covers it or raycastTarget is off; in Unity, the EventSystem
            // delivers a click only to what its raycasters hit first.
            target.GetComponent<EventTrigger>()?.OnPointerClick(new PointerEventData(EventSystem.current) { position = target.transform.position });
            target.GetComponent<Button>()?.onClick.Invoke();
            var toggle = target.GetComponent<Toggle>();
            if (toggle != null) toggle.isOn = !toggle.isOn;
            target.GetComponent<TMP_Dropdown>()?.Show();
        }

        static string Show(GameObject target)
        {
            var rect = (RectTransform)target.transform;
            var line = $"{target.name}: active={target.activeInHierarchy} size={rect.sizeDelta} position={rect.localPosition}";
            var texture = target.GetComponent<RawImage>()?.texture;
            if (texture != null) line += $" texture={texture.width}x{texture.height}";
            var text = target.GetComponent<TMP_Text>()?.text ?? target.GetComponent<Text>()?.text ?? target.GetComponent<TMP_InputField>()?.text;
            if (text != null) line += $" text=\"{text}\"";
            var toggle = target.GetComponent<Toggle>();
            if (toggle != null) line += $" isOn={toggle.isOn}";
            var dropdown = target.GetComponent<TMP_Dropdown>();
            if (dropdown != null) line += $" value={dropdown.value} ({dropdown.options.ElementAtOrDefault(dropdown.value)?.text})";
            return line;
        }
    }
}
