using System.Collections.Generic;

/// <summary>
/// Orders the Vimeo list items by title: ascending when up is set, descending otherwise.
/// </summary>
public class SortObjVimeo : IComparer<ItemListVimeo>
{
    public bool up = true;

    public int Compare(ItemListVimeo x, ItemListVimeo y)
    {
        int result = string.CompareOrdinal(x?.VideoTitle?.text, y?.VideoTitle?.text);
        return up ? result : -result;
    }
}
