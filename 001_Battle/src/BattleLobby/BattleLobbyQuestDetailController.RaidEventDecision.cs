/*
 * Fills the battle lobby's quest detail panel for one raid quest, chosen by difficulty and quest
 * ID. It reads one raid quest master record from CacheManager (keyed by the string forms of
 * difficultyID, then questID), the live raid event state and the user's raid points from
 * GameDataManager, and writes them into texts, icons and toggled objects. The boss section follows
 * the record's raidboss_id through MonsterMasterData to MonsterBaseMasterData. Each of three drop
 * slots gets an icon, and rune, accessory or event-item drops also get a click handler that opens
 * the matching popup. Last, the boss's remaining HP is split into whole gauges and a partial bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// ヘルプとかクエスト内容表示の一部共用部分
/// </summary>
namespace BattleLobby
{
	public partial class BattleLobbyQuestDetailController : MonoBehaviour
	{
		/// <summary>
		/// レイド表示
		/// 1205_ハードとレイドに追加_差分_あり
		/// </summary>
		private void SetRaidEventDecision( int questID, int difficultyID )
		{

			// Index 2 is the raid type marker; the other two type markers are hidden so only one
			// shows.
			QuestTypeIcon[0].SetActive( false );
			QuestTypeIcon[1].SetActive( false );
			QuestTypeIcon[2].SetActive( true );

			EmptySynthesisObj.SetActive( false );

			MissionObj.SetActive( false );
			RaidObj.SetActive( true );

			ElementBonusIcon[0].gameObject.SetActive( false );
			ElementBonusIcon[1].gameObject.SetActive( false );

			// 1205_ハードとレイドに追加_ここから
			GetMRExpObj.SetActive( true );
			// For raids the multi-rank requirement is shown in place of the required level.
			multiRankObj.SetActive( true );
			RequiredLevelObj.SetActive( false );
			// 1205_ハードとレイドに追加_ここまで

			QuestNameText.text = CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].name;
			StaminaText.text = CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].stamina.ToString();
			// A raid quest is shown as a single wave regardless of master data.
			WaveText.text = "1";
			MissionItemValueText.text = string.Empty;

			string rankString = string.Empty;
			// Zero means no bound: both zero gives "0", only a max gives e.g. "20", only a min
			// gives e.g. "10", and both give "10～30" for min 10 and max 30.
			if( CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].required_maxrank == 0 ) {
				rankString = "0";
			} else if( CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].required_minrank == 0 ) {
				rankString = CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].required_maxrank.ToString();
			} else if( CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].required_maxrank == 0 ) {
				// 1205_ハードとレイドに追加_セットされている数字が変わる
				rankString = CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].required_minrank.ToString();
			} else {
				rankString = CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].required_maxrank.ToString();
			}

			RequiredLvText.text = rankString;

			// The location name is found by feeding the quest's bg_id into BgLocationMasterData.
			LocationNameText.text = CacheManager.BgLocationMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].bg_id.ToString()].name;
			MRText.text = CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].multi_exp.ToString();

			// 0 shows "不可" (not allowed), -1 shows "無制限" (unlimited), and any other value such as
			// 3 is printed as the number.
			switch( CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit )
			{
				case 0:
					ContinueLimitValueText.text = "不可";
					break;
				case -1:
					ContinueLimitValueText.text = "無制限";
					break;
				default:
					ContinueLimitValueText.text = CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit.ToString();
					break;
			}
			//おーとぼたん
			if( CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].auto_disable == 1 )
			{
				// Only auto_disable equal to 1 shows the auto-not-allowed marker; 0 or any other
				// value shows the auto-allowed marker.
				PossibleAutoObj.SetActive( false );
				ImPossibleAutoObj.SetActive( true );
			}
			else
			{
				PossibleAutoObj.SetActive( true );
				ImPossibleAutoObj.SetActive( false );
			}

			//制限時間
			if( Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey( difficultyID ) )
			{
				// raidEventData is keyed by the int difficultyID, unlike the string-keyed master
				// data; without an entry for this difficulty the time falls back to "0".
				LimitTimeText.text = Singleton<GameDataManager>.Instance.eventData.raidEventData[difficultyID].time_limit.GetDigitalTime();
			}
			else
			{
				LimitTimeText.text = "0";
			}

			//BOSSが存在する場合
			if( CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id != 0 )
			{
				// A nonzero raidboss_id means there is a boss; only the first boss frame is used.
				TargetBossObj[0].SetActive( true );
				TargetBossObj[1].SetActive( false );

				// The name comes from the monster's base record, reached through base_id.
				Target01BossNameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].base_id.ToString()].name;
				// The icon path is "/Image/icon/Monster/mm" plus the converted base id plus
				// "_tex"; it loads as a coroutine on this component, so the icon appears only when
				// the load finishes, and Unity stops it if this object is deactivated or
				// destroyed.
				StartCoroutine( Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle( "/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID( CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].base_id.ToString()].id ) + "_tex", Target01BossIcon ) );
				// The first element icon is set with no positive check, even when use_element1 is
				// zero.
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target01BossElementIcon[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].use_element1 );
				// The second element icon is shown only when both element ids are positive.
				if( CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].use_element2 > 0 )
				{
					Target01BossElementIcon[1].gameObject.SetActive( true );
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target01BossElementIcon[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].use_element2 );
				}

				// Each debuff slot is checked on its own, so the second can show while the first
				// stays hidden.
				if( CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].use_debuff1 > 0 )
				{
					Target01BossDebuffIcon[0].gameObject.SetActive( true );
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].use_debuff1 );
				}
				if( CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].use_debuff2 > 0 )
				{
					Target01BossDebuffIcon[1].gameObject.SetActive( true );
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].use_debuff2 );
				}

				// Weakness elements follow the same positive-id rule, one icon per slot.
				if( CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].weak_element1 > 0 )
				{
					Target01BossWeekElementIcon[0].gameObject.SetActive( true );
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target01BossWeekElementIcon[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].weak_element1 );
				}
				if( CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].weak_element2 > 0 )
				{
					Target01BossWeekElementIcon[1].gameObject.SetActive( true );
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target01BossWeekElementIcon[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].weak_element2 );
				}

				// Weakness debuffs likewise use one slot per positive id.
				if( CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].weak_debuff1 > 0 )
				{
					Target01BossWeekDebuffIcon[0].gameObject.SetActive( true );
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].weak_debuff1 );
				}
				if( CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].weak_debuff2 > 0 )
				{
					Target01BossWeekDebuffIcon[1].gameObject.SetActive( true );
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].raidboss_id.ToString()].weak_debuff2 );
				}
			}
			//BOSSが存在しない場合
			else
			{
				// With no boss, both frames are hidden and a placeholder text object is shown.
				TargetBossObj[0].SetActive( false );
				TargetBossObj[1].SetActive( false );
				EmptyTargetTextObj.SetActive( true );
			}

			// userRaidEventData is keyed by the string form of difficultyID, unlike
			// eventData.raidEventData.
			if( Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey( difficultyID.ToString() ) )
			{
				// "#,#" adds thousands separators, so 1234567 becomes "1,234,567" followed by a
				// line break; a point of 0 yields empty text plus the line break.
				HaveValuePointText.text = string.Format( "{0:#,#}\r\n", Singleton<GameDataManager>.Instance.userRaidEventData.Data[difficultyID.ToString()].point );
			}
			else
			{
				HaveValuePointText.text = "0";
			}



			//ドロップ
			int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID( 0, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, GameDataManager.EventType.Raid );
			// GetRecommendDropItemID returns an array whose element 0 is an ASSET_TYPE value and
			// element 1 the item id; both pass to the icon download for slot 0.
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage( DropIcon[0], dropArray1[0], dropArray1[1], false );
			// Only rune, accessory and event-item drops get a click handler; any other type has
			// its button disabled below.
			if( dropArray1[0] == (int)ASSET_TYPE.RUNE || dropArray1[0] == (int)ASSET_TYPE.ACCESSORY || dropArray1[0] == (int)ASSET_TYPE.EVENT_ITEM )
			{
				// Clicks are ignored while two or more touches are down or Escape is held, and
				// AddTo(this) disposes the subscription when this component's GameObject is
				// destroyed.
				DropIcon[0].GetComponent<Button>()
					.OnClickAsObservable()
					.Where( x => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) )
					.Subscribe( _ =>
				{
					// The lambda captures dropArray1, so the click uses the type and id fetched in
					// this call.
					switch( dropArray1[0] )
					{
						case (int)ASSET_TYPE.RUNE:
							RuneExtension.OpenRunePopup( Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1] );
							break;

						case (int)ASSET_TYPE.ACCESSORY:
							AccessoryExtension.OpenAccePop( Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1] );
							break;

							// お宝ポップアップ
						case (int)ASSET_TYPE.EVENT_ITEM:
							// The event-item popup is opened without an item id, unlike the rune
							// and accessory popups.
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop( Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform );
							break;

						default:
							break;
					}
					;
				}
				).AddTo( this );
			}
			else
			{
				// Disabling the Button component stops the icon from reacting to clicks.
				DropIcon[0].GetComponent<Button>().enabled = false;
			}

			// Slot 1 repeats the slot 0 steps with its own array and icon.
			int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID( 1, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, GameDataManager.EventType.Raid );
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage( DropIcon[1], dropArray2[0], dropArray2[1], false );
			if( dropArray2[0] == (int)ASSET_TYPE.RUNE || dropArray2[0] == (int)ASSET_TYPE.ACCESSORY || dropArray2[0] == (int)ASSET_TYPE.EVENT_ITEM )
			{
				DropIcon[1].GetComponent<Button>()
					.OnClickAsObservable()
					.Where( x => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) )
					.Subscribe( _ =>
				{
					switch( dropArray2[0] )
					{
						case (int)ASSET_TYPE.RUNE:
							RuneExtension.OpenRunePopup( Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1] );
							break;

						case (int)ASSET_TYPE.ACCESSORY:
							AccessoryExtension.OpenAccePop( Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1] );
							break;

							// お宝ポップアップ
						case (int)ASSET_TYPE.EVENT_ITEM:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop( Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform );
							break;

						default:
							break;
					}
					;
				}
				).AddTo( this );
			}
			else
			{
				DropIcon[1].GetComponent<Button>().enabled = false;
			}

			// Slot 2 repeats the same steps for the third icon.
			int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID( 2, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, GameDataManager.EventType.Raid );
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage( DropIcon[2], dropArray3[0], dropArray3[1], false );
			if( dropArray3[0] == (int)ASSET_TYPE.RUNE || dropArray3[0] == (int)ASSET_TYPE.ACCESSORY || dropArray3[0] == (int)ASSET_TYPE.EVENT_ITEM )
			{
				DropIcon[2].GetComponent<Button>()
					.OnClickAsObservable()
					.Where( x => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) )
					.Subscribe( _ =>
				{
					switch( dropArray3[0] )
					{
						case (int)ASSET_TYPE.RUNE:
							RuneExtension.OpenRunePopup( Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1] );
							break;

						case (int)ASSET_TYPE.ACCESSORY:
							AccessoryExtension.OpenAccePop( Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1] );
							break;

							// お宝ポップアップ
						case (int)ASSET_TYPE.EVENT_ITEM:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop( Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform );
							break;

						default:
							break;
					}
					;
				}
				).AddTo( this );
			}
			else
			{
				DropIcon[2].GetComponent<Button>().enabled = false;
			}

			//RARE表示
			if( QuestRecommendDropController.CheckRareDrop( 0, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, GameDataManager.EventType.Raid ) )
			{
				// Each rare marker is switched on when CheckRareDrop reports a rare drop for that
				// slot index.
				DropRareIcon[0].SetActive( true );
			}
			if( QuestRecommendDropController.CheckRareDrop( 1, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, GameDataManager.EventType.Raid ) )
			{
				DropRareIcon[1].SetActive( true );
			}
			if( QuestRecommendDropController.CheckRareDrop( 2, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.RaidQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, GameDataManager.EventType.Raid ) )
			{
				DropRareIcon[2].SetActive( true );
			}

			// hpバー
			long handlingnum = 0;
			// Remaining HP is hp minus damage of part "1"; with no event data for this difficulty
			// or no "parts" key, it stays 0.
			if( Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey( difficultyID ) && Singleton<GameDataManager>.Instance.eventData.raidEventData[difficultyID].raid_instance.KeyExists( "parts" ) )
			{
				handlingnum = Singleton<GameDataManager>.Instance.eventData.raidEventData[difficultyID].raid_instance["parts"]["1"]["hp"].ToInt64() - Singleton<GameDataManager>.Instance.eventData.raidEventData[difficultyID].raid_instance["parts"]["1"]["damage"].ToInt64();
			}

			// RaidBossHealthPer1Gauge must be nonzero here. With 1000 per gauge and 2500
			// remaining, this gives 2 full gauges and a remainder of 500.
			long gcCount = handlingnum / PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;

			handlingnum = handlingnum % PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;

			// An exact multiple would leave an empty bar, so one gauge moves into the bar: 3000
			// remaining becomes a full bar with 2 gauges behind it, while 0 remaining stays at 0
			// and 0.
			if( handlingnum == 0 && gcCount != 0 ) {
				handlingnum = PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;
				gcCount -= 1;
			}

			// The bar fraction is the remainder over one gauge, so 500 of 1000 gives 0.5 and a
			// full gauge gives 1.
			HpValue.value = (float)handlingnum / (float)PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;

			// "#,0" prints 0 as "0" and adds thousands separators to larger counts.
			GCCount.text = string.Format( "{0:#,0}", gcCount );
		}
	}
}
