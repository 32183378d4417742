// Stand-in for Zenject's binding fluent interface (ConcreteIdBinder..., ScopeConcreteIdArgConditionCopyNonLazyBinder):
// one binder records the contracts, the concrete type (or instance), the scope and NonLazy.
using System;
using System.Linq;

namespace Zenject
{
    public class ConcreteBinder
    {
        internal readonly Type[] Contracts;
        internal Type Concrete;
        internal bool Single;
        internal bool Lazy = true;
        internal bool HasInstance;
        internal object Instance;

        internal ConcreteBinder(Type[] contracts, Type concrete)
        {
            Contracts = contracts;
            Concrete = concrete;
        }

        public ConcreteBinder To(params Type[] concreteTypes)
        {
            Concrete = concreteTypes.Single();
            return this;
        }

        public ConcreteBinder FromInstance(object instance)
        {
            HasInstance = true;
            Instance = instance;
            return this;
        }

        public ConcreteBinder AsSingle()
        {
            Single = true;
            return this;
        }

        public ConcreteBinder NonLazy()
        {
            Lazy = false;
            return this;
        }

        // The concrete type that answers a request for `contract`, or null if this binding does not match.
        // Open generic bindings close their concrete type over the requested type's arguments.
        internal Type ConcreteFor(Type contract)
        {
            if (Contracts.Contains(contract))
                return Concrete ?? contract;
            if (contract.IsGenericType && Contracts.Contains(contract.GetGenericTypeDefinition()))
                return Concrete == null ? contract : Concrete.MakeGenericType(contract.GetGenericArguments());
            return null;
        }
    }
}
