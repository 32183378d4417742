/*
 * Plots GameController.playerStats.Speed as a yellow line, sampled once per second over 22 columns
 * on a 0–80 scale. CreateAllCol is left empty so no column markers are drawn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GraphSpeedComponent : GraphComponent
{
    protected override void Start()
    {
        timeToLoop = 1;
        SettingLine(Color.yellow, 2);
        Setup(22, 0, 10, 0, 80);
        StartCoroutine(LoopGetData());
    }

    protected override void CreateAllCol(Vector2 pos)
    {
    }

    protected override float GetData()
    {
        return GameController.playerStats.Speed;
    }
}
