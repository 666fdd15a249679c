/*
 * Runs the guild raid top screen. It builds the floor map for the current difficulty from quest
 * master data, lays out a scrolling point gauge with reward and floor-unlock icons, and shows
 * event timers and balloons. Init must run first: it resolves the shared controllers, fills
 * FloorDic and PointList, and sets isInit. After that, Update polls the user guild data every
 * frame. It refreshes the gauge and floor unlock states when delivery points or member count
 * change, creates and destroys gauge icons as Content scrolls, and toggles the scroll arrows.
 * Floors that reach the PRODUCT unlock type are queued in the shared CtrlData.FloorProductIds, and
 * FloorProductCoroutine plays and then clears that queue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class GuildRaidTopController : MonoBehaviour
{
	public LayoutElement GuildRaidPointGaugeLayout;    //ポイントのゲージレイアウト
	public Text ClearRemainTimeText;
	public Text ReleaseRemainTimeText;
	public Text ClearUnitText;
	public Text ReleaseUnitText;
	public Text PointValueText;     //ギフトポイント
	public Text MaxPointValueText;  //必要ポイント
	public Text PointNameText;      //要求アイテム名
	public GameObject ScrollArrowRight;//矢印右
	public GameObject ScrollArrowLeft; //矢印左
	public GameObject Baloon;

	public GameObject BackGroundParent;
	public GameObject IconObj;
	public GameObject BackGrond;
	public GameObject ClearRemainTime;
	public GameObject ReleaseRemainTime;
	public GameObject Normal;
	public GameObject Hard;
	public GameObject DegreeBalloon;

	public RectTransform Content;

	public Button GiftButton;
	public Button RoomSearchButton;
	public Button DegreeButton;

	public Slider GaugeSlider;      //ゲージ

	private GuildRaidController CtrlGuild;
	private UserGuildDataController CtrlUserGuild = null;
	
	private GameObject Canvas;
	
	/// <summary>
	/// Keyed by quest id, with one entry per map child whose name matched a floor number of the
	/// current mode; it holds the unlock type last seen so UpdateGuildRaidUI can detect changes.
	/// </summary>
	private Dictionary<int, GuildRaidData.FloorIconData> FloorDic = new Dictionary<int, GuildRaidData.FloorIconData>();
	/// <summary>
	/// Keyed by index into PointList, holding only the gauge icons currently instantiated inside
	/// the scroll window.
	/// </summary>
	private Dictionary<int, GameObject> IconDic = new Dictionary<int, GameObject>();
	/// <summary>
	/// Reward thresholds and floor unlock thresholds together, sorted ascending by point so the
	/// window loops can stop at the first icon past an edge.
	/// </summary>
	public List<GuildRaidData.GuildRaidRewardData> PointList = new List<GuildRaidData.GuildRaidRewardData>();

	/// <summary>
	/// Id of the first quest in the current mode that is not yet cleared; the next-level marker is
	/// placed on this floor.
	/// </summary>
	private int NextIconId = 0;
	/// <summary>
	/// firstCount and lastCount bound the PointList indices of the instantiated window; the scroll
	/// update walks outward from them instead of from the list ends.
	/// </summary>
	private	int firstCount;
	private int lastCount;

	/// <summary>
	/// Set at the end of InitDeliveryPointMater; until then Update does nothing.
	/// </summary>
	bool isInit = false;

	public void Init()
	{
		// FloorDic and FloorProductIds are emptied before SetGuildRaidMap refills them, so a
		// second Init (after ChangeMode) does not hit duplicate keys or replay old floors.
		FloorDic.Clear();
		// The null-coalescing keeps an already resolved controller; it must be set before any step
		// below, since all of them read CtrlGuild.CtrlData.
		CtrlGuild = CtrlGuild ?? GuildRaidController.Instance;
		CtrlGuild.CtrlData.FloorProductIds.Clear();
		GuildRaidPointGaugeLayout.preferredWidth = CtrlGuild.CtrlData.MaxSize;
		CtrlUserGuild = CtrlUserGuild ?? GameDataManager.Instance.userGuildData;
		Canvas = GameUIManager.Instance.Canvas;
		SetGuildRaidMap();
		InitDeliveryPointMater();
        SetEventTime();
        SetRewardBaloon();
        SetDegreeBalloon();
	}
	
	/// <summary>
	/// MAPを生成
	/// </summary>
	public void SetGuildRaidMap()
	{
		// With no map object, the rest of the method is skipped, including the button
		// subscriptions and difficulty indicators.
		if(BackGrond == null)
		{
			return;
		}
		
		// Only the first matching quest in enumeration order is kept, because the condition
		// requires NextIconId to still be 0. A quest matches when it has no quarter data, its
		// status is 0 or below, or RequiredConditions returns a non-empty string.
		NextIconId = 0;
		//進行済みの場所を取得
		foreach(KeyValuePair<string, DimensionQuestDataModel> keyValue in CacheManager.DimensionQuestMasterData[CtrlGuild.CtrlData.GuildRaidId.ToString()])
		{
			if(keyValue.Value.hard_flag != (int)CtrlGuild.CtrlData.Mode)
			{
				continue;
			}
			
			//0クリアしてない1クリアしてる2クリア済み報酬受取済み
			if(NextIconId == 0 &&
				(!GameDataManager.Instance.userGuildRaidQuestData.QuarterData.ContainsKey(CtrlGuild.CtrlData.GuildRaidId) ||
				!GameDataManager.Instance.userGuildRaidQuestData.QuarterData[CtrlGuild.CtrlData.GuildRaidId].ContainsKey(keyValue.Value.id) ||
				GameDataManager.Instance.userGuildRaidQuestData.QuarterData[CtrlGuild.CtrlData.GuildRaidId][keyValue.Value.id].status <= 0
				|| GameDataManager.Instance.userGuildRaidQuestData.RequiredConditions(CtrlGuild.CtrlData.GuildRaidId, keyValue.Value.id) != string.Empty)
			)
			{
				NextIconId = keyValue.Value.id;
			}
		}
		
		// Maps floor number as text to quest id so map children, which are named by floor number,
		// can be matched; Add throws if two quests of one mode share a floor.
		Dictionary<string, int> MapDic = new Dictionary<string, int>();
		foreach(KeyValuePair<string, DimensionQuestDataModel> keyValue in CacheManager.DimensionQuestMasterData[CtrlGuild.CtrlData.GuildRaidId.ToString()])
		{
			if(keyValue.Value.hard_flag != (int)CtrlGuild.CtrlData.Mode)
			{
				continue;
			}
			MapDic.Add(keyValue.Value.floor.ToString(), keyValue.Value.id);
		}

		Transform[] MapLocation = BackGrond.GetComponentsInChildren<Transform>(true);
		foreach(Transform child in MapLocation)
		{
			// Every child is moved to layer 8, including children that are not floors.
			child.gameObject.layer = 8;

			if(!MapDic.ContainsKey(child.name))
			{
				continue;
			}

			GuildRaidData.FloorIconData iconData = new GuildRaidData.FloorIconData();
			
			int locationId = MapDic[child.name];
			
			GuildRaidFloorController ctrlFloor = child.gameObject.AddComponent<GuildRaidFloorController>();
			bool isNextInstance = true;
			ctrlFloor.Init(locationId);
			
			Animator locationAnim = child.GetComponent<Animator>();
			
			UserGuildRaidQuestDataController.UnLockType unlockType = GameDataManager.Instance.userGuildRaidQuestData.CheckUnlockType(CtrlGuild.CtrlData.GuildRaidId, locationId, CtrlGuild.CtrlData.GuildMemberNum);
			// A floor waiting for its unlock animation is queued in FloorProductIds and drawn
			// locked, and its next-level marker is held back for FloorProductCoroutine. It is
			// stored as NONE, so a later CheckUnlockType returning PRODUCT again counts as a
			// change in UpdateGuildRaidUI.
			if(unlockType == UserGuildRaidQuestDataController.UnLockType.PRODUCT)
			{
				CtrlGuild.CtrlData.isFloorProduct = true;
				CtrlGuild.CtrlData.FloorProductIds.Add(locationId);
				isNextInstance = false;
				unlockType = UserGuildRaidQuestDataController.UnLockType.NONE; //演出終了でNONEにするので
				locationAnim.SetInteger("UnlockFlag", 0);
			}else if (unlockType == UserGuildRaidQuestDataController.UnLockType.EMPTY_POINT
				|| unlockType == UserGuildRaidQuestDataController.UnLockType.NOT_CLEAR)
			{
				// EMPTY_POINT and NOT_CLEAR both show the floor locked; every other type shows it
				// unlocked.
				locationAnim.SetInteger("UnlockFlag", 0);
			}else{
				locationAnim.SetInteger("UnlockFlag", 1);
			}
			
			iconData.id = locationId;
			iconData.LocationAnim = locationAnim;
			iconData.LocationObj = child.gameObject;
			iconData.UnlockType = unlockType;
			FloorDic.Add(locationId, iconData);

			// The marker is placed here only when the floor is not waiting for its unlock
			// animation.
			if(locationId == NextIconId && isNextInstance)
			{
				CtrlGuild.CtrlInstance.InstanceNextLevel(child);
			}
		}
	

		BackGrond.transform.SetParent(BackGroundParent.transform);
		GameUIManager.Instance.InitRectTransform(BackGrond, Vector3.one);

		//受取リストを開く
		GiftButton.OnClickAsObservable()
		.Where(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
		.Subscribe(_ =>
		{
			var window = CtrlGuild.CtrlInstance.InstanceGuildRaidPointRewardPopup().GetComponent<GuildRaidRewardController>();
			window.Init(CtrlGuild.CtrlData.GuildRaidId,this);
		});

		RoomSearchButton.OnClickAsObservable()
		.Where(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
		.Subscribe(_ =>
		{
			//photonManagerを使う場合はここ
			BackButtonManager.Instance.SetEneble(false);
			// The loading window opened here is removed in InitPlayer once the player properties
			// are set.
			GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			PhotonManager.Instance.Connect();
		});

		DegreeButton.OnClickAsObservable()
		.Where(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
		.Subscribe(_ =>
		{
			// Started by name, so it runs as the ChangeMode coroutine on this MonoBehaviour.
			StartCoroutine("ChangeMode");
		});

		Hard.SetActive((CtrlGuild.CtrlData.Mode == GuildRaidData.GuildRaidMode.HARD) ? true : false);
		Normal.SetActive((CtrlGuild.CtrlData.Mode == GuildRaidData.GuildRaidMode.NORMAL) ? true : false);
		// The difficulty switch is shown only when the server config flag allows hard mode.
		DegreeButton.gameObject.SetActive(Config.Instance.serverConfig.dimension_hard_flag);
	}

	/// <summary>
	/// Flips NORMAL and HARD and fades out while a collider blocks input for 0.3 seconds. It then
	/// destroys the map and calls CtrlGuild.Init, so the map is rebuilt for the new mode.
	/// </summary>
	IEnumerator ChangeMode()
	{
		if(CtrlGuild.CtrlData.Mode == GuildRaidData.GuildRaidMode.HARD)
		{
			CtrlGuild.CtrlData.Mode = GuildRaidData.GuildRaidMode.NORMAL;
		}else{
			CtrlGuild.CtrlData.Mode = GuildRaidData.GuildRaidMode.HARD;
		}
		
		BackButtonManager.Instance.ButtonListClear();
		StartCoroutine(GameUIManager.Instance.SceneFadeIO(false));
		
		CtrlGuild.CtrlInstance.InstanceCollider();
		
		yield return new WaitForSeconds(0.3f);
		
		CtrlGuild.CtrlInstance.DestroyCollider();
		Destroy(BackGrond);
		CtrlGuild.Init();
	}
	
    /// <summary>
    /// タイム制限を見えるようにする
    /// </summary>
    private void SetEventTime()
    {
        // Sets up two timers, one for release time and one for clear time, each bound to its own
        // text and unit labels.
        EventTimeManager.SetRaidEventTimeEventList(CtrlGuild.CtrlData.GuildRaidId, GameDataManager.EventType.GuildRaid, ReleaseRemainTime, ReleaseRemainTimeText, ReleaseUnitText, null, null);
        EventTimeManager.SetTimeEventList(CtrlGuild.CtrlData.GuildRaidId, GameDataManager.EventType.GuildRaid, ClearRemainTime, ClearRemainTimeText, ClearUnitText, null, null, null);
    }

	/// <summary>
	/// ポイントマスターの初期アイコン等を設定
	/// </summary>
	private void InitDeliveryPointMater()
	{
		// Both collections are emptied first so a rebuild starts from nothing. MaxPoint is not
		// reset here; it only grows to the largest point seen.
		IconDic.Clear();
		PointList.Clear();
		
		//配送ポイント報酬データの取得
		
		foreach(KeyValuePair<string, DimensionRewardDataModel> point in CacheManager.DimensionRewardMasterData[CtrlGuild.CtrlData.GuildRaidId.ToString()])
		{
			GuildRaidData.GuildRaidRewardData addData = new GuildRaidData.GuildRaidRewardData ();
			
			addData.id = point.Value.id;
			addData.point = point.Value.index;
			addData.item_id = point.Value.item_id_1;
			addData.item_type = point.Value.item_type_1;
			addData.item_value = point.Value.item_value_1;
			PointList.Add (addData);
			
			if(addData.point > CtrlGuild.CtrlData.MaxPoint)
			{
				CtrlGuild.CtrlData.MaxPoint = addData.point;
			}			
		}
		
		// Only quests of the current mode with a nonzero unlock_point become floor markers on the
		// gauge.
		foreach(KeyValuePair<string, DimensionQuestDataModel> point in CacheManager.DimensionQuestMasterData[CtrlGuild.CtrlData.GuildRaidId.ToString()])
		{
			if(CtrlGuild.CtrlData.Mode != (GuildRaidData.GuildRaidMode)point.Value.hard_flag || point.Value.unlock_point == 0)
			{
				continue;
			}
			
			GuildRaidData.GuildRaidRewardData addData = new GuildRaidData.GuildRaidRewardData ();
			
			addData.isFloor = true;
			addData.point = point.Value.unlock_point;
			addData.id = point.Value.id;
			addData.un_lock_member = point.Value.unlock_member;
			addData.quest_name = point.Value.name;
			
			PointList.Add (addData);
			
			if(addData.point > CtrlGuild.CtrlData.MaxPoint)
			{
				CtrlGuild.CtrlData.MaxPoint = addData.point;
			}
		}
		
		// The subtraction comparator sorts ascending by point; the break conditions in the window
		// loops rely on this order.
		PointList.Sort((a, b) => a.point - b.point);
		
		// Gauge fill is min(Max, Current) / Max. For example, Max 1000 with Current 250 gives
		// 0.25, and Current 1200 is capped to 1.0.
		GaugeSlider.value = System.Convert.ToSingle (CtrlGuild.CtrlData.MaxPoint < CtrlGuild.CtrlData.CurrentPoint ? CtrlGuild.CtrlData.MaxPoint : CtrlGuild.CtrlData.CurrentPoint) 
		/ System.Convert.ToSingle (CtrlGuild.CtrlData.MaxPoint);
		PointValueText.text = CtrlGuild.CtrlData.CurrentPoint.ToString();
		// The content is scrolled left in proportion to the current point: Current 250, Max 1000,
		// MaxSize 4000 gives x = -1000.
		Content.anchoredPosition = new Vector2(-((System.Convert.ToSingle(CtrlGuild.CtrlData.CurrentPoint)/CtrlGuild.CtrlData.MaxPoint)*System.Convert.ToSingle(CtrlGuild.CtrlData.MaxSize)),Content.anchoredPosition.y);
		// Page is -x / Range rounded by Convert.ToInt32, which rounds halves to even: -1000 / 400
		// = 2.5 gives Page 2.
		CtrlGuild.CtrlData.Page = -System.Convert.ToInt32(Content.anchoredPosition.x / CtrlGuild.CtrlData.Range);
		MaxPointValueText.text = CtrlGuild.CtrlData.MaxPoint.ToString();

		// The item name comes from the category's unlockitem_id looked up in the key master.
		PointNameText.text = CacheManager.DimensionKeyMasterData[CacheManager.DimensionCategoryMasterData[CtrlGuild.CtrlData.GuildRaidId.ToString()].unlockitem_id.ToString()].name;

		bool IsPointLoop = false;
		bool isLastCount = false;
			
		// Instantiates only icons whose position falls in [Range*(Page-1), Range*(Page+2)]. For
		// example, Range 400 and Page 2 give 400 to 1600. firstCount becomes the first index
		// inside, and lastCount the index before the first one past the right edge.
		for(int count = 0; count < PointList.Count; count++)
		{
			float iconPos = System.Convert.ToSingle(PointList[count].point) / CtrlGuild.CtrlData.MaxPoint * CtrlGuild.CtrlData.MaxSize;
			
			if(iconPos < CtrlGuild.CtrlData.Range * (CtrlGuild.CtrlData.Page - 1))
			{
				continue;
			}
			
			if(iconPos > CtrlGuild.CtrlData.Range * (CtrlGuild.CtrlData.Page + 2))
			{
				lastCount = count - 1;
				isLastCount = true;
				break;
			}

			if(!IsPointLoop)
			{
				IsPointLoop = true;
				firstCount = count;
			}
			GameObject PointObj = CtrlGuild.CtrlInstance.InstancePointGaugeIcon(IconObj.transform);
			GuildRaidPointItemController ctrlPoint = PointObj.GetComponent<GuildRaidPointItemController>();
			ctrlPoint.Init(PointList[count]);
			RectTransform IconRectTransform = PointObj.GetComponent<RectTransform>();
			IconRectTransform.localPosition = new Vector3(iconPos, 0, 0);
			IconRectTransform.localScale = Vector3.one;
			IconDic.Add(count, PointObj);
		}

		// If no icon passed the right edge, the window runs to the end of the list.
		if(!isLastCount)
		{
			lastCount = PointList.Count - 1;
		}
		
		isInit = true;
	}

	/// <summary>
	/// Called every frame, but does work only when the scroll has moved more than a page past the
	/// current Page. It then recomputes Page and rebuilds the icon window in the direction of
	/// travel.
	/// </summary>
	private void UpdateDeliveryPointMater()
	{
		if (-Content.anchoredPosition.x > (CtrlGuild.CtrlData.Page + 1)*CtrlGuild.CtrlData.Range)
		{
			bool IsPointLoop = false;
			bool isLastCount = false;
			
			CtrlGuild.CtrlData.Page = -System.Convert.ToInt32(Content.anchoredPosition.x / CtrlGuild.CtrlData.Range);
			
			// Scrolling right: walks forward from the old firstCount. It destroys icons now left
			// of the window, adds missing ones, and stops at the first icon past the right edge.
			for(int count = firstCount; count < PointList.Count; count++)
			{
				float iconPos = System.Convert.ToSingle(PointList[count].point) / CtrlGuild.CtrlData.MaxPoint * CtrlGuild.CtrlData.MaxSize;
				
				if(iconPos < CtrlGuild.CtrlData.Range * (CtrlGuild.CtrlData.Page - 1))
				{
					if(IconDic.ContainsKey(count))
					{
						UnityEngine.GameObject.Destroy(IconDic[count]);	
						IconDic[count] = null;
						IconDic.Remove(count);
					}
					continue;
				}
				
				if(iconPos > CtrlGuild.CtrlData.Range * (CtrlGuild.CtrlData.Page + 2))
				{
					lastCount = count - 1;
					isLastCount = true;
					break;	
				}
				
				if(!IsPointLoop)
				{
					IsPointLoop = true;
					firstCount = count;
				}

				if(IconDic.ContainsKey(count))
				{
					continue;
				}

				GameObject PointObj = CtrlGuild.CtrlInstance.InstancePointGaugeIcon(IconObj.transform);
				GuildRaidPointItemController ctrlPoint = PointObj.GetComponent<GuildRaidPointItemController>();
				ctrlPoint.Init(PointList[count]);
				RectTransform IconRectTransform = PointObj.GetComponent<RectTransform>();
				IconRectTransform.localPosition = new Vector3(iconPos, 0, 0);
				IconRectTransform.localScale = Vector3.one;
				IconDic.Add(count, PointObj);
			}
			
			if(!isLastCount)
			{
				lastCount = PointList.Count - 1;
			}
		}else if (-Content.anchoredPosition.x < (CtrlGuild.CtrlData.Page-1)*CtrlGuild.CtrlData.Range)
		{
			CtrlGuild.CtrlData.Page = -System.Convert.ToInt32(Content.anchoredPosition.x / CtrlGuild.CtrlData.Range);

			bool IsPointLoop = false;
			bool isFirstCount = false;
			
			// Scrolling left mirrors the forward branch. It walks down from the old lastCount,
			// destroying icons past the right edge, and the first in-window index found becomes
			// the new lastCount.
			for(int count = lastCount; count >= 0; count--)
			{
				float iconPos = System.Convert.ToSingle(PointList[count].point) / CtrlGuild.CtrlData.MaxPoint * CtrlGuild.CtrlData.MaxSize;
				
				if(iconPos < CtrlGuild.CtrlData.Range * (CtrlGuild.CtrlData.Page - 1))
				{
					// The first icon left of the window ends the walk; everything below it was
					// already destroyed when scrolling right.
					firstCount = count + 1;
					isFirstCount = true;
					break;	
				}
				
				if(iconPos > CtrlGuild.CtrlData.Range * (CtrlGuild.CtrlData.Page + 2))
				{
					if(IconDic.ContainsKey(count))
					{
						UnityEngine.GameObject.Destroy(IconDic[count]);
						IconDic[count] = null;
						IconDic.Remove(count);	
					}
					continue;
				}
			
				if(!IsPointLoop)
				{
					IsPointLoop = true;
					lastCount = count;
				}
				
				if(IconDic.ContainsKey(count))
				{
					continue;
				}

				GameObject PointObj = CtrlGuild.CtrlInstance.InstancePointGaugeIcon(IconObj.transform);
				GuildRaidPointItemController ctrlPoint = PointObj.GetComponent<GuildRaidPointItemController>();
				ctrlPoint.Init(PointList[count]);
				RectTransform IconRectTransform = PointObj.GetComponent<RectTransform>();
				IconRectTransform.localPosition = new Vector3(iconPos, 0, 0);
				IconRectTransform.localScale = Vector3.one;
				IconDic.Add(count, PointObj);	
			}

			// Reaching index 0 without leaving the window means it starts at the list head.
			if(!isFirstCount)
			{
				firstCount = 0;
			}
		}
	}
	
	/// <summary>
	/// Refreshes the reward balloon and calls SetComplete on every instantiated icon, both rewards
	/// and floors; an icon without the controller is skipped.
	/// </summary>
	public void UpdateScrollIcon()
	{
		SetRewardBaloon ();
		foreach(KeyValuePair<int, GameObject> objData in IconDic)
		{
			GuildRaidPointItemController ctrlIcon = objData.Value.GetComponent<GuildRaidPointItemController>();
			if(ctrlIcon == null)
			{
				
			}else{
				ctrlIcon.SetComplete();
			}
		}
	}


	/// <summary>
	/// 納品ポイントを使ってのゲージ増加
	/// </summary>
	public void UpdateGuildRaidUI()
	{
		SetRewardBaloon ();
		//配送ポイントを更新
		CtrlGuild.CtrlData.CurrentPoint = CtrlUserGuild.Data.delivery_point[CtrlGuild.CtrlData.GuildRaidId];
		CtrlGuild.CtrlData.GuildMemberNum = CtrlUserGuild.Data.user_num;
		
		GaugeSlider.value = System.Convert.ToSingle (CtrlGuild.CtrlData.MaxPoint < CtrlGuild.CtrlData.CurrentPoint ? CtrlGuild.CtrlData.MaxPoint : CtrlGuild.CtrlData.CurrentPoint) 
				/ System.Convert.ToSingle (CtrlGuild.CtrlData.MaxPoint);
		PointValueText.text = CtrlGuild.CtrlData.CurrentPoint.ToString();
		
		//下記のフラグは2重に送られるようなので消さない
		foreach(KeyValuePair<int, GameObject> objData in IconDic)
		{
			// Only floor markers are refreshed; reward icons are refreshed through
			// UpdateScrollIcon.
			if(!PointList[objData.Key].isFloor)
			{
				continue;
			}

			GuildRaidPointItemController ctrlIcon = objData.Value.GetComponent<GuildRaidPointItemController>();
			if(ctrlIcon == null)
			{
				continue;
			}else{
				ctrlIcon.SetComplete();
			}
		}

		//フロア解錠チェック
		//解禁演出だけ表示するとか
		foreach(KeyValuePair<string, DimensionQuestDataModel> keyValue in CacheManager.DimensionQuestMasterData[CtrlGuild.CtrlData.GuildRaidId.ToString()])
		{
			if(keyValue.Value.hard_flag != (int)CtrlGuild.CtrlData.Mode)
			{
				continue;
			}
			
			int locationId = keyValue.Value.id;
			
			if(!FloorDic.ContainsKey(locationId))
			{
				continue;
			}
			
			UserGuildRaidQuestDataController.UnLockType type = GameDataManager.Instance.userGuildRaidQuestData.CheckUnlockType(CtrlGuild.CtrlData.GuildRaidId, locationId, CtrlGuild.CtrlData.GuildMemberNum);
			// Floors whose unlock type is unchanged are skipped; a change to PRODUCT queues the
			// floor for the unlock animation.
			if(type == FloorDic[locationId].UnlockType)
			{
				continue;
			}
			
			FloorDic[locationId].UnlockType = type;
			
			if(type == UserGuildRaidQuestDataController.UnLockType.PRODUCT)
			{
				CtrlGuild.CtrlData.isFloorProduct = true;
				CtrlGuild.CtrlData.FloorProductIds.Add(locationId);
			}
		}
		
		// This flag may also have been set during SetGuildRaidMap, so floors queued at map build
		// time are animated on the first data change.
		if(CtrlGuild.CtrlData.isFloorProduct)
		{
			StartCoroutine(FloorProductCoroutine());
		}
	}
	
	/// <summary>
	/// スクロールの矢印表示/非表示
	/// </summary>
	private void SetScrollArrow()
	{
		// Arrows are left unchanged when MaxSize is below 1100. For example, with MaxSize 1120 and
		// x = -30, x is past -20 and MaxSize is below 1136, so both arrows are hidden.
		if(CtrlGuild.CtrlData.MaxSize < 1100) return;
		if(Content.anchoredPosition.x > -42)
		{
			ScrollArrowRight.SetActive(true);
			if(Content.anchoredPosition.x < -(CtrlGuild.CtrlData.MaxSize - 1100))
			{
				if(CtrlGuild.CtrlData.MaxSize < 1136)
				{
					ScrollArrowRight.SetActive(false);
					ScrollArrowLeft.SetActive(false);
				}else{
					ScrollArrowLeft.SetActive(true);
				}
			}else{
				ScrollArrowLeft.SetActive(false);
			}
		}else if(Content.anchoredPosition.x < -(CtrlGuild.CtrlData.MaxSize - 1100)){
			ScrollArrowRight.SetActive(false);
			ScrollArrowLeft.SetActive(true);
		}else{
			if(CtrlGuild.CtrlData.MaxSize < 1100)
			{
				ScrollArrowLeft.SetActive(false);
				ScrollArrowRight.SetActive(false);	
			}else{
				ScrollArrowLeft.SetActive(true);
				ScrollArrowRight.SetActive(true);
			}
		}
	}

	/// <summary>
	/// 報酬受け取りの吹き出し表示/非表示
	/// </summary>
	private void SetRewardBaloon()
	{
		if(GameDataManager.Instance.userGuildRaidRewardData.GetReceivePossibleFlag(CtrlGuild.CtrlData.GuildRaidId))
		{
			Baloon.SetActive (true);
		}else{
			Baloon.SetActive (false);
		}
	}

	/// <summary>
	/// 攻略吹き出し表示/非表示
	/// </summary>
	private void SetDegreeBalloon()
	{
        // Checks only quests of the other difficulty and shows the balloon if any of them reports
        // PRODUCT; it stops at the first match.
        DegreeBalloon.SetActive(false);
        foreach (KeyValuePair<string, DimensionQuestDataModel> keyValue in CacheManager.DimensionQuestMasterData[CtrlGuild.CtrlData.GuildRaidId.ToString()])
        {
            if (keyValue.Value.hard_flag == (int)CtrlGuild.CtrlData.Mode)
            {
                continue;
            }

            if (GameDataManager.Instance.userGuildRaidQuestData.CheckUnlockType(CtrlGuild.CtrlData.GuildRaidId, keyValue.Value.id, CtrlGuild.CtrlData.GuildMemberNum) == UserGuildRaidQuestDataController.UnLockType.PRODUCT)
            {
                DegreeBalloon.SetActive(true);
                return;
            }
        }
	}

	/// <summary>
	/// フロア解禁演出
	/// </summary>
	public IEnumerator FloorProductCoroutine()
	{
		// The back button and a blocking collider are disabled and added for the whole sequence
		// and restored at the end.
		BackButtonManager.Instance.SetEneble(false);
		
		CtrlGuild.CtrlInstance.InstanceCollider();
		
		yield return new WaitForSeconds(0.5f);
		
		CriSoundManager.Instance.PlaySystemSE(CriSoundModel.SystemSE.GuildRaidFloorOpen);
		// Every id queued in this code comes from a FloorDic entry, so the lookup finds the
		// floor's animator and object.
		foreach(int floorId in CtrlGuild.CtrlData.FloorProductIds)
		{
			FloorDic[floorId].LocationAnim.SetTrigger("Release");
			
			// The next-level marker held back in SetGuildRaidMap is placed after the floor's
			// release trigger.
			if(floorId == NextIconId)
			{
				CtrlGuild.CtrlInstance.InstanceNextLevel(FloorDic[floorId].LocationObj.transform);	
			}
		}
		
		yield return new WaitForSeconds (1f);//解錠モーションが終わるまで待つ
		
		// The queue is cleared only after SetProductDataCoroutine finishes, since it receives the
		// same list.
		yield return StartCoroutine(CtrlGuild.SetProductDataCoroutine(CtrlGuild.CtrlData.FloorProductIds));
		CtrlGuild.CtrlData.isFloorProduct = false;
		CtrlGuild.CtrlData.FloorProductIds.Clear(); //最後に消す
		
		BackButtonManager.Instance.SetEneble(true);
		
		CtrlGuild.CtrlInstance.DestroyCollider();
	}
	
	/// <summary>
	/// ハード解禁演出
	/// </summary>
	public IEnumerator HardProductCoroutine()
	{
		BackButtonManager.Instance.SetEneble(false);
		
		CtrlGuild.CtrlInstance.InstanceCollider();
		
		CriSoundManager.Instance.PlaySystemSE(CriSoundModel.SystemSE.GuildRaidHardFloorOpen);
		
		// Builds the hard-unlock popup, fills in the name of the quest from HardProdId, and waits
		// for one tap on NextTapArea before tearing down.
		GameObject upgrade = CtrlGuild.CtrlInstance.InstanceHardProduct();
		DimensionQuestDataModel data = CacheManager.DimensionQuestMasterData[CtrlGuild.CtrlData.GuildRaidId.ToString()][CtrlGuild.CtrlData.HardProdId.ToString()];
		Transform[] children = upgrade.GetComponentsInChildren<Transform>();
		bool isEnd = false;
		
		foreach(Transform child in children)
		{
			if(child.name == "QuestNameText")
			{
				child.GetComponent<Text> ().text = data.name;
			}else if(child.name == "NextTapArea"){
				child.GetComponent<Button> ().OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
				.First()
				.Subscribe(_ =>
				{
					CriSoundManager.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
					upgrade.GetComponent<Animator>().SetTrigger("NextTapFlag");
					isEnd = true;
				});
			}
		}

		while(!isEnd)
		{
			// Waits one frame per check until the tap sets isEnd.
			yield return 0;
		}

		yield return new WaitForSeconds (0.3f);
		
		CtrlGuild.CtrlInstance.DestroyHardProduct();
		
		yield return StartCoroutine (CtrlGuild.SetHardProductDataCoroutine());
		
		BackButtonManager.Instance.SetEneble(true);
		CtrlGuild.CtrlInstance.DestroyCollider();
	}
	
	//新しくルームを作成したユーザが呼ぶ関数
	public void InitPlayer(long id, GameDataManager.EventType eventType)
	{
		// The player name is always set; with id 0 the method returns before setting properties or
		// removing the loading window.
		PhotonNetwork.playerName = UserDataController.Instance.UserName;
		
		if(id == 0)
		{
			//id未所持のユーザーは招かれない処理
			return;
		}
		
		if(eventType == GameDataManager.EventType.GuildRaid)
		{
			// The unit is looked up by id in userUnitData; guild raids send a dimension hash, and
			// other event types send a leader unit hash.
			PhotonNetwork.SetPlayerCustomProperties(MultiPropertyManager.Instance.SetDimensionPlayerHash(GameDataManager.Instance.userUnitData.Data[id]));
		}else{
			PhotonNetwork.SetPlayerCustomProperties(MultiPropertyManager.Instance.SetSelectLeaderUnitPlayerHash(GameDataManager.Instance.userUnitData.Data[id]));
		}

		//小ローディングを解除っていうか
		GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
	}

	/// <summary>
	/// Handles the lobby join after RoomSearchButton connects. It returns early for a chat jump, an
	/// open room select, or a CREATE room status. Otherwise it resumes the message queue, sets the
	/// player name only, opens the room search window, and re-enables the back button disabled on
	/// click.
	/// </summary>
	private void OnJoinedLobby()
	{
		// OnLobbyが呼ばれた = 匿名からの解除

		//チャットからのジャンプは何もしない
		if(GameChatManager.Instance.IsBattleJoinFromChat)
		{
			return;
		}

		//全ての操作がロビーに戻る=なんちゃってロビー画面に出現=ロビー確定
		if(GuildRaidController.Instance.CtrlObj.RoomSelect != null)
		{
			return;
		}

		//ルーム作りましたフラグの時はリジュめ
		if(GuildRaidController.Instance.raidRoomStatus == GuildRaidController.RaidRoomStatus.CREATE)
		{
			return;
		}
		
		PhotonNetwork.isMessageQueueRunning = true;
		PhotonNetwork.autoCleanUpPlayerObjects = false;
		PhotonNetwork.automaticallySyncScene = false;

		InitPlayer(0,GameDataManager.EventType.None);
		var window = CtrlGuild.CtrlInstance.InstanceRoomSelect(CtrlGuild.CtrlObj.UIRoot.transform).GetComponent<GuildRaidRoomSearchController>();
		window.Init(false);
		BackButtonManager.Instance.SetEneble(true);
	}
	
	void Update()
	{
		if(CtrlGuild == null || Content == null || !isInit)
		{
			return;
		}
		
		//ゲームデータの取得待ち
		if(CtrlUserGuild == null)
		{
			return;
		}
		
		//配送データの変化
		if(CtrlGuild.CtrlData.CurrentPoint != CtrlUserGuild.Data.delivery_point[CtrlGuild.CtrlData.GuildRaidId]
		   || CtrlGuild.CtrlData.GuildMemberNum != CtrlUserGuild.Data.user_num)
		{
			// The UI refresh runs only when Canvas has exactly two children and UIRoot has none.
			// Otherwise CtrlData still differs, so the check is retried on later frames.
			if(Canvas.transform.childCount == 2 && CtrlGuild.CtrlObj.UIRoot.transform.childCount == 0)
			{
				UpdateGuildRaidUI();
			}
		}
		
		// With an empty PointList, lastCount is -1, so the scroll update is skipped to avoid
		// indexing it.
		if(PointList.Count != 0)
		{
			UpdateDeliveryPointMater();
		}

		SetScrollArrow();
	}
}
