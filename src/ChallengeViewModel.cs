/*
 * Wraps a Challenge for the view. MarkCompleted writes the result into the model before emitting
 * Completed, so subscribers read IsSuccess already set.
 */
using System;
using UniRx;
using UnityEngine;

public class ChallengeViewModel
{
    private Challenge _model;
    private ISubject<Unit> _completedSubject = new Subject<Unit>();

    public ChallengeViewModel(Challenge model)
    {
        _model = model;
    }

    public string Name => _model.Name;
    public ChallengeId Id => _model.Id;
    public bool IsCompleted => _model.IsCompleted;
    public bool IsSuccess => _model.IsSuccess;
    public IObservable<Unit> Completed => _completedSubject;

    public void MarkCompleted(bool isSuccess)
    {
        _model.IsSuccess = isSuccess;
        _model.IsCompleted = true;
        _completedSubject.OnNext(Unit.Default);
    }
}
