/*
 * Waits one fixed update at a time until every child Animation has stopped, then until every
 * ParticleSystem is dead, counting inactive children too, and then destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectRemover : MonoBehaviour {

	private IEnumerator Start()
	{
		var animations = GetComponentsInChildren<Animation>(true);
		var particles = GetComponentsInChildren<ParticleSystem>(true);
		foreach (var anim in animations) {
			while (anim != null && anim.isPlaying) {
				yield return new WaitForFixedUpdate();
			}
		}
		foreach (var ps in particles) {
			while (ps != null && ps.IsAlive()) {
				yield return new WaitForFixedUpdate ();
			}
		}
		Destroy (gameObject);
	}
}
