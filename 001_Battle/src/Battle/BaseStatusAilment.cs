/*
 * Runs one status ailment on one actor as a component that lives as long as the ailment. Begin
 * caches the actor and its status, tints the actor, starts an effect coroutine that swaps an intro
 * effect for a looping one, and starts a countdown. The countdown ticks once per Waits.Wait, holds
 * while not in battle or during an ult, and calls Reflect every 30 ticks. At zero, Clear lifts the
 * ailment from the status, resets the tint, plays an exit effect and destroys the component.
 * Subclasses set the type in Awake and override the duration, Reflect and the Can hooks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 状態異常ベースクラス
	/// </summary>
	public class BaseStatusAilment : MonoBehaviourCustom
	{
		/// <summary>
		/// 状態異常する対象のActor
		/// </summary>
		protected Actor actor;

		/// <summary>
		/// 状態異常する対象のステータス
		/// 全てActorのステータスしか参照しないため、アクセス効率を上げるため
		/// ローカル変数にも保存しておくことにする
		/// </summary>
		protected ActorStatus status;

		/// <summary>
		/// このクラスの状態異常タイプ
		/// </summary>
		protected StatusAilment statusAilmentType;

		/// <summary>
		/// 状態異常で発動するエフェクト
		/// </summary>
		protected GameObject effect;

		/// <summary>
		/// 状態異常を実際に反映する時間
		/// </summary>
		[SerializeField]
		protected int remainDebuffTime;

		public bool IsEffecting = true;

		protected virtual void Awake()
		{
			// Subclasses that do not override Awake keep the type None, and that type then drives
			// the colour, effects and sounds.
			statusAilmentType = StatusAilment.None;
		}

		/// <summary>
		/// 状態異常始まった時の処理
		/// ここでは初期化の処理をする
		/// </summary>
		/// <param name="actor">状態異常を発動したActor.</param>
		public virtual void Begin(Actor actor, int time = 0)
		{
			// Begin must run before any other member that touches actor or status, because
			// ChangeColor and the effect coroutine dereference them.
			this.actor = actor;
			this.status = actor.Status;

			// 自分がデバフにかかったら、デバフを記録しておく
			if (PhotonSingleton<BattleManager>.Instance.MyActor != null &&
				actor == PhotonSingleton<BattleManager>.Instance.MyActor)
			{
				// Only ailments on the local player's own actor are recorded for mission data.
				Singleton<BattleMissionDataManager>.Instance.SetMyDebuff(statusAilmentType);
			}

			// 色を変更する
			ChangeColor();

			// エフェクト生成制御コルチーンを開始する
			StartCoroutine("InstantiateEffect");

			// 状態異常を反映制御コルチーンを開始する
			if (0 < time)
			{
				// The countdown is started by name so Overwrite can stop it by name. A positive
				// time wins over the subclass duration. If the chosen duration is zero or less,
				// the countdown skips its loop and calls Clear before this call returns.
				StartCoroutine("BeginStatusAilmentCoroutine", time);
			}
			else
			{
				StartCoroutine("BeginStatusAilmentCoroutine", GetStatusAilmentTime());
			}
		}

		protected void ChangeColor()
		{
			actor.Effects.StatusColor(statusAilmentType);
		}

		protected IEnumerator InstantiateEffect()
		{
			if (effect != null)
			{
				// Overwrite restarts this coroutine, so an effect left from the earlier run is
				// removed first.
				Destroy(effect);
			}

			// エフェクトを生成
			effect = Singleton<BattleEffectManager>.Instance.PlayDebuffInEffect(statusAilmentType, actor);

			// 暗闇の特殊処理
			if (statusAilmentType == StatusAilment.Blind || statusAilmentType == StatusAilment.GradeUpBlind)
			{
				// Blind effects stay visible only on the client whose own actor is blinded.
				if (actor != PhotonSingleton<BattleManager>.Instance.MyActor)
				{
					effect.SetActive(false);
				}
			}

			// The intro effect plays for one second before the looping effect replaces it.
			yield return new WaitForSeconds (1.0f);

			// エフェクトがnullになることがあったので再確認
			if (effect != null)
			{
				Destroy (effect);
			}

			// エフェクトを生成
			effect = Singleton<BattleEffectManager>.Instance.PlayDebuffLoopEffect(statusAilmentType, actor);

			// 暗闇の特殊処理
			if (statusAilmentType == StatusAilment.Blind || statusAilmentType == StatusAilment.GradeUpBlind)
			{
				if (actor != PhotonSingleton<BattleManager>.Instance.MyActor)
				{
					effect.SetActive(false);
				}
			}
		}

		/// <summary>
		/// デバフ継続時間を取得する関数
		/// </summary>
		/// <returns>The status ailment time.</returns>
		protected virtual int GetStatusAilmentTime()
		{
			// The base duration is zero ticks, so without an explicit time the ailment ends at
			// once.
			return 0;
		}

		/// <summary>
		/// 状態異常が上書きで掛かった時に実行する処理
		/// </summary>
		/// <param name="time">状態異常を継続する時間.</param>
		public virtual void Overwrite(int time = 0)
		{
			// 状態異常を反映制御コルチーンを再開する
			StopCoroutine("InstantiateEffect");
			// Stopping and restarting resets the countdown to the new duration instead of adding
			// to what remains.
			StopCoroutine("BeginStatusAilmentCoroutine");

			// エフェクト生成制御コルチーンを開始する
			StartCoroutine("InstantiateEffect");

			if (time > 0)
			{
				// 麻縄の際は、時間が短い場合は現在の拘束時間を優先する
				if (statusAilmentType == StatusAilment.Bind && time < GetRemainDebuffTime())
				{
					// Example: 120 ticks remain and a new Bind asks for 60, so the countdown
					// restarts at 120.
					time = GetRemainDebuffTime();
				}

				StartCoroutine("BeginStatusAilmentCoroutine", time);
			}
			else
			{
				StartCoroutine("BeginStatusAilmentCoroutine", GetStatusAilmentTime());
			}
		}

		/// <summary>
		/// 状態異常を反映するコルチーン
		/// </summary>
		protected virtual IEnumerator BeginStatusAilmentCoroutine(int time)
		{
			// The duration is counted in loop passes, one per Waits.Wait outside the held phase.
			remainDebuffTime = time;

			// 状態異常付加のSEを再生
			Singleton<CriSoundManager>.Instance.PlayDebuffSE(statusAilmentType, gameObject);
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
					// The remaining time is not decremented while held here, so pauses extend the
					// ailment in real time.
					yield return Waits.Wait;
				}

				// エフェクトを再表示
				if (effect != null)
				{
					if (!effect.GetActive())
					{
						effect.SetActive(true);
					}
				}

				// After this wait, Reflect runs on passes 0, 30, 60 and so on, so a 90-tick
				// ailment calls it three times.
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
		/// ステータスに状態異常効果を反映する処理
		/// </summary>
		protected virtual void Reflect ()
		{
		}

		/// <summary>
		/// 状態異常を元に戻して、自分を消す処理
		/// </summary>
		public void Clear(bool isTimeOver = true)
		{
			// Unity's null check is true once the component is destroyed, so Clear on an already
			// destroyed component does nothing.
			if (this != null)
			{
				if (actor != null)
				{
					// Clear is public and can be called while the coroutines run, so the countdown
					// and effect coroutines are stopped here.
					StopAllCoroutines();

					if (isTimeOver)
					{
						// With isTimeOver false, the status entry is left for the caller to clear.
						status.ClearStatusAilment(statusAilmentType, false);
					}

					actor.Effects.ResetColor();
				}

				if (effect != null)
				{
					Destroy(effect);
				}

				if ((statusAilmentType != StatusAilment.Blind && statusAilmentType != StatusAilment.GradeUpBlind) ||
					actor == PhotonSingleton<BattleManager>.Instance.MyActor)
				{
					// Blind exit effects play only for the local player's actor, matching the
					// visibility rule in the effect coroutine.
					Singleton<BattleEffectManager>.Instance.PlayDebuffOutEffect(statusAilmentType, actor);
				}

				// Destroys this component only; the GameObject it sits on stays.
				Destroy(this);
			}
		}

		/// <summary>
		/// 移動できるかどうか
		/// </summary>
		/// <returns><c>true</c>, if move was caned, <c>false</c> otherwise.</returns>
		public virtual bool CanMove()
		{
			// The Can hooks default to allowing everything; Bind overrides CanMove to return
			// false.
			return true;
		}

		/// <summary>
		/// 通常攻撃できるかどうか
		/// </summary>
		/// <returns><c>true</c>, if move was caned, <c>false</c> otherwise.</returns>
		public virtual bool CanAttack()
		{
			return true;
		}

		/// <summary>
		/// 特技が使用できるかどうか
		/// </summary>
		/// <returns><c>true</c>, if move was caned, <c>false</c> otherwise.</returns>
		public virtual bool CanSpecialAttack()
		{
			return true;
		}

		public StatusAilment GetStatusAilment()
		{
			return statusAilmentType;
		}

		/// <param name="isActive">When is active.</param>
		public void SetActiveEffect(bool isActive)
		{
			if (effect != null)
			{
				effect.gameObject.SetActive(isActive);
			}
		}

		/// <returns>The remain debuff time.</returns>
		public int GetRemainDebuffTime()
		{
			return remainDebuffTime;
		}
	}
}
