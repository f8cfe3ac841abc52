// The player: the start of the game without Unity. It does the host's part (shared/STANDIN.md): it
// holds the scene table, loads scenes into the engine stand-in, runs frames and plays a user's
// commands from a script file or standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Player
{
    // The scene table: controller object(s) per scene, in build-index order, and inspector values (rule 6).
    static readonly (string scene, (string obj, Type type)[] controllers, string[] values)[] table =
    {
        ("saveslot", new[] { ("SaveSlotController", typeof(SaveSlotController)) }, new string[0]),
        ("titlescreen", new[] { ("IntroController", typeof(IntroController)) }, new string[0]),
        ("home", new[] { ("HomeController", type("HomeController")) }, new[] { "HomeController.allsfx=6" }),
        ("playtest", new[] { ("PlaytestAnims", typeof(PlaytestAnims)) }, new string[0]),
        ("tutorial", new[] { ("TutorialController", typeof(TutorialController)) }, new string[0]),
        ("charselect", new[] { ("CharSelectController", typeof(CharSelectController)) }, new[] { "CharSelectController.allclips=5" }),
        ("levelselect", new[] { ("LOADER", typeof(LevelSelectController)), ("Songselect_Sort", typeof(Songselect_Sort)) }, new string[0]),
        ("loader", new (string, Type)[0], new string[0]),
        ("gameplay", new[] { ("GameController", type("GameController")) }, new[] { "GameController.alltracks=tracks", "GameController.controllermode=false" }),
        ("points", new[] { ("PointSceneController", typeof(PointSceneController)) }, new string[0]),
        ("finallevel_fail", new[] { ("ClosingCreditsController", type("ClosingCreditsController")) }, new string[0]),
        ("cards", new[] { ("CardSceneController", type("CardSceneController")) }, new[] { "ChestOpening.unlock_location=cards" }),
        ("tootvessel", new[] { ("TootVesselSceneScript", type("TootVesselSceneScript")) }, new[] { "ChestOpening.unlock_location=treblebaboon" }),
        ("first_time_story", new (string, Type)[0], new string[0]),
        ("lock", new (string, Type)[0], new string[0]),
    };

    static Type type(string name) =>
        typeof(SaverLoader).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name) ??
        typeof(GameObject).Assembly.GetType("UnityEngine.UI." + name);

    public static int Main(string[] args)
    {
        string script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") Application.persistentDataPath = args[++i];
            else if (args[i] == "--streaming") Application.streamingAssetsPath = args[++i];
            else script = args[i];
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        foreach (var row in table)
            foreach (var c in row.controllers)
                if (c.type != null) Host.controllerTypes.Add(c.type);
        Host.tweens = LeanTween.update;
        Host.sceneLoader = name => load(name, new string[0]);

        load("saveslot", new string[0]);
        Host.frame();
        var input = script == null ? Console.In : new StreamReader(script);
        string line;
        while (!Host.quitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            try { run(line); }
            catch (ArgumentException e) { Console.WriteLine("error: " + e.Message); }
            catch (FormatException e) { Console.WriteLine("error: " + e.Message); }
            catch (Exception e) { Host.report(e); }
        }
        return 0;
    }

    // ---- scenes
    static void load(string name, string[] values)
    {
        if (name.StartsWith("#") && int.TryParse(name.Substring(1), out var index) && index >= 0 && index < table.Length)
            name = table[index].scene;
        int at = Array.FindIndex(table, r => r.scene == name);
        if (at < 0)
        {
            // As with Unity's `SceneManager.LoadScene`, a name missing from the build list leaves
            // the current scene running. Here the message goes to standard output instead of
            // Unity's log.
            Console.WriteLine("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return;
        }
        Console.WriteLine("scene: " + name);
        if (name == "loader")
        {
            // the loading scene's own script is not in the sources: it plays the gameplay scene
            load("gameplay", values);
            return;
        }
        var row = table[at];
        var all = row.values.Concat(values).ToList();
        Host.openScene(name, () =>
        {
            foreach (var (obj, t) in row.controllers.Where(k => k.type != null))
            {
                var go = Host.blankObject(obj);
                Host.addComponent(go, t, c => inspect(c, all));
            }
            foreach (var c in Host.live<MonoBehaviour>().ToList())
                if (!row.controllers.Any(k => k.type == c.GetType())) inspect(c, all);
        });
        if (row.controllers.Length == 0) Console.WriteLine("(scene " + name + " has no script in the sources: it is empty)");
    }

    // inspector values, "Type.field=value", ticked as in the editor before the scene starts
    static void inspect(Component c, List<string> values)
    {
        foreach (var v in values)
        {
            int dot = v.IndexOf('.'), eq = v.IndexOf('=');
            if (dot < 0 || eq < dot || v.Substring(0, dot) != c.GetType().Name) continue;
            var f = c.GetType().GetField(v.Substring(dot + 1, eq - dot - 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f == null) { Console.WriteLine("no field " + v.Substring(0, eq)); continue; }
            var text = v.Substring(eq + 1);
            if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
            {
                int n = text == "tracks" ? GlobalVariables.data_trackrefs.Length : int.Parse(text);
                f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), n)); // its entries are filled blank (rule 1)
            }
            else f.SetValue(c, convert(text, f.FieldType));
        }
    }

    static object convert(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t == typeof(bool)) return bool.Parse(s);
        if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
        if (t == typeof(float)) return float.Parse(s, CultureInfo.InvariantCulture);
        if (t.IsEnum) return Enum.Parse(t, s);
        if (t.IsArray) return s.Split(',').Select(x => convert(x, t.GetElementType())).ToArray().castTo(t.GetElementType());
        throw new ArgumentException("cannot set a " + t.Name + " from text");
    }

    static Array castTo(this object[] a, Type t)
    {
        var r = Array.CreateInstance(t, a.Length);
        Array.Copy(a, r, a.Length);
        return r;
    }

    // ---- "Type[#n]" and "Type[#n].member"
    static (Type type, Component target) target(string spec)
    {
        int hash = spec.IndexOf('#');
        var t = type(hash < 0 ? spec : spec.Substring(0, hash)) ?? throw new ArgumentException("no type " + spec);
        if (t.IsAbstract && t.IsSealed) return (t, null); // a static class
        int n = hash < 0 ? 0 : int.Parse(spec.Substring(hash + 1));
        var live = Host.live(t).ToList();
        if (n >= live.Count) throw new ArgumentException("no live " + spec + " in scene " + Host.scene.name);
        return (t, live[n]);
    }

    static (Type type, Component target, string member) member(string spec)
    {
        int dot = spec.LastIndexOf('.');
        var owner = spec.Substring(0, dot);
        var t = type(owner.Split('#')[0]) ?? throw new ArgumentException("no type " + owner);
        bool isStatic = t.GetField(spec.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) != null;
        return (t, isStatic ? null : target(owner).target, spec.Substring(dot + 1));
    }

    static FieldInfo field(Type t, string name) =>
        t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
        ?? throw new ArgumentException("no field " + t.Name + "." + name);

    static void frames(int n)
    {
        for (int i = 0; i < n && !Host.quitRequested; i++) Host.frame();
    }

    static void run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest(int from) => string.Join(" ", words.Skip(from));
        switch (words[0])
        {
            case "scene":
                load(words[1], words.Skip(2).ToArray());
                frames(1);
                break;
            case "wait":
                frames((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Host.FrameTime));
                break;
            case "call":
            {
                int dot = words[1].LastIndexOf('.');
                var spec = words[1].Substring(0, dot);
                var t = type(spec.Split('#')[0]) ?? throw new ArgumentException("no type " + spec);
                var args = words.Skip(2).ToArray();
                var fi = args.Length == 0 ? t.GetField(words[1].Substring(dot + 1), BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) : null;
                if (fi != null) { Console.WriteLine("returned: " + fi.GetValue(fi.IsStatic ? null : target(spec).target)); break; }
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == words[1].Substring(dot + 1) && x.GetParameters().Length == args.Length)
                    ?? throw new ArgumentException("no method " + words[1] + " taking " + args.Length + " arguments");
                var ps = m.GetParameters();
                var r = m.Invoke(m.IsStatic ? null : target(spec).target, args.Select((a, i) => convert(a, ps[i].ParameterType)).ToArray());
                if (m.ReturnType != typeof(void)) Console.WriteLine("returned: " + r);
                break;
            }
            case "set":
            {
                var (t, c, name) = member(words[1]);
                var f = field(t, name);
                var value = rest(2);
                switch (f.GetValue(c))
                {
                    case Toggle tg: tg.isOn = bool.Parse(value); break;
                    case Slider sl: sl.value = float.Parse(value, CultureInfo.InvariantCulture); break;
                    case Dropdown dd: dd.value = int.Parse(value); break;
                    case InputField inp: inp.text = value; break;
                    default: f.SetValue(f.IsStatic ? null : c, convert(value, f.FieldType)); break;
                }
                break;
            }
            case "press":
            {
                var (t, c, name) = member(words[1]);
                var b = field(t, name).GetValue(c) as Button ?? throw new ArgumentException(words[1] + " holds no Button");
                if (!b.gameObject.activeInHierarchy || !b.enabled || !b.interactable) Console.WriteLine("(" + words[1] + " is not clickable now)");
                else b.onClick.Invoke();
                break;
            }
            case "key":
            {
                var k = Enum.Parse<KeyCode>(words[1]);
                Input.press(k);
                frames(1);
                Input.release(k);
                break;
            }
            case "hold": Input.press(Enum.Parse<KeyCode>(words[1])); break;
            case "release": Input.release(Enum.Parse<KeyCode>(words[1])); break;
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                break;
            case "button": Input.button(int.Parse(words[1]), words[2] == "down"); break;
            case "scroll": Input.mouseScrollDelta = new Vector2(0, float.Parse(words[1], CultureInfo.InvariantCulture)); break;
            case "axis": Input.setAxis(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)); break;
            case "enter": mouse(words[1], "OnMouseEnter"); break;
            case "exit": mouse(words[1], "OnMouseExit"); break;
            // "click" sends `OnMouseDown` and then `OnMouseUp` to every MonoBehaviour on the
            // object in the same frame, with no collider or pointer test. Unity sends these only
            // to a collider under the pointer, on the frames of press and release, and also sends
            // `OnMouseUpAsButton`.
            case "click": mouse(words[1], "OnMouseDown"); mouse(words[1], "OnMouseUp"); break;
            case "add":
            {
                var t = type(words[1]) ?? throw new ArgumentException("no type " + words[1]);
                Host.addComponent(Host.blankObject(words[1]), t);
                break;
            }
            case "show":
                foreach (var go in Host.scene.objects.ToList())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (var c in go.components)
                    {
                        string text = c is Text tx && tx.enabled ? tx.text : c is TextMesh tm ? tm.text : c is InputField f && f.enabled ? f.text : null;
                        if (!string.IsNullOrEmpty(text)) Console.WriteLine(Host.path(go.transform) + ": " + text.Replace("\n", "\\n"));
                    }
                }
                break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    static void mouse(string spec, string message)
    {
        var (_, c) = target(spec);
        foreach (var m in c.gameObject.GetComponents<MonoBehaviour>()) Host.call(m, message);
    }
}
