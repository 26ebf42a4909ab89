/*
 * Zenject installer that binds nothing; InstallBindings is empty.
 */
using Zenject;
using UnityEngine;

namespace ProjectTemplate
{
    public class BaseInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            
        }
    }
}
