/*
 * Registers ItemSkillResolver with Zenject as one shared instance, created when first requested.
 */
using UnityEngine;
using Zenject;

public class InGameInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<ItemSkillResolver>().AsSingle();
    }
}
