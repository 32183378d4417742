using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list of rows made from one row prefab: Initialize builds a row per data item under content,
/// and a click on a row is reported to the owner, which selects and unselects rows itself.
/// </summary>
public class UIScrollBase : MonoBehaviour
{
    [SerializeField] protected UIScrollItemBase itemPrefab;
    [SerializeField] protected Transform content;

    public Action<UIScrollItemBase> OnCreateOneItem;
    public Action<int> OnClickOneItem;
    public Action<UIScrollItemBase> OnClickOneScrollItem;
    public Action<int> OnUnSelectItem;

    public List<UIScrollItemBase> ListItems = new List<UIScrollItemBase>();

    /// <summary>
    /// While true, an empty search leaves the list as it is; when false it shows every row again.
    /// </summary>
    public bool IsIgnoreReset = true;

    /// <summary>
    /// Rows are made at once; with delay above zero they then appear one by one, delay seconds
    /// apart. onComplete runs when every row is shown.
    /// </summary>
    public virtual void Initialize(List<ItemDataBase> datas, Action onComplete = null, float delay = 0f)
    {
        Clear();
        foreach (var data in datas)
        {
            CreateItem(data).gameObject.SetActive(delay <= 0f);
        }
        if (delay > 0f && isActiveAndEnabled)
        {
            StartCoroutine(ShowOneByOne(delay, onComplete));
            return;
        }
        ListItems.ForEach(x => x.gameObject.SetActive(true));
        onComplete?.Invoke();
    }

    public void AddItem(ItemDataBase data)
    {
        CreateItem(data);
    }

    public void HideAll()
    {
        ListItems.ForEach(x => x.gameObject.SetActive(false));
    }

    /// <summary>
    /// Shows the rows whose texts contain keyword (case ignored).
    /// </summary>
    public void Search(string keyword)
    {
        if (string.IsNullOrEmpty(keyword))
        {
            if (!IsIgnoreReset) ListItems.ForEach(x => x.gameObject.SetActive(true));
            return;
        }
        foreach (var item in ListItems)
        {
            var match = item.GetComponentsInChildren<Text>(true).Any(t => t.text != null && t.text.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0);
            item.gameObject.SetActive(match);
        }
    }

    protected UIScrollItemBase CreateItem(ItemDataBase data)
    {
        var item = Instantiate(itemPrefab, content ? content : transform);
        item.gameObject.SetActive(true);
        item.OnClickItem = OnItemClicked;
        item.OnScrolltemClick = x => OnClickOneScrollItem?.Invoke(x);
        item.OnUnSelectItem = index => OnUnSelectItem?.Invoke(index);
        item.SetData(data, ListItems.Count);
        ListItems.Add(item);
        PlaceItem(item);
        OnCreateOneItem?.Invoke(item);
        return item;
    }

    protected virtual void PlaceItem(UIScrollItemBase item)
    {
    }

    private void OnItemClicked(int index)
    {
        OnClickOneItem?.Invoke(index);
    }

    private void Clear()
    {
        StopAllCoroutines();
        foreach (var item in ListItems)
        {
            if (item != null) Destroy(item.gameObject);
        }
        ListItems.Clear();
    }

    private IEnumerator ShowOneByOne(float delay, Action onComplete)
    {
        foreach (var item in ListItems.ToArray())
        {
            yield return new WaitForSeconds(delay);
            if (item != null) item.gameObject.SetActive(true);
        }
        onComplete?.Invoke();
    }
}
