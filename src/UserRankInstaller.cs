/*
 * Registers UserRankResolver and UserRankLevelResolver with Zenject, each as one shared instance.
 */
using UnityEngine;
using Zenject;

public class UserRankInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<UserRankResolver>().AsSingle();
        Container.BindInterfacesAndSelfTo<UserRankLevelResolver>().AsSingle();
    }
}
