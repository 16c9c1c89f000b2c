using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the program as a player would: the example's scenes, the engine stand-in's frames.
public static class Play
{
    // A new install: an empty data folder, then the program starts.
    public static void NewInstall(string gpu = "")
    {
        // A fresh folder for each install keeps one test's data out of another's. The environment
        // variables and statics are process-wide, which is why test parallelization is off.
        string dir = Path.Combine(Path.GetTempPath(), "zombiecar-tests", Guid.NewGuid().ToString());
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        Environment.SetEnvironmentVariable("UNITY_GRAPHICS_DEVICE_NAME", gpu);
        Start();
    }

    /// <summary>
    /// Snapshot of every static field as the program first starts, taken only once per process.
    /// </summary>
    static Dictionary<FieldInfo, object> initial;

    // The program stops and starts again on the same data folder: every static value as at a new start.
    public static void Start(string scene = "Menu")
    {
        // Open generic types have no static fields to read, so only the closed
        // Singleton<GameController> is added.
        Type[] types = new[] { typeof(GameObject).Assembly, typeof(GameController).Assembly, typeof(Scenes).Assembly }
            .SelectMany(a => a.GetTypes()).Append(typeof(Singleton<GameController>)).Where(t => !t.ContainsGenericParameters).ToArray();
        if (initial == null)
        {
            // Static constructors run before the snapshot, so it holds initializer values rather
            // than defaults.
            foreach (Type t in types) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            // Constants are skipped because they cannot be set.
            initial = types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral).ToDictionary(f => f, f => Copy(f.GetValue(null)));
        }
        foreach (var (field, value) in initial)
        {
            object now = field.GetValue(null);
            // Lists and dictionaries are refilled in place, so references to them held elsewhere
            // see the reset. Arrays are replaced with a clone. Other readonly fields are left as
            // they are.
            if (now is IList list && !(now is Array))
            {
                list.Clear();
                foreach (object item in (IList)value) list.Add(item);
            }
            else if (now is IDictionary dictionary)
            {
                dictionary.Clear();
                foreach (DictionaryEntry entry in (IDictionary)value) dictionary.Add(entry.Key, entry.Value);
            }
            else if (!field.IsInitOnly) field.SetValue(null, Copy(value));
        }
        // A new GameProperties replaces the singleton, so no instance state carries over from the
        // last start.
        typeof(GameProperties).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic)
            .SetValue(null, Activator.CreateInstance(typeof(GameProperties), true));
        Scenes.Register();
        SceneManager.LoadScene(scene);
        // One frame lets the loaded scene set itself up before the caller reads it.
        Engine.Frame();
    }

    /// <summary>
    /// Shallow copies: the items are shared, so a jagged array's inner arrays are the same objects
    /// in the snapshot and in the live field.
    /// </summary>
    static object Copy(object value) => value is Array a ? a.Clone()
        : value is IList list ? new ArrayList(list)
        : value is IDictionary d ? new Hashtable(d) : value;

    // A player who has seen the intro and done the tutorial.
    public static void Returning(int money = 50)
    {
        NewInstall();
        // The prefs are written into the new install and then read by the second start.
        foreach (string key in new[] { "tutorialStep1", "tutorialStep2", "tutorialStep3" }) PlayerPrefsX.SetBool(key, true);
        PlayerPrefsX.SetBool("showIntro", false);
        PlayerPrefs.SetInt("playerMoney", money);
        Start();
        // 1.5 s lets the opening fade end.
        Run(1.5f);
    }

    public static void Run(float seconds) => Engine.RunSeconds(seconds);

    /// <summary>
    /// Takes the first match across all objects and throws if there is none.
    /// </summary>
    public static T Get<T>() => Engine.Objects.SelectMany(o => o.GetComponentsInChildren<T>()).First();

    public static GameObject Find(string name) => Engine.Objects.First(o => o.name == name);

    public static T Find<T>(string name) => Find(name).GetComponent<T>();

    // Starts the level scene of the current stage from the garage.
    public static CarControll Level()
    {
        // 0.2 s is enough for the level scene to load and its car to exist.
        Get<MenuUIController>().LoadGame();
        Run(0.2f);
        return Get<LevelController>().carController;
    }

    // Drives with gas held until the given time has passed.
    public static void Drive(float seconds)
    {
        Get<LevelUIController>().AddGas();
        Run(seconds);
    }

    public static string Text(string name) => Find<TMPro.TextMeshPro>(name).text;

    public static void NoErrors() => Assert.Empty(Engine.exceptions);
}
