using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// the scenes run one at a time: the engine stand-in keeps one scene, as Unity does
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the program started by the host in a sandbox of its own; what it sends, and what it logs, are kept
public class App : IDisposable
{
    public readonly List<string> Sent = new List<string>();
    public readonly StringWriter Log = new StringWriter();
    public readonly string Sandbox = Path.Combine(Path.GetTempPath(), "blox-test-" + Guid.NewGuid().ToString("N"));
    public readonly Host Host;
    private readonly TextWriter _error = Console.Error;

    public App(params string[] pLines)
    {
        // errors go to Log so tests can look for exceptions in it; Dispose puts the earlier writer
        // back
        Console.SetError(Log);
        Host = new Host(Sandbox, Sent.Add);
        Lines(pLines);
    }

    // "x y" on the screen over a world point, as the touch lines take it
    public static string At(Vector3 pWorld)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(pWorld);
        // the invariant culture keeps the decimal point a dot whatever the machine's locale
        return screen.x.ToString(CultureInfo.InvariantCulture) + " " + screen.y.ToString(CultureInfo.InvariantCulture);
    }

    // a tap over a world point, and the time for a tap that waits for a second one
    public void Tap(Vector3 pWorld)
    {
        Lines("@down " + At(pWorld), "@up", "@wait 0.5");
    }

    public void Lines(params string[] pLines)
    {
        foreach (string line in pLines)
        {
            Host.Line(line);
        }
    }

    // the voxels that getCurrentBloxData answers, "x,y,z,RRGGBB,landlocked" each
    public List<string> Voxels()
    {
        // cleared first so Single sees only this answer, and fails if none or two come
        Sent.Clear();
        Host.Line("getCurrentBloxData");
        string data = Sent.Single(m => m.StartsWith("BloxData-")).Substring("BloxData-".Length);
        // "[[a],[b]]" splits to "a" and "b"; the ordinal sort lets lists compare equal whatever
        // order the voxels come in
        return data.Trim('[', ']').Split("],[", StringSplitOptions.RemoveEmptyEntries).OrderBy(v => v, StringComparer.Ordinal).ToList();
    }

    public static void Near(Vector3 pExpected, Vector3 pActual)
    {
        Assert.True(Vector3.Distance(pExpected, pActual) < 1e-3f, "expected " + pExpected + ", got " + pActual);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    public void Dispose()
    {
        Console.SetError(_error);
        // each App has its own sandbox, so removing it whole touches no other test
        if (Directory.Exists(Sandbox))
        {
            Directory.Delete(Sandbox, true);
        }
    }
}
