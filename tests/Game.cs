using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helper: a fresh start of the game, built with the Player's own scene and driven with the
/// Player's commands, with its own persistentDataPath and a fixed random seed.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly Commands Commands = new Commands();
    /// <summary>Errors and exceptions the game logged.</summary>
    public readonly List<string> Errors = new List<string>();
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());

    public Game(Action<string> beforeStart = null)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        UnityEngine.Random.InitState(7);
        Directory.CreateDirectory(DataPath);
        Application.persistentDataPath = DataPath;
        beforeStart?.Invoke(DataPath);
        // A fresh program starts with the scripts' static state empty.
        SystemNotificationController.messageQueue.Clear();
        typeof(StoryPhaseTwo).GetProperty(nameof(StoryPhaseTwo.IsActive)).SetValue(null, false);
        Application.logMessageReceived += Log;
        Scene.Build();
        Engine.Step(Commands.FrameTime);
    }

    private void Log(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception) Errors.Add(condition);
    }

    public string Show() => Commands.Run("show");

    /// <summary>Clicks a visible object by name or button label; fails if nothing was clicked.</summary>
    public void Click(string name)
    {
        string output = Commands.Run("click " + name);
        Assert.True(output == "", output);
    }

    public void Wait(float seconds) => Commands.Wait(seconds);

    /// <summary>Clicks the listed line that holds the text, by its number, as with the Player's "click N".</summary>
    public void ClickLine(string text)
    {
        string line = Show().Split('\n').First(l => l.Contains(text));
        Click(line.Substring(0, line.IndexOf('.')));
    }

    /// <summary>Takes a solution through the task list as the player does.</summary>
    public void Decide(string solutionId)
    {
        // The task list slides in after a decision; closed, it opens with its taskbar button.
        if (!Show().Contains("[" + solutionId + "_Button]")) Wait(1.1f);
        if (!Show().Contains("[" + solutionId + "_Button]"))
        {
            Click("Aufgaben");
            Wait(1.1f);
        }
        Click(solutionId + "_Button");
        Click("Yes_Button");
    }

    /// <summary>The start: settings, story, the first second with the loading screen, start screen closed.</summary>
    public static Game Started()
    {
        Game game = new Game();
        game.Wait(1.1f);
        game.Click("StartScreenClose");
        return game;
    }

    public static GameObject Find(string name) => Engine.ActiveObjects().FirstOrDefault(go => go.name == name);

    public static T Get<T>(string name) => Find(name).GetComponent<T>();

    public static T Global<T>() => GameObject.Find("GlobalCode").GetComponent<T>();

    public void Dispose()
    {
        Application.logMessageReceived -= Log;
        Engine.Reset();
        Directory.Delete(DataPath, true);
    }
}
