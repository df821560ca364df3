using System;
using System.IO;
using UnityEngine;

/// <summary>One game folder a test run, booted once through the start's own boot scene.</summary>
public static class TestGame
{
    static string folder;

    public static string Folder
    {
        get
        {
            if (folder == null)
            {
                folder = Path.Combine(Path.GetTempPath(), "tfu-tests-" + Guid.NewGuid().ToString("N"));
                Program.Boot(folder);
                EngineHost.RunUntil(() => false, 0.5);
            }
            return folder;
        }
    }

    public static string Read(string name)
    {
        string path = Path.Combine(Folder, name);
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }
}
