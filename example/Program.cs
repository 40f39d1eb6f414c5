using System;
using System.IO;
using System.Threading;
using UnityEngine;

// Plays Unity's part: sets the data folders, loads the first scene (the Main object), runs the frames, then quits.
static class Program
{
    static void Main(string[] args)
    {
        Application.dataPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../Assets"));
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "BelmeRio");
        new GameObject("Main").AddComponent<BelmeRio.Main>();

        float seconds = args.Length > 0 ? float.Parse(args[0]) : 3f;
        for (int frame = 0; frame < seconds * 30; frame++)
        {
            Player.Step(1f / 30);
            Thread.Sleep(33);
        }
        Player.Quit();
    }
}
