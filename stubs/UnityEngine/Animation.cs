// Stand-in for the Unity engine: the Animator and the controller data (states, lengths, animation events) it plays.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Controller data: states with their length and their animation events (time in seconds, method name).</summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly Dictionary<int, (string name, float length, (float time, string function)[] events)> m_States =
            new Dictionary<int, (string, float, (float, string)[])>();

        /// <summary>Stand-in only: adds a state, entered by the trigger of the same name.</summary>
        public RuntimeAnimatorController AddState(string state, float length, params (float time, string function)[] events)
        {
            m_States[Animator.StringToHash(state)] = (state, length, events);
            return this;
        }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;
        public Vector3 deltaPosition => Vector3.zero;
        public Quaternion deltaRotation => Quaternion.identity;

        readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        readonly HashSet<int> m_Triggers = new HashSet<int>();
        int m_State;
        float m_StateTime;

        /// <summary>Stand-in only: the name of the state playing, "Idle" when none.</summary>
        public string CurrentStateName => runtimeAnimatorController != null && runtimeAnimatorController.m_States.TryGetValue(m_State, out var s) ? s.name : "Idle";

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void SetTrigger(int id) => m_Triggers.Add(id);
        public void ResetTrigger(int id) => m_Triggers.Remove(id);
        public void SetBool(int id, bool value) => m_Parameters[id] = value;
        public void SetInteger(int id, int value) => m_Parameters[id] = value;
        public bool GetBool(int id) => m_Parameters.TryGetValue(id, out object v) && (bool)v;
        public float GetFloat(int id) => m_Parameters.TryGetValue(id, out object v) ? (float)v : 0f;

        /// <summary>Moves the float toward the value, damped over dampTime.</summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(id);
            m_Parameters[id] = dampTime <= 0f ? value : current + (value - current) * Mathf.Clamp01(deltaTime / dampTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { shortNameHash = m_State };

        /// <summary>
        /// A set trigger enters the state of the same name; the state lasts its length and sends its events by
        /// method name to the MonoBehaviours of this GameObject. Speed 0 freezes it.
        /// </summary>
        internal override void EngineUpdate()
        {
            if (speed == 0f || runtimeAnimatorController == null)
                return;
            var states = runtimeAnimatorController.m_States;
            int trigger = m_Triggers.FirstOrDefault(t => states.ContainsKey(t));
            float previous = m_StateTime;
            if (trigger != 0)
            {
                m_Triggers.Remove(trigger);
                m_State = trigger;
                previous = -1f;
                m_StateTime = 0f;
            }
            if (!states.TryGetValue(m_State, out var state))
                return;
            m_StateTime += Time.deltaTime * speed;
            foreach (var e in state.events.Where(e => e.time > previous && e.time <= m_StateTime))
                SendToBehaviours(e.function);
            if (m_StateTime >= state.length)
                m_State = 0;
            SendToBehaviours("OnAnimatorMove");
        }

        void SendToBehaviours(string method)
        {
            foreach (var mb in GetComponents<MonoBehaviour>())
                Engine.Call(mb, method);
        }
    }
}
