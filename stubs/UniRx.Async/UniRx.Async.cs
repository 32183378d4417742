// Stand-in for UniRx.Async (UniTask v1), which no registry serves: the game's files name its namespaces, and
// src/Game.csproj's global `using Cysharp.Threading.Tasks;` hands them the served UniTask v2 types.
// A namespace reaches another assembly only through a type, hence the internal markers.
namespace UniRx.Async
{
    internal static class Namespace { }
}

namespace UniRx.Async.Triggers
{
    internal static class Namespace { }
}
