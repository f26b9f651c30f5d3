// Stand-in for the Unity engine's devices: mouse, keyboard and screen replaced by typed commands
// (click, rclick, hover, key, drag, scroll, set, wait, show, quit), one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class ConsoleDevice
    {
        internal static TextWriter output = Console.Out;
        internal static GameObject hovered;

        /// <summary>Runs the commands until quit, Application.Quit or the end of input; after each
        /// command frames run as RunUntilIdle does.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            ConsoleDevice.output = output;
            EngineLoop.RunUntilIdle();
            string line;
            while (!EngineLoop.quitRequested && (line = input.ReadLine()) != null) {
                string[] words = line.Trim().Split(' ', 2);
                string command = words[0], arg = words.Length > 1 ? words[1].Trim() : "";
                if (command == "quit") {
                    return;
                }
                if (command.Length == 0) {
                    continue;
                }
                try {
                    execute(command, arg);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
                    output.WriteLine("bad command: " + line);
                    continue;
                }
                EngineLoop.RunUntilIdle();
            }
        }

        static void execute(string command, string arg)
        {
            string[] args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (command) {
                case "click":
                case "rclick":
                    int button = command == "click" ? 0 : 1;
                    GameObject go = find(arg);
                    // A left click on a Button sends it the submit event, which Button also
                    // handles; Unity delivers a mouse click to a Button as a pointer click found
                    // from the pointer's position.
                    if (button == 0 && go.GetComponent<Button>() != null) {
                        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
                    }
                    else {
                        // OnMouseUp goes straight to the named object's behaviours, with no
                        // OnMouseDown before it and no collider needed, unlike Unity, which sends
                        // these messages only to an object whose collider is under the pointer.
                        Input.mouseUp[button] = true;
                        mouseMessage(go, "OnMouseUp");
                    }
                    break;
                case "hover":
                    GameObject target = find(arg);
                    // Enter and exit follow the named object alone, with no collider and no
                    // pointer position, unlike Unity, which needs both.
                    if (hovered) {
                        mouseMessage(hovered, "OnMouseExit");
                    }
                    hovered = target;
                    mouseMessage(target, "OnMouseEnter");
                    break;
                case "key":
                    Input.key = arg;
                    break;
                case "drag":
                    Input.mouseDown[1] = Input.mouseHeld[1] = true;
                    Input.axes["Mouse X"] = float.Parse(args[0], CultureInfo.InvariantCulture);
                    Input.axes["Mouse Y"] = float.Parse(args[1], CultureInfo.InvariantCulture);
                    EngineLoop.RunFrame();
                    Input.mouseUp[1] = true;
                    break;
                case "scroll":
                    Input.axes["Mouse ScrollWheel"] = float.Parse(arg, CultureInfo.InvariantCulture);
                    break;
                case "set":
                    set(find(args[0]), arg.Substring(args[0].Length).Trim());
                    break;
                case "wait":
                    for (int i = int.Parse(arg); i > 0; i--) {
                        EngineLoop.RunFrame();
                    }
                    break;
                case "show":
                    show();
                    break;
                default:
                    throw new ArgumentException(command);
            }
        }

        static GameObject find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);

        static void mouseMessage(GameObject go, string message) =>
            go.GetComponents<MonoBehaviour>().ToList().ForEach(mb => EngineLoop.send(mb, message));

        /// <summary>A control the player cannot touch refuses, as a hidden one does.</summary>
        static void set(GameObject go, string value)
        {
            if (go.GetComponent<Selectable>() is Selectable control && !control.interactable) {
                throw new ArgumentException("not interactable " + go.name);
            }
            try {
                if (go.GetComponent<Slider>() is Slider slider) {
                    slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                }
                else if (go.GetComponent<Dropdown>() is Dropdown dropdown) {
                    dropdown.value = int.Parse(value);
                }
                else if (go.GetComponent<Toggle>() is Toggle toggle) {
                    toggle.isOn = value == "on" || bool.Parse(value == "off" ? "false" : value);
                }
                else if (go.GetComponent<InputField>() is InputField field) {
                    field.text = value;
                    field.onEndEdit.Invoke(value);
                }
            }
            catch (Exception e) when (!(e is FormatException)) {
                Debug.LogException(e);
            }
        }

        static bool underCanvas(Transform t) => t != null && (t.GetComponent<Canvas>() is Canvas c && c.enabled || underCanvas(t.parent));

        /// <summary>The active UI values under active canvases in hierarchy order, then the main camera.</summary>
        static void show()
        {
            foreach (GameObject go in EngineLoop.sceneObjects().Where(g => g.transform.parent == null && g.activeSelf).ToList()
                         .SelectMany(root => root.GetComponentsInChildren<Transform>()).Select(t => t.gameObject)) {
                if (!underCanvas(go.transform)) {
                    continue;
                }
                string value = go.GetComponent<Text>()?.text ?? go.GetComponent<InputField>()?.text
                    ?? go.GetComponent<Slider>()?.value.ToString(CultureInfo.InvariantCulture)
                    ?? (go.GetComponent<Toggle>() is Toggle t ? (t.isOn ? "on" : "off") : null)
                    ?? go.GetComponent<Dropdown>()?.value.ToString();
                if (value != null) {
                    output.WriteLine(go.name + ": " + value.Replace("\n", "\\n"));
                }
            }
            Camera camera = Camera.main;
            if (camera != null) {
                Vector3 p = camera.transform.position;
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera: {0} {1} {2}", p.x, p.y, camera.orthographicSize));
            }
        }
    }
}
