using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads SampleScene as the start builds it and drives it as the start does: frames, keys, held
/// axes, clicks and the pointer. Debug.Log lines are caught for the asserts.
/// </summary>
public abstract class Play : IDisposable
{
    private readonly TextWriter _console = Console.Out;
    private readonly StringWriter _log = new StringWriter();

    protected Play()
    {
        Console.SetOut(_log);
        Scenes.Register();
        Engine.Axes(0f, 0f);
        Engine.LoadScene(Scenes.Sample);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
    }

    protected int Logged(string line) => Regex.Matches(_log.ToString(), Regex.Escape(line)).Count;

    /// <summary>The object at a path of names, such as "Door/Hint", active or not; null once destroyed.</summary>
    protected static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        GameObject found = Engine.Objects.FirstOrDefault(o => o.name == names[0]);
        foreach (string name in names.Skip(1))
        {
            found = found.transform.GetComponentsInChildren<Transform>(true).First(t => t.name == name && t.parent == found.transform).gameObject;
        }

        return found;
    }

    protected static bool Shown(string path) => Find(path)?.activeInHierarchy == true;

    protected static T Get<T>(string path) => Find(path).GetComponent<T>();

    protected static object Field<T>(string path, string field) => Engine.Get(Get<T>(path), field);

    protected static Vector3 At(string path) => Find(path).transform.position;

    /// <summary>Holds each raw axis towards the point until the player can stop on it, then lets go.</summary>
    protected static void WalkTo(float x, float y)
    {
        Walk(0, x);
        Walk(1, y);
    }

    private static void Walk(int axis, float target)
    {
        for (float left = Delta(axis, target), frame = 0; Math.Abs(left) > 0.55f && frame < 500; left = Delta(axis, target), frame++)
        {
            float direction = Math.Sign(left);
            Engine.Axes(axis == 0 ? direction : 0f, axis == 1 ? direction : 0f);
            Engine.Frame();
        }

        Engine.Axes(0f, 0f);
        Engine.Run(0.3f);
    }

    private static float Delta(int axis, float target)
    {
        Vector3 position = At("Player");
        return target - (axis == 0 ? position.x : position.y);
    }

    /// <summary>Runs frames until the condition holds, for at most the given game time.</summary>
    protected static void RunUntil(Func<bool> condition, float seconds)
    {
        for (int frame = 0; frame < seconds * 50 && !condition(); frame++)
        {
            Engine.Frame();
        }

        Assert.True(condition());
    }
}
