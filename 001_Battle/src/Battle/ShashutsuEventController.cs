/*
 * Positions a skill effect object and spawns copies of its named child effects on targets the
 * skill passes through. StartTsuiju and StartSetti run one positioning coroutine at a time, either
 * following the hit target each tick or pinning to where it was. The _X variants also flatten the
 * height to ground level. HitPenetrate queues pierced targets, and Effect_Tsuiju or Effect_Setti
 * starts, once per instance, a watcher that drains the queue every tick and spawns a delayed clone
 * for each entry. The place value picks the whole target (0) or the hit collider (any other
 * value).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// シャシュツ演出を表示する。
	/// </summary>
	public class ShashutsuEventController : MonoBehaviour
	{
		/// <summary>
		/// 追従対象の座標情報
		/// </summary>
		Transform hitTargetTrans;

		/// <summary>
		/// 追従対象の座標情報
		/// </summary>
		Transform partsTrans;

		/// <summary>
		/// 位置追従演出を実施しているフラグ
		/// </summary>
		bool isTsuijuRunnning = false;

		/// <summary>
		/// 設置演出を実施しているフラグ
		/// </summary>
		bool isSettiRunnning = false;

		/// <summary>
		/// 地表演出フラグ(Y軸を地表に固定する) </summary>
		bool ground = false;

		/// <summary> 	miniCharactorのコントローラー </summary>
		AdventureMiniCharaController ctrlChara;

		/// <summary>
		/// 貫通したオブジェクトのリスト
		/// 貫通エフェクトを出すため
		/// </summary>
		List<Transform> hitPenetrateList = new List<Transform>();

		/// <summary>
		/// 貫通したオブジェクトのパーツのリスト
		/// 貫通エフェクトを出すため
		/// </summary>
		List<Transform> hitPartsPenetrateList = new List<Transform>();

		/// <param name="hitTargetTrans">貫通した敵</param>
		/// <param name="partsTrans">貫通した敵の部位(被弾判定の当たったコライダ。)</param>
		public void HitPenetrate(Transform hitTargetTrans, Transform partsTrans)
		{
			// Each list holds a target once until the watcher drains it; after that the same
			// target can be queued again.
			if (!hitPenetrateList.Contains(hitTargetTrans))
			{
				hitPenetrateList.Add(hitTargetTrans);
			}

			if (!hitPartsPenetrateList.Contains(partsTrans))
			{
				hitPartsPenetrateList.Add(partsTrans);
			}
		}

		/// <summary>
		/// miniCharctorのコントールを取得
		/// </summary>
		public void SetAdventureCharaData(AdventureMiniCharaController chara)
		{
			ctrlChara = chara;
		}

		/// <summary>
		/// 位置を維持するためのTransformを判定
		/// </summary>
		/// <param name="hitTargetTrans">被弾対象のTransform.</param>
		/// <param name="partsTrans">被弾対象のパーツのコライダー.</param>
		public void SetHitTargetTrans(Transform hitTargetTrans, Transform partsTrans)
		{
			this.hitTargetTrans = hitTargetTrans;
			this.partsTrans = partsTrans;
		}

		/// <summary>追従演出開始.</summary>
		/// <param name="place">The place.</param>
		public void StartTsuiju(int place)
		{
			// Stopping both first keeps only one coroutine writing this object's position.
			StopCoroutine("SettiCoroutine");
			StopCoroutine("TsuijuCoroutine");
			StartCoroutine("TsuijuCoroutine", place);
		}

		/// <summary>設置演出開始.</summary>
		public void StartSetti(int place)
		{
			StopCoroutine("TsuijuCoroutine");
			StopCoroutine("SettiCoroutine");
			StartCoroutine("SettiCoroutine", place);
		}

		/// <summary>追従演出開始(地表のエフェクト)。</summary>
		/// <param name="place">The place.</param>
		public void StartTsuiju_X(int place)
		{
			StopCoroutine("SettiCoroutine");
			StopCoroutine("TsuijuCoroutine");
			// Nothing in this class resets ground, so later Start calls on this instance keep the
			// ground height.
			ground = true;
			StartCoroutine("TsuijuCoroutine", place);
		}

		/// <summary>設置演出開始。(地表のエフェクト).</summary>
		public void StartSetti_X(int place)
		{
			StopCoroutine("TsuijuCoroutine");
			StopCoroutine("SettiCoroutine");
			ground = true;
			StartCoroutine("SettiCoroutine", place);
		}

		/// <summary>追従演出を再生指示する。</summary>.
		/// <param name="args">演出生成情報</param>
		public void Effect_Tsuiju(string args)
		{
			// The running flag is never cleared, so only the first call per instance starts a
			// watcher and later arguments are ignored.
			if (isTsuijuRunnning)
				return;

			isTsuijuRunnning = true;
			ShashutsuEventParams effectParams = GetParams(args);
			effectParams.IsTsuiju = true;

			StartCoroutine(ObserveInstantiateEffect(effectParams));
		}

		/// <summary>設置演出を再生指示する。</summary>
		/// <param name="args">演出生成情報</param>
		public void Effect_Setti(string args)
		{
			if (isSettiRunnning)
				return;

			isSettiRunnning = true;

			ShashutsuEventParams effectParams = GetParams(args);
			effectParams.IsTsuiju = false;

			StartCoroutine(ObserveInstantiateEffect(effectParams));
		}

		/// <summary>追従演出を行う。</summary>
		/// <returns>The tsuiju coroutine.</returns>
		IEnumerator TsuijuCoroutine(int place)
		{
			// The target is chosen once, and the loop ends when that Transform is destroyed.
			Transform target = place == 0 ? hitTargetTrans : partsTrans;
			while (target != null)
			{
				var targetposition = target.position;
				if (ground)
				{
					if (ctrlChara != null)
					{
						// The height comes from the mini character's ground level when one is set,
						// otherwise it is 0.
						targetposition.y = ctrlChara.GetZeroPos();
					}
					else
					{
						targetposition.y = 0.0f;
					}
				}

				transform.position = targetposition;

				yield return Waits.Wait;
			}
		}

		/// <summary>設置演出を行う。</summary>
		/// <returns>The setti coroutine.</returns>
		IEnumerator SettiCoroutine(int place)
		{
			// If the target is already gone, the pinned position stays at the origin apart from
			// any ground height.
			Vector3 keepPosition = Vector3.zero;
			Transform target = place == 0 ? hitTargetTrans : partsTrans;

			if (target != null)
			{
				keepPosition = target.position;
			}

			if (ground)
			{
				if (ctrlChara != null)
				{
					keepPosition.y = ctrlChara.GetZeroPos();
				}
				else
				{
					keepPosition.y = 0.0f;
				}
			}

			// The loop lasts while hitTargetTrans exists, whatever place chose, and ends at once
			// if it is null.
			while (hitTargetTrans != null)
			{
				transform.position = keepPosition;

				yield return Waits.Wait;
			}
		}

		/// <summary>
		/// エフェクト生成要求を監視する。
		/// </summary>
		/// <returns>The instantiate effect.</returns>
		/// <param name="effectParams">エフェクト生成情報.</param>
		IEnumerator ObserveInstantiateEffect(ShashutsuEventParams effectParams)
		{
			// Runs until the object or its coroutines are stopped. Example: place 0 with a queue
			// of A, a destroyed entry and B starts two spawns and then empties the queue.
			while (true)
			{
				// 当たった敵を貫通した場合のエフェクト生成
				if (effectParams.place == 0)
				{
					if (hitPenetrateList.Count > 0)
					{
						for (int i = 0; i < hitPenetrateList.Count; i++)
						{
							if (hitPenetrateList[i] != null)
							{
								StartCoroutine(InstantiateEffect(effectParams, hitPenetrateList[i]));
							}
						}
						hitPenetrateList.Clear();
					}
				}

				// 被弾したコライダに対しての貫通エフェクト生成
				if (effectParams.place != 0)
				{
					if (hitPartsPenetrateList.Count > 0)
					{
						for (int i = 0; i < hitPartsPenetrateList.Count; i++)
						{
							if (hitPartsPenetrateList[i] != null)
							{
								StartCoroutine(InstantiateEffect(effectParams, hitPartsPenetrateList[i]));
							}
						}
						hitPartsPenetrateList.Clear();
					}
				}
				yield return Waits.Wait;
			}
		}

		/// <summary>
		/// エフェクトを生成する。
		/// </summary>
		/// <returns>The instantiate effect.</returns>
		/// <param name="effectParams">エフェクト生成。</param>
		/// <param name="target">Target.</param>
		IEnumerator InstantiateEffect(ShashutsuEventParams effectParams, Transform target)
		{
			int time = 0;
			// Waits effectParams.time ticks first; time 3 means three Waits.Wait yields, and zero
			// or less skips the wait.
			while (time < effectParams.time)
			{
				yield return Waits.Wait;
				++time;
			}

			// transform.Find looks up the template among this object's children by name or path. A
			// missing template or a destroyed target means no spawn.
			if (target == null || transform.Find(effectParams.effectName) == null)
			{
				yield break;
			}

			// The clone is made without a parent and gets sound and removal components added.
			GameObject effect = (GameObject)Instantiate(transform.Find(effectParams.effectName).gameObject);
			effect.SetActive(true);
			effect.AddComponent<SoundEventController>();
			effect.AddComponent<EffectRemover>();

			if (effectParams.IsTsuiju)
			{
				StartCoroutine(TrackingTarget(effect.transform,target));
			}
			else
			{
				effect.transform.position = target.position;
			}
		}

		/// <summary>追従演出のエフェクトを追従対象に追従させる.</summary>
		/// <returns>The target.</returns>
		/// <param name="effectTrans">エフェクト側のTransform情報</param>
		/// <param name="targetTrans">追従対象のTransform情報</param>
		IEnumerator TrackingTarget(Transform effectTrans, Transform targetTrans)
		{
			// Follows until either the effect or the target is destroyed.
			while (effectTrans != null && targetTrans != null)
			{
				effectTrans.position = targetTrans.position;
				yield return Waits.Wait;
			}
		}

		/// <summary>
		/// 入力情報から生成情報を取得する。
		/// </summary>
		/// <returns>The parameters.</returns>
		/// <param name="args">Arguments.</param>
		private ShashutsuEventParams GetParams(string args)
		{
			// Expects at least three arguments: effect name, delay in ticks and place. Fewer
			// throws an index error.
			string[] argument = args.GetArgs();

			ShashutsuEventParams param = new ShashutsuEventParams
			{
				effectName = argument[0],
				time = argument[1].ToInt32(),
				place = argument[2].ToInt32()
			};

			return param;
		}
	}
}
