// Stand-in for Zenject (a small working replacement written from this project's callers): installers.
using UnityEngine;

namespace Zenject
{
    /// <summary>A scene component whose InstallBindings the SceneContext runs with its container.</summary>
    public class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        internal void InstallBindingsInto(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }

        public virtual void InstallBindings()
        {
        }
    }
}
