// Stand-in for Zenject's DiContainer: bindings (also open generic ones), AsSingle per concrete type, NonLazy,
// factories, constructor injection and [Inject] fields (readonly too), properties and methods, and
// InstantiatePrefab, which injects the clone before its Awake/OnEnable. A child container asks its parent
// for what it does not bind.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    internal struct TypeValuePair
    {
        public readonly Type Type;
        public readonly object Value;

        public TypeValuePair(Type type, object value)
        {
            Type = type;
            Value = value;
        }
    }

    public class DiContainer
    {
        const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        readonly DiContainer _parent;
        readonly List<ConcreteBinder> _bindings = new List<ConcreteBinder>();
        readonly Dictionary<Type, object> _singles = new Dictionary<Type, object>();

        public DiContainer(DiContainer parent = null)
        {
            _parent = parent;
            Bind(typeof(DiContainer)).FromInstance(this);
        }

        public ConcreteBinder Bind(params Type[] contractTypes)
        {
            var binder = new ConcreteBinder(contractTypes, null);
            _bindings.Add(binder);
            return binder;
        }

        public ConcreteBinder BindInterfacesAndSelfTo<T>()
        {
            return Bind(typeof(T).GetInterfaces().Append(typeof(T)).ToArray()).To(typeof(T));
        }

        public ConcreteBinder BindFactory<TParam1, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam1, TContract>
        {
            return Bind(typeof(TFactory));
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), typeof(T));
        }

        public void Inject(object injectable)
        {
            InjectMembers(injectable, new List<TypeValuePair>());
        }

        public GameObject InstantiatePrefab(UnityEngine.Object prefab)
        {
            var source = prefab as GameObject ?? ((Component)prefab).gameObject;
            using (EngineHost.DeferAwake())
            {
                var clone = UnityEngine.Object.Instantiate(source);
                InjectGameObject(clone);
                return clone;
            }
        }

        internal void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                Inject(behaviour);
        }

        // Builds every NonLazy binding (after the installers ran).
        internal void ResolveNonLazy()
        {
            foreach (var binder in _bindings.Where(b => !b.Lazy).ToList())
                Resolve(binder.Contracts[0], binder.Contracts[0]);
        }

        internal object Instantiate(Type type, params TypeValuePair[] extraArgs)
        {
            var extras = extraArgs.ToList();
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null)
                throw new ZenjectException($"No constructor to build '{type}'");
            var args = ctor.GetParameters()
                .Select(p => ResolveMember(p.ParameterType, p.HasDefaultValue, p.DefaultValue, extras, type))
                .ToArray();
            var instance = ctor.Invoke(args);
            InjectMembers(instance, extras);
            return instance;
        }

        void InjectMembers(object instance, List<TypeValuePair> extras)
        {
            var chain = new List<Type>();
            for (var t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(Members).Where(f => f.IsDefined(typeof(InjectAttribute))))
                    field.SetValue(instance, ResolveMember(field.FieldType, false, null, extras, t));
                foreach (var property in t.GetProperties(Members).Where(p => p.IsDefined(typeof(InjectAttribute))))
                    property.SetValue(instance, ResolveMember(property.PropertyType, false, null, extras, t));
            }
            foreach (var t in chain)
                foreach (var method in t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute))))
                    method.Invoke(instance, method.GetParameters()
                        .Select(p => ResolveMember(p.ParameterType, p.HasDefaultValue, p.DefaultValue, extras, t))
                        .ToArray());
        }

        object ResolveMember(Type type, bool hasDefault, object defaultValue, List<TypeValuePair> extras, Type owner)
        {
            var index = extras.FindIndex(e => type.IsAssignableFrom(e.Type));
            if (index >= 0)
            {
                var value = extras[index].Value;
                extras.RemoveAt(index);
                return value;
            }
            if (TryResolve(type, out var resolved))
                return resolved;
            if (hasDefault)
                return defaultValue;
            throw new ZenjectException($"Unable to resolve '{type}' while building '{owner}'");
        }

        object Resolve(Type type, Type owner)
        {
            if (TryResolve(type, out var value))
                return value;
            throw new ZenjectException($"Unable to resolve '{type}' while building '{owner}'");
        }

        bool TryResolve(Type contract, out object value)
        {
            for (var container = this; container != null; container = container._parent)
            {
                foreach (var binder in container._bindings)
                {
                    var concrete = binder.ConcreteFor(contract);
                    if (concrete == null)
                        continue;
                    value = container.Provide(binder, concrete);
                    return true;
                }
            }
            value = null;
            return false;
        }

        // AsSingle shares one instance per concrete type in the container that holds the binding.
        object Provide(ConcreteBinder binder, Type concrete)
        {
            if (binder.HasInstance)
                return binder.Instance;
            if (!binder.Single)
                return Instantiate(concrete);
            if (!_singles.TryGetValue(concrete, out var instance))
            {
                instance = Instantiate(concrete);
                _singles[concrete] = instance;
            }
            return instance;
        }
    }
}
