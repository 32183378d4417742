/*
 * Orders courses by missions first through MissionData.CompareMission, then by startDate compared
 * as ordinal strings. startDate sorts ascending with up set and descending with it cleared. up
 * never reverses the mission step, and a null course compares equal to anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using System;
using Galvivio;

public class SortStartTime : IComparer<Course>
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
            int missionCompareResult = MissionData.CompareMission(x.missions, y.missions);

            if (missionCompareResult != 0)
            {
                return missionCompareResult;
            }
            if (!up)
                return string.Compare(y.startDate, x.startDate, StringComparison.Ordinal);
            else
                return string.Compare(x.startDate, y.startDate, StringComparison.Ordinal);
        }
    }
}
