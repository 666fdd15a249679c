/*
 * Drives one member slot of the battle lobby. MyType picks the kind of slot: a human player's
 * slot, or a helper (NPC) slot filled from Photon custom properties. Init stores the player and
 * type and clears IsInit. A UniRx per-frame loop started in Awake then calls SetUI once, and on
 * every frame before the battle starts it also refreshes button visibility, chat-dependent
 * interactability and the ready icon. SetUI loads icons, rebuilds the unit and its equipment from
 * the properties or the local roster, and shows a synthesis value with two percentage texts. The
 * four slot buttons share LobbyButtonManager.isDown so that their clicks do not overlap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using ExitGames.Client.Photon;

namespace BattleLobby
{
    /// <summary>
    /// One instance per slot. It shows nothing until Init has given it a player, because the Update
    /// loop returns early while MyPlayer is null.
    /// </summary>
    public class BattleLobbyUserInfoController : MonoBehaviour
    {
        /// <summary>画像</summary>
        public UIAssetLoadController UserIcon;
        /// <summary>ジョブ</summary>
        public UIAssetLoadController JobIcon;
        /// <summary>ユニットアイコン</summary>
        public UIAssetLoadController UnitIcon;

        public RawImage UserIconRawImage;
        public Text UserNameText;
        public Text MRText;
        public Text MR;
        public Text UnitLvText;
        public Text UnitHpText;
        public Text UnitAtkText;
        public Text UnitAgiText;
        public Button UserProfileBtn;
        public Button InvitationBtn;
        public Button AddNPCBtn;
        public Button UnitDetailBtn;

        /// <summary>
        /// Level row; SetUI hides it in every branch.
        /// </summary>
        public GameObject UnitLvObj;
        /// <summary>
        /// Assigned in the inspector; none of the methods here toggle it.
        /// </summary>
        public GameObject MasterIcon;
        /// <summary>
        /// Shown by ClearUI on an empty helper slot.
        /// </summary>
        public GameObject PreparationIcon;
        /// <summary>
        /// Driven by ManagementRaady for player slots and forced on by SetUI for helper slots that
        /// hold a unit.
        /// </summary>
        public GameObject ReadyIcon;

        /// <summary>
        /// Slot number set from outside. ManagementRaady shows no ready state when it is 0.
        /// </summary>
        public int MyNumber;
        public Text SynthesisValueText;
        public Text SynthesisAddDmgText;
        public Text SynthesisMinusDmgText;
        public Text SynthesisAddText;        //吹き出し
        /// <summary>
        /// Balloon holding SynthesisAddText; it is visible only while the bonus is nonzero.
        /// </summary>
        public GameObject BonusBalloon;
        public Text AwakeLvText;
        public GameObject AwakeIcon01;
        public GameObject AwakeIcon02;
        public Text SynthesisNoValueText;
        public Text SynthesisNoAddDmgText;
        public Text SynthesisNoMinusDmgText;
        /// <summary>
        /// Shown when the total synthesis value reaches the nonzero required_light of the current
        /// synthesis data.
        /// </summary>
        public GameObject SynthesisExceedIcon;
        public Text UnitDetailBtnText;

        /// <summary>初期化済みか？</summary>
        private bool IsInit = false;
        /// <summary>自分の持っているプレイヤー</summary>
        public PhotonPlayer MyPlayer { get; private set; }
        /// <summary>自分の持っているタイプ</summary>
        public PartyType MyType = PartyType.None;

        /// <summary>
        /// Read once in Awake. The Update loop does nothing while it is null.
        /// </summary>
        private Config config;
        /// <summary>
        /// Cache of the IDs last loaded into the icons. SetUI compares the new values against it to
        /// skip reloads. All start at 0.
        /// </summary>
        private int nowJobID = 0;
        private int nowUnitID = 0;
        private int nowIconID = 0;
        /// <summary>
        /// Paired with nowIconID so that a new player with the same icon ID still triggers a
        /// download.
        /// </summary>
        private int nowPlayerID = 0;
        private int nowSkinID = 0;
        /// <summary>
        /// Reads the lobby values out of Photon custom property tables. Every lookup in SetUI goes
        /// through it.
        /// </summary>
        private LobbyString lobbyStr = new LobbyString();

        private void Awake()
        {
            // Cached before the subscription so the per-frame null check below is cheap.
            config = Config.Instance;

            // Runs every frame until the object is destroyed, but only while BattleLobbyManager
            // reports that the battle has not started. After that the slot stops refreshing.
            this.UpdateAsObservable()
                .TakeUntilDestroy(this)
                .Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.IsBattleStart)
                .Subscribe(_ =>
                {
                    if (config == null) return;


                    // Checked every frame, so a client that is not master never sees the invite or
                    // add-helper buttons even if SetUI just turned them on.
                    if (!PhotonNetwork.isMasterClient)
                    {
                        InvitationBtn.gameObject.SetActive(false);
                        AddNPCBtn.gameObject.SetActive(false);
                    }

                    // Only the local player's own slot hides the profile button. Its unit button
                    // reads "変更" (change), and every other slot reads "詳細" (details).
                    if (MyPlayer != null && MyPlayer.ID == PhotonNetwork.player.ID)
                    {
                        UserProfileBtn.gameObject.SetActive(false);
                        UnitDetailBtnText.text = "変更";
                    }
                    else
                    {
                        UnitDetailBtnText.text = "詳細";
                    }

                    // The chat flag from the server config enables or disables both the invite and
                    // profile buttons together. Their click handlers check the flag again.
                    if (!Config.Instance.serverConfig.chatFlg)
                    {
                        InvitationBtn.interactable = false;
                        UserProfileBtn.interactable = false;
                    }
                    else
                    {
                        InvitationBtn.interactable = true;
                        UserProfileBtn.interactable = true;
                    }

                    // Everything above applies even to a slot without a player. SetUI and the
                    // ready check below need MyPlayer.
                    if (MyPlayer == null)
                    {
                        return;
                    }

                    // SetUI sets IsInit when it finishes, so the full rebuild runs once per Init.
                    // If SetUI returns before setting it, the rebuild is tried again on the next
                    // frame.
                    if (!IsInit)
                    {
                        SetUI();
                    }

                    // Runs on every frame, so the ready icon follows the property as soon as it
                    // changes.
                    ManagementRaady();
                }).AddTo(this);

            // Subscribed once in Awake. The button subscriptions end with the object through
            // AddTo.
            BtnInit();
        }

        private void BtnInit()
        {
            // Each button uses the same pattern. A click is dropped while another button holds
            // isDown, while two or more touches are down, or while Escape is held. First ends the
            // sequence at the first accepted click, and Repeat subscribes again, so the handler
            // runs once per accepted click.
            UserProfileBtn.OnClickAsObservable()
                .Where(x => !LobbyButtonManager.Instance.isDown &&
                            Input.touchCount < 2 &&
                            !Input.GetKey(KeyCode.Escape))
                .First()
                .Repeat()
                .Subscribe(_ =>
                {
                    // When chat is off the click is ignored before isDown is touched.
                    if (!Config.Instance.serverConfig.chatFlg) return;

                    //二重クリック対策
                    LobbyButtonManager.Instance.isDown = true;
                    // Only player slots open a profile. Viewing another player uses
                    // PROFIEL_TYPE.MULTI when the local client is master and NORMAL otherwise.
                    // Viewing one's own slot uses NORMAL.
                    if (MyPlayer != null && MyType == PartyType.None)
                    {
                        if (MyPlayer.ID != PhotonNetwork.player.ID)
                        {
                            if (PhotonNetwork.isMasterClient)
                            {
                                GameChatManager.Instance.ctrlUserDetail.GetUserDetail(lobbyStr.GetPlayerUserID(MyPlayer.customProperties), PROFIEL_TYPE.MULTI);
                            }
                            else
                            {
                                GameChatManager.Instance.ctrlUserDetail.GetUserDetail(lobbyStr.GetPlayerUserID(MyPlayer.customProperties), PROFIEL_TYPE.NORMAL);
                            }
                        }
                        else
                        {
                            GameChatManager.Instance.ctrlUserDetail.GetUserDetail(lobbyStr.GetPlayerUserID(MyPlayer.customProperties), PROFIEL_TYPE.NORMAL);
                        }
                    }
                    // Cleared straight after the request, so isDown only blocks the other buttons
                    // for the duration of this handler.
                    LobbyButtonManager.Instance.isDown = false;
                }).AddTo(this);

            // On slots whose MyType is not None, this opens the unit list when the slot's player
            // is the local player, or a read-only detail view for anyone else.
            UnitDetailBtn.OnClickAsObservable()
                .Where(x => !LobbyButtonManager.Instance.isDown &&
                            Input.touchCount < 2 &&
                            !Input.GetKey(KeyCode.Escape))
                .First()
                .Repeat()
                .Subscribe(_ =>
            {
                //二重クリック対策
                LobbyButtonManager.Instance.isDown = true;
                if (MyPlayer != null && MyType != PartyType.None)
                {

                    if (MyPlayer != null && MyPlayer.ID == PhotonNetwork.player.ID)
                    {
                        // Once the local player is ready, CheckPlayerReady returns true and the
                        // list is not opened. isDown is cleared before leaving.
                        if (lobbyStr.CheckPlayerReady())
                        {
                            LobbyButtonManager.Instance.isDown = false;
                            return;
                        }
                        // isDown is not cleared on this path, unlike the other branch, so it stays
                        // set until code outside this handler clears it.
                        PhotonSingleton<BattleLobbyManager>.Instance.MakeUnitList(MyType);
                    }
                    else
                    {
                        // The manager receives both the player and the slot type, so the detail
                        // shows the entry this slot represents.
                        PhotonSingleton<BattleLobbyManager>.Instance.MakeUnitDetail(MyPlayer, MyType);
                        LobbyButtonManager.Instance.isDown = false;
                    }
                }
            }).AddTo(this);

            // Unlike the profile and unit buttons, this filter lets the master client through even
            // while isDown is set or several touches are down. The chat flag is still required in
            // the handler.
            InvitationBtn.OnClickAsObservable()
                .Where(x => PhotonNetwork.isMasterClient ||
                            (!LobbyButtonManager.Instance.isDown &&
                            Input.touchCount < 2 &&
                            !Input.GetKey(KeyCode.Escape)))
                .First()
                .Repeat()
                .Subscribe(_ =>
            {
                if (!Config.Instance.serverConfig.chatFlg) return;

                //二重クリック対策
                LobbyButtonManager.Instance.isDown = true;
                // The lobby controller may be missing; the click then only toggles isDown.
                if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController != null)
                {
                    PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.MakeInvitePopup();    //招待画面
                }
                LobbyButtonManager.Instance.isDown = false;
            }).AddTo(this);

            // Has the same master-client bypass as the invite button.
            AddNPCBtn.OnClickAsObservable()
                .Where(x => PhotonNetwork.isMasterClient ||
                            (!LobbyButtonManager.Instance.isDown &&
                            Input.touchCount < 2 &&
                            !Input.GetKey(KeyCode.Escape)))
                .First()
                .Repeat()
                .Subscribe(_ =>
            {
                //二重クリック対策
                LobbyButtonManager.Instance.isDown = true;
                // Calls MakeUnitList with this slot's type and true as the second argument. This
                // is the only call here that passes it.
                if (MyPlayer != null && MyType != PartyType.None)
                {
                    PhotonSingleton<BattleLobbyManager>.Instance.MakeUnitList(MyType, true);
                }
                LobbyButtonManager.Instance.isDown = false;
            }).AddTo(this);
        }

        /// <summary>
        /// Only player slots with a nonzero MyNumber show a ready state. It is read from the
        /// player's ready property, where the string "1" turns the icon on and any other value
        /// turns it off.
        /// </summary>
        private void ManagementRaady()
        {
            if (MyType != PartyType.None || MyNumber == 0) return;
            if (lobbyStr.GetPlayerReady(MyPlayer.customProperties) == "1")
            {
                ReadyIcon.SetActive(true);
            }
            else
            {
                ReadyIcon.SetActive(false);
            }
        }

        /// <summary>
        /// Clearing IsInit makes the next Update frame call SetUI, so the caller does not call it
        /// directly. For helper slots the type selects which NPC entry of the properties is read.
        /// </summary>
        public void Init(PhotonPlayer player,PartyType pType)
        {
            MyPlayer = player;
            MyType = pType;
            IsInit = false;
        }

        /// <summary>
        /// This builds the slot from Photon custom properties. Player slots (MyType None) read the
        /// player's own properties. Helper slots read the NPC entry for MyType. The user icon
        /// downloads again only when the icon ID or player differs from the one cached in the
        /// now* fields, while unit and job icons are reloaded on every call.
        /// </summary>
        public void SetUI()
        {
            // The loaded icon objects are destroyed at the start, so the cached unit and job IDs
            // are reset to make the icons load again below.
            UserIcon.DestroyAssetLoadParentObj();
            UnitIcon.DestroyAssetLoadParentObj();
            JobIcon.DestroyAssetLoadParentObj();
            nowUnitID = -1;
            nowJobID = -1;
            // Player slot: the name, rank, icon and unit all come from MyPlayer's own properties.
            if (MyType == PartyType.None)
            {
                // The profile button is shown for other players only. The Update loop also hides
                // it for the local player every frame.
                if (!MyPlayer.isLocal)
                {
                    UserProfileBtn.gameObject.SetActive(true);
                }
                UserIcon.gameObject.SetActive(true);
                InvitationBtn.gameObject.SetActive(false);
                AddNPCBtn.gameObject.SetActive(false);
                UnitIcon.gameObject.SetActive(true);
                UnitDetailBtn.gameObject.SetActive(true);
                JobIcon.gameObject.SetActive(true);
                UnitLvObj.SetActive(false);

                UserNameText.text = MyPlayer.name;
                // The multi rank goes into MRText. The MR label field is not written here.
                MRText.text = lobbyStr.GetPlayerMultiRank(MyPlayer.customProperties).ToString();

                int iconID = lobbyStr.GetPlayerIconID(MyPlayer.customProperties);
                if (iconID != nowIconID ||
                    nowPlayerID != MyPlayer.ID)
                {
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(UserIconRawImage, (int)AssetIconLoader.ASSET_TYPE.EVENT_PROFILE_ICON, iconID);
                }
                nowIconID = iconID;
                nowPlayerID = MyPlayer.ID;

                UnitLvText.text = lobbyStr.GetPlayerUnitLevel(MyPlayer.customProperties).ToString();

                // The unit and skin IDs select the icon asset. nowUnitID was set to -1 above, so
                // the icon reloads here while the stored values are kept for comparison.
                int unitID = (int)lobbyStr.GetPlayerLeaderUnit(MyPlayer.customProperties);
                int skinID = lobbyStr.GetPlayerUnitSkinID(MyPlayer.customProperties);
                UnitAssetPath unitAssetPath = new UnitAssetPath(unitID, skinID);
                if (nowUnitID != unitID ||
                    nowSkinID != skinID)
                {
                    UnitIcon.Load(GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(unitAssetPath));
                }
                nowUnitID = unitID;
                nowSkinID = skinID;

                // The unit master data is keyed by the unit ID as a string, so the leader unit ID
                // must exist there for the job icon to load.
                int jobID = CacheManager.UnitMasterData[unitID.ToString()].job_id;

                if (nowJobID != jobID)
                {
                    // The job ID is zero-padded to four digits. For example, job 7 gives
                    // "/Image/icon/job_mini/jo0007_mini_tex".
                    JobIcon.Load("/Image/icon/job_mini/jo" + string.Format("{0:D4}", jobID) + "_mini_tex");
                }
                nowJobID = jobID;

                // The command index property is a comma list turned into ints: "4,0,12" gives [4,
                // 0, 12]. The rank property splits on ':' and stays as strings. Only the rebuilt
                // unit for another player uses either list.
                string[] commandIndexList = lobbyStr.GetPlayerUnitCommandIndexList(MyPlayer.customProperties).Split(',');
                List<int> commandIndex = new List<int>();

                foreach(string index in commandIndexList)
                {
                    commandIndex.Add(index.ToInt32());
                }

                string[] commandRankList = lobbyStr.GetPlayerUnitCommandRanks(MyPlayer.customProperties).Split(':');
                List<string> commandRank = new List<string>();

                foreach (string rank in commandRankList)
                {
                    commandRank.Add(rank);
                }

                // point is the unit's synthesis value, enchantUp the bonus shown in the balloon,
                // and synAdd the element bonus added on top of point. All three stay 0 unless set
                // below.
                UserUnitData myUnit;
                // The slots match what the properties can describe: two accessories, one main
                // weapon and two sub weapons. Slots with no item stay null.
                UserAccessoryData[] acceData = new UserAccessoryData[2];
                UserWeaponData[] mainWeaponData = new UserWeaponData[1];
                UserWeaponData[] subWeaponData = new UserWeaponData[2];
                int point = 0;
                int enchantUp = 0;
                int synAdd = 0;

                // The local player's unit is in the local roster, keyed by the unique ID published
                // in the properties. Its points come from that unit and the synthesis settings,
                // without equipment arrays.
                if (MyPlayer.isLocal)
                {
                    myUnit = Singleton<GameDataManager>.Instance.userUnitData.Data[lobbyStr.GetPlayerUnitUniqueID(MyPlayer.customProperties)];
                    point = myUnit.GetPoint(BattleLobbyDataManager.Instance.GetSynthesisData().quest_type, BattleLobbyDataManager.Instance.GetSynthesisData().event_type, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_2, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_3);
                    enchantUp = myUnit.GetEnchantUpPoint(BattleLobbyDataManager.Instance.GetSynthesisData().quest_type, BattleLobbyDataManager.Instance.GetSynthesisData().event_type, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_2, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_3);
                }
                else
                {
                    // Another player's unit is not in the local roster. A stand-alone unit is
                    // built from the published ID, level, limit-over count, exp, command lists,
                    // exp-light level and awakening.
                    myUnit = UserUnitData.SetNotUserUnit(
                                                            lobbyStr.GetPlayerLeaderUnit(MyPlayer.customProperties),
                                                            lobbyStr.GetPlayerUnitLevel(MyPlayer.customProperties),
                                                            lobbyStr.GetPlayerUnitLimitOverNum(MyPlayer.customProperties),
                                                            lobbyStr.GetPlayerUnitExp(MyPlayer.customProperties),
                                                            commandIndex,
                                                            commandRank,
                                                            lobbyStr.GetPlayerUnitExpLightLv(MyPlayer.customProperties),
                                                            lobbyStr.GetPlayerUnitAwakening(MyPlayer.customProperties),
                                                            0
                                                        );
                    // An accessory unique ID of 0 means that slot is empty, and the array entry
                    // stays null.
                    if (lobbyStr.GetPlayerAcceUniqueID(MyPlayer.customProperties) != 0)
                    {
                        acceData[0] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(lobbyStr.GetPlayerAcceID(MyPlayer.customProperties), lobbyStr.GetPlayerAcceRank(MyPlayer.customProperties));
                    }
                    if (lobbyStr.GetPlayerAcceUniqueID_2(MyPlayer.customProperties) != 0)
                    {
                        acceData[1] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(lobbyStr.GetPlayerAcceID_2(MyPlayer.customProperties), lobbyStr.GetPlayerAcceRank_2(MyPlayer.customProperties));
                    }
                    // The weapon ID, level and awakening properties are parallel comma lists read
                    // by the same index, so the level and awakening lists need at least as many
                    // entries as the ID list. IDs of 0 are skipped and indexes past the array size
                    // are ignored. For example, "31,45" fills only mainWeaponData[0], with weapon
                    // 31.
                    for (int i = 0; i < lobbyStr.GetPlayerUnitMainWeaponID(MyPlayer.customProperties).Split(',').Length; i++)
                    {
                        if (lobbyStr.GetPlayerUnitMainWeaponID(MyPlayer.customProperties).Split(',')[i].ToInt32() != 0)
                        {
                            if (i < mainWeaponData.Length)
                            {
                                mainWeaponData[i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData(lobbyStr.GetPlayerUnitMainWeaponID(MyPlayer.customProperties).Split(',')[i].ToInt32(), lobbyStr.GetPlayerUnitMainWeaponLevel(MyPlayer.customProperties).Split(',')[i].ToInt32(), lobbyStr.GetPlayerUnitMainWeaponAwakening(MyPlayer.customProperties).Split(',')[i].ToInt32());
                            }
                        }
                    }
                    // Sub weapons are walked the same way and fill at most two entries.
                    for (int i = 0; i < lobbyStr.GetPlayerUnitSubWeaponID(MyPlayer.customProperties).Split(',').Length; i++)
                    {
                        if (lobbyStr.GetPlayerUnitSubWeaponID(MyPlayer.customProperties).Split(',')[i].ToInt32() != 0)
                        {
                            if (i < subWeaponData.Length)
                            {
                                subWeaponData[i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData(lobbyStr.GetPlayerUnitSubWeaponID(MyPlayer.customProperties).Split(',')[i].ToInt32(), lobbyStr.GetPlayerUnitSubWeaponLevel(MyPlayer.customProperties).Split(',')[i].ToInt32(), lobbyStr.GetPlayerUnitSubWeaponAwakening(MyPlayer.customProperties).Split(',')[i].ToInt32());
                            }
                        }
                    }
                    // For a rebuilt unit the equipment arrays are passed in explicitly, along with
                    // the same synthesis settings as the local case.
                    point = myUnit.GetPoint(acceData, mainWeaponData, subWeaponData, BattleLobbyDataManager.Instance.GetSynthesisData().quest_type, BattleLobbyDataManager.Instance.GetSynthesisData().event_type, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_2, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_3);
                    enchantUp = myUnit.GetEnchantUpPoint(acceData, mainWeaponData, subWeaponData, BattleLobbyDataManager.Instance.GetSynthesisData().quest_type, BattleLobbyDataManager.Instance.GetSynthesisData().event_type, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_2, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_3);
                }

                // When the synthesis data lists the unit's element, bonus_value is added to
                // enchantUp and, through synAdd, to the shown total. For example, with point 120
                // and bonus 30 the value text shows 150 and the balloon gains 30.
                if (BattleLobbyDataManager.Instance.GetSynthesisData().element_ids != null && BattleLobbyDataManager.Instance.GetSynthesisData().element_ids.Contains(myUnit.unitDM.use_element))
                {
                    enchantUp += BattleLobbyDataManager.Instance.GetSynthesisData().bonus_value;
                    synAdd = BattleLobbyDataManager.Instance.GetSynthesisData().bonus_value;
                }

                // The synthesis texts are optional. When SynthesisValueText is assigned,
                // SynthesisNoValueText must be assigned too, and the damage texts below follow the
                // same pairing.
                if (SynthesisValueText != null)
                {
                    SynthesisValueText.gameObject.SetActive(true);
                    SynthesisNoValueText.gameObject.SetActive(false);
                    SynthesisValueText.text = (point + synAdd).ToString();
                }

                if (SynthesisAddText != null)
                {
                    // A zero bonus hides the balloon. Otherwise the sign is written separately
                    // from the magnitude, so 25 shows "(+25)" and -10 shows "(-10)".
                    if (enchantUp == 0)
                    {
                        SynthesisAddText.text = string.Empty;
                        BonusBalloon.SetActive(false);
                    }
                    else
                    {
                        string sign = enchantUp >= 0 ? "+" : "-";
                        SynthesisAddText.text = "(" + sign + Mathf.Abs(enchantUp).ToString() + ")";
                        BonusBalloon.SetActive(true);
                    }
                }

                if (SynthesisAddDmgText != null &&
                    SynthesisMinusDmgText != null)
                {
                    SynthesisAddDmgText.gameObject.SetActive(true);
                    SynthesisNoAddDmgText.gameObject.SetActive(false);
                    SynthesisMinusDmgText.gameObject.SetActive(true);
                    SynthesisNoMinusDmgText.gameObject.SetActive(false);

                    // The percentages appear only when required_light is nonzero and the total
                    // reaches it. GetBuff receives the amount by which the total exceeds
                    // minnimum_light, so a total of 150 with minnimum_light 100 passes 50. It also
                    // receives ComprehensiveExtensions.Pow of the curve coefficient and
                    // minnimum_light.
                    if (BattleLobbyDataManager.Instance.GetSynthesisData().required_light <= point + synAdd &&
                        BattleLobbyDataManager.Instance.GetSynthesisData().required_light != 0)
                    {
                        float[] buffArr = ComprehensiveExtensions.GetBuff(point + synAdd - BattleLobbyDataManager.Instance.GetSynthesisData().minnimum_light, BattleLobbyDataManager.Instance.GetSynthesisData().light_base_coefficient, BattleLobbyDataManager.Instance.GetSynthesisData().light_atk_enchant_value, BattleLobbyDataManager.Instance.GetSynthesisData().light_def_enchant_value
                                                        , ComprehensiveExtensions.Pow(BattleLobbyDataManager.Instance.GetSynthesisData().light_curve_coefficient, BattleLobbyDataManager.Instance.GetSynthesisData().minnimum_light));

                        // Entry 0 of the buff array feeds the attack text and entry 1 the defence
                        // text. Both pass through ToRoundDownF(1) before display.
                        float atkF = buffArr[0].ToRoundDownF(1);
                        float defF = buffArr[1].ToRoundDownF(1);

                        // Positive values get a '+' prefix and negative values already carry their
                        // '-'. Exactly zero shows "-%", the same text as when the threshold is not
                        // met.
                        if (atkF > 0)
                        {
                            SynthesisAddDmgText.text = "+" + atkF.ToString() + "%";
                        }
                        else if (atkF < 0)
                        {
                            SynthesisAddDmgText.text = atkF.ToString() + "%";
                        }
                        else
                        {
                            SynthesisAddDmgText.text = "-%";
                        }

                        if (defF > 0)
                        {
                            SynthesisMinusDmgText.text = "+" + defF.ToString() + "%";
                        }
                        else if (defF < 0)
                        {
                            SynthesisMinusDmgText.text = defF.ToString() + "%";
                        }
                        else
                        {
                            SynthesisMinusDmgText.text = "-%";
                        }
                    }
                    else
                    {
                        // The texts stay visible and show "-%" rather than being swapped for the
                        // No* texts.
                        SynthesisAddDmgText.text = "-%";
                        SynthesisMinusDmgText.text = "-%";
                    }
                }
                // An awake value of 0 hides both icons. A super-awakened unit
                // (super_awakening_flag 1) shows only the second icon, with no level. Any other
                // awakening shows the first icon with the level number.
                if (AwakeLvText != null)
                {
                    if (myUnit.awake == 0)
                    {
                        AwakeIcon01.SetActive(false);
                        AwakeIcon02.SetActive(false);
                    }
                    else if (myUnit.AwakeDM.super_awakening_flag == 1)
                    {
                        AwakeIcon01.SetActive(false);
                        AwakeIcon02.SetActive(true);
                    }
                    else
                    {
                        AwakeIcon01.SetActive(true);
                        AwakeIcon02.SetActive(false);
                        AwakeLvText.text = myUnit.awake.ToString();
                    }
                }
                // Uses the same threshold test as the damage percentages, so the icon and the
                // percentages appear together.
                if (SynthesisExceedIcon != null)
                {
                    if (BattleLobbyDataManager.Instance.GetSynthesisData().required_light <= point + synAdd &&
                        BattleLobbyDataManager.Instance.GetSynthesisData().required_light != 0)
                    {
                        SynthesisExceedIcon.SetActive(true);
                    }
                    else
                    {
                        SynthesisExceedIcon.SetActive(false);
                    }
                }
            }
            else
            {
                // Helper slot: there is no user profile or icon. The master client sees the invite
                // button, and on other clients the Update loop keeps it hidden.
                UserProfileBtn.gameObject.SetActive(false);
                UserIcon.gameObject.SetActive(false);

                if (PhotonNetwork.isMasterClient)
                {
                    InvitationBtn.gameObject.SetActive(true);
                }
                // The slot counts as empty when MyPlayer's properties hold no NPC unit for this
                // type. Every helper slot is also treated as empty in a room whose event type is
                // GuildRaid.
                if (lobbyStr.GetPlayerNPCUnitID(MyPlayer.customProperties, MyType) == 0 ||
                    (PhotonNetwork.inRoom &&
                     PhotonNetwork.room != null &&
                     lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.GuildRaid))
                {
                    UnitIcon.gameObject.SetActive(false);
                    UnitDetailBtn.gameObject.SetActive(false);
                    ClearUI();
                    // IsInit is set before the early return, so the Update loop does not rebuild
                    // the empty slot every frame.
                    IsInit = true;
                    if(PhotonNetwork.isMasterClient)
                    {
                        // Add-helper buttons open up in order. The master always sees NPC_A's
                        // button, and each later type's button only when the type just before it
                        // (MyType - 1) already has a unit. With NPC_A empty, only NPC_A offers the
                        // button.
                        if(MyType == PartyType.NPC_A)
                        {
                            AddNPCBtn.gameObject.SetActive(true);
                        }
                        else if(lobbyStr.GetPlayerNPCUnitID(MyPlayer.customProperties, MyType - 1) != 0)
                        {
                            AddNPCBtn.gameObject.SetActive(true);
                        }
                        else
                        {
                            AddNPCBtn.gameObject.SetActive(false);
                        }
                    }

                    UnitLvObj.SetActive(false);

                    // These writes are not null-checked, so the synthesis text fields must be
                    // assigned on helper slots. The No* texts take their place on screen.
                    SynthesisValueText.text = "-";
                    SynthesisAddDmgText.text = "-";
                    SynthesisMinusDmgText.text = "-";

                    SynthesisValueText.gameObject.SetActive(false);
                    SynthesisNoValueText.gameObject.SetActive(true);
                    SynthesisAddDmgText.gameObject.SetActive(false);
                    SynthesisNoAddDmgText.gameObject.SetActive(true);
                    SynthesisMinusDmgText.gameObject.SetActive(false);
                    SynthesisNoMinusDmgText.gameObject.SetActive(true);

                    SynthesisAddText.text = string.Empty;
                    BonusBalloon.SetActive(false);

                    return;
                }

                UnitIcon.gameObject.SetActive(true);
                UnitDetailBtn.gameObject.SetActive(true);
                UnitLvObj.SetActive(false);
                AddNPCBtn.gameObject.SetActive(false);

                // A helper has no player name or multi rank. Its level comes from the NPC entry
                // for this type.
                UserNameText.text = "NPC";
                UnitLvText.text = lobbyStr.GetPlayerNPCUnitLevel(MyPlayer.customProperties, MyType).ToString();
                MRText.text = "-";
                // Clears the user icon texture directly, since no icon download runs for helpers.
                UserIcon.GetComponent<RawImage>().texture = null;

                // The unit and skin come from the master client's properties, not MyPlayer's.
                // Without a master client the defaults, unit 1 and skin 0, are used.
                int unitID = 1;
                int skinID = 0;
                if (PhotonNetwork.masterClient != null)
                {
                    unitID = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, MyType);
                    skinID = lobbyStr.GetPlayerNPCSkinID(PhotonNetwork.masterClient.customProperties, MyType);
                }
                // A zero unit ID returns before IsInit is set. The Update loop then calls SetUI
                // again each frame until the master's properties provide a unit.
                if (unitID == 0)
                {
                    return;
                }
                UnitAssetPath unitAssetPath = new UnitAssetPath(unitID, skinID);

                if (nowUnitID != unitID ||
                    nowSkinID != skinID)
                {
                    UnitIcon.Load(GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(unitAssetPath));
                }
                nowUnitID = unitID;
                nowSkinID = skinID;

                // The job is looked up for the master's unit ID, so that ID must exist in the unit
                // master data.
                int jobID = CacheManager.UnitMasterData[unitID.ToString()].job_id;

                if (nowJobID != jobID)
                {
                    JobIcon.Load("/Image/icon/job_mini/jo" + string.Format("{0:D4}", jobID) + "_mini_tex");
                }
                nowJobID = jobID;
                // A helper slot that holds a unit always shows as ready, independent of
                // ManagementRaady.
                ReadyIcon.SetActive(true);

                // The command lists are parsed as in the player branch. Only non-master clients
                // use them, when rebuilding the unit.
                string[] commandIndexList = lobbyStr.GetPlayerNPCCommandIndexList(MyPlayer.customProperties, MyType).Split(',');
                List<int> commandIndex = new List<int>();

                foreach (string index in commandIndexList)
                {
                    commandIndex.Add(index.ToInt32());
                }

                string[] commandRankList = lobbyStr.GetPlayerNPCCommandRanks(MyPlayer.customProperties, MyType).Split(':');
                List<string> commandRank = new List<string>();

                foreach (string rank in commandRankList)
                {
                    commandRank.Add(rank);
                }

                UserUnitData myUnit;
                UserAccessoryData[] acceData = new UserAccessoryData[2];
                UserWeaponData[] mainWeaponData = new UserWeaponData[1];
                UserWeaponData[] subWeaponData = new UserWeaponData[2];
                int point = 0;
                int enchantUp = 0;
                int synAdd = 0;
                // On the master client the helper is a unit from the master's own roster, keyed by
                // the NPC unique ID for this type. Other clients rebuild it from the NPC
                // properties the same way as for a remote player.
                if (PhotonNetwork.isMasterClient)
                {
                    myUnit = Singleton<GameDataManager>.Instance.userUnitData.Data[lobbyStr.GetPlayerNPCUnitUniqueID(MyPlayer.customProperties, MyType)];
                    point = myUnit.GetPoint(BattleLobbyDataManager.Instance.GetSynthesisData().quest_type, BattleLobbyDataManager.Instance.GetSynthesisData().event_type, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_2, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_3);
                    enchantUp = myUnit.GetEnchantUpPoint(BattleLobbyDataManager.Instance.GetSynthesisData().quest_type, BattleLobbyDataManager.Instance.GetSynthesisData().event_type, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_2, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_3);
                }
                else
                {
                    myUnit = UserUnitData.SetNotUserUnit(
                                                        lobbyStr.GetPlayerNPCUnitID(MyPlayer.customProperties, MyType),
                                                        lobbyStr.GetPlayerNPCUnitLevel(MyPlayer.customProperties, MyType),
                                                        lobbyStr.GetPlayerNPCUnitLimitOverNum(MyPlayer.customProperties, MyType),
                                                        lobbyStr.GetPlayerNPCUnitExp(MyPlayer.customProperties, MyType),
                                                        commandIndex,
                                                        commandRank,
                                                        lobbyStr.GetPlayerNPCExpLightLv(MyPlayer.customProperties, MyType),
                                                        lobbyStr.GetPlayerNPCAwakening(MyPlayer.customProperties, MyType),
                                                        0
                                                        );
                    // A unique ID of 0 leaves the accessory slot null, as in the player branch.
                    if (lobbyStr.GetPlayerNPCAcceUniqueID(MyPlayer.customProperties, MyType) != 0)
                    {
                        acceData[0] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(lobbyStr.GetPlayerNPCAcceID(MyPlayer.customProperties, MyType), lobbyStr.GetPlayerNPCAcceRank(MyPlayer.customProperties, MyType));
                    }
                    if (lobbyStr.GetPlayerNPCAcceUniqueID_2(MyPlayer.customProperties, MyType) != 0)
                    {
                        acceData[1] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(lobbyStr.GetPlayerNPCAcceID_2(MyPlayer.customProperties, MyType), lobbyStr.GetPlayerNPCAcceRank_2(MyPlayer.customProperties, MyType));
                    }

                    // The NPC weapon lists are parallel comma lists, read and bounded like the
                    // player's.
                    for (int i = 0; i < lobbyStr.GetPlayerNPCMainWeaponID(MyPlayer.customProperties, MyType).Split(',').Length; i++)
                    {
                        if (lobbyStr.GetPlayerNPCMainWeaponID(MyPlayer.customProperties, MyType).Split(',')[i].ToInt32() != 0)
                        {
                            if (i < mainWeaponData.Length)
                            {
                                mainWeaponData[i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData(lobbyStr.GetPlayerNPCMainWeaponID(MyPlayer.customProperties, MyType).Split(',')[i].ToInt32(), lobbyStr.GetPlayerNPCMainWeaponLevel(MyPlayer.customProperties, MyType).Split(',')[i].ToInt32(), lobbyStr.GetPlayerNPCMainWeaponAwakening(MyPlayer.customProperties, MyType).Split(',')[i].ToInt32());
                            }
                        }
                    }
                    for (int i = 0; i < lobbyStr.GetPlayerNPCSubWeaponID(MyPlayer.customProperties, MyType).Split(',').Length; i++)
                    {
                        if (lobbyStr.GetPlayerNPCSubWeaponID(MyPlayer.customProperties, MyType).Split(',')[i].ToInt32() != 0)
                        {
                            if (i < subWeaponData.Length)
                            {
                                subWeaponData[i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData(lobbyStr.GetPlayerNPCSubWeaponID(MyPlayer.customProperties, MyType).Split(',')[i].ToInt32(), lobbyStr.GetPlayerNPCSubWeaponLevel(MyPlayer.customProperties, MyType).Split(',')[i].ToInt32(), lobbyStr.GetPlayerNPCSubWeaponAwakening(MyPlayer.customProperties, MyType).Split(',')[i].ToInt32());
                            }
                        }
                    }

                    point = myUnit.GetPoint(acceData, mainWeaponData, subWeaponData, BattleLobbyDataManager.Instance.GetSynthesisData().quest_type, BattleLobbyDataManager.Instance.GetSynthesisData().event_type, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_2, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_3);
                    enchantUp = myUnit.GetEnchantUpPoint(acceData, mainWeaponData, subWeaponData, BattleLobbyDataManager.Instance.GetSynthesisData().quest_type, BattleLobbyDataManager.Instance.GetSynthesisData().event_type, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_2, BattleLobbyDataManager.Instance.GetSynthesisData().enchant_value_3);

                }
                // From here the display repeats the player branch: element bonus, value text,
                // balloon, percentages, awakening and exceed icon.
                if (BattleLobbyDataManager.Instance.GetSynthesisData().element_ids != null && BattleLobbyDataManager.Instance.GetSynthesisData().element_ids.Contains(myUnit.unitDM.use_element))
                {
                    enchantUp += BattleLobbyDataManager.Instance.GetSynthesisData().bonus_value;
                    synAdd = BattleLobbyDataManager.Instance.GetSynthesisData().bonus_value;
                }

                if (SynthesisValueText != null)
                {
                    SynthesisValueText.gameObject.SetActive(true);
                    SynthesisNoValueText.gameObject.SetActive(false);
                    SynthesisValueText.text = (point + synAdd).ToString();
                }

                if (SynthesisAddText != null)
                {
                    if (enchantUp == 0)
                    {
                        SynthesisAddText.text = string.Empty;
                        BonusBalloon.SetActive(false);
                    }
                    else
                    {
                        string sign = enchantUp >= 0 ? "+" : "-";
                        SynthesisAddText.text = "(" + sign + Mathf.Abs(enchantUp).ToString() + ")";
                        BonusBalloon.SetActive(true);
                    }
                }

                if (SynthesisAddDmgText != null &&
                    SynthesisMinusDmgText != null)
                {
                    SynthesisAddDmgText.gameObject.SetActive(true);
                    SynthesisNoAddDmgText.gameObject.SetActive(false);
                    SynthesisMinusDmgText.gameObject.SetActive(true);
                    SynthesisNoMinusDmgText.gameObject.SetActive(false);

                    // The threshold and GetBuff inputs are identical to the player branch, so a
                    // helper and a player with the same total show the same percentages.
                    if (BattleLobbyDataManager.Instance.GetSynthesisData().required_light <= point + synAdd &&
                        BattleLobbyDataManager.Instance.GetSynthesisData().required_light != 0)
                    {
                        float[] buffArr = ComprehensiveExtensions.GetBuff(point + synAdd - BattleLobbyDataManager.Instance.GetSynthesisData().minnimum_light, BattleLobbyDataManager.Instance.GetSynthesisData().light_base_coefficient, BattleLobbyDataManager.Instance.GetSynthesisData().light_atk_enchant_value, BattleLobbyDataManager.Instance.GetSynthesisData().light_def_enchant_value
                                                        , ComprehensiveExtensions.Pow(BattleLobbyDataManager.Instance.GetSynthesisData().light_curve_coefficient, BattleLobbyDataManager.Instance.GetSynthesisData().minnimum_light));

                        float atkF = buffArr[0].ToRoundDownF(1);
                        float defF = buffArr[1].ToRoundDownF(1);

                        if (atkF > 0)
                        {
                            SynthesisAddDmgText.text = "+" + atkF.ToString() + "%";
                        }
                        else if (atkF < 0)
                        {
                            SynthesisAddDmgText.text = atkF.ToString() + "%";
                        }
                        else
                        {
                            SynthesisAddDmgText.text = "-%";
                        }

                        if (defF > 0)
                        {
                            SynthesisMinusDmgText.text = "+" + defF.ToString() + "%";
                        }
                        else if (defF < 0)
                        {
                            SynthesisMinusDmgText.text = defF.ToString() + "%";
                        }
                        else
                        {
                            SynthesisMinusDmgText.text = "-%";
                        }
                    }
                    else
                    {
                        SynthesisAddDmgText.text = "-%";
                        SynthesisMinusDmgText.text = "-%";
                    }
                }
                if (AwakeLvText != null)
                {
                    if (myUnit.awake == 0)
                    {
                        AwakeIcon01.SetActive(false);
                        AwakeIcon02.SetActive(false);
                    }
                    else if (myUnit.AwakeDM.super_awakening_flag == 1)
                    {
                        AwakeIcon01.SetActive(false);
                        AwakeIcon02.SetActive(true);
                    }
                    else
                    {
                        AwakeIcon01.SetActive(true);
                        AwakeIcon02.SetActive(false);
                        AwakeLvText.text = myUnit.awake.ToString();
                    }
                }
                if (SynthesisExceedIcon != null)
                {
                    if (BattleLobbyDataManager.Instance.GetSynthesisData().required_light <= point + synAdd &&
                        BattleLobbyDataManager.Instance.GetSynthesisData().required_light != 0)
                    {
                        SynthesisExceedIcon.SetActive(true);
                    }
                    else
                    {
                        SynthesisExceedIcon.SetActive(false);
                    }
                }
            }
            // Both filled branches reach this line. The empty-helper path sets the flag itself,
            // and a zero master unit ID leaves it false.
            IsInit = true;
        }

        /// <summary>
        /// Blanks the name and level, shows "-" for the rank, and shows the preparation icon
        /// instead of the ready icon. SetUI calls it for an empty helper slot.
        /// </summary>
        public void ClearUI()
        {
            UserNameText.text = string.Empty;
            MRText.text = "-";
            UnitLvText.text = string.Empty;
            PreparationIcon.SetActive(true);
            ReadyIcon.SetActive(false);
        }

        /// <summary>
        /// Writes HP, attack and agility for a unit given by master data and level, with up to two
        /// accessories. acceId and acceRank are parallel arrays that need at least two entries,
        /// where an ID of 0 means no accessory.
        /// </summary>
        public void SetLevelParameter(UnitDataModel unitDM, int level,int[] acceId, int[] acceRank)
        {
            int hp = unitDM.hp;
            int atk = unitDM.atk;

            foreach (GrowStageDataModel growStage in CacheManager.GrowStageMasterData.Values)
            {
                if (level < growStage.min_lv)
                {
                    break;
                }

                int addLevel = growStage.max_lv < level ?
                growStage.max_lv - (growStage.min_lv - 1) :
                level - growStage.min_lv;

                hp += addLevel * (int)(growStage.grow_rate * unitDM.hp_grow);
                atk += addLevel * (int)(growStage.grow_rate * unitDM.atk_grow);
            }
            // Builds a unit from the ID and level alone; the remaining arguments are zero or null.
            UserUnitData userUnit = Singleton<GameDataManager>.Instance.userUnitData.SetNotUserUnitData(
                unitDM.id,
                level,
                0,
                0,
                null);

            // A nonzero ID fills the matching slot with an accessory at the paired rank. Empty
            // slots stay null.
            UserAccessoryData[] userAccessory = new UserAccessoryData[2];
            if (acceId[0] != 0)
            {
                userAccessory[0] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(acceId[0], acceRank[0]);
            }
            if (acceId[1] != 0)
            {
                userAccessory[1] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(acceId[1], acceRank[1]);
            }

            UnitParameter unitParameter = GetNoMyUnitParameter(
                userUnit, 
                userAccessory);

            // The texts show the parameter computed from traits, each already floored at 1.
            UnitHpText.text = unitParameter.HP.ToString();
            UnitAtkText.text = unitParameter.Atk.ToString();
            UnitAgiText.text = unitParameter.Agi.ToString();

        }

        /// <summary>
        /// このユニットの現在のパラメを取得
        /// </summary>
        /// <returns></returns>
        private UnitParameter GetNoMyUnitParameter(UserUnitData userUnit, UserAccessoryData[] userAccessory)
        {
            // Starts from the unit's own atk, hp and agi and applies every trait from its unlocked
            // abilities and the given accessories. Each percentage is taken from the base stat,
            // not the running total, so effects add instead of multiplying.
            UnitParameter unitParameter = new UnitParameter();
            UserUnitData userUnitData = userUnit;
            List<int> traitId = GetTraitIDs(userUnit, userAccessory);

            unitParameter.Atk = userUnitData.atk;
            unitParameter.HP = userUnitData.hp;
            unitParameter.Agi = userUnitData.agi;

            List<int> atkNum = new List<int>();
            List<int> hpNum = new List<int>();
            List<int> agiNum = new List<int>();
            List<int> dAtkNum = new List<int>();
            List<int> dHpNum = new List<int>();
            List<int> dAgiNum = new List<int>();

            int frontAddAtk = 0;
            int frontAddHp = 0;
            int frontAddAgi = 0;



            // enchant_id 1, 2 and 3 change attack, HP and agility, and other IDs are ignored.
            // enchant_value1 0 means a flat amount in enchant_value2. enchant_value1 1 means a
            // percentage: above 100 raises the stat, below 100 lowers it, and exactly 100 does
            // nothing.
            foreach (int tag in traitId)
            {
                EnchantMasterDataModel edm = CacheManager.EnchantMasterData[tag.ToString()];
                if (edm.enchant_id == 1)
                {
                    if (edm.enchant_value1 == 0)
                    {
                        frontAddAtk += edm.enchant_value2;
                    }
                    else if (edm.enchant_value1 == 1)
                    {
                        if (edm.enchant_value2 > 100)
                        {
                            atkNum.Add(edm.enchant_value2);
                        }
                        else if (edm.enchant_value2 < 100)
                        {
                            dAtkNum.Add(edm.enchant_value2);
                        }
                    }
                }
                else if (edm.enchant_id == 2)
                {
                    if (edm.enchant_value1 == 0)
                    {
                        frontAddHp += edm.enchant_value2;
                    }
                    else if (edm.enchant_value1 == 1)
                    {
                        if (edm.enchant_value2 > 100)
                        {
                            hpNum.Add(edm.enchant_value2);
                        }
                        else if (edm.enchant_value2 < 100)
                        {
                            dHpNum.Add(edm.enchant_value2);
                        }
                    }
                }
                else if (edm.enchant_id == 3)
                {
                    if (edm.enchant_value1 == 0)
                    {
                        frontAddAgi += edm.enchant_value2;
                    }
                    else if (edm.enchant_value1 == 1)
                    {
                        if (edm.enchant_value2 > 100)
                        {
                            agiNum.Add(edm.enchant_value2);
                        }
                        else if (edm.enchant_value2 < 100)
                        {
                            dAgiNum.Add(edm.enchant_value2);
                        }
                    }
                }
            }

            // Raises are summed as a float and truncated once, flat amounts are added next, and
            // then each reduction removes its own truncated share. With base atk 200, raises of
            // 120 and 110 add 40 + 20 = 60, a flat 15 gives 275, and a reduction of 90 takes 200 -
            // 180 = 20, ending at 255.
            float addAtk = 0f;

            foreach (int num in atkNum)
            {
                addAtk += userUnitData.atk * (num - 100) * 0.01f;
            }

            unitParameter.Atk += (int)addAtk;
            unitParameter.Atk += frontAddAtk;

            foreach (int num in dAtkNum)
            {
                unitParameter.Atk -= (int)(userUnitData.atk - (userUnitData.atk * num * 0.01f));
            }

            // HP follows the same order as attack: summed raises, flat amount, then reductions.
            float addHp = 0f;

            foreach (int num in hpNum)
            {
                addHp += userUnitData.hp * (num - 100) * 0.01f;
            }

            unitParameter.HP += (int)addHp;
            unitParameter.HP += frontAddHp;

            foreach (int num in dHpNum)
            {
                unitParameter.HP -= (int)(userUnitData.hp - (userUnitData.hp * num * 0.01f));
            }

            // Agility follows the same order as attack.
            float addAgi = 0f;

            foreach (int num in agiNum)
            {
                addAgi += userUnitData.agi * (num - 100) * 0.01f;
            }

            unitParameter.Agi += (int)addAgi;
            unitParameter.Agi += frontAddAgi;

            foreach (int num in dAgiNum)
            {
                unitParameter.Agi -= (int)(userUnitData.agi - (userUnitData.agi * num * 0.01f));
            }

            // Each stat is floored at 1, so stacked reductions never show zero or a negative
            // value.
            if (unitParameter.Atk <= 0)
            {
                unitParameter.Atk = 1;
            }
            if (unitParameter.HP <= 0)
            {
                unitParameter.HP = 1;
            }
            if (unitParameter.Agi <= 0)
            {
                unitParameter.Agi = 1;
            }

            return unitParameter;
        }

        #region Synthesis

        /// <summary>
        /// ユニットとアクセサリーの特性IDを取得
        /// </summary>
        /// <param name="userUnit"></param>
        /// <param name="userAccessory"></param>
        /// <returns></returns>
        public List<int> GetTraitIDs(UserUnitData userUnit, UserAccessoryData[] userAccessory)
        {
            // Collects trait IDs in order: unlocked abilities first, then accessory magic.
            // Duplicates are kept, so a trait listed twice is applied twice by
            // GetNoMyUnitParameter.
            List<int> traitIds = new List<int>();

            UserUnitData myUnit = userUnit;
            UnitUnlockDataModel unlock = myUnit.GetUnitUnlock();

            // An ability counts only when the unlock data marks its slot as unlocked and the
            // unit's master data has an ability there. GetAbilityTrait can add several IDs for one
            // ability.
            if (unlock.ability01 != 0 && myUnit.unitDM.ability01 != 0)
            {
                traitIds.AddRange(myUnit.GetAbilityTrait(myUnit.unitDM.ability01));
            }

            if (unlock.ability02 != 0 && myUnit.unitDM.ability02 != 0)
            {
                traitIds.AddRange(myUnit.GetAbilityTrait(myUnit.unitDM.ability02));
            }

            if (unlock.ability03 != 0 && myUnit.unitDM.ability03 != 0)
            {
                traitIds.AddRange(myUnit.GetAbilityTrait(myUnit.unitDM.ability03));
            }

            if (unlock.ability04 != 0 && myUnit.unitDM.ability04 != 0)
            {
                traitIds.AddRange(myUnit.GetAbilityTrait(myUnit.unitDM.ability04));
            }


            // Accessory magic is granted by upgrade level. upgradeNum 3 adds magic1 to magic3, and
            // any value of 5 or more adds all five.
            if (myUnit.accessories_id > 0 || userAccessory[0] != null)
            {
                UserAccessoryData userAcce = userAccessory[0];

                if (1 <= userAcce.upgradeNum)
                {
                    traitIds.Add(userAcce.accessoryDM.magic1);
                }
                if (2 <= userAcce.upgradeNum)
                {
                    traitIds.Add(userAcce.accessoryDM.magic2);
                }
                if (3 <= userAcce.upgradeNum)
                {
                    traitIds.Add(userAcce.accessoryDM.magic3);
                }
                if (4 <= userAcce.upgradeNum)
                {
                    traitIds.Add(userAcce.accessoryDM.magic4);
                }
                if (5 <= userAcce.upgradeNum)
                {
                    traitIds.Add(userAcce.accessoryDM.magic5);
                }
            }

            // The second accessory slot reads userAccessory[1] under the same upgrade rules.
            if (myUnit.accessories_id_2 > 0 || userAccessory[1] != null)
            {
                UserAccessoryData userAcce = userAccessory[1];

                if (1 <= userAcce.upgradeNum)
                {
                    traitIds.Add(userAcce.accessoryDM.magic1);
                }
                if (2 <= userAcce.upgradeNum)
                {
                    traitIds.Add(userAcce.accessoryDM.magic2);
                }
                if (3 <= userAcce.upgradeNum)
                {
                    traitIds.Add(userAcce.accessoryDM.magic3);
                }
                if (4 <= userAcce.upgradeNum)
                {
                    traitIds.Add(userAcce.accessoryDM.magic4);
                }
                if (5 <= userAcce.upgradeNum)
                {
                    traitIds.Add(userAcce.accessoryDM.magic5);
                }
            }

            // The caller receives the list in collection order. An empty list leaves
            // GetNoMyUnitParameter with the unit's base stats.
            return traitIds;
        }

        #endregion
    }
}
