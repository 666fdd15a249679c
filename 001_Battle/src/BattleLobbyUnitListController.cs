/*
 * Drives a horizontally scrolling, recycled list of unit cards used to pick a unit for one party
 * slot in the battle lobby. Init runs setup in order: it caches the scroll parts, clones up to
 * MaxListCount cards, wires the remove, sort and back buttons, then fills each card from a sorted
 * copy of the user's units. Item holds one entry per banner, at the same index as
 * scrollcenter.Banner, giving that card's index into sort and its base x. Each frame, Update
 * widens space around the centered card and moves off-screen cards to the opposite end.
 * PartyUnitChange writes the choice to the Photon player's custom properties, refreshes the lobby
 * models, and destroys the list's parent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using ExitGames.Client.Photon;
using BattleLobby;
using UnitDetail;

[RequireComponent(typeof(ScrollCenterController))]

public class BattleLobbyUnitListController : MonoBehaviourCustom
{
	private ScrollCenterController scrollcenter;
	private Vector2 Size;
	public GameObject CenterObject;
	private int UnitCount;
    public GameObject tannzaku;
    public Button RemoveButton;
    public Button SortButton;
    public GameObject SortPopPrefab;
    public float AnimationTime = 0.2f;

    /// <summary>
    /// Running sum of every MoveNumber applied by PanelInit.
    /// </summary>
    private int totalShift;
    /// <summary>
    /// Net number of banners that crossed the visible edge this frame. A positive value recycles
    /// banners from the front to the back; a negative value recycles them from the back to the
    /// front.
    /// </summary>
    private int MoveNumber;
    /// <summary>
    /// Item.num of the card treated as centered. CenterSizeMove spreads the other cards around it.
    /// </summary>
    private int CenterObjNum;
    /// <summary>
    /// Half of the extra width the centered card has over a normal button. Cards on either side are
    /// pushed out by this amount.
    /// </summary>
    private float Centersize;
    private bool AnimationFlag;
    private RectTransform PanelRect;
    private float CenterTimeCount;
	/// <summary>
	/// Unique id of the unit currently in the slot being edited. It is 0 when the slot was opened
	/// empty through SetUnitList().
	/// </summary>
	private long Unit;
    public long CenterUnit_id;
    [SerializeField]
    public List<ItemStruct> Item = new List<ItemStruct>();

    private BattleLobby.PartyType partyType;
    private LobbyString lobbyStr;

    /// <summary>
    /// Upper bound on how many card objects are created. When there are more units than this, the
    /// cards are reused while scrolling.
    /// </summary>
    public int MaxListCount = 12;

    public UnitDetailManager DetailManager;
    private BattleLobbyUnitSortController SortController;
    private List<UserUnitData> sort = new List<UserUnitData>();

    [System.Serializable]
    public class ItemStruct
    {
		public int num;
        public float x;
		public long data_id;
    }

    void Awake()
    {
        lobbyStr = new LobbyString();
    }

    /// <summary>
    /// Must run before any card is cloned, because it sets the references on the tannzaku template
    /// that the clones are made from. It also registers ChangeCenterObj so that any new scroll
    /// clears the current highlight.
    /// </summary>
    private void InitUnitListController()
    {
        scrollcenter = GetComponent<ScrollCenterController>();
        scrollcenter.Automatic = false;

        PanelRect = GetComponent<ScrollRect>().content;

        Centersize = 0f;

        AnimationFlag = false;
        CenterTimeCount = 0f;

        scrollcenter.Start.AddListener(ChangeCenterObj);

        BattleLobbyUnitListClickController listClickController
            = tannzaku.GetComponent<BattleLobbyUnitListClickController>();

        listClickController.scroll = scrollcenter;
        listClickController.unit = this;
        listClickController.manager = DetailManager;
    }

    /// <summary>
    /// The three calls must stay in this order. SetUserUnitData creates the cards and initialises
    /// the scroll, and SetUnitList then fills those cards.
    /// </summary>
    public void Init(UserUnitData data
        , BattleLobby.PartyType type
        , bool addNPC = false) {

        partyType = type;

        SetUserUnitData(type);
        SetBackButton();
        SetUnitList(data, type, addNPC);
    }

    public void SetUserUnitData(BattleLobby.PartyType type)
	{
        InitUnitListController();

        // Creates min(unit count, MaxListCount) cards. With 30 units and a cap of 12, it makes 12
        // cards; with 5 units, it makes 5.
        if (MaxListCount > Singleton<GameDataManager>.Instance.userUnitData.Data.Count)
        {
            for (int i = 0; i < Singleton<GameDataManager>.Instance.userUnitData.Data.Count; i++)
            {
                GameObject card = Instantiate(tannzaku);
                card.transform.SetParent(PanelRect);
                card.transform.localScale = Vector3.one; // ローカル座標系でのスケール値を設定（見た目は変わらず）
                card.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            for (int i = 0; i < MaxListCount; i++)
            {
                GameObject card = Instantiate(tannzaku);
                card.transform.SetParent(PanelRect);
                card.transform.localScale = Vector3.one; // ローカル座標系でのスケール値を設定（見た目は変わらず）
                card.transform.localPosition = Vector3.zero;
            }
        }

		// This is the full number of units, not the number of cards. The recycling bounds in
		// BannerScrollUp and ButtonUpdate rely on it.
		UnitCount = Singleton<GameDataManager>.Instance.userUnitData.Data.Count;

        // First() accepts a single click. That click clears the slot and then destroys the whole
        // list, so no later clicks are needed.
        RemoveButton
            .OnClickAsObservable()
            .First()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                RemoveUnit(type);
                if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
                {
                    SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
                }
                Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
                Destroy(gameObject.transform.parent.gameObject);
            })
            .AddTo(gameObject);

        // First().Repeat() subscribes again after each click, so every click opens the sort popup.
        SortButton
            .OnClickAsObservable()
            .First()
            .Repeat()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                SortPop();
            })
            .AddTo(gameObject);
	}

    private void RemoveUnit(BattleLobby.PartyType type) {
        PhotonSingleton<BattleLobbyManager>.Instance.RemoveDesignationNPCUnit(type, PhotonNetwork.room.playerCount, false, false);
    }

    /// <summary>
    /// Registers the back action. It tears down the list the same way the remove button does, but
    /// leaves the slot unchanged.
    /// </summary>
    private void SetBackButton() {
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
            {
                SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
            }
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
            Destroy(gameObject.transform.parent.gameObject);
        }, null);
    }

    /// <summary>
    /// Builds party data from the current party, with the player's unit and the three NPC units
    /// read from the local player's Photon custom properties. The sort and the card images use this
    /// data.
    /// </summary>
    private PartyData GetPartyData() {
        PartyData data = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<GameDataManager>.Instance.userData.CurrentPartyId);

        return data.SetPhotonPartyData(
            data.id
            , data.partyName
            , 1
            , lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties)
            , lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_A)
            , lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_B)
            , lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_C)
        );
    }

    /// <summary>
    /// Opens the list for an empty slot. Nothing can be removed, and the cards are set up with
    /// change mode off.
    /// </summary>
    public void SetUnitList()
	{
		Unit = 0;
        RemoveButton.interactable = false;
		SetInitItem(false);
	}
	
	/// <summary>
	/// The remove button is hidden when editing the player's own unit or when adding an NPC.
	/// </summary>
	public void SetUnitList(UserUnitData unit, BattleLobby.PartyType type, bool addNPC) {
        Unit = unit.id;

        if (type == BattleLobby.PartyType.LocalPlayer || addNPC) {
            RemoveButton.gameObject.SetActive(false);
        }

        SetInitItem(true);
	}

	/// <summary>
	/// The sort popup is created on first use, because sort must exist before any card is filled.
	/// Each banner i receives sort[i]. This requires sort to hold at least as many entries as there
	/// are banners.
	/// </summary>
	public void SetInitItem(bool flag)
	{
        if (SortController == null) {
            InitSortPop();
        }
        sort = SortController.SortUserUnit(GetPartyData(), Singleton<GameDataManager>.Instance.userUnitData.Data);
        SortController.SetChangeFlag(flag);

        // Clears any previous center highlight before Item is rebuilt, since SetCenterObj looks up
        // cards by Item index.
        ChangeCenterObj();
        Item.Clear ();
		scrollcenter.initBanner(UnitCount);

        int i = 0;
        foreach (GameObject obj in scrollcenter.Banner)
        {
            ItemStruct item = new ItemStruct();
            item.num = i;
            item.x = obj.transform.localPosition.x;
			item.data_id = sort[i].id;
            Item.Add(item);
            obj.GetComponent<BattleLobbyUnitListClickController>().SetImage(item, GetPartyData(), Unit);
            obj.GetComponent<BattleLobbyUnitListClickController>().SetChangeMode(flag);
            i++;
        }
	}

	/// <summary>
	/// Runs only when CheckUpdateUnit finds the centered unit's data has changed. The list is
	/// re-sorted, the scroll moves so that unit stays centered, and every card's data_id is
	/// refreshed. For example, if ObjNum is 3 at x = 300, the unit's new index is 5, and the button
	/// size plus pitch is 110, then movedis = 300 + 2 × 110 = 520 and MoveButton(5, -520) is
	/// called.
	/// </summary>
	public void UpdateItem()
	{
        if (!CheckUpdateUnit()) {
            return;
        }

        float movedis;
		int SelectUnitNum = GetSelectUnitNum();
		int nummax1 = SelectUnitNum - scrollcenter.ObjNum;
		movedis = Item [Item.FindIndex (item => item.num == scrollcenter.ObjNum)].x;
		movedis += (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * nummax1;
		ChangeCenterObj ();
        scrollcenter.MoveButton(SelectUnitNum, -movedis);

		SelectUnitNum = 0;
		for (int i = 0; i < Item.Count; i++) {
			// Cards keep their num positions, so each one takes whatever unit now sits at that
			// index in the new sort order.
			Item [i].data_id = sort [Item[i].num].id;
			scrollcenter.Banner[i].GetComponent<BattleLobbyUnitListClickController>().SetImage(Item[i], GetPartyData(), Unit);
		}
	}

    /// <summary>
    /// Compares the stored entry for CenterUnit_id against the copy held in sort. CenterUnit_id
    /// must be present in sort, because Find returns null when no match exists.
    /// </summary>
    private bool CheckUpdateUnit() {
        UserUnitData oldData = Singleton<GameDataManager>.Instance.userUnitData.Data[CenterUnit_id];

        UserUnitData newData = sort.Find(ID => ID.id == CenterUnit_id);

        if (oldData.level != newData.level) {
            return true;
        }

        if (oldData.level != newData.level) {
            return true;
        }

        if (oldData.accessories_id != newData.accessories_id) {
            return true;
        }

        if (oldData.accessories_id != newData.accessories_id_2) {
            return true;
        }

        if (oldData.exp != newData.exp) {
            return true;
        }

        if (oldData.limit_over_num != newData.limit_over_num) {
            return true;
        }

        return false;
    }

	/// <summary>
	/// Re-sorts the list first, so the index it returns matches the new order. It returns the
	/// position of CenterUnit_id in sort, or the unit count if the id is not found.
	/// </summary>
	private int GetSelectUnitNum()
	{
		int Num = 0;

        sort = SortController.SortUserUnit(GetPartyData(), Singleton<GameDataManager>.Instance.userUnitData.Data);

		for (Num = 0; Num < Singleton<GameDataManager>.Instance.userUnitData.Data.Count; Num++)
		{
			if (sort[Num].id == CenterUnit_id)
			{
				return Num;
			}
		}

		return Num;
	}

    /// <summary>
    /// The popup is parented beside the footer, stretched by a zero sizeDelta, and linked back to
    /// this list. It then starts hidden until SortPop activates it.
    /// </summary>
    private void InitSortPop() {
        GameObject SortPop = (GameObject)Instantiate(SortPopPrefab, Vector3.zero, Quaternion.identity);
        SortPop.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.transform.parent);
        SortPop.transform.localScale = Vector3.one;
        SortPop.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        SortPop.GetComponent<RectTransform>().localPosition = Vector3.zero;

        SortController = SortPop.GetComponent<BattleLobbyUnitSortController>();
        SortController.controller = this;

        SortController.InitNoActive();
    }

    public void SortPop() {
        SortController.Active();
    }

    /// <summary>
    /// Returns with no change when the chosen unit is already in this slot, or when the slot is
    /// empty and the unit is already in the party. changeUnitUniqueId takes the slot's unique id
    /// before the properties are rewritten.
    /// </summary>
    public void PartyUnitChange(long Unit_id)
    {
        if (Unit == Unit_id || (Unit == 0 && Singleton<BattleLobbyDataManager>.Instance.CheckParty(Unit_id))) {
            return;
        }
        
        PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType = SendInfomationType.ChangeUnit;
        PhotonSingleton<BattleLobbyManager>.Instance.changeUnitUniqueId = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(partyType);

        // changeType is the slot where Unit_id already sits. None means the unit is new to the
        // party, and any other value means the two slots swap their units. NPC slots are keyed in
        // NPCDic by (int)type - 1.
        BattleLobby.PartyType changeType = Singleton<BattleLobbyDataManager>.Instance.GetSetPartyType(Unit_id);

        if (changeType == BattleLobby.PartyType.None) {

            // Unit is new to the party: it is written into the edited slot, and that slot's model
            // is updated.
            Hashtable uniqueHash = Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(
                PhotonNetwork.player.customProperties
                , partyType
                , Unit_id);
        
            PhotonNetwork.player.SetCustomProperties(uniqueHash);

            if (partyType == BattleLobby.PartyType.LocalPlayer) {
                PhotonSingleton<BattleLobbyManager>.Instance.MyUnit
                    .GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                        (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(partyType)
                        , 0
                        , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(partyType));
            } else {
                if (Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey((int)partyType - 1)) {
                    Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].unitModel.GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                        (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(partyType)
                        , Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].nowPosition
                        , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(partyType));
                } else if (PhotonNetwork.room.playerCount + Singleton<BattleLobbyDataManager>.Instance.NPCDic.Count < PhotonNetwork.room.maxPlayers) {
                    // No NPC model exists for this slot yet, so one is spawned only while players
                    // plus NPCs are below the room's limit. For example, 2 players and 1 NPC in a
                    // 4-player room gives 3 < 4, so an NPC is added.
                    PhotonSingleton<BattleLobbyManager>.Instance.AddNPCUnit(PhotonNetwork.room.playerCount, partyType);
                }
            }
        } else {

            if (changeType == BattleLobby.PartyType.LocalPlayer) {

                // The unit comes from the player's own slot, so the edited NPC slot and the player
                // swap units.
                Hashtable uniqueHash = Singleton<MultiPropertyManager>.Instance.ChangeUnitHash(
                    PhotonNetwork.player.customProperties
                    , partyType
                    , changeType);

                PhotonNetwork.player.SetCustomProperties(uniqueHash);

                // The player's model always changes. The NPC model and its NPCDic entry are
                // refreshed only if that NPC has already been spawned.
                if (Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey((int)partyType - 1)) {
                    PhotonSingleton<BattleLobbyManager>.Instance.MyUnit
                        .GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                            (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(changeType)
                            , 0
                            , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(changeType));

                    Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].unitModel.GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                        (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(partyType)
                        , Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].nowPosition
                        , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(partyType));

                    PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic(
                        (int)partyType - 1
                        , (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(partyType)
                        , (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(partyType)
                        , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(partyType));
                } else {
                    PhotonSingleton<BattleLobbyManager>.Instance.MyUnit
                        .GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                            (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(changeType)
                            , 0
                            , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(changeType));
                }
            } else {

                // The unit comes from another NPC slot and is swapped with the edited slot.
                Hashtable uniqueHash = Singleton<MultiPropertyManager>.Instance.ChangeUnitHash(
                    PhotonNetwork.player.customProperties
                    , partyType
                    , changeType);

                PhotonNetwork.player.SetCustomProperties(uniqueHash);

                // When the player's own slot is being edited, the player model takes the new unit,
                // and the other NPC takes the player's old one if that NPC exists.
                if (partyType == BattleLobby.PartyType.LocalPlayer) {
                    if (Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey((int)changeType - 1)) {
                        PhotonSingleton<BattleLobbyManager>.Instance.MyUnit
                            .GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                                (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(partyType)
                                , 0
                                , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(partyType));

                        Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)changeType - 1].unitModel.GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                            (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(changeType)
                            , Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)changeType - 1].nowPosition
                            , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(changeType));

                        PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic(
                            (int)changeType - 1
                            , (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(changeType)
                            , (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(changeType)
                            , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(changeType));
                    } else {
                        PhotonSingleton<BattleLobbyManager>.Instance.MyUnit
                            .GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                                (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(partyType)
                                , 0
                                , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(partyType));
                    }
                } else {
                    // Both slots are NPCs. Each existing model is refreshed, and the NPCDic
                    // entries are swapped only when both exist.
                    if (Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey((int)partyType - 1)) {
                        if (Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey((int)changeType - 1)) {
                            Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].unitModel.GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                                (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(partyType)
                                , Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].nowPosition
                                , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(partyType));

                            Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)changeType - 1].unitModel.GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                                (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(changeType)
                                , Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)changeType - 1].nowPosition
                                , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(changeType));

                            // Copies the changeType entry first, because the UpdateNPCDic call
                            // below overwrites it before the partyType entry is written.
                            int partyID = (int)Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)changeType - 1].unitId;

                            long uniqueID = Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)changeType - 1].uniqueId;

                            int skinID = Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)changeType - 1].skinID;

                            PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic(
                                (int)changeType - 1
                                , (int)Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].unitId
                                , Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].uniqueId
                                , Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].skinID);

                            PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic(
                                (int)partyType - 1
                                , partyID
                                , uniqueID
                                , skinID);
                        } else {
                            // Only the edited NPC has been spawned, so only its model and entry
                            // are refreshed, using Unit_id as the unique id.
                            Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].unitModel.GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                                (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(partyType)
                                , Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)partyType - 1].nowPosition
                                , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(partyType));

                            PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic(
                                (int)partyType - 1
                                , (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(partyType)
                                , Unit_id
                                , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(partyType));
                        }
                    } else if (Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey((int)changeType - 1)) {
                        // Only the other NPC has been spawned, so it takes the edited slot's
                        // former unit.
                        Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)changeType - 1].unitModel.GetComponent<BattleLobby.Actor>().UpdateUnitModel(
                            (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(changeType)
                            , Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)changeType - 1].nowPosition
                            , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(changeType));

                        PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic(
                            (int)changeType - 1
                            , (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(changeType)
                            , Unit_id
                            , Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(changeType));
                    }
                }
            }
        }
        // Every branch that reaches this point tears down the list the same way and sets waitStart
        // on the lobby manager.
        if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
        {
            SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
        }
        Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
        PhotonSingleton<BattleLobbyManager>.Instance.waitStart = true;
        Destroy(gameObject.transform.parent.gameObject);
    }

	/// <summary>
	/// The center width is computed before positions are spread, and centering is checked after.
	/// Recycling is paused while the center animation runs.
	/// </summary>
	void Update()
	{
		CenterSizeChenge();
		CenterSizeMove();
		CenterObj ();
        if(!AnimationFlag)
            ButtonUpdate();
	}

	/// <summary>
	/// While the scroll reports movement, this measures how long the same ObjNum stays centered.
	/// With the default AnimationTime of 0.2, a card that holds the center for 0.2 s starts its
	/// center animation, and a change of center restarts the count.
	/// </summary>
	void CenterObj()
	{
        if (AnimationFlag) { return; }

		if (scrollcenter.GetMoveFlag ()) {
            {
				if (CenterObjNum == scrollcenter.ObjNum)
				{
                    CenterTimeCount += Time.deltaTime;
                }
				else
				{
                    CenterTimeCount = 0;
					CenterObjNum = scrollcenter.ObjNum;
				}
				if (CenterTimeCount >= AnimationTime)
				{
					Centersize = 0f;
                    CenterTimeCount = 0;
                    AnimationFlag = true;
                    SetCenterObj();
				}
			}
		}
	}

	/// <summary>
	/// Finds the banner whose Item.num matches the scroll's center. This relies on Item and Banner
	/// sharing indexes.
	/// </summary>
	void SetCenterObj()
	{
		for(int i = 0; i < Item.Count ;i++)
		{
			if (Item[i].num == scrollcenter.ObjNum) 
			{
                CenterObject = scrollcenter.Banner[i];
                CenterObject.GetComponent<BattleLobbyUnitListClickController>().SetCenterFlag(true);
                CenterObject.GetComponent<Animator>().SetBool("UnitListFlag", AnimationFlag);
                return;
			}
		}
	}

	/// <summary>
	/// Resets timing and animation state and clears the highlight on the previous center. It is
	/// called on every new scroll and before the list is rebuilt or moved.
	/// </summary>
	public void ChangeCenterObj()
	{
        CenterTimeCount = 0;
        AnimationFlag = false;
		scrollcenter.NoCenter();
        if (CenterObject != null)
        {
            CenterObject.GetComponent<Animator>().SetBool("UnitListFlag", false);
            CenterObject.GetComponent<BattleLobbyUnitListClickController>().SetCenterFlag(false);
        }
	}

	private void ButtonUpdate()
	{
        // MoveMax is the screen distance beyond which a card counts as off-screen. For example, a
        // button size of 100, pitch of 10 and ItemLengthHalf of 2 give 110 × 2 + 55 = 275.
        float MoveMax = (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * scrollcenter.ItemLengthHalf + (scrollcenter.ButtonSize.x + scrollcenter.Pitch) / 2;
        float RimMax = (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * UnitCount / 2 - (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * scrollcenter.ItemLengthHalf;
        float RimMin = 0f;
        float RimMaxnum = 0f;
		if (PanelRect.localPosition.x > RimMax) {
			RimMaxnum = PanelRect.localPosition.x - RimMax;
			RimMaxnum -= scrollcenter.ButtonSize.x + scrollcenter.Pitch;
        }
        else if (PanelRect.localPosition.x < -RimMax)
		{
			RimMin = -RimMax - PanelRect.localPosition.x;
			RimMin -= scrollcenter.ButtonSize.x + scrollcenter.Pitch;
        }

		foreach (GameObject banner in scrollcenter.Banner)
		{
			RectTransform rect = banner.GetComponent<RectTransform> ();
			// Screen position is the panel offset plus the card's local x. A card past +MoveMax is
			// recycled to the front, and one past -MoveMax is recycled to the back.
			float pos = PanelRect.localPosition.x + rect.localPosition.x;//画面位置＋ボタンの位置
            if (pos > MoveMax)
            {
                MoveNumber--;
            }
            if (pos < -MoveMax)
            {
                MoveNumber++;
            }
		}
		PanelInit ();
	}

	/// <summary>
	/// For example, a centered card 160 wide with a 100-wide button gives Centersize = 30.
	/// </summary>
	void CenterSizeChenge()
	{
       if(CenterObject != null)
        Centersize = (CenterObject.GetComponent<RectTransform>().sizeDelta.x - scrollcenter.ButtonSize.x) / 2;
	}

	/// <summary>
	/// Positions are rebuilt from the base Item.x each frame, so the spreading does not accumulate.
	/// Cards after the center shift right by Centersize, cards before it shift left, and the center
	/// card stays at its base x.
	/// </summary>
	void CenterSizeMove()
	{
		for (int i = 0; i < Item.Count; i++) {
			if (Item [i].num != CenterObjNum) {
				if (Item [i].num > CenterObjNum) {
					scrollcenter.Banner [i].transform.localPosition = new Vector3 (Item [i].x + Centersize, 0, 0);
				}
				else {
					scrollcenter.Banner [i].transform.localPosition = new Vector3 (Item [i].x - Centersize, 0, 0);
				}
			}
			else{
				scrollcenter.Banner [i].transform.localPosition = new Vector3 (Item [i].x, 0, 0);
			}
		}
	}

	/// <summary>
	/// Applies the frame's net banner movement and resets the counter, so each crossing is handled
	/// only once.
	/// </summary>
	private void PanelInit()
	{
        if (MoveNumber != 0)
        {
            if (MoveNumber > 0)
            {
                BannerScrollUp();
            }
            else
            {
                BannerScrollDown();
            }
            totalShift += MoveNumber;
            MoveNumber = 0;
        }
	}

    /// <summary>
    /// Moves the first banner to the end once per step of MoveNumber. Its num rises by the banner
    /// count and it is placed one pitch past the last card. With 12 banners and 30 units, a first
    /// num of 5 becomes 17, while a first num of 18 would give 30 &gt; 29, so the loop stops.
    /// </summary>
    void BannerScrollUp()
    {
        ItemStruct Item2;
        GameObject BannerObj;
        int Banner_Count = scrollcenter.Banner.Count;
       
        for (int banner_count = 1; MoveNumber >= banner_count; banner_count++)
        {
			Item2 = Item[0];
			if (Item2.num + Banner_Count > UnitCount - 1) {
				return;
			}
            // The Item entry and its banner move together, which keeps the two lists aligned by
            // index.
            Item.RemoveAt(0);
            //リストの移動
			Item2.x = Item[Item.Count - 1].x + scrollcenter.ButtonSize.x + scrollcenter.Pitch;
			Item2.num += Banner_Count;
			Item2.data_id = sort[Item2.num].id;
			Item.Add(Item2);
            //移動するボタンを移動
            BannerObj = scrollcenter.Banner[0];
            scrollcenter.Banner.RemoveAt(0);//要素削除
            BannerObj.transform.localPosition = new Vector3(Item[Item.Count - 1].x, 0, 0);
            //ボタンのイメージを変更
            BattleLobbyUnitListClickController boc = BannerObj.GetComponent<BattleLobbyUnitListClickController>();
            boc.SetImage(Item2, GetPartyData(), Unit);
            scrollcenter.Banner.Add(BannerObj);
        }
    }

    /// <summary>
    /// Mirror of BannerScrollUp. It moves the last banner to the front, lowering its num by the
    /// banner count, and stops when that would drop below 0.
    /// </summary>
    void BannerScrollDown()
    {
        ItemStruct Item2;
        GameObject BannerObj;
        int Banner_Count = scrollcenter.Banner.Count;

        for (int banner_count = -1; MoveNumber <= banner_count; banner_count--)
        {
			Item2 = Item[Item.Count - 1];
			if (Item2.num - Banner_Count < 0)
            {
                return;
            }
            Item.RemoveAt(Item.Count - 1);//リストの要素をその分減らす
                                          //リスト移動
			Item2.x = Item[0].x - (scrollcenter.ButtonSize.x + scrollcenter.Pitch);
			Item2.num -= Banner_Count;
			Item2.data_id = sort[Item2.num].id;
			Item.Insert(0, Item2);
            //移動するボタンを移動
            BannerObj = scrollcenter.Banner[scrollcenter.Banner.Count - 1];
            scrollcenter.Banner.RemoveAt(scrollcenter.Banner.Count - 1);//要素削除
            BannerObj.transform.localPosition = new Vector3(Item[0].x, 0, 0);
            //ボタンのイメージを変更
            BattleLobbyUnitListClickController boc = BannerObj.GetComponent<BattleLobbyUnitListClickController>();
            boc.SetImage(Item2, GetPartyData(), Unit);
            scrollcenter.Banner.Insert(0, BannerObj);
        }
    }
}
