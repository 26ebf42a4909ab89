using System;
using UnityEngine;

namespace MaskAttack.Example
{
    /// <summary>
    /// Starts the game: builds the scene, runs its first frames, then reads one command per line from standard input
    /// (see the README). Escape, or the end of input, ends the run.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new SceneHost();
            host.RunFrames(2);
            string line;
            while (host.Running && (line = Console.ReadLine()) != null)
                host.Execute(line);
            Engine.Shutdown();
        }
    }
}
