/*
 * Drives the horizontally scrolling unit list that the party-edit, level-up, skill-upgrade and
 * sortie screens share. A caller first passes a Request to SetUserUnitData, which spawns banner
 * objects over several frames, and then calls one of the SetUnitList variants, which sorts the
 * user's units, binds each banner to a sorted entry and wires tap and long-tap callbacks according
 * to type and isUnitChange. Each LateUpdate moves banners that leave the view to the other end of
 * the strip with new data. It also enlarges the banner that has rested at the center for a short
 * time and shows gimmick-break effects for its unit. Edits made on detail, level-up or limit-break
 * screens return through UpdateItem, which re-sorts and rebinds only when the centered unit's data
 * changed. The End*Animation coroutines play the close animation and then tell the owning scene to
 * destroy the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Events;
using UnitDetail;
public class UnitListControllerV2 : Singleton<UnitListControllerV2>
{
    /// <summary>
    /// Banners created per frame in SetUserUnitDataCoroutine before it yields. With 12 banners,
    /// creation spreads over 6 frames.
    /// </summary>
    private const int maxCreateCount = 2;
    /// <summary>
    /// Data for each live banner, in the same order as scrollcenter.Banner, so Item[i] describes
    /// Banner[i]. ReSetBannerUp and ReSetBannerDown rotate both lists together to keep that
    /// pairing, and UpdateItem and SetCenterObj rely on it.
    /// </summary>
    [SerializeField]
    public List<UnitListClickV2.ItemObjData> Item = new List<UnitListClickV2.ItemObjData>();

    public enum ListType
    {
        UNIT_LIST,  // ユニットリスト
        LV_UP,      // レベルアップ
        SKILL_UP_GRADE, // スキルレベルアップ
        SORTIE      // サポートユニット：サポート出撃ユニット選択
    };

    public enum SceneType
    {
        Solo,   // ソロ
        Multi,  // マルチ
    };

    public PartyChangePopV2 changePop { get; private set; }
    public UnitDetail.UnitDetailManager Detail { get; private set; }
    public ListType type;
    public ScrollCenterController scrollcenter;

    /// <summary>
    /// User unit ids shown as already selected. Only SetUnitListNpcCoroutine fills this list. When
    /// it is non-empty, setItemData marks selection by membership here instead of comparing against
    /// Unit, and PartyUnitChange ignores taps on these ids.
    /// </summary>
    List<long> Units = new List<long>();

    public float AnimationTime = 0.2f;


    Vector2 Size;

    public GameObject CenterObject;
    /// <summary>
    /// Cached components of CenterObject, built by SetCenterObj and read by CenterSizeChenge,
    /// ChangeCenterObj and CenterCloseImmediate. Whenever CenterObject is non-null this must be set
    /// too; UpdateItem nulls the two together.
    /// </summary>
    CenterObjData CenterData;

    /// <summary>
    /// Total number of units in the request, set in SetUserUnitDataCoroutine. Banner recycling
    /// keeps item numbers within 0..UnitCount-1, and initBanner receives this count.
    /// </summary>
    int UnitCount;

    public Button RemoveButton;
    public Button SortButton;
    public Button SortDramRollButton;

    public GameObject SortPopPrefab;
    public System.Action UnitDetailAction;

    /// <summary>
    /// Net banner shift counted by ButtonUpdate each frame: positive for banners pushed past the
    /// left edge, negative for the right edge. PanelInit consumes it and sets it back to 0.
    /// </summary>
    int MoveNumber;
    /// <summary>
    /// List position the centering timer is tracking. CenterSizeMove spreads the other banners to
    /// either side of this number.
    /// </summary>
    int CenterObjNum;
    /// <summary>
    /// Half the extra width of the enlarged center banner. A center 300 wide against a ButtonSize.x
    /// of 200 gives 50, and each neighbour is pushed 50 outward.
    /// </summary>
    float Centersize;
    /// <summary>
    /// True while a banner is chosen as center. It stops CenterObj from choosing again and stops
    /// LateUpdate from recycling banners.
    /// </summary>
    bool AnimationFlag;
    RectTransform PanelRect;
    /// <summary>
    /// Seconds the same ObjNum has stayed in the center. When it reaches AnimationTime, the banner
    /// is enlarged.
    /// </summary>
    float CenterTimeCount;

    /// <summary>
    /// User unit id of the party member being replaced, or 0 for the plain list. Its banner is
    /// marked selected, the remove-button rule reads it, and PartyUnitChange ignores taps on it.
    /// </summary>
    long Unit;

    /// <summary>
    /// Id of the unit last opened by a tap or long tap. UpdateItem and CheckUpdateUnit use it to
    /// find the entry to compare against and to recenter on.
    /// </summary>
    public long CenterUnit_id;

    /// <summary>
    /// ユニットの切り替えか新規で入るか
    /// </summary>
    bool isUnitChange;

    /// <summary>
    /// Upper bound on the number of banner objects created. Fewer are made when the user owns fewer
    /// units.
    /// </summary>
    public int MaxListCount = 12;

    UnitSortControllerV2 SortController;

    /// <summary>
    /// Component bundle of the centered banner. SetCenterObj fetches it once and the per-frame size
    /// code reuses it.
    /// </summary>
    public class CenterObjData
    {
        public Animator anim;
        public UnitListClickV2 click;
        public UnitStatusController status;
        public RectTransform rt;
    }

    /// <summary>
    /// Active request, stored by SetUserUnitDataCoroutine and read by the sort, bind and remove
    /// code. SetUserUnitData must therefore run before any SetUnitList variant, UnitListSort or
    /// UpdateItem.
    /// </summary>
    Request request;

    /// @brief 実行リクエストの設定
    public class Request
    {
        public Dictionary<long, UserUnitData> userUnit;
        public PartyData CurrentEditParty;
        /// <summary>
        /// Index of the slot being edited. In Multi scenes, index 0 keeps the remove button
        /// disabled in SetUnitListCoroutine(UserUnitData).
        /// </summary>
        public int CurrentEditUnitIndex { get; set; }
        public UnityAction<Response> ChangeCallback;
        /// <summary>
        /// Invoked with a Response after UnitRemove when the remove button is pressed.
        /// </summary>
        public UnityAction<Response> RemoveCallback;
        /// <summary>
        /// Handed to the detail screen opened by a long tap in change mode.
        /// </summary>
        public UnityAction<long> ChangeSkinCallback;
        public SceneType          sceneType;

        public Request(Dictionary<long, UserUnitData> userUnit, PartyData currentEditParty)
        {
            this.userUnit = userUnit;
            this.CurrentEditParty = currentEditParty;
        }
    }

    /// @brief 実行レスポンスの参照
    public class Response
    {
        public Request request;              /// < 実行リクエスト
        public UserUnitData change;          /// < 変化後のデータ
        public UserUnitData priv;            /// < 変化前のデータ
        /// コンストラクタ
        public Response(Request request)
        {
            this.request = request;
        }

    }

    /// <summary>
    /// ラベルの修正通知関連
    /// </summary>
    public System.Action EndAction;

    public long PrevPartyId;
    public int PrevPartyNum;

    /// <summary>
    /// Sorted snapshot of all units from SortUserUnit. setItemData indexes it by item number, and
    /// CheckUpdateUnit compares the unit's current data against its entry here.
    /// </summary>
    List<UnitSortV2.Result> sort = new List<UnitSortV2.Result>();

    /// <summary>
    /// アニメーション待ち時間
    /// </summary>
    float ListAnimationTime = 0.3f;

    public ScrollRect MyScrollRect;

    /// <summary>
    /// チュートリアル用
    /// </summary>
    const long TUTORIAL_UNIT_ID = 133;
    /// <summary>
    /// Second unit master id the party tutorial points at once the current party already has a unit
    /// in slot 2.
    /// </summary>
    const long TUTORIAL_UNIT_ID_02 = 136;
    /// <summary>
    /// Unit master id whose banner is the only tappable one in the level-up tutorial.
    /// </summary>
    const int TUTORIAL_LVUP_UNIT_ID = 131;
    /// <summary>
    /// These two steps are compared against userData.Tutorial. The party step switches binding and
    /// recycling to the tutorial variants and disables the header buttons. The level-up step
    /// removes long-tap detail and also disables the buttons.
    /// </summary>
    const int TUTORIAL_STEP_PARTY = 26;
    const int TUTORIAL_STEP_LVUP = 24;
    const int TUTORIAL_ARROW_DOWN = 2;
    const int TUTORIAL_CURSOL_TYPE = 2;
    public List<PartyData> CopyData = new List<PartyData>();
    /// <summary>
    /// Set by the caller to run the skill-upgrade tutorial. setBannerData then enables only the
    /// first banner, and UpdateItem clears the flag after the first edit returns.
    /// </summary>
    public bool isSkillUpGradeTuto = false;
    /// <summary>
    /// User unit id of the single tappable banner in the skill-upgrade tutorial. Recycled banners
    /// are compared against it.
    /// </summary>
    long tutoUnitUniqId;
    /// <summary>
    /// Arrow objects parented to tutorial banners. Every destroy also nulls the field, so the null
    /// checks decide whether a new arrow is made.
    /// </summary>
    GameObject TutorialFocusIcon01 = null;
    GameObject TutorialFocusIcon02 = null;

    GameObject unitDetailV2;

    public GameObject BackGround;
    /// <summary>
    /// Called with the tapped user unit id when type is SORTIE.
    /// </summary>
    public System.Action<long> SortieGuildRaid;
    /// <summary>
    /// Animator whose SceneAnimFlag the guild raid close coroutines clear.
    /// </summary>
    public Animator MyAnim;

    /// <summary>
    /// Wires the three header buttons with UniRx. Each subscription ignores clicks during
    /// multi-touch or while Escape is held, and First().Repeat() takes one click, then subscribes
    /// again for the next.
    /// </summary>
    private void Start()
    {
        SortButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First().Repeat()
            .Subscribe(_ => 
            {
                SortPopupInstance().Active();
            });

        RemoveButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First().Repeat()
            .Subscribe(_ => 
            {
                // The response carries only the request. change and priv stay unset for a removal.
                Response response = new Response(request);
                // Restores the header title saved when the list opened, then edits the party and
                // notifies the caller.
                Singleton<GameSceneManager>.Instance.SetHeaderName(prevName);
                UnitRemove();
                if (request.RemoveCallback != null) request.RemoveCallback(response);
            });

        SortDramRollButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First().Repeat()
            .Subscribe(_ => 
            {
                StartCoroutine(SetSortDramRoll());
            });

        // チュートリアルではボタンを切る
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == TUTORIAL_STEP_PARTY ||
            Singleton<GameDataManager>.Instance.userData.Tutorial == TUTORIAL_STEP_LVUP)
        {
            IsEnableButtons(false);
        }
    }

    /// <summary>
    /// ボタン非/活性化
    /// </summary>
    public void IsEnableButtons(bool isEnable)
    {
        SortButton.interactable         = isEnable;
        RemoveButton.interactable       = isEnable;
        SortDramRollButton.interactable = isEnable;
    }

    /// <summary>
    /// The detail manager and change popup live on their own GameObjects, so they are destroyed
    /// along with this object before the base singleton teardown runs.
    /// </summary>
    protected override void OnDestroy()
    {
        if (Detail != null) Destroy(Detail.gameObject);

        if (changePop != null) Destroy(changePop.gameObject);

        base.OnDestroy();
    }

    /// @brief 使用するアセットの読み込み
    IEnumerator AssetLoadEffect()
    {
        using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Production/UI/pu0014_pre", false, false, 0, string.Empty))
        {
            while (!nm.IsDone) yield return 0;
            // When the bundle fails to load, no effects are placed and the slots stay empty.
            if (nm == null || nm.AssetBundle == null) yield break;
            // The loaded asset is kept as the template that every slot instantiates from.
            Singleton<UnitListObjectV2>.Instance.GimmickEffe = (GameObject)nm.AssetBundle;

            for (int i = 0; i < Singleton<UnitListObjectV2>.Instance.GimmickEffes.Length; i++)
            {
                var obj = Instantiate(Singleton<UnitListObjectV2>.Instance.GimmickEffe);
                obj.transform.SetParent(Singleton<UnitListObjectV2>.Instance.GimmickEffes[i].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                // レイヤーをUIに切り替えておく
                Transform[] ts = obj.GetComponentsInChildren<Transform>(true);
                foreach (Transform t in ts)
                {
                    // Every descendant, inactive ones included, gets layer 22, the same layer
                    // SetGimmickArea applies to the gimmick area.
                    t.gameObject.layer = 22;
                }
            }
        }
    }

    /// <summary>
    /// Resets the centering state and hooks ChangeCenterObj to the scroller's Start event, so a new
    /// drag releases the enlarged banner. PanelRect is the scroll content that ButtonUpdate
    /// measures.
    /// </summary>
    private void InitUnitListController()
    {
        scrollcenter.Automatic = false;
        PanelRect = scrollcenter.GetComponent<ScrollRect>().content;
        Centersize = 0;
        AnimationFlag = false;
        CenterTimeCount = 0;
        scrollcenter.Start.AddListener(ChangeCenterObj);
    }

    /// <summary>
    /// 変更ポップアップの初期化
    /// </summary>
    private void initChangePopup()
    {
        // A new popup is instantiated on every call. PartyChangePopInstance calls this each time,
        // so every tap that reaches PartyUnitChange gets a fresh popup.
        GameObject obj = Singleton<UnitListInstanceV2>.Instance.InstanceUnitChangePopup();
        changePop = obj.GetComponent<PartyChangePopV2>();

        // The request is handed over only when it exists, which leaves the popup without one if a
        // tap could happen before SetUserUnitData.
        if (request != null)
        {
            changePop.request = request;
        }
    }

    public PartyChangePopV2 PartyChangePopInstance()
    {
        initChangePopup();
        return changePop;
    }

    public UnitSortControllerV2 SortPopupInstance()
    {
        // Created on first use and reused afterwards, so the sort settings object survives between
        // openings of the popup.
        if (SortController == null)
        {
            GameObject obj = (GameObject)Instantiate(SortPopPrefab, Vector3.zero, Quaternion.identity);
            // フッターの親に配置
            obj.transform.SetParent(FooderController.Instance.transform.parent);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
            SortController = obj.GetComponent<UnitSortControllerV2>();
            SortController.controller = this;
            // After layout under the footer's parent, the popup is re-parented to this controller,
            // and Unity destroys it together with the list.
            SortController.gameObject.transform.SetParent(SortController.controller.transform);
        }
        return SortController;
    }

    /// @brief 一覧の生成
    public void SetUserUnitData(Request request)
    {
        // Raised before the coroutine starts, so a SetUnitList coroutine started right afterwards
        // sees banner creation as in progress and waits for it.
        createTanzaku = true;
        StartCoroutine(SetUserUnitDataCoroutine(request));
    }

    // ユニット作成数
    int createCount = 0;
    /// <summary>
    /// True while SetUserUnitDataCoroutine is still spawning banners. The SetUnitList coroutines
    /// keep binding new banners until it drops.
    /// </summary>
    bool createTanzaku;
    IEnumerator SetUserUnitDataCoroutine(Request request)
    {
        this.request = request;

        InitUnitListController();

        // Banner count is the smaller of MaxListCount and the unit count: 30 units give 12
        // banners, and 5 units give 5.
        int count = MaxListCount > request.userUnit.Count ? request.userUnit.Count : MaxListCount;

        // Skills取得
        if (type == ListType.SKILL_UP_GRADE)
        {
            // Skill data is fetched first because SortUserUnit and the banner code read
            // SkillMaxData in the skill list.
            Singleton<UnitListDataV2>.Instance.GetSkillData();
        }
        // UnitCount holds all units, not just the number of banners. Recycling relies on that
        // difference to cycle data through the fixed banner pool.
        UnitCount = request.userUnit.Count;

        for (int i = 0; i < count; i++)
        {
            GameObject obj = Singleton<UnitListInstanceV2>.Instance.InstanceTanzaku(PanelRect);
            UnitListClickV2 list = obj.GetComponent<UnitListClickV2>();
            list.scroll = scrollcenter;
            list.unit = this;
            // In the party tutorial step the banners are created but not recorded in TanzakuObj,
            // and the loop never yields, so creation finishes within this frame.
            if (Singleton<GameDataManager>.Instance.userData.Tutorial != TUTORIAL_STEP_PARTY)
            {
                TanzakuObj.Add(obj);
                createCount++;
                // Yields after every maxCreateCount banners and after the last one. Five banners
                // are spread over frames of 2, 2 and 1.
                if (createCount >= maxCreateCount || i >= count - 1)
                {
                    yield return 0;
                    createCount     = 0;
                }
            }
        }

        createTanzaku = false;
    }

    /// @brief 上部リストの初期化
    public void SetUnitList(bool isSpUnitList)
    {
        isUnitChange = isSpUnitList;
        StartCoroutine(SetUnitListCoroutine());
    }

    /// <summary>
    /// Banners created so far by SetUserUnitDataCoroutine, in creation order. The SetUnitList
    /// coroutines bind them as they appear.
    /// </summary>
    List<UnityEngine.GameObject> TanzakuObj = new List<UnityEngine.GameObject>();
    /// <summary>
    /// Header title in place before the list opened. The back action and the remove button restore
    /// it.
    /// </summary>
    public string prevName;

    /// <summary>
    /// Builds the plain list. It saves the header, prepares sorting and gimmicks, binds the banners
    /// already created and registers the back action. It then waits frame by frame for banners
    /// still being created.
    /// </summary>
    IEnumerator SetUnitListCoroutine()
    {
        StopCoroutine("AssetLoadEffect");
        // Restarting by name cancels an effect load left running from an earlier open before a new
        // one begins.
        StartCoroutine("AssetLoadEffect");

        prevName = Singleton<GameSceneManager>.Instance.GetHeaderName();
        // Pairs with DeleteQuestComprehensionClass in the back action, so the sort helpers see
        // quest data only while this list is open.
        UnitSortV2.SetQuestComprehensionClass(Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.isSelectUnitLobby);

        SetSortName();
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_List);
        BackGround.SetActive(true);

        // No unit is being replaced here, so no banner is marked as the current one, and the
        // remove button is both disabled and hidden.
        Unit = 0;

        RemoveButton.interactable = false; 
        RemoveButton.gameObject.SetActive(false);

        // The mode is the one the caller set before this call (SORTIE for the sortie lists, LV_UP
        // for the level-up list), so SetInitItem sorts and binds the taps under it.
        SetInitItem();

        SetGimmickArea();

         // 戻るボタンの処理
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<GameSceneManager>.Instance.SetHeaderName(prevName);
            UnitSortV2.DeleteQuestComprehensionClass();

            if (EndAction != null) EndAction();
        });

        // 当たり判定を作る
        Singleton<UnitListInstanceV2>.Instance.InstanceUnitListCollider();

        // チュートリアル
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != TUTORIAL_STEP_PARTY)
        {
            int instanceCount = 0;

            {
                // Item is rebuilt from TanzakuObj only when creation is still running. Otherwise
                // the binding that SetInitItem just made is kept.
                if (createTanzaku) Item.Clear();
                while (createTanzaku)
                {
                    scrollcenter.initBanner(UnitCount);

                    // instanceCount carries over between frames, so each newly created banner is
                    // bound exactly once.
                    while (instanceCount < TanzakuObj.Count)
                    {
                        UnitListClickV2.ItemObjData item = new UnitListClickV2.ItemObjData();
                        setItemData(ref item, instanceCount, TanzakuObj[instanceCount].transform.localPosition.x);
                        Item.Add(item);
                        UnitListClickV2 click = TanzakuObj[instanceCount].GetComponent<UnitListClickV2>();
                        click.Set(item, request.CurrentEditParty, Unit, Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.QuestGimmickList);

                        setTanzakuEvent(TanzakuObj[instanceCount]);

                        instanceCount++;
                    }
                    // Waits a frame so SetUserUnitDataCoroutine can create its next batch before
                    // this loop checks createTanzaku again.
                    yield return 0;
                }
            }
        }

        // 当たり判定を破壊
        Singleton<UnitListInstanceV2>.Instance.DestroyUnitListCollider();
    }

    /// @brief 引数アリの上部リスト
    public void SetUnitList(UserUnitData unit)
    {
        // Entry point for replacing one specific party member. The given unit becomes Unit.
        StartCoroutine(SetUnitListCoroutine(unit));
    }

    /// @brief 上部リストの初期化
    IEnumerator SetUnitListCoroutine(UserUnitData unit)
    {
        StopCoroutine("AssetLoadEffect");
        StartCoroutine("AssetLoadEffect");

        prevName = Singleton<GameSceneManager>.Instance.GetHeaderName();
        UnitSortV2.SetQuestComprehensionClass(Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.isSelectUnitLobby);

        SetSortName();
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Change);

        // Stored before SetInitItem so setItemData marks this unit's banner as selected.
        Unit = unit.id;

        // In Multi scenes, slot 0 cannot be removed.
        bool multiLeaderChange = (request.sceneType == SceneType.Multi) && (request.CurrentEditUnitIndex == 0);
        // Removal is allowed unless EmptyCount() is 3 or more, the unit id is 0, or it is Multi
        // slot 0. A Solo party with EmptyCount() 1, editing unit 45 in slot 2, gives true.
        bool result = !(request.CurrentEditParty.EmptyCount() >= 3 || unit.id == 0 || multiLeaderChange);

        RemoveButton.interactable = result;
        // Forces change-mode tap handling whatever the caller set earlier.
        isUnitChange = true;

        SetInitItem();

        /// @note ギミック部屋の処理
        SetGimmickArea();

        // 戻るボタンの処理
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<GameSceneManager>.Instance.SetHeaderName(prevName);
            UnitSortV2.DeleteQuestComprehensionClass();

            if (EndAction != null) EndAction();
        });

        // 当たり判定を作る
        Singleton<UnitListInstanceV2>.Instance.InstanceUnitListCollider();

        // チュートリアル
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != TUTORIAL_STEP_PARTY)
        {
            int instanceCount = 0;

            {
                if (createTanzaku) Item.Clear();
                while (createTanzaku)
                {
                    scrollcenter.initBanner(UnitCount);

                    while (instanceCount < TanzakuObj.Count)
                    {
                        UnitListClickV2.ItemObjData item = new UnitListClickV2.ItemObjData();
                        setItemData(ref item, instanceCount, TanzakuObj[instanceCount].transform.localPosition.x);
                        Item.Add(item);
                        UnitListClickV2 click = TanzakuObj[instanceCount].GetComponent<UnitListClickV2>();
                        click.Set(item, request.CurrentEditParty, Unit, Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.QuestGimmickList);

                        setTanzakuEvent(TanzakuObj[instanceCount]);

                        instanceCount++;
                    }
                    yield return 0;
                }
            }
        }
        
        // 当たり判定を破壊
        Singleton<UnitListInstanceV2>.Instance.DestroyUnitListCollider();
    }

    /// <summary>
    /// ユニットの配列での上部リスト表示
    /// </summary>
    public void SetUnitListNpc(List<UserUnitData> unit)
    {
        // Entry point used when several units are already chosen. Their ids go into Units instead
        // of Unit.
        StartCoroutine(SetUnitListNpcCoroutine(unit));
    }

    /// @brief 上部リストの初期化
    IEnumerator SetUnitListNpcCoroutine(List<UserUnitData> unit)
    {
        StopCoroutine("AssetLoadEffect");
        StartCoroutine("AssetLoadEffect");

        prevName = Singleton<GameSceneManager>.Instance.GetHeaderName();
        UnitSortV2.SetQuestComprehensionClass(Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.isSelectUnitLobby);

        SetSortName();
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Change);

        // Cleared first so ids from an earlier open do not remain marked.
        Units.Clear();

        SetGimmickArea();

        // Units is filled before SetInitItem because setItemData reads it to mark selection.
        for (int i = 0; i < unit.Count; i++)
        {
            Units.Add(unit[i].id);
        }

        RemoveButton.gameObject.SetActive(false);
        isUnitChange = true;

        SetInitItem();

        // 戻るボタンの処理
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<GameSceneManager>.Instance.SetHeaderName(prevName);
            UnitSortV2.DeleteQuestComprehensionClass();
            if (EndAction != null) EndAction();
        });

        // 当たり判定を作る
        Singleton<UnitListInstanceV2>.Instance.InstanceUnitListCollider();

        // チュートリアル
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != TUTORIAL_STEP_PARTY)
        {
            int instanceCount = 0;

            {
                if (createTanzaku) Item.Clear();
                while (createTanzaku)
                {
                    scrollcenter.initBanner(UnitCount);
                    while (instanceCount < TanzakuObj.Count)
                    {
                        UnitListClickV2.ItemObjData item = new UnitListClickV2.ItemObjData();
                        setItemData(ref item, instanceCount, TanzakuObj[instanceCount].transform.localPosition.x);
                        Item.Add(item);
                        UnitListClickV2 click = TanzakuObj[instanceCount].GetComponent<UnitListClickV2>();
                        click.Set(item, request.CurrentEditParty, Unit, Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.QuestGimmickList);

                        setTanzakuEvent(TanzakuObj[instanceCount]);

                        instanceCount++;
                    }
                    yield return 0;
                }
            }
        }

        // 当たり判定を破壊
        Singleton<UnitListInstanceV2>.Instance.DestroyUnitListCollider();
    }

    /// <summary>
    /// ギミック部屋の初期処理
    /// </summary>
    private void SetGimmickArea()
    {
        if (Singleton<UnitListDataV2>.Instance.QuestGimmickList == null || Singleton<UnitListDataV2>.Instance.QuestGimmickList.Count == 0) return;

        // リスト表示
        Singleton<UnitListObjectV2>.Instance.GimmickArea.SetActive(true);

        // Gimmick i uses GimmickIcons[i] and GimmickEffes[i], so the gimmick count must not exceed
        // either array.
        for (int i = 0; i < Singleton<UnitListDataV2>.Instance.QuestGimmickList.Count; i++)
        {
            var gi = Singleton<UnitListInstanceV2>.Instance.InstanceGimmickIcon(Singleton<UnitListObjectV2>.Instance.GimmickIcons[i].transform);
            var gic = gi.GetComponent<GimmickIconController>();
            gic.GimmickId = Singleton<UnitListDataV2>.Instance.QuestGimmickList[i].id;
            gic.GimmickLv = Singleton<UnitListDataV2>.Instance.QuestGimmickList[i].level;
            gic.Init();
            // Dictionary.Add throws on a repeated key, so gimmick ids must be unique and must not
            // still be registered from an earlier open.
            Singleton<UnitListDataV2>.Instance.GimmickIconList.Add(gic.GimmickId, gic);
            Singleton<UnitListDataV2>.Instance.GimmickEffectList.Add(gic.GimmickId, Singleton<UnitListObjectV2>.Instance.GimmickEffes[i]);
        }

        // レイヤーをUIに切り替えておく
        Transform[] ts = Singleton<UnitListObjectV2>.Instance.GimmickArea.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in ts)
        {
            t.gameObject.layer = 22;
        }
    }

    /// @brief ユニット部屋外へ移動
    public void UnitListEndAction()
    {
        // Started by name, so it can also be stopped by name like the other close coroutines.
        StartCoroutine("EndListAnimation");
    }

    /// <summary>
    /// Plays the close animation with input blocked, waits ListAnimationTime for it, then restores
    /// input and destroys the list objects. The collider and the back button stay off for the whole
    /// wait.
    /// </summary>
    IEnumerator EndListAnimation()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        // 当たり判定を作る
        Singleton<UnitListInstanceV2>.Instance.InstanceUnitCollider();

        Singleton<UnitMainV2Object>.Instance.UnitListV2.GetComponent<Animator>().SetBool("SceneAnimFlag", false);
        Singleton<UnitMainV2Object>.Instance.CoverBg.GetComponent<Animator>().SetBool("UnitBgFlag", false);

        if (Singleton<UnitMainV2Data>.Instance.OpenSoloAction != null)
        {
            Singleton<UnitMainV2Data>.Instance.OpenSoloAction();
        }
        // The main controller's SetUnitChange runs before the list goes away. The change view is
        // then moved first among its siblings so it draws behind the rest.
        Singleton<UnitMainV2Controller>.Instance.SetUnitChange();

        Singleton<UnitMainV2Object>.Instance.UnitChangeV2.transform.SetAsFirstSibling();

        yield return new WaitForSeconds(ListAnimationTime);
        // In the party tutorial step the back button stays off and the tutorial check runs
        // instead.
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != TUTORIAL_STEP_PARTY)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }
        else
        {
            Singleton<UnitMainV2Controller>.Instance.TutorialPartyCheck();
        }

        // Starts the skill-upgrade tutorial on the main screen only in the unit scene with that
        // tutorial flag set on the user data.
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2 && GameDataManager.Instance.userData.isSkillUpGradeTuto)
        {
            Singleton<UnitV2Controller>.Instance.SetSkillUpGradeTutorial();
        }

        if (Singleton<UnitMainV2Object>.Instance.TelopBaseSolo != null)
        {
            Singleton<UnitMainV2Object>.Instance.TelopBaseSolo.SetActive(true);
        }
        // 当たり判定を破壊
        Singleton<UnitListInstanceV2>.Instance.DestroyUnitCollider();

        // カバー背景を破壊
        Singleton<UnitMainV2Instance>.Instance.DestroyCoverBg();

        // Colliders and the cover background go first, and the list itself is destroyed last.
        Singleton<UnitMainV2Instance>.Instance.DestroyUnitList();
    }

    /// @brief ユニット部屋外へ移動
    public void GuildRaidUnitListEndAction()
    {
        // Same close sequence for the guild raid screen, using MyAnim, after which the raid
        // controller destroys the list.
        StartCoroutine("GuildRaidEndListAnimation");
    }

    IEnumerator GuildRaidEndListAnimation()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        // 当たり判定を作る
        Singleton<UnitListInstanceV2>.Instance.InstanceUnitCollider();

        MyAnim.SetBool("SceneAnimFlag", false);

        yield return new WaitForSeconds(ListAnimationTime);
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != TUTORIAL_STEP_PARTY)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }
        else
        {
            Singleton<UnitMainV2Controller>.Instance.TutorialPartyCheck();
        }
        // 当たり判定を破壊
        Singleton<UnitListInstanceV2>.Instance.DestroyUnitCollider();

        // The guild raid controller owns this list instance, so the list is removed through it
        // rather than by destroying this object directly.
        Singleton<GuildRaidController>.Instance.CtrlInstance.DestroyUnitList();
    }

    /// @brief ユニット部屋外へ移動
    public void LobbyGuildRaidUnitListEndAction()
    {
        // Same close sequence, with the lobby manager destroying the list at the end.
        StartCoroutine("LobbyGuildRaidEndListAnimation");
    }

    IEnumerator LobbyGuildRaidEndListAnimation()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        // 当たり判定を作る
        Singleton<UnitListInstanceV2>.Instance.InstanceUnitCollider();

        MyAnim.SetBool("SceneAnimFlag", false);

        yield return new WaitForSeconds(ListAnimationTime);
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != TUTORIAL_STEP_PARTY)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }
        else
        {
            Singleton<UnitMainV2Controller>.Instance.TutorialPartyCheck();
        }
        // 当たり判定を破壊
        Singleton<UnitListInstanceV2>.Instance.DestroyUnitCollider();

        Singleton<LobbyManager>.Instance.DestroyUnitList();
    }

    /// @brief クエスト部屋外へ移動
    public void QuestRoomGuildRaidUnitListEndAction()
    {
        // Same close sequence, with the guild manager destroying the list at the end.
        StartCoroutine("QuestRoomGuildRaidEndListAnimation");
    }

    IEnumerator QuestRoomGuildRaidEndListAnimation()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        // 当たり判定を作る
        Singleton<UnitListInstanceV2>.Instance.InstanceUnitCollider();

        MyAnim.SetBool("SceneAnimFlag", false);

        yield return new WaitForSeconds(ListAnimationTime);
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != TUTORIAL_STEP_PARTY)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }
        else
        {
            Singleton<UnitMainV2Controller>.Instance.TutorialPartyCheck();
        }
        // 当たり判定を破壊
        Singleton<UnitListInstanceV2>.Instance.DestroyUnitCollider();

        Singleton<Guild.GuildManager>.Instance.DestroyUnitList();
    }

    /// @brief マイページへ移動
    public void MypageGuildRaidUnitListEndAction()
    {
        // Same close sequence, with the MypageManager beside MypageObject destroying the list at
        // the end.
        StartCoroutine("MypageGuildRaidEndListAnimation");
    }

    IEnumerator MypageGuildRaidEndListAnimation()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        // 当たり判定を作る
        Singleton<UnitListInstanceV2>.Instance.InstanceUnitCollider();

        MyAnim.SetBool("SceneAnimFlag", false);

        yield return new WaitForSeconds(ListAnimationTime);
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != TUTORIAL_STEP_PARTY)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }
        else
        {
            Singleton<UnitMainV2Controller>.Instance.TutorialPartyCheck();
        }
        // 当たり判定を破壊
        Singleton<UnitListInstanceV2>.Instance.DestroyUnitCollider();

        SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().DestroyUnitList();
    }

    /// @brief チャットへ移動
    public void ChatGuildRaidUnitListEndAction()
    {
        // Same close sequence, with the ChatUIController beside ChatUIObject destroying the list
        // at the end.
        StartCoroutine("ChatGuildRaidEndListAnimation");
    }

    IEnumerator ChatGuildRaidEndListAnimation()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        // 当たり判定を作る
        Singleton<UnitListInstanceV2>.Instance.InstanceUnitCollider();

        MyAnim.SetBool("SceneAnimFlag", false);

        yield return new WaitForSeconds(ListAnimationTime);
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != TUTORIAL_STEP_PARTY)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }
        else
        {
            Singleton<UnitMainV2Controller>.Instance.TutorialPartyCheck();
        }
        // 当たり判定を破壊
        Singleton<UnitListInstanceV2>.Instance.DestroyUnitCollider();

        Singleton<ChatUIObject>.Instance.gameObject.GetComponent<ChatUIController>().DestroyUnitList();
    }

    /// <summary>
    /// Rebuilds the list contents for the current request. It sorts, releases any centered banner,
    /// clears Item, resets the scroller, then binds the banners through setBannerData.
    /// </summary>
    public void SetInitItem()
    {
        SetInitItemCoroutine();
    }

    private void SetInitItemCoroutine()
    {

        // sort must be ready before binding, because setItemData indexes it by item number.
        sort = SortUserUnit(request.CurrentEditParty, request.userUnit);

        ChangeCenterObj();

        Item.Clear();

        scrollcenter.initBanner(UnitCount);

        setBannerData();
    }

    /// @brief ユニット一覧データをリストにして持つ
    public List<UnitSortV2.Result> SortUserUnit(PartyData party, Dictionary<long, UserUnitData> UnitDic)
    {
        
        // Copied into a new list because RemoveAll below edits it, and the source held by
        // GameDataManager must stay whole.
        List<UnitSortV2.Result> List = new List<UnitSortV2.Result>(GameDataManager.Instance.userUnitData.ListData);
        
        List<UnitSortV2.Result> Units = new List<UnitSortV2.Result>();
        List<UnitSortV2.Result> LvUpComp = new List<UnitSortV2.Result>();
        List<UnitSortV2.Result> Comp = new List<UnitSortV2.Result>();

        // Job filter bits come from PlayerPrefs, under a separate key in the lobby. A missing key
        // gives -1, which has every bit set, so every unit passes.
        int PriorityJobFlag = Singleton<UnitListDataV2>.Instance.isSelectUnitLobby == true ?
                                    PlayerPrefs.HasKey("UnitPriorityJobFlags_Lobby") == true ? PlayerPrefs.GetInt("UnitPriorityJobFlags_Lobby") : -1 :
                                    PlayerPrefs.HasKey("UnitPriorityJobFlags") == true ? PlayerPrefs.GetInt("UnitPriorityJobFlags") : -1;
        // Element filter bits follow the same rule as the job bits: lobby key or normal key, and
        // -1 when unset.
        int PriorityElementFlag = Singleton<UnitListDataV2>.Instance.isSelectUnitLobby == true ?
                                    PlayerPrefs.HasKey("UnitPriorityElementFlags_Lobby") == true ? PlayerPrefs.GetInt("UnitPriorityElementFlags_Lobby") : -1 :
                                    PlayerPrefs.HasKey("UnitPriorityElementFlags") == true ? PlayerPrefs.GetInt("UnitPriorityElementFlags") : -1;

        // 検索フラグに該当するデータを取得
        Units.AddRange(List.FindAll(x => RefineSearch(x, PriorityJobFlag, PriorityElementFlag)));

        // コントローラー側には不要なのでUnitsリストに変わり映えしたものを入れて退避する
        List.RemoveAll(x => RefineSearch(x, PriorityJobFlag, PriorityElementFlag));

        // FindAll and RemoveAll used the same predicate, so each unit is now in exactly one of
        // Units and List.
        if (Units.Count != 0)
        {
            // UnitSortV2.Sort works on UserUnitData, so the entries are cast down for sorting and
            // cast back to Result afterwards.
            List<UserUnitData> tmp = Units.ConvertAll(x => (UserUnitData)x);

            // The saved sort type is an int. Enum.Parse reads its decimal string back as a
            // SortType.
            UnitSortV2.Sort((UnitSortV2.SortType)Enum.Parse(typeof(UnitSortV2.SortType), UnitSortV2.LoadSortDefaultType().ToString()), tmp, party.Clone());

            Units = tmp.ConvertAll(x => (UnitSortV2.Result)x);
            Units.ForEach(x => x.isOutUnit = false);
        }
        if (List.Count != 0)
        {
            List<UserUnitData> tmp = List.ConvertAll(x => (UserUnitData)x);

            UnitSortV2.Sort((UnitSortV2.SortType)Enum.Parse(typeof(UnitSortV2.SortType), UnitSortV2.LoadSortDefaultType().ToString()), tmp, party.Clone());

            List = tmp.ConvertAll(x => (UnitSortV2.Result)x);
            List.ForEach(x => x.isOutUnit = true);

            Units.AddRange(List);
        }
        // Level-up list: a unit at its rarity's full limit-break count and at max level goes to
        // the end.
        if (type == ListType.LV_UP)
        {
            // Iterates a copy because Units is modified inside the loop.
            LvUpComp = new List<UnitSortV2.Result>(Units);
            foreach (UnitSortV2.Result UnitData in LvUpComp)
            {
                if (CacheManager.RarityMasterData[UnitData.unitDM.rarity.ToString()].limit_break_value == UnitData.limit_over_num
                    && UnitData.level == UnitData.max_lv)
                {
                    Comp.Add(UnitData);
                    Units.Remove(UnitData);
                }
            }
        }
        else if (type == ListType.SKILL_UP_GRADE)
        {
            // Skill list: units flagged in SkillMaxData move to the end, again iterating a copy.
            LvUpComp = new List<UnitSortV2.Result>(Units);
            foreach (UnitSortV2.Result UnitData in LvUpComp)
            {
                if (Singleton<UnitListDataV2>.Instance.SkillMaxData[UnitData.id])
                {
                    Units.Remove(UnitData);
                    Comp.Add(UnitData);
                }
            }
        }
        // Finished units keep their sorted order among themselves at the tail.
        if (Comp.Count != 0)
        {
            Units.AddRange(Comp);
        }

        return Units;
    }

    /// @brief 選択中の項目で渡されたユニットデータを検索
    private bool RefineSearch(UserUnitData data, int job_select, int element_select)
    {
        int job = job_select >> (data.unitDM.job_id - 1);
        job &= 0x1;
        int element = element_select >> (data.unitDM.use_element);
        element &= 0x1;
        return (job == 1) && (element == 1) ? true : false;
    }

    /// <summary>
    /// Opens the sort drum roll with touches and the back button blocked while it lays out. The
    /// back button is then set to close it.
    /// </summary>
    private IEnumerator SetSortDramRoll()
    {
        Singleton<UnitListInstanceV2>.Instance.InstanceUnitCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        var obj = Singleton<UnitListInstanceV2>.Instance.InstanceSortDramRoll();
        var ctrlDram = obj.GetComponent<ScrollDramRollController>();

        // The arguments are the fling stop speed and the snap time; the rows are the prefab's
        // ContentsList. Each row's SortType is its index, so the rows must follow the SortType order.
        ctrlDram.Init(20, 0.175f);
        for (int i = 0; i < ctrlDram.ContentsList.Count; i++)
        {
            var sort = ctrlDram.ContentsList[i].GetComponent<UnitSortDramRollList>();
            sort.CtrlDram = ctrlDram;
            // SortType is the row index, which the drum roll rows and SetSortName's labels share.
            sort.SortType = i;

            sort.Init();
        }

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<UnitListInstanceV2>.Instance.DestroySortDramRoll();
        });

        // 強引に隠して描画をずらして座標を強制セットしたら元に戻す(描画できる状態でないと座標の初期化されない
        ctrlDram.GetComponent<RectTransform>().localPosition = new Vector3(1000, 1000, 0);
        yield return 0;
        ctrlDram.GetComponent<RectTransform>().localPosition = Vector3.zero;
        // Scrolls to the row of the current sort type, because row index equals SortType.
        ctrlDram.SetContentPosition(ctrlDram.ContentsList[UnitSortV2.LoadSortDefaultType()].GetComponent<RectTransform>().anchoredPosition);

        // Input is released only after the one-frame layout pass, so the roll is never touched in
        // its hidden position.
        Singleton<UnitListInstanceV2>.Instance.DestroyUnitCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// Assigns tap and long-tap behaviour for one banner. ClickCallback and LongTapCallback are
    /// nulled first because banners are rebound as they recycle. In change mode the tap depends on
    /// type and a long tap opens the detail screen. Otherwise a tap opens the detail screen.
    /// </summary>
    private void setTanzakuEvent(GameObject tanzaku)
    {
        UnitListClickV2 tanzakuClick = tanzaku.GetComponent<UnitListClickV2>();
        tanzakuClick.ClickCallback = null;
        tanzakuClick.LongTapCallback = null;

        if (isUnitChange)
        {
            tanzakuClick.ListType = type;

            // Level-up list: a tap opens level-up while the unit is below max level, otherwise
            // limit break while breaks remain, and does nothing once both are complete.
            if (type == ListType.LV_UP)
            {
                tanzakuClick.ClickSkillCallback = new UnityEngine.Events.UnityAction<UserUnitData>(data =>
                {
                    if (data.max_lv != data.level)
                    {
                        InstanceLvUp();

                        Singleton<UnitLvUpControllerV2>.Instance.UnitData = data;
                        // UpdateItem runs when the level-up screen ends and refreshes this list.
                        Singleton<UnitLvUpControllerV2>.Instance.EndAction = UpdateItem;
                        Singleton<UnitLvUpControllerV2>.Instance.CameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);
                        Singleton<UnitLvUpControllerV2>.Instance.Init();
                        // Remembered so UpdateItem can find the edited unit and recenter on it.
                        CenterUnit_id = data.id;
                    }
                    else if (data.limit_over_num != CacheManager.RarityMasterData[data.unitDM.rarity.ToString()].limit_break_value)
                    {
                        Singleton<UnitListInstanceV2>.Instance.InstanceLimitBreak();

                        Singleton<BreakLimitControllerV3>.Instance.Type = BreakLimitControllerV3.LimitBreakType.UNIT_LIST;
                        Singleton<BreakLimitControllerV3>.Instance.Init(data);
                        // Limit break reports back through LvStatusAction, which refreshes the
                        // list the same way.
                        Singleton<BreakLimitControllerV3>.Instance.LvStatusAction = UpdateItem;
                        CenterUnit_id = data.id;
                    }
                });
            }

            else if (type == ListType.SKILL_UP_GRADE)
            {
                tanzakuClick.ClickSkillCallback = new UnityEngine.Events.UnityAction<UserUnitData>(data =>
                {
                    InstanceSkillUpGrade();

                    Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto = isSkillUpGradeTuto;
                    // UpdateItem is passed as the close callback, as with level-up.
                    Singleton<UnitDetailControllerV2>.Instance.InitUnitSkill(data, UpdateItem);
                    Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);
                    CenterUnit_id = data.id;

                    // Tapping the tutorial banner removes its arrow.
                    if (TutorialFocusIcon01 != null)
                    {
                        Destroy(TutorialFocusIcon01);
                        TutorialFocusIcon01 = null;
                    }
                });
            }
            else if (type == ListType.SORTIE)
            {
                // Sortie list: the tap only forwards the id. Without a SortieGuildRaid handler it
                // does nothing.
                tanzakuClick.ClickCallback = new UnityEngine.Events.UnityAction<long>(unit_id =>
                {
                    if (SortieGuildRaid != null)
                    {
                        SortieGuildRaid(unit_id);
                    }
                });
            }
            else
            {
                // Party change list: taps go to PartyUnitChange, which may open the change popup.
                tanzakuClick.ClickCallback = new UnityEngine.Events.UnityAction<long>(unit_id =>
                {
                    PartyUnitChange(unit_id);
                });
            }

            // The level-up tutorial gets no long-tap detail.
            if (GameDataManager.Instance.userData.Tutorial == TUTORIAL_STEP_LVUP) return;

            tanzakuClick.LongTapCallback = new UnityEngine.Events.UnityAction<long>(unit_id =>
            {
                Singleton<UnitListInstanceV2>.Instance.CreateUnitDetail();

                if (UnitDetailAction != null)
                    Singleton<UnitDetailControllerV2>.Instance.SetMaltiDetail(UnitDetailAction);

                // Each scene registers its own UI cameras with the detail screen. Other scenes add
                // none.
                switch (Singleton<GameSceneManager>.Instance.nowSceneName)
                {
                    case SCENE_NAME.UnitV2:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);
                        break;

                    case SCENE_NAME.Solo:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<Solo.SoloData>.Instance.SoloUICamera);
                        break;

                    case SCENE_NAME.MultiLoby:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<LobbyObject>.Instance.UICamera);
                        break;

                    case SCENE_NAME.Mypage:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(SingletonMonoBehaviour<MypageObject>.Instance.UICamera);
                        break;
                    case SCENE_NAME.BattleLobby:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(PhotonSingleton<BattleLobby.BattleLobbyManager>.Instance.UnitListCamera.GetComponent<Camera>());
                        break;
                    case SCENE_NAME.Guild:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<Guild.GuildObjects>.Instance.CanvasUICamera);
                        break;
                    case SCENE_NAME.GuildRaid:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<GuildRaidController>.Instance.CtrlData.UICamera);
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<GuildRaidController>.Instance.CtrlData.BgCamera);
                        break;

                    default:
                        // なにもしない
                        break;
                }
                Singleton<UnitDetailDataV2>.Instance.ChangeSkinCallback = request.ChangeSkinCallback;

                Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData = new QuestComprehensionClass();
                Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData = Singleton<UnitListDataV2>.Instance.QuestComprehensionData;
                Singleton<UnitDetailControllerV2>.Instance.Init(Singleton<GameDataManager>.Instance.userUnitData.GetData(unit_id), UpdateItem);
                // Scrolling stays frozen while the detail is open. UpdateItem, passed as the close
                // callback, turns it back on.
                MyScrollRect.enabled = false;
                CenterUnit_id = unit_id;

                Singleton<UnitDetailDataV2>.Instance.isUnitList = true;
            });
        }
        else
        {
            // Outside change mode a tap opens the detail screen directly, with the same camera
            // registration except for the guild raid cameras.
            tanzakuClick.ClickCallback = new UnityEngine.Events.UnityAction<long>(unit_id =>
            {

                Singleton<UnitListInstanceV2>.Instance.CreateUnitDetail();
                switch (Singleton<GameSceneManager>.Instance.nowSceneName)
                {
                    case SCENE_NAME.UnitV2:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);
                        break;

                    case SCENE_NAME.Solo:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<Solo.SoloData>.Instance.SoloUICamera);
                        break;

                    case SCENE_NAME.MultiLoby:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<LobbyObject>.Instance.UICamera);
                        break;

                    case SCENE_NAME.Mypage:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(SingletonMonoBehaviour<MypageObject>.Instance.UICamera);
                        break;

                    case SCENE_NAME.BattleLobby:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(PhotonSingleton<BattleLobby.BattleLobbyManager>.Instance.UnitListCamera.GetComponent<Camera>());
                        break;
                    case SCENE_NAME.Guild:
                        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<Guild.GuildObjects>.Instance.CanvasUICamera);
                        break;
                    default:
                        // なにもしない
                        break;
                }
                Singleton<UnitDetailControllerV2>.Instance.Init(Singleton<GameDataManager>.Instance.userUnitData.GetData(unit_id), UpdateItem);
                CenterUnit_id = unit_id;
                // Freezes scrolling until UpdateItem runs on close, as in the long-tap path.
                MyScrollRect.enabled = false;
            });
        }
    }

    /// @brief 一覧の再作成
    public void UnitListSort()
    {

       sort = SortUserUnit(request.CurrentEditParty, request.userUnit);

        CenterCloseImmediate();

        Item.Clear();

        scrollcenter.initBanner(UnitCount);

        setBannerData();
    }

    #region ItemManage
    /// <summary>
    /// Chooses the binding in priority order: party tutorial step, level-up tutorial step,
    /// skill-upgrade tutorial flag, then normal.
    /// </summary>
    private void setBannerData()
    {
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == TUTORIAL_STEP_PARTY)
        {
            TutorialSetBannerData();
        }
        else if(Singleton<GameDataManager>.Instance.userData.Tutorial == TUTORIAL_STEP_LVUP)
        {
            TutorialLvUpSetBannerData();
        }
        else if (isSkillUpGradeTuto)
        {
            TutorialSkillUpGradeSetBannerData();
        }
        else
        {
            SetBannerData();
        }
    }

    // チュートリアル用情報
    private void TutorialSetBannerData()
    {
        int i = 0;
        foreach (GameObject obj in scrollcenter.Banner)
        {
            UnitListClickV2.ItemObjData item = new UnitListClickV2.ItemObjData();
            setItemData(ref item, i, obj.transform.localPosition.x);
            Item.Add(item);
            UnitListClickV2 click = obj.GetComponent<UnitListClickV2>();
            click.Set(item, request.CurrentEditParty, Unit, Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.QuestGimmickList);
            setTanzakuEvent(obj);

            i++;

            if (TutorialCheckUnitData(item.userUnitId, obj.transform) == true)
            {
                click.click.Interactible = true;
                click.DisableMask.gameObject.SetActive(false);
            }
            else
            {
                click.click.Interactible = false;
                click.DisableMask.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Decides whether the banner for this user unit may be tapped in the party tutorial, and
    /// places the guide arrow. It returns true only when it creates an arrow on this banner. That
    /// happens for the first tutorial unit if the current party has no unit02, otherwise for the
    /// second. A unit already in slot 2 or 3 never qualifies.
    /// </summary>
    bool TutorialCheckUnitData(long id, Transform parent)
    {
        // Any unit other than the two tutorial units is disabled. Because banners are recycled, an
        // arrow parented to this banner is dropped as well.
        if (GameDataManager.Instance.userUnitData.Data[id].unitDM.id != TUTORIAL_UNIT_ID && GameDataManager.Instance.userUnitData.Data[id].unitDM.id != TUTORIAL_UNIT_ID_02)
        {
            if (TutorialFocusIcon01 != null && TutorialFocusIcon01.transform.parent == parent)
            {
                Destroy(TutorialFocusIcon01);
                TutorialFocusIcon01 = null;
            }
            else if(TutorialFocusIcon02 != null && TutorialFocusIcon02.transform.parent == parent)
            {
                Destroy(TutorialFocusIcon02);
                TutorialFocusIcon02 = null;
            }

            return false;
        }
        ////========================================================================
        //// チュートリアル用ユニット
        ////========================================================================
        bool hasSupportUnit = false;

        // 現在の編成を確認
        List<PartyData> ListData = new List<PartyData>(Singleton<UnitMainV2Data>.Instance.CloneData);
        // Only the party whose id equals CurrentPartyId is examined.
        for (int i = 0; i < ListData.Count; i++)
        {
            // 現在の編成じゃなかったら次にいく
            if (ListData[i].id != Singleton<UnitMainV2Data>.Instance.CurrentPartyId)
                continue;

            // 現在の編成がサポート編成有り
            if (ListData[i].unit02_id != 0)
            {
                hasSupportUnit = true;
            }

            // すでに編成に入っている場合無効にする
            if (ListData[i].unit02_id == id
                || ListData[i].unit03_id == id)
            {
                if (TutorialFocusIcon01 != null && TutorialFocusIcon01.transform.parent == parent)
                {
                    Destroy(TutorialFocusIcon01);
                    TutorialFocusIcon01 = null;
                }
                else if (TutorialFocusIcon02 != null && TutorialFocusIcon02.transform.parent == parent)
                {
                    Destroy(TutorialFocusIcon02);
                    TutorialFocusIcon02 = null;
                }

                return false;
            }
        }

        // サポートユニットがいない場合、1体目を装着
        if (!hasSupportUnit)
        {
            // If the arrow already exists, further matching banners stay disabled.
            if (GameDataManager.Instance.userUnitData.Data[id].unitDM.id == TUTORIAL_UNIT_ID
                && TutorialFocusIcon01 == null)
            {
                // 矢印を表示させて案内する
                TutorialFocusIcon01 = Singleton<SoloInstance>.Instance.InstanceTutorialCursol(TUTORIAL_CURSOL_TYPE);
                TutorialFocusIcon01.transform.SetParent(parent);
                RectTransform iconRect = TutorialFocusIcon01.GetComponent<RectTransform>();
                iconRect.localScale = Vector3.one;
                // The arrow sits 170 units above the banner center.
                iconRect.localPosition = new Vector3(0, 170, 0);
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (GameDataManager.Instance.userUnitData.Data[id].unitDM.id == TUTORIAL_UNIT_ID_02
                && TutorialFocusIcon02 == null)
            {
                // 矢印を表示させて案内する
                TutorialFocusIcon02 = Singleton<SoloInstance>.Instance.InstanceTutorialCursol(TUTORIAL_CURSOL_TYPE);
                TutorialFocusIcon02.transform.SetParent(parent);
                RectTransform iconRect = TutorialFocusIcon02.GetComponent<RectTransform>();
                iconRect.localScale = Vector3.one;
                iconRect.localPosition = new Vector3(0, 170, 0);
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// レベルアップチュートリアル
    /// </summary>
    private void TutorialLvUpSetBannerData()
    {
        // Level-up tutorial binding: passes null for both quest arguments and enables only the
        // tutorial unit.
        int i = 0;
        foreach (GameObject obj in scrollcenter.Banner)
        {
            UnitListClickV2.ItemObjData item = new UnitListClickV2.ItemObjData();
            setItemData(ref item, i, obj.transform.localPosition.x);
            Item.Add(item);
            UnitListClickV2 click = obj.GetComponent<UnitListClickV2>();
            click.Set(item, request.CurrentEditParty, Unit, null, null);
            setTanzakuEvent(obj);

            i++;

            if (TutorialLvUpCheckUnitData(item.userUnitId, obj.transform) == true)
            {
                click.click.Interactible = true;
                click.DisableMask.gameObject.SetActive(false);
            }
            else
            {
                click.click.Interactible = false;
                click.DisableMask.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// レベルアップチュートリアル用
    /// </summary>
    private bool TutorialLvUpCheckUnitData(long id, Transform parent)
    {
        // Returns true only for TUTORIAL_LVUP_UNIT_ID, which also gets a cursor 200 units above
        // it. The cursor is not kept in a field, so each call makes a new one.
        if (GameDataManager.Instance.userUnitData.Data[id].unitDM.id != TUTORIAL_LVUP_UNIT_ID)
            return false;

        if (GameDataManager.Instance.userUnitData.Data[id].unitDM.id == TUTORIAL_LVUP_UNIT_ID)
        {
            GameObject obj = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialCursol(parent, TUTORIAL_CURSOL_TYPE);
            RectTransform rect = obj.GetComponent<RectTransform>();
            rect.localScale = Vector3.one;
            rect.localPosition = new Vector3(0, 200, 0);
        }

        return true;
    }

    /// <summary>
    /// スキルレベルアップ・グレードアップのタッチパーティ情報付与
    /// </summary>
    private void TutorialSkillUpGradeSetBannerData()
    {
        // Skill-upgrade tutorial: only the first banner in sort order is enabled. Its unit id is
        // saved in tutoUnitUniqId so recycling can restore it, and its arrow is created hidden
        // until SetEnableAllow.
        int i = 0;
        foreach (GameObject obj in scrollcenter.Banner)
        {            
            UnitListClickV2.ItemObjData item = new UnitListClickV2.ItemObjData();
            setItemData(ref item, i, obj.transform.localPosition.x);
            Item.Add(item);
            UnitListClickV2 click = obj.GetComponent<UnitListClickV2>();
            click.Set(item, request.CurrentEditParty, Unit, null, null);

            setTanzakuEvent(obj);

            // スキルレベルアップ・グレードアップ処理時のみ
            if (i == 0)
            {
                tutoUnitUniqId = item.userUnitId;
                click.click.Interactible = true;
                click.DisableMask.gameObject.SetActive(false);

                TutorialFocusIcon01 = Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().InstanceArrow(TUTORIAL_ARROW_DOWN);
                TutorialFocusIcon01.transform.SetParent(obj.transform);
                RectTransform iconRect = TutorialFocusIcon01.GetComponent<RectTransform>();
                iconRect.localScale = Vector3.one;
                iconRect.localPosition = new Vector3(0, 200, 0);
                TutorialFocusIcon01.SetActive(false);
            }
            else
            {
                click.click.Interactible = false;
                click.DisableMask.gameObject.SetActive(true);
            }
            i++;
        }
    }

    /// <summary>
    /// Shows the skill tutorial arrow and starts its animation. TutorialFocusIcon01 must already
    /// exist, placed by the skill tutorial binding or by recycling.
    /// </summary>
    public void SetEnableAllow()
    {
        TutorialFocusIcon01.SetActive(true);
        TutorialFocusIcon01.GetComponent<Animator>().SetInteger("TutorialArrowFlag", TUTORIAL_ARROW_DOWN);
    }

    /// <summary>
    /// Normal binding. The DisableMask covers a unit at full limit break and max level in the
    /// level-up list, and a unit with SkillMaxData set in the skill list. Their tap handlers stay
    /// assigned.
    /// </summary>
    private void SetBannerData()
    {
        int i = 0;
        foreach (GameObject obj in scrollcenter.Banner)
        {
            UnitListClickV2.ItemObjData item = new UnitListClickV2.ItemObjData();
            setItemData(ref item, i, obj.transform.localPosition.x);
            Item.Add(item);
            UnitListClickV2 click = obj.GetComponent<UnitListClickV2>();
            click.Set(item, request.CurrentEditParty, Unit, Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.QuestGimmickList);
            setTanzakuEvent(obj);

            i++;

            if (type == ListType.LV_UP && click.View.GetData().limit_over_num == CacheManager.RarityMasterData[click.View.GetData().unitDM.rarity.ToString()].limit_break_value && click.View.GetData().level == click.View.GetData().max_lv)
            {
                click.DisableMask.gameObject.SetActive(true);
            }
            else if (type == ListType.SKILL_UP_GRADE && Singleton<UnitListDataV2>.Instance.SkillMaxData[click.View.GetData().id])
            {
                click.DisableMask.gameObject.SetActive(true);
            }
        }
    }
    #endregion


    /// @brief センターオブジェクトを画面中央に戻す
    public void CenterCloseImmediate()
    {
        // Drops the centered state at once by resetting the timer, clearing the scroller's
        // centering and playing the close loop on the current center. CenterObject itself is kept.
        CenterTimeCount = 0;
        AnimationFlag = false;
        scrollcenter.NoCenter();
        if (CenterObject == null)
        {
            return;
        }
        CenterData.anim.SetBool("UnitListFlag", AnimationFlag);
        CenterData.anim.Play("UnitTanzakuCloseLoop");
        CenterData.click.SetCenterFlag(false);
    }

    /// @brief 一覧の更新
    public void UpdateItem()
    {
        // Called when a detail, level-up or limit-break screen closes. Scrolling is re-enabled
        // even when nothing else changes.
        if (MyScrollRect != null)
        {
            MyScrollRect.enabled = true;
        }

        // When the centered unit's data is unchanged, the existing binding is left alone.
        if (!CheckUpdateUnit())
        {
            return;
        }

        float posX;
        // GetSelectUnitNum re-sorts, so the rebinding below uses the new order.
        int selectNum = GetSelectUnitNum();
        int diff = selectNum - scrollcenter.ObjNum;
        posX = Item.Find(item => item.num == scrollcenter.ObjNum).posX;
        // Target offset extends the current center's posX by one step per position. With posX
        // 1100, a step of 220 (200 plus 20 pitch), the center at 5 and the unit now at 7, the
        // result is 1540.
        posX += (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * diff;

        // The scroll jumps and the enlarged banner resets only when the order moved. CenterObject
        // is nulled so CenterObj chooses again.
        if (selectNum != scrollcenter.ObjNum)
        {
            scrollcenter.MoveImmediate(selectNum, -posX);
            CenterCloseImmediate();
            Centersize = 0;
            CenterSizeMove();
            CenterObject = null;
            CenterData = null;
        }

        // Every live item is recomputed from the new sort and rebound to the banner at the same
        // index.
        for (int i = 0; i < Item.Count; i++)
        {
            UnitListClickV2.ItemObjData item = Item[i];
            setItemData(ref item, Item[i].num, Item[i].posX);
            UnitListClickV2 click = scrollcenter.Banner[i].GetComponent<UnitListClickV2>();
            click.Set(Item[i], request.CurrentEditParty, Unit, Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.QuestGimmickList);

            // Gimmick-break effects are recomputed for the edited unit.
            if (CenterUnit_id == click.View.GetData().id)
            {
                SetGimmickBreakEffect(click.View.GetData().unitDM.id);
            }

            // Level-up list, centered unit: show level-up while below max, limit break while
            // breaks remain, otherwise max.
            if (type == ListType.LV_UP)
            {
                if (CenterUnit_id == click.View.GetData().id)
                {
                    if (click.View.GetData().max_lv != click.View.GetData().level)
                    {
                        click.LvUpInfo.SetActive(true);
                        click.LimitOverInfo.SetActive(false);
                    }
                    else if (click.View.GetData().limit_over_num != CacheManager.RarityMasterData[click.View.GetData().unitDM.rarity.ToString()].limit_break_value)
                    {
                        click.LimitOverInfo.SetActive(true);
                        click.LvUpInfo.SetActive(false);
                    }
                    else
                    {
                        click.LvMax.SetActive(true);
                        click.LimitOverInfo.SetActive(false);
                        click.LvUpInfo.SetActive(false);
                    }
                }

                if (click.View.GetData().limit_over_num == CacheManager.RarityMasterData[click.View.GetData().unitDM.rarity.ToString()].limit_break_value
                    && click.View.GetData().level == click.View.GetData().max_lv)
                {
                    click.DisableMask.gameObject.SetActive(true);
                }
            }
            else if (type == ListType.SKILL_UP_GRADE)
            {
                // Skill list, centered unit: show the max label or the skill list depending on
                // SkillMaxData.
                if (CenterUnit_id == click.View.GetData().id)
                {
                    if (Singleton<UnitListDataV2>.Instance.SkillMaxData[click.View.GetData().id])
                    {
                        click.SkillMaxInfo.SetActive(true);
                        click.SkillListInfo.SetActive(false);
                    }
                    else
                    {
                        click.SkillMaxInfo.SetActive(false);
                        click.SkillListInfo.SetActive(true);
                    }
                }

                if (Singleton<UnitListDataV2>.Instance.SkillMaxData[click.View.GetData().id])
                {
                    click.DisableMask.gameObject.SetActive(true);
                }

                // During the skill tutorial every rebound banner becomes tappable again.
                if (isSkillUpGradeTuto)
                {
                    click.click.Interactible = true;
                }
            }
        }

        // The skill tutorial ends after its first refresh.
        if (isSkillUpGradeTuto)
        {
            isSkillUpGradeTuto = false;
        }
    }

    /// @brief センターユニットのデータに変更があるか
    private bool CheckUpdateUnit()
    {
        UserUnitData current = request.userUnit[CenterUnit_id];
        UserUnitData prev = sort.Find(x => x.id == CenterUnit_id);

        if (current.level != prev.level) return true;
        if (current.accessories_id != prev.accessories_id) return true;
        if (current.accessories_id_2 != prev.accessories_id_2) return true;

        // Weapon arrays are walked by the current array's length.
        for (int i = 0; i < current.main_weapon_ids.Length; i++)
        {
            if (current.main_weapon_ids[i] != prev.main_weapon_ids[i]) return true;
        }
        for (int i = 0; i < current.sub_weapon_ids.Length; i++)
        {
            if (current.sub_weapon_ids[i] != prev.sub_weapon_ids[i]) return true;
        }

        if (current.exp != prev.exp) return true;
        if (current.limit_over_num != prev.limit_over_num) return true;

        if (current.commandList.Count != prev.commandList.Count) return true;
        for (int i = 0; i < current.commandList.Count; i++)
        {
            if (current.commandList[i] != prev.commandList[i]) return true;
        }

        if (current.commandRanks.Count != prev.commandRanks.Count) return true;
        for (int i = 0; i < current.commandRanks.Count; i++)
        {
            if (current.commandRanks[i] != prev.commandRanks[i]) return true;
        }

        if (current.commandIndexList.Count != prev.commandIndexList.Count) return true;
        for (int i = 0; i < current.commandIndexList.Count; i++)
        {
            if (current.commandIndexList[i] != prev.commandIndexList[i]) return true;
        }

        if (current.awake != prev.awake) return true;
        if (current.skin_id != prev.skin_id) return true;

        // Total points are compared last, as a catch-all for changes the individual fields above
        // do not cover.
        if (ComprehensiveExtensions.GetPoint(current, ComprehensiveExtensions.PointOption.ALL) != ComprehensiveExtensions.GetPoint(prev, ComprehensiveExtensions.PointOption.ALL)) return true;

        return false;
    }

    /// @brief 選択中ユニットの並び順を取得
    private int GetSelectUnitNum()
    {
        sort = SortUserUnit(request.CurrentEditParty, request.userUnit);

        int num = 0;
        for (; num < request.userUnit.Count; num++)
        {
            if (sort[num].id == CenterUnit_id)
            {
                return num;
            }
        }
        return num;
    }

    /// @brief 編成ユニットの変更
    public void PartyUnitChange(long Unit_id)
    {
        if (Unit == Unit_id) return;

        if (Units.Count != 0)
        {
            for (int i = 0; i < Units.Count; i++)
            {
                if (Units[i] == Unit_id) return;
            }
        }

        PartyChangePopInstance().SetChange(request.userUnit[Unit_id]);
    }

    private GameObject InstanceLvUp()
    {
        // Only instantiates the canvas. The tap handler then configures
        // UnitLvUpControllerV2.Instance.
        GameObject obj = Instantiate(Singleton<UnitMainV2Object>.Instance.UnitLvUpCanvasPre);
        return obj;
    }

    private GameObject InstanceSkillUpGrade()
    {
        // Only instantiates the detail prefab. The tap handler then initialises its skill view.
        GameObject obj = Instantiate(Singleton<UnitMainV2Object>.Instance.UnitDetailV2Pre);
        return obj;
    }

    /// <summary>
    /// Per-frame layout after the scroller has moved. It updates the center size, places banners
    /// around it and times the centering, and recycles banners only while no center is enlarged.
    /// </summary>
    private void LateUpdate()
    {
        CenterSizeChenge();
        CenterSizeMove();
        CenterObj();

        if (!AnimationFlag)
        {
            ButtonUpdate();
        }
    }

    /// @brief センターオブジェクトの確定
    private void CenterObj()
    {
        // Chooses the center once the same ObjNum has held for AnimationTime (0.2 s by default)
        // while scrollcenter.GetMoveFlag() is true. A new ObjNum restarts the timer.
        if (AnimationFlag || !scrollcenter.GetMoveFlag()) return;

        if (CenterObjNum == scrollcenter.ObjNum)
        {
            CenterTimeCount += Time.deltaTime;
        }
        else
        {
            CenterTimeCount = 0;
            CenterObjNum = scrollcenter.ObjNum;
        }

        if (CenterTimeCount < AnimationTime) return;

        Centersize = 0;
        CenterTimeCount = 0;
        AnimationFlag = true;
        SetCenterObj();

        // If SetCenterObj found no item for ObjNum, the state is reset so the timer runs again.
        if (CenterObject == null)
        {
            CenterTimeCount = 0;
            AnimationFlag = false;
        }
    }

    /// @brief センターオブジェクトの設定
    private void SetCenterObj()
    {
        // Finds the item whose num equals ObjNum, caches its components, marks it centered and
        // starts its enlarge animation. Gimmick effects for its unit are then shown.
        for (int i = 0; i < Item.Count; i++)
        {
            if (Item[i].num != scrollcenter.ObjNum) continue;

            CenterObject = scrollcenter.Banner[i];
            CenterData = new CenterObjData();
            CenterData.anim = CenterObject.GetComponent<Animator>();
            CenterData.click = CenterObject.GetComponent<UnitListClickV2>();
            CenterData.status = CenterObject.GetComponent<UnitStatusController>();
            CenterData.rt = CenterObject.GetComponent<RectTransform>();
            CenterData.click.SetCenterFlag(true);
            CenterData.anim.SetBool("UnitListFlag", AnimationFlag);

            if (CenterData.status.JobMiniIconImage != null)
                CenterData.status.JobMiniIconImage.gameObject.SetActive(true);

            if (AnimationFlag)
            {
                SetGimmickBreakEffect(CenterData.status.GetData().unitDM.id);
            }
            return;
        }
    }

    /// @brief ギミック破壊エフェクトの表示
    public void SetGimmickBreakEffect(int unit_id)
    {
        foreach (KeyValuePair<int, GimmickIconController> icon in Singleton<UnitListDataV2>.Instance.GimmickIconList)
        {
            icon.Value.GimmickNotBreak();
        }
        foreach (KeyValuePair<int, GameObject> effect in Singleton<UnitListDataV2>.Instance.GimmickEffectList)
        {
            effect.Value.SetActive(false);
        }

        if (Singleton<UnitListDataV2>.Instance.QuestGimmickList == null) return;

        bool isBreak = false;
        Dictionary<int, Dictionary<int, EnchantMasterDataModel>> traits = ComboExtensions.GetGimmickBreakTraits(unit_id);
        foreach (KeyValuePair<int, Dictionary<int, EnchantMasterDataModel>> category in traits)
        {
            foreach (KeyValuePair<int, EnchantMasterDataModel> enchant in category.Value)
            {
                foreach (QuestGimmickClass gimmick in Singleton<UnitListDataV2>.Instance.QuestGimmickList)
                {
                    if (CacheManager.GimmickMasterData[gimmick.id.ToString()].gimmick_category_id != category.Key
                        || CacheManager.GimmickMasterData[gimmick.id.ToString()].gimmick_value1 != enchant.Key
                        || enchant.Value.enchant_value3 < gimmick.level)
                        continue;

                    // SetGimmickArea registered every quest gimmick id in both dictionaries.
                    Singleton<UnitListDataV2>.Instance.GimmickIconList[gimmick.id].GimmickBreak();
                    Singleton<UnitListDataV2>.Instance.GimmickEffectList[gimmick.id].SetActive(true);
                    isBreak = true;
                }
            }
        }

        // The break sound plays once, however many gimmicks matched.
        if (isBreak)
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.BreakGimmick);
        }
    }

    /// <summary>
    /// Releases the center when a scroll starts (hooked to scrollcenter.Start) and when the list is
    /// rebuilt. It resets the timer, clears the animator flag and hides the job mini icon.
    /// CenterObject stays assigned, so CenterSizeChenge keeps reading its width.
    /// </summary>
    public void ChangeCenterObj()
    {

        CenterTimeCount = 0;
        AnimationFlag = false;
        scrollcenter.NoCenter();
        if (CenterObject != null)
        {
            CenterData.anim.SetBool("UnitListFlag", AnimationFlag);
            CenterData.click.SetCenterFlag(false);

            if(CenterData.status.JobMiniIconImage != null)
                CenterData.status.JobMiniIconImage.gameObject.SetActive(false);
           }
    }

    /// @brief Updateの終了時処理
    private void ButtonUpdate()
    {
        float EndLength = (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * scrollcenter.ItemLengthHalf + ((scrollcenter.ButtonSize.x + scrollcenter.Pitch) / 2);
        float MaxLength = (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * UnitCount / 2 - ((scrollcenter.ButtonSize.x + scrollcenter.Pitch) * scrollcenter.ItemLengthHalf);

        float minPos = 0;
        float maxPos = 0;

        if (PanelRect.localPosition.x > MaxLength)
        {
            maxPos = PanelRect.localPosition.x - MaxLength;
            maxPos -= (scrollcenter.ButtonSize.x + scrollcenter.Pitch);
        }
        else if (PanelRect.localPosition.x < -MaxLength)
        {
            minPos = -MaxLength - PanelRect.localPosition.x;
            minPos -= (scrollcenter.ButtonSize.x + scrollcenter.Pitch);
        }

        foreach (GameObject obj in scrollcenter.Banner)
        {
            RectTransform tran = obj.GetComponent<RectTransform>();
            float Position = PanelRect.localPosition.x + tran.localPosition.x;
            if (Position > EndLength)
            {
                MoveNumber--;
            }
            if (Position < -EndLength)
            {
                MoveNumber++;
            }
        }
        PanelInit();
    }
    /// <summary>
    /// 大きさ
    /// </summary>
    private void CenterSizeChenge()
    {
        if (CenterObject != null)
        {
            Centersize = (CenterData.rt.sizeDelta.x - scrollcenter.ButtonSize.x) / 2;
        }
    }

    /// @brief サイズ変更処理
    private void CenterSizeMove()
    {
        for (int i = 0; i < Item.Count; i++)
        {
            if (Item[i].num != CenterObjNum)
            {
                if (Item[i].num > CenterObjNum)
                {
                    scrollcenter.Banner[i].transform.localPosition = new Vector3(Item[i].posX + Centersize, 0, 0);
                }
                else
                {
                    scrollcenter.Banner[i].transform.localPosition = new Vector3(Item[i].posX - Centersize, 0, 0);
                }
            }
            else
            {
                scrollcenter.Banner[i].transform.localPosition = new Vector3(Item[i].posX, 0, 0);
            }

        }
    }

    /// @brief 上部リストの送りの挿入
    private void PanelInit()
    {
        // Positive counts move banners from the left end to the right, negative from the right to
        // the left. Either way, MoveNumber then returns to 0.
        if (MoveNumber == 0)
            return;

        if (MoveNumber > 0)
        {
            BannerScrollUp();
        }
        else
        {
            BannerScrollDown();
        }

        MoveNumber = 0;
    }

    /// @brief 上部リストの送りを上に
    private void BannerScrollUp()
    {
        // The party tutorial recycles through the tutorial variant so each new binding runs
        // TutorialCheckUnitData.
        if (GameDataManager.Instance.userData.Tutorial == TUTORIAL_STEP_PARTY)
        {
            TutorialReSetBannerUp();
        }
        else
        {
            ReSetBannerUp();
        }
    }

    /// <summary>
    /// Moves the leftmost banner to the right end once per unit of MoveNumber. It takes number num
    /// + banner count and a posX one step past the last item, so with 12 banners Item[0].num 0
    /// becomes 12. Recycling stops when that number would pass UnitCount − 1, as with num 18, 12
    /// banners and 30 units.
    /// </summary>
    private void ReSetBannerUp()
    {
        GameObject CacheObjB;
        UnitListClickV2.ItemObjData CacheItemDataB;
        int count = scrollcenter.Banner.Count;
        for (int i = 1; MoveNumber >= i; i++)
        {
            CacheItemDataB = Item[0];
            if (CacheItemDataB.num + count > UnitCount - 1)
                {
                    return;
                }
            Item.RemoveAt(0);
            setItemData(ref CacheItemDataB, CacheItemDataB.num + count, Item[Item.Count - 1].posX + scrollcenter.ButtonSize.x + scrollcenter.Pitch);
            Item.Add(CacheItemDataB);
            CacheObjB = scrollcenter.Banner[0];
            scrollcenter.Banner.RemoveAt(0);
            CacheObjB.transform.localPosition = new Vector3(Item[Item.Count - 1].posX, 0, 0);
            // SetAsLastSibling keeps the hierarchy order in step with the list order.
            CacheObjB.transform.SetAsLastSibling();
            UnitListClickV2 click = CacheObjB.GetComponent<UnitListClickV2>();
            click.Set(CacheItemDataB, request.CurrentEditParty, Unit, Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.QuestGimmickList);
            scrollcenter.Banner.Add(CacheObjB);

            // Skill tutorial: recycled banners stay disabled except the saved tutorial unit, and
            // the arrow follows that unit's banner.
            if (isSkillUpGradeTuto)
            {
                if (tutoUnitUniqId != click.View.GetData().id)
                {
                    click.DisableMask.gameObject.SetActive(true);
                    click.click.Interactible = false;

                    if (TutorialFocusIcon01 != null && TutorialFocusIcon01.transform.parent == click.gameObject.transform)
                    {
                        Destroy(TutorialFocusIcon01);
                        TutorialFocusIcon01 = null;
                    }
                }
                else
                {
                    click.DisableMask.gameObject.SetActive(false);
                    click.click.Interactible = true;

                    if (TutorialFocusIcon01 == null)
                    {
                        TutorialFocusIcon01 = Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().InstanceArrow(TUTORIAL_ARROW_DOWN);
                        TutorialFocusIcon01.transform.SetParent(click.gameObject.transform);
                        RectTransform iconRect = TutorialFocusIcon01.GetComponent<RectTransform>();
                        iconRect.localScale = Vector3.one;
                        iconRect.localPosition = new Vector3(0, 200, 0);
                    }
                }
            }
            // Recycled banners get the same disable mask rule as SetBannerData.
            if (type == ListType.LV_UP
                && click.View.GetData().limit_over_num == CacheManager.RarityMasterData[click.View.GetData().unitDM.rarity.ToString()].limit_break_value
                && click.View.GetData().level == click.View.GetData().max_lv)
            {
                click.DisableMask.gameObject.SetActive(true);
            }
            else if (type == ListType.SKILL_UP_GRADE && Singleton<UnitListDataV2>.Instance.SkillMaxData[click.View.GetData().id])
            {
                click.DisableMask.gameObject.SetActive(true);
            }


        }
    }

    /// <summary>
    /// チュートリアル用上方向移動処理
    /// </summary>
    private void TutorialReSetBannerUp()
    {
        GameObject CacheObjB;
        UnitListClickV2.ItemObjData CacheItemDataB;
        int count = scrollcenter.Banner.Count;
        for (int i = 1; MoveNumber >= i; i++)
        {
            CacheItemDataB = Item[0];

            if (CacheItemDataB.num + count > UnitCount - 1)
            {
                return;
            }

            Item.RemoveAt(0);
            setItemData(ref CacheItemDataB, CacheItemDataB.num + count, Item[Item.Count - 1].posX + scrollcenter.ButtonSize.x + scrollcenter.Pitch);
            Item.Add(CacheItemDataB);
            CacheObjB = scrollcenter.Banner[0];
            scrollcenter.Banner.RemoveAt(0);
            CacheObjB.transform.localPosition = new Vector3(Item[Item.Count - 1].posX, 0, 0);
            CacheObjB.transform.SetAsLastSibling();
            UnitListClickV2 click = CacheObjB.GetComponent<UnitListClickV2>();
            click.Set(CacheItemDataB, request.CurrentEditParty, Unit, Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.QuestGimmickList);
            scrollcenter.Banner.Add(CacheObjB);

            if (TutorialCheckUnitData(CacheItemDataB.userUnitId, click.gameObject.transform) == true)
            {
                click.click.Interactible = true;
                click.DisableMask.gameObject.SetActive(false);
            }
            else
            {
                click.click.Interactible = false;
                click.DisableMask.gameObject.SetActive(true);
            }
        }
    }

    private void BannerScrollDown()
    {
        if (GameDataManager.Instance.userData.Tutorial == TUTORIAL_STEP_PARTY)
        {
            TutorialReSetBannerDown();
        }
        else
        {
            ReSetBannerDown();
        }
    }

    /// <summary>
    /// Mirror of ReSetBannerUp. The rightmost banner moves to the left end with num − banner count
    /// and a posX one step before Item[0], so num 15 with 12 banners becomes 3. Recycling stops
    /// when the result would be below 0.
    /// </summary>
    private void ReSetBannerDown()
    {
        GameObject CacheObjB;
        UnitListClickV2.ItemObjData CacheItemDataB;
        int count = scrollcenter.Banner.Count;

        for (int i = -1; MoveNumber <= i; i--)
        {
            CacheItemDataB = Item[Item.Count - 1];

            if (CacheItemDataB.num - count < 0)
            {
                    return;
            }

            Item.RemoveAt(Item.Count - 1);
            setItemData(ref CacheItemDataB, CacheItemDataB.num - count, Item[0].posX - (scrollcenter.ButtonSize.x + scrollcenter.Pitch));
            Item.Insert(0, CacheItemDataB);
            CacheObjB = scrollcenter.Banner[scrollcenter.Banner.Count - 1];
            scrollcenter.Banner.RemoveAt(scrollcenter.Banner.Count - 1);
            // SetAsFirstSibling keeps the hierarchy order in step with the list order.
            CacheObjB.transform.SetAsFirstSibling();
            CacheObjB.transform.localPosition = new Vector3(Item[0].posX, 0, 0);
            UnitListClickV2 click = CacheObjB.GetComponent<UnitListClickV2>();
            click.Set(CacheItemDataB, request.CurrentEditParty, Unit, Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.QuestGimmickList);
            scrollcenter.Banner.Insert(0, CacheObjB);

            if (isSkillUpGradeTuto)
            {
                if (tutoUnitUniqId != click.View.GetData().id)
                {
                    click.DisableMask.gameObject.SetActive(true);
                    click.click.Interactible = false;

                    if (TutorialFocusIcon01 != null && TutorialFocusIcon01.transform.parent == click.gameObject.transform)
                    {
                        Destroy(TutorialFocusIcon01);
                        TutorialFocusIcon01 = null;
                    }
                }
                else
                {
                    click.DisableMask.gameObject.SetActive(false);
                    click.click.Interactible = true;

                    if (TutorialFocusIcon01 == null)
                    {
                        TutorialFocusIcon01 = Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().InstanceArrow(TUTORIAL_ARROW_DOWN);
                        TutorialFocusIcon01.transform.SetParent(click.gameObject.transform);
                        RectTransform iconRect = TutorialFocusIcon01.GetComponent<RectTransform>();
                        iconRect.localScale = Vector3.one;
                        iconRect.localPosition = new Vector3(0, 200, 0);
                    }
                }
            }
            // Recycled banners get the same disable mask rule as SetBannerData.
            if (type == ListType.LV_UP
                && click.View.GetData().limit_over_num == CacheManager.RarityMasterData[click.View.GetData().unitDM.rarity.ToString()].limit_break_value
                && click.View.GetData().level == click.View.GetData().max_lv)
            {
                click.DisableMask.gameObject.SetActive(true);
            }
            else if (type == ListType.SKILL_UP_GRADE && Singleton<UnitListDataV2>.Instance.SkillMaxData[click.View.GetData().id])
            {
                click.DisableMask.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// チュートリアル用下方向移動処理
    /// </summary>
    private void TutorialReSetBannerDown()
    {
        GameObject CacheObjB;
        UnitListClickV2.ItemObjData CacheItemDataB;
        int count = scrollcenter.Banner.Count;

        for (int i = -1; MoveNumber <= i; i--)
        {
            CacheItemDataB = Item[Item.Count - 1];

            if (CacheItemDataB.num - count < 0)
            {
                return;
            }

            Item.RemoveAt(Item.Count - 1);
            setItemData(ref CacheItemDataB, CacheItemDataB.num - count, Item[0].posX - (scrollcenter.ButtonSize.x + scrollcenter.Pitch));
            Item.Insert(0, CacheItemDataB);
            CacheObjB = scrollcenter.Banner[scrollcenter.Banner.Count - 1];
            scrollcenter.Banner.RemoveAt(scrollcenter.Banner.Count - 1);
            CacheObjB.transform.SetAsFirstSibling();
            CacheObjB.transform.localPosition = new Vector3(Item[0].posX, 0, 0);
            UnitListClickV2 click = CacheObjB.GetComponent<UnitListClickV2>();
            click.Set(CacheItemDataB, request.CurrentEditParty, Unit, Singleton<UnitListDataV2>.Instance.QuestComprehensionData, Singleton<UnitListDataV2>.Instance.QuestGimmickList);
            scrollcenter.Banner.Insert(0, CacheObjB);

            if (TutorialCheckUnitData(CacheItemDataB.userUnitId, click.gameObject.transform) == true)
            {
                click.click.Interactible = true;
                click.DisableMask.gameObject.SetActive(false);
            }
            else
            {
                click.click.Interactible = false;
                click.DisableMask.gameObject.SetActive(true);
            }
        }
    }

    /// @brief ユニットの再設定
    public void SetPrivUnit()
    {
        // Copies the formation index and party held by UnitListDataV2 into the request, so later
        // binding and the removal rule read them.
        request.CurrentEditUnitIndex = Singleton<UnitListDataV2>.Instance.FormationIndex;
        request.CurrentEditParty            = Singleton<UnitListDataV2>.Instance.CurrentPartyData;

    }

    /// @brief ユニットリストのデータ参照の作成
    private void setItemData(ref UnitListClickV2.ItemObjData item, int num, float posX)
    {
        item.num                = num;
        item.posX               = posX;
        item.userUnitId         = sort[item.num].id;
        item.isOutUnit          = sort[item.num].isOutUnit;
        // With Units non-empty, selection means membership there. Otherwise it means matching
        // Unit.
        if (Units.Count != 0)
        {
            bool isSelect = false;
            for (int i = 0; i < Units.Count; i++)
            {
                if (item.userUnitId == Units[i])
                {
                    isSelect = true;
                    break;
                }
            }
            item.isSelectUnit   = isSelect;
        }
        else
        {
            item.isSelectUnit   = item.userUnitId == Unit;
        }
        item.isUnitChange       = isUnitChange;
        // The leader is the unit id at the party's leaderIndex.
        item.isLeader           = item.userUnitId == request.CurrentEditParty.GetleaderId(request.CurrentEditParty.leaderIndex);
        item.isParty            = request.CurrentEditParty.isPartyUnit(item.userUnitId);
    }

    /// <summary>
    /// 編成からユニットを外し、外したユニットがリーダーなら残りのユニットをリーダーにする
    /// </summary>
    public bool UnitRemove()
    {
        // 元のリーダーIDを保持
        long originalLeaderId = Singleton<UnitListDataV2>.Instance.CurrentPartyData.GetleaderId(Singleton<UnitListDataV2>.Instance.CurrentPartyData.leaderIndex);

        // 部隊の表示を合わせに行く
        if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit01_id == Singleton<UnitListDataV2>.Instance.CurrentUnitData.id)
        {
            // Only the first slot holding the unit is cleared, checked in order 1 to 4.
            Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(1, 0);
        }
        else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit02_id == Singleton<UnitListDataV2>.Instance.CurrentUnitData.id)
        {
            Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(2, 0);
        }
        else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit03_id == Singleton<UnitListDataV2>.Instance.CurrentUnitData.id)
        {
            Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(3, 0);
        }
        else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit04_id == Singleton<UnitListDataV2>.Instance.CurrentUnitData.id)
        {
            Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(4, 0);
        }

        // When the leader was removed, the first filled slot in order 1 to 4 becomes leader.
        // Removing a slot 1 leader with slot 2 filled passes slot 2's unit id to SetleaderIndex.
        // With every slot empty the leader is left as it was.
        if (originalLeaderId == Singleton<UnitListDataV2>.Instance.CurrentUnitData.id)
        {
            if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit01_id != 0)
            {
                Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetleaderIndex(Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit01_id);
            }
            else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit02_id != 0)
            {
                Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetleaderIndex(Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit02_id);
            }
            else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit03_id != 0)
            {
                Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetleaderIndex(Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit03_id);
            }
            else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit04_id != 0)
            {
                Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetleaderIndex(Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit04_id);
            }
        }
        // Returns true on every path.
        return true;
    }

    /// <summary>
    /// ソートの名前をPrefsから持ってくる
    /// </summary>
    public void SetSortName()
    {
        // The labels are indexed by the saved sort type, so the array must follow SortType order
        // and the saved value must be 0 to 9.
        string[] SortName = new string[] { "総合力", "パーティ", "レア度", "レベル", "体力", "攻撃力", "素早さ", "入手順", "名前(昇順)", "名前(降順)" };
        Singleton<UnitListDataV2>.Instance.SortInfoText.text = SortName[UnitSortV2.LoadSortDefaultType()];
    }
}
