// Stand-in for Zenject (a small working replacement written from this project's callers): the binding chain.
using System;
using System.Collections.Generic;

namespace Zenject
{
    /// <summary>
    /// One binding: the contract types it answers, the concrete type it makes (or a given instance),
    /// its scope and its extra constructor arguments. Every chain call returns the same binder.
    /// </summary>
    public class Binder
    {
        internal readonly List<Type> Contracts;
        internal Type Concrete;
        internal object Instance;
        internal bool HasInstance;
        internal bool IsSingle;
        internal object[] Arguments = Array.Empty<object>();

        internal Binder(IEnumerable<Type> contracts, Type concrete)
        {
            Contracts = new List<Type>(contracts);
            Concrete = concrete;
        }

        public Binder To<TImpl>()
        {
            foreach (Type contract in Contracts)
            {
                if (!contract.IsAssignableFrom(typeof(TImpl)))
                    throw new ArgumentException($"[Zenject] {typeof(TImpl).Name} does not derive from {contract.Name}");
            }
            Concrete = typeof(TImpl);
            return this;
        }

        public Binder FromInstance(object instance)
        {
            Instance = instance;
            HasInstance = true;
            Concrete = instance.GetType();
            return this;
        }

        public Binder AsSingle()
        {
            IsSingle = true;
            return this;
        }

        public Binder WithArguments(params object[] arguments)
        {
            Arguments = arguments ?? Array.Empty<object>();
            return this;
        }
    }
}
