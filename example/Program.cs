/*
 * Runs the game's scripts from a console. It registers the scenes, loads the menu and runs one
 * frame, then reads one command per line from standard input until input ends or Engine.quit is
 * set. A command either advances time in frames paced to the wall clock, or reaches into the live
 * scene by reflection: Find resolves a name to components, Press calls a public method with
 * converted arguments, and Get walks a dotted member path whose result Show prints. An exception
 * from a command is printed, and the loop goes on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: does the host's part for the game's scripts. It builds the scenes, runs the engine stand-in's frames
// in real time and reads one command a line from standard input (see README).
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        Engine.Frame();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            // Method.Invoke wraps the called method's exception in an outer one, so the inner
            // message is printed when there is one.
            try { Execute(line.Trim()); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }
    }

    static void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // Empty entries are dropped, so extra spaces do no harm. A command missing its argument
        // throws, and Main reports it. The named commands are checked first; any other first word
        // with a dot is a call, e.g. "X.Y 1 2" calls a two-parameter Y on the first X found.
        if (words[0] == "wait") Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
        else if (words[0] == "send") Engine.SendToAll(words[1], true);
        else if (words[0] == "get") Console.WriteLine(words[1] + " = " + Show(Get(words[1])));
        else if (words[0] == "show") ShowScreen();
        else if (words[0].Contains('.')) Press(words[0], words.Skip(1).ToArray());
        else Console.WriteLine("error: unknown command: " + line);
    }

    static void Wait(float seconds)
    {
        var clock = Stopwatch.StartNew();
        // Runs round(seconds / frameTime) frames. After frame i it sleeps until i frame times have
        // passed on the clock, so with 0.02 s frames, wait 1 runs 50 frames in about a second, and
        // late frames get no sleep and catch up.
        for (int i = 1; i <= Math.Round(seconds / Engine.frameTime) && !Engine.quit; i++)
        {
            Engine.Frame();
            int ahead = (int)(i * Engine.frameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }

    // The scene's components of that type, else the components of the object of that name.
    static Component[] Find(string name)
    {
        // Type names are tried first, so a type name wins over an object of the same name.
        Component[] all = Engine.Objects.SelectMany(Own).ToArray();
        Component[] found = all.Where(c => c.GetType().Name == name).ToArray();
        return found.Length > 0 ? found : all.Where(c => c.name == name).ToArray();
    }

    /// <summary>
    /// GetComponentsInChildren also returns components of descendants; the filter keeps only those
    /// on o itself.
    /// </summary>
    static IEnumerable<Component> Own(GameObject o) => o.GetComponentsInChildren<Component>().Where(c => c.gameObject == o);

    static void Press(string call, string[] args)
    {
        int dot = call.LastIndexOf('.');
        string name = call.Substring(dot + 1);
        // Takes the first component with a public method of that name and as many parameters as
        // there are arguments; overloads with the same count are not told apart by type.
        var (target, method) = Find(call.Substring(0, dot))
            .Select(c => (c, c.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)))
            .FirstOrDefault(p => p.Item2 != null);
        if (method == null) throw new Exception("nothing to press: " + call);
        method.Invoke(target, method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
    }

    static object Convert(string arg, Type type)
    {
        // Component parameters are looked up by object name among scene components of a fitting
        // type; First throws when none fits.
        if (typeof(Component).IsAssignableFrom(type))
            return Engine.Objects.SelectMany(Own).First(c => c.name == arg && type.IsInstanceOfType(c));
        if (type.IsEnum) return Enum.Parse(type, arg);
        // Invariant culture makes "0.5" parse the same whatever the system locale.
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    static object Get(string path)
    {
        string[] parts = path.Split('.');
        object value = Find(parts[0]).FirstOrDefault() ?? throw new Exception("no " + parts[0] + " in the scene");
        foreach (string member in parts.Skip(1))
        {
            Type t = value.GetType();
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // Each segment tries a field, then a property (public or not, static or instance),
            // then a numeric index into an IList, as in "MapController.checkpoints.0". If none
            // matches, the value becomes null.
            value = t.GetField(member, all)?.GetValue(value) ?? t.GetProperty(member, all)?.GetValue(value)
                ?? (value is IList list && int.TryParse(member, out int i) ? list[i] : null);
        }
        return value;
    }

    /// <summary>
    /// Strings print whole even though they are enumerable. Other collections print recursively,
    /// e.g. an int[] of 1 and 2 as [1, 2].
    /// </summary>
    static string Show(object value) =>
        value is string || !(value is IEnumerable items) ? value?.ToString() ?? "null" : "[" + string.Join(", ", items.Cast<object>().Select(Show)) + "]";

    static void ShowScreen()
    {
        Console.WriteLine("scene: " + Engine.sceneName);
        // Only active objects whose TextMeshPro text is non-empty are listed, with line breaks
        // turned into spaces so each entry fits on one line.
        foreach (TextMeshPro text in Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<TextMeshPro>()).Where(t => t != null && t.text != ""))
            Console.WriteLine(text.name + ": " + text.text.Replace(Environment.NewLine, " "));
        foreach (string label in GUI.labels) Console.WriteLine("label: " + label);
    }
}
