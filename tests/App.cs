using System;
using System.Collections.Generic;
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
        Console.SetError(Log);
        Host = new Host(Sandbox, Sent.Add);
        Lines(pLines);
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
        Sent.Clear();
        Host.Line("getCurrentBloxData");
        string data = Sent.Single(m => m.StartsWith("BloxData-")).Substring("BloxData-".Length);
        return data.Trim('[', ']').Split("],[", StringSplitOptions.RemoveEmptyEntries).OrderBy(v => v).ToList();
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
        if (Directory.Exists(Sandbox))
        {
            Directory.Delete(Sandbox, true);
        }
    }
}
