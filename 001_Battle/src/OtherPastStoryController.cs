/*
 * Holds the state behind the past-story screens: the main-story chapters and stories the user has
 * unlocked, the event stories that can be replayed, and the selected chapter, event and raid flag.
 * Init must run before any list is shown. It fills MainStoryData, LastMainStoryData and
 * EventStoryData from CacheManager master data and the user's quest records, and the list
 * controllers and buttons read these through the singleton. It then opens the chapter list or, on
 * a return from an adventure, restores the selection saved in PastStoryData and reopens the story
 * list. It also creates the list objects and the click-blocking panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class OtherPastStoryController : Singleton<OtherPastStoryController>
{
	/// <summary>
	/// Display data for one event story: its name and whether its button is shown locked.
	/// </summary>
	public class EventStoryInfo
	{
		public string name;
		public bool isLock;	
	}
	/// <summary>
	/// One replayable event, keyed in EventStoryData by base event id, with its stories keyed by
	/// base story id.
	/// </summary>
	public class EventInfo
	{
		public int event_id;
		public string name;
		public Dictionary<int, EventStoryInfo> story = new Dictionary<int, EventStoryInfo>();	
	}
	public GameObject AllChapterListPre;
	public GameObject AllStoryListPre;	
	public GameObject OtherProtectImagePre;
	public OtherManager CtrlOther;

	public int MaxMainChapterNum = 0;
	public int MaxQuestId = 0;

	// 章ID
	public int CurrentChapter = 0;
	// イベントID
	public int CurrentEvent = 0;
	// 0:協力, 1:挑戦
	public int raidFlag = 0;

	// ストーリーリスト
	public Dictionary<int, Dictionary<int, List<int>>> MainStoryData = new Dictionary<int, Dictionary<int, List<int>>>();
	/// <summary>
	/// MainStoryData maps a chapter to past-story ids to the adventure ids the user has reached.
	/// LastMainStoryData maps a chapter to a past-story id to a quest id for the story that is
	/// still locked.
	/// </summary>
	public Dictionary<int, Dictionary<int, int>> LastMainStoryData = new Dictionary<int, Dictionary<int, int>>();
	// イベントリスト
	public Dictionary<int, EventInfo > EventStoryData = new Dictionary<int, EventInfo >();

	// 過去データ保持
	public List< EventAdventurePastDataModel> pastData = new List<EventAdventurePastDataModel>();

	/// <summary>
	/// Set by InstanceChapterList. After that list is destroyed, Unity's null check on this field
	/// returns true, so the back action takes its immediate branch.
	/// </summary>
	private GameObject chapterObj;

	public void Init()
	{
		// If the chapter list still exists, the back action waits for its ListFlag animation.
		// Otherwise it restores Top and destroys this object at once.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {

			Singleton<BackButtonManager>.Instance.SetEneble(false);
			if (chapterObj != null) {
				OnEventWaitAnimator waitanima = chapterObj.GetComponent< OnEventWaitAnimator>();
				waitanima.WaitBooleanEndEvent("ListFlag", false, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					CtrlOther.Top.SetActive(true);
					Destroy(gameObject);
				});				
			} else {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				CtrlOther.Top.SetActive(true);
				Destroy(gameObject);
			}
		}, null);
		CtrlOther.Top.SetActive(false);
		// 一番最新の章を取得する
		MaxMainChapterNum = Singleton<GameDataManager>.Instance.userData.LastWorldId;
		// 一番最新のQuestIdを取得する
		MaxQuestId = GetMaxQuestId();
		// メインストーリーのデータをセットする
		SetStoryData();
		// イベントストーリーのデータをセットする
		SetEventData();
		// On a return, PastStoryData.CurrentChapter is copied into both CurrentChapter and
		// CurrentEvent, because the event path stores the event id in that same field.
		if (!Singleton<GameDataManager>.Instance.PastStoryData.isPastStory) {
			// 章一覧リストを生成する
			InstanceChapterList().GetComponent< AllChapterListController>().Init();
		}else {
			Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType = ( OtherManager.StoryType )Singleton< GameDataManager>.Instance.PastStoryData.CurrentStoryType;
			Singleton<OtherPastStoryController>.Instance.CurrentChapter = Singleton< GameDataManager>.Instance.PastStoryData.CurrentChapter;
			Singleton<OtherPastStoryController>.Instance.CurrentEvent = Singleton< GameDataManager>.Instance.PastStoryData.CurrentChapter;
			Singleton<OtherPastStoryController>.Instance.raidFlag = Singleton< GameDataManager>.Instance.PastStoryData.RaidFlag;
			InstanceScenarioList().GetComponent< AllStoryListController>().Init();
		}
	}
	// 一番最新のQuestIdを取得する関数
	private int GetMaxQuestId()
	{
		// Takes the facilities of the latest world, then the largest id among their type 1
		// stories, then the largest quest id under that story. For stories 100 and 105, story 105
		// is chosen, and its quests 501 and 503 give 503. If there is no type 1 story, the lookup
		// uses story id 0.
		int maxQuestId = 0;
		int maxCahpterQuestId = 0;
		List< int> maxFacilityId = new List<int>();
		foreach (KeyValuePair< string, FacilityDataModel> data in CacheManager.FacilityMasterData[MaxMainChapterNum.ToString()]) {
			maxFacilityId.Add(data.Value.id);
		}

		for (int i = 0; i < maxFacilityId.Count; i++) {
			foreach (KeyValuePair< string, StoryDataModel> data in CacheManager.StoryMasterData[maxFacilityId[i].ToString()]) {
				if (data.Value.type != 1) {
					continue;
				}
				if (maxCahpterQuestId < data.Value.id) {
					maxCahpterQuestId = data.Value.id;
				}
			}
		}
		foreach (KeyValuePair< string, QuestDataModel> data in CacheManager.QuestMasterData[maxCahpterQuestId.ToString()]) {
			if (maxQuestId < data.Value.id) {
				maxQuestId = data.Value.id;
			}
		}
		return maxQuestId;
	}
	// ストーリーデータセッティング
	private void SetStoryData()
	{
		// Both maps are rebuilt on every Init. For each past entry, the adventures of its story's
		// quests are walked, and the ids of adventures whose quest has user data are collected.
		MainStoryData.Clear();
		LastMainStoryData.Clear();
		foreach (KeyValuePair< string, AdventurePastDataModel> pastdata in CacheManager.AdventurePastMasterData["1"]) {
			List< int> storyList = new List<int>();
			bool flg = false;
			foreach (KeyValuePair< string, QuestDataModel> questData in CacheManager.QuestMasterData[pastdata.Value.story_id.ToString()]) {
				if (!CacheManager.AdventureMasterData.ContainsKey(questData.Value.id.ToString())) {
					continue;
				}
				foreach (KeyValuePair< string, AdventureDataModel> advData in CacheManager.AdventureMasterData[questData.Value.id.ToString()]) {
					UserQuestData userQuestData = Singleton<GameDataManager>.Instance.userQuestData.GetData( advData.Value.quest_id.ToString(), "1" );
					if (userQuestData != null) {
						storyList.Add( advData.Value.id );
					}
					// This branch runs for the first adventure without user data when nothing has
					// been collected yet and bef_aft is not 0. It records that adventure as the
					// locked story, and the return ends the whole method, so later past entries
					// are not examined.
					if (userQuestData == null && storyList.Count == 0) {
						if ( advData.Value.bef_aft == 0 ) {
							continue;
						}
						var dic = new Dictionary<int, int>();
						dic.Add( pastdata.Value.id, questData.Value.id );
						LastMainStoryData.Add( advData.Value.chapter, dic );
						return;
					}
					// Because && binds tighter than ||, this test reads: no user data, or bef_aft
					// 1 with status 1 or more, or status 0. Example: an adventure with bef_aft 0
					// and status 2 is added and the loop continues; a next one with bef_aft 1 and
					// status 2 closes the entry with both ids. An entry that never passes this
					// test is not added.
					if (userQuestData == null || ( advData.Value.bef_aft == 1 && userQuestData.status >= 1 || userQuestData.status == 0 )) {
						if (!MainStoryData.ContainsKey(advData.Value.chapter)) {
							// 初回
							var dic = new Dictionary<int, List<int>>();
							dic.Add( pastdata.Value.id, storyList );
							MainStoryData.Add(advData.Value.chapter, dic );
						} else {
							MainStoryData[advData.Value.chapter].Add( pastdata.Value.id, storyList );
						}
						flg = true;
						break;
					}
				}
				if (flg) {
					break;
				}
			}
		}		
	}

	// イベントストーリーデータセッティング
	private void SetEventData()
	{
		// Indexes every event adventure by id across all worlds. Dictionary.Add throws if an id
		// repeats.
		EventStoryData.Clear();
		var dicEventAdventure = new Dictionary< int, EventAdventureDataModel>();
		foreach (string worldId in CacheManager.EventAdventureMasterData.Keys) {

			foreach (EventAdventureDataModel model in CacheManager.EventAdventureMasterData[worldId].Values) {
				dicEventAdventure.Add(model.id, model);
			}

		}

		foreach (string worldId in CacheManager.EventAdventurePastMasterData.Keys) {
			
			foreach (EventAdventurePastDataModel pastData in CacheManager.EventAdventurePastMasterData[worldId].Values) {
				
				// Pairs each past entry with every entry, in any world, whose story_id equals its
				// base_story_id and whose base_event_id matches. The work grows with the square of
				// the entry count.
				foreach (string worldId2 in CacheManager.EventAdventurePastMasterData.Keys) {
					
					foreach (EventAdventurePastDataModel storyData in CacheManager.EventAdventurePastMasterData[worldId2].Values) {
						
						if (pastData.base_story_id != storyData.story_id) {
							continue;
						}
						if (pastData.base_event_id != storyData.base_event_id) {
							continue;
						}
						
						// raid_flag 0 checks the multi-quest records and any other value checks
						// the raid records. Both use the event quest id of the past entry's own
						// adventure.
						bool isRaidEvent = pastData.raid_flag == 0? Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(dicEventAdventure[pastData.story_id].event_quest_id.ToString()): Singleton<GameDataManager>.Instance.userRaidQuestData.Data.ContainsKey(dicEventAdventure[pastData.story_id].event_quest_id.ToString());
						
						// A story without adventure data is still listed if its quest is in those
						// records and its quest id is not 0.
						if (!Singleton<GameDataManager>.Instance.userEventAdventureData.Data.ContainsKey(pastData.story_id)) {
							// イベントクエストを受注していない、またはイベントクエストIDが0の場合はリストに追加しない
							if ((!isRaidEvent) 
								|| dicEventAdventure[pastData.story_id].event_quest_id == 0) {
								continue;
							}
						}
						// The ContainsKey checks keep the first match for each event and each
						// story, and later duplicates are ignored.
						if (!EventStoryData.ContainsKey(pastData.base_event_id)) {
							EventInfo info = new EventInfo();
							info.event_id = storyData.event_id;
							info.name = CacheManager.EventMasterData[storyData.base_event_id.ToString()].name;
							EventStoryData.Add(pastData.base_event_id, info);			
						}
						if (!EventStoryData[pastData.base_event_id].story.ContainsKey(pastData.base_story_id)) {
							EventStoryInfo data = new EventStoryInfo();
							data.name = dicEventAdventure[storyData.story_id].name;
							data.isLock = false;
							EventStoryData[pastData.base_event_id].story.Add(pastData.base_story_id, data);
						}
					}	
				}
			}
		}
	}
	private int PastSort(EventAdventurePastDataModel a, EventAdventurePastDataModel b)
	{
		return a.id - b.id;
	}
	// 章リストを生成する関数
	public GameObject InstanceChapterList()
	{
		GameObject obj = Instantiate(AllChapterListPre) as GameObject;
		obj.transform.SetParent(transform);
		// Stored so that the back action can wait for this list's closing animation.
		chapterObj = obj;
		Singleton<GameUIManager>.Instance.InitRectTransform( obj, Vector3.one );
		return obj;
	}
	
	// シナリオリストを生成する関数
	public GameObject InstanceScenarioList()
	{
		GameObject obj = Instantiate(AllStoryListPre) as GameObject;
		obj.transform.SetParent(transform);
		Singleton<GameUIManager>.Instance.InitRectTransform( obj, Vector3.one );
		return obj;
	}
	// クリック判定用の透明パネルを生成する関数
	public GameObject InstanceOtherProtectImage()
	{
		GameObject obj = Instantiate(OtherProtectImagePre) as GameObject;
		// Parented under the footer's parent, not under this object. ChapterButton destroys the
		// panel after the story list opens.
		obj.transform.SetParent( SingletonMonoBehaviour<FooderController>.Instance.transform.parent );
		Singleton<GameUIManager>.Instance.InitRectTransform( obj, Vector3.one );
		return obj;
	}
}
