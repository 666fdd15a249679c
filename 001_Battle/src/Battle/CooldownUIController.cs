/*
 * Drives the battle HUD for the local player's skills: the special-attack slots, the job skill
 * button, the weapon skill button and the ult (オウグ) button. SetCooldownList binds each
 * special-attack skill of a unit to a CooldownUI slot and records the IDs of the job and weapon
 * skills. PlayerRecast then sends recast progress by skill ID to a slot, the job gauge or the
 * weapon gauge. Progress for an ID that has no target yet is held in recastStruct and replayed by
 * the next SetCooldownList. Outside tutorial battles, Update keeps the ult button and standby
 * marker in step with the ult list and the actor's charge on every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Battle
{
	public class CooldownUIController : MonoBehaviour
	{
		/// <summary>
		/// Recast progress held for a skill ID that had no UI target when PlayerRecast was called;
		/// time counts up toward recastTime.
		/// </summary>
		private struct skillcooldown
		{
			public int time;
			public int recastTime;
		}
		
		/// <summary>
		/// Special-attack slots, filled from index 0 in the order special skills are found; with a
		/// 3+3 layout the slot after the last special one is shown locked.
		/// </summary>
		public CooldownUI[] cooldownUIObj;
		public Sprite[] WeaponBaseSprite;
		public Sprite[] WeaponSprite;
		public Material[] WeaponMaterial;
		public Sprite[] JobButtonSprite;
		public Button JobActionButton;
		public Image JobCooldownImage;
		public Button WeaponActionButton;
		public Image WeaponButtonBaseImage;
		public Image WeaponButtonImage;
		public Image WeaponCooldownImage;
		public GameObject WeaponLockIcon;
		public Text WeaponText;
		public RawImage JobIconimage;
		public Button ULTActionButton;
		public Image OugGauge;
		public Button FrameOnBtn;
		public GameObject UltStandby;

		
		private int jobSkillID = 0;
		private int jobCooldown = 0;
		private int jobID = 0;
		private int weaponSkillID = 0;
		private int skillType = 0;
		
		/// <summary>
		/// Maps each skill ID to the slot SetCooldownList bound it to; it is cleared and rebuilt on
		/// every call.
		/// </summary>
		private Dictionary<int, CooldownUI> cooldownSetDict = new Dictionary<int, CooldownUI>();
		/// <summary>
		/// Pending recast values keyed by skill ID; an entry is removed as soon as it is replayed
		/// onto its target.
		/// </summary>
		private Dictionary<int, skillcooldown> recastStruct = new Dictionary<int, skillcooldown>();

		private Image jobButtonImage;
		#region Battle Skill
		/// <summary>
		/// バトル用のスキルのアイコン座標とかUIをセットしていきます。
		/// </summary>
		/// <param name="">unitID</param>
		public void SetCooldownList(int unitID)
		{
			var userid = Singleton<UserDataController>.Instance.Id;
			var skillIDList = Singleton<BattleMasterDataManager>.Instance.AllySkillIDs[userid][unitID];
			var SP = 0;
			var other = 0;
			
			// Hides every slot first, so slots this unit does not use stay hidden.
			for(int i = 0; i < cooldownUIObj.Length; ++i)
			{
				cooldownUIObj[i].gameObject.SetActive(false);
			}
			
			// Resets the previous binding's slots and the job and weapon gauges before the map is
			// cleared; skipped when nothing is bound yet.
			if(cooldownSetDict.Count > 0) StopRecast();
			cooldownSetDict.Clear();
			
			for(int i = 0; i < skillIDList.Count; ++i)
			{
				var skillCommand = Singleton<BattleMasterDataManager>.Instance.AllySkillDictionary[userid][unitID][skillIDList[i]];
				// A skill counts as a special attack when the last entry of its command list is
				// SpecialAttack; for example, three such skills take slots 0, 1 and 2 with
				// SkillNum 1, 2 and 3.
				if(skillCommand.Command[skillCommand.Command.Count - 1] == Command.SpecialAttack)
				{
					// Dictionary.Add throws if the same skill ID appears twice in the list.
					cooldownSetDict.Add(skillIDList[i], cooldownUIObj[SP]);
					cooldownUIObj[SP].gameObject.SetActive(true);
					cooldownUIObj[SP].Init();
					cooldownUIObj[SP].SkillNum = SP + 1;
					
					// The ID was added to cooldownSetDict just above, so PlayerRecast now routes
					// the held progress to this slot instead of storing it again.
					if(recastStruct.ContainsKey(skillIDList[i]))
					{
						PlayerRecast(skillIDList[i], recastStruct[skillIDList[i]].time , recastStruct[skillIDList[i]].recastTime);
						recastStruct.Remove(skillIDList[i]);
					}
					
					SP++;
				}
				else
				{
					other++;
				}
			}
			// With exactly three special and three other skills, the fourth slot (index 3) is
			// shown locked through RockImage; it is not added to cooldownSetDict, so it never
			// receives a recast.
			if(SP == 3 && other == 3)
			{
				cooldownUIObj[SP].gameObject.SetActive(true);
				cooldownUIObj[SP].Init();
				cooldownUIObj[SP].RockImage();
				cooldownUIObj[SP].SkillNum = SP + 1;
			}
			
			// For a Ranger the job skill ID is the trap ID plus TrapSkillID; for any other job it
			// is the job enum value plus JobSkillID. It must be set before the replay below,
			// because PlayerRecast matches against jobSkillID.
			jobSkillID = PhotonSingleton<BattleManager>.Instance.MyActor.Status.Job == Job.Ranger ? (PhotonSingleton<BattleManager>.Instance.MyActor.Status.TrapID + BattleModulus.TrapSkillID) : (int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.Job + BattleModulus.JobSkillID;
			if(recastStruct.ContainsKey(jobSkillID))
			{
				PlayerRecast(jobSkillID, recastStruct[jobSkillID].time , recastStruct[jobSkillID].recastTime);
				recastStruct.Remove(jobSkillID);
			}
			
			// A weapon skill ID of 0 means there is no weapon skill, so the lock icon shows. The
			// gauge is drawn full in that case, and also when no uses remain.
			weaponSkillID = (int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.WeaponSkillID;
			WeaponLockIcon.SetActive(weaponSkillID == 0 ? true : false);
			WeaponCooldownImage.fillAmount = (weaponSkillID == 0 || (int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.CanWeaponSkillNum == 0) ? 1 : 0;
			if(weaponSkillID != 0)
			{
				skillType = Singleton<BattleMasterDataManager>.Instance.WeaponSkillDictionary[userid][PhotonSingleton<BattleManager>.Instance.MyActor.Status.UnitID][weaponSkillID].Root.SkillType;
				SetWeaponCount((int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.CanWeaponSkillNum);
				WeaponButtonBaseImage.sprite = WeaponBaseSprite[0];
				// WeaponSprite is indexed by SkillType - 1, so SkillType is expected to start at
				// 1.
				WeaponButtonImage.sprite = WeaponSprite[skillType - 1];
				WeaponButtonImage.material = WeaponMaterial[0];
			}
			else
			{
				WeaponText.text = string.Empty;
				WeaponButtonBaseImage.sprite = WeaponBaseSprite[1];
				WeaponButtonImage.sprite = WeaponSprite[0];
				WeaponButtonImage.material = WeaponMaterial[1];
			}
			
			if(recastStruct.ContainsKey(weaponSkillID))
			{
				PlayerRecast(weaponSkillID, recastStruct[weaponSkillID].time , recastStruct[weaponSkillID].recastTime);
				recastStruct.Remove(weaponSkillID);
			}
			
			// Restarts the special-attack animations with an attack count of zero.
			ResetCommand();	//アイコン内の技数を更新
		}
		#endregion
		
		#region ジョブスキル
		/// <summary>
		/// ジョブスキルのリキャストを計算する共通部分
		/// </summary>
		/// <param name="">recastTime</param>
		private void SetJobRecast(int time, int recastTime)
		{
			// The fill is the remaining fraction. For example, time 30 with recastTime 120 gives
			// 0.75, and the fill reaches 0 once time catches up. The guard also keeps a recastTime
			// of 0 from being used as a divisor when time is 0 or more.
			if(recastTime > time)
			{
				JobCooldownImage.fillAmount = 1f - ((float)time / (float)recastTime);
			}
			else
			{
				JobCooldownImage.fillAmount = 0;
			}
		}
		
		public void JobRecast(int time, int recastTime)
		{
			SetJobRecast(time, recastTime);
		}
		#endregion
			
		#region ウェポンスキル
		/// <summary>
		/// ウェポンスキルのリキャストを計算する共通部分
		/// </summary>
		/// <param name="">recastTime</param>
		private void SetWeaponRecast(int time, int recastTime)
		{
			// Same formula as the job gauge, applied to the weapon gauge.
			if(recastTime > time)
			{
				WeaponCooldownImage.fillAmount = 1f - ((float)time / (float)recastTime);
			}
			else
			{
				WeaponCooldownImage.fillAmount = 0;
			}
		}
		
		public void WeaponRecast(int time, int recastTime)
		{
			SetWeaponRecast(time, recastTime);
		}
		
		/// <summary>
		/// A count of zero forces the gauge full; any other count leaves the current fill
		/// unchanged.
		/// </summary>
		public void SetWeaponCount(int num)
		{
			WeaponText.text = num.ToString();
			if(num == 0)
			{
				WeaponCooldownImage.fillAmount = 1;
			}
		}
		
		/// <summary>
		/// Expects a nonzero WeaponSkillID, since the dictionary lookup and the SkillType - 1
		/// sprite index run before any check.
		/// </summary>
		public void SetWeaponIcon()
		{
			var userid = Singleton<UserDataController>.Instance.Id;
			skillType = Singleton<BattleMasterDataManager>.Instance.WeaponSkillDictionary[userid][PhotonSingleton<BattleManager>.Instance.MyActor.Status.UnitID][(int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.WeaponSkillID].Root.SkillType;
			WeaponButtonBaseImage.sprite = WeaponBaseSprite[0];
			WeaponButtonImage.sprite = WeaponSprite[skillType - 1];
			WeaponButtonImage.material = WeaponMaterial[0];
			
			WeaponLockIcon.SetActive((int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.WeaponSkillID == 0 ? true: false);
			
			// SetWeaponCount runs after this, so a count of zero overrides this fill with a full
			// gauge.
			WeaponCooldownImage.fillAmount = (int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.WeaponSkillID == 0 ? 1 : 0;
			
			SetWeaponCount((int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.CanWeaponSkillNum);
		}
		#endregion
		
		#region 共通処理
		/// <summary>
		/// ジョブテクのアイコンテクスチャセット
		/// </summary>
		/// <param name="">int id</param>
		public void SetJobIconImage(int id)
		{
			// jobID is kept so that Update and SetStartUpImage can reapply the icon later. A null
			// texture makes the icon transparent.
			jobID = id;
			JobIconimage.texture = Singleton<BattleUIController>.Instance.GetJobButtonTex(id);
			JobIconimage.color = JobIconimage.texture == null ? Color.clear : Color.white;
		}
		/// <summary>
		/// クールタイム回復を止める
		/// </summary>
		private void StopJobSkillRecast()
		{
			JobCooldownImage.fillAmount = 0f;
		}
		private void StopWeaponSkillRecast()
		{
			// Uses the same rule as the initial weapon fill in SetCooldownList.
			WeaponCooldownImage.fillAmount = weaponSkillID == 0 || (int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.CanWeaponSkillNum == 0 ? 1 : 0;
		}
		/// <summary>
		/// Frameボタンを押す
		/// </summary>
		public void ClickFrameBtn()
		{
			if(FrameOnBtn != null) FrameOnBtn.onClick.Invoke();
		}
		
		/// <summary>
		/// 特定の場所のSPアタックボタンの活性化非活性化
		/// </summary>
		/// <param name="">int num, bool flag</param>
		public void InteractableSPAttack(int num, bool flag)
		{
			// num is a zero-based index into cooldownUIObj, not the SkillNum shown on the slot.
			cooldownUIObj[num].InteractableButton(flag);
		}
		/// <summary>
		/// 全てのSPアタックボタンの活性化非活性化
		/// </summary>
		/// <param name="">flag</param>
		public void InteractableAllSPAttack(bool flag)
		{
			for(int i = 0; i < cooldownUIObj.Length; i++)
			{
				cooldownUIObj[i].InteractableButton(flag);
			}
		}
		
		/// <summary>
		/// スキルのリキャストを反映する共通処理
		/// </summary>
		/// <param name="">int skillID, int time, int recastTime</param>
		public void PlayerRecast(int skillID, int time, int recastTime)
		{
			// Checks targets in order: special slot, then job skill, then weapon skill; otherwise
			// the values are held. A newer value for the same held ID overwrites the older one.
			if(cooldownSetDict.ContainsKey(skillID))
			{
				cooldownSetDict[skillID].SetCooldown(time, recastTime);
			}
			else if(jobSkillID == skillID)
			{
				JobRecast(time, recastTime);
			}
			else if(weaponSkillID == skillID)
			{
				WeaponRecast(time, recastTime);
			}
			else
			{
				var check = new skillcooldown();
				check.time = time;
				check.recastTime = recastTime;
				if(!recastStruct.ContainsKey(skillID))
				{
					recastStruct.Add(skillID, check);
				}
				else
				{
					recastStruct[skillID] = check;
				}
			}
		}
		/// <summary>
		/// リキャストを止める
		/// </summary>
		public void StopRecast()
		{
			// Copies the slots to a list and stops each slot's cooldown.
			var List = new List<CooldownUI>(cooldownSetDict.Values);
			for(int i = 0; i < List.Count; i++)
			{
				List[i].StopCooldown();
			}
			
			StopJobSkillRecast();
			StopWeaponSkillRecast();
		}
		/// <summary>
		/// コマンドリセット
		/// </summary>
		public void ResetCommand()
		{
        	UpdateSPAttackAnima(0);
		}
		/// <summary>
		/// コマンド更新
		/// </summary>
		/// <param name="">IList<Command> command</param>
		public void UpDateCommand(IList<Command> command)
		{
			// Counts the Attack entries; for example, a list holding two Attack commands among
			// others gives 2.
			var AttackCount = 0;
			for(int i = 0; i < command.Count; ++i)
			{
				if(command[i] == Command.Attack)
				{
					AttackCount++;
				}
			}
			
        	UpdateSPAttackAnima(AttackCount);
		}
		/// <summary>
		/// コマンドによるアニメーション切り替え
		/// </summary>
		/// <param name="">int AttackCount</param>
		private void UpdateSPAttackAnima(int AttackCount)
		{
			// Slots are activated from index 0 upward, so the loop stops at the first inactive
			// slot. The locked fourth slot is active and is updated too.
			for(int i = 0; i < cooldownUIObj.Length; i++)
			{
				if(!cooldownUIObj[i].gameObject.GetActive())
				{
					return;
				}
                cooldownUIObj[i].SetSpAttackAnima(AttackCount);
			}
		}
		
		#endregion
		
		#region オウグ
		/// <summary>
		/// オウグ状態へ
		/// </summary>
		public void SetUltStandby()
		{
			// Enters standby only during the ult phase and when the player is not paralysed; the
			// button is disabled while waiting.
			if(!PhotonSingleton<BattleManager>.Instance.InUlt || PhotonSingleton<BattleManager>.Instance.MyActor.Status.HasStatusAilment(StatusAilment.Paralysis)) return;
			
			ULTActionButton.interactable = false;
			UltStandby.gameObject.SetActive(true);
		}
		/// <summary>
		/// オウグボタンできるかどうか
		/// </summary>
		/// <param name="">bool flag</param>
		/// オウグ速度補正%
		public void SetULTButtonActive(bool flag, int value)
		{
			// Does nothing once the player's view ID is already in the ult list. value maps
			// linearly onto a fill of 0.42 to 0.825; for example, 50 gives 0.405 × 0.5 + 0.42 =
			// 0.6225.
			if(PhotonSingleton<UltManager>.Instance.GetInlistViewID(PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID)) return;
			ULTActionButton.interactable = flag;
			OugGauge.fillAmount = 0.405f * (value / 100f) + 0.42f;
		}
		#endregion
		
		/// <summary>
		/// おぶるを投げるときのジョブアイコンに切り替える
		/// </summary>
		public void SetStartUpImage(bool SetUp)
		{
			// The button's Image is fetched on first use and cached.
			if(jobButtonImage == null)
			{
				jobButtonImage = JobActionButton.GetComponent<Image>();
			}
			// true swaps in the alternate button sprite and the Ranger texture; false restores the
			// stored job icon and the default sprite.
			if(SetUp)
			{
				jobButtonImage.sprite = JobButtonSprite[1];
				JobIconimage.texture = Singleton<BattleUIController>.Instance.GetRangerSpJobTexture();
			}
			else
			{
				SetJobIconImage(jobID);
				jobButtonImage.sprite = JobButtonSprite[0];
			}
		}
		/// <summary>
		/// SPアタックボタンの中央のアイコンを切り替える
		/// </summary>
		/// <param name="">isWait</param>
		/// <param name="">isbranch</param>
		public void SetWaitImage(bool isWait, bool isBranch, int skillID)
		{
			// A skillID of 0 clears the wait image on every bound slot; an ID with no slot is
			// ignored.
			if(skillID == 0)
			{
				foreach(var spBtn in cooldownSetDict.Values)
				{
					spBtn.SetWaitImage(false, false);
				}
			}
			else
			{
				if(cooldownSetDict.ContainsKey(skillID))
				{
					cooldownSetDict[skillID].SetWaitImage(isWait, isBranch);
				}
			}
		}
		
		/// <summary>
		/// アップデート
		/// </summary>
		private void Update()
		{
			// Asks for the job icon again on each frame until a texture is returned.
			if(JobIconimage.texture == null) SetJobIconImage(jobID);
			
			if(PhotonSingleton<BattleManager>.Instance.MyActor != null &&
			   !Singleton<BattleTutorialManager>.Instance.IsTutorialBattle())
			{
				UltStandby.gameObject.SetActive(PhotonSingleton<UltManager>.Instance.GetInlistViewID(PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID));
				// The button is usable only when the player is not in the ult list and
				// CurrentUltCharge has reached UltRecastTime. Because this runs every frame, it
				// overrides the interactable state set by SetULTButtonActive and SetUltStandby.
				ULTActionButton.interactable = PhotonSingleton<UltManager>.Instance.GetInlistViewID(PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID) || PhotonSingleton<BattleManager>.Instance.MyActor.CurrentUltCharge < PhotonSingleton<BattleManager>.Instance.MyActor.UltRecastTime ? false : true;
			}
		}
	}
}
