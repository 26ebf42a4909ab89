// Stand-in for Zenject (a small working replacement written from this project's callers): [Inject], IInitializable, ITickable.
using System;

namespace Zenject
{
    /// <summary>Marks a field, property, method or constructor that the container fills.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
    }

    /// <summary>Called once by the SceneContext in its Start.</summary>
    public interface IInitializable
    {
        void Initialize();
    }

    /// <summary>Called every frame by the SceneContext in its Update.</summary>
    public interface ITickable
    {
        void Tick();
    }
}
