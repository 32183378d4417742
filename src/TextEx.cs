/*
 * Extension that colors a label white when active and black when not.
 */
using UnityEngine;
using UnityEngine.UI;

public static class TextEx
{
    public static void SetColor(this Text label,bool active)
    {
        label.color = active ? Color.white : Color.black;
    }
}
