using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from a new game as the example host joins it: the engine and PlayerPrefs cleared,
/// the host's prefabs and scenes, MainMenu loaded, one game server stand-in on 127.0.0.1 for all.
/// </summary>
public static class Game
{
    public static readonly GameServer server = new GameServer();

    public static void Start()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        // Prefs keeps what it has read in private static fields: set them back to "not read yet".
        foreach (var f in typeof(Prefs).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            f.SetValue(null, f.FieldType == typeof(string) ? (f.Name == "afCostModel" ? "" : "-1") : f.FieldType == typeof(int) ? -1 : (object)-1L);
        AppsFlyer.events.Clear();
        Scenes.Start(server);
    }

    /// <summary>One command of the example host, such as "call DataDisplay ClickPlay" or "wait 1".</summary>
    public static void Run(string command) => Program.Run(command.Split(' '));

    /// <summary>Loads the level through LevelLoader and plays it to the win.</summary>
    public static void Win(string level)
    {
        Run("call LevelLoader LoadLevel " + level);
        foreach (var c in new[] { "key left", "wait 1", "key right", "wait 2.5" }) Run(c);
    }

    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>The active object at that path, or null.</summary>
    public static GameObject Active(string path)
    {
        string[] parts = path.Split('/', 2);
        foreach (var t in Object.FindObjectsOfType<Transform>())
            if (t.name == parts[0] && t.parent == null)
            {
                var found = parts.Length == 1 ? t : t.Find(parts[1]);
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
        return null;
    }
}
