/*
 * Draws a scrolling line chart inside a UI rect. Setup lays out colX+1 evenly spaced points along
 * the bottom and computes the pixel-per-unit scales. LoopGetData then samples GetData every
 * timeToLoop seconds and pushes each value in from one end, shifting the older values toward the
 * other end. Only the y values ever move; Setup fixes the x positions. Subclasses override GetData
 * to choose the data source, override Start to choose colour, range and interval, and may empty
 * CreateAllCol to drop the column markers. Awake must run before Setup, because Setup reads
 * lineTrans and the marker list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GraphComponent : MonoBehaviour
{
    [SerializeField]
    protected UILineRenderer line;

    [SerializeField]
    protected Image prefabColline;

    [SerializeField]
    protected Text textBottom;

    [SerializeField]
    protected Text textTop;

    /// <summary>
    /// Holds the column markers spawned by CreateAllCol, so a later Setup can destroy them before
    /// laying out new ones.
    /// </summary>
    List<GameObject> existingPrefabColline;
    protected RectTransform lineTrans;

    protected float col = 0;
    protected float row = 0;
    /// <summary>
    /// Number of points, one more than the column count so that both edges get a point.
    /// </summary>
    protected int colFull = 0;

    protected float width = 0f;
    protected float height = 0;

    protected float ratioW = 0;
    protected float ratioH = 0;

    protected float minX = 0;
    protected float maxX = 0;
    protected float minY = 0;
    protected float maxY = 0;

    /// <summary>
    /// True pushes new samples in at index 0 (the left end); false pushes them in at the last index
    /// (the right end).
    /// </summary>
    [SerializeField]
    protected bool isLeftToRight = true;
    /// <summary>
    /// Seconds between samples; subclasses set it in Start before the coroutine begins.
    /// </summary>
    protected float timeToLoop= 1f;
    protected virtual void Awake()
    {
        lineTrans = line.GetComponent<RectTransform>();
        existingPrefabColline = new List<GameObject>();
    }

    protected virtual void Start()
    {
        Setup(22, 0, 10, 0, 100);
        StartCoroutine(LoopGetData());
    }
    /// <summary>
    /// Keeps running for as long as the component's coroutines run. It waits before sampling, so
    /// the first value appears one interval after start.
    /// </summary>
    protected IEnumerator LoopGetData()
    {
        while (true)
        {
            yield return new WaitForSeconds(timeToLoop);
            
            var data = GetData();
            if (isLeftToRight)
            {
                AddDataLeftToRight(data);
            }
            else
            {
                AddDataRightToLeft(data);
            }
        }
    }

    /// <summary>
    /// Fallback data source: random values inside the current Y range, so the base class draws
    /// something even without a subclass.
    /// </summary>
    protected virtual float GetData()
    {
        return Random.Range(minY, maxY);
    }


    public virtual void Setup(int colX, float minX, float maxX, float minY, float maxY)
    {
        // Clearing the old markers lets Setup be called again to rescale the chart without
        // stacking duplicate markers.
        if (existingPrefabColline.Count > 0)
        {
            foreach (GameObject item in existingPrefabColline)
            {
                Destroy(item);
            }
            existingPrefabColline.Clear();
        }

        this.minX = minX;
        this.maxX = maxX;
        this.minY = minY;
        this.maxY = maxY;
        col = colX;
        row = maxY - minY;
        width = lineTrans.rect.width;
        height = lineTrans.rect.height;
        // Worked example: colX 22 on a 440×100 rect with a range of 0–200 gives ratioW 20 and
        // ratioH 0.5, producing 23 points at x = 0, 20, …, 440.
        ratioW = width / col;
        ratioH = height / row;
        Debug.LogError(width.ToString() + "   " + height.ToString());
        colFull = (int)col + 1;
        List<Vector2> Points = new List<Vector2>();
        for (int i = 0; i < colFull; i++)
        {
            // Subtracting minX shifts the whole row left by minX columns; with minX 0 the first
            // point sits at x 0. Every point starts at y 0.
            Vector2 v2 = new Vector2((i - minX) * ratioW, 0f);
            Points.Add(v2);
            CreateAllCol(v2);
        }
        line.Points = Points.ToArray();

        textBottom.text = minY.ToString();
        textTop.text = maxY.ToString();
    }


    /// <summary>
    /// Maps a data value to a local y as (value − minY) × ratioH. With the example above, a value
    /// of 50 gives 25. Values outside minY–maxY are not clamped and are drawn past the rect.
    /// </summary>
    protected float ProcessAndGetDataVertical(float value)
    {
        return (value - minY) * ratioH;
    }

    /// <summary>
    /// Copies each y one slot to the right, working from the end backwards so that index i takes
    /// the old y of i−1 before that one is overwritten. The last y falls off, and the new value
    /// lands at index 0.
    /// </summary>
    protected virtual void AddDataLeftToRight(float valueY)
    {
        List<Vector2> Points = new List<Vector2>(line.Points);
        Vector2 newP;

        for (int i = Points.Count - 1; i > 0; i--)
        {
            newP = Points[i];
            newP.y = Points[i - 1].y;
            Points[i] = newP;
        }
        newP = Points[0];
        newP.y = ProcessAndGetDataVertical(valueY);
        Points[0] = newP;
        line.Points = Points.ToArray();
    }

    /// <summary>
    /// Mirror of the left-to-right version: y values move one slot to the left, the first y drops
    /// off, and the new value goes to the last point.
    /// </summary>
    protected virtual void AddDataRightToLeft(float valueY)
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

    /// <summary>
    /// Places a marker at the base of each point and stretches it to the full graph height.
    /// </summary>
    protected virtual void CreateAllCol(Vector2 pos)
    {
        var obj = Instantiate(prefabColline, line.transform);
        obj.transform.localPosition = pos;
        RectTransform rec = obj.GetComponent<RectTransform>();
        rec.sizeDelta = new Vector2(rec.sizeDelta.x, lineTrans.rect.height);
        existingPrefabColline.Add(obj.gameObject);
    }

    /// <summary>
    /// Passes resolution straight to the renderer, and changes the sprite only when one is
    /// supplied.
    /// </summary>
    protected virtual void SettingLine(Color c, float thin = 2, float resolution = 0, Sprite sprite = null)
    {
        line.color = c;
        line.LineThickness = thin;
        line.Resolution = resolution;
        if (sprite)
        {
            line.sprite = sprite;
        }
    }
}
