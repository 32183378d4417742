// Stand-in for UnityEngine audio: AudioClip, AudioSource, AudioListener (state only, no sound).
using System;

namespace UnityEngine
{
	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public sealed class AudioClip : Object
	{
		float[] m_Data = new float[0];
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
		public bool LoadAudioData() => true;
		public bool UnloadAudioData() => true;
		internal AudioClip() { }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[Math.Max(0, lengthSamples * channels)] };
		public bool GetData(float[] data, int offsetSamples) { Array.Copy(m_Data, Math.Min(offsetSamples * channels, m_Data.Length), data, 0, Math.Min(data.Length, Math.Max(0, m_Data.Length - offsetSamples * channels))); return true; }
		public bool SetData(float[] data, int offsetSamples) { Array.Copy(data, 0, m_Data, Math.Min(offsetSamples * channels, m_Data.Length), Math.Min(data.Length, Math.Max(0, m_Data.Length - offsetSamples * channels))); return true; }
	}

	public sealed class AudioSource : Behaviour
	{
		float m_StartedAt = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		/// <summary>
		/// Setting time does nothing here; in Unity it seeks the playback position.
		/// </summary>
		public float time { get => isPlaying ? Time.time - m_StartedAt : 0f; set { } }
		public bool isPlaying => m_StartedAt >= 0 && (loop || clip == null || Time.time - m_StartedAt < clip.length || clip.length == 0);
		public void Play() => m_StartedAt = Time.time;
		public void Play(ulong delay) => Play();
		/// <summary>
		/// The delay is ignored and playback starts at once, unlike Unity.
		/// </summary>
		public void PlayDelayed(float delay) => Play();
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() => m_StartedAt = -1f;
		/// <summary>
		/// Pause acts like Stop here, so UnPause restarts from zero; Unity resumes where it paused.
		/// </summary>
		public void Pause() => m_StartedAt = -1f;
		public void UnPause() => Play();
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
