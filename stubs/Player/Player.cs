// Stand-in for the device the game runs on: loads a scene the host registered and runs the
// commands read from standard input (see README), one line each, advancing game time frame by frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Stubs
{
    public static class Player
    {
        /// <summary>The game's screen base class, listed by `print` when active (the host sets it).</summary>
        public static Type ScreenType;

        /// <summary>The game's vehicle class, listed by `print` with each vehicle's position (the host sets it).</summary>
        public static Type VehicleType;

        public static void Run(string scene, TextReader input, TextWriter output)
        {
            Engine.LoadScene(scene);
            Engine.Step();
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Engine.Guard(() => Command(line, output));
            }
            if (!Engine.QuitRequested && !Engine.Quit())
                Engine.Run(60);
        }

        static void Command(string line, TextWriter output)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string last = rest.Contains(' ') ? rest.Substring(rest.LastIndexOf(' ') + 1) : rest;
            string head = rest.Contains(' ') ? rest.Substring(0, rest.LastIndexOf(' ')) : rest;
            switch (verb)
            {
                case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); return;
                case "tap": Input.Device.Tap(rest); break;
                case "click": Click(rest); break;
                case "type": TypeText(rest.Split(' ')[0], rest.Contains(' ') ? rest.Substring(rest.IndexOf(' ') + 1) : string.Empty); break;
                case "choose": Find<UIPopupList>(rest.Split(' ')[0]).value = rest.Substring(rest.IndexOf(' ') + 1); break;
                case "slide": Find<UISlider>(head).value = float.Parse(last, CultureInfo.InvariantCulture); break;
                case "key": Input.Device.Key(rest); break;
                case "keydown": Input.Device.KeyDown(rest); break;
                case "keyup": Input.Device.KeyUp(rest); break;
                case "axis": Input.Device.SetAxis(head, float.Parse(last, CultureInfo.InvariantCulture)); break;
                case "print": Print(output); return;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); break;
                case "quit":
                    if (!Engine.Quit()) break;
                    return;
                default: throw new ArgumentException("Unknown command: " + line);
            }
            Engine.Step();
        }

        /// <summary>The live components of type T on the active objects with that name (or path).</summary>
        static IEnumerable<T> Named<T>(string path) where T : Component
        {
            return Engine.AllObjects.Where(o => o.activeInHierarchy && SceneObjects.PathEndsWith(o.transform, path))
                .SelectMany(o => o.m_Components.OfType<T>().Where(c => !c.m_Destroyed));
        }

        static T Find<T>(string path) where T : Component
        {
            T found = Named<T>(path).FirstOrDefault();
            if (found == null) throw new ArgumentException("No active " + typeof(T).Name + " named " + path);
            return found;
        }

        /// <summary>
        /// Fires the onClick of an active, enabled button with that name (or path): the N-th of
        /// them in the order `print` lists objects when the path ends with " N", else the first.
        /// </summary>
        public static void Click(string path)
        {
            int place = 1;
            int space = path.LastIndexOf(' ');
            if (space > 0 && int.TryParse(path.Substring(space + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int n))
            {
                place = n;
                path = path.Substring(0, space);
            }
            UIButton button = Named<UIButton>(path).Where(b => b.isEnabled).ElementAtOrDefault(place - 1);
            if (button == null) throw new ArgumentException("No active, enabled button named " + path + (place == 1 ? string.Empty : " (number " + place + ")"));
            EventDelegate.Execute(button.onClick);
        }

        static void TypeText(string path, string text)
        {
            UIInput input = Named<UIInput>(path).FirstOrDefault();
            if (input != null) input.value = text;
            else Find<UILabel>(path).text = text;
        }

        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>The screen: labels, sliders, lists, playing sounds, open screens, cameras, vehicles and root objects.</summary>
        public static void Print(TextWriter output)
        {
            output.WriteLine("== screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s (" + Engine.LoadedScene + ")");
            List<GameObject> active = Engine.AllObjects.Where(o => o.activeInHierarchy).ToList();
            foreach (GameObject o in active)
                foreach (UILabel label in o.m_Components.OfType<UILabel>().Where(l => !l.m_Destroyed && l.enabled && l.text.Length > 0))
                    output.WriteLine("label " + PathOf(o.transform) + ": " + label.text.Replace("\n", "\\n"));
            foreach (GameObject o in active)
            {
                foreach (UISlider slider in o.m_Components.OfType<UISlider>().Where(c => !c.m_Destroyed))
                    output.WriteLine(string.Format(CultureInfo.InvariantCulture, "slider {0}: {1:0.##}", PathOf(o.transform), slider.value));
                foreach (UIPopupList list in o.m_Components.OfType<UIPopupList>().Where(c => !c.m_Destroyed))
                    output.WriteLine("list " + PathOf(o.transform) + ": " + list.value);
                foreach (AudioSource sound in o.m_Components.OfType<AudioSource>().Where(c => !c.m_Destroyed && c.isPlaying))
                    output.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound {0}: {1} playing, volume {2:0.##}", PathOf(o.transform), sound.clip.name, sound.volume));
            }
            if (ScreenType != null)
                foreach (GameObject o in active)
                    foreach (Component c in o.m_Components.Where(c => ScreenType.IsInstanceOfType(c)))
                        output.WriteLine("screen " + c.GetType().Name + " (" + PathOf(o.transform) + ")");
            foreach (GameObject o in active)
                foreach (Camera cam in o.m_Components.OfType<Camera>())
                    output.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera {0}: {1}, size {2:0.##}, fov {3:0.##}, at {4}, yaw {5:0.##}",
                        PathOf(o.transform), cam.enabled ? "enabled" : "disabled", cam.orthographicSize, cam.fieldOfView,
                        o.transform.position, o.transform.eulerAngles.y));
            if (VehicleType != null)
                foreach (GameObject o in active.Where(o => o.m_Components.Any(c => VehicleType.IsInstanceOfType(c))))
                    output.WriteLine("vehicle " + o.name + " at " + o.transform.position);
            foreach (GameObject o in active.Where(o => o.transform.parent == null))
                output.WriteLine("object " + o.name + " at " + o.transform.position);
        }
    }
}
