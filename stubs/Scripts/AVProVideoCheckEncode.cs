// Stand-in for AVProVideoCheckEncode (a helper over AVPro Video that opens a downloaded video to see whether
// it decodes). Without a decoder it checks that the file is there and not empty, and answers at the next frame.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class AVProVideoCheckEncode : MonoBehaviour
{
	public void StartCheckVideo(string videoPath, Action onError, Action onSuccess)
	{
		StartCoroutine(Check(videoPath, onError, onSuccess));
	}

	private IEnumerator Check(string videoPath, Action onError, Action onSuccess)
	{
		yield return null;
		bool playable = !string.IsNullOrEmpty(videoPath) && File.Exists(videoPath) && new FileInfo(videoPath).Length > 0;
		if (playable) onSuccess?.Invoke();
		else onError?.Invoke();
	}
}
