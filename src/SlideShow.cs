/*
 * Shows one item of a list at a time. Init stores the data and shows the first entry, and OnNext
 * and OnBack step currentIndex without leaving its bounds. ShowByIndex destroys the previous
 * instance before making the next one through CreateItem, which subclasses can override. The back
 * and next buttons become non-interactable at either end.
 */
using UnityEngine.UI;
using UnityEngine;
using RBLib;

public class SlideShow : MonoBehaviour
{
    [SerializeField] private Button btnNext;
    [SerializeField] private Button btnBack;
    [SerializeField] private Transform container;
    [SerializeField] private GameObject itemPrefab;

    public object[] allItems;
    public int currentIndex;
    public int totalItem;

    GameObject currentItem;
    // Start is called before the first frame update

    void Start()
    {
        btnNext.onClick.AddListener(OnNext);
        btnBack.onClick.AddListener(OnBack);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Empty data shows nothing and leaves the buttons as they were.
    /// </summary>
    public virtual void Init(object[] data)
    {
        totalItem = data.Length;
        allItems = data;
        currentIndex = 0;

        // Show 1st item
        if (totalItem > 0)
        {
            ShowByIndex(0);
        }
    }

    public void OnBack()
    {
        if (currentIndex == 0)
            return;
        currentIndex--;

        ShowByIndex(currentIndex);
    }

    public void OnNext()
    {
        if (currentIndex == totalItem - 1)
            return;
        currentIndex++;

        ShowByIndex(currentIndex);
    }

    public void HideChange(bool status)
    {
        btnBack.SetActive(status);
        btnNext.SetActive(status);
    }

    public virtual void ShowByIndex(int index)
    {
        Debug.Log(totalItem);
        if (currentItem != null)
        {
            Destroy(currentItem);
        }

        if (totalItem == 0)
            return;

        currentItem = CreateItem(index);
        currentItem.SetActive(true);


        // Button state follows currentIndex, not the index argument, so a caller passing another
        // index should set currentIndex first.
        btnBack.interactable = currentIndex > 0;
        btnNext.interactable = currentIndex < totalItem - 1;   
    }

    public virtual GameObject CreateItem(int index)
    {
        // The base version ignores index and data, so every item is a fresh copy of the prefab
        // under container.
        return Instantiate(itemPrefab, container);
    }
}
