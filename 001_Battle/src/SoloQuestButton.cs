/*
 * Fills one solo quest list button from cached master data and the player's progress, in one of
 * three modes: Init for normal quests, SoloEventInit for solo event quests and SoloExpInit for
 * experience zones. Each mode resolves the story and facility ids, writes name, stamina, wave
 * count, level, light value, boss icons, mission marks, clear state and three recommended drops,
 * then hands the button to SoloData's ctrlButton with those ids and the stamina. The first two
 * modes also place gimmick icons, and only Init applies tutorial steps. Drop icons get click
 * handlers that open a detail popup. The init methods read the inspector references and the
 * three-slot arrays, so these must be assigned before any of them runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Solo;
using UniRx;
using UnityEngine.UI;

public class SoloQuestButton : MonoBehaviourCustom
{
	/// <summary>
	/// Key of this quest in the master tables: the quest id for QuestMasterData and ZoneMasterData
	/// in Init, the event quest id in SoloEventInit, and the experience zone id in SoloExpInit.
	/// </summary>
	public int id;
	public Text QuestText;
	public Text WaveText;
	public Text StaminaText;
	public Text LevelText;
	public Text RateNumText;
	public GameObject ClearIcon;
	public GameObject CompleteIcon;
	public GameObject NewIcon;
	public GameObject StoryIcon;
	public GameObject FreeIcon;
	public GameObject EventIcon;

	/// <summary>
	/// The three drop slots; index 0, 1 and 2 line up with DropRare and with the slot index passed
	/// to QuestRecommendDropController.
	/// </summary>
	public RawImage[] DropItem = new RawImage[3];

	/// <summary>
	/// Mission marks, matched by position to the user's mission flag list; a slot is shown where
	/// that flag equals 1.
	/// </summary>
	public GameObject[] Mission = new GameObject[3];

	public GameObject[] DropRare = new GameObject[3];

	public GameObject TargetIcon01;
	public GameObject TargetIcon02;
	public GameObject TargetImageObj;

	public GameObject RareMonsterInfo;

	public GameObject StoryLimit;
	public Text StoryLimitText;

	public GameObject LimitOver;
	public GameObject LimitOverValue01;
	public Text LimitOverValue01Text;
	public GameObject LimitOverValue02;
	public Text LimitOverValue02Text;

	/// <summary>
	/// When zero, the init methods use SoloData.Instance.CurrentStoryId instead; FacilityId follows
	/// the same rule with CurrentFacilityId.
	/// </summary>
	public int StoryId;
	public int FacilityId;
	public int clearStatus;
	/// <summary>
	/// Parents for gimmick icons, used in the enumeration order of the gimmick table, so there must
	/// be at least as many slots as the quest has gimmicks.
	/// </summary>
	public GameObject[] GimmickObj;
	public GameObject GimmickIconPre;
	public int level;
	public Text RecommendSynthesisValueText;

	/// <summary>
	/// Passed unchanged to SoloData's ctrlButton at the end of each init method.
	/// </summary>
	public LimitingDistanceClick ldc;

	/// <summary>
	/// Fills the button for a normal quest. Quest data is looked up under the resolved story id,
	/// while user progress and zone data are keyed by the current QuestDifficulty cast to int, so
	/// one quest id can show different zones at different difficulties.
	/// </summary>
	public void Init()
	{
		string storyId = string.Empty;
		string facilityId = string.Empty;

		// Example: StoryId 0 with CurrentStoryId 12 gives "12"; StoryId 7 gives "7" whatever the
		// current story is.
		if(StoryId == 0) {
			storyId = SoloData.Instance.CurrentStoryId.ToString();
		}
		else {
			storyId = StoryId.ToString();
		}
		if(FacilityId == 0) {
			facilityId = SoloData.Instance.CurrentFacilityId.ToString();
		}
		else {
			facilityId = FacilityId.ToString();
		}

		QuestDataModel questData = CacheManager.QuestMasterData[storyId][id.ToString()];
		UserQuestData userData = GameDataManager.Instance.userQuestData.GetData(id.ToString(), ((int)SoloData.Instance.QuestDifficulty).ToString());
		ZoneDataModel zone = CacheManager.ZoneMasterData[((int)SoloData.Instance.QuestDifficulty).ToString()][id.ToString()];

		int stamina = 0;

		QuestText.text  = questData.name;
		stamina = zone.stamina;
		StaminaText.text = stamina.ToString();
		WaveText.text = CacheManager.ZoneWaveMasterData[zone.id.ToString()].Count.ToString();
		// A required light of 0 is shown as "-": 0 gives "-", 250 gives "250".
		string reqLightValueStr = zone.required_light == 0 ? "-" : zone.required_light.ToString();
		RecommendSynthesisValueText.text = reqLightValueStr;
		// Story type 1 gets the story icon; any other type shows the free icon instead.
		if(CacheManager.StoryMasterData[facilityId][storyId].type == 1) {
			StoryIcon.SetActive(true);
			FreeIcon.SetActive(false);
		}
		else {
			StoryIcon.SetActive(false);
			FreeIcon.SetActive(true);
		}
		LevelText.text = zone.Recom_lv.ToString();
		// Each boss id is resolved through MonsterMasterData to its base monster, and that base id
		// goes to a newly added LoadUnitIconController on the icon, so running Init again on the
		// same button adds another controller.
		if(zone.boss01_id != 0) {
			TargetIcon02.SetActive(true);
			TargetIcon01.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[zone.boss01_id.ToString()].base_id.ToString()].id;
		}
		else {
			TargetIcon01.SetActive(false);
		}
		if(zone.boss02_id != 0) {
			TargetIcon02.SetActive(true);
			TargetIcon02.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[zone.boss02_id.ToString()].base_id.ToString()].id;
		}
		else {
			TargetIcon02.SetActive(false);
		}
		// With no boss in either slot the whole target image area is hidden.
		if(zone.boss01_id == 0 && zone.boss02_id == 0) {
			TargetImageObj.SetActive(false);
		}

		// Flags map by position, the first flag to Mission[0] and so on, so the list must not be
		// longer than Mission. Flags other than 1 leave the object as it is; only a missing list
		// hides all marks.
		int i = 0;
		var data = Singleton<GameDataManager>.Instance.userZoneMissionData.GetData(zone.id.ToString());
		if(data != null) {
			foreach(var missionFlag in data) {
				if(missionFlag == 1) {
					Mission[i].SetActive(true);
				}
				i++;
			}
		}
		else {
			for(int j=0; j<Mission.Length; j++) {
				Mission[j].SetActive(false);
			}
		}

		// No user record gets the New mark; status 1 shows Clear, status 2 shows Complete, and any
		// other status shows none of the three.
		if(userData == null) {
			NewIcon.SetActive(true);
		}
		else if(userData.status == 1) {
			ClearIcon.SetActive(true);
		}
		else if(userData.status == 2) {
			CompleteIcon.SetActive(true);
		}

		//ドロップ情報を設定
		int[] recommendDropItemID = QuestRecommendDropController.GetRecommendDropItemID(0, CacheManager.ZoneMasterData[((int)Singleton<Solo.SoloData>.Instance.QuestDifficulty).ToString()][questData.id.ToString()].id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None);
		// Each slot asks QuestRecommendDropController for slot 0, 1 or 2 of this zone; the first
		// two entries of the returned array go to the icon loader and later to the drop popup, and
		// CheckRareDrop for the same slot toggles the rare badge.
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItem[0], recommendDropItemID[0], recommendDropItemID[1], false);
		DropRare[0].SetActive(
			QuestRecommendDropController.CheckRareDrop(0, CacheManager.ZoneMasterData[((int)Singleton<Solo.SoloData>.Instance.QuestDifficulty).ToString()][questData.id.ToString()].id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None)
			);

		int[] recommendDropItemID2 = QuestRecommendDropController.GetRecommendDropItemID(1, CacheManager.ZoneMasterData[((int)Singleton<Solo.SoloData>.Instance.QuestDifficulty).ToString()][questData.id.ToString()].id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItem[1], recommendDropItemID2[0], recommendDropItemID2[1], false);
		DropRare[1].SetActive(
			QuestRecommendDropController.CheckRareDrop(1, CacheManager.ZoneMasterData[((int)Singleton<Solo.SoloData>.Instance.QuestDifficulty).ToString()][questData.id.ToString()].id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None)
			);

		int[] recommendDropItemID3 = QuestRecommendDropController.GetRecommendDropItemID(2, CacheManager.ZoneMasterData[((int)Singleton<Solo.SoloData>.Instance.QuestDifficulty).ToString()][questData.id.ToString()].id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItem[2], recommendDropItemID3[0], recommendDropItemID3[1], false);
		DropRare[2].SetActive(
			QuestRecommendDropController.CheckRareDrop(2, CacheManager.ZoneMasterData[((int)Singleton<Solo.SoloData>.Instance.QuestDifficulty).ToString()][questData.id.ToString()].id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None)
			);

		// Story and facility ids are parsed back from the strings built above, so they are the
		// resolved values rather than the raw fields.
		SoloData.Instance.ctrlButton.CtrlQuestButton(ldc, id, int.Parse(storyId), int.Parse(facilityId), stamina, this);
		// Each button is wired with the same array used for its icon, so clicking a slot opens
		// details for the item it shows.
		SetDropButtonEvent(DropItem[0].GetComponent<Button>(), recommendDropItemID);
		SetDropButtonEvent(DropItem[1].GetComponent<Button>(), recommendDropItemID2);
		SetDropButtonEvent(DropItem[2].GetComponent<Button>(), recommendDropItemID3);

		//イベント
		if (Singleton<GameDataManager>.Instance.eventData.rareMonsterData.ContainsKey(zone.quest_id) && zone.boss02_id == 0)
		{
			// The rare-monster rate is shown only when the event data lists this zone's quest_id
			// and the zone has no second boss; the rate is wrapped in rich-text bold tags.
			RareMonsterInfo.SetActive(true);
			RateNumText.text = "<b>" + Singleton<GameDataManager>.Instance.eventData.rareMonsterData[zone.quest_id].raremonster_rate + "</b>";
		}

		// Zones without an entry in ZoneGimmickMasterData get no gimmick icons. For each entry the
		// prefab is instantiated under the next GimmickObj slot and reset to unit scale, and its
		// level and id are set before ActiveGimmickIcon and Init run on its controller.
		if (CacheManager.ZoneGimmickMasterData.ContainsKey(zone.id.ToString())) {
			int gimmickCount = 0;
			foreach (KeyValuePair<string, ZoneGimmickDataModel> gimmickData in CacheManager.ZoneGimmickMasterData[zone.id.ToString()]) {
				GameObject gimmickIconObj = Instantiate(GimmickIconPre);
				gimmickIconObj.transform.SetParent(GimmickObj[gimmickCount].transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIconObj, Vector3.one);
				GimmickIconController gimmickIconCtrl = gimmickIconObj.GetComponent<GimmickIconController>();
				gimmickIconCtrl.GimmickLv = gimmickData.Value.gimmick_lv;
				gimmickIconCtrl.GimmickId = gimmickData.Value.gimmick_id;
				gimmickIconCtrl.ActiveGimmickIcon();
				gimmickIconCtrl.Init();
				gimmickCount++;
			}
		}
		// Runs after the drop buttons are wired, so a tutorial step can still make them
		// non-interactive.
		TutorialButton();
	}

	/// <summary>
	/// Fills the button for a solo event quest from EventMultiQuestMasterData. Unlike Init,
	/// stamina, level, bosses and required light come straight from the quest record, progress is
	/// keyed by quest id with no difficulty, drops use the EVENTMULTIQUEST type with the quest's
	/// event_id, and no tutorial step is applied.
	/// </summary>
	public void SoloEventInit()
	{
		// The story mark is swapped for the event mark; FreeIcon is not touched here.
		StoryIcon.SetActive(false);
		EventIcon.SetActive(true);

		string storyId = string.Empty;
		string facilityId = string.Empty;

		if(StoryId == 0) {
			storyId = SoloData.Instance.CurrentStoryId.ToString();
		}
		else {
			storyId = StoryId.ToString();
		}
		if(FacilityId == 0) {
			facilityId = SoloData.Instance.CurrentFacilityId.ToString();
		}
		else {
			facilityId = FacilityId.ToString();
		}

		EventMultiQuestDataModel questData = CacheManager.EventMultiQuestMasterData[storyId][id.ToString()];
		UserEventMultiQuestData userData = GameDataManager.Instance.userEventMultiQuestData.GetData(id);

		QuestText.text  = questData.name;
		int stamina = questData.stamina;
		StaminaText.text = stamina.ToString();
		// Wave count is the number of wave entries stored under this event quest id.
		WaveText.text = CacheManager.EventQuestWaveMasterData[id.ToString()].Count.ToString();
		string reqLightValueStr = questData.required_light == 0 ? "-" : questData.required_light.ToString();
		RecommendSynthesisValueText.text = reqLightValueStr;
		LevelText.text = questData.required_lv.ToString();
		if(questData.boss01_id != 0) {
			TargetIcon02.SetActive(true);
			TargetIcon01.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss01_id.ToString()].base_id.ToString()].id;
		}
		else {
			TargetIcon01.SetActive(false);
		}
		if(questData.boss02_id != 0) {
			TargetIcon02.SetActive(true);
			TargetIcon02.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss02_id.ToString()].base_id.ToString()].id;
		} else {
			TargetIcon02.SetActive(false);
		}
		if(questData.boss01_id == 0 && questData.boss02_id == 0) {
			TargetImageObj.SetActive(false);
		}

		int i = 0;
		// Same positional flag rule as in Init, read from the event quest mission data.
		var data = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(questData.id);
		if(data != null) {
			foreach(var missionFlag in data) {
				if(missionFlag == 1) {
					Mission[i].SetActive(true);
				}
				i++;
			}
		}
		else {
			for(int j=0; j<Mission.Length; j++) {
				Mission[j].SetActive(false);
			}
		}

		if(userData == null) {
			NewIcon.SetActive(true);
		}
		else if(userData.status == 1) {
			ClearIcon.SetActive(true);
		}
		else if(userData.status == 2) {
			CompleteIcon.SetActive(true);
		}
		//ドロップ情報を設定
		int[] recommendDropItemID = QuestRecommendDropController.GetRecommendDropItemID(0, questData.id, GameDataManager.QuestType.EVENTMULTIQUEST, questData.event_id, GameDataManager.EventType.SoloEvent);
		// Drops are looked up by quest id with the EVENTMULTIQUEST type, the quest's event_id and
		// EventType.SoloEvent, once for each of slots 0 to 2.
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItem[0], recommendDropItemID[0], recommendDropItemID[1], false);
		DropRare[0].SetActive(
			QuestRecommendDropController.CheckRareDrop(0, questData.id, GameDataManager.QuestType.EVENTMULTIQUEST, questData.event_id, GameDataManager.EventType.SoloEvent)
			);

		int[] recommendDropItemID2 = QuestRecommendDropController.GetRecommendDropItemID(1, questData.id, GameDataManager.QuestType.EVENTMULTIQUEST, questData.event_id, GameDataManager.EventType.SoloEvent);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItem[1], recommendDropItemID2[0], recommendDropItemID2[1], false);
		DropRare[1].SetActive(
			QuestRecommendDropController.CheckRareDrop(1, questData.id, GameDataManager.QuestType.EVENTMULTIQUEST, questData.event_id, GameDataManager.EventType.SoloEvent)
			);

		int[] recommendDropItemID3 = QuestRecommendDropController.GetRecommendDropItemID(2, questData.id, GameDataManager.QuestType.EVENTMULTIQUEST, questData.event_id, GameDataManager.EventType.SoloEvent);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItem[2], recommendDropItemID3[0], recommendDropItemID3[1], false);
		DropRare[2].SetActive(
			QuestRecommendDropController.CheckRareDrop(2, questData.id, GameDataManager.QuestType.EVENTMULTIQUEST, questData.event_id, GameDataManager.EventType.SoloEvent)
			);

		SetDropButtonEvent(DropItem[0].GetComponent<Button>(), recommendDropItemID);
		SetDropButtonEvent(DropItem[1].GetComponent<Button>(), recommendDropItemID2);
		SetDropButtonEvent(DropItem[2].GetComponent<Button>(), recommendDropItemID3);

		// Gimmicks come from EventQuestGimmickMasterData keyed by quest id and are placed the same
		// way as in Init.
		if (CacheManager.EventQuestGimmickMasterData.ContainsKey(questData.id.ToString())) {
			int gimmickCount = 0;
			foreach (KeyValuePair<string, EventQuestGimmickDataModel> gimmickData in CacheManager.EventQuestGimmickMasterData[questData.id.ToString()]) {
				GameObject gimmickIconObj = Instantiate(GimmickIconPre);
				gimmickIconObj.transform.SetParent(GimmickObj[gimmickCount].transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIconObj, Vector3.one);
				GimmickIconController gimmickIconCtrl = gimmickIconObj.GetComponent<GimmickIconController>();
				gimmickIconCtrl.GimmickLv = gimmickData.Value.gimmick_lv;
				gimmickIconCtrl.GimmickId = gimmickData.Value.gimmick_id;
				gimmickIconCtrl.ActiveGimmickIcon();
				gimmickIconCtrl.Init();
				gimmickCount++;
			}
		}

		// Called last here, after drops and gimmicks are set, with the event quest's own stamina.
		SoloData.Instance.ctrlButton.CtrlQuestButton(ldc, id, int.Parse(storyId), int.Parse(facilityId), stamina, this);
	}

	/// <summary>
	/// Fills the button for an experience zone. It also checks whether the player meets the zone's
	/// rank and story requirements and, if either is unmet, shows the LimitOver panel with each
	/// listed condition.
	/// </summary>
	public void SoloExpInit()
	{
		ExperienceZoneDataModel ExpZone = CacheManager.ExperienceZoneMasterData[id.ToString()];

		StoryIcon.SetActive(false);
		EventIcon.SetActive(true);
		LevelText.text = ExpZone.Recom_lv.ToString();
		// No light requirement is read for experience zones, so the value is always "-".
		RecommendSynthesisValueText.text = "-";

		string storyIdStr = string.Empty;
		// Finds the name of the quest whose id equals required_stage by scanning every story's
		// quest table and stopping at the first match; the name stays empty when required_stage is
		// 0 or no table holds that id.
		if (ExpZone.required_stage != 0) {
			foreach (var masterData in CacheManager.QuestMasterData){ 
				if(!masterData.Value.ContainsKey(ExpZone.required_stage.ToString())){
					continue;
				}
				storyIdStr = masterData.Value[ExpZone.required_stage.ToString()].name;
				break;
			}
		}

		string storyId = string.Empty;
		string facilityId = string.Empty;

		if(StoryId == 0) {
			storyId = SoloData.Instance.CurrentStoryId.ToString();
		}
		else {
			storyId = StoryId.ToString();
		}
		if(FacilityId == 0) {
			facilityId = SoloData.Instance.CurrentFacilityId.ToString();
		}
		else {
			facilityId = FacilityId.ToString();
		}
			
		UserExperienceQuestData userData = Singleton<GameDataManager>.Instance.userExperienceQuestDataController.GetData(id);

		QuestText.text  = ExpZone.name;
		int stamina = ExpZone.stamina;
		StaminaText.text = stamina.ToString();
		// Wave count is the number of entries in ExperienceZoneWaveMasterData for this zone id.
		WaveText.text = CacheManager.ExperienceZoneWaveMasterData[id.ToString()].Count.ToString();

		if(ExpZone.boss01_id != 0) {
			TargetIcon02.SetActive(true);
			TargetIcon01.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[ExpZone.boss01_id.ToString()].base_id.ToString()].id;
		}
		else {
			TargetIcon01.SetActive(false);
		}
		if(ExpZone.boss02_id != 0) {
			TargetIcon02.SetActive(true);
			TargetIcon02.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[ExpZone.boss02_id.ToString()].base_id.ToString()].id;
		} else {
			TargetIcon02.SetActive(false);
		}
		if(ExpZone.boss01_id == 0 && ExpZone.boss02_id == 0) {
			TargetImageObj.SetActive(false);
		}

		int i = 0;
		// Mission marks use the experience zone mission data with the same positional rule as
		// Init.
		var data = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.GetData(ExpZone.id.ToString());
		if(data != null) {
			foreach(var missionFlag in data) {
				if(missionFlag == 1) {
					Mission[i].SetActive(true);
				}
				i++;
			}
		}
		else {
			for(int j=0; j<Mission.Length; j++) {
				Mission[j].SetActive(false);
			}
		}

		if(userData == null) {
			NewIcon.SetActive(true);
		}
		else if(userData.status == 1) {
			ClearIcon.SetActive(true);
		}
		else if(userData.status == 2) {
			CompleteIcon.SetActive(true);
		}
		//ドロップ情報を設定
		int[] recommendDropItemID = QuestRecommendDropController.GetRecommendDropItemID(0, ExpZone.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, ExpZone.id, GameDataManager.EventType.None);
		// Experience drops pass the zone id both as the zone and as the extra id, with the
		// SOLOEXPERIENCEQUEST type and no event type.
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItem[0], recommendDropItemID[0], recommendDropItemID[1], false);
		DropRare[0].SetActive(
			QuestRecommendDropController.CheckRareDrop(0, ExpZone.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, ExpZone.id,  GameDataManager.EventType.None)
			);

		int[] recommendDropItemID2 = QuestRecommendDropController.GetRecommendDropItemID(1, ExpZone.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, ExpZone.id, GameDataManager.EventType.None);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItem[1], recommendDropItemID2[0], recommendDropItemID2[1], false);
		DropRare[1].SetActive(
			QuestRecommendDropController.CheckRareDrop(1, ExpZone.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, ExpZone.id, GameDataManager.EventType.None)
			);

		int[] recommendDropItemID3 = QuestRecommendDropController.GetRecommendDropItemID(2,  ExpZone.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, ExpZone.id, GameDataManager.EventType.None);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItem[2], recommendDropItemID3[0], recommendDropItemID3[1], false);
		DropRare[2].SetActive(
			QuestRecommendDropController.CheckRareDrop(2, ExpZone.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, ExpZone.id, GameDataManager.EventType.None)
			);

		SetDropButtonEvent(DropItem[0].GetComponent<Button>(), recommendDropItemID);
		SetDropButtonEvent(DropItem[1].GetComponent<Button>(), recommendDropItemID2);
		SetDropButtonEvent(DropItem[2].GetComponent<Button>(), recommendDropItemID3);

		// 体験クエストは Insufficient用のクラス使ってないので、分けて実装。
		UserQuestData userData2 = Singleton<GameDataManager>.Instance.userQuestData.GetData(ExpZone.required_stage.ToString(), "1");
		// The required stage's progress is read at difficulty "1". The panel opens when
		// MultiRankId is below required_mr, or when a stage is required and has no record or
		// status 0. Example: required_mr 5 with MultiRankId 3 opens it and colours the rank line
		// red.
		if(ExpZone.required_mr > GameDataManager.Instance.userData.MultiRankId ||
			(ExpZone.required_stage != 0 && (userData2 == null || userData2.status == 0))) {
			LimitOver.SetActive(true);
			// The rank line appears only for a requirement above 1 and turns red only when unmet;
			// with required_mr 5, rank 6 and an uncleared stage, the rank line keeps its default
			// colour beside a red story line.
			if (ExpZone.required_mr > 1) 
			{
				LimitOverValue01.SetActive(true);
				LimitOverValue01Text.text = "必要MR" + ExpZone.required_mr.ToString() + "以上";
				if (ExpZone.required_mr > GameDataManager.Instance.userData.MultiRankId)
					LimitOverValue01Text.color = new Color32(255, 60, 30, 255);
			}
			// The story line names the quest found by the earlier scan; it turns red when that
			// stage has no record or status 0.
			if (ExpZone.required_stage != 0) 
			{
				LimitOverValue02.SetActive(true);
				LimitOverValue02Text.text = "ストーリー踏破：" + storyIdStr;
				if (userData2 == null || userData2.status == 0)	
					LimitOverValue02Text.color = new Color32(255, 60, 30, 255);
			}
		}
		// Hands the button to ctrlButton with the resolved ids and the zone's stamina, after the
		// limit panel is set.
		SoloData.Instance.ctrlButton.CtrlQuestButton(ldc, id, int.Parse(storyId), int.Parse(facilityId), stamina, this);
	}

	/// <summary>
	/// Applies the tutorial step to a normal quest button. Step 13 puts a cursor on every button;
	/// step 26 puts it only on the button with id 2 and turns on a child named Disabled on the
	/// others. Both steps make all three drop buttons non-interactive.
	/// </summary>
	void TutorialButton()
	{
		if (Singleton<GameDataManager>.Instance.userData.Tutorial == 13) {
			// The cursor is parented to this button, placed 300 units to the right in local space,
			// rotated 270 degrees about Z and reset to unit scale.
			GameObject cursol = SoloInstance.Instance.InstanceTutorialCursol(2);
			cursol.transform.SetParent(transform);
			RectTransform rect = cursol.GetComponent<RectTransform>();
			rect.localPosition = new Vector3(300f, 0, 0);
			rect.localEulerAngles = new Vector3(0, 0, 270);
			rect.localScale = Vector3.one;
			DropItem[0].GetComponent<Button>().interactable = false;
			DropItem[1].GetComponent<Button>().interactable = false;
			DropItem[2].GetComponent<Button>().interactable = false;
		}
		else if (Singleton<GameDataManager>.Instance.userData.Tutorial == 26) {
			if (id == 2) {
				GameObject cursol = SoloInstance.Instance.InstanceTutorialCursol(2);
				cursol.transform.SetParent(transform);
				RectTransform rect = cursol.GetComponent<RectTransform>();
				rect.localPosition = new Vector3(300f, 0, 0);
				rect.localEulerAngles = new Vector3(0, 0, 270);
				rect.localScale = Vector3.one;
			} else {
				// The search includes inactive objects, so a hidden child named Disabled is still
				// found; only the first match is turned on.
				Transform[] children = GetComponentsInChildren<Transform>(true);
				foreach (Transform tran in children) {
					if (tran.name == "Disabled") {
						tran.gameObject.SetActive(true);
						break;
					}
				}
			}
			DropItem[0].GetComponent<Button>().interactable = false;
			DropItem[1].GetComponent<Button>().interactable = false;
			DropItem[2].GetComponent<Button>().interactable = false;
		}
	}

	/// <summary>
	/// Opens the drop detail popup with data[0] and data[1] on click. A null button, null data or
	/// an array shorter than two is ignored, and that button gets no handler.
	/// </summary>
	private void SetDropButtonEvent(Button button, int[] data)
	{
		if(button == null || data == null) {
			return;
		}
		if(data.Length < 2) {
			return;
		}

		// Clicks made with two or more touches or while Escape is held are dropped; First ends the
		// stream after one accepted click and Repeat subscribes again, so each accepted click
		// opens one popup.
		button.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
			(_) => {
				SoloInstance.Instance.InstanceDropDetailPopup(data[0], data[1]);
			} );

	}
}
