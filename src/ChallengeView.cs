/*
 * Spawns challenge effect prefabs under a VFX parent and removes them after a delay. Start effects
 * come from ChallengeVFXs for average challenges or ChallengeVFXsNotAVG otherwise. Results come
 * from ChallengeVFXs[0] on success and ChallengeVFXs[1] on failure. Each spawned object is stored
 * in cur_model. Every ShowCompleted starts ClearObject, which destroys them after 5 seconds and
 * also destroys this view if def is still true.
 */
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class ChallengeView : MonoBehaviour
{
    [SerializeField] public Text _challengeName;
    [SerializeField] private Animator _animator;
    [SerializeField] private GameObject _succeedView;
    [SerializeField] private GameObject _failedView;
    [SerializeField] private GameObject Header;
    [SerializeField] private GameObject[] ChallengeVFXs;
    [SerializeField] private GameObject[] ChallengeVFXsNotAVG;
    GameObject VFXParent;
    ChallengeViewModel _viewModel;
    public void Bind(ChallengeViewModel viewModel, GameObject vfxParent)
    {
        _viewModel = viewModel;
        VFXParent = vfxParent;
        ShowStartChallenge();
        _viewModel.Completed.Subscribe(_ =>
        {
            ShowCompleted(_viewModel.IsSuccess);
        }).AddTo(this);
    }

    private void ShowStartChallenge()
    {
        // The bound path always uses start effect index 3 under the parent given to Bind.
        var vfx = Instantiate(ChallengeVFXs[3], VFXParent.transform);
        vfx.transform.localPosition = new Vector3(0,30,0);

        // The effect's inner Canvas is centred, made 250 units wide and turned 180 degrees about
        // Y.
        var rectVFX = vfx.GetComponentInChildren<Canvas>().gameObject.GetComponent<RectTransform>();
        rectVFX.pivot = new Vector2(0.5f, 0.5f);
        rectVFX.sizeDelta = new Vector2(250, 0);
        rectVFX.localEulerAngles = new Vector3(0, 180, 0);
        rectVFX.localScale = Vector3.one;

        cur_model.Add(vfx);
        // Once any start effect has shown, def is false, so ClearObject keeps this view alive
        // after clearing the effects.
        def = false;
    }

    public void ShowStartChallenge(int index, GameObject VFX, bool avg = true)
    {
        GameObject vfx;
        if (avg)
        {
            vfx = Instantiate(ChallengeVFXs[index], VFX.transform);
        }
        else
        {
            // The index is clamped to the last element: index 6 with five entries uses entry 4.
            vfx = Instantiate(ChallengeVFXsNotAVG[Mathf.Min(index, ChallengeVFXsNotAVG.Length - 1)], VFX.transform);
        }
        vfx.transform.localPosition = new Vector3( 0, 30, 0);

        var rectVFX = vfx.GetComponentInChildren<Canvas>().gameObject.GetComponent<RectTransform>();
        rectVFX.pivot = new Vector2(0.5f, 0.5f);
        rectVFX.sizeDelta = new Vector2(250, 0);
        rectVFX.localEulerAngles = new Vector3(0, 180, 0);
        rectVFX.localScale = Vector3.one;

        cur_model.Add(vfx);
        def = false;
    }

    List<GameObject> cur_model = new List<GameObject>();
    public bool def = true;

    public void ShowCompleted(bool isSuccess)
    {
        // Results spawn 200 units back along Z. For a failure, the first child of the effect is
        // recentred.
        var vfx = isSuccess ? Instantiate(ChallengeVFXs[0], VFXParent.transform) : Instantiate(ChallengeVFXs[1], VFXParent.transform);
        vfx.transform.localPosition = new Vector3(0, 0, -200);
        if (!isSuccess)
        {
            vfx.transform.GetChild(0).localPosition = new Vector3(0, 0, 0);
        }
        cur_model.Add(vfx);
        StartCoroutine(ClearObject());
    }

    public void ShowCompleted(bool isSuccess, GameObject VFX)
    {
        var vfx = isSuccess ? Instantiate(ChallengeVFXs[0], VFX.transform) : Instantiate(ChallengeVFXs[1], VFX.transform);
        // This overload places the result 100 units higher, and for a failure lifts the first
        // child by 450.
        vfx.transform.localPosition = new Vector3(0, 100, -200);
        if (!isSuccess)
        {
            vfx.transform.GetChild(0).localPosition = new Vector3(0, 450, 0);
        }
        cur_model.Add(vfx);
        StartCoroutine(ClearObject());
    }

    public void OnOffHeader(bool st)
    {
        Header.SetActive(st);
    }

    /// <summary>
    /// Waits 5 seconds, then destroys every object in cur_model, including ones from earlier calls.
    /// </summary>
    IEnumerator ClearObject()
    {
        yield return new WaitForSeconds(5);
        foreach (var item in cur_model)
        {
            Destroy(item);
        }
        if (def)
        {
            yield return new WaitForEndOfFrame();
            Destroy(gameObject);
        }
    }
}
