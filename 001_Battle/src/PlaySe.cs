using System;
using UnityEngine;

public class PlaySe : MonoBehaviour
{
	private AudioSource source;
	private Action endAction;

	public void Play(float volume, AudioClip clip, Action endAction)
	{
		this.endAction = endAction;
		// An existing AudioSource is reused.
		source = gameObject.GetComponent<AudioSource>();
		if (source == null) source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.Play();
	}

	private void Update()
	{
		// Once playback stops, endAction runs once and the whole GameObject is destroyed.
		if (source == null || source.isPlaying) return;
		source = null;
		if (endAction != null) endAction();
		Destroy(gameObject);
	}
}
