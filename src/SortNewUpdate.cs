/*
 * Orders courses by mission and creation time. With up set, MissionData.CompareMission decides
 * first and createdAt breaks ties in descending ordinal order. With up cleared, missions are
 * ignored and createdAt sorts ascending. A null course compares equal to anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using System;

public class SortNewUpdate : IComparer<Course>
{
    public bool up = true;
    public  int Compare(Course x, Course y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        else if (up)
        {
            int missionCompareResult = MissionData.CompareMission(x.missions, y.missions);

            if (missionCompareResult != 0)
            {
                return missionCompareResult;
            }
        }

        if (up)
            return string.Compare(y.createdAt, x.createdAt, StringComparison.Ordinal);
        else
            return string.Compare(x.createdAt, y.createdAt, StringComparison.Ordinal);

    }
}
