using UnityEngine;
using DG.Tweening;

/// <summary>
/// interface cho mỗi seaquence
/// </summary>
public interface ISequence
{
    /// <summary>
    /// func để setup cho chuỗi sequence và đăng kí những data cần thiết
    /// </summary>
    void Initialize();
    /// <summary>
    /// execute sequence
    /// </summary>
    void Execute();
    /// <summary>
    /// func gọi khi sequence kết thúc
    /// </summary>
    void Finish();
    event System.Action OnFinish;
}

/// <summary>
/// Turns the camera pivot one full circle around its local Y axis over 1.5 seconds. SetRelative
/// adds the 360 degrees to the current angle, so the turn works from any starting rotation.
/// FastBeyond360 makes it spin the full circle rather than take the shortest path, which would be
/// no turn at all.
/// </summary>
public class RotateMap : ISequence
{
    public event System.Action OnFinish;
    private float duration;
    //pivot của camera
    private Transform _cameraPivot;

    public RotateMap(Transform cameraPivot)
    {
        _cameraPivot = cameraPivot;
    }
    /// <summary>
    /// setup thời gian xoay
    /// </summary>
    public void Initialize()
    {
        duration = 1.5f;
    }

    public void Execute()
    {
        //xoay 360 trên trục y
        _cameraPivot.DOLocalRotate(new Vector3(0, 360, 0), duration, RotateMode.FastBeyond360).SetRelative(true).SetEase(Ease.Linear).OnComplete(Finish); ;
    }

    public void Finish()
    {
        OnFinish?.Invoke();
    }
}

/// <summary>
/// Narrows the camera field of view to 5 over one second.
/// </summary>
public class ZoomStartPoint : ISequence
{
    public event System.Action OnFinish;
    //điểm bắt đầu
    private Transform _startPoint;
    //narrow FOV
    private float zoomFactor;
    private float duration;
    //camera chính
    private Camera _camera;
    private bool isFinished;

    public ZoomStartPoint(Transform startPoint, Camera camera)
    {
        _startPoint = startPoint;
        _camera = camera;
    }
    /// <summary>
    /// setup thời gian di chuyển
    /// </summary>
    public void Initialize()
    {
        zoomFactor = 5f;
        duration = 1f;
        isFinished = false;
    }

    public void Execute()
    {
        // Starts from whatever field of view the camera has now, so calling it again tweens from
        // the zoomed value.
        DOVirtual.Float(_camera.fieldOfView, zoomFactor, duration, (value) => { _camera.fieldOfView = value; }).OnComplete(Finish);
    }

    public void Finish()
    {
        // OnFinish fires at most once until Initialize clears isFinished again.
        if(!isFinished)
        {
            OnFinish?.Invoke();
            isFinished = true;
        }       
    }
}
/// <summary>
/// class để runner các sequence
/// </summary>
public class SequenceRunner : ISequence
{
    public event System.Action OnFinish;
    private ISequence[] _sequences;
    //first sequence
    private ISequence _root;

    public SequenceRunner(params ISequence[] sequences)
    {
        _sequences = sequences;
    }
    /// <summary>
    /// setup sequence
    /// </summary>
    public void Initialize()
    {
        // With an empty array nothing is wired and _root stays null.
        if (_sequences.Length > 0)
        {
            //cho sequence đầu tiên thành mảng gốc
            _root = _sequences[0];
            //initialize từng sequence một
            foreach(var sequence in _sequences)
            {
                sequence.Initialize();
            }
            //nếu chỉ có 1 sequence thì finish khi sequence đầu tiên kết thúc
            if (_sequences.Length == 1)
            {
                _root.OnFinish += Finish;
            }
            else
            {
                //event onfinish của sequence thứ n gọi start sequene n+1
                for (int i = 0; i < _sequences.Length-1; i++)
                {
                    // Each sequence's OnFinish starts the next one. Calling Initialize again adds
                    // these handlers a second time, so every step after the first would run twice.
                    _sequences[i].OnFinish += _sequences[i+1].Execute;
                }
                //sequence cuối cùng thì gọi hàm Finish
                _sequences[_sequences.Length-1].OnFinish += Finish;
            }
            
        }
    }

    public void Execute()
    {
        // Only the first sequence is started here; the rest follow through the OnFinish chain, so
        // Initialize must run first.
        _root.Execute();
    }

    public void Finish()
    {
        OnFinish?.Invoke();
    }
}
