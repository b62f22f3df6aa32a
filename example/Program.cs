using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays Unity's part: builds the scene, then runs the player on the typed input.
/// Arguments: the download server's address, the persistent data folder.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scene.Build(args.Length > 0 ? args[0] : "http://127.0.0.1:8765/",
            args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "dp-pages"));
        Console.WriteLine("Persistent data: " + Application.persistentDataPath);
        Player.Run(Console.In);
    }
}
