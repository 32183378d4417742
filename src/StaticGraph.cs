/*
 * Draws a fixed chart from recorded values instead of a live feed. Start is emptied so no sampling
 * coroutine runs, and CreateGraph lays out the grid, takes every 60th value and pushes each one in
 * from the right. A second renderer can show a flat average line on the same vertical scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class StaticGraph : GraphComponent
{
    [SerializeField]
    Text txtTitle;
    [SerializeField]
    protected UILineRenderer lineAverage;

    protected override void Start()
    {

    }

    private void Update()
    {
        
    }

    public void CreateGraph(string title, float[] valuePerSeconds, float average)
    {
        line.Points = null;
        SettingLine(Color.green, 2);
        SettingLineAverage(Color.white, 2);

        // One column per 60 values. For example, 600 values give 10 columns and 11 points; the 10
        // pushes at i = 0, 60, …, 540 leave the samples in order on points 1–10, while point 0
        // keeps y 0. The range is fixed at 0–100.
        Setup(valuePerSeconds.Length / 60, 0, 10, 0, 100);

        // An average of 0 means no average line is drawn; that renderer keeps whatever points it
        // already had.
        if (average != 0)
        {
            // The average line starts from the same x positions. Each push below assigns it a new
            // array, so from then on the two lines change independently.
            lineAverage.Points = line.Points;
        }


        txtTitle.text = title;
        for (int i = 0; i < valuePerSeconds.Length;)
        {
            AddDataRightToLeft(valuePerSeconds[i]);
            if (average != 0)
            {
                AddDataRightToLeft(average, lineAverage);
            }
            i += 60;
        }
    }

    protected void SettingLineAverage(Color c, float thin = 2, float resolution = 0, Sprite sprite = null)
    {
        lineAverage.color = c;
        lineAverage.LineThickness = thin;
        lineAverage.Resolution = resolution;
        if (sprite)
        {
            lineAverage.sprite = sprite;
        }
    }

    /// <summary>
    /// Performs the same shift as the base version but on the given renderer; the parameter hides
    /// the line field. It uses the same ratioH as the main line, so both lines share one vertical
    /// scale.
    /// </summary>
    protected void AddDataRightToLeft(float valueY, UILineRenderer line)
    {
        List<Vector2> Points = new List<Vector2>(line.Points);
        Vector2 newP;

        for (int i = 0; i < Points.Count - 1; i++)
        {
            newP = Points[i];
            newP.y = Points[i + 1].y;
            Points[i] = newP;
        }
        newP = Points[Points.Count - 1];
        newP.y = ProcessAndGetDataVertical(valueY);
        Points[Points.Count - 1] = newP;
        line.Points = Points.ToArray();
    }
}
