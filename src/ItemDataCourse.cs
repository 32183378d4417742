/*
 * List item data carrying a course's display name and sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemDataCourse:ItemDataBase
{
    public string name;

    public Sprite sprite;
}
