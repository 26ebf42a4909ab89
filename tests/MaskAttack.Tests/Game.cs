using System;
using System.IO;
using System.Linq;
using MaskAttack.Core;
using MaskAttack.Example;
using UnityEngine;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MaskAttack.Tests
{
    /// <summary>Starts the game as the scene host does, on a fresh engine, and drives it with the host's commands.</summary>
    public class Game
    {
        public SceneHost Host { get; }

        /// <param name="beforeStart">Runs on the fresh engine before the scene is built (saved settings, say).</param>
        public Game(Action beforeStart = null)
        {
            Engine.Reset();
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), $"maskattack-{Guid.NewGuid()}.playerprefs");
            beforeStart?.Invoke();
            Host = new SceneHost();
            Host.RunFrames(2);
        }

        public Game Do(params string[] commands)
        {
            foreach (string command in commands)
                Host.Execute(command);
            return this;
        }

        public T Service<T>() => UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();

        public string Screen => Host.Tab.CurrentScreen?.GetType().Name;

        public static T Find<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);

        public static Character Player(int id) => Find<Character>($"LocalPlayer_P{id}");

        /// <summary>The mask a character shows: the active one of its model's worn masks.</summary>
        public static string Mask(Character character) =>
            character.GetComponentsInChildren<Transform>().First(t => t.name.StartsWith("Mask_")).name.Substring(5);

        public static string Anim(Character character) => character.GetComponentInChildren<Animator>().CurrentStateName;

        /// <summary>A keyboard (P0) and a gamepad (P1) join, both ready up; the match starts.</summary>
        public Game StartMatch() => Do("plug keyboard", "plug gamepad", "press Keyboard enter", "press Gamepad buttonSouth",
            "click OnLocalButtonEvent", "click p1 OnReadyEventButton", "click p2 OnReadyEventButton");

        /// <summary>P0 walks right until P1 is within punch reach, and the shared cooldown has passed.</summary>
        public Game FaceOff() => StartMatch().Do("hold Keyboard d", "wait 30", "release Keyboard d", "wait 100");

        public static string Output(Action run)
        {
            TextWriter previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try { run(); }
            finally { Console.SetOut(previous); }
            return writer.ToString();
        }
    }
}
