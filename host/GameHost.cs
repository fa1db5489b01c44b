// The host's API: one game run on the engine stand-in. The program and the tests drive it the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public sealed class HostOptions
    {
        public string PrefsFolder = Path.Combine(Path.GetTempPath(), "puzzle-prefs");
        public int Seed = 1;
        public string Scene = "Intro";
        /// <summary>The game server's address; null starts the stand-in server on a free loopback port.</summary>
        public string Server;
        /// <summary>Where log lines are written as they come; null keeps them in Log only.</summary>
        public TextWriter Output;
    }

    public sealed class GameHost : IDisposable
    {
        public const string Help = "wait SECONDS | screen | click PATH | call OBJECT.Method [args] | type PATH TEXT | drag X Y up|down|left|right | tap X Y | key escape | pause | resume | quit";

        /// <summary>Every line the game and the stand-ins printed.</summary>
        public readonly List<string> Log = new List<string>();
        public bool Quitted { get; private set; }
        /// <summary>The stand-in game server this run started, if any.</summary>
        public readonly GameServer.Server Server;

        public GameHost(HostOptions options)
        {
            Statics.Restore();
            Engine.Reset();
            Engine.Output = line =>
            {
                Log.Add(line);
                options.Output?.WriteLine(line);
            };
            Engine.QuitHandler = () => Quitted = true;
            if (options.Server == null)
            {
                Server = new GameServer.Server { Log = line => Engine.Output(line) };
                options.Server = Server.Url;
            }
            Environment.SetEnvironmentVariable("GAME_SERVER", options.Server);
            Facebook.Unity.StandInAccounts.PictureBase = options.Server + "/picture/";
            Engine.SceneBuilder = Scenes.Build;
            PlayerPrefs.Folder = options.PrefsFolder;
            UnityEngine.Random.InitState(options.Seed);
            Engine.LoadNow(options.Scene);
        }

        public void Dispose()
        {
            Engine.Reset();
            Server?.Dispose();
        }

        /// <summary>Runs one typed command and answers what the player would see of it.</summary>
        public string Execute(string command)
        {
            string[] words = command.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (words[0])
                {
                    case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); return "";
                    case "screen": return Screen();
                    case "click": Click(arg); return "";
                    case "call": return Call(arg);
                    case "key": Key(arg); return "";
                    case "type": Type(arg.Split(' ', 2)[0], arg.Contains(' ') ? arg.Split(' ', 2)[1] : ""); return "";
                    case "drag": Drag(Coord(arg, 0), Coord(arg, 1), arg.Split(' ')[2]); return "";
                    case "tap": Tap(Coord(arg, 0), Coord(arg, 1)); return "";
                    case "pause": Engine.Broadcast("OnApplicationPause", true); return "";
                    case "resume": Engine.Broadcast("OnApplicationPause", false); return "";
                    case "quit": Application.Quit(); return "";
                    default: return "unknown command; " + Help;
                }
            }
            catch (HostException ex) { return ex.Message; }
        }

        public void Wait(float seconds) => Engine.Run(seconds);

        static int Coord(string arg, int i) => int.Parse(arg.Split(' ')[i], CultureInfo.InvariantCulture);

        /// <summary>Fills an InputField, raising its change event as typing would.</summary>
        public void Type(string path, string text)
        {
            GameObject go = Find(path) ?? throw new HostException("nothing active at " + path);
            InputField field = go.GetComponents<InputField>().FirstOrDefault() ?? throw new HostException("no input field at " + path);
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            Engine.Step();
        }

        static Vector2 ScreenPoint(float x, float y)
        {
            Camera camera = Camera.main ?? throw new HostException("no camera");
            Vector3 p = camera.WorldToScreenPoint(new Vector3(x, y, 0));
            return new Vector2(p.x, p.y);
        }

        /// <summary>A finger swipe of a fifth of the screen from the world point (x, y) towards the direction: on the
        /// board it swaps the block there with the next one, on the map it scrolls, whichever camera is in front.</summary>
        public void Drag(int x, int y, string direction)
        {
            (int dx, int dy) = direction switch
            {
                "up" => (0, 1), "down" => (0, -1), "left" => (-1, 0), "right" => (1, 0),
                _ => throw new HostException("direction is up, down, left or right"),
            };
            Vector2 from = ScreenPoint(x, y);
            HedgehogTeam.EasyTouch.EasyTouch.Touch(from, from + new Vector2(dx, dy) * (UnityEngine.Screen.height / 5f));
        }

        /// <summary>A finger tap on the board cell (x, y).</summary>
        public void Tap(int x, int y) => HedgehogTeam.EasyTouch.EasyTouch.Touch(ScreenPoint(x, y), ScreenPoint(x, y));

        public void Key(string name)
        {
            if (!Enum.TryParse(name, true, out KeyCode key)) throw new HostException("unknown key " + name);
            Input.Press(key);
        }

        /// <summary>The active object at this path of names from a root; NAME#N is the n-th active child of that name.</summary>
        public GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in Engine.Roots().Where(r => r.activeSelf && r.name == parts[0]))
            {
                Transform t = root.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    string name = parts[i];
                    int n = 1, hash = name.LastIndexOf('#');
                    if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int k)) (name, n) = (name.Substring(0, hash), k);
                    t = t.Cast<Transform>().Where(c => c.name == name && c.gameObject.activeSelf).Skip(n - 1).FirstOrDefault();
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>A tap on a Button (its onClick) or a Toggle (it turns; one in a group turns on).</summary>
        public void Click(string path)
        {
            GameObject go = Find(path) ?? throw new HostException("nothing active at " + path);
            Button button = go.GetComponents<Button>().FirstOrDefault();
            Toggle toggle = go.GetComponents<Toggle>().FirstOrDefault();
            if (button == null && toggle == null) throw new HostException("no button at " + path);
            if (button != null && button.interactable && button.enabled) button.onClick.Invoke();
            else if (toggle != null && toggle.interactable && toggle.enabled) toggle.isOn = !toggle.isOn;
            Engine.Step();
        }

        /// <summary>Calls a handler on the first live script of that type name, as a button wired in the scene would.</summary>
        public string Call(string spec)
        {
            string[] words = spec.Split(' ', 2);
            int dot = words[0].LastIndexOf('.');
            if (dot < 0) throw new HostException("call OBJECT.Method [args]");
            string typeName = words[0].Substring(0, dot), method = words[0].Substring(dot + 1);
            MonoBehaviour target = Engine.LiveObjects().OrderBy(g => g.activeInHierarchy ? 0 : 1)
                .SelectMany(g => g.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == typeName);
            if (target == null) throw new HostException("no " + typeName + " in the scene");
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method) ?? throw new HostException(typeName + " has no " + method);
            string[] raw = words.Length > 1 ? words[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : Array.Empty<string>();
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Select((p, i) => i < raw.Length ? Convert(raw[i], p.ParameterType) : p.DefaultValue).ToArray();
            object result = Engine.CallMessage(target, method, args);
            Engine.Step();
            return result == null ? "" : result.ToString();
        }

        static object Convert(string text, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(string)) return text;
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                return Engine.LiveObjects().FirstOrDefault(g => g.name == text)?.GetComponent(type);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The active objects as a tree of paths, with their texts, sprites and buttons.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Engine.Roots().Where(r => r.activeSelf)) Describe(root.transform, root.name, 0, sb);
            return sb.ToString().TrimEnd();
        }

        /// <summary>Writes the object if it or an active child shows something; false when nothing was written.</summary>
        static bool Describe(Transform t, string path, int depth, StringBuilder sb)
        {
            int start = sb.Length;
            sb.Append(new string(' ', depth * 2)).Append(path);
            int bare = sb.Length;
            foreach (Component c in t.gameObject.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text text when text.enabled: sb.Append(" [text \"").Append(text.text).Append("\"]"); break;
                    case Image image when image.enabled: sb.Append(" [image").Append(image.sprite != null ? " " + image.sprite.name : "").Append(']'); break;
                    case SpriteRenderer sr when sr.enabled && sr.sprite != null: sb.Append(" [sprite ").Append(sr.sprite.name).Append(']'); break;
                    case Button button: sb.Append(button.interactable ? " [button]" : " [button off]"); break;
                    case Toggle toggle: sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]"); break;
                    case InputField field: sb.Append(" [input \"").Append(field.text).Append("\"]"); break;
                    case Animator anim when anim.state != "": sb.Append(" [anim ").Append(anim.state).Append(']'); break;
                    case AudioSource audio when audio.isPlaying: sb.Append(" [playing]"); break;
                }
            }
            bool shows = sb.Length > bare;
            sb.AppendLine();
            var seen = new Dictionary<string, int>();
            foreach (Transform child in t)
            {
                if (!child.gameObject.activeSelf) continue;
                // A second row of the same name is NAME#2, as Find reads it.
                int n = seen[child.name] = seen.GetValueOrDefault(child.name) + 1;
                shows |= Describe(child, path + "/" + child.name + (n > 1 ? "#" + n : ""), depth + 1, sb);
            }
            if (!shows && depth > 0) sb.Length = start;
            return shows;
        }
    }

    public sealed class HostException : Exception
    {
        public HostException(string message) : base(message) { }
    }
}
