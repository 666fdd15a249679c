/*
 * Implements the blind ailment with its own countdown, which follows the base loop but adds a
 * face-following overlay. The overlay is spawned when a face bone is found, parented to the actor
 * and moved to the bone every tick. On the blinded player's own client the looping debuff effect
 * shows and the overlay hides; on other clients the reverse holds. Both hide while the battle is
 * held or an ult plays. OnDestroy removes the overlay, since Clear only destroys the base effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 暗闇
	/// </summary>
	public class Blind : BaseStatusAilment
	{
		/// <summary>The face point.</summary>
		Transform facePosition;

		/// <summary>The 1 blind effect.</summary>
		GameObject blindEffect;

		/// <summary>The 1 blind effect position.</summary>
		Vector3 blindEffectPosition = Vector3.zero;

		protected override void Awake()
		{
			statusAilmentType = StatusAilment.Blind;
		}

		void OnDestroy()
		{
			// クローズ時はエフェクトも削除する
			if (blindEffect != null)
			{
				Destroy(blindEffect);
			}
		}

		protected override int GetStatusAilmentTime()
		{
			// BlindResist is truncated to an int percent. At resist 50, 450 ticks become 225, and
			// resist 100 or more gives zero or less, which ends the ailment at once.
			return (int)(450.0f * (1.0f + (int)status.BlindResist * 0.01f * -1));
		}

		/// <summary>状態異常を反映するコルチーン.</summary>
		/// <param name="time">状態異常を継続する時間.</param>
		protected override IEnumerator BeginStatusAilmentCoroutine(int time)
		{
			// 顔の部分を探す
			SetFacePosition();

			// 状態異常の開始時間を保持する
			remainDebuffTime = time;

			// Without a face bone no overlay is made, and every later overlay branch skips on
			// null.
			if (facePosition != null)
			{
				// ブラインドエフェクトを生成する
				blindEffect = Singleton<BattleEffectManager>.Instance.PlayBlindCommonEffect();

				if (blindEffect != null)
				{
					// エフェクトの配置場所を決める
					blindEffect.transform.SetParent(actor.transform);
					blindEffect.transform.localPosition = Vector3.zero;
					blindEffect.transform.localRotation = Quaternion.identity;
					blindEffect.transform.localScale = Vector3.one;
				}
			}

			// 暗転時のSEを再生
			if (actor == PhotonSingleton<BattleManager>.Instance.MyActor)
			{
				// Unlike the base, the start sound plays only for the local player's actor.
				Singleton<CriSoundManager>.Instance.PlayDebuffSE(statusAilmentType, gameObject);
			}

			int count = 0;

			// 残時間がなくなるまで繰り返し実行
			while (remainDebuffTime > 0)
			{
				// バトル中ではない場合はエフェクトを停止状態にする
				while (!PhotonSingleton<BattleManager>.Instance.InBattle ||
					PhotonSingleton<BattleManager>.Instance.InUlt)
				{
					// エフェクトを停止状態に
					if (effect != null)
					{
						if (effect.GetActive())
						{
							effect.SetActive(false);
						}
					}

					if (blindEffect != null)
					{
						blindEffect.SetActive(false);
					}

					yield return Waits.Wait;
				}

				// 本人にはエフェクトを再表示
				if (effect != null)
				{
					if (!effect.GetActive())
					{
						if (actor == PhotonSingleton<BattleManager>.Instance.MyActor)
						{
							effect.SetActive(true);
						}
					}
				}

				// 本人以外にはエフェクトを非表示に
				if (effect != null)
				{
					if (effect.GetActive())
					{
						if (actor != PhotonSingleton<BattleManager>.Instance.MyActor)
						{
							effect.SetActive(false);
						}
					}
				}

				// アクションが自分の場合は暗転エフェクトを表示しない
				if (actor == PhotonSingleton<BattleManager>.Instance.MyActor && blindEffect != null)
				{
					// 自身の場合は強制的に非表示にする
					blindEffect.SetActive(false);
				}

				if (actor != PhotonSingleton<BattleManager>.Instance.MyActor && blindEffect != null)
				{
					blindEffect.SetActive(true);
				}

				// エフェクトの位置を調整する
				if (facePosition != null && blindEffect != null)
				{
					blindEffect.transform.position = facePosition.transform.position;
				}

				yield return Waits.Wait;

				// 毎フレーム処理すると多いので、30で1秒ごと(仮)
				if (count % 30 == 0)
				{
					// 最新のステータスを各デバフのステータスに反映する
					Reflect();
				}

				remainDebuffTime--;
				++count;
			}

			// 継続時間が終わったら、自分を消す
			Clear(true);
		}

		/// <summary>
		/// 暗闇エフェクトを生成する座標の取得
		/// </summary>
		public void SetFacePosition()
		{
			// Searches only direct children named face, then their direct children named head01.
			// If none match, facePosition keeps its earlier value.
			foreach (Transform o in actor.ModelTransform)
			{
				if (o.gameObject.name == "face")
				{
					foreach (Transform m in o)
					{
						if (m.gameObject.name == "head01")
						{
							facePosition = m;
							return;
						}
					}
				}
			}
		}
	}
}
