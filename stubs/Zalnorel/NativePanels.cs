// Stand-in for the operating system's file panel: the path is a line of the player's input.
using System;
using System.IO;
using UnityEngine;

namespace Zalnorel.Tools
{
    public static class NativePanels
    {
        /// <summary>The full path typed, or "" for an empty or missing line (cancel).</summary>
        public static string OpenFileDialog(string[] extensions)
        {
            Console.WriteLine("Open file (" + string.Join(", ", extensions) + "):");
            var line = Player.In.ReadLine()?.Trim();
            return string.IsNullOrEmpty(line) ? "" : Path.GetFullPath(line);
        }
    }
}
