/*
 * Callers depend on the abstract MasterAssetLoader<T>, and MasterAddressableAssetLoader<T> fills
 * it from Addressables. The MasterAssetLoader<T1..T7> classes receive several loaders by injection
 * and await them in turn. MasterLoaderInjector gathers the nine sheet loaders behind
 * IAssetLoader<T>, and MasterAssetUnloader unloads all of them unless its policy is Keep.
 */
using System;
using AsyncOperationLoader;
using AsyncOperationLoader.Preset;
using Cysharp.Threading.Tasks;
using MasterConverter;
using UnityEngine;
using Zenject;

namespace WELVOVEX
{
    /// <summary>
    /// Loads the master container T. One instance per container type (bound as single), so every
    /// reader shares the loaded sheet.
    /// </summary>
    public abstract class MasterAssetLoader<T> : IAssetLoader<T> where T : ScriptableObject, IMasterContainer
    {
        public abstract T asset { get; }
        public abstract float progress { get; }
        public abstract bool running { get; }
        public abstract void Load(Action<IAssetLoader<T>> onSuccess, Action<Exception> onFailed);
        public abstract void Unload();
    }

    /// <summary>
    /// Reads the container from Addressables under Master/{type name}.json.
    /// </summary>
    public class MasterAddressableAssetLoader<T> : MasterAssetLoader<T> where T : ScriptableObject, IMasterContainer
    {
        /// <summary>
        /// For example, MasterRankContainer gives the address "Master/MasterRankContainer.json", so
        /// renaming a container class changes the address it loads from.
        /// </summary>
        private readonly AddressableAssetLoader<T> m_loader = new AddressableAssetLoader<T>($"Master/{typeof(T).Name}.json");

        /// <summary>
        /// asset, progress and running all forward to the inner Addressables loader.
        /// </summary>
        public override T asset => m_loader.asset;
        public override float progress => m_loader.progress;
        public override bool running => m_loader.running;

        public override void Load(Action<IAssetLoader<T>> onSuccess, Action<Exception> onFailed)
        {
            // The inner loader's callback argument is dropped and this wrapper is passed instead,
            // so onSuccess receives the same MasterAssetLoader<T> the caller holds; onFailed goes
            // straight through, and a null onSuccess is skipped.
            m_loader.Load(_ => onSuccess?.Invoke(this), onFailed);
        }

        public override void Unload()
        {
            m_loader.Unload();
        }
    }

    // Several masters loaded as one: LoadAsync finishes when each of them is loaded.
    public class MasterAssetLoader<T1, T2>
        where T1 : ScriptableObject, IMasterContainer where T2 : ScriptableObject, IMasterContainer
    {
        /// <summary>
        /// Zenject sets these readonly fields by reflection after construction, so they are still
        /// null inside a constructor. Each class awaits its base's items first and then its own new
        /// one, so the seven-type form awaits Item1 through Item7 in that order.
        /// </summary>
        [Inject] public readonly MasterAssetLoader<T1> Item1;
        [Inject] public readonly MasterAssetLoader<T2> Item2;
        public async UniTask LoadAsync() { await Item1; await Item2; }
    }

    public class MasterAssetLoader<T1, T2, T3> : MasterAssetLoader<T1, T2>
        where T1 : ScriptableObject, IMasterContainer where T2 : ScriptableObject, IMasterContainer
        where T3 : ScriptableObject, IMasterContainer
    {
        [Inject] public readonly MasterAssetLoader<T3> Item3;
        /// <summary>
        /// new hides the base LoadAsync instead of overriding it, so calling LoadAsync through a
        /// MasterAssetLoader&lt;T1, T2&gt; reference runs only the two-item version and Item3 is
        /// not awaited.
        /// </summary>
        public new async UniTask LoadAsync() { await base.LoadAsync(); await Item3; }
    }

    public class MasterAssetLoader<T1, T2, T3, T4> : MasterAssetLoader<T1, T2, T3>
        where T1 : ScriptableObject, IMasterContainer where T2 : ScriptableObject, IMasterContainer
        where T3 : ScriptableObject, IMasterContainer where T4 : ScriptableObject, IMasterContainer
    {
        [Inject] public readonly MasterAssetLoader<T4> Item4;
        public new async UniTask LoadAsync() { await base.LoadAsync(); await Item4; }
    }

    public class MasterAssetLoader<T1, T2, T3, T4, T5> : MasterAssetLoader<T1, T2, T3, T4>
        where T1 : ScriptableObject, IMasterContainer where T2 : ScriptableObject, IMasterContainer
        where T3 : ScriptableObject, IMasterContainer where T4 : ScriptableObject, IMasterContainer
        where T5 : ScriptableObject, IMasterContainer
    {
        [Inject] public readonly MasterAssetLoader<T5> Item5;
        public new async UniTask LoadAsync() { await base.LoadAsync(); await Item5; }
    }

    public class MasterAssetLoader<T1, T2, T3, T4, T5, T6> : MasterAssetLoader<T1, T2, T3, T4, T5>
        where T1 : ScriptableObject, IMasterContainer where T2 : ScriptableObject, IMasterContainer
        where T3 : ScriptableObject, IMasterContainer where T4 : ScriptableObject, IMasterContainer
        where T5 : ScriptableObject, IMasterContainer where T6 : ScriptableObject, IMasterContainer
    {
        [Inject] public readonly MasterAssetLoader<T6> Item6;
        public new async UniTask LoadAsync() { await base.LoadAsync(); await Item6; }
    }

    public class MasterAssetLoader<T1, T2, T3, T4, T5, T6, T7> : MasterAssetLoader<T1, T2, T3, T4, T5, T6>
        where T1 : ScriptableObject, IMasterContainer where T2 : ScriptableObject, IMasterContainer
        where T3 : ScriptableObject, IMasterContainer where T4 : ScriptableObject, IMasterContainer
        where T5 : ScriptableObject, IMasterContainer where T6 : ScriptableObject, IMasterContainer
        where T7 : ScriptableObject, IMasterContainer
    {
        [Inject] public readonly MasterAssetLoader<T7> Item7;
        public new async UniTask LoadAsync() { await base.LoadAsync(); await Item7; }
    }

    /// <summary>
    /// Hands the loaders of the nine master sheets to whoever reads master data.
    /// </summary>
    public class MasterLoaderInjector
    {
        public IAssetLoader<MasterStoreBicycleContainer> StoreBicycle { get; }
        public IAssetLoader<MasterStoreShirtContainer> StoreShirt { get; }
        public IAssetLoader<MasterStoreHelmetContainer> StoreHelmet { get; }
        public IAssetLoader<MasterStorePointContainer> StorePoint { get; }
        public IAssetLoader<MasterRankContainer> Rank { get; }
        public IAssetLoader<MasterItemContainer> Item { get; }
        public IAssetLoader<MasterItemSkillContainer> ItemSkill { get; }
        public IAssetLoader<MasterCharacterContainer> Character { get; }
        public IAssetLoader<MasterUserIconContainer> UserIcon { get; }

        /// <summary>
        /// Zenject resolves each parameter from the MasterAssetLoader&lt;T&gt; binding of that
        /// sheet, so every one of the nine loaders has to be bound for this class to be created.
        /// </summary>
        [Inject]
        public MasterLoaderInjector(
            MasterAssetLoader<MasterStoreBicycleContainer> storeBicycle,
            MasterAssetLoader<MasterStoreShirtContainer> storeShirt,
            MasterAssetLoader<MasterStoreHelmetContainer> storeHelmet,
            MasterAssetLoader<MasterStorePointContainer> storePoint,
            MasterAssetLoader<MasterRankContainer> rank,
            MasterAssetLoader<MasterItemContainer> item,
            MasterAssetLoader<MasterItemSkillContainer> itemSkill,
            MasterAssetLoader<MasterCharacterContainer> character,
            MasterAssetLoader<MasterUserIconContainer> userIcon)
        {
            StoreBicycle = storeBicycle;
            StoreShirt = storeShirt;
            StoreHelmet = storeHelmet;
            StorePoint = storePoint;
            Rank = rank;
            Item = item;
            ItemSkill = itemSkill;
            Character = character;
            UserIcon = userIcon;
        }

        /// <summary>
        /// A fresh array is built on every read, in the same order as the properties; putting the
        /// typed loaders into an IAssetLoader&lt;IMasterContainer&gt;[] compiles only because
        /// IAssetLoader&lt;T&gt; is covariant in T.
        /// </summary>
        public IAssetLoader<IMasterContainer>[] All => new IAssetLoader<IMasterContainer>[]
        {
            StoreBicycle, StoreShirt, StoreHelmet, StorePoint, Rank, Item, ItemSkill, Character, UserIcon,
        };
    }

    /// <summary>
    /// Releases the loaded master sheets as its policy says; made through its factory.
    /// </summary>
    public class MasterAssetUnloader
    {
        public enum UnloadPolicy
        {
            // Keep the sheets: they are read again on the next screen.
            Keep,
            // Release every sheet; the next Load reads them again.
            All,
        }

        /// <summary>
        /// Factory.Create(policy) passes the policy as the first constructor argument, and Zenject
        /// supplies the MasterLoaderInjector.
        /// </summary>
        public class Factory : PlaceholderFactory<UnloadPolicy, MasterAssetUnloader>
        {
        }

        private readonly UnloadPolicy m_policy;
        private readonly MasterLoaderInjector m_injector;

        public MasterAssetUnloader(UnloadPolicy policy, MasterLoaderInjector injector)
        {
            m_policy = policy;
            m_injector = injector;
        }

        /// <summary>
        /// The policy is fixed when the unloader is created. With All, each loader is unloaded in
        /// turn, and an exception thrown by one of them leaves the later ones loaded.
        /// </summary>
        public void Unload()
        {
            if (m_policy == UnloadPolicy.Keep) return;
            foreach (var loader in m_injector.All)
            {
                loader.Unload();
            }
        }
    }
}
