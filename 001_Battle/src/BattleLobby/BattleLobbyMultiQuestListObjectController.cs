/*
 * Fills one entry of the multiplayer quest list from cached master data and wires up its
 * interactions. Init reads the quest type, ID and difficulty stored in the current Photon room. If
 * they match this entry, it greys the entry out and disables it. It then writes the name, stamina,
 * wave count, levels and experience into the texts, spawns gimmick icons, loads the boss and
 * recommended drop icons, and marks rare drops and cleared missions. Finally it registers a click
 * with LobbyButtonManager that opens the quest detail, going through a stamina-empty popup first
 * when StaminaEmpty reports too little stamina.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UniRx;
using UnityEngine.Events;

namespace BattleLobby
{
    public class BattleLobbyMultiQuestListObjectController : MonoBehaviour
	{
		public Button thisBtn;
		public Text nameText;
		public Text staminaText;
		public Text waveText;
		public Text RecommendedText;
		public RawImage[] bossIcon;
		public RawImage[] dropIcon;
		/// <summary>
		/// Indexed by position in the quest's mission clear list; Init switches on only the entries
		/// whose value equals 1.
		/// </summary>
		public GameObject[] missionCheckObj = new GameObject[3];
		/// <summary>
		/// One flag per recommended drop slot 0 to 2, switched on when CheckRareDrop returns true
		/// for that slot.
		/// </summary>
		public GameObject[] DropRareIcon = new GameObject[3];
		/// <summary>new</summary>
		public GameObject NewQuestObj;
		/// <summary>clear済み</summary>
		public GameObject ClearQuestObj;
		/// <summary>ミッションクリア済み</summary>
		public GameObject CompleteMissionObj;
		/// <summary>ランクアップ</summary>
		public GameObject RankUpObj;

		/// <summary>開催期間にないと表示できないカバー</summary>
		public GameObject Cover;

		/// <summary>開催期間にないと表示できないカバーについてるテキスト</summary>
		public Text CoverText;

		/// <summary>
		/// Created in Awake and used by Init to read the room's custom properties, so Init must not
		/// run before Awake.
		/// </summary>
		private LobbyString lobbyStr;

		/// <summary>
		/// 選択時に出すやつ
		/// </summary>
		public GameObject NowSelectObj;

		/// <summary>
		/// ランクアップ時に出すスプライト
		/// </summary>
		public Sprite RankUpSprite;

		/// <summary>
		/// 推奨の横ボタン
		/// </summary>
		public Text MRText;

		/// <summary>
		/// ギミック
		/// </summary>
		public GameObject GimmickIconPre;

		/// <summary>
		/// ギミックの親
		/// </summary>
		public GameObject[] GimmickObj;

		/// <summary>
		/// 光推奨
		/// </summary>
		public Text LightLvText;

		void Awake()
		{
			lobbyStr = new LobbyString();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="questID">QuestID.</param>
		/// <param name="difficultyID">DifficultyID.</param>
		public void Init(int questID, int difficultyID)
		{
			//ここよばれ済み入ってきそう
			if (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) == GameDataManager.QuestType.MULTIQUEST && 
				lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties) == questID && 
				lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties) == difficultyID)
			{
				//選ばれたクエストはグレーアウトする
				NowSelectObj.SetActive(true);
				// Keeps each badge's RGB and only sets its alpha to 0.4; together with the
				// disabled button, this stops the room's current quest from being chosen again.
				NewQuestObj.GetComponent<Image>().color = new Color(NewQuestObj.GetComponent<Image>().color.r, NewQuestObj.GetComponent<Image>().color.g, NewQuestObj.GetComponent<Image>().color.b, 0.4f);
				ClearQuestObj.GetComponent<Image>().color = new Color(ClearQuestObj.GetComponent<Image>().color.r, ClearQuestObj.GetComponent<Image>().color.g, ClearQuestObj.GetComponent<Image>().color.b, 0.4f);
				CompleteMissionObj.GetComponent<Image>().color = new Color(CompleteMissionObj.GetComponent<Image>().color.r, CompleteMissionObj.GetComponent<Image>().color.g, CompleteMissionObj.GetComponent<Image>().color.b, 0.4f);
				thisBtn.interactable = false;
			}

			// Master data is keyed first by difficulty ID and then by quest ID, both as strings;
			// e.g. difficulty 2 and quest 105 read MultiQuestMasterData["2"]["105"].
			nameText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].name;
			staminaText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].stamina.ToString();
			// The wave count is the number of wave entries stored for the quest ID alone, without
			// the difficulty key.
			waveText.text = CacheManager.MultiQuestWaveMasterData[questID.ToString()].Count.ToString();
			RecommendedText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_lv.ToString();
			//推奨の横ボタン
			MRText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].multi_exp.ToString();
			//光推奨
			if (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light < 1)
			{
				// A required light level below 1, such as 0, shows "-"; any other value is shown
				// as its number, e.g. 5 gives "5".
				LightLvText.text = "-";
			}
			else
			{
				LightLvText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light.ToString();
			}

			//ギミック
			//ギミック生成
			if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(questID.ToString()))
			{
				// num picks the next GimmickObj slot, so the quest's gimmick entries go one per
				// slot in enumeration order and must not outnumber GimmickObj.
				int num = 0;
				foreach (var item in CacheManager.MultiQuestGimmickMasterData[questID.ToString()])
				{
					GameObject obj = Instantiate(GimmickIconPre) as GameObject;
					obj.transform.SetParent(GimmickObj[num].transform);
					GameUIManager.Instance.InitRectTransform(obj, Vector3.one);
					GimmickIconController ic = obj.GetComponent<GimmickIconController>();
					ic.ActiveGimmickIcon();
					// GimmickLv and GimmickId are set before the icon's Init is called, so Init
					// runs with this gimmick's values.
					ic.GimmickLv = item.Value.gimmick_lv;
					ic.GimmickId = item.Value.gimmick_id;
					ic.Init();

					num++;
				}
			}

			UIAssetLoadController bossImage = bossIcon[0].GetComponent<UIAssetLoadController>();
			// The path chains three lookups: the quest's boss01_id keys MonsterMasterData, that
			// entry's base_id keys MonsterBaseMasterData, and that entry's id goes through
			// ConvertID between "/Image/icon/Monster/mm" and "_tex".
			bossImage.Load("/Image/icon/Monster/mm" + 
				Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[ CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString() ].id) + "_tex", false, true);

			//dropArrayは0idxがタイプで1idxがIDになっとる
			//0 魂 1 石 2 進化素材 3 ルーン 4 アクセ 5 ランク昇格 6 食材
			int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.MULTIQUEST);
			// Slot 0's icon is loaded from the returned drop type at index 0 and the item ID at
			// index 1.
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[0], dropArray1[0], dropArray1[1]);
			//dropArray==3ならルーンだからクリックイベントつける
			if (dropArray1[0] == 3 || dropArray1[0] == 4 || dropArray1[0] == 9)//3 ルーン 4 アクセ
			{
				// Clicks are ignored while two or more touches are down or Escape is held;
				// AddTo(this) ends the subscription when this component's GameObject is destroyed.
				dropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					// The switch runs at click time on the captured dropArray1: type 3 opens the
					// rune popup and type 4 the accessory popup, both with the item ID, while type
					// 9 opens the event item popup without an ID.
					switch (dropArray1[0])
					{
					case 3:
						RuneExtension.OpenRunePopup(
							BattleLobbyObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform, dropArray1[1]);
						break;
					
					case 4:
						AccessoryExtension.OpenAccePop(
							BattleLobbyObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform, dropArray1[1]);
						break;
						
					case 9:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(
							BattleLobbyObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
						break;
					}
				}).AddTo(this);
			}
			else
			{
				// Any other drop type gets no handler, and turning off the Button component leaves
				// the icon unclickable.
				dropIcon[0].GetComponent<Button>().enabled = false;
			}

			// Slots 1 and 2 repeat slot 0's load, click filter and type switch, each with its own
			// array and icon.
			int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.MULTIQUEST);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[1], dropArray2[0], dropArray2[1]);
			if (dropArray2[0] == 3 || dropArray2[0] == 4 || dropArray2[0] == 9)//3 ルーン 4 アクセ
			{
				dropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropArray2[0])
					{
					case 3:
						RuneExtension.OpenRunePopup(
							BattleLobbyObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform, dropArray2[1]);
						break;
					case 4:
						AccessoryExtension.OpenAccePop(
							BattleLobbyObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform, dropArray2[1]);
						break;
					case 9:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(
							BattleLobbyObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
						break;
					}
				}).AddTo(this);
			}
			else
			{
				dropIcon[1].GetComponent<Button>().enabled = false;
			}

			int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.MULTIQUEST);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[2], dropArray3[0], dropArray3[1]);
			if (dropArray3[0] == 3 || dropArray3[0] == 4 || dropArray3[0] == 9)//3 ルーン 4 アクセ
			{
				dropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropArray3[0])
					{
					case 3:
						RuneExtension.OpenRunePopup(
							BattleLobbyObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform, dropArray3[1]);
						break;
					case 4:
						AccessoryExtension.OpenAccePop(
							BattleLobbyObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform, dropArray3[1]);
						break;
					case 9:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(
							BattleLobbyObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
						break;
					}
				}).AddTo(this);
			}
			else
			{
				dropIcon[2].GetComponent<Button>().enabled = false;
			}

			//レア度チェック
			if (QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.MULTIQUEST))
			{
				DropRareIcon[0].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.MULTIQUEST))
			{
				DropRareIcon[1].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.MULTIQUEST))
			{
				DropRareIcon[2].SetActive(true);
			}


			// A second boss icon is shown only when boss02_id is non-zero, resolved through the
			// same lookup chain as the first; otherwise bossIcon[1] keeps the state it already
			// had.
			if (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id != 0)
			{
				bossIcon[1].gameObject.SetActive(true);
				bossImage = bossIcon[1].GetComponent<UIAssetLoadController>();
				bossImage.Load("/Image/icon/Monster/mm" + 
					Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[ CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString() ].id) + "_tex", false, true);
			}

			//ミッションチェック
			List<int> clearNumList = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(questID);
			// A null list leaves every check hidden; a list such as {1, 0, 1} lights
			// missionCheckObj[0] and missionCheckObj[2]. The list must not be longer than
			// missionCheckObj.
			if (clearNumList != null)
			{
				for (int i = 0; i < clearNumList.Count; i++)
				{
					if (clearNumList[i] == 1)
					{
						missionCheckObj[i].SetActive(true);
					}
				}
			}

			// The callback captures questID and difficultyID, so each entry opens its own quest.
			// Both branches build the quest detail the same way; the popup branch defers it to the
			// popup's callback and passes the quest's stamina cost.
			Singleton<LobbyButtonManager>.Instance.SetButton(this, thisBtn, () => 
				{
					if (!StaminaEmpty(questID, difficultyID))
					{
						BattleLobbyObject.Instance.questDetailDecisionObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(BattleLobbyObject.Instance.QuestDetail);
						BattleLobbyQuestDetailController questDetailController = BattleLobbyObject.Instance.questDetailDecisionObject.GetComponent<BattleLobbyQuestDetailController>();
						questDetailController.InitDecision(questID, difficultyID, GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None, null);
					}
					else
					{
						PhotonSingleton<BattleLobbyManager>.Instance.MakeStaminaEmptyPopup(() => {
							BattleLobbyObject.Instance.questDetailDecisionObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(BattleLobbyObject.Instance.QuestDetail);
							BattleLobbyQuestDetailController questDetailController = BattleLobbyObject.Instance.questDetailDecisionObject.GetComponent<BattleLobbyQuestDetailController>();
							questDetailController.InitDecision(questID, difficultyID, GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None, null);
						}, CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].stamina);
					}
					// isDown is reset right after either branch, which in the popup branch happens
					// before the popup's callback runs.
					Singleton<LobbyButtonManager>.Instance.isDown = false;
				});
		}
		/// <summary>
		/// スタミナが足りているかチェック
		/// </summary>
		/// <returns>The empty.</returns>
		private bool StaminaEmpty(int questID, int rank){

			int questStamina = 0;
			// rank is used as the difficulty key into the master data.
			questStamina = CacheManager.MultiQuestMasterData[rank.ToString()][questID.ToString()].stamina;

			// Returns true when stamina is short: a cost of 10 with 8 stamina gives true, while a
			// cost of 10 with 10 stamina gives false.
			if(Singleton<UserDataController>.Instance.Stamina < questStamina){
				return true;
			}

			return false;
		}
	}
}
