// Stand-in for UnityEngine.Video: a VideoPlayer that decodes nothing. Prepare completes on the next frame,
// Play advances time with Time.deltaTime, and the end of a known length fires loopPointReached. Without
// real media the length stays 0 (unknown) and playback never ends on its own.
namespace UnityEngine.Video
{
	public enum VideoSource { VideoClip = 0, Url = 1 }
	public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

	public sealed class VideoClip : Object
	{
		public double length;
		public double frameRate;
		public string originalPath;
	}

	public sealed class VideoPlayer : MonoBehaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public delegate void ErrorEventHandler(VideoPlayer source, string message);

		public event EventHandler prepareCompleted;
		public event EventHandler loopPointReached;
		public event ErrorEventHandler errorReceived;

		public VideoSource source = VideoSource.VideoClip;
		public VideoRenderMode renderMode = VideoRenderMode.MaterialOverride;
		public bool playOnAwake = true;
		public bool isLooping;

		[SerializeField] string m_Url;
		[SerializeField] VideoClip m_Clip;
		bool m_Preparing, m_PlayWhenPrepared;
		double m_Time;

		public string url { get => m_Url; set { if (m_Url != value) Stop(); m_Url = value; } }
		public VideoClip clip { get => m_Clip; set { if (m_Clip != value) Stop(); m_Clip = value; } }
		public bool isPrepared { get; private set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// A url source reports length and frameRate as 0 here even after preparing, so it never
		/// ends, loops or has a frame number. Unity reads these values from the media once it is
		/// prepared.
		/// </summary>
		public double length => m_Clip != null && source == VideoSource.VideoClip ? m_Clip.length : 0d;
		public double frameRate => m_Clip != null && source == VideoSource.VideoClip ? m_Clip.frameRate : 0d;
		public long frame { get => frameRate > 0d ? (long)(m_Time * frameRate) : -1; set => time = frameRate > 0d ? value / frameRate : 0d; }
		public double time { get => m_Time; set => m_Time = length > 0d ? System.Math.Min(System.Math.Max(0d, value), length) : System.Math.Max(0d, value); }

		void Start() { if (playOnAwake) Play(); }

		public void Prepare()
		{
			if (isPrepared || m_Preparing) return;
			m_Preparing = true;
		}

		public void Play()
		{
			m_PlayWhenPrepared = true;
			if (isPrepared) Begin();
			else Prepare();
		}

		public void Pause()
		{
			isPlaying = m_PlayWhenPrepared = false;
			if (!isPrepared) Prepare();
		}

		public void Stop()
		{
			isPlaying = isPrepared = m_Preparing = m_PlayWhenPrepared = false;
			m_Time = 0d;
		}

		void Begin()
		{
			isPlaying = true;
			m_PlayWhenPrepared = false;
		}

		void Update()
		{
			if (m_Preparing)
			{
				m_Preparing = false;
				bool hasSource = source == VideoSource.Url ? !string.IsNullOrEmpty(m_Url) : m_Clip != null;
				if (!hasSource)
				{
					m_PlayWhenPrepared = false;
					errorReceived?.Invoke(this, "VideoPlayer cannot play: no " + (source == VideoSource.Url ? "url" : "clip") + " is set.");
					return;
				}
				isPrepared = true;
				prepareCompleted?.Invoke(this);
				if (m_PlayWhenPrepared) Begin();
				return;
			}
			if (!isPlaying) return;
			m_Time += Time.deltaTime;
			double len = length;
			if (len > 0d && m_Time >= len)
			{
				if (isLooping) m_Time -= len;
				else { m_Time = len; isPlaying = false; }
				loopPointReached?.Invoke(this);
			}
		}
	}
}
