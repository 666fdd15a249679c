using System;
using UnityEngine;

/// <summary>
/// BGM and sound-effect volumes are set separately, and endAction may be left out.
/// </summary>
public interface ISoundController
{
	void Init(float _defVolume);
	void PlayBGM(AudioClip audio1, AudioClip audio2);
	void StopBGM();
	void PlaySe(AudioClip seClip, Action endAction = null);
	void PlaySeOnly(AudioClip seClip, Action endAction = null);
	void SetSeVolume(float volume);
	void SetBgmVolume(float volume);
}
