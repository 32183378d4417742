/*
 * Wires a search button to the UIScrollBase on the same object and forwards the input text to its
 * Search. An empty query is passed through once and then ignored until a non-empty query has been
 * searched.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchInScroll : MonoBehaviour
{

    [SerializeField] private InputField inputField;
    [SerializeField] private Button Search;
    [SerializeField] private UIScrollBase scroll;

    private bool isSearchBack = false;
    private void OnEnable()
    {
        // The serialized scroll reference is replaced by this object's own UIScrollBase every time
        // it is enabled.
        this.scroll = this.GetComponent<UIScrollBase>();
        this.scroll.IsIgnoreReset = false;
        this.Search.onClick.AddListener(OnSearch);
    }

    void OnSearch()
    {
        if (isSearchBack && inputField.text == "")
            return;

        if (!isSearchBack && inputField.text == "")
        {
            isSearchBack = true;
        }
        else
        {
            isSearchBack = false;
        }

        scroll.Search(inputField.text);
    }

    private void OnDisable()
    {
        this.Search.onClick.RemoveListener(OnSearch);
    }
}
