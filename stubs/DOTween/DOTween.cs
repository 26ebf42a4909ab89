// Stand-in for DOTween (DG.Tweening): the static entry point and the hidden updater (a small working replacement written from this project's callers).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Keeps the live top-level tweens and advances them by Time.deltaTime from the Update of a
    /// hidden MonoBehaviour made on first use. A new tween starts on the next update.
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static DOTweenRunner s_Runner;
        private static bool s_HadRunner;

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Register(sequence);
            return sequence;
        }

        /// <summary>
        /// Kills every live tween whose id or target equals idOrTarget; with complete each first
        /// jumps to its end. Returns how many were killed.
        /// </summary>
        public static int Kill(object idOrTarget, bool complete = false)
        {
            if (idOrTarget == null)
                return 0;
            int count = 0;
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (tween.killed || tween.parent != null)
                    continue;
                if (Equals(idOrTarget, tween.id) || Equals(idOrTarget, tween.target))
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static void Register(Tween tween)
        {
            EnsureRunner();
            s_Tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            s_Tweens.Remove(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (tween.killed || tween.parent != null)
                    continue;
                tween.Goto(tween.position + deltaTime);
                if (!tween.killed && tween.completed)
                    tween.Die();
            }
        }

        private static void EnsureRunner()
        {
            if (s_Runner != null)
                return;
            if (s_HadRunner)
            {
                // The scene was cleared (Engine.Reset): the tweens of the old scene are dropped.
                s_Tweens.Clear();
            }
            s_Runner = new GameObject("[DOTween]").AddComponent<DOTweenRunner>();
            s_HadRunner = true;
        }
    }

    /// <summary>The hidden component whose Update drives every tween.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
