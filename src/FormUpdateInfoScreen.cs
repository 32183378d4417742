/*
 * Two comparers order Course objects, one by name and one by videoTime. Each sorts ascending when
 * up is true and descending otherwise by swapping the arguments. A null on either side compares as
 * equal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SortName : IComparer<Course>
{
    public bool up = true;

    public int Compare(Course x, Course y)
    {
        if (x == null || y == null)
        {
            return 0;
        }

        if (!up) return y.name.CompareTo(x.name);
        else return x.name.CompareTo(y.name);
    }
}

public class SortTime : IComparer<Course>
{
    public bool up = true;

    public int Compare(Course x, Course y)
    {
        if (x == null || y == null)
        {
            return 0;
        }

        if (!up) return y.videoTime.CompareTo(x.videoTime);
        else return x.videoTime.CompareTo(y.videoTime);
    }
}
