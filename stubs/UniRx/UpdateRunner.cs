// Stand-in for UniRx: the hidden MonoBehaviour whose Update drives Observable.EveryUpdate (a small working replacement written from this project's callers).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    internal sealed class UpdateRunner : MonoBehaviour
    {
        private static UpdateRunner s_Runner;
        private static bool s_HadRunner;
        private static readonly List<Action> s_Ticks = new List<Action>();

        /// <summary>Calls tick from every Update until the returned handle is disposed.</summary>
        public static IDisposable Add(Action tick)
        {
            EnsureRunner();
            s_Ticks.Add(tick);
            return new Removal(tick);
        }

        private static void EnsureRunner()
        {
            if (s_Runner != null)
                return;
            if (s_HadRunner)
            {
                // The scene was cleared (Engine.Reset): the subscribers of the old scene are dropped.
                s_Ticks.Clear();
            }
            s_Runner = new GameObject("[UniRx]").AddComponent<UpdateRunner>();
            s_HadRunner = true;
        }

        private void Update()
        {
            if (this != s_Runner)
                return;
            foreach (Action tick in s_Ticks.ToArray())
            {
                // A tick earlier in this frame may have removed it.
                if (s_Ticks.Contains(tick))
                    tick();
            }
        }

        private sealed class Removal : IDisposable
        {
            private Action m_Tick;

            public Removal(Action tick)
            {
                m_Tick = tick;
            }

            public void Dispose()
            {
                if (m_Tick == null)
                    return;
                s_Ticks.Remove(m_Tick);
                m_Tick = null;
            }
        }
    }
}
