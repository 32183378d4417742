using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a UIScrollBase list. Its button reports a click with the row's index; the list
/// then selects it.
/// </summary>
public class UIScrollItemBase : MonoBehaviour
{
    [SerializeField] protected Button btnClick;

    public Action<int> OnClickItem;
    public Action<int> OnUnSelectItem;
    public Action<UIScrollItemBase> OnScrolltemClick;

    protected int myIndex;
    public int MyIndex => myIndex;
    public ItemDataBase CurrentData { get; private set; }
    public bool IsSelected { get; private set; }

    protected virtual void Start()
    {
        if (btnClick)
        {
            btnClick.onClick.AddListener(() =>
            {
                OnClickItem?.Invoke(myIndex);
                OnScrolltemClick?.Invoke(this);
            });
        }
    }

    public virtual void SetData(ItemDataBase data, int index)
    {
        CurrentData = data;
        myIndex = index;
    }

    public virtual void Select()
    {
        IsSelected = true;
    }

    public virtual void UnSelect()
    {
        IsSelected = false;
    }
}
