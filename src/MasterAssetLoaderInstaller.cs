/*
 * Binds the open generic MasterAssetLoader types so that Zenject closes them for whatever type
 * arguments a consumer requests. The one-parameter form resolves to MasterAddressableAssetLoader,
 * while the two- to seven-parameter forms bind to themselves. The installer also registers
 * MasterLoaderInjector as a shared instance, plus a factory that builds a MasterAssetUnloader from
 * an UnloadPolicy.
 */
using WELVOVEX;
using UnityEngine;
using Zenject;

public class MasterAssetLoaderInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        // AsyncOperationLoader<T> のデフォルト実装クラス
        Container.Bind(typeof(MasterAssetLoader<>)).To(typeof(MasterAddressableAssetLoader<>)).AsSingle();

        // 複数キー対応の AsyncOperationLoader<T> 実装クラス
        Container.Bind(typeof(MasterAssetLoader<,>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,,>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,,,>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,,,,>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,,,,,>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,,,,,,>)).AsSingle();

        // JCL.MasterLoader への依存性を injection する実装クラス
        Container.BindInterfacesAndSelfTo<MasterLoaderInjector>().AsSingle();

        // マスターアセットアンロード処理のプリセットファクトリ
        Container.BindFactory<MasterAssetUnloader.UnloadPolicy, MasterAssetUnloader, MasterAssetUnloader.Factory>().AsSingle();
    }
}
