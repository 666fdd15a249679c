/*
 * Plays skill sound cues from this GameObject through a CriAtomSource created on first use.
 * SetActor binds the actor and either fixes the skill ID now or, with isSetActor, rereads it from
 * the actor at each PlaySE. PlaySE then picks the cue sheet by side, ult state and skill ID, and
 * plays the named cue with 3D positioning. Pause blocks future PlaySE calls and pauses the current
 * source.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// スキル演出向けのサウンド再生クラス。
	/// </summary>
	public class SoundEventController : MonoBehaviour
	{
		/// <summary>
		/// サウンド再生したActor
		/// </summary>
		Actor actor;

		/// <summary>The skill I.</summary>
		int skillID;

		/// <summary>
		/// 音を再生するクラス
		/// </summary>
		CriAtomSource speaker;

		/// <summary>The is set actor.</summary>
		bool isSetActor = false;

		/// <summary>Actorの情報を設定する.</summary>
		/// <returns>The set actor.</returns>
		/// <param name="actor">アクター.</param>
		/// <param name="isSetActor">If set to <c>true</c> is set actor.</param>
		public void SetActor(Actor actor, bool isSetActor = false)
		{
			this.actor = actor;
			if (isSetActor)
			{
				this.isSetActor = true;
			}
			else
			{
				this.skillID = actor.CurrentSkillID;
			}

			// Skill IDs 10508 to 10510 are replaced by the root ID of the ranger skill keyed by
			// the actor's trap ID, when one exists. With isSetActor true, the check uses the ID
			// already stored, which is 0 unless SetSkillID ran.
			if (this.skillID >= 10508 && this.skillID <= 10510)
			{
				if (Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary
					.ContainsKey(actor.Status.TrapID))
				{
					this.skillID = Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary
						[actor.Status.TrapID].Root.ID;
                }
			}
		}
		
		/// <param name="skillID">攻撃・特技ID.</param>
		public void SetSkillID(int skillID)
		{
			this.skillID = skillID;
        }

		/// <summary>サウンドを再生します。</summary>
		/// <param name="cueID">再生するキュー名.</param>
		public void PlaySE(string cueID)
		{
			if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd || PhotonSingleton<BattleManager>.Instance.IsReconnecting)
			{
				return;
			}

			if (CriAtomListener.sharedNativeListener == null)
			{
				return;
			}

			// ポーズ中の場合は、サウンドを鳴らさない
			if (IsPause)
			{
				return;
			}

			// 音を鳴らすためのクラスがなかったら作成する
			if (speaker == null)
			{
				speaker = GetComponent<CriAtomSource>();
				// The source is created before the actor check, so it exists even when nothing
				// plays.
				if (speaker == null)
				{
					speaker = gameObject.AddComponent<CriAtomSource>();
				}
			}

			// アクター情報がなかったら何もしない
			if (actor == null)
			{
				return;
			}

			// ulti発生中の場合はulti用のcueSheetを使う
			if (isSetActor)
			{
				skillID = actor.CurrentSkillID;
			}
			if (actor.Status.ActorType == ActorType.Ally)
			{
				if (PhotonSingleton<BattleManager>.Instance.InUlt)
				{
					// During an ult only the caster uses the ult sheet chosen by UltID; other
					// allies keep their skill sheet, and enemies always use the enemy sheet.
					if (PhotonSingleton<UltManager>.Instance.CurrentUltCaster == actor)
					{
						speaker.cueSheet = Singleton<CriSoundManager>.Instance.GetUltCueSheetName((int)actor.Status.UltID);
					}
					else
					{
						speaker.cueSheet = Singleton<CriSoundManager>.Instance.GetAllySkillCueSheetName(skillID);
					}
				}
				else
				{
					// シートをセット
					speaker.cueSheet = Singleton<CriSoundManager>.Instance.GetAllySkillCueSheetName(skillID);
				}
			}
			else
			{
				speaker.cueSheet = Singleton<CriSoundManager>.Instance.GetEnemySkillCueSheetName(skillID);
			}
			
			speaker.use3dPositioning = true;

			speaker.player.Set3dListener(CriAtomListener.sharedNativeListener);

			// キュー名をセット
			speaker.cueName = cueID;

			// Nothing plays when the sheet or cue is not loaded.
			if (!Singleton<CriSoundManager>.Instance.isLoadCueSheet(speaker.cueSheet, speaker.cueName))
			{
				return;
			}

			// スキルの時はUnityのアニメーションで再生タイミングが決まるので、直接再生する
			speaker.Play();
		}
		
		/// <summary>The is pause.</summary>
		bool IsPause = false;

		/// <summary>一時停止.</summary>
		/// <param name="isPause">If true pause.</param>
		public void Pause(bool isPause)
		{
			IsPause = isPause;

			if (speaker != null)
			{
				speaker.Pause(IsPause);
			}
		}
	}
}
