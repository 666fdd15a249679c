/*
 * Fills in one guild raid quest row in the battle lobby list and wires its button to open the
 * quest detail. Init reads the current Photon room properties, user guild raid progress and
 * mission data, and cached master tables. From these it sets the row's texts, icons, lock cover,
 * gimmick icons and clear or complete badge. A click checks, in order, the raid event time, the
 * event time and the user's stamina before creating the quest detail object through
 * BattleLobbyManager. CheckGuildRaidQuestStatus picks the status badge, and StaminaEmpty compares
 * the quest's stamina cost with the user's current stamina.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace BattleLobby
{
    public class BattleLobbyGuildRaidQuestListObjectController : MonoBehaviourCustom
    {
        public Text QuestNameText;
        public Text WaveText;
        public Text StaminaText;
        public Text LightLvText;
        public Text RequiredLvText;
        /// <summary>
        /// Slot 0 always gets the first boss icon; slot 1 is switched on only when the quest has a
        /// second boss.
        /// </summary>
        public RawImage[] BossIconImage = new RawImage[2];
        public GameObject[] MissionIcon = new GameObject[3];
        public GameObject NewIcon;
        public GameObject ClearIcon;
        public GameObject CompleteIcon;
        public Button thisBtn;
        public GameObject LimitCover;
        public Text LimitCoverText;
        private LobbyString lobbyStr = new LobbyString();
        public GameObject NowSelectObj;
        /// <summary>
        /// Parent slots for gimmick icons, filled in enumeration order, so the quest's gimmick
        /// count must not exceed this array's length.
        /// </summary>
        public GameObject[] GimmickObj = new GameObject[4];
        public GameObject GimmickIconPre;

        /// <summary>
        /// Each call adds another click subscription to thisBtn, so it is meant to run once per row
        /// instance.
        /// </summary>
        public void Init(DimensionQuestDataModel data, BattleLobbySelectQuestController controller)
        {
            // ルームに設定されているクエストがこのクエストと同じだったらリストをセレクト状態にする
            if (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) ==  GameDataManager.QuestType.EVENTMULTIQUEST &&
                lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.GuildRaid &&
                lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties) == data.id &&
                lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties) == data.dimension_id){

                NowSelectObj.SetActive(true);

                // Only the alpha changes, to 0.4; the existing RGB is kept so the badges look
                // dimmed on the selected, non-clickable row.
                NewIcon.GetComponent<Image>().color = new Color(NewIcon.GetComponent<Image>().color.r, NewIcon.GetComponent<Image>().color.g,NewIcon.GetComponent<Image>().color.b, 0.4f);
                ClearIcon.GetComponent<Image>().color = new Color(ClearIcon.GetComponent<Image>().color.r, ClearIcon.GetComponent<Image>().color.g, ClearIcon.GetComponent<Image>().color.b, 0.4f);
                CompleteIcon.GetComponent<Image>().color = new Color(CompleteIcon.GetComponent<Image>().color.r, CompleteIcon.GetComponent<Image>().color.g, CompleteIcon.GetComponent<Image>().color.b, 0.4f);
                thisBtn.interactable = false;
            }

            // A non-empty condition string means the quest is locked, and that same string is
            // shown on the cover.
            if(Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(data.dimension_id, data.id) != string.Empty){
                LimitCover.SetActive(true);
                LimitCoverText.text = Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(data.dimension_id, data.id);
            }

            //ギミック取得
            if (CacheManager.DimensionGimmickMasterData.ContainsKey (data.id.ToString())) {
                int count = 0;
                foreach( KeyValuePair<string, DimensionGimmickDataModel> pair  in CacheManager.DimensionGimmickMasterData[data.id.ToString ()] ) {

                    // One prefab instance per gimmick entry, parented under the slot at the same
                    // index and reset to unit scale before level and id are assigned and Init
                    // runs.
                    GameObject obj = GameObject.Instantiate(GimmickIconPre)as GameObject;
                    obj.transform.SetParent( GimmickObj[count].transform );
                    Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                    GimmickIconController gimmickIcon = obj.GetComponent<GimmickIconController>();
                    gimmickIcon.ActiveGimmickIcon();
                    gimmickIcon.GimmickLv = pair.Value.gimmick_lv;
                    gimmickIcon.GimmickId = pair.Value.gimmick_id;
                    gimmickIcon.Init();
                    count++;
                }
            }

            QuestNameText.text = data.name;
            // The wave count is the number of wave entries cached for this quest id, so a quest
            // with three wave records shows "3".
            WaveText.text = CacheManager.DimensionWaveMasterData[data.id.ToString()].Count.ToString();
            StaminaText.text = data.stamina.ToString();
            RequiredLvText.text = data.required_lv.ToString();
            // Any required light below 1 is shown as "-" rather than a number; 0 shows "-", 3
            // shows "3".
            if(data.required_light < 1){
                LightLvText.text = "-";
            }else{
                LightLvText.text = data.required_light.ToString();
            }
            //ボスアイコンセット
            BossIconImage[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
            if (data.boss02_id != 0) {
                BossIconImage[1].gameObject.SetActive(true);
                BossIconImage[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
            }

            // Each entry equal to 1 lights the mission icon at the same index; a null list leaves
            // every icon hidden.
            List<int> missionData = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(data.id);
            if (missionData != null) {
                for (int missionCnt = 0; missionCnt < missionData.Count; missionCnt++) {
                    if (missionData[missionCnt] == 1) {
                        MissionIcon[missionCnt].SetActive(true);
                    }
                }
            }

            // ステータス設定
            GameObject statusIcon = CheckGuildRaidQuestStatus(data.dimension_id, data.id);
            if (statusIcon != null) statusIcon.SetActive(true);

            // ボタン押下
            thisBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
               
                // Both time checks come before the stamina check, so an ended event always shows
                // the end popup, even when stamina is short.
                if(!EventTimeManager.CheckRaidEventTime ( data.dimension_id, GameDataManager.EventType.GuildRaid) ) {
                    PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup(() =>{});
                } else if(!EventTimeManager.CheckEventTime( data.dimension_id, GameDataManager.EventType.GuildRaid) ) {
                    PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup(() =>{});
                }else if (!StaminaEmpty(data, GameDataManager.EventType.GuildRaid)) {
                    Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
                    BattleLobbyQuestDetailController decision = Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject.GetComponent<BattleLobbyQuestDetailController>();
                    decision.InitDecision(data.id, data.dimension_id, GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.GuildRaid, controller);
                }
                else {
                    // When stamina is short, the same detail is opened only from the popup's
                    // callback, and the popup is given the stamina cost read from the dimension
                    // quest master data.
                    PhotonSingleton<BattleLobbyManager>.Instance.MakeStaminaEmptyPopup(() => {
                        Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
                        BattleLobbyQuestDetailController decision = Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject.GetComponent<BattleLobbyQuestDetailController>();
                        decision.InitDecision(data.id, data.dimension_id, GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.GuildRaid, controller);
                    }, CacheManager.DimensionQuestMasterData[data.dimension_id.ToString()][data.id.ToString()].stamina);
                 }
            }).AddTo(this);

        }

        /// <summary>
        /// Returns the badge to activate for status 1 (clear) or 2 (complete); status 0, any other
        /// status, or no progress record returns null, so no badge is turned on.
        /// </summary>
        private GameObject CheckGuildRaidQuestStatus(int id, int difficulty){

            if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData.ContainsKey(id) &&
                Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData[id].ContainsKey(difficulty)) {

                switch (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData[id][difficulty].status) {
                case 0: //NEWのみ表示
                    return null;
                case 1: //CLEAR表示
                    return ClearIcon;
                case 2: //COMPLETE表示
                    return CompleteIcon;
                default:
                    return null;
                }
            }
            return null;
        }

        private bool StaminaEmpty(DimensionQuestDataModel data, GameDataManager.EventType eventType)
        {
            int requiredStamina = 0;
            requiredStamina = data.stamina;

            // Strict comparison: with a cost of 10, stamina 9 counts as empty and stamina 10 does
            // not.
            if (Singleton<UserDataController>.Instance.Stamina < requiredStamina)
            {
                return true;
            }
            return false;
        }
    }
}
