/*
 * Tracks which famous place a course video has reached and whether its description should be on
 * screen. Only when RoomManager.mode is 4 does Start hook the start-time tracker, load this
 * course's places in VideoTime order and enable Update. Each frame, Update asks IVideoTimeService
 * for the playback time and makes the last place already passed current. IsShowPlaceDescription
 * then stays true, while the game is racing, for 8 seconds of unscaled time after each change.
 */
using jp.co.galvivio.Application.RoomManagement;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class FamousPlaceViewModel : MonoBehaviour
{
    private List<FamousPlace> _placeList = new List<FamousPlace>();
    private IReactiveProperty<FamousPlace> _currentPlace = new ReactiveProperty<FamousPlace>();
    /// <summary>
    /// Unscaled time at which the current place was set. It is null while there is none, which
    /// makes the passed time read 0.
    /// </summary>
    private float? _currentPlaceStartTime = 0;
    public IReadOnlyReactiveProperty<FamousPlace> CurrentPlace => this._currentPlace;
    /// <summary>
    /// Re-evaluated every frame; as a ReactiveProperty it only notifies when the result flips.
    /// </summary>
    public IReadOnlyReactiveProperty<bool> IsShowPlaceDescription => this.UpdateAsObservable()
        .Select(v => RoomManager.mode == 4 && this.gameController.IsRacing && this._currentPlace.Value != null && this.PassedTimeSinceStartShowAPlace < DEFAULT_SHOWING_TIME)
        .ToReadOnlyReactiveProperty();

    private float PassedTimeSinceStartShowAPlace => this._currentPlaceStartTime.HasValue ? Time.unscaledTime - this._currentPlaceStartTime.Value : 0;

    private const float DEFAULT_SHOWING_TIME = 8f;


    #region Inject

    private IVideoTimeService _timer;
    private IFamousPlaceService _famousPlaceService;
    #endregion
    private bool _activated = false;

    [SerializeField]
    GameController gameController;

    private async void Awake()
    {
        // Taken from the same GameObject, e.g. a VideoTimeService, so Update needs one attached
        // there.
        this._timer = this.GetComponent<IVideoTimeService>();
        this._famousPlaceService = new FamousPlaceService();
        this.gameController = FindObjectOfType<GameController>();

    }
    private void Start()
    {
        if (RoomManager.mode == 4)
        {
            // ReactiveProperty publishes only on a changed value, so the start time resets when a
            // new place is reached, not on each frame's identical assignment.
            this._currentPlace.Subscribe(v =>
            {
                if (v != null)
                {
                    this._currentPlaceStartTime = Time.unscaledTime;
                }
                else
                {
                    this._currentPlaceStartTime = null;
                }
            }).AddTo(this);

            this.LoadPlaces();
            this.Reset();
            Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAABBVBBVBVBVBV " + _placeList.Count);
            this._activated = true;

        }
    }
    private void LoadPlaces()
    {
        this._placeList.Clear();
        _placeList = new List<FamousPlace>();
        // Keeps only entries whose courseId, as text, equals the current course ID.
        foreach(var item in RuntimeData.listPlaces.data)
        {
            if(item.courseId.ToString() == RuntimeData.courseInfo.ID)
            {
                FamousPlace place = new FamousPlace();
                place.Name = item.name;
                place.Description = item.description;
                place.ImageUrl = null;
                place.VideoTime = item.videoTime;

                _placeList.Add(place);
            }
        }
     
        Debug.LogError(string.Format("Place list count : {0}", _placeList.Count));

        // Ascending VideoTime, which Update's LastOrDefault depends on.
        this._placeList.Sort();
    }
    private void Reset()
    {
        this._currentPlace.Value = null;
    }

    /// <summary>
    /// Pauses or resumes the per-frame place lookup; the current place keeps its last value while
    /// paused.
    /// </summary>
    public void SetActive(bool status)
    {
        this._activated = status;
    }

    private void Update()
    {
        if (!this._activated)
        {
            return;
        }

        var time = this._timer.GetTime();
        // Only strictly earlier times count. With places at 20 and 45 and time 30, the place at 20
        // is current; before 20 the value is null and the panel hides.
        this._currentPlace.Value = this._placeList.Where(place => place.VideoTime < time).LastOrDefault();

    }




    public interface IVideoTimeService
    {
        float GetTime();
    }


    public interface IFamousPlaceService
    {
        IEnumerable<FamousPlace> GetFamousPlaces();
    }

    public class FamousPlaceService : IFamousPlaceService
    {
        public IEnumerable<FamousPlace> GetFamousPlaces()
        {
            // Deferred Select: each enumeration builds fresh FamousPlace objects from the course's
            // PlaceList.
            return RuntimeData.courseInfo.PlaceList.Select(x => new FamousPlace()
            {
                Name = x.Name,
                Description = x.Description,
                ImageUrl = x.ImageUrl,
                VideoTime = x.VideoTime,
            });
        }
    }

    public class MockFamousPlaceService : IFamousPlaceService
    {
        public IEnumerable<FamousPlace> GetFamousPlaces()
        {
            // Three demo places, all at VideoTime 20.
            return new List<FamousPlace>()
            {
                new FamousPlace()
                {
                    Name="Demo 0",
                    Description = "Demo 0 description ...........",
                    VideoTime = 20,
                },
                new FamousPlace()
                {
                    Name="Demo 1",
                    Description = "Demo 1 description ...........",
                    VideoTime = 20,
                },
                new FamousPlace()
                {
                    Name="Demo 2",
                    Description = "Demo 2 description ...........",
                    VideoTime = 20,
                },
            };
        }
    }
}
