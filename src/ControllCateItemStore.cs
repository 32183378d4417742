/*
 * Wires a back button that clears the store's selection, fades this panel out, and returns the
 * store to its main view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllCateItemStore : MonoBehaviour
{
    [SerializeField] private int idtype;

    [SerializeField] private Button btnBack;

    [SerializeField] private StoreScreen _storeScreen;

    private void Start()
    {
        btnBack.onClick.AddListener(() =>
        {
            _storeScreen.Unselect();
            StartCoroutine(FadeController.Instance.ScreenFadeOut(gameObject, true));
            _storeScreen.ShowMainStore();
        });
    }
}
