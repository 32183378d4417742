// Stand-in for Zenject's MonoInstaller, ProjectContext (the app-wide container, built once from the installers
// the host gives) and SceneContext (a scene's container, a child of the ProjectContext's: when the engine has
// built a scene, its SceneContext runs its installers and every MonoBehaviour of the scene is injected before
// its Awake/OnEnable).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        protected internal DiContainer Container { get; internal set; }

        public virtual void InstallBindings()
        {
        }

        internal static void InstallAll(DiContainer container, IEnumerable<MonoInstaller> installers)
        {
            foreach (var installer in installers)
            {
                installer.Container = container;
                installer.InstallBindings();
            }
            container.ResolveNonLazy();
        }
    }

    public class ProjectContext : MonoBehaviour
    {
        static bool _hooked;

        public static ProjectContext Instance { get; private set; }

        public DiContainer Container { get; private set; }

        // Called by the host once at start, before the first scene: builds the app-wide container from these
        // MonoInstaller types on a DontDestroyOnLoad object, and from then on injects each built scene that
        // holds a SceneContext. A second call replaces the first context.
        public static void Install(params Type[] installerTypes)
        {
            if (Instance != null)
                Destroy(Instance.gameObject);
            var gameObject = new GameObject("ProjectContext");
            DontDestroyOnLoad(gameObject);
            Instance = gameObject.AddComponent<ProjectContext>();
            Instance.Container = new DiContainer();
            MonoInstaller.InstallAll(Instance.Container, installerTypes.Select(t => (MonoInstaller)gameObject.AddComponent(t)).ToList());
            if (!_hooked)
            {
                _hooked = true;
                EngineHost.SceneBuilt += SceneContext.OnSceneBuilt;
            }
        }
    }

    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        internal static void OnSceneBuilt(Scene scene)
        {
            var roots = scene.GetRootGameObjects();
            foreach (var context in roots.SelectMany(r => r.GetComponentsInChildren<SceneContext>(true)))
            {
                context.Container = new DiContainer(ProjectContext.Instance != null ? ProjectContext.Instance.Container : null);
                MonoInstaller.InstallAll(context.Container, context.Installers);
                foreach (var root in roots)
                    context.Container.InjectGameObject(root);
            }
        }
    }
}
