/*
 * Builds a quest detail panel from cached master tables and the user's saved progress, then routes
 * button clicks to a handler object. The arguments are copied into fields first, and every table
 * lookup reads those fields. Non-event quests are filled inline: bosses, drops, gimmicks, missions
 * and stats. Event quests hand the filling to SetRaidEvent or SetDefaultEvent, then set rank
 * limits and which buttons can be pressed. Both paths then apply a saved rank preference and start
 * the ChangeRoomSetting coroutine. Last, they register button delegates that build Handlers from
 * the captured quest ID, difficulty ID, event flag and quest type.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class LobbyQuestDetailController : MonoBehaviourCustom
{
	/// <summary>
	/// Fills the quest detail panel for one quest and difficulty and wires the multi, solo, room
	/// create, back and board buttons as Init does. Non-event quests read MultiQuestMasterData keyed by
	/// difficulty, then quest; raid and other event quests read tables keyed by quest, then
	/// difficulty, so the two IDs swap roles between branches. A quest or difficulty missing from
	/// the table it reads throws a KeyNotFoundException partway through, leaving the panel half
	/// filled.
	/// </summary>
	public void Init_2(int questID, int difficultyID, bool isEvent, LobbySelectQuestController controller, GameDataManager.EventType eventType = GameDataManager.EventType.None)
	{
		// IsInit is set before any table is read, so it is already true if a missing key throws
		// later in this method.
		this.IsInit = true;
		// The default room name is the user's name followed by a suffix meaning "'s room".
		this.roomSetting.roomName = Singleton<UserDataController>.Instance.UserName + "の部屋";
		this.IsEvent = isEvent;
		// The table lookups below read QuestId and DifficultyID rather than the parameters, so
		// these fields must be assigned before the branch.
		this.QuestId = questID;
		this.DifficultyID = difficultyID;
		this.EventType = eventType;
		this.DefColor = this.roomSettingController.roomNameInputField_Fix.placeholder.color;
		// These defaults survive only where no branch overwrites them. Raid is the only path that
		// replaces the maximum of 999, so every other quest passes 999 to ChangeRoomSetting.
		int limitRank = 1;
		int limitRankMax = 999;
		// The button delegates at the end capture questType. It stays MULTIQUEST for normal quests
		// and becomes EVENTMULTIQUEST for both raid and other event quests.
		GameDataManager.QuestType questType = GameDataManager.QuestType.MULTIQUEST;
		if (!isEvent)
		{
			questType = GameDataManager.QuestType.MULTIQUEST;
			// The row's mission_bonus_type and mission_bonus_id together select the image shown in
			// AchievementIcon.
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.AchievementIcon, CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].mission_bonus_type, CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].mission_bonus_id, false);
			// Of the three quest-type icons, the non-event branch leaves only the first one
			// visible.
			this.QuestTypeIcon[0].SetActive(true);
			this.QuestTypeIcon[1].SetActive(false);
			this.QuestTypeIcon[2].SetActive(false);
			this.questNameText.text = CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].name;
			this.staminaText.text = CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].stamina.ToString();
			// A bonus element ID of -1 means the slot is empty, so the icon is hidden instead of
			// being given an element.
			if (CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].bonus_element_id1 != -1)
			{
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.ElementBonusIcon[0], CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].bonus_element_id1);
			}
			else
			{
				this.ElementBonusIcon[0].gameObject.SetActive(false);
			}
			if (CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].bonus_element_id2 != -1)
			{
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.ElementBonusIcon[1], CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].bonus_element_id2);
			}
			else
			{
				this.ElementBonusIcon[1].gameObject.SetActive(false);
			}
			// The gimmick table is keyed by quest only, so every difficulty of a quest shows the
			// same gimmicks. A quest with no entry creates no icons.
			if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(this.QuestId.ToString()))
			{
				int index = 0;
				// Each entry instantiates a new icon under the GimmickObj slot at the same
				// position in enumeration order. The quest must have no more gimmick entries than
				// there are GimmickObj slots.
				foreach (KeyValuePair<string, MultiQuestGimmickDataModel> item in CacheManager.MultiQuestGimmickMasterData[this.QuestId.ToString()])
				{
					GameObject iconObj = UnityEngine.Object.Instantiate<GameObject>(this.GimmickIconPre);
					iconObj.transform.SetParent(this.GimmickObj[index].transform);
					// The rect transform is reset after SetParent, so the icon fits its new slot
					// at a scale of one.
					Singleton<GameUIManager>.Instance.InitRectTransform(iconObj, Vector3.one);
					GimmickIconController icon = iconObj.GetComponent<GimmickIconController>();
					icon.GimmickLv = item.Value.gimmick_lv;
					icon.GimmickId = item.Value.gimmick_id;
					// Init runs after GimmickLv and GimmickId are assigned, so it sees the values
					// for this entry.
					icon.Init();
					index++;
				}
			}
			// A required_light of 0 is shown as "-" rather than as the number zero.
			this.LightLvText.text = (CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].required_light == 0) ? "-" : CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].required_light.ToString();
			// The first value of the returned array feeds the add-damage text and the second feeds
			// the minus-damage text. Both pass through ToRoundDown with an argument of 1 before
			// display.
			float[] buff = ComprehensiveExtensions.GetBuff(CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].required_light, CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()], 0.0);
			double addDmg = ComprehensiveExtensions.ToRoundDown(buff[0], 1);
			double minusDmg = ComprehensiveExtensions.ToRoundDown(buff[1], 1);
			// The sign picks the format. A value of 12.5 shows "+12.5%", -3 shows "-3%", and
			// exactly 0 shows "-%". The minus-damage text below follows the same rule.
			if (addDmg > 0.0)
			{
				this.SynthesisAddDmgText.text = "+" + addDmg.ToString() + "%";
			}
			else if (addDmg < 0.0)
			{
				this.SynthesisAddDmgText.text = addDmg.ToString() + "%";
			}
			else
			{
				this.SynthesisAddDmgText.text = "-%";
			}
			if (minusDmg > 0.0)
			{
				this.SynthesisMinusDmgText.text = "+" + minusDmg.ToString() + "%";
			}
			else if (minusDmg < 0.0)
			{
				this.SynthesisMinusDmgText.text = minusDmg.ToString() + "%";
			}
			else
			{
				this.SynthesisMinusDmgText.text = "-%";
			}
			int continue_limit = CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].continue_limit;
			// A continue_limit of 0 shows a label meaning "not allowed" and -1 shows one meaning
			// "unlimited". Any other value shows as a number, so 3 shows "3".
			switch (continue_limit)
			{
			case 0:
				this.ContinueLimitValueText.text = "不可";
				break;
			case -1:
				this.ContinueLimitValueText.text = "無制限";
				break;
			default:
				this.ContinueLimitValueText.text = CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].continue_limit.ToString();
				break;
			}
			// Only an auto_disable value of 1 shows the "auto not possible" object. Every other
			// value, including 0, shows the "auto possible" one.
			if (CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].auto_disable == 1)
			{
				this.PossibleAutoObj.SetActive(false);
				this.ImPossibleAutoObj.SetActive(true);
			}
			else
			{
				this.PossibleAutoObj.SetActive(true);
				this.ImPossibleAutoObj.SetActive(false);
			}
			this.FirstClearBonusMRExpValueText.text = CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].first_clear_bonus.ToString();
			// The first-clear icon is switched on only when the user has a record for this quest
			// with a status of 1 or more. Nothing here switches it off.
			if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(this.QuestId.ToString()) && Singleton<GameDataManager>.Instance.userMultiQuestData.Data[this.QuestId.ToString()].status >= 1)
			{
				this.FirstClearIconObj.SetActive(true);
			}
			// A boss01_id of 0 means there is no target boss at all. When boss01 is set, a nonzero
			// boss02_id selects the two-boss layout. When boss01_id is 0, a nonzero boss02_id is
			// ignored.
			if (CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id != 0)
			{
				if (CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id != 0)
				{
					this.TargetBossObj[0].SetActive(false);
					this.TargetBossObj[1].SetActive(true);
					// A boss name takes two lookups. The boss ID indexes MonsterMasterData, whose
					// base_id then indexes MonsterBaseMasterData for the name.
					this.Target02BossNameText_1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
					// The sprite path is "/Image/icon/Monster/mm", then the ConvertID result for
					// the base monster's id, then "_tex". The coroutine assigns the sprite later,
					// not before this method returns.
					base.StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", this.Target02BossIcon_1));
					// The first element icon is set unconditionally, even when use_element1 is 0
					// or less. The second is set only in the check below.
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target02BossElementIcon_1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_element1);
					// The second element slot is used only when both element values are positive.
					// A monster with only use_element2 set shows no second icon.
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_element2 > 0)
					{
						this.Target02BossElementIcon_1[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target02BossElementIcon_1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_element2);
					}
					// Each debuff and weakness slot is switched on only when its value is above
					// zero, and nothing here switches a slot off. A slot stays in the state it
					// started in when its value is 0 or less.
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_debuff1 > 0)
					{
						this.Target02BossDebuffIcon_1[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target02BossDebuffIcon_1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_debuff1);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_debuff2 > 0)
					{
						this.Target02BossDebuffIcon_1[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target02BossDebuffIcon_1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_debuff2);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_element1 > 0)
					{
						this.Target02BossWeekElemetIcon_1[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target02BossWeekElemetIcon_1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_element1);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_element2 > 0)
					{
						this.Target02BossWeekElemetIcon_1[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target02BossWeekElemetIcon_1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_element2);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
					{
						this.Target02BossWeekDebuffIcon_1[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target02BossWeekDebuffIcon_1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_debuff1);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
					{
						this.Target02BossWeekDebuffIcon_1[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target02BossWeekDebuffIcon_1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_debuff2);
					}
					// The second boss repeats the same lookups and slot rules using boss02_id and
					// the "_2" set of UI fields.
					this.Target02BossNameText_2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].base_id.ToString()].name;
					base.StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", this.Target02BossIcon_2));
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target02BossElementIcon_2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].use_element1);
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].use_element2 > 0)
					{
						this.Target02BossElementIcon_2[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target02BossElementIcon_2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].use_element2);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].use_debuff1 > 0)
					{
						this.Target02BossDebuffIcon_2[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target02BossDebuffIcon_2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].use_debuff1);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].use_debuff2 > 0)
					{
						this.Target02BossDebuffIcon_2[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target02BossDebuffIcon_2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].use_debuff2);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].weak_element1 > 0)
					{
						this.Target02BossWeekElemetIcon_2[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target02BossWeekElemetIcon_2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].weak_element1);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].weak_element2 > 0)
					{
						this.Target02BossWeekElemetIcon_2[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target02BossWeekElemetIcon_2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].weak_element2);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].weak_debuff1 > 0)
					{
						this.Target02BossWeekDebuffIcon_2[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target02BossWeekDebuffIcon_2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].weak_debuff1);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].weak_debuff2 > 0)
					{
						this.Target02BossWeekDebuffIcon_2[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target02BossWeekDebuffIcon_2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss02_id.ToString()].weak_debuff2);
					}
				}
				else
				{
					// The single-boss layout fills only the Target01 fields from boss01_id. It
					// follows the same rules for element, debuff and weakness slots as the
					// two-boss layout.
					this.TargetBossObj[0].SetActive(true);
					this.TargetBossObj[1].SetActive(false);
					this.Target01BossNameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
					base.StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", this.Target01BossIcon));
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target01BossElementIcon[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_element1);
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_element2 > 0)
					{
						this.Target01BossElementIcon[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target01BossElementIcon[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_element2);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_debuff1 > 0)
					{
						this.Target01BossDebuffIcon[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_debuff1);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_debuff2 > 0)
					{
						this.Target01BossDebuffIcon[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].use_debuff2);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_element1 > 0)
					{
						this.Target01BossWeekElementIcon[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target01BossWeekElementIcon[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_element1);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_element2 > 0)
					{
						this.Target01BossWeekElementIcon[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.Target01BossWeekElementIcon[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_element2);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
					{
						this.Target01BossWeekDebuffIcon[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_debuff1);
					}
					if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
					{
						this.Target01BossWeekDebuffIcon[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(this.Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].boss01_id.ToString()].weak_debuff2);
					}
				}
			}
			else
			{
				// Both boss layouts are hidden, and the empty-target text is shown instead.
				this.TargetBossObj[0].SetActive(false);
				this.TargetBossObj[1].SetActive(false);
				this.EmptyTargetTextObj.SetActive(true);
			}
			// The first argument picks the drop slot, here 0. In the returned array, element [0]
			// is a type code and element [1] is the ID passed to DownLoadRawImage together with
			// it.
			int[] recommendDropItemID = QuestRecommendDropController.GetRecommendDropItemID(0, this.QuestId, GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItemImage[0], recommendDropItemID[0], recommendDropItemID[1], false);
			// Only type codes 3, 4 and 9 keep the button usable. Clicks are ignored while two or
			// more touches are down or Escape is held. AddTo(this) ties the subscription to this
			// component, so it is disposed when the component is destroyed.
			if (recommendDropItemID[0] == 3 || recommendDropItemID[0] == 4 || recommendDropItemID[0] == 9)
			{
				(from x in this.DropItemImage[0].GetComponent<Button>().OnClickAsObservable()
				where Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
				select x).Subscribe(delegate(Unit _)
				{
					// The switch reads the captured array, so the popup matches the type and ID
					// this slot had when the panel was filled.
					switch (recommendDropItemID[0])
					{
					case 3:
						// Code 3 opens the rune popup for the ID in element [1], and code 4 below
						// opens the accessory popup the same way.
						Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, recommendDropItemID[1]);
						break;
					case 4:
						Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, recommendDropItemID[1]);
						break;
					case 9:
						// Code 9 opens the event item popup without passing the item ID.
						Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
						break;
					}
				}).AddTo(this);
			}
			else
			{
				// For any other type code, only the Button component is disabled. The image
				// downloaded above stays visible.
				this.DropItemImage[0].GetComponent<Button>().enabled = false;
			}
			// Slots 1 and 2 repeat slot 0 exactly. Each lambda captures its own array, so the
			// slots cannot read each other's codes.
			int[] recommendDropItemID2 = QuestRecommendDropController.GetRecommendDropItemID(1, this.QuestId, GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItemImage[1], recommendDropItemID2[0], recommendDropItemID2[1], false);
			if (recommendDropItemID2[0] == 3 || recommendDropItemID2[0] == 4 || recommendDropItemID2[0] == 9)
			{
				(from x in this.DropItemImage[1].GetComponent<Button>().OnClickAsObservable()
				where Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
				select x).Subscribe(delegate(Unit _)
				{
					switch (recommendDropItemID2[0])
					{
					case 3:
						Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, recommendDropItemID2[1]);
						break;
					case 4:
						Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, recommendDropItemID2[1]);
						break;
					case 9:
						Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
						break;
					}
				}).AddTo(this);
			}
			else
			{
				this.DropItemImage[1].GetComponent<Button>().enabled = false;
			}
			int[] recommendDropItemID3 = QuestRecommendDropController.GetRecommendDropItemID(2, this.QuestId, GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.DropItemImage[2], recommendDropItemID3[0], recommendDropItemID3[1], false);
			if (recommendDropItemID3[0] == 3 || recommendDropItemID3[0] == 4 || recommendDropItemID3[0] == 9)
			{
				(from x in this.DropItemImage[2].GetComponent<Button>().OnClickAsObservable()
				where Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
				select x).Subscribe(delegate(Unit _)
				{
					switch (recommendDropItemID3[0])
					{
					case 3:
						Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, recommendDropItemID3[1]);
						break;
					case 4:
						Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, recommendDropItemID3[1]);
						break;
					case 9:
						Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
						break;
					}
				}).AddTo(this);
			}
			else
			{
				this.DropItemImage[2].GetComponent<Button>().enabled = false;
			}
			// Each rare-drop marker is only switched on when CheckRareDrop reports true for its
			// slot. Nothing here switches one off.
			if (QuestRecommendDropController.CheckRareDrop(0, this.QuestId, GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None))
			{
				this.DropRareIcon[0].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(1, this.QuestId, GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None))
			{
				this.DropRareIcon[1].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(2, this.QuestId, GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None))
			{
				this.DropRareIcon[2].SetActive(true);
			}
			this.RequiredLvText.text = CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].required_lv.ToString();
			// GetDigitalTime formats the row's timelimit value for display.
			this.LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].timelimit);
			// The location name comes from BgLocationMasterData, keyed by the quest's bg_id.
			this.LocationNameText.text = CacheManager.BgLocationMasterData[CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].bg_id.ToString()].name;
			this.MRText.text = CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].multi_exp.ToString();
			// The wave count is the number of entries stored for this quest. A quest absent from
			// the wave table throws here.
			this.waveText.text = CacheManager.MultiQuestWaveMasterData[this.QuestId.ToString()].Count.ToString();
			// The quest's required level becomes both the minimum room rank and the value later
			// passed to ChangeRoomSetting.
			limitRank = CacheManager.MultiQuestMasterData[this.DifficultyID.ToString()][this.QuestId.ToString()].required_lv;
			this.roomSetting.limitRank = limitRank;
			int achievementCount = 0;
			// A null result means the user has no mission data for this quest. In that case no
			// checks are shown and the achievement object stays as it was.
			List<int> missionState = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(this.QuestId);
			if (missionState != null)
			{
				for (int i = 0; i < missionState.Count; i++)
				{
					// Only a state of exactly 1 counts as achieved. States [1,0,1] light two
					// checks and give a count of 2. The list must be no longer than MissionCheck.
					if (missionState[i] == 1)
					{
						this.MissionCheck[i].SetActive(true);
						achievementCount++;
					}
				}
				// Three or more achieved missions show the achievement object. With [1,1,1] the
				// count reaches 3 and it appears.
				if (achievementCount >= 3)
				{
					this.AchievementObj.SetActive(true);
				}
			}
			int missionIndex = 0;
			// Mission names fill missionNameText in the table's enumeration order. A quest must
			// not have more missions than there are text slots.
			if (CacheManager.MultiQuestMissionMasterData.ContainsKey(this.QuestId.ToString()))
			{
				foreach (KeyValuePair<string, MultiQuestMissionDataModel> missionData in CacheManager.MultiQuestMissionMasterData[this.QuestId.ToString()])
				{
					this.missionNameText[missionIndex].text = missionData.Value.summery;
					missionIndex++;
				}
			}
			else
			{
				// Without a mission table entry, the mission list is swapped for the empty-mission
				// object. Any checks set above remain on the hidden list.
				this.MissionInObj.SetActive(false);
				this.EmptyMissionObj.SetActive(true);
			}
		}
		else
		{
			// Event quests hide the first-clear bonus. The rest of the panel is filled by
			// SetRaidEvent or SetDefaultEvent, not by the inline code above.
			questType = GameDataManager.QuestType.EVENTMULTIQUEST;
			this.FirstClearBonusMRExpObj.SetActive(false);
			switch (eventType)
			{
			case GameDataManager.EventType.Raid:
				// The raid branch never changes whether the multi and solo buttons can be pressed.
				this.SetRaidEvent(this.QuestId, this.DifficultyID);
				// Raid tables are keyed by quest first and difficulty second. This is the reverse
				// of MultiQuestMasterData above.
				limitRank = CacheManager.RaidQuestMasterData[this.QuestId.ToString()][this.DifficultyID.ToString()].required_minrank;
				this.roomSetting.limitRank = limitRank;
				// Raid is the only case that sets a maximum rank. It sends required_maxrank to
				// ChangeRoomSetting in place of 999.
				limitRankMax = CacheManager.RaidQuestMasterData[this.QuestId.ToString()][this.DifficultyID.ToString()].required_maxrank;
				break;
			default:
				// collectEventData is indexed by the integer quest ID, not by a string. A
				// multi_flag of 1 allows solo only and hides the multi balloon, 2 allows multi
				// only, and any other value allows both.
				if (Singleton<GameDataManager>.Instance.eventData.collectEventData[this.QuestId].multi_flag == 1)
				{
					this.MultiBtn.interactable = false;
					this.SoloBtn.interactable = true;
					this.MultiInfoBalloon.SetActive(false);
				}
				else if (Singleton<GameDataManager>.Instance.eventData.collectEventData[this.QuestId].multi_flag == 2)
				{
					this.SoloBtn.interactable = false;
					this.MultiBtn.interactable = true;
				}
				else
				{
					this.SoloBtn.interactable = true;
					this.MultiBtn.interactable = true;
				}
				// SetDefaultEvent also receives the event type, so event kinds other than raid
				// share this branch.
				this.SetDefaultEvent(this.QuestId, this.DifficultyID, eventType);
				// The minimum rank comes from EventMultiQuestMasterData, keyed by quest and then
				// difficulty.
				limitRank = CacheManager.EventMultiQuestMasterData[this.QuestId.ToString()][this.DifficultyID.ToString()].required_lv;
				this.roomSetting.limitRank = limitRank;
				break;
			}
		}
		// A rank saved under the login ID followed by "LimitRankDef" replaces the table minimum in
		// roomSetting. For login 123 the key is "123LimitRankDef". The string is parsed with
		// ToInt32.
		if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef"))
		{
			this.roomSetting.limitRank = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef").ToInt32();
		}
		// ChangeRoomSetting receives the local limitRank, which is the table value, not the saved
		// preference applied to roomSetting just above.
		base.StartCoroutine(this.ChangeRoomSetting(limitRank, limitRankMax));
		// Each delegate calls Handlers on every click using the captured parameters and questType,
		// not the fields, so later changes to the fields do not affect these buttons.
		Singleton<LobbyButtonManager>.Instance.SetButton(this, this.MultiBtn, delegate
		{
			this.Handlers(questID, difficultyID, isEvent, questType).OpenRoomSetting();
		});
		Singleton<LobbyButtonManager>.Instance.SetButton(this, this.SoloBtn, delegate
		{
			this.Handlers(questID, difficultyID, isEvent, questType).OpenSoloMultiPreparation();
		});
		Singleton<LobbyButtonManager>.Instance.SetButton(this, this.RoomCreateBtn, delegate
		{
			this.Handlers(questID, difficultyID, isEvent, questType).CreateRoom();
		});
		// The back button closes the panel through the ClosePopup coroutine. The second delegate
		// passed here does nothing.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			base.StartCoroutine(this.ClosePopup());
		}, delegate
		{
		});
		// Handlers is called once, here, and its OnBulletinBoardClick method is what gets
		// subscribed. First completes after each click and Repeat subscribes again, so every later
		// click also reaches that method.
		this.CallBBSBtn.OnClickAsObservable().First<Unit>().Repeat<Unit>().Subscribe(this.Handlers(questID, difficultyID, isEvent, questType).OnBulletinBoardClick);
	}
}
