// Stand-in for Zenject (a small working replacement written from this project's callers): the container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// Holds bindings and makes objects: constructor injection, then [Inject] fields, properties and
    /// methods of the type and all its base types. AsSingle keeps one instance per concrete type.
    /// </summary>
    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly List<Binder> m_Bindings = new List<Binder>();
        private readonly Dictionary<Type, object> m_Singles = new Dictionary<Type, object>();
        private readonly HashSet<Type> m_Creating = new HashSet<Type>();

        public DiContainer()
        {
            BindInstance(this);
        }

        public Binder Bind<T>()
        {
            return Add(new Binder(new[] { typeof(T) }, typeof(T)));
        }

        public Binder BindInterfacesTo<T>()
        {
            return Add(new Binder(typeof(T).GetInterfaces(), typeof(T)));
        }

        public Binder BindInterfacesAndSelfTo<T>()
        {
            return Add(new Binder(typeof(T).GetInterfaces().Prepend(typeof(T)), typeof(T)));
        }

        public Binder BindInstance<T>(T instance)
        {
            return Add(new Binder(new[] { typeof(T) }, typeof(T))).FromInstance(instance);
        }

        public Binder BindFactory<TValue, TFactory>() where TFactory : PlaceholderFactory<TValue>
        {
            return Bind<TFactory>().AsSingle();
        }

        public Binder BindFactory<TParam, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam, TValue>
        {
            return Bind<TFactory>().AsSingle();
        }

        private Binder Add(Binder binder)
        {
            m_Bindings.Add(binder);
            return binder;
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public T TryResolve<T>() where T : class
        {
            Binder binder = m_Bindings.FirstOrDefault(b => b.Contracts.Contains(typeof(T)));
            return binder == null ? null : (T)GetInstance(binder);
        }

        private object Resolve(Type type)
        {
            List<Binder> matches = m_Bindings.Where(b => b.Contracts.Contains(type)).ToList();
            // In this stub a Resolve with no matching binding, or with more than one, throws
            // InvalidOperationException, where Zenject throws its own ZenjectException.
            if (matches.Count == 0)
                throw new InvalidOperationException($"[Zenject] Nothing is bound to {type.FullName}");
            if (matches.Count > 1)
                throw new InvalidOperationException($"[Zenject] {matches.Count} bindings match {type.FullName}; Resolve needs one");
            return GetInstance(matches[0]);
        }

        /// <summary>Every instance bound to the contract, each object once, in binding order.</summary>
        internal List<object> ResolveAll(Type type)
        {
            List<object> result = new List<object>();
            foreach (Binder binder in m_Bindings.Where(b => b.Contracts.Contains(type)).ToList())
            {
                object instance = GetInstance(binder);
                if (!result.Any(r => ReferenceEquals(r, instance)))
                    result.Add(instance);
            }
            return result;
        }

        /// <summary>Objects given by BindInstance or FromInstance (they are injected by the SceneContext).</summary>
        internal IEnumerable<object> BoundInstances => m_Bindings.Where(b => b.HasInstance).Select(b => b.Instance).ToList();

        private object GetInstance(Binder binder)
        {
            if (binder.HasInstance)
                return binder.Instance;
            if (!binder.IsSingle)
                return Instantiate(binder.Concrete, binder.Arguments, false);
            if (m_Singles.TryGetValue(binder.Concrete, out object single))
                return single;
            return Instantiate(binder.Concrete, binder.Arguments, true);
        }

        public T Instantiate<T>(IEnumerable<object> extraArgs = null)
        {
            return (T)Instantiate(typeof(T), extraArgs, false);
        }

        private object Instantiate(Type type, IEnumerable<object> extraArgs, bool isSingle)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new InvalidOperationException($"[Zenject] Cannot create abstract type {type.FullName}");
            if (!m_Creating.Add(type))
                throw new InvalidOperationException($"[Zenject] Constructor cycle while creating {type.FullName}");
            try
            {
                List<object> args = extraArgs?.ToList() ?? new List<object>();
                ConstructorInfo[] ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
                if (ctors.Length == 0)
                    ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
                ConstructorInfo ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false))
                    ?? ctors.OrderByDescending(c => c.GetParameters().Length).First();
                object instance = ctor.Invoke(ResolveParameters(ctor, args));
                // A single is stored before its members are injected, so members may point back at it.
                if (isSingle)
                    m_Singles[type] = instance;
                Inject(instance, args);
                return instance;
            }
            finally
            {
                m_Creating.Remove(type);
            }
        }

        public void Inject(object target)
        {
            Inject(target, new List<object>());
        }

        private void Inject(object target, List<object> args)
        {
            List<Type> chain = new List<Type>();
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(Members).Where(f => f.IsDefined(typeof(InjectAttribute), false)))
                    field.SetValue(target, TakeOrResolve(field.FieldType, args));
                foreach (PropertyInfo property in t.GetProperties(Members).Where(p => p.IsDefined(typeof(InjectAttribute), false)))
                    property.GetSetMethod(true)?.Invoke(target, new[] { TakeOrResolve(property.PropertyType, args) });
            }
            foreach (Type t in chain)
            {
                foreach (MethodInfo method in t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute), false)))
                    method.Invoke(target, ResolveParameters(method, args));
            }
        }

        private object[] ResolveParameters(MethodBase method, List<object> args)
        {
            return method.GetParameters().Select(p =>
                !p.HasDefaultValue || args.Any(a => p.ParameterType.IsInstanceOfType(a)) || m_Bindings.Any(b => b.Contracts.Contains(p.ParameterType))
                    ? TakeOrResolve(p.ParameterType, args)
                    : p.DefaultValue).ToArray();
        }

        /// <summary>The first unused extra argument of the type, else the bound instance.</summary>
        private object TakeOrResolve(Type type, List<object> args)
        {
            int index = args.FindIndex(type.IsInstanceOfType);
            if (index < 0)
                return Resolve(type);
            object arg = args[index];
            args.RemoveAt(index);
            return arg;
        }

        public GameObject InstantiatePrefab(Object prefab)
        {
            return InstantiatePrefab(prefab, null);
        }

        /// <summary>Clones the prefab inactive, injects every MonoBehaviour of the clone, then activates it (Awake runs after injection).</summary>
        public GameObject InstantiatePrefab(Object prefab, Transform parent)
        {
            GameObject prefabObject = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (prefabObject == null)
                throw new ArgumentException("[Zenject] InstantiatePrefab needs a GameObject or a Component");
            bool wasActive = prefabObject.activeSelf;
            prefabObject.SetActive(false);
            GameObject clone = parent == null ? Object.Instantiate(prefabObject) : Object.Instantiate(prefabObject, parent);
            prefabObject.SetActive(wasActive);
            foreach (MonoBehaviour behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
                Inject(behaviour);
            clone.SetActive(wasActive);
            return clone;
        }

        public T InstantiatePrefabForComponent<T>(Object prefab)
        {
            return InstantiatePrefabForComponent<T>(prefab, null);
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parent)
        {
            GameObject clone = InstantiatePrefab(prefab, parent);
            T component = clone.GetComponentInChildren<T>(true);
            if (component == null)
                throw new InvalidOperationException($"[Zenject] The prefab {prefab.name} has no {typeof(T).Name}");
            return component;
        }
    }
}
