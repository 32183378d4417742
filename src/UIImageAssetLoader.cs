/*
 * Declares UIImageAssetLoader as an abstract SelectableAssetLoader over itself, with no members of
 * its own.
 */
using AsyncOperationLoader;
using UnityEngine;

public abstract class UIImageAssetLoader : SelectableAssetLoader<UIImageAssetLoader> { }
