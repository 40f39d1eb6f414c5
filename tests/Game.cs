using System;
using System.Collections.Generic;
using System.IO;
using BelmeRio;
using LuaInterface;
using UnityEngine;
using Xunit;

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<Game>
{
}

/// <summary>
/// One world for the whole run: started as the start starts it (the Main object), quit after the last test.
/// </summary>
public class Game : IDisposable
{
    public static readonly List<string> Log = new List<string>();

    public Game()
    {
        Application.logMessageReceived += (text, stackTrace, type) => { lock (Log) Log.Add(text); };
        Application.dataPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example/Assets"));
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "BelmeRio.Tests");
        new GameObject("Main").AddComponent<Main>();
        Frames(1);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Player.Step(1f / 30);
    }

    public static LuaManager Lua
    {
        get { return AppFacade.Instance.GetManager<LuaManager>("LuaManager"); }
    }

    /// <summary>Runs a Lua chunk with the given arguments (as ...) and returns its results.</summary>
    public static object[] Run(string chunk, params object[] args)
    {
        return ((LuaFunction)Lua.CallFunction("load", chunk)[0]).Call(args);
    }

    public void Dispose()
    {
        Player.Quit();
    }
}
