/*
 * Orders courses by isFavorite. With up set, non-favorites sort before favorites because false
 * compares lower than true; with up cleared, favorites come first. A null course compares equal to
 * anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using System;
public class SortFavorite: IComparer<Course>
{

    public bool up=true;
    public int Compare(Course x, Course y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        else
        {
            if (!up)
            return y.isFavorite.CompareTo(x.isFavorite);
            else
            return x.isFavorite.CompareTo(y.isFavorite);
        }
    }
}
