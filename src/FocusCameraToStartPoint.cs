/*
 * A sequence step that tweens a camera pivot to a marker's position shifted ten units down, then
 * raises OnFinish when the tween completes. Initialize must run before Execute because it sets the
 * half-second duration and the offset; until then both are zero.
 */
using System;
using DG.Tweening;
using UnityEngine;

public  class FocusCameraToStartPoint: ISequence
{
    private float duration;
    private Vector3 offset;
    private Transform _cameraPivot;
    private Transform _markerPosition;

    public FocusCameraToStartPoint(Transform cameraPivot, Transform markerPosition)
    {
        this._cameraPivot = cameraPivot;
        this._markerPosition = markerPosition;
    }

    public FocusCameraToStartPoint(Transform cameraPivot)
    {
        
    }

    public event Action OnFinish;
    
    public void Initialize()
    {
        this.duration = 0.5f;
        this.offset = new Vector3(0, -10, 0);
    }

    public void Execute()
    {
        // The end point is read once, when the tween is created, so if the marker moves during the
        // tween the pivot still goes to the old point.
        this._cameraPivot.DOMove(this._markerPosition.position + this.offset, this.duration).OnComplete(this.Finish);
    }

    public void Finish()
    {
        this.OnFinish?.Invoke();
    }
}
