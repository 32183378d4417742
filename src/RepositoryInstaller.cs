/*
 * Binds each of three repositories under both its read-only interface and its concrete type to a
 * single shared instance. Code that injects the read-only interface therefore gets the same object
 * as code that injects the concrete type.
 */
using UnityEngine;
using Zenject;

public class RepositoryInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.Bind(new[] {typeof(IReadOnlyStoreStatusRepository), typeof(StoreNewStatusRepository)})
            .To(new[] {typeof(StoreNewStatusRepository)}).AsSingle();

        Container.Bind(new [] {typeof(IReadOnlyGarageStatusRepository), typeof(GarageNewStatusRepository)}).To(new [] { typeof(GarageNewStatusRepository) })
            .AsSingle();

        Container.Bind(new[] { typeof(IReadOnlyMissionStatusRepository), typeof(MissionNewStatusRepository) })
            .To(new[] { typeof(MissionNewStatusRepository) }).AsSingle();
    }
}
