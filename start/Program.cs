// The start: runs the frame loop of the scene that MainScene builds and takes a player's commands,
// one a line on standard input; after each it prints what changed on screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public static class Start
{
    public static void Main(string[] args)
    {
        // Both the thread default and the current culture are invariant, so "slide 0.5" and "wait
        // 1.5" parse the same way on any machine, including on threads started later.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The argument "samples" anywhere on the command line builds the save library's sample
        // scene instead of the game.
        if (args.Contains("samples")) MainScene.BuildSamples(); else MainScene.Build();
        var screen = new Screen();
        // This first pass only records the starting state, and its lines are dropped, so the Print
        // after Idle shows just what start-up requests changed.
        screen.Changes();
        Idle();
        screen.Print();
        var input = new BlockingCollection<string>();
        // Console.ReadLine blocks, so a background thread feeds the queue; end of input completes
        // it, and that ends the loop below.
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) input.Add(l); input.CompleteAdding(); }) { IsBackground = true }.Start();
        var clock = Stopwatch.StartNew();
        while (!Engine.QuitRequested && !input.IsCompleted)
        {
            // Waits at most 50 ms for a command; when none comes, one frame runs with the real
            // time since the last pass.
            if (input.TryTake(out var line, 50))
            {
                Console.WriteLine("> " + line);
                if (line.Trim() == "quit") break;
                Command(line);
                Idle();
            }
            else Engine.Frame((float)clock.Elapsed.TotalSeconds);
            // The clock restarts after either branch, so the next frame's delta leaves out time
            // already spent in a command's Idle frames.
            clock.Restart();
            // Printing is held back while requests are pending, so a half-loaded screen is never
            // reported.
            if (HTTPManager.RequestsUnderWay == 0) screen.Print();
        }
        screen.Print();
    }

    /// <summary>Runs frames until no request is under way (at most 20 s).</summary>
    public static void Idle()
    {
        var clock = Stopwatch.StartNew();
        // quiet counts frames in a row with no request pending: five such frames end the loop, and
        // any pending request resets the count; 20 s of wall time ends it regardless.
        for (int quiet = 0; quiet < 5 && clock.ElapsedMilliseconds < 20000 && !Engine.QuitRequested;)
        {
            Engine.Frame(0.02f);
            if (HTTPManager.RequestsUnderWay > 0) { quiet = 0; Thread.Sleep(2); } else quiet++;
        }
    }

    /// <summary>
    /// Accepts "name" or "parent/name"; objects active in the hierarchy sort first, so a shown
    /// object wins over a hidden one with the same name.
    /// </summary>
    static GameObject Find(string name) =>
        Engine.SceneObjects.Where(g => g.name == name || g.transform.parent && g.transform.parent.name + "/" + g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault()
        ?? throw new ArgumentException("no object named " + name);

    /// <summary>Runs one player command (see README).</summary>
    public static void Command(string line)
    {
        // At most three parts: the verb, the target and the untouched rest, e.g. "type t_name Big
        // City" gives t_name and "Big City".
        var w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w[0])
            {
                case "click": Find(w[1]).GetComponent<Button>().onClick.Invoke(); break;
                case "type":
                    var field = Find(w[1]).GetComponent<InputField>();
                    field.text = w.Length > 2 ? w[2] : "";
                    field.onEndEdit.Invoke(field.text);
                    break;
                case "slide": Find(w[1]).GetComponent<Slider>().value = float.Parse(w[2]); break;
                case "wait":
                    // "wait 0.25" runs frames of 0.1, 0.1 and about 0.05 seconds.
                    for (float t = float.Parse(w[1]); t > 0; t -= 0.1f) Engine.Frame(Math.Min(0.1f, t));
                    break;
                default:
                    // One argument takes the rest of the line; a method of several parameters takes one word each.
                    var a = w.Length > 2 ? w[2].Split(' ') : new string[0];
                    // A row of MainScene.Rows is made from its prefab first (its panel is not in the game).
                    var made = MainScene.Rows.TryGetValue(w[0], out var row) ? UnityEngine.Object.Instantiate(row) : null;
                    // The first component with a public method of that name taking one parameter
                    // or a.Length parameters wins, e.g. "Init 5 2" fits Init(string) with "5 2" or
                    // Init(int, int); no match makes First throw, which is printed below.
                    var target = (made ?? Find(w[0])).GetComponents<MonoBehaviour>()
                        .Select(b => (b, m: b.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == w[1] && m.GetParameters().Length is var n && (n == Math.Min(a.Length, 1) || n == a.Length))))
                        .First(x => x.m != null);
                    var ps = target.m.GetParameters();
                    target.m.Invoke(target.b, ps.Length == 1 ? new[] { Argument(w[2], ps[0].ParameterType) } : ps.Select((p, i) => Argument(a[i], p.ParameterType)).ToArray());
                    if (made != null) Console.WriteLine("  made " + made.name);
                    break;
            }
        }
        catch (Exception e)
        {
            // Invoke wraps exceptions thrown by the called method, so the inner one is printed.
            e = e is TargetInvocationException t ? t.InnerException : e;
            Console.WriteLine($"[exception] {e.GetType().Name}: {e.Message}");
        }
    }

    /// <summary>
    /// Strings pass unchanged, GameObjects and components are looked up by name, primitives are
    /// parsed with the invariant culture, and anything else is read as JSON such as {"x":1}.
    /// </summary>
    static object Argument(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type == typeof(GameObject)) return Find(text);
        if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type);
        if (type.IsPrimitive) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        return JsonConvert.DeserializeObject(text, type);
    }
}

/// <summary>What the player sees: each object's shown state, text and button state, and what changed.</summary>
public class Screen
{
    Dictionary<GameObject, (bool self, string text, bool? interactable, Vector3 position)> seen = new Dictionary<GameObject, (bool, string, bool?, Vector3)>();

    public List<string> Changes()
    {
        var lines = new List<string>();
        // The HTTP library's delegator object is left out, so it is never reported.
        foreach (var g in Engine.SceneObjects.Where(g => g.name != "HTTP Update Delegator"))
        {
            var known = seen.TryGetValue(g, out var was);
            // A label hidden in the hierarchy keeps its last seen text, so its change is reported
            // once it shows again.
            var now = (g.activeSelf, g.activeInHierarchy ? g.GetComponent<Text>()?.text : was.text, g.GetComponent<Button>()?.interactable, g.transform.localPosition);
            var name = g.transform.parent ? g.transform.parent.name + "/" + g.name : g.name;
            // A new object is reported only when it starts hidden; a known object is reported
            // whenever activeSelf flips.
            if (known ? now.activeSelf != was.self : !now.activeSelf) lines.Add($"  {name} {(now.activeSelf ? "shown" : "hidden")}");
            if ((now.Item2 ?? "") != (was.text ?? "") && g.activeInHierarchy) lines.Add($"  {name}: {now.Item2}");
            // Button state and position are compared only for known objects, so first sightings
            // add no lines.
            if (known && now.Item3 != was.interactable) lines.Add($"  {name} {(now.Item3 == true ? "enabled" : "disabled")}");
            if (known && !now.Item4.Equals(was.position)) lines.Add($"  {name} moved to {now.Item4}");
            seen[g] = now;
        }
        return lines;
    }

    public void Print() { foreach (var l in Changes()) Console.WriteLine(l); }
}
