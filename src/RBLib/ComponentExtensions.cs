/*
 * Extension methods that forward to the GameObject a Component sits on, so callers can write
 * component.SetActive(x) in place of component.gameObject.SetActive(x).
 */
using UnityEngine;

namespace RBLib
{
    /// <summary>
    /// Shorthands for the GameObject a component or object sits on.
    /// </summary>
    public static class ComponentExtensions
    {
        public static bool IsActive(this GameObject gameObject)
        {
            // activeSelf is only this object's own flag; it can be true while an inactive parent
            // keeps the object hidden.
            return gameObject.activeSelf;
        }

        public static bool IsActive(this Component component)
        {
            return component.gameObject.activeSelf;
        }

        public static void SetActive(this Component component, bool value)
        {
            component.gameObject.SetActive(value);
        }

        public static T AddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.AddComponent<T>();
        }
    }
}

namespace RBLib.ExtensionMethods
{
}
