using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The example host: starts a game server stand-in on 127.0.0.1, builds the prefabs and scenes, loads
/// MainMenu, then runs typed commands, one a line, from standard input or from the file named as its
/// argument, and prints what each changes.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Start(new GameServer());
        Engine.Frame(); // MainMenu's first frame, where Start runs
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        for (string line; (line = input.ReadLine()) != null;)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            string scene = SceneManager.GetActiveScene().name;
            var before = Snapshot();
            try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine("  " + (e is TargetInvocationException t ? t.InnerException : e).Message); }
            if (scene != SceneManager.GetActiveScene().name)
            {
                Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
                continue;
            }
            var after = Snapshot();
            foreach (var gone in before.Keys.Except(after.Keys)) Console.WriteLine("  - " + gone);
            foreach (var pair in after)
                if (!before.TryGetValue(pair.Key, out var was) || was != pair.Value) Console.WriteLine($"  {pair.Key}{pair.Value}");
        }
    }

    /// <summary>Runs one command: load, call, key, mouse, wait, pref or show.</summary>
    public static void Run(string[] words)
    {
        switch (words[0])
        {
            case "load":
                SceneManager.LoadScene(words[1]);
                break;
            case "call":
                Call(words[1], words[2], words.Skip(3).ToArray());
                break;
            case "key":
                Input.SetKey(words[1] == "left" ? KeyCode.LeftArrow : KeyCode.RightArrow);
                break;
            case "mouse":
                Input.SetMouse(words[1] != "up", words.Length > 3 ? new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)) : Input.mousePosition);
                break;
            case "wait":
                for (int i = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) / Engine.FrameTime); i > 1; i--) Engine.Frame();
                break;
            case "pref":
                if (words.Length > 2)
                {
                    if (int.TryParse(words[2], out int number)) PlayerPrefs.SetInt(words[1], number);
                    else PlayerPrefs.SetString(words[1], words[2]);
                }
                int stored = PlayerPrefs.GetInt(words[1], int.MinValue);
                Console.WriteLine($"  {words[1]} = {PlayerPrefs.GetString(words[1], null) ?? (stored == int.MinValue ? "(unset)" : stored.ToString())}");
                return;
            case "show":
                Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
                foreach (var pair in Snapshot()) Console.WriteLine($"  {pair.Key}{pair.Value}");
                return;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
        var camera = Camera.main;
        Engine.Frame();
        // A scene loaded at the end of that frame (every scene has its own camera): its first frame runs Start.
        if (Camera.main != camera) Engine.Frame();
    }

    // What a UI button does: the public method on the active component of that type. A GameObject
    // argument names an active object; where one overload takes it and another a string, the object
    // wins when it exists.
    static void Call(string typeName, string methodName, string[] args)
    {
        var target = UnityEngine.Object.FindObjectsOfType<Component>()
            .FirstOrDefault(c => c.GetType().Name == typeName && (!(c is Behaviour b) || b.enabled))
            ?? throw new ArgumentException("no active " + typeName);
        var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.Name == methodName && m.GetParameters().Length == args.Length)
            .OrderBy(m => m.GetParameters().All(p => p.ParameterType != typeof(GameObject) || Active(args[p.Position]) != null) ? 0 : 1)
            .ThenBy(m => m.GetParameters().Any(p => p.ParameterType == typeof(GameObject)) ? 0 : 1);
        var method = methods.FirstOrDefault() ?? throw new ArgumentException($"no {typeName}.{methodName} with {args.Length} arguments");
        object[] values = method.GetParameters().Select(p =>
            p.ParameterType == typeof(GameObject) ? Active(args[p.Position])
            : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[p.Position])
            : Convert.ChangeType(args[p.Position], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        object result = method.Invoke(target, values);
        if (method.ReturnType != typeof(void)) Console.WriteLine("  = " + result);
    }

    static GameObject Active(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    /// <summary>Each active object by its path, with what it shows.</summary>
    public static Dictionary<string, string> Snapshot()
    {
        var shown = new Dictionary<string, string>();
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            string path = t.name;
            for (var p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
            string what = "";
            if (t.GetComponent<Text>() is Text text) what += $" \"{text.text}\"";
            if (t.GetComponent<TMP_Text>() is TMP_Text tmp) what += $" \"{tmp.text}\"";
            if (t.GetComponent<Slider>() is Slider slider) what += $" value {slider.value:F2}";
            if (t.gameObject.tag == "Player" || t.gameObject.tag == "Figure" || t.gameObject.tag == "Star" || t.gameObject.tag == "MainCamera") what += " at " + t.position;
            if (t.GetComponent<Camera>() is Camera camera) what += $" size {camera.orthographicSize:F2}";
            if (t.GetComponent<Image>() is Image image) what += $" clear pixels {image.sprite.texture.GetPixels().Count(c => c.a == 0)}";
            shown.TryAdd(path, what);
        }
        return shown;
    }
}
