/*
 * Declares UnityEvent subclasses that take one Color argument, and three float arguments.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[System.Serializable]
public class ColorChangedEvent : UnityEvent<Color>
{ }

public class HSVChangedEvent : UnityEvent<float, float, float>
{ }
