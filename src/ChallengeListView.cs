/*
 * Creates one ChallengeView per ChallengeViewModel under the container and binds it with
 * VFXParent. Bind first handles the models already in the collection, then subscribes to later
 * additions. Both subscriptions are tied to this object's lifetime through AddTo.
 */
using UniRx;
using UnityEngine;

public class ChallengeListView : MonoBehaviour
{
    [SerializeField] private Transform _challengeViewContainer;
    [SerializeField] private ChallengeView _challengeViewPrefab;
    [SerializeField] public GameObject VFXParent;

    private ChallengeListViewModel _viewModel;

    private void Awake()
    {
        // The view model is taken from the same GameObject, so both components must sit on it.
        Bind(GetComponent<ChallengeListViewModel>());
    }

    public void Bind(ChallengeListViewModel viewModel)
    {
        _viewModel = viewModel;

        _viewModel.Activated.Subscribe(v =>
        {
        }).AddTo(this);

        if (_viewModel.ChallengeViewModels.Count > 0)
        {
            foreach (var challenge in _viewModel.ChallengeViewModels)
            {
                HandleAdd(challenge);
            }
        }

        _viewModel.ChallengeViewModels.ObserveAdd().Subscribe(HandleAdd).AddTo(this);
    }

    private void HandleAdd(CollectionAddEvent<ChallengeViewModel> addEvent)
    {
        HandleAdd(addEvent.Value);
    }

    private void HandleAdd(ChallengeViewModel viewModel)
    {
        var challengeView = Instantiate(_challengeViewPrefab, _challengeViewContainer);
        challengeView.Bind(viewModel, VFXParent);
    }

    /// <summary>
    /// Returns an unbound view, used by ChallengeListViewModel to show effects through the
    /// overloads that take a parent.
    /// </summary>
    public ChallengeView InstantiateChallenge()
    {
        var challengeView = Instantiate(_challengeViewPrefab, _challengeViewContainer);
        return challengeView;
    }

    public void OnOffChallenge(bool status)
    {
        _challengeViewContainer.gameObject.SetActive(status);
    }
}
