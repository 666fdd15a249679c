/*
 * Fills a solo quest detail panel from cached master data and the player's saved mission progress,
 * once, when the component starts. Start picks one of three builders from SoloData flags: event
 * quest, experience zone, or story/free quest. Each builder reads its quest record and fills the
 * labels, hands the bosses to SetTargetEnemy, marks cleared missions, loads three recommended drop
 * icons plus the mission reward, and wires the BBS and drop buttons. Every builder also makes this
 * panel SoloObject's current UI, passes the previous back action to BackButtonManager, replaces
 * SoloData.CurrentAction with the close action and stores RootAnim in SoloData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Solo;
using UniRx;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

/// <summary>
/// All references are assigned in the inspector. The component keeps no private state and does all
/// of its work once, from Start.
/// </summary>
public class SoloQuestDetailController : MonoBehaviourCustom
{
	/// <summary>
	/// Wired by SoloData's ctrlButton with the quest or zone id and this controller.
	/// </summary>
	public Button DecisionButton;
	public Button BBSButton;
	/// <summary>
	/// The builders switch these badges on or off depending on the quest kind.
	/// </summary>
	public GameObject StoryObject;
	public GameObject FreeObject;
	public GameObject EventObject;

	/// <summary>
	/// BaseMission holds the mission rows. It is hidden, and EmptyMission shown, when a zone has no
	/// missions.
	/// </summary>
	public GameObject BaseMission;
	/// <summary>
	/// TargetNum01 is the single-boss layout, filled through the 00 widgets. TargetNum02 is the
	/// two-boss layout, filled through the 01 and 02 widgets.
	/// </summary>
	public GameObject TargetNum01;
	public GameObject TargetNum02;
	public GameObject EmptyObj;

	/// <summary>
	/// Slots for gimmick icons. The nth gimmick entry of a zone is parented under GimmickObj[n], so
	/// the array needs at least as many slots as a zone has gimmicks.
	/// </summary>
	public GameObject[] GimmickObj;
	public GameObject GimmickIconPre;

	public Text QuestName;
	public Text TargetName00;
	public Text TargetName01;
	public Text TargetName02;

	public Text StaminaValue;
	public Text WaveValue;

	public Text LocationName;
	public Text TimeLimitText;
	public Text RecomendLv;

	public Text EmptyMission;
	public Text EmptyEnemy;

	public Text ContinueNum;
	public Text ContinueLimitLess;
	public Text ContinueImpossible;

	public Text SynthesisValueText;
	public Text SynthesisAddDmgText;
	public Text SynthesisMinusDmgText;
	public Text MissionItemValueText;

	public RawImage TargetImage00;
	public RawImage TargetImage01;
	public RawImage TargetImage02;

	/// <summary>
	/// MissionText and MissionCheck are parallel arrays: index n shows the nth mission summary and
	/// its cleared mark.
	/// </summary>
	public Text[] MissionText = new Text[3];
	/// <summary>
	/// DropIcon and DropRare are parallel for the three recommended drops. Indexes 0 to 2 match the
	/// slot argument passed to QuestRecommendDropController.
	/// </summary>
	public RawImage[] DropIcon = new RawImage[3];

	/// <summary>
	/// Two-slot icon sets for each boss: slot 0 takes the first element or debuff value and slot 1
	/// the second.
	/// </summary>
	public Image[] ElementType01 = new Image[2];
	public RawImage[] StatusType01 = new RawImage[2];
	public Image[] WeakElementType01 = new Image[2];
	public RawImage[] WeakStatusType01 = new RawImage[2];

	public Image[] ElementType02 = new Image[2];
	public RawImage[] StatusType02 = new RawImage[2];
	public Image[] WeakElementType02 = new Image[2];
	public RawImage[] WeakStatusType02 = new RawImage[2];

	/// <summary>
	/// The 00 sets belong to the single-boss layout.
	/// </summary>
	public Image[] ElementType00 = new Image[2];
	public RawImage[] StatusType00 = new RawImage[2];
	public Image[] WeakElementType00 = new Image[2];
	public RawImage[] WeakStatusType00 = new RawImage[2];

	public GameObject[] MissionCheck = new GameObject[3];
	public GameObject[] DropRare = new GameObject[3];

	/// <summary>
	/// Shows the mission reward icon.
	/// </summary>
	public RawImage Reword;

	/// <summary>
	/// Bonus element icons, hidden when the matching bonus_element_id is -1.
	/// </summary>
	public Image ElementIcon01;
	public Image ElementIcon02;

	/// <summary>
	/// The builders only ever switch this banner on.
	/// </summary>
	public GameObject Achievement;
	public GameObject AutoPossible;
	public GameObject AutoImPossible;

	public Animator RootAnim;

	private void Start()
	{
		// The event flag is checked first, so a quest flagged as both event and experience is
		// shown as an event. With neither flag set, the story builder runs.
		if(SoloData.Instance.isSoloEvent)
		{
			SetSoloEvent();
		}
		else if(SoloData.Instance.isSoloExp)
		{
			SetSoloExp();
		}
		else
		{
			SetSoloStory();
		}
	}

	/// <summary>
	/// Story and free quests. The facility, story, quest and zone tables are chained through the
	/// ids held in SoloData, so each lookup depends on the previous key existing.
	/// </summary>
	private void SetSoloStory()
	{
		LocationName.text = CacheManager.FacilityMasterData[SoloData.Instance.CurrentAreaId.ToString()][SoloData.Instance.CurrentFacilityId.ToString()].name;

		// Story type 1 shows the story badge; any other type shows the free badge.
		if(CacheManager.StoryMasterData[SoloData.Instance.CurrentFacilityId.ToString()][SoloData.Instance.CurrentStoryId.ToString()].type == 1)
		{
			StoryObject.SetActive(true);
			FreeObject.SetActive(false);
		}
		else
		{
			StoryObject.SetActive(false);
			FreeObject.SetActive(true);
		}

		QuestDataModel qData = CacheManager.QuestMasterData[SoloData.Instance.CurrentStoryId.ToString()][SoloData.Instance.CurrentQuestId.ToString()];
		QuestName.text = qData.name;

		// Zone data is keyed first by the difficulty enum cast to int, then by the quest id, so
		// the same quest maps to a different zone at each difficulty.
		ZoneDataModel zData = CacheManager.ZoneMasterData[((int)SoloData.Instance.QuestDifficulty).ToString()][qData.id.ToString()];
		StaminaValue.text = zData.stamina.ToString();
		// The wave count is the number of entries stored under the zone id.
		WaveValue.text = CacheManager.ZoneWaveMasterData[zData.id.ToString()].Count.ToString();

		// A required_light of 0 is shown as a dash instead of the number.
		string reqLightValue = zData.required_light == 0 ? "-" : zData.required_light.ToString();
		SynthesisValueText.text = reqLightValue;
		
		//シンクロ率からダメージ補正
		var buffValue = zData.required_light.GetBuff(zData, 0);
		// Index 0 of the buff array feeds the added-damage text and index 1 feeds the
		// reduced-damage text.
		var addDmgVal = buffValue[0].ToRoundDownF(1);
		var reDmgVal = buffValue[1].ToRoundDownF(1);

		// Sign formatting: 5 becomes +5%, -3 becomes -3% because ToString already carries the
		// minus, and 0 becomes -%. The reduced-damage value below follows the same rule.
		if(addDmgVal > 0)
		{
			SynthesisAddDmgText.text = "+" + addDmgVal.ToString() + "%";
		}
		else if(addDmgVal < 0)
		{
			SynthesisAddDmgText.text = addDmgVal.ToString() + "%";
		}
		else
		{
			SynthesisAddDmgText.text = "-%";
		}

		if(reDmgVal > 0)
		{
			SynthesisMinusDmgText.text = "+" + reDmgVal.ToString() + "%";
		}
		else if(reDmgVal < 0)
		{
			SynthesisMinusDmgText.text = reDmgVal.ToString() + "%";
		}
		else
		{
			SynthesisMinusDmgText.text = "-%";
		}

		// A continue_limit of -1 swaps the count for the unlimited label and 0 swaps it for the
		// impossible label. Any other value is written as the count.
		if(zData.continue_limit == -1)
		{
			ContinueNum.gameObject.SetActive(false);
			ContinueLimitLess.gameObject.SetActive(true);
		}
		else if(zData.continue_limit == 0)
		{
			ContinueNum.gameObject.SetActive(false);
			ContinueImpossible.gameObject.SetActive(true);
		}
		else
		{
			ContinueNum.text = zData.continue_limit.ToString();
		}

		// A boss id missing from MonsterMasterData yields null, which SetTargetEnemy treats as an
		// empty slot.
		MonsterDataModel targetMData01 = CacheManager.MonsterMasterData.ContainsKey(zData.boss01_id.ToString()) ? CacheManager.MonsterMasterData[zData.boss01_id.ToString()] : null;
		MonsterDataModel targetMData02 = CacheManager.MonsterMasterData.ContainsKey(zData.boss02_id.ToString()) ? CacheManager.MonsterMasterData[zData.boss02_id.ToString()] : null;

		TimeLimitText.text = zData.timelimit.GetDigitalTime();
		RecomendLv.text = zData.Recom_lv.ToString();

		SetTargetEnemy(targetMData01, targetMData02, zData.boss01_id, zData.boss02_id);

		// Starts true and is cleared by any unmet mission or by a missing progress record. With no
		// missions at all it stays true, so Achievement is shown.
		bool isAchievement = true;

		int count = 0;
		// Each mission entry fills the next MissionText slot in the table's enumeration order, so
		// a zone's mission count is bounded by the MissionText length. Afterwards, count holds the
		// number of missions.
		foreach(var item in CacheManager.ZoneMissionMasterData[zData.id.ToString()])
		{
			MissionText[count].text = item.Value.summery;
			count++;
		}

		if(count == 0)
		{
			BaseMission.SetActive(false);
			EmptyMission.gameObject.SetActive(true);
		}
		else
		{
			// count is reused here as the index into MissionCheck while the player's saved states
			// are walked.
			count = 0;
			List<int> missionStateList = Singleton<GameDataManager>.Instance.userZoneMissionData.GetData(zData.id.ToString());
			if(missionStateList != null)
			{
				// State 1 turns on the check at that index. Any other value leaves the check as it
				// is and clears isAchievement. An empty but non-null list leaves isAchievement
				// true.
				foreach(var mValue in missionStateList)
				{
					if(mValue == 1)
					{
						MissionCheck[count].SetActive(true);
					}
					else
					{
						isAchievement = false;
					}
					count++;
				}
			}
			else
			{
				// With no saved record, every check is hidden and the banner stays off.
				for(int i=0;i<MissionCheck.Length;i++)
				{
					MissionCheck[i].SetActive(false);
				}
				isAchievement = false;
			}
		}

		// auto_disable 0 shows the auto-possible mark and 1 shows the auto-impossible mark. Any
		// other value shows neither.
		AutoPossible.SetActive(zData.auto_disable == 0);
		AutoImPossible.SetActive(zData.auto_disable == 1);

		// Each drop slot is resolved by index. The returned pair goes to the icon loader now and
		// to the drop button later. Story quests pass event id 0 and EventType.None.
		int[] drop01 = QuestRecommendDropController.GetRecommendDropItemID(0, zData.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[0], drop01[0], drop01[1]);
		DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, zData.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None));

		int[] drop02 = QuestRecommendDropController.GetRecommendDropItemID(1, zData.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[1], drop02[0], drop02[1]);
		DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, zData.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None));

		int[] drop03 = QuestRecommendDropController.GetRecommendDropItemID(2, zData.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[2], drop03[0], drop03[1]);
		DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, zData.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None));

		// The reward icon uses the zone's bonus type and id. Its amount is shown with an x prefix,
		// so 3 becomes x3.
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(Reword, zData.mission_bonus_type, zData.mission_bonus_id);
		MissionItemValueText.text = "x" + zData.mission_bonus_value.ToString();

		if(isAchievement)
		{
			Achievement.SetActive(true);
		}

		// The decision button is wired with the zone id, not the quest id.
		SoloData.Instance.ctrlButton.CtrlQuestDetailDecisionButton(DecisionButton, zData.id, this);

		SoloObject.Instance.CurrentUI = this.gameObject;
		// The previous CurrentAction is handed to the back button manager before it is replaced.
		// Swapping these two lines would pass the close action instead of the earlier one.
		Singleton<BackButtonManager>.Instance.SetEvent(SoloData.Instance.ctrlButton, SoloData.Instance.ctrlButton.DestoryCurrentUI, SoloData.Instance.CurrentAction);
		SoloData.Instance.CurrentAction = SoloData.Instance.ctrlButton.DestoryCurrentUI;

		SoloData.Instance.DetailRootAnim = RootAnim;

		// Called before the drop buttons are wired. In the tutorial it leaves the three drop
		// buttons non-interactable, so their click handlers are not invoked.
		TutorialFocus();

		// Zones without gimmick entries skip this block. Otherwise one icon prefab is instantiated
		// for each entry.
		if(CacheManager.ZoneGimmickMasterData.ContainsKey(zData.id.ToString()))
		{
			int gCount = 0;
			foreach(var gItem in CacheManager.ZoneGimmickMasterData[zData.id.ToString()])
			{
				GameObject GimmickObject = GameObject.Instantiate(GimmickIconPre) as GameObject;
				GimmickObject.transform.SetParent(GimmickObj[gCount].transform);
				GameUIManager.Instance.InitRectTransform(GimmickObject, Vector3.one);
				// The component is taken from the new instance, so the prefab must carry a
				// GimmickIconController.
				GimmickIconController GimmickIcon = GimmickObject.GetComponent<GimmickIconController>();
				GimmickIcon.GimmickLv = gItem.Value.gimmick_lv;
				GimmickIcon.GimmickId = gItem.Value.gimmick_id;
				GimmickIcon.Init();
				gCount++;
			}
		}

		SetBBSButton(qData);

		// The drop buttons reuse the pairs that loaded the icons, so each popup gets the same two
		// values as its icon.
		SetDropButtonEvent(DropIcon[0].GetComponent<Button>(), drop01);
		SetDropButtonEvent(DropIcon[1].GetComponent<Button>(), drop02);
		SetDropButtonEvent(DropIcon[2].GetComponent<Button>(), drop03);

		// A bonus_element_id of -1 means no bonus. Any other value indexes IconLoader.Element
		// directly.
		if(zData.bonus_element_id1 != -1)
		{
			ElementIcon01.gameObject.SetActive(true);
			ElementIcon01.sprite = GMSingleton<GameManager>.Instance.IconLoader.Element[zData.bonus_element_id1];
		}
		else
		{
			ElementIcon01.gameObject.SetActive(false);
		}

		if(zData.bonus_element_id2 != -1)
		{
			ElementIcon02.gameObject.SetActive(true);
			ElementIcon02.sprite = GMSingleton<GameManager>.Instance.IconLoader.Element[zData.bonus_element_id2];
		}
		else
		{
			ElementIcon02.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Event quests replace the story badge with the event badge. The location name comes from the
	/// background table through bg_id rather than from a facility.
	/// </summary>
	private void SetSoloEvent()
	{
		StoryObject.SetActive(false);
		EventObject.SetActive(true);

		// Event quests are keyed by the current story id, then by the quest id.
		EventMultiQuestDataModel eqData = CacheManager.EventMultiQuestMasterData[SoloData.Instance.CurrentStoryId.ToString()][SoloData.Instance.CurrentQuestId.ToString()];

		LocationName.text = CacheManager.BgLocationMasterData[eqData.bg_id.ToString()].name;
		QuestName.text = eqData.name;
		StaminaValue.text = eqData.stamina.ToString();
		WaveValue.text = CacheManager.EventQuestWaveMasterData[eqData.id.ToString()].Count.ToString();
		
		string reqLightValue = eqData.required_light == 0 ? "-" : eqData.required_light.ToString();
		SynthesisValueText.text = reqLightValue;

		if(eqData.continue_limit == -1)
		{
			ContinueNum.gameObject.SetActive(false);
			ContinueLimitLess.gameObject.SetActive(true);
		}
		else if(eqData.continue_limit == 0)
		{
			ContinueNum.gameObject.SetActive(false);
			ContinueImpossible.gameObject.SetActive(true);
		}
		else
		{
			ContinueNum.text = eqData.continue_limit.ToString();
		}

		MonsterDataModel targetMData01 = CacheManager.MonsterMasterData.ContainsKey(eqData.boss01_id.ToString()) ? CacheManager.MonsterMasterData[eqData.boss01_id.ToString()] : null;
		MonsterDataModel targetMData02 = CacheManager.MonsterMasterData.ContainsKey(eqData.boss02_id.ToString()) ? CacheManager.MonsterMasterData[eqData.boss02_id.ToString()] : null;

		TimeLimitText.text = eqData.time_limit.GetDigitalTime();
		// Event quests use required_lv for the recommended level and time_limit for the timer.
		RecomendLv.text = eqData.required_lv.ToString();

		SetTargetEnemy(targetMData01, targetMData02, eqData.boss01_id, eqData.boss02_id);

		bool isAchievement = true;
		int count = 0;
		// Same mission fill as the story path, but from the event mission table. The saved states
		// are looked up by the numeric id rather than its string.
		foreach(var item in CacheManager.EventQuestMissionMasterData[eqData.id.ToString()])
		{
			MissionText[count].text = item.Value.summery;
			count++;
		}

		if(count == 0)
		{
			BaseMission.SetActive(false);
			EmptyMission.gameObject.SetActive(true);
		}
		else
		{
			count = 0;
			List<int> missionStateList = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(eqData.id);
			if(missionStateList != null)
			{
				foreach(var mValue in missionStateList)
				{
					if(mValue == 1)
					{
						MissionCheck[count].SetActive(true);
					}
					else
					{
						isAchievement = false;
					}
					count++;
				}
			}
			else
			{
				for(int i=0;i<MissionCheck.Length;i++)
				{
					MissionCheck[i].SetActive(false);
				}
				isAchievement = false;
			}
		}

		AutoPossible.SetActive(eqData.auto_disable == 0);
		AutoImPossible.SetActive(eqData.auto_disable == 1);

		// Event drops pass the quest's event_id with QuestType.EVENTMULTIQUEST and
		// EventType.SoloEvent.
		int[] drop01 = QuestRecommendDropController.GetRecommendDropItemID(0, eqData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eqData.event_id, GameDataManager.EventType.SoloEvent);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[0], drop01[0], drop01[1]);
		DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, eqData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eqData.event_id, GameDataManager.EventType.SoloEvent));

		int[] drop02 = QuestRecommendDropController.GetRecommendDropItemID(1, eqData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eqData.event_id, GameDataManager.EventType.SoloEvent);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[1], drop02[0], drop02[1]);
		DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, eqData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eqData.event_id, GameDataManager.EventType.SoloEvent));

		int[] drop03 = QuestRecommendDropController.GetRecommendDropItemID(2, eqData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eqData.event_id, GameDataManager.EventType.SoloEvent);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[2], drop03[0], drop03[1]);
		DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, eqData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eqData.event_id, GameDataManager.EventType.SoloEvent));

		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(Reword, eqData.mission_bonus_type, eqData.mission_bonus_id);
		MissionItemValueText.text = "x" + eqData.mission_bonus_value.ToString();

		if(isAchievement)
		{
			Achievement.SetActive(true);
		}

		// This path does not call TutorialFocus, so the drop buttons keep their interactable
		// state.
		SetSoloEventBBSButton(eqData);

		SetDropButtonEvent(DropIcon[0].GetComponent<Button>(), drop01);
		SetDropButtonEvent(DropIcon[1].GetComponent<Button>(), drop02);
		SetDropButtonEvent(DropIcon[2].GetComponent<Button>(), drop03);

		SoloData.Instance.ctrlButton.CtrlQuestDetailDecisionButton(DecisionButton, eqData.id, this);

		SoloObject.Instance.CurrentUI = this.gameObject;
		Singleton<BackButtonManager>.Instance.SetEvent(SoloData.Instance.ctrlButton, SoloData.Instance.ctrlButton.DestoryCurrentUI, SoloData.Instance.CurrentAction);
		SoloData.Instance.CurrentAction = SoloData.Instance.ctrlButton.DestoryCurrentUI;

		SoloData.Instance.DetailRootAnim = RootAnim;

		// Gimmicks come from the event gimmick table, placed by the same slot rule as story zones.
		if(CacheManager.EventQuestGimmickMasterData.ContainsKey(eqData.id.ToString()))
		{
			int gCount = 0;
			foreach(var gItem in CacheManager.EventQuestGimmickMasterData[eqData.id.ToString()])
			{
				GameObject GimmickObject = GameObject.Instantiate(GimmickIconPre) as GameObject;
				GimmickObject.transform.SetParent(GimmickObj[gCount].transform);
				GameUIManager.Instance.InitRectTransform(GimmickObject, Vector3.one);
				GimmickIconController GimmickIcon = GimmickObject.GetComponent<GimmickIconController>();
				GimmickIcon.GimmickLv = gItem.Value.gimmick_lv;
				GimmickIcon.GimmickId = gItem.Value.gimmick_id;
				GimmickIcon.Init();
				gCount++;
			}
		}

		if(eqData.bonus_element_id1 != -1)
		{
			ElementIcon01.gameObject.SetActive(true);
			ElementIcon01.sprite = GMSingleton<GameManager>.Instance.IconLoader.Element[eqData.bonus_element_id1];
		}
		else
		{
			ElementIcon01.gameObject.SetActive(false);
		}

		if(eqData.bonus_element_id2 != -1)
		{
			ElementIcon02.gameObject.SetActive(true);
			ElementIcon02.sprite = GMSingleton<GameManager>.Instance.IconLoader.Element[eqData.bonus_element_id2];
		}
		else
		{
			ElementIcon02.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Experience zones are keyed by the current quest id alone and shown with the event badge.
	/// This path sets no synthesis damage text, creates no gimmick icons and no tutorial cursor,
	/// and always hides the bonus element icons.
	/// </summary>
	private void SetSoloExp()
	{
		StoryObject.SetActive(false);
		EventObject.SetActive(true);

		ExperienceZoneDataModel expData = CacheManager.ExperienceZoneMasterData[SoloData.Instance.CurrentQuestId.ToString()];

		LocationName.text = CacheManager.BgLocationMasterData[expData.bg_id.ToString()].name;
		QuestName.text = expData.name;
		StaminaValue.text = expData.stamina.ToString();
		WaveValue.text = CacheManager.ExperienceZoneWaveMasterData[expData.id.ToString()].Count.ToString();
		RecomendLv.text = expData.Recom_lv.ToString();
		TimeLimitText.text = expData.timelimit.GetDigitalTime();

		if(expData.continue_limit == -1)
		{
			ContinueNum.gameObject.SetActive(false);
			ContinueLimitLess.gameObject.SetActive(true);
		}
		else if(expData.continue_limit == 0)
		{
			ContinueNum.gameObject.SetActive(false);
			ContinueImpossible.gameObject.SetActive(true);
		}
		else
		{
			ContinueNum.text = expData.continue_limit.ToString();
		}

		MonsterDataModel targetMData01 = CacheManager.MonsterMasterData.ContainsKey(expData.boss01_id.ToString()) ? CacheManager.MonsterMasterData[expData.boss01_id.ToString()] : null;
		MonsterDataModel targetMData02 = CacheManager.MonsterMasterData.ContainsKey(expData.boss02_id.ToString()) ? CacheManager.MonsterMasterData[expData.boss02_id.ToString()] : null;

		SetTargetEnemy(targetMData01, targetMData02, expData.boss01_id, expData.boss02_id);

		bool isAchievement = true;

		int count = 0;
		// Missions come from the experience mission table, and saved states are looked up by the
		// zone id string.
		foreach(var item in CacheManager.ExperienceZoneMissionMasterData[expData.id.ToString()])
		{
			MissionText[count].text = item.Value.summery;
			count++;
		}

		if(count == 0)
		{
			BaseMission.SetActive(false);
			EmptyMission.gameObject.SetActive(true);
		}
		else
		{
			count = 0;
			List<int> missionStateList = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.GetData(expData.id.ToString());
			if(missionStateList != null)
			{
				foreach(var mValue in missionStateList)
				{
					if(mValue == 1)
					{
						MissionCheck[count].SetActive(true);
					}
					else
					{
						isAchievement = false;
					}
					count++;
				}
			}
			else
			{
				for(int i=0;i<MissionCheck.Length;i++)
				{
					MissionCheck[i].SetActive(false);
				}
				isAchievement = false;
			}
		}
		
		AutoPossible.SetActive(expData.auto_disable == 0);
		AutoImPossible.SetActive(expData.auto_disable == 1);

		// Experience drops pass the zone id as both the quest id and the event id arguments.
		int[] drop01 = QuestRecommendDropController.GetRecommendDropItemID(0, expData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expData.id, GameDataManager.EventType.None);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[0], drop01[0], drop01[1]);
		DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, expData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expData.id, GameDataManager.EventType.None));

		int[] drop02 = QuestRecommendDropController.GetRecommendDropItemID(1, expData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expData.id, GameDataManager.EventType.None);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[1], drop02[0], drop02[1]);
		DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, expData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expData.id, GameDataManager.EventType.None));

		int[] drop03 = QuestRecommendDropController.GetRecommendDropItemID(2, expData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expData.id, GameDataManager.EventType.None);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[2], drop03[0], drop03[1]);
		DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, expData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expData.id, GameDataManager.EventType.None));

		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(Reword, expData.mission_bonus_type, expData.mission_bonus_id);
		MissionItemValueText.text = "x" + expData.mission_bonus_value.ToString();

		if(isAchievement)
		{
			Achievement.SetActive(true);
		}

		SetSoloExpBBSButton(expData);

		SetDropButtonEvent(DropIcon[0].GetComponent<Button>(), drop01);
		SetDropButtonEvent(DropIcon[1].GetComponent<Button>(), drop02);
		SetDropButtonEvent(DropIcon[2].GetComponent<Button>(), drop03);

		SoloData.Instance.ctrlButton.CtrlQuestDetailDecisionButton(DecisionButton, expData.id, this);

		SoloObject.Instance.CurrentUI = this.gameObject;

		// The synthesis value is always shown as a dash for experience zones.
		SynthesisValueText.text = "-";

		Singleton<BackButtonManager>.Instance.SetEvent(SoloData.Instance.ctrlButton, SoloData.Instance.ctrlButton.DestoryCurrentUI, SoloData.Instance.CurrentAction);
		SoloData.Instance.CurrentAction = SoloData.Instance.ctrlButton.DestoryCurrentUI;

		SoloData.Instance.DetailRootAnim = RootAnim;

		ElementIcon01.gameObject.SetActive(false);
		ElementIcon02.gameObject.SetActive(false);
	}

	/// <summary>
	/// Lays out the boss panel for zero, one or two bosses. The single-boss layout (TargetNum01
	/// with the 00 widgets) is used whenever exactly one boss is present, and it reads mData01. When
	/// the only valid boss is in the second slot, mData01 takes that boss before the layout is filled.
	/// </summary>
	private void SetTargetEnemy(MonsterDataModel mData01, MonsterDataModel mData02, int bossId01, int bossId02)
	{
		// With no valid boss, both layouts are hidden and the empty-enemy text is shown.
		if(mData01 == null && mData02 == null)
		{
			TargetNum01.SetActive(false);
			TargetNum02.SetActive(false);
			EmptyEnemy.gameObject.SetActive(true);
		}
		else if(mData01 != null && mData02 != null)
		{
			// With two bosses, the 01 widgets take the first boss and the 02 widgets take the
			// second.
			TargetNum01.SetActive(false);
			TargetNum02.SetActive(true);
			EmptyEnemy.gameObject.SetActive(false);

			// The unit icon is attached as a new LoadUnitIconController component. Its id is the
			// base monster id, found by looking the boss id up again in MonsterMasterData.
			TargetName01.text = CacheManager.MonsterBaseMasterData[mData01.base_id.ToString()].name;
			TargetImage01.gameObject.AddComponent<LoadUnitIconController>().id =
				CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[bossId01.ToString()].base_id.ToString()].id;

			// Slot 0 always receives use_element1, even when it is 0. Slot 1 is switched on only
			// when both elements are positive: 3 and 0 shows one icon, while 3 and 5 shows two.
			GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType01[0], mData01.use_element1);
			if(mData01.use_element1 > 0 && mData01.use_element2 > 0)
			{
				ElementType01[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType01[1], mData01.use_element2);
			}

			// Debuff and weakness slots are only switched on here, never off. For a value of 0, a
			// slot keeps whatever active state it already has.
			if(mData01.use_debuff1 > 0)
			{
				StatusType01[0].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType01[0], mData01.use_debuff1);
			}
			if(mData01.use_debuff2 > 0)
			{
				StatusType01[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType01[1], mData01.use_debuff2);
			}

			if(mData01.weak_element1 > 0)
			{
				WeakElementType01[0].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType01[0], mData01.weak_element1);
			}
			if(mData01.weak_element2 > 0)
			{
				WeakElementType01[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType01[1], mData01.weak_element2);
			}

			if(mData01.weak_debuff1 > 0)
			{
				WeakStatusType01[0].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType01[0], mData01.weak_debuff1);
			}
			if(mData01.weak_debuff2 > 0)
			{
				WeakStatusType01[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType01[1], mData01.weak_debuff2);
			}

			// The second boss is filled the same way through the 02 widgets.
			TargetName02.text = CacheManager.MonsterBaseMasterData[mData02.base_id.ToString()].name;
			TargetImage02.gameObject.AddComponent<LoadUnitIconController>().id =
				CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[bossId02.ToString()].base_id.ToString()].id;
			
			GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType02[0], mData02.use_element1);
			if(mData02.use_element1 > 0 && mData02.use_element2 > 0)
			{
				ElementType02[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType02[1], mData02.use_element2);
			}

			if(mData02.use_debuff1 > 0)
			{
				StatusType02[0].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType02[0], mData02.use_debuff1);
			}
			if(mData02.use_debuff2 > 0)
			{
				StatusType02[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType02[1], mData02.use_debuff2);
			}
			
			if(mData02.weak_element1 > 0)
			{
				WeakElementType02[0].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType02[0], mData02.weak_element1);
			}
			if(mData02.weak_element2 > 0)
			{
				WeakElementType02[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType02[1], mData02.weak_element2);
			}

			if(mData02.weak_debuff1 > 0)
			{
				WeakStatusType02[0].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType02[0], mData02.weak_debuff1);
			}
			if(mData02.weak_debuff2 > 0)
			{
				WeakStatusType02[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType02[1], mData02.weak_debuff2);
			}
		}
		else
		{
			if(mData01 == null)
			{
				mData01 = mData02;
				bossId01 = bossId02;
			}
			TargetNum01.SetActive(true);
			TargetNum02.SetActive(false);
			EmptyEnemy.gameObject.SetActive(false);

			// Filled through the 00 widgets, using the same icon rules as the two-boss branch.
			TargetName00.text = CacheManager.MonsterBaseMasterData[mData01.base_id.ToString()].name;
			TargetImage00.gameObject.AddComponent<LoadUnitIconController>().id =
				CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[bossId01.ToString()].base_id.ToString()].id;
			
			GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType00[0], mData01.use_element1);
			if(mData01.use_element1 > 0 && mData01.use_element2 > 0)
			{
				ElementType00[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType00[1], mData01.use_element2);
			}

			if(mData01.use_debuff1 > 0)
			{
				StatusType00[0].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType00[0], mData01.use_debuff1);
			}
			if(mData01.use_debuff2 > 0)
			{
				StatusType00[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType00[1], mData01.use_debuff2);
			}
			
			if(mData01.weak_element1 > 0)
			{
				WeakElementType00[0].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType00[0], mData01.weak_element1);
			}
			if(mData01.weak_element2 > 0)
			{
				WeakElementType00[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType00[1], mData01.weak_element2);
			}

			if(mData01.weak_debuff1 > 0)
			{
				WeakStatusType00[0].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType00[0], mData01.weak_debuff1);
			}
			if(mData01.weak_debuff2 > 0)
			{
				WeakStatusType00[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType00[1], mData01.weak_debuff2);
			}
		}
	}

	/// <summary>
	/// Acts only in the tutorial. It creates the cursor by passing 2 to InstanceTutorialCursol,
	/// places it on this panel, and disables the three drop buttons.
	/// </summary>
	private void TutorialFocus()
	{
		if(Singleton<SoloManager>.Instance.IsTutorial())
		{
			GameObject tutorialCursol = Singleton<SoloInstance>.Instance.InstanceTutorialCursol(2);

			// SetParent keeps world values by default, so the local scale and position are set
			// explicitly afterwards.
			tutorialCursol.transform.SetParent(transform);
			RectTransform recttransform = tutorialCursol.GetComponent<RectTransform>();
			recttransform.localScale = Vector3.one;
			recttransform.localPosition = new Vector3(240.0f, -40.0f, 0.0f);

			DropIcon[0].GetComponent<Button>().interactable = false;
			DropIcon[1].GetComponent<Button>().interactable = false;
			DropIcon[2].GetComponent<Button>().interactable = false;
		}
	}

	private void SetBBSButton(QuestDataModel data)
	{
		// The Where filter drops clicks made with two or more touches or while Escape is held.
		// First completes after one accepted click and Repeat resubscribes, so each accepted click
		// opens the board once.
		this.BBSButton.OnClickAsObservable().Where(__ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
		{
			// Story boards are opened with the quest id, the difficulty as an int, and the story
			// id.
			Singleton<BBSInstance>.Instance.CreateBBSMain(data.id, GameDataManager.QuestType.QUEST, (int)SoloData.Instance.QuestDifficulty, GameDataManager.EventType.None, data.story_id);
		});

		// In the tutorial the button is disabled after subscribing, so clicks do not reach the
		// handler.
		if(Singleton<SoloManager>.Instance.IsTutorial())
		{
			BBSButton.interactable = false;
		}
	}

	private void SetSoloEventBBSButton(EventMultiQuestDataModel data)
	{
		this.BBSButton.OnClickAsObservable().Where(__ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
		{
			// Event boards pass event_id first and the quest id as the third argument.
			Singleton<BBSInstance>.Instance.CreateBBSMain(data.event_id, GameDataManager.QuestType.EVENTMULTIQUEST, data.id, GameDataManager.EventType.SoloEvent);
		});

		if(Singleton<SoloManager>.Instance.IsTutorial())
		{
			BBSButton.interactable = false;
		}
	}

	private void SetSoloExpBBSButton(ExperienceZoneDataModel data)
	{
		this.BBSButton.OnClickAsObservable().Where(__ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
		{
			// Experience boards pass the zone id in both id arguments.
			Singleton<BBSInstance>.Instance.CreateBBSMain(data.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, data.id , GameDataManager.EventType.None);
		});

		if(Singleton<SoloManager>.Instance.IsTutorial())
		{
			BBSButton.interactable = false;
		}
	}

	private void SetDropButtonEvent(Button button, int[] data)
	{
		// Returns without wiring when the icon has no Button, or when the drop pair is null or
		// holds fewer than two values.
		if(button == null || data == null)
		{
			return;
		}

		if(data.Length < 2)
		{
			return;
		}

		button.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
		{
			// The popup gets the same two values that were given to DownLoadRawImage for this
			// icon.
			Singleton<SoloInstance>.Instance.InstanceDropDetailPopup(data[0] , data[1]);
		});
	}
}
