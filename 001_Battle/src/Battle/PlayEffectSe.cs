/*
 * Plays an effect's sound once, removes its SoundManager entry by key when the clip ends, and
 * destroys the object unless init has marked it as a hit effect.
 */
using UnityEngine;
using System.Collections;

namespace Battle
{
	public class PlayEffectSe : MonoBehaviourCustom
	{
		public AudioSource audioSource;
		public int key;
		public bool isHitEffe = false;

		void Start() 
		{
			if (null == audioSource || isHitEffe) 
				return;

			StartCoroutine(playingSe());
		}

		/// <summary>
		/// A missing audioSource is taken from this object, with its clip set to SoundManager
		/// EffectSE[1].
		/// </summary>
		public void init()
		{
			isHitEffe = true;
			if (audioSource == null) {
				audioSource = this.gameObject.GetComponent<AudioSource> ();
				if(audioSource != null)
				audioSource.clip = Singleton<SoundManager> .Instance.EffectSE[1];
			}
			StartCoroutine(playingSe());
		}

		private IEnumerator playingSe()
		{
			Singleton<SoundManager>.Instance.effectVolumeUnification( audioSource );
			audioSource.Play();
			yield return new WaitForSeconds(audioSource.clip.length);
			Singleton<SoundManager>.Instance.deleteDicEffectSe(key);	
			if (!isHitEffe) 
			{
				GameObject.Destroy(this.gameObject);
			}
		}
	}
}
