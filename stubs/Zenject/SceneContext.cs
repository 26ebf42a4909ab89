// Stand-in for Zenject (a small working replacement written from this project's callers): the scene's context.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Must wake before the other scene objects. Awake: runs the installers, injects every scene
    /// MonoBehaviour and bound instance. Start: Initialize.
    /// Update: Tick. OnDestroy: Dispose.
    /// </summary>
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        public DiContainer Container = new DiContainer();

        private List<object> m_Tickables;
        private List<object> m_Disposables;

        private void Awake()
        {
            foreach (MonoInstaller installer in Installers ?? new List<MonoInstaller>())
            {
                if (installer != null)
                    installer.InstallBindingsInto(Container);
            }
            HashSet<object> injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>(true))
            {
                if (injected.Add(behaviour))
                    Container.Inject(behaviour);
            }
            foreach (object instance in Container.BoundInstances)
            {
                if (instance != Container && injected.Add(instance))
                    Container.Inject(instance);
            }
        }

        private void Start()
        {
            List<object> initializables = Container.ResolveAll(typeof(IInitializable));
            m_Tickables = Container.ResolveAll(typeof(ITickable));
            m_Disposables = Container.ResolveAll(typeof(IDisposable));
            foreach (object initializable in initializables)
                ((IInitializable)initializable).Initialize();
        }

        private void Update()
        {
            if (m_Tickables == null)
                return;
            foreach (object tickable in m_Tickables)
                ((ITickable)tickable).Tick();
        }

        private void OnDestroy()
        {
            if (m_Disposables == null)
                return;
            foreach (object disposable in m_Disposables)
                ((IDisposable)disposable).Dispose();
            m_Disposables = null;
        }
    }
}
