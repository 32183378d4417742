/*
 * Shows the view model's current place in two text fields and toggles the panel container with
 * IsShowPlaceDescription.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FamousPlaceViewPanel : MonoBehaviour
{
    [Header("ViewModel")]
    [SerializeField]
    private FamousPlaceViewModel _viewModel;

    [Header("View")]
    [SerializeField]
    private GameObject _viewContainer;
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _desciptionText;


    private void Start()
    {
        // Both properties push their current value on subscribe, so the texts and visibility are
        // set at Start.
        this._viewModel.CurrentPlace
            .Subscribe(this.UpdateShowingPlace)
            .AddTo(this);
        this._viewModel.IsShowPlaceDescription
            .Subscribe(this.ShowPlace)
            .AddTo(this);
    }

    private void UpdateShowingPlace(FamousPlace place)
    {
        // A null place clears both texts.
        this._nameText.text = place != null ? place.Name : string.Empty;
        this._desciptionText.text = place != null ? place.Description : string.Empty;
    }

    private void ShowPlace(bool showing)
    {
        this._viewContainer.SetActive(showing);
    }
}
