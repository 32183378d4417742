/*
 * Registers ConfigDataManager with Zenject as one shared instance that is created as soon as the
 * container is built.
 */
using UnityEngine;
using Zenject;

public class ConfigDataInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<ConfigDataManager>().AsSingle().NonLazy();
    }
}
