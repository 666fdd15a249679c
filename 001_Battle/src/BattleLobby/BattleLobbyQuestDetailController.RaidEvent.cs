/*
 * Fills the battle-lobby quest detail panel for a raid event quest, reading every value from the
 * model returned by BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel(). SetRaidEvent
 * first switches the shared panel objects into raid mode, then writes the texts: name, stamina,
 * experience, continue limit, auto-play flag, rank range and location. Next it fills three
 * recommended-drop slots, wiring click popups whose subscriptions AddTo ties to this component's
 * lifetime. It then shows the raid boss from the monster master caches and ends by turning the
 * boss's remaining HP into a gauge count and a fill ratio.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace BattleLobby
{
	public partial class BattleLobbyQuestDetailController : MonoBehaviour
	{
		/// <summary>
		/// レイド
		/// </summary>
		private void SetRaidEvent()
		{
			//アイコン切り替え
			QuestTypeIcon[(int)CommonBattleData.BattleQuestType.NORMAL].SetActive(false);
			// The BattleQuestType values are used directly as indexes, so QuestTypeIcon must be
			// ordered like that enum; only the EVENT icon stays visible.
			QuestTypeIcon[(int)CommonBattleData.BattleQuestType.BINGO].SetActive(false);
			QuestTypeIcon[(int)CommonBattleData.BattleQuestType.EVENT].SetActive(true);

			//合成オブジェクト非表示
			EmptySynthesisObj.SetActive(false);

			//追加受注オブジェクト
			MissionObj.SetActive(false);
			// The raid panel takes the slot of the extra-order mission panel, so the two are
			// toggled opposite each other.
			RaidObj.SetActive(true);

			// ボーナスオブジェクト非表示
			this.ElementBonusIcon[0].gameObject.SetActive(false);
			this.ElementBonusIcon[1].gameObject.SetActive(false);
			// Raid quests show multi-rank experience and a rank row; the rank text itself is
			// written into RequiredLvText further down.
			GetMRExpObj.SetActive(true);
			multiRankObj.SetActive(true);
			RequiredLevelObj.SetActive(false);

			//クエスト名
			QuestNameText.text = BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().name;

			//消費SP
			StaminaText.text = BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().stamina.ToString();

			//ウェーブ表示
			//ウェーブ数表示
			WaveText.text = "1";
			//MRExp
			MRText.text = BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().multi_exp.ToString();

			//ミッション
			this.MissionItemValueText.text = string.Empty;

			//クエストクリア後の再プレイ回数
			switch (BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().continue_limit)
			{
			// A continue_limit of 0 means no replay, -1 means unlimited, and any other value is
			// printed as-is, so 3 shows "3".
			case 0:
				ContinueLimitValueText.text = "不可";
				break;
			case -1:
				ContinueLimitValueText.text = "無制限";
				break;
			default:
				ContinueLimitValueText.text = BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().continue_limit.ToString();
				break;
			}

			//オートプレイの可否
			if (BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().auto_disable == 1)
			{
				// Only a value of exactly 1 marks auto-play as unavailable; every other value
				// shows the "possible" object.
				PossibleAutoObj.SetActive(false);
				ImPossibleAutoObj.SetActive(true);
			}
			else
			{
				PossibleAutoObj.SetActive(true);
				ImPossibleAutoObj.SetActive(false);
			}

            // Slot 0 of the recommended drops: element [0] is the item category and element [1] is
            // the item id, both passed to the icon downloader.
            int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().id, GameDataManager.QuestType.EVENTMULTIQUEST, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id, GameDataManager.EventType.Raid);
			//Icon
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[0], dropArray1[0], dropArray1[1]);
			// Only categories 3, 4 and 9 get a click handler; any other category disables the
			// Button so the icon cannot be tapped.
			switch (dropArray1[0])
			{
			case 3:
			case 4:
			case 9:
				// ポップアップボタン
				this.DropIcon[0].GetComponent<Button>().OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
					{
						// The lambda captures dropArray1, so the category and id read here are the
						// ones fetched when SetRaidEvent ran, not fresh data. The Where filter
						// ignores taps made with two or more touches or while Escape is held.
						switch (dropArray1[0])
						{
						case 3:
							Singleton<BattleLobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
							break;
						case 4:
							Singleton<BattleLobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
							break;
						case 9:
							// The event-item popup does not receive the item id; it is opened with
							// the lobby's prepared EventItemPopup instead.
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
						}
					})
				.AddTo(this);
				break;
			default:
				// Disabling the Button component leaves the downloaded icon visible but stops it
				// reacting to clicks.
				DropIcon[0].GetComponent<Button>().enabled = false;
				break;
			}
            // Slot 1 repeats the slot 0 steps, using index 1 for the drop lookup, the icon and the
            // popup handler.
            int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().id, GameDataManager.QuestType.EVENTMULTIQUEST, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id, GameDataManager.EventType.Raid);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[1], dropArray2[0], dropArray2[1]);
			switch (dropArray2[0])
			{
			case 3:
			case 4:
			case 9:
				// ポップアップボタン
				this.DropIcon[1].GetComponent<Button>().OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
					{
						switch (dropArray2[0])
						{
						case 3:
							Singleton<BattleLobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
							break;
						case 4:
							Singleton<BattleLobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
							break;
						case 9:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
						}
					})
				.AddTo(this);
				break;
			default:
				DropIcon[1].GetComponent<Button>().enabled = false;
				break;
			}
            // Slot 2 repeats the same steps with index 2; the three slots are independent, so one
            // disabled slot does not affect the others.
            int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().id, GameDataManager.QuestType.EVENTMULTIQUEST, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id, GameDataManager.EventType.Raid);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[2], dropArray3[0], dropArray3[1]);
			switch (dropArray3[0])
			{
			case 3:
			case 4:
			case 9:
				// ポップアップボタン
				this.DropIcon[2].GetComponent<Button>().OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
					{
						switch (dropArray3[0])
						{
						case 3: Singleton<BattleLobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
							break;
                        case 4: Singleton<BattleLobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
							break;
						case 9:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
							break;

						}
					})
				.AddTo(this);
				break;
			default:
				DropIcon[2].GetComponent<Button>().enabled = false;
				break;
			}

			//レアドロップ
            if (QuestRecommendDropController.CheckRareDrop(0,BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().id, GameDataManager.QuestType.EVENTMULTIQUEST, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id, GameDataManager.EventType.Raid))
			{
				// Each rare marker is switched on when CheckRareDrop reports a rare drop for the
				// same slot index used by the drop lookup.
				DropRareIcon[0].SetActive(true);
			}
            if (QuestRecommendDropController.CheckRareDrop(1, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().id, GameDataManager.QuestType.EVENTMULTIQUEST, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id, GameDataManager.EventType.Raid))
			{
				DropRareIcon[1].SetActive(true);
			}
            if (QuestRecommendDropController.CheckRareDrop(2, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().id, GameDataManager.QuestType.EVENTMULTIQUEST, BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id, GameDataManager.EventType.Raid))
			{
				DropRareIcon[2].SetActive(true);
			}
			//必要MRランク情報
			string work = string.Empty;
			//最低=0で最高=0
			if (BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().required_minrank == 0 && BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().required_maxrank == 0)
			{
				// Both bounds 0 show "0"; when only one bound is 0, the non-zero bound is shown
				// alone, e.g. min 0 and max 30 shows "30", and min 20 and max 0 shows "20".
				work = "0";
			}
			//最低=0で最高≠0
			else if (BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().required_minrank == 0)
			{
				work = BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().required_maxrank.ToString();
			}
			//最低≠0で最高=0
			else if (BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().required_maxrank == 0)
			{
				work = BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().required_minrank.ToString();
			}
			//最低≠0で最高≠0
			else
			{
				// Both bounds set gives a range with a full-width tilde, e.g. min 20 and max 40
				// shows "20～40".
				work = BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().required_minrank.ToString() + "～" + BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().required_maxrank.ToString();
			}
			RequiredLvText.text = work;

			// 場所名称
			LocationNameText.text = CacheManager.BgLocationMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().bg_id.ToString()].name;

			// イベント
			if (GameDataManager.Instance.eventData.raidEventData.ContainsKey(BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id))
			{
				// raidEventData is looked up with the numeric event_id; when the event is not
				// loaded, the time text falls back to "0".
				LimitTimeText.text = GameDataManager.Instance.eventData.raidEventData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id].time_limit.GetDigitalTime();
			}
			else
			{
				LimitTimeText.text = "0"; // 表示なし
			}

			// target:ボス
			if (BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id != 0)
			{
				// ボスオブジェクト(Multi)非表示
				TargetBossObj[(int)CommonBattleData.BattleClearTargetTpe.RAIDBOSS01].SetActive(true);
				// A non-zero raidboss_id shows the first raid boss target only. The boss name and
				// icon come from the monster master entry's base_id, looked up again in the base
				// master.
				TargetBossObj[(int)CommonBattleData.BattleClearTargetTpe.RAIDBOSS02].SetActive(false);
				// ボス名設定
				Target01BossNameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].base_id.ToString()].name;
				// loadAssetBundle 画像設定
				StartCoroutine(LobbyAssetBundleController.Instance.GetSpriteAssetBundle(
					"/Image/icon/Monster/mm" + LobbyAssetBundleController.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].base_id.ToString()].id) + "_tex", Target01BossIcon));

				// 属性情報表示
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[0]
					, CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].use_element1);

				// The second element icon is only shown when the boss has both elements set; a
				// boss with only use_element2 set gets no second icon.
				if (
					CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].use_element1
					> 0
					&& CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].use_element2
					> 0)
				{
					this.Target01BossElementIcon[1].gameObject.SetActive(true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[1]
						, CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].use_element2);
				}

				// デバフアイコン
				if (CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].use_debuff1
					> 0)
				{
					// Each debuff and weakness icon below is activated and loaded only when its
					// master value is above 0.
					this.Target01BossDebuffIcon[0].gameObject.SetActive(true);
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].use_debuff1);
				}

				if (CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].use_debuff2
					> 0)
				{
					this.Target01BossDebuffIcon[1].gameObject.SetActive(true);
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].use_debuff2);
				}
				//弱属性情報
				if (CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].weak_element1
				    > 0)
				{
					this.Target01BossWeekElementIcon[0].gameObject.SetActive(true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[0]
					                                                            , CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].weak_element1);
				}

				if (CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].weak_element2
				    > 0)
				{
					this.Target01BossWeekElementIcon[1].gameObject.SetActive(true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[1]
					                                                            , CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].weak_element2);
				}

				if (CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].weak_debuff1
				    > 0)
				{
					this.Target01BossWeekDebuffIcon[0].gameObject.SetActive(true);
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].weak_debuff1);
				}

				if (CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].weak_debuff2
				    > 0)
				{
					this.Target01BossWeekDebuffIcon[1].gameObject.SetActive(true);
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().raidboss_id.ToString()].weak_debuff2);
				}
			}
			else
			{
				// ターゲットボスオブジェクト(Multi)
				TargetBossObj[(int)CommonBattleData.BattleClearTargetTpe.RAIDBOSS01].SetActive(false);
				// ターゲットボスオブジェクト(Raid)
				TargetBossObj[(int)CommonBattleData.BattleClearTargetTpe.RAIDBOSS02].SetActive(false);
				// ターゲットなし表示
				EmptyTargetTextObj.SetActive(true);
			}

			// Unlike raidEventData, the user's raid data dictionary is keyed by the event id as a
			// string.
			if (GameDataManager.Instance.userRaidEventData.Data.ContainsKey(BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id.ToString()))
			{
				// The "#,#" format adds thousands separators plus a line break, e.g. 12345 becomes
				// "12,345" followed by CRLF; missing user data shows "0".
				HaveValuePointText.text = string.Format("{0:#,#}\r\n", GameDataManager.Instance.userRaidEventData.Data[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id.ToString()].point);
			}
			else
			{
				HaveValuePointText.text = "0";
			}

			// ゲージ設定
			long hp = 0;
			// The boss HP is read from the raid instance's "parts" node, part "1", as hp minus
			// damage; without event data or a "parts" key, hp stays 0 and an empty gauge is shown.
			if (GameDataManager.Instance.eventData.raidEventData.ContainsKey(BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id) && GameDataManager.Instance.eventData.raidEventData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id].raid_instance.KeyExists("parts"))
			{
				hp = GameDataManager.Instance.eventData.raidEventData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id].raid_instance["parts"]["1"]["hp"].ToInt64() -
					GameDataManager.Instance.eventData.raidEventData[BattleLobbyDataManager.Instance.GetRaidMultiQuestDataModel().event_id].raid_instance["parts"]["1"]["damage"].ToInt64(); // Raid = hp - damageを表示する
			}
			//　残ゲージ数表示
			long UseGauge = hp / PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;

			// 残HP計算
			hp %= PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;
			// hp is split into whole gauges and a remainder. With 1000 HP per gauge, 2500 gives 2
			// gauges and a half-full bar. An exact multiple such as 3000 gives 3 with remainder 0,
			// which is shown as a full bar and a count of 2, so the count only covers gauges
			// behind the visible bar.
			if (hp == 0 && UseGauge != 0) // 割り切れた場合、カウント表示を減らしてHPを最大値に近い値いる
			{
				// At hp 0 the count is 0 and no adjustment happens, so the bar shows empty rather
				// than full.
				hp = PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;
				UseGauge = UseGauge - 1;   // 一個カウントを減らす
			}
			// hp表示
			HpValue.value = (float)hp / (float)PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;
			//　ゲージ数表示
			GCCount.text = UseGauge.ToString("#,0");
		}
	}
}
