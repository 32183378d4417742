/*
 * Runs ride speed challenges. Each frame it checks RuntimeData.challenges against the video
 * playback time and shows start and result effects through a single ChallengeView. Start creates
 * that view and requests the challenge list only when RoomManager.mode is 4. The flags
 * showChallengeStart and showChallengeFinish keep each start and result effect to one showing per
 * challenge. The nested ChallengeService turns GameRoom events into Challenge objects and
 * completion pairs. OnChallengeStarted and OnChallengeCompleted add to and update the reactive
 * list that ChallengeListView observes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jp.co.galvivio.Application.RoomManagement;
using UniRx;
using UnityEngine;

public class ChallengeListViewModel : MonoBehaviour
{
    private const string Speed = "speed";
    private const string Time = "time";

    private IReactiveCollection<ChallengeViewModel> _challengeViewModels = new ReactiveCollection<ChallengeViewModel>();
    private IReactiveProperty<bool> _activated = new ReactiveProperty<bool>();

    private List<int> listSPChallenge;

    public IReadOnlyReactiveCollection<ChallengeViewModel> ChallengeViewModels => _challengeViewModels;
    public IReadOnlyReactiveProperty<bool> Activated => _activated;

    private IChallengeService _challengeService;
    private VideoTimeService videoTime;
    ChallengeView challengeView;
    ChallengeView prefabChallenge;
    ChallengeListView challengeListView;
    private bool showChallengeFinish;
    private bool showChallengeStart;
    /// <summary>
    /// Speed samples for "AVARAGE" challenges, cleared whenever a challenge finishes.
    /// </summary>
    List<float> listSpeed;

    public interface IChallengeService
    {
        event Action<Challenge> ChallengeStarted;
        event Action<(ChallengeId challengeId, bool success)> ChallengeCompleted;
    }

    /// <summary>
    /// Subscribes to the GameRoom events in its constructor and unsubscribes in Dispose, so it
    /// stays attached to the room until disposed.
    /// </summary>
    public class ChallengeService : IChallengeService, IDisposable
    {
        public readonly GameRoom _gameRoom;

        public ChallengeService(GameRoom gameRoom)
        {
            _gameRoom = gameRoom;
            _gameRoom.ChallengeStartEventReceived += HandleChallengeStartEventReceived;
            _gameRoom.ChallengeFinishEventReceived += HandleChallengeFinishEventReceived;
        }

        private void HandleChallengeStartEventReceived(ChallengeDto dto)
        {
            // The dto id is cast straight to the ChallengeId enum.
            ChallengeStarted?.Invoke(new Challenge
            {
                Id = (ChallengeId)dto.id,
                Name = dto.name,
                EndTime = dto.endTime,
                Current = dto.current,
            });
        }

        private void HandleChallengeFinishEventReceived(ChallengeDto dto)
        {
            ChallengeCompleted?.Invoke(((ChallengeId)dto.id, dto.success));
        }

        public event Action<Challenge> ChallengeStarted;

        public event Action<(ChallengeId challengeId, bool success)> ChallengeCompleted;

        public void Dispose()
        {
            if (_gameRoom != null)
            {
                _gameRoom.ChallengeStartEventReceived -= HandleChallengeStartEventReceived;
                _gameRoom.ChallengeFinishEventReceived -= HandleChallengeFinishEventReceived;
            }
        }
    }

    async void Start()
    {
        int[] developList = { 20, 30, 40, 50, 60 };
        listSpeed = new List<float>();
        listSPChallenge = new List<int>(developList);
        videoTime = FindObjectOfType<VideoTimeService>();
        challengeListView = GetComponent<ChallengeListView>();
        if (RoomManager.mode == 4)
        {
            challengeView = challengeListView.InstantiateChallenge();
            challengeListView.OnOffChallenge(true);
            await Networking.Api.Challenge.GetChallengeList();
        }
    }

    private void OnDestroy()
    {
        if (_challengeService != null)
        {
            _challengeService.ChallengeStarted -= OnChallengeStarted;
            _challengeService.ChallengeCompleted -= OnChallengeCompleted;
        }
        _challengeViewModels.Clear();
    }

    void Update()
    {
        if (RuntimeData.challenges != null)
        {
            foreach (Challenges cha in RuntimeData.challenges.data)
            {
                // Challenges for other courses are skipped by comparing courseId as a string with
                // the current course ID.
                if (cha.courseId.ToString() != RuntimeData.courseInfo.ID) continue;
                // The window includes both ends, so at time 40 a challenge running from 10 to 40
                // is still active.
                if (!cha.complete && cha.startTime <= videoTime.GetTime() && videoTime.GetTime() <= cha.endTime)
                {
                    if (!showChallengeStart)
                    {
                        // The target selects the start effect index as target / 10, so 20 gives 2
                        // and 60 gives 6. Any other target shows the header with the challenge
                        // name instead. A calculatorMethod of "AVARAGE" picks the average effect
                        // set.
                        switch (cha.target)
                        {
                            case 20:
                                challengeView.ShowStartChallenge(2, challengeListView.VFXParent, cha.calculatorMethod == "AVARAGE" ? true : false);
                                break;
                            case 30:
                                challengeView.ShowStartChallenge(3, challengeListView.VFXParent, cha.calculatorMethod == "AVARAGE" ? true : false);
                                break;
                            case 40:
                                challengeView.ShowStartChallenge(4, challengeListView.VFXParent, cha.calculatorMethod == "AVARAGE" ? true : false);
                                break;
                            case 50:
                                challengeView.ShowStartChallenge(5, challengeListView.VFXParent, cha.calculatorMethod == "AVARAGE" ? true : false);
                                break;
                            case 60:
                                challengeView.ShowStartChallenge(6, challengeListView.VFXParent, cha.calculatorMethod == "AVARAGE" ? true : false);
                                break;
                            default:
                                challengeView.OnOffHeader(true);
                                challengeView._challengeName.text = cha.name;
                                break;
                        }
                        showChallengeStart = true;
                    }
                    // Measuring starts 3 seconds after startTime: with startTime 100, from time
                    // 103. "AVARAGE" adds a speed only while listSpeed is empty, so it holds one
                    // sample per challenge. "ONE_TIME" succeeds once the speed reaches the target,
                    // for example target 30 and speed 31.
                    if (showChallengeStart && cha.startTime + 3 <= videoTime.GetTime())
                    {
                        if (cha.calculatorMethod == "AVARAGE")
                        {
                            if (listSpeed.Count == 0)
                            {
                                listSpeed.Add(GameController.playerStats.Speed);
                            }
                        }
                        else if (cha.calculatorMethod == "ONE_TIME")
                        {
                            if (!cha.success && cha.target <= GameController.playerStats.Speed)
                            {
                                cha.success = true;
                            }
                        }
                    }
                    // Cleared while a challenge runs so that its result can show once after it
                    // ends.
                    showChallengeFinish = false;
                    Debug.Log($"CHCHCHCHCHCHCHCHCHCHCHCHCHCH " + cha.name + $" {cha.success}");
                    // Stops at the first active challenge, so later challenges are not checked in
                    // this frame.
                    break;
                }
                else if (!cha.complete && videoTime.GetTime() > cha.endTime)
                {
                    challengeView.OnOffHeader(false);
                    if (cha.calculatorMethod == "ONE_TIME")
                    {
                        if (cha.field == Speed && !showChallengeFinish)
                        {
                            challengeView.ShowCompleted(cha.success, challengeListView.VFXParent);
                            showChallengeFinish = true;
                            showChallengeStart = false;
                        }
                    }
                    else if (cha.calculatorMethod == "AVARAGE")
                    {
                        if (cha.field == Speed && !showChallengeFinish)
                        {                            
                            // For example, a target of 30 and an average of 31 show success.
                            challengeView.ShowCompleted(cha.target <= caculatorAVARAGE() ? true : false, challengeListView.VFXParent);
                            showChallengeFinish = true;
                            showChallengeStart = false;
                            listSpeed.Clear();
                        }
                    }
                    // The start flag and samples are reset for every ended challenge, whatever its
                    // field.
                    showChallengeStart = false;
                    listSpeed.Clear();
                    cha.complete = true;
                }
                else if (!showChallengeStart)
                {
                    challengeView.OnOffHeader(false);
                }
            }
        }
    }

    /// <summary>
    /// Averages listSpeed: [28, 34] gives 31. An empty list gives 0/0 = NaN, and target &lt;= NaN
    /// is false, so the result shows as failed.
    /// </summary>
    private float caculatorAVARAGE()
    {
        float total = 0f;
        foreach(float sp in listSpeed)
        {
            total += sp;
        }
        return total/listSpeed .Count;
    }

    private void OnChallengeStarted(Challenge challenge)
    {
        _challengeViewModels.Add(new ChallengeViewModel(challenge));
    }

    /// <summary>
    /// Ids with no matching view model are ignored.
    /// </summary>
    private void OnChallengeCompleted((ChallengeId challengeId, bool success) payload)
    {
        var cViewModel = _challengeViewModels.FirstOrDefault(x => x.Id == payload.challengeId);
        if (cViewModel != null)
            cViewModel.MarkCompleted(payload.success);
    }
}
