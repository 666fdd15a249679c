/*
 * Fills the battle lobby's quest detail panel for one chosen quest. For a multi quest it reads one
 * row from CacheManager.MultiQuestMasterData, keyed by difficulty and quest id, and writes that
 * row's stats, drops, bosses, missions, element bonuses and gimmick icons into the serialized UI
 * fields. For an event multi quest it hides the first-clear bonus and hands off to a setter chosen
 * by event type. Both paths then call BtnInit and subscribe the BBS button, which rebuilds the
 * board with ids ordered by quest and event type. Several icons are only switched on here and
 * never off, so when their condition is false they keep whatever state they had before the call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace BattleLobby{
public partial class BattleLobbyQuestDetailController : MonoBehaviour {




	/// <summary>
	/// 一番上にあるクエストコントローラにCheckし出す処理
	/// </summary>
	/// <param name="questID">Quest I.</param>
	/// <param name="difficultyID">Difficulty I.</param>
	/// <param name="questType">Quest type.</param>
	/// <param name="eventType">クエストの作品がなんのイベントか</param>
	public void InitDecision(int questID , int difficultyID , GameDataManager.QuestType questType , GameDataManager.EventType eventType , BattleLobbySelectQuestController controller){

		// Only MULTIQUEST and EVENTMULTIQUEST have cases here; any other quest type fills nothing
		// and goes straight to BtnInit and the BBS subscription after the switch.
		switch(questType){
		case GameDataManager.QuestType.MULTIQUEST:
			//クエストタイプ
			QuestTypeIcon[0].SetActive(true);
			// Slots 1 and 2 are switched off explicitly, so only slot 0 shows whatever the icons
			// held before this call.
			QuestTypeIcon[1].SetActive(false);
			QuestTypeIcon[2].SetActive(false);
			//MR経験値追加
			GetMRExpObj.SetActive(true);
			//MRランクオブジェクト有効化
			multiRankObj.SetActive(true);
			// The required-level object is hidden in this case, yet RequiredLvText is still
			// written further down from required_lv.
			RequiredLevelObj.SetActive(false);
			// Nearly every value in this case comes from
			// CacheManager.MultiQuestMasterData[difficultyID][questID], with both ints turned to
			// strings as dictionary keys; if either key is missing, the lookup on this line throws
			// before anything else is filled.
			QuestNameText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].name;
			StaminaText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].stamina.ToString();
			// The wave count is the number of entries stored under the quest in
			// MultiQuestWaveMasterData, not a field of the quest row, and that table is keyed by
			// questID alone without the difficulty.
			WaveText.text = CacheManager.MultiQuestWaveMasterData[questID.ToString()].Count.ToString();
			//MR経験値
			MRText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].multi_exp.ToString();
			//合成EXP
			int synthesisValue = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light;
			//合成0はハイフン
			if(synthesisValue <= 0){
				// A required_light of zero or below shows a hyphen instead of a number, so both 0
				// and -5 display "-".
				SynthesisValueText.text = "-";
			}else{
				SynthesisValueText.text = synthesisValue.ToString();
			}
			//光属性の魔石の合成値を入れた時のバフ値を取得する
			float[] synthesisBuff = ComprehensiveExtensions.GetBuff(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light  , CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()] , 0d	);
			// GetBuff receives required_light, the whole quest row and 0d. Index 0 of its result
			// feeds the added-damage text and index 1 the damage-reduction text. Each is passed
			// through ToRoundDownF with 1 before the sign checks below, so those checks test the
			// processed value, not the raw buff.
			float addPlayerDamge = ComprehensiveExtensions.ToRoundDownF(synthesisBuff[0],1);
			float minusDamgePlayer = ComprehensiveExtensions.ToRoundDownF(synthesisBuff[1],1);
			if(addPlayerDamge >  0){
				// A positive value gets an explicit plus sign, e.g. 12.5 shows "+12.5%"; a
				// negative one already carries its minus from ToString, and exactly zero shows
				// "-%".
				SynthesisAddDmgText.text = "+" + addPlayerDamge.ToString() + "%";
			}else if(addPlayerDamge < 0){
				SynthesisAddDmgText.text = addPlayerDamge.ToString() + "%";
			}else{
				SynthesisAddDmgText.text = "-%";
			}
			// Uses the same three-way formatting as the added damage above, applied to index 1 of
			// the buff array.
			if(minusDamgePlayer > 0){
				SynthesisMinusDmgText.text = "+" + minusDamgePlayer.ToString() + "%";
			}else if(minusDamgePlayer < 0){
				SynthesisMinusDmgText.text = minusDamgePlayer.ToString() + "%";
			}else{
				SynthesisMinusDmgText.text = "-%";
			}

			// Only 0 and -1 get their own cases here; any other value, including other negatives
			// such as -2, falls to default and is printed as the plain number, e.g. 3 shows "3".
			switch(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit){
			case 0:
				//コンティニューが0の場合は不可
				ContinueLimitValueText.text = "不可";
				break;
			case -1:
				//コンティニューが-1の場合は無限
				ContinueLimitValueText.text = "無制限";
				break;
			default:
				ContinueLimitValueText.text =  CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit.ToString() ;
				break;
			}
			//自動周回できるかどうか
			if(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].auto_disable == 1){
				//自動周回できない
				PossibleAutoObj.SetActive(false);
				// The two auto-play objects are always set as an opposite pair, so exactly one of
				// them shows. Only auto_disable equal to 1 picks this branch; 0, 2 or any other
				// value takes the else branch.
				ImPossibleAutoObj.SetActive(true);

			}else{
				//自動周回できる
				PossibleAutoObj.SetActive(true);
				ImPossibleAutoObj.SetActive(false);

			}
			// The first-clear bonus is printed as its raw number from first_clear_bonus.
			FirstClearBonusMRExpValueText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].first_clear_bonus.ToString();

			// The first-clear mark needs the quest row's id (not questID) to exist in the user's
			// multi quest data with a status of 1 or more. ContainsKey is checked first, so a
			// quest the user has no record for doesn't throw. With no else branch, this line only
			// ever shows the mark.
			if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()) &&  Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()].status >= 1){
				//クリア済み
				FirstClearIconObj.SetActive(true);
			}
			//ドロップ上書き
			int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0 , CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id, GameDataManager.QuestType.MULTIQUEST, 0 , GameDataManager.EventType.None);
			// GetRecommendDropItemID returns an array whose index 0 is read as the drop type and
			// index 1 as the drop id. The same pair sets the icon image here and, below, decides
			// whether and how the icon responds to a click. The leading 0 picks the first drop
			// slot.
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[0] , dropArray1[0] , dropArray1[1] ,false);
			//ドロップを押したとき
			if(dropArray1[0] == 3 || dropArray1[0] == 4 || dropArray1[0] == 9){
				//ルーンとアクセサリーのみ表示可能
				//一覧表示
				DropIcon[0].GetComponent<Button>().OnClickAsObservable()
					.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
					.Subscribe(_ => {
						// The handler switches on the type again, mirroring the outer filter: 3
						// opens the rune popup and 4 the accessory popup, both with the drop id,
						// while 9 opens the event item popup without an id. The Where filter drops
						// clicks made while two or more touches are active or Escape is held.
						switch(dropArray1[0]){
						case 3:
							//ルーンの場合
							RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup , Singleton<GameUIManager>.Instance.Canvas.transform , dropArray1[1]);
							break;
						case 4:
							//アクセの場合
							AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup , Singleton<GameUIManager>.Instance.Canvas.transform , dropArray1[1]);
							break;
						case 9:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup , Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
						}

						// AddTo ties the subscription to this component, so it is disposed when
						// the component is destroyed. Calling InitDecision again on the same
						// instance subscribes the same button once more.
						return;
					}).AddTo(this);
			}else{
				// Types other than 3, 4 and 9 get their Button component disabled, so the icon
				// can't be clicked, though its image was still loaded above.
				DropIcon[0].GetComponent<Button>().enabled = false;
			}
			// The second drop slot uses the same type rules as the first. Its type 9 branch
			// opens the popup under the canvas like the other slots.
			int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1 , CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id, GameDataManager.QuestType.MULTIQUEST , 0 , GameDataManager.EventType.None);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[1] , dropArray2[0] , dropArray2[1] , false);
			//ドロップを押したとき
			if(dropArray2[0] == 3 || dropArray2[0] == 4 || dropArray2[0] == 9){
				//ルーンとアクセサリーのみ表示可能
				//一覧表示
				DropIcon[1].GetComponent<Button>().OnClickAsObservable()
					.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
					.Subscribe(_ => {
						switch(dropArray2[0]){
						case 3:
							//ルーンの場合
							RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup , Singleton<GameUIManager>.Instance.Canvas.transform , dropArray2[1]);
							break;
						case 4:
							//アクセの場合
							AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup , Singleton<GameUIManager>.Instance.Canvas.transform , dropArray2[1]);
							break;
						case 9:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup , Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
						}

						return;
					}).AddTo(this);
			}else{
				DropIcon[1].GetComponent<Button>().enabled = false;
			}
			// The third slot, index 2, follows the same type rules and click handling with
			// DropIcon[2].
			int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2 ,  CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id, GameDataManager.QuestType.MULTIQUEST , 0 , GameDataManager.EventType.None);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[2] , dropArray3[0] , dropArray3[1] , false);
			//ドロップを押したとき
			if(dropArray3[0] == 3 || dropArray3[0] == 4 || dropArray3[0] == 9){
				//ルーンとアクセサリーのみ表示可能
				//一覧表示
				DropIcon[2].GetComponent<Button>().OnClickAsObservable()
					.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
					.Subscribe(_ => {
						switch(dropArray3[0]){
						case 3:
							//ルーンの場合
							RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup , Singleton<GameUIManager>.Instance.Canvas.transform , dropArray3[1]);
							break;
						case 4:
							//アクセの場合
							AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup , Singleton<GameUIManager>.Instance.Canvas.transform , dropArray3[1]);
							break;
						case 9:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup , Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
						}
						return;
					}).AddTo(this);
			}else{
				DropIcon[2].GetComponent<Button>().enabled = false;
			}

			//レアドロップの描写
			if(QuestRecommendDropController.CheckRareDrop(0 , CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id , GameDataManager.QuestType.MULTIQUEST , 0 , GameDataManager.EventType.None)){
				// Each rare mark is checked with the same slot index as the drop icon it belongs
				// to. A false result leaves the mark as it was, since nothing here hides it.
				DropRareIcon[0].SetActive(true);
			}
			if(QuestRecommendDropController.CheckRareDrop(1 , CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id , GameDataManager.QuestType.MULTIQUEST , 0 , GameDataManager.EventType.None)){
				DropRareIcon[1].SetActive(true);
			}
			if(QuestRecommendDropController.CheckRareDrop(2 , CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id , GameDataManager.QuestType.MULTIQUEST , 0 , GameDataManager.EventType.None)){
				DropRareIcon[2].SetActive(true);
			}
			// The required level is written from the row even though RequiredLevelObj was hidden
			// at the top of this case.
			RequiredLvText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_lv.ToString();
			// The location name takes two lookups: the quest row's bg_id keys
			// BgLocationMasterData, whose entry supplies the name.
			LocationNameText.text = CacheManager.BgLocationMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bg_id.ToString()].name;
			// The time limit is shown through GetDigitalTime on the row's timelimit value.
			LimitTimeText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].timelimit.GetDigitalTime();
			// A boss01_id of 0 means no target boss. boss02_id is only read when boss01_id is set,
			// so a row with only boss02_id filled shows the empty-target text.
			if(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id != 0){
				//2ボスある
				if(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id != 0){
					// The two-boss layout lives under TargetBossObj[1] and the single-boss layout
					// under TargetBossObj[0]; one is switched on and the other off.
					TargetBossObj[0].SetActive(false);
					TargetBossObj[1].SetActive(true);
					// A boss name takes two lookups: boss01_id keys MonsterMasterData, whose
					// base_id then keys MonsterBaseMasterData for the name.
					Target02BossNameText_1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].name;
					// The icon path is "/Image/icon/Monster/mm" + ConvertID(base id) + "_tex". The
					// sprite is loaded by a coroutine started on this MonoBehaviour, so the load
					// stops if this object is disabled or destroyed before it ends.
					StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex" ,Target02BossIcon_1 ));
					// The first own-element icon is always set, even when use_element1 is 0. The
					// second is shown only when both use_element1 and use_element2 are above 0.
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1);
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 > 0){
						Target02BossElementIcon_1[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2);
					}
					// Each debuff and weakness slot is shown and loaded only for a value above 0;
					// a value of 0 or less leaves that icon untouched rather than hiding it.
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 > 0){
						Target02BossDebuffIcon_1[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 > 0){
						Target02BossDebuffIcon_1[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 > 0){
						Target02BossWeekElemetIcon_1[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 > 0){
						Target02BossWeekElemetIcon_1[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 > 0){
						Target02BossWeekDebuffIcon_1[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 > 0){
						Target02BossWeekDebuffIcon_1[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2);
					}
					// The second boss repeats the same lookups and display rules, using boss02_id
					// and the fields ending in _2.
					Target02BossNameText_2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].name;

					StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex" ,Target02BossIcon_2 ));
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element1);
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element2 > 0){
						Target02BossElementIcon_2[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element2);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff1 > 0){
						Target02BossDebuffIcon_2[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff1);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff2 > 0){
						Target02BossDebuffIcon_2[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff2);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element1 > 0){
						Target02BossWeekElemetIcon_2[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element1);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element2 > 0){
						Target02BossWeekElemetIcon_2[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element2);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff1 > 0){
						Target02BossWeekDebuffIcon_2[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff1);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff2 > 0){
						Target02BossWeekDebuffIcon_2[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff2);
					}
				}else{
					// The single-boss layout fills the Target01 fields from boss01_id with the
					// same rules as the two-boss case above.
					TargetBossObj[0].SetActive(true);
					TargetBossObj[1].SetActive(false);
					Target01BossNameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].name;
					StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id)  + "_tex",Target01BossIcon ));
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1);
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 > 0){
						Target01BossElementIcon[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 > 0){
						Target01BossDebuffIcon[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 > 0){
						Target01BossDebuffIcon[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 > 0){
						Target01BossWeekElementIcon[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 > 0){
						Target01BossWeekElementIcon[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 > 0){
						Target01BossWeekDebuffIcon[0].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[0] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1);
					}
					if(CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 > 0){
						Target01BossWeekDebuffIcon[1].gameObject.SetActive(true);
						GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[1] , CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2);
					}
				}
			}else{
				//ボスなし
				TargetBossObj[0].SetActive(false);
				TargetBossObj[1].SetActive(false);
				// The empty-target text is only switched on, in the no-boss case; neither boss
				// branch hides it.
				EmptyTargetTextObj.SetActive(true);
			}
			//ミッション絡み
			int missionValue = 0;
			// GetData is given the quest row's id, and its list may be null, which skips the loop.
			// Index i of the list lines up with MissionCheck[i], and each flag equal to 1 shows
			// that check and adds one to missionValue; e.g. flags [1,0,1] show checks 0 and 2 and
			// give 2.
			List<int> MultiQuestMissionChecker = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id);
			if(MultiQuestMissionChecker != null){
				for(int i = 0 ; i < MultiQuestMissionChecker.Count ; i ++){
					if(MultiQuestMissionChecker[i] == 1 ){
						MissionCheck[i].SetActive(true);
						missionValue++;
					}
				}
			}
			//ミッション達成表示
			if(missionValue >= 3){
				// Three or more completed missions show the all-achieved object; e.g. flags
				// [1,1,1] give missionValue 3.
				MissionAchievementObj.SetActive(true);
			}
			// A mission_bonus_value of 0 leaves the count text empty rather than showing "x0"; any
			// other value, e.g. 5, shows "x5".
			if(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_value  != 0){
				MissionItemValueText.text = "x" + CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_value.ToString();
			}else{
				MissionItemValueText.text = string.Empty;
			}
			// o walks MissionNameText in the order the mission entries are enumerated, one text
			// per entry.
			int o = 0;
			// When mission data is found, the reward icon is set from the row's mission_bonus_type
			// and mission_bonus_id, and each mission's summery text fills the next
			// MissionNameText.
			if(CacheManager.MultiQuestMissionMasterData.ContainsKey(questID.ToString())){
				GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(MissionRewardIcon ,CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_type ,CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_id , false );
				foreach(KeyValuePair<string , MultiQuestMissionDataModel> value in CacheManager.MultiQuestMissionMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()]){
					MissionNameText[o].text = value.Value.summery;
					o ++;
				}

			}else{
				// Without mission data, the mission content is hidden and the empty-mission object
				// is shown in its place.
				MissionInObj.SetActive(false);
				EmptyMissionObj.SetActive(true);
			}
			//属性ボーナスの描写
			if(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id1 != -1){
				// A bonus_element_id of -1 means no bonus and hides that icon; any other value,
				// including 0, shows the icon and sets its element. Slot 2 follows the same rule.
				ElementBonusIcon[0].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[0] , CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id1);
			}else{
				ElementBonusIcon[0].gameObject.SetActive(false);
			}
			if(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id2 != -1){
				ElementBonusIcon[1].gameObject.SetActive(true);
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[1] , CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id2);
			}else{
				ElementBonusIcon[1].gameObject.SetActive(false);
			}

			//ギミックはICON生成してDOUBLECHECKにしまう
			List<GimmickIconController> checkGimmickArray = new List<GimmickIconController>();
			// Gimmicks are keyed by the quest row's id. With no entry, checkGimmickArray stays
			// empty and is still passed to CheckGimmickBreak below.
			if(CacheManager.MultiQuestGimmickMasterData.ContainsKey(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString())){
				int i = 0;
				foreach(KeyValuePair<string , MultiQuestGimmickDataModel> value in CacheManager.MultiQuestGimmickMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()]){
					// Each gimmick gets a new instance of GimmickIconPre placed under
					// GimmickObj[i], so the i-th enumerated gimmick uses the i-th holder.
					GameObject gimmickObj = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.GimmickIconPre);
					gimmickObj.transform.SetParent(GimmickObj[i].transform);
					// InitRectTransform runs after SetParent, with Vector3.one, on the newly
					// parented icon.
					Singleton<GameUIManager>.Instance.InitRectTransform(gimmickObj , Vector3.one);
					GimmickIconController GimmickIconController = gimmickObj.GetComponent<GimmickIconController>();
					//ギミックのLVをみる
					GimmickIconController.GimmickLv = value.Value.gimmick_lv;
					GimmickIconController.GimmickId = value.Value.gimmick_id;
					// Init is called only after GimmickLv and GimmickId have been assigned from
					// the gimmick entry.
					GimmickIconController.Init();
					checkGimmickArray.Add(GimmickIconController);
					i ++;
				}
			}
			//ギミックを壊せるかどうかチェックし出す
			PhotonSingleton<BattleLobbyManager>.Instance.checkGimmickStatus = BattleLobbyManager.CheckGimmickStatus.DETAIL;
			// checkGimmickStatus is set to DETAIL on the shared BattleLobbyManager right before
			// CheckGimmickBreak gets the icon list, quest type, eventType and quest row id, so the
			// status is already in place when the check runs.
			PhotonSingleton<BattleLobbyManager>.Instance.CheckGimmickBreak(checkGimmickArray , GameDataManager.QuestType.MULTIQUEST , eventType , CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id);

			break;
		case GameDataManager.QuestType.EVENTMULTIQUEST:
			//クリア報酬消す
			FirstClearBonusObj.SetActive(false);
			// Event quests fill the panel through a setter chosen by eventType: GuildRaid and Raid
			// have their own, and every other event type goes to SetDefaltEventDecision with the
			// eventType passed on.
			switch(eventType){
			case GameDataManager.EventType.GuildRaid:
				// The GuildRaid setter gets the event type as an explicit third argument, while
				// the Raid setter takes only the two ids.
				SetGuildRaidDecision(questID , difficultyID , GameDataManager.EventType.GuildRaid);
				break;
			case GameDataManager.EventType.Raid:
				SetRaidEventDecision(questID , difficultyID);
				break;
			default:
				SetDefaltEventDecision(questID , difficultyID , eventType);
				break;
			}

			break;
		}

		//共通処理
		BtnInit(true  , questID , difficultyID  , questType , eventType , controller);

		//BBSリロード
		CallBBSBtn.OnClickAsObservable()
			.First()
			.Repeat()
			.Subscribe(_ => {
				// First().Repeat() resubscribes after each click, so every click reaches this
				// handler, which reads the questType and eventType captured from this call.
				// GuildRaid event quests and non-event quests pass questID first and difficultyID
				// third; other event quests pass difficultyID first and questID third.
				if(questType == GameDataManager.QuestType.EVENTMULTIQUEST){
					switch(eventType){
					case GameDataManager.EventType.GuildRaid:
						CreateBBS(questID ,questType ,difficultyID , eventType );
						break;
					default:
						CreateBBS(difficultyID ,questType ,questID , eventType );
						break;
					}
				}else{
					CreateBBS(questID ,questType ,difficultyID , eventType  );
				}

				return;
			});

	}

}
}
