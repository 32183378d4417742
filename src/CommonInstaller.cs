/*
 * Registers ErrorResolver with Zenject as one shared instance that is created as soon as the
 * container is built.
 */
using UnityEngine;
using Zenject;

public class CommonInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<ErrorResolver>().AsSingle().NonLazy();
    }
}
