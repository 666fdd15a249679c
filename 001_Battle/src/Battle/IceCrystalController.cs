/*
 * Plays a crystal's animations. Init takes the first child that has an Animation component and
 * records its clip names in order, and the play methods then pick clips by position: 0 for entry,
 * 2 for hit, 3 for break, with 1 played after entry and after hit. Each play method stops the
 * other two coroutines before starting its own, so one sequence runs at a time. The break sequence
 * ends by destroying the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	public class IceCrystalController : MonoBehaviour
	{
		public enum AnimaType
		{
			IN,
			LOOP,
			HIT,
			BREAK,
		}

		//割れた時とかのアニメーション
		private Animation myAnimation;
		public CrystalType crystalType;
		private List<string> animationName = new List<string> ();

		void OnDestroy(){
			animationName.Clear ();
			myAnimation = null;
		}

		public void Init(CrystalType type){
			crystalType = type;
			// Names are appended, not replaced. The coroutines use indexes 0 to 3, so the first
			// child with an Animation needs at least four clips.
			myAnimation = null;

			foreach(Transform child in transform){
				myAnimation = child.GetComponent<Animation> ();
				if (myAnimation != null) {
					break;
				}
			}

			if (myAnimation == null) {
				return;
			}

			foreach (AnimationState state in myAnimation) {
				animationName.Add (state.name);
			}
		}

		public void PlayAnima(AnimaType animatype){
			switch (animatype) {
			//出てくるアニメ
			case AnimaType.IN:
				PlayInAnimation ();
				break;
			//待機
			case AnimaType.LOOP:
				// LOOP starts nothing here. Clip 1 is reached only at the end of the entry or hit
				// sequence.
				break;
			//攻撃喰らったアニメ
			case AnimaType.HIT:
				PlayHitAnimation ();
				break;
			//壊れた時のアニメ
			case AnimaType.BREAK:
				PlayBreakAnimation ();
				break;
			}
		}

		//Destroy遅延のためのメソッド
		public void AutoDestroy(){
			// Stops every running sequence, including a break in progress. The object is then
			// destroyed once clip 3 is no longer playing, or on the next frame if it is not
			// playing.
			StopAllCoroutines ();
			StartCoroutine ("AutoDestroyCoroutine");
		}

		//出てくるアニメ
		private void PlayInAnimation(){
			// Unity cannot start a coroutine on an inactive object, so an inactive crystal skips
			// the animation.
			if (!gameObject.GetActive ()) {
				return;
			}

			//他のコルーチン止める
			StopCoroutine ("HitAnimation");
			StopCoroutine ("BreakAnimation");

			StartCoroutine ("InAnimation");
		}

		//ダメージ喰らったアニメ
		private void PlayHitAnimation(){
			if (!gameObject.GetActive ()) {
				return;
			}

			//他のコルーチン止める
			StopCoroutine ("InAnimation");
			StopCoroutine ("BreakAnimation");
			StartCoroutine ("HitAnimation");
		}

		//壊れた時のアニメ
		private void PlayBreakAnimation(){
			if (!gameObject.GetActive ()) {
				return;
			}

			//他のコルーチン止める
			StopCoroutine ("InAnimation");
			StopCoroutine ("HitAnimation");
			StartCoroutine ("BreakAnimation");
		}

		private IEnumerator InAnimation(){

			// Rewinding to 0 restarts the clip even if it is already playing.
			myAnimation [animationName [0]].time = 0f;
			myAnimation.Play (animationName [0]);

			while (myAnimation.IsPlaying (animationName [0])) {
				yield return Waits.Wait;
			}

			myAnimation.Play (animationName [1]);

		}

		private IEnumerator HitAnimation(){

			myAnimation [animationName [2]].time = 0f;
			myAnimation.Play (animationName [2]);

			while (myAnimation.IsPlaying (animationName [2])) {
				yield return Waits.Wait;
			}
		
			myAnimation.Play (animationName [1]);

		}

		private IEnumerator BreakAnimation(){
			
			myAnimation [animationName [3]].time = 0f;
			myAnimation.Play (animationName [3]);

			while (myAnimation.IsPlaying (animationName [3])) {
				yield return Waits.Wait;
			}

			if (gameObject != null) {
				Destroy (gameObject);
			}

		}

		private IEnumerator AutoDestroyCoroutine(){

			while (myAnimation.IsPlaying (animationName [3])) {
				yield return Waits.Wait;
			}

			Destroy (gameObject);

		}

	}
}
