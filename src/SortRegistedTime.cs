/*
 * Compares users by registration time, earliest first; if either user is null, the pair counts as
 * equal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MockAPI.Models;
using System;

public class SortRegistedTime : IComparer<UserInfo>
{
    public int Compare(UserInfo x, UserInfo y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        return x.registerAt.CompareTo(y.registerAt);
    }
}
