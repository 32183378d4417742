using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A UIScrollBase whose rows are laid out in a grid of a given number of columns.
/// </summary>
public class UIScrollGrid : UIScrollBase
{
    [SerializeField] private Vector2 cellSize = new Vector2(100f, 100f);
    [SerializeField] private int columns = 1;

    public void Initialize(List<ItemDataBase> datas, int columns, Action onComplete, float delay)
    {
        this.columns = Mathf.Max(1, columns);
        Initialize(datas, onComplete, delay);
    }

    protected override void PlaceItem(UIScrollItemBase item)
    {
        var column = item.MyIndex % Mathf.Max(1, columns);
        var row = item.MyIndex / Mathf.Max(1, columns);
        item.transform.localPosition = new Vector3(column * cellSize.x, -row * cellSize.y, 0f);
    }
}
