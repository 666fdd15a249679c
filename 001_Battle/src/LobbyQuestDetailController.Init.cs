/*
 * Fills a quest detail popup from cached master data and the player's progress, then wires up its
 * buttons. Init takes one of two paths. For a regular multi quest it reads nearly everything from
 * one MultiQuestMasterData row, keyed by difficulty and then quest. For an event quest it hands
 * the work to SetRaidEvent or SetDefaultEvent, keyed by quest and then difficulty. Both paths
 * settle a rank border range; a rank saved per login can then override roomSetting.limitRank
 * before ChangeRoomSetting starts. Each button press builds a DetailButtonHandlers that carries
 * the quest identity and this controller as owner, and that object does the work.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

public partial class LobbyQuestDetailController : MonoBehaviourCustom
{
	/// <summary>
	/// Every call instantiates gimmick icons and adds click subscriptions again, so one popup
	/// instance is expected to be initialised once. eventType is read only when isEvent is true,
	/// where it selects between the raid and the default event setup.
	/// </summary>
	public void Init( int questID, int difficultyID, bool isEvent, LobbySelectQuestControllerV2 controller, GameDataManager.EventType eventType = GameDataManager.EventType.None )
	{
		// This is set before any master data lookup, so it is already true even if a lookup
		// further down throws.
		IsInit = true;

		// The default room name is the player's user name with a fixed suffix appended.
		roomSetting.roomName = Singleton<UserDataController>.Instance.UserName + "の部屋";
		// These fields keep the quest identity for later use. Handlers reads EventType, and
		// PressedRoomCreateBtn reads DifficultyID instead of its own parameter.
		IsEvent = isEvent;
		QuestId = questID;
		DifficultyID = difficultyID;
		EventType = eventType;

		// Stores the room name placeholder's colour as it is at Init time, before
		// ChangeRoomSetting runs.
		DefColor = roomSettingController.roomNameInputField_Fix.placeholder.color;
		int MinBorder = 1; // マルチ仕様変更に伴い、ランクダウン時にエラー吐かないようにデフォルト値へ変更
		// Only the raid branch replaces this upper border, so regular and default event quests
		// pass 999 to ChangeRoomSetting.
		int MaxBorder = 999;
		// Both branches assign this again. The value decides which tables the recommended drop
		// lookups read and is passed on to every button handler.
		GameDataManager.QuestType questType = GameDataManager.QuestType.MULTIQUEST;
		if ( !isEvent ) {
			questType = GameDataManager.QuestType.MULTIQUEST;
			// The mission bonus reward icon is downloaded from the bonus type and id on the quest
			// row.
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage( AchievementIcon, CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_type,
																   CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_id, false );
			// Only the first quest type badge is shown on the regular path; the event path leaves
			// these badges as they are.
			QuestTypeIcon[0].SetActive( true );
			QuestTypeIcon[1].SetActive( false );
			QuestTypeIcon[2].SetActive( false );
			questNameText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].name;
			staminaText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].stamina.ToString();
			// A bonus element id of -1 means the slot has no element, and its icon object is
			// hidden. Any other value, including 0, is passed to SetElementIcon.
			if ( CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id1 != -1 ) {
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( ElementBonusIcon[0], CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id1 );
			} else {
				ElementBonusIcon[0].gameObject.SetActive( false );
			}
			if ( CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id2 != -1 ) {
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( ElementBonusIcon[1], CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id2 );
			} else {
				ElementBonusIcon[1].gameObject.SetActive( false );
			}
			//ギミック表示
			if ( CacheManager.MultiQuestGimmickMasterData.ContainsKey( questID.ToString() ) ) {
				// DummyCount walks the GimmickObj slots in the order the gimmick dictionary yields
				// its entries. A quest with more gimmick entries than GimmickObj slots would index
				// past the array.
				int DummyCount = 0;
				foreach ( KeyValuePair<string, MultiQuestGimmickDataModel> model in CacheManager.MultiQuestGimmickMasterData[questID.ToString()] ) {
					GameObject DummyGimmickIcon = Instantiate( GimmickIconPre );
					DummyGimmickIcon.transform.SetParent( GimmickObj[DummyCount].transform );
					// This runs after SetParent, so it sets up the rect of the icon that already
					// sits in its slot.
					Singleton<GameUIManager>.Instance.InitRectTransform( DummyGimmickIcon, Vector3.one );
					GimmickIconController ctrlGimmick = DummyGimmickIcon.GetComponent<GimmickIconController>();
					ctrlGimmick.GimmickLv = model.Value.gimmick_lv;
					ctrlGimmick.GimmickId = model.Value.gimmick_id;
					// Init runs after the level and id are assigned, so the icon can draw from
					// them.
					ctrlGimmick.Init();
					++DummyCount;
				}
			}
			// A required light level of 0 is shown as a dash instead of the number.
			string DummyLightLv = (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light == 0 ? "-" : CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light.ToString());
			LightLvText.text = DummyLightLv;
			// GetBuff takes the required light level and the quest row. Element 0 of its result
			// goes to the add-damage text and element 1 to the damage text, each cut to one
			// decimal place by ToRoundDown.
			float[] fBuff = ComprehensiveExtensions.GetBuff( CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light, CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()], 0d );
			double fAddBuff = ((double)fBuff[0]).ToRoundDown( 1 );
			double fDamageBuff = ((double)fBuff[1]).ToRoundDown( 1 );
			// Positive values get an explicit plus sign. Negative values keep the minus sign that
			// ToString gives. Zero shows "-%". For example, 12.3 becomes "+12.3%", -5 becomes
			// "-5%", and 0 becomes "-%".
			if ( fAddBuff > 0 ) {
				SynthesisAddDmgText.text = "+" + fAddBuff.ToString() + "%";
			} else if ( fAddBuff < 0 ) {
				SynthesisAddDmgText.text = fAddBuff.ToString() + "%";
			} else {
				SynthesisAddDmgText.text = "-%";
			}
			if ( fDamageBuff > 0 ) {
				SynthesisMinusDmgText.text = "+" + fDamageBuff.ToString() + "%";
			} else if ( fDamageBuff < 0 ) {
				SynthesisMinusDmgText.text = fDamageBuff.ToString() + "%";
			} else {
				SynthesisMinusDmgText.text = "-%";
			}

			// コンティニュー表示処理追加
			int continueLimit = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit;
			// A limit of 0 and a limit of -1 each get a fixed label; every other value is printed
			// as the number itself.
			switch ( continueLimit ) {
				case 0:
					ContinueLimitValueText.text = "不可";
					break;
				case -1:
					ContinueLimitValueText.text = "無制限";
					break;
				default:
					ContinueLimitValueText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit.ToString();
					break;
			}
			//オートバトル不可
			if ( CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].auto_disable == 1 ) {
				PossibleAutoObj.SetActive( false );
				ImPossibleAutoObj.SetActive( true );
			} else {
				PossibleAutoObj.SetActive( true );
				ImPossibleAutoObj.SetActive( false );
			}

			// The first clear bonus value is always written. The cleared icon appears only when
			// the user's multi quest record exists and its status is at least 1, and it is never
			// switched off here.
			FirstClearBonusMRExpValueText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].first_clear_bonus.ToString();
			if ( Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey( questID.ToString() ) && Singleton<GameDataManager>.Instance.userMultiQuestData.Data[questID.ToString()].status >= 1 ) {
				FirstClearIconObj.SetActive( true );
			}
			// boss01_id of 0 means there is no target boss. boss02_id is checked only when a first
			// boss exists, and a nonzero value there selects the two-boss layout.
			if ( CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id != 0 ) {
				if ( CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id != 0 ) {
					TargetBossObj[0].SetActive( false );
					TargetBossObj[1].SetActive( true );
					//boss1
					Target02BossNameText_1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].name;
					// The icon path is built from the base monster id through ConvertID. The
					// sprite loads in a coroutine, so it can appear after Init has returned.
					StartCoroutine( Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle( "/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID( CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id ) + "_tex", Target02BossIcon_1 ) );
					// The first element icon is set with no check. The second is shown only when
					// both use_element1 and use_element2 are above 0.
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target02BossElementIcon_1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 );
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 > 0 ) {
						Target02BossElementIcon_1[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target02BossElementIcon_1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 );
					}
					// Debuff and weakness slots are only switched on here. A value of 0 or below
					// leaves the slot in whatever active state it already had.
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 > 0 ) {
						Target02BossDebuffIcon_1[0].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target02BossDebuffIcon_1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 > 0 ) {
						Target02BossDebuffIcon_1[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target02BossDebuffIcon_1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 > 0 ) {
						Target02BossWeekElemetIcon_1[0].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target02BossWeekElemetIcon_1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 > 0 ) {
						Target02BossWeekElemetIcon_1[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target02BossWeekElemetIcon_1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 > 0 ) {
						Target02BossWeekDebuffIcon_1[0].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target02BossWeekDebuffIcon_1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 > 0 ) {
						Target02BossWeekDebuffIcon_1[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target02BossWeekDebuffIcon_1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 );

					}

					//boss2
					Target02BossNameText_2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].name;
					// The second boss panel fills the same fields as the first, using boss02_id
					// and the _2 UI references.
					StartCoroutine( Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle( "/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID( CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].id ) + "_tex", Target02BossIcon_2 ) );
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target02BossElementIcon_2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element1 );
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element2 > 0 ) {
						Target02BossElementIcon_2[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target02BossElementIcon_2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element2 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff1 > 0 ) {
						Target02BossDebuffIcon_2[0].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target02BossDebuffIcon_2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff1 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff2 > 0 ) {
						Target02BossDebuffIcon_2[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target02BossDebuffIcon_2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff2 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element1 > 0 ) {
						Target02BossWeekElemetIcon_2[0].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target02BossWeekElemetIcon_2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element1 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element2 > 0 ) {
						Target02BossWeekElemetIcon_2[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target02BossWeekElemetIcon_2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element2 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff1 > 0 ) {
						Target02BossWeekDebuffIcon_2[0].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target02BossWeekDebuffIcon_2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff1 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff2 > 0 ) {
						Target02BossWeekDebuffIcon_2[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target02BossWeekDebuffIcon_2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff2 );
					}
				} else {
					// The single-boss layout fills the Target01 set of references from boss01_id,
					// with the same rules as the two-boss panels.
					TargetBossObj[0].SetActive( true );
					TargetBossObj[1].SetActive( false );
					Target01BossNameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].name;
					StartCoroutine( Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle( "/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID( CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id ) + "_tex", Target01BossIcon ) );
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target01BossElementIcon[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 );
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 > 0 ) {
						Target01BossElementIcon[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target01BossElementIcon[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 > 0 ) {
						Target01BossDebuffIcon[0].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 > 0 ) {
						Target01BossDebuffIcon[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 > 0 ) {
						Target01BossWeekElementIcon[0].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target01BossWeekElementIcon[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 > 0 ) {
						Target01BossWeekElementIcon[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon( Target01BossWeekElementIcon[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 > 0 ) {
						Target01BossWeekDebuffIcon[0].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 );
					}
					if ( CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 > 0 ) {
						Target01BossWeekDebuffIcon[1].gameObject.SetActive( true );
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon( Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 );
					}
				}
			} else {
				// With no boss, both layouts are hidden and a placeholder text object is shown
				// instead.
				TargetBossObj[0].SetActive( false );
				TargetBossObj[1].SetActive( false );
				EmptyTargetTextObj.SetActive( true );
			}
			//おすすめドロップ
			int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID( 0, questID, questType );
			// GetRecommendDropItemID returns a pair for slot 0: element 0 is the reward type and
			// element 1 is the item id. Both are passed to the icon downloader.
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage( DropItemImage[0], dropArray1[0], dropArray1[1], false );
			// Only types 3, 4 and 9 have a detail popup. Type 3 opens the rune popup, type 4 the
			// accessory popup and type 9 the event item popup. For any other type the button is
			// disabled.
			if ( dropArray1[0] == 3 || dropArray1[0] == 4 || dropArray1[0] == 9 ) {
				// Clicks are ignored while two or more touches are down or while Escape is held.
				// AddTo(this) ties the subscription's lifetime to this component.
				DropItemImage[0].GetComponent<Button>().OnClickAsObservable().Where( x => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ).Subscribe( _ => {
					switch ( dropArray1[0] ) {
						case 3:
							RuneExtension.OpenRunePopup( Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1] );
							break;
						case 4:
							AccessoryExtension.OpenAccePop( Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1] );
							break;
						case 9:
							// The event item popup is opened without the item id, unlike the rune
							// and accessory popups.
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop( Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform );
							break;
					}
				} ).AddTo( this );
			} else {
				// Disabling the Button component leaves the icon visible but stops it reacting to
				// clicks.
				DropItemImage[0].GetComponent<Button>().enabled = false;
			}
			// Slot 1 repeats the slot 0 logic with its own array; the lambda captures dropArray2.
			int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID( 1, questID, questType );
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage( DropItemImage[1], dropArray2[0], dropArray2[1], false );
			if ( dropArray2[0] == 3 || dropArray2[0] == 4 || dropArray2[0] == 9 ) {
				DropItemImage[1].GetComponent<Button>().OnClickAsObservable().Where( x => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ).Subscribe( _ => {
					switch ( dropArray2[0] ) {
						case 3:
							RuneExtension.OpenRunePopup( Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1] );
							break;
						case 4:
							AccessoryExtension.OpenAccePop( Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1] );
							break;
						case 9:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop( Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform );
							break;
					}
				} ).AddTo( this );
			} else {
				DropItemImage[1].GetComponent<Button>().enabled = false;
			}
			// Slot 2 repeats the same logic with dropArray3.
			int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID( 2, questID, questType );
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage( DropItemImage[2], dropArray3[0], dropArray3[1], false );
			if ( dropArray3[0] == 3 || dropArray3[0] == 4 || dropArray3[0] == 9 ) {
				DropItemImage[2].GetComponent<Button>().OnClickAsObservable().Where( x => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ).Subscribe( _ => {
					switch ( dropArray3[0] ) {
						case 3:
							RuneExtension.OpenRunePopup( Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1] );
							break;
						case 4:
							AccessoryExtension.OpenAccePop( Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1] );
							break;
						case 9:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop( Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform );
							break;
					}
				} ).AddTo( this );
			} else {
				DropItemImage[2].GetComponent<Button>().enabled = false;
			}
			//レアドロップ有無
			if ( QuestRecommendDropController.CheckRareDrop( 0, questID, questType ) ) {
				// Rare drop markers are only switched on, one per recommended drop slot whose
				// check passes.
				DropRareIcon[0].SetActive( true );
			}
			if ( QuestRecommendDropController.CheckRareDrop( 1, questID, questType ) ) {
				DropRareIcon[1].SetActive( true );
			}
			if ( QuestRecommendDropController.CheckRareDrop( 2, questID, questType ) ) {
				DropRareIcon[2].SetActive( true );
			}
			// The required level shown here is the same value that becomes MinBorder a few lines
			// below.
			RequiredLvText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_lv.ToString();
			LimitTimeText.text = ZalviNixExtensions.GetDigitalTime( CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].timelimit );
			// The location name comes from looking up the quest's bg_id in the background location
			// table.
			LocationNameText.text = CacheManager.BgLocationMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bg_id.ToString()].name;
			MRText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].multi_exp.ToString();
			// The wave count shown is the number of wave entries stored for this quest id.
			waveText.text = CacheManager.MultiQuestWaveMasterData[questID.ToString()].Count.ToString();
			// On the regular path the lower rank border and the default room rank limit both come
			// from the quest's required level.
			MinBorder = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_lv;
			roomSetting.limitRank = MinBorder;

			//実績
			int AchievementClearCnt = 0;
			// A null list means no mission record exists, and no check marks are shown. Entries
			// equal to 1 count as cleared, and each one ticks the MissionCheck at the same index.
			List<int> AchievementList = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData( questID );
			if ( AchievementList != null ) {
				for ( int i = 0; i < AchievementList.Count; i++ ) {
					if ( AchievementList[i] == 1 ) {
						MissionCheck[i].SetActive( true );
						AchievementClearCnt++;
					}
				}
				// For example, the list [1, 0, 1, 1] gives a count of 3, so the all-missions
				// object is shown.
				if ( AchievementClearCnt >= 3 ) {
					AchievementObj.SetActive( true );
				}
			}
			// The mission reward count is written with a multiplication sign in front of it.
			MissionRewardValueText.text = "×" + CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_value.ToString();

			//未達成ミッション
			int dummyCount = 0;
			// Mission summaries fill missionNameText in the order the dictionary yields them. A
			// quest with no missions hides the mission list and shows an empty placeholder
			// instead.
			if ( CacheManager.MultiQuestMissionMasterData.ContainsKey( questID.ToString() ) ) {
				foreach ( KeyValuePair<string, MultiQuestMissionDataModel> model in CacheManager.MultiQuestMissionMasterData[questID.ToString()] ) {
					missionNameText[dummyCount].text = model.Value.summery;
					++dummyCount;
				}
			} else {
				MissionInObj.SetActive( false );
				EmptyMissionObj.SetActive( true );
			}


		} else {
			// Event quests have no first clear bonus panel. The detail rows are filled by the
			// helpers called below instead of inline.
			questType = GameDataManager.QuestType.EVENTMULTIQUEST;
			FirstClearBonusMRExpObj.SetActive( false );
			switch ( eventType ) {
				case GameDataManager.EventType.Raid:
					// Raid data is keyed by quest first and then difficulty, the reverse of the
					// regular table. Raids are the only case that sets an upper rank border.
					SetRaidEvent( questID, difficultyID );
					MinBorder = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_minrank;
					roomSetting.limitRank = MinBorder;
					MaxBorder = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_maxrank;
					break;
				default:
					// multi_flag controls which buttons can be pressed. 1 allows solo only and
					// also hides the multi info balloon, 2 allows multi only, and 0 or any other
					// value allows both.
					switch ( Singleton<GameDataManager>.Instance.eventData.collectEventData[questID].multi_flag ) {
						case 1: //ソロ限定
							MultiBtn.interactable = false;
							SoloBtn.interactable = true;
							MultiInfoBalloon.SetActive( false );
							break;
						case 2: //マルチ限定
							SoloBtn.interactable = false;
							MultiBtn.interactable = true;
							break;
						case 0: //ソロマルチ共通
						default:
							SoloBtn.interactable = true;
							MultiBtn.interactable = true;
							break;
					}
					// SetDefaultEvent runs after the button states are set. The lower border then
					// comes from the event multi quest row's required level.
					SetDefaultEvent( questID, difficultyID, eventType );
					MinBorder = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].required_lv;
					roomSetting.limitRank = MinBorder;
					break;
			}
		}

		//最後に入力したランク制限値がある場合はそれを取得
		if ( PlayerPrefs.HasKey( Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef" ) ) {
			// The key is the login id followed by a fixed suffix; a login id of 1234 gives
			// "1234LimitRankDef". The stored string replaces limitRank, but MinBorder and
			// MaxBorder are passed on unchanged.
			roomSetting.limitRank = PlayerPrefs.GetString( Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef" ).ToInt32();
		}

		//Rankの設定を見て船とは時間差で入力欄の色を更新
		StartCoroutine( ChangeRoomSetting( MinBorder, MaxBorder ) );

		//Button
		Singleton<LobbyButtonManager>.Instance.SetButton( this, MultiBtn, () => { PressedMultiBtn( questID, difficultyID, isEvent, questType ); } );
		// The solo and room create presses receive the controller as well, but they build their
		// handlers from the quest identity alone.
		Singleton<LobbyButtonManager>.Instance.SetButton( this, SoloBtn, () => { PressedSoloBtn( questID, difficultyID, isEvent, controller, questType ); } );
		// The difficulty that reaches CreateRoom is the DifficultyID field, which holds the value
		// Init was called with.
		Singleton<LobbyButtonManager>.Instance.SetButton( this, RoomCreateBtn, () => { PressedRoomCreateBtn( questID, isEvent, controller, questType ); } );
		// The back button closes the popup through the ClosePopup coroutine; the second callback
		// is intentionally empty.
		Singleton<BackButtonManager>.Instance.SetEvent( this, () => { StartCoroutine( ClosePopup() ); }, () => { /* DoNothing */ } );

		// First().Repeat() takes one click, completes, and then subscribes again. Handlers is
		// evaluated once when Subscribe is called, so every click goes to the same handler
		// instance.
		CallBBSBtn.OnClickAsObservable().First().Repeat()
				  .Subscribe( Handlers( questID, difficultyID, isEvent, questType ).OnBulletinBoardClick );
	}

	/// <summary>
	/// Each call builds a new handler object. eventType comes from the EventType field, so calling
	/// this before Init would pass the field's default value.
	/// </summary>
	private DetailButtonHandlers Handlers( int questID, int difficultyID, bool isEvent, GameDataManager.QuestType questType ) {
		return new DetailButtonHandlers { questID = questID, difficultyID = difficultyID, isEvent = isEvent, questType = questType, eventType = EventType, owner = this };
	}

	/// <summary>
	/// The multi button opens room settings through a new handler built with the parameters that
	/// Init captured.
	/// </summary>
	private void PressedMultiBtn( int questID, int difficultyID, bool isEvent, GameDataManager.QuestType questType ) {
		Handlers( questID, difficultyID, isEvent, questType ).OpenRoomSetting();
	}

	/// <summary>
	/// The solo button opens the solo or multi preparation screen through a new handler.
	/// </summary>
	private void PressedSoloBtn( int questID, int difficultyID, bool isEvent, LobbySelectQuestControllerV2 controller, GameDataManager.QuestType questType ) {
		Handlers( questID, difficultyID, isEvent, questType ).OpenSoloMultiPreparation();
	}

	/// <summary>
	/// The room create button goes through a new handler whose difficulty is read from the field.
	/// </summary>
	private void PressedRoomCreateBtn( int questID, bool isEvent, LobbySelectQuestControllerV2 controller, GameDataManager.QuestType questType ) {
		Handlers( questID, DifficultyID, isEvent, questType ).CreateRoom();
	}

	/// <summary>
	/// The close handler carries only owner. CloseDetail is handed to WaitBooleanEndEvent along
	/// with the "PopupFlag" parameter and the value false, and yield break ends the coroutine at
	/// once, so any waiting happens inside WaitBooleanEndEvent.
	/// </summary>
	private IEnumerator ClosePopup() {
		closeAnim.WaitBooleanEndEvent( "PopupFlag", false, new DetailButtonHandlers { owner = this }.CloseDetail );
		yield break;
	}
}
