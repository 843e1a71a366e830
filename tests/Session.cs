using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the player starts it, in this process: fresh game and engine state (as a new process has), the
/// player's scenes, and the player's typed commands. Output (logs and what `show` prints) is kept.
/// </summary>
public sealed class Session : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    public readonly string DataPath;

    public Session(string dataPath = null, bool development = false)
    {
        // A new process starts with the game's static state zeroed: StateManager, EventsManager, AudioManager.
        foreach (Type type in typeof(StateManager).Assembly.GetTypes())
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly && !type.ContainsGenericParameters) field.SetValue(null, null);
        Engine.Reset();
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Engine.DataPath = DataPath;
        Engine.DevelopmentBuild = development;
        Console.SetOut(output);
        Scenes.Register();
        Engine.LoadScene("Loading");
    }

    /// <summary>Carries out typed commands; returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands) Program.Command(command);
        return output.ToString().Substring(start);
    }

    /// <summary>Quits as the player does at the end of input, and starts again on the same save folder.</summary>
    public Session Restart()
    {
        Application.Quit();
        Dispose();
        return new Session(DataPath);
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

    public void Dispose() => Console.SetOut(console);
}
