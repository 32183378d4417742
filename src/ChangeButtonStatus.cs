/*
 * A sequence step that sets a button's interactable flag and raises OnFinish right away, inside
 * the same Execute call. Initialize does nothing, so the step needs no setup before Execute.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChangeButtonStatus: ISequence
{
    private Button _button;
    private bool interactable;

    public event Action OnFinish;
    public ChangeButtonStatus(Button button, bool interactable)
    {
        this._button = button;
        this.interactable = interactable;
    }

    public void Initialize()
    {
      
    }

    public void Execute()
    {
        this._button.interactable = interactable;
        this.Finish();
    }

    public void Finish()
    {
        this.OnFinish?.Invoke();
    }
}
