// Stand-in for the Vimeo Unity SDK (namespaces Vimeo, Vimeo.Player, Vimeo.Controls.Player): the video record
// (with this game's categories), the player with its Unity VideoPlayer controller, and the play button.
// Nothing talks to vimeo.com: the player plays what its VideoPlayer is given.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace Vimeo
{
	public class VimeoVideo
	{
		public int id;
		public string name;
		public string description;
		public string uri;
		public List<string> categories = new List<string>();
	}
}

namespace Vimeo.Player
{
	public class VideoController : MonoBehaviour
	{
		public VideoPlayer videoPlayer;
	}

	public class VimeoPlayer : MonoBehaviour
	{
		public VideoController controller;
		public event Action OnPlay;

		public void Play()
		{
			controller.videoPlayer.Play();
			OnPlay?.Invoke();
		}

		public double GetPlaytime() => controller == null || controller.videoPlayer == null ? 0 : controller.videoPlayer.time;
	}
}

namespace Vimeo.Controls.Player
{
	public class PlayButton : MonoBehaviour
	{
		public bool ShowsPlayImage { get; private set; } = true;

		public void SetPlayImage() => ShowsPlayImage = true;
	}
}
