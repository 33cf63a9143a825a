// Does the engine's part for src/Manager.cs: lays out the table that the scene would hold, attaches
// Manager, runs the frames and reads commands on standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Table
{
    public readonly Engine engine = new();
    public readonly Manager manager;
    public readonly Image[] plates = new Image[5];
    public readonly Image[] forks = new Image[5];
    public readonly Toggle prevention;
    public readonly Text deadlockText;
    public readonly Slider speed;

    public Table()
    {
        var root = new GameObject("Manager");
        prevention = new GameObject("CanDeadlock", root.transform).AddComponent<Toggle>();
        deadlockText = new GameObject("DeadlockText", root.transform).AddComponent<Text>();
        for (int i = 0; i < 5; i++)
        {
            plates[i] = new GameObject("Plate" + i).AddComponent<Image>();
            // Eating reads GetChild(0), so this must stay the plate's first child.
            new GameObject("Eating", plates[i].transform).AddComponent<Image>();
            forks[i] = new GameObject("Fork" + i).AddComponent<Image>();
        }
        speed = new GameObject("SimSpeed").AddComponent<Slider>();
        // The range is set before value because the setter clamps to it; speed commands are also
        // clamped to 0.1..10.
        speed.minValue = 0.1f;
        speed.maxValue = 10f;
        speed.value = 1f;
        // Manager is created before its fields are filled, but engine.Start must come after, so
        // Start already sees plates, forks and SimSpeed.
        manager = root.AddComponent<Manager>();
        // What loading the scene does: fill the [SerializeField] fields.
        foreach (var (field, value) in new (string, object)[] { ("plates", plates), ("forks", forks), ("SimSpeed", speed) })
            typeof(Manager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, value);
        engine.Start(manager);
    }

    public bool Eating(int plate) => plates[plate].transform.GetChild(0).GetComponent<Image>().enabled;

    static readonly (Color color, string name)[] colours =
        { (Color.white, "white"), (Color.red, "red"), (Color.blue, "blue"), (Color.green, "green"), (Color.yellow, "yellow"), (Color.magenta, "magenta") };

    /// <summary>
    /// First throws if a fork has a colour outside this list.
    /// </summary>
    public override string ToString() =>
        "forks " + string.Join(" ", forks.Select(f => colours.First(c => c.color == f.color).name))
        + " | eating" + string.Concat(Enumerable.Range(0, 5).Where(Eating).Select(i => " " + i))
        + (deadlockText.enabled ? " | DEADLOCK" : "");
}

public static class Program
{
    const string usage = "commands: run SECONDS | prevent on|off | speed VALUE | reset | quit";

    public static void Main()
    {
        var table = new Table();
        Console.WriteLine(usage);
        string line, shown = null;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float number = 0;
            // Only two-word lines can be numbered; invariant culture makes "1.5" parse on any
            // locale.
            bool numbered = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            // A missing second word is null, so "quit now" or a bare "prevent" falls to the usage
            // line.
            switch ((words.FirstOrDefault(), words.ElementAtOrDefault(1)))
            {
                case ("quit", null): return;
                case ("run", _) when numbered:
                    // Whole frames until time reaches end: "run 1" is 50 frames of 0.02 s, and
                    // "run 0.01" still runs one.
                    for (float end = table.engine.time + number; table.engine.time < end;)
                    {
                        table.engine.Frame();
                        var now = table.ToString();
                        // shown survives across commands, so a line prints only when the state
                        // changes.
                        if (now != shown) Console.WriteLine($"{table.engine.time,8:F2}s  {shown = now}");
                    }
                    break;
                case ("prevent", "on" or "off"): table.prevention.isOn = words[1] == "on"; break;
                case ("speed", _) when numbered: table.speed.value = number; break;
                case ("reset", null): table.manager.Reset(); break;
                default: Console.WriteLine(usage); break;
            }
        }
    }
}
