/*
 * Drives the equipment screen for one unit. Init reads the unit's record from GameDataManager,
 * fills the slot icons and the stat and point texts, builds the first page of main-weapon rows,
 * and starts coroutines that load the unit model and its backdrop. Four focus buttons switch
 * between main weapon, sub weapon, artifact and talisman. The two weapon foci share one paged list
 * rebuilt by MakeWeaponList, while the two accessory foci hand the list to AccessoryControllerV2
 * and AccessoryListControllerV2. Equip changes come back through the UpdateEquipWeapon and
 * ArtifactAction callbacks, which reload my_unit_data and redraw texts, icons and the model's
 * weapon meshes. IsAnim and IsMakeList gate input while a switch or list build is running, and
 * IsTop or IsDetail must be set before Init because they choose which caller cameras and
 * singletons are used and how EndAnim tears the screen down.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using System.Collections.Generic;
using UnityEngine.Events;

#region 各種enum

/// <summary>
/// Identifies which of the four slot buttons is focused. NowFocusType holds the value, and each
/// focus button ignores clicks while its own value is current. The two weapon values lead to the
/// paged weapon list and the two accessory values to the accessory list.
/// </summary>
public enum EquipFocusType
{
    MAIN_WEAPON = 0,
    SUB_WEAPON = 1,
    ARTIFACT = 2,
    TALISMAN = 3,
}
#endregion

public class EquipTopController : MonoBehaviour
{
    #region 定数
    /// <summary>
    /// Number of rows on each weapon-list page. Page counts round up: 45 weapons give 45 / 20 = 2
    /// with a remainder of 5, so 3 pages, while 40 weapons give exactly 2.
    /// </summary>
    public const int WeaponMaxPageNum = 20;
    /// <summary>
    /// Layer written onto every transform of the unit model, including weapon parts attached later
    /// by UpdateWeaponModel, so the whole model sits on one layer for camera culling.
    /// </summary>
    private const int UnitStatusLayer = 27;
    #endregion

    #region Inspectorアタッチオブジェクト
    public RawImage MainWeaponIcon;               /// <summary>メイン武器のアイコン表示</summary>
    public Text MainWeaponAwakeText;              /// <summary>メイン武器の覚醒値テキスト表示</summary>
    public GameObject MainWeaponAwakeMax;         /// <summary>メイン武器の覚醒値が最大かどうか</summary>
    public RawImage SubWeaponIcon;                /// <summary>サブ武器のアイコン表示</summary>
    public Text SubWeaponAwakeText;               /// <summary>サブ武器の覚醒値テキスト表示</summary>
    public GameObject SubWeaponAwakeMax;          /// <summary>サブ武器の覚醒値が最大かどうか</summary>
    public RawImage ArtifactIcon;                 /// <summary>アーティファクトのアイコン表示</summary>
    public RawImage TalismanIcon;                 /// <summary>護符のアイコン表示</summary>
    public Button MainWeaponBtn;                  /// <summary>メイン武器ボタン</summary>
    public Button SubWeaponBtn;                   /// <summary>サブ武器ボタン</summary>
    public Button ArtifactBtn;                    /// <summary>アーティファクトボタン</summary>
    public Button TalismanBtn;                    /// <summary>護符ボタン</summary>
    /// <summary>
    /// Set by MakeWeaponList to the int value of the EquipWeaponType being listed. The sort button
    /// and SortUpdate cast it back to choose the slot, so it tracks the last weapon list built, not
    /// the focused button.
    /// </summary>
    public int now_slot;                                            /// <summary>現在表示中のスロット</summary>
    /// <summary>
    /// Replaced with the fresh GameDataManager entry after each weapon or accessory change. Code
    /// that reads it before that reload sees the previous equipment.
    /// </summary>
    public UserUnitData my_unit_data;                               /// <summary>対象ユニットのユニットデータ</summary>
    public GameObject MainWeaponFocus;            /// <summary>メイン武器ボタンのフォーカス</summary>
    public GameObject SubWeaponFocus;             /// <summary>サブ武器ボタンのフォーカス</summary>
    public GameObject ArtifactFocus;              /// <summary>アーティファクトボタンのフォーカス</summary>
    public GameObject TalismanFocus;              /// <summary>護符ボタンのフォーカス</summary>
    public Text PageText;                         /// <summary>ページインデックススの項目数表示用</summary>
    public Button LeftArrowBtn;                   /// <summary>左ページボタン</summary>
    public Button RightArrowBtn;                  /// <summary>右ページボタン</summary>
    public GameObject WeaponContent;              /// <summary>武器リストが格納されているコンテンツオブジェクト</summary>
    public GameObject WeaponListObject;           /// <summary>武器1つサイズのオブジェクト情報</summary>
    public GameObject UnitModel;                  /// <summary>ユニットモデルの表示</summary>
    public GameObject UnitModelParent;            /// <summary>ユニットモデルの親</summary>
    public GameObject UnitBackGroundParent;       /// <summary>ユニットモデルの背景モデル</summary>
    public GameObject weaponListBaseDetailObj;    /// <summary>武器のステータスオブジェクト</summary>
    public WeaponListBaseDetailController weaponListBaseDetailController; /// <summary>武器のステータスコントローラー</summary>
	/// <summary>現在のフォーカスタイプ</summary>
    public EquipFocusType NowFocusType;
    /// <summary>
    /// True while MakeWeaponList is rebuilding rows. The focus buttons and page arrows drop clicks
    /// until it is cleared at the end of the build, which can be several frames later.
    /// </summary>
    public bool IsMakeList;
    /// <summary>
    /// One-based page shown in the weapon list, written by MakeWeaponList. The arrows pass it minus
    /// or plus one, and UpdateEquipWeapon rebuilds this same page after an equip.
    /// </summary>
    public int NowPageNum = 1;
    public UnityEngine.UI.Scrollbar WeaponScrollBar;
    /// <summary>
    /// Optional callback stored by Init and handed unchanged to every weapon row and to the stat
    /// panel controller. It may be null.
    /// </summary>
    Action MultiAction;
    public Button SortBtn;                        /// <summary>ソートボタン</summary>
    public RawImage BackGroundImage;              /// <summary>背景用imege</summary>
    public Text SortText;
    public Text UnitDefHpValueText;               /// <summary>ユニットの初期HPのテキスト</summary>
    public Text UnitDefAtkValueText;              /// <summary>ユニットの初期ATKのテキスト</summary>
    public Text UnitDefAgiValueText;              /// <summary>ユニットの初期AGIのテキスト</summary>
    public Text UnitPlusHpValueText;              /// <summary>ユニットの装備+HPのテキスト</summary>
    public Text UnitPlusAtkValueText;             /// <summary>ユニットの装備+ATKのテキスト</summary>
    public Text UnitPlusAgiValueText;             /// <summary>ユニットの装備+AGIのテキスト</summary>
    public UnityEngine.Animator UnitEquipAnimator;/// <summary>アニメーター</summary>
    public bool IsTop;                                              /// <summary>Topから呼ばれたか</summary>
    public bool IsDetail;                                           /// <summary>Detailから呼ばれたか</summary>
    public GameObject WeaponList;
    public GameObject AcceList;
    /// <summary>
    /// Follow-up to run after an accessory change. The matching focus coroutine sets it to
    /// UpdateArtifact or UpdateTalisman, and ArtifactAction invokes it last. It stays null until an
    /// accessory focus has been opened.
    /// </summary>
    Action artifactAction = null;
    /// <summary>
    /// True while a focus-switch coroutine runs, including its 0.15 s animation wait, so a second
    /// focus click in that time is ignored.
    /// </summary>
    public bool IsAnim;
    public GameObject dramRollPrefab;      /// <summary>ドラムロール用のプレハブ</summary>
    /// <summary>
    /// Per-job filter flags built once by InitJobSortDic. The default sort in MakeWeaponList and
    /// the drum-roll request both receive this same dictionary.
    /// </summary>
    Dictionary<WeaponJob, bool> JobSortDic;
    public Camera unitEquipCamera;
    public GameObject EmptyTextObj;
    public Animator BackGroundAnim;
    public Text WeaponHaveNumText;
    public Text WeaponMaxNumText;
    public GameObject UnitShadow;
    public WeaponScene weaponScene;
    public Text LightLvText;
    public Text LightLvAddText;
    #endregion

    /// <summary>
    /// Cameras of the screen that opened this one, filled in Init. WaitAnimator disables them after
    /// the opening wait and EndAnim enables them again on exit.
    /// </summary>
    private List<Camera> OtherCameraList = new List<Camera>(); /// <summary>ユニットモデル以外をきり切るカメラ</summary>
    /// <summary>
    /// Sort source rebuilt from now_slot on each sort-button click and passed into the drum-roll
    /// request.
    /// </summary>
    private List<WeaponSortData> DataList = new List<WeaponSortData>();
    /// \brief 背景
    IEnumerator LoadBackGround()
    {
        //背景画像のローディング中は非表示にしておく
        BackGroundImage.enabled = false;

        // Coroutine that hides BackGroundImage, loads this texture bundle through NetworkManager
        // and assigns it. Init loads the same path through the image's UIAssetLoadController
        // instead of starting this coroutine.
        string url = "/Image/Ui_bg/bu0002_tex";

        // The response is polled once per frame until IsDone and is disposed when the using block
        // ends. The image is re-enabled only when the bundle is non-null, so a failed load leaves
        // it hidden.
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true, false))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
            if (nr.AssetBundle != null)
            {
                //テクスチャーが存在する場合のみ常時表示
                BackGroundImage.texture = (Texture2D)nr.AssetBundle;
                BackGroundImage.enabled = true;
            }
        }
    }
    /// <summary>
    /// Loads a prefab bundle the same way, waiting a frame at a time. When it arrives, the prefab
    /// is instantiated under UnitBackGroundParent and its RectTransform is reset at unit scale. A
    /// null bundle adds nothing.
    /// </summary>
    IEnumerator LoadUnitModelBackGround()
    {
        string url = "/Image/Ui_bg/Object/bo0001_pre";

        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true, false))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
            if (nr.AssetBundle != null)
            {
                GameObject pre =  (GameObject)Instantiate(nr.AssetBundle);
                pre.transform.SetParent(UnitBackGroundParent.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(pre, Vector3.one);
            }
        }
    }
    /// <summary>
    /// Entry point after the screen object is created. data is the unit being equipped, and
    /// multiAction is passed on to weapon rows. IsTop or IsDetail must already be set, because the
    /// camera registration here, WaitAnimator and EndAnim all branch on them. The coroutines
    /// started below run alongside the synchronous setup that follows them.
    /// </summary>
    public void Init(UserUnitData data, Action multiAction = null)
    {
        //ヘッダーのUI変更
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Equip);

        // Equip camera depth depends on the current scene: 80 in BattleLobby, 76 in Solo,
        // MultiLoby, Mypage and GuildRaid, and 10 anywhere else. A camera with higher depth draws
        // after, and over, those with lower depth.
        if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.BattleLobby)
        {
            unitEquipCamera.depth = 80;
        }else if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Solo ||
            Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.MultiLoby || 
            Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage ||
            Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GuildRaid)
        {
            unitEquipCamera.depth = 76;
        }
        else
        {
            unitEquipCamera.depth = 10;
        }

        //現在の画面の縦横比
        float normalScreenSize = (float)Screen.width / (float)Screen.height;
        //16:9での画面の縦横比
        float nineRatioScreenSize = 16f / 9f;
        // Ortho size is 3.2 at exactly 16:9 and grows by 2.252 for each unit the aspect falls
        // short of 16/9. A 4:3 screen (1.333) gives 3.2 + 0.444 × 2.252 ≈ 4.2, and a 2:1 screen
        // gives 3.2 − 0.222 × 2.252 ≈ 2.7.
        unitEquipCamera.orthographicSize = 3.2f - (nineRatioScreenSize - normalScreenSize) * -2.252f;
        
        // Owned weapon count and the user's weapon cap are written once here. MakeWeaponList does
        // not touch these texts.
        WeaponHaveNumText.text = Singleton<GameDataManager>.Instance.userWeaponData.Data.Count.ToString();
        WeaponMaxNumText.text = Singleton<GameDataManager>.Instance.userData.weapon_max.ToString();

        // Both flags start the entering animations. EndAnim sets them back to false to play the
        // exit.
        UnitEquipAnimator.SetBool("SceneAnimFlag", true);
        BackGroundAnim.SetBool("UnitBgFlag", true);

        //呼び出し元の画面のカメラを登録
        if (IsTop)
        {
            // Top mode registers the unit UI camera and the four model cameras at UnitCamera
            // indices 0 to 3. Detail mode registers the single detail camera. These cameras are
            // not switched off here; WaitAnimator does that after its wait.
            OtherCameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);

            for(int i = 0; i < 4; i++)
            {
                OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
            }
        }else if(IsDetail)
        {
            OtherCameraList.Add(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera.GetComponent<Camera>());
        }
        // Must be assigned before the coroutines below start, because MakeWeaponList runs
        // synchronously up to its first yield and reads my_unit_data at once.
        my_unit_data = data;

        MultiAction = multiAction;

        // Main weapon is the initial focus marker, matching the main-weapon list that is built
        // first below.
        MainWeaponFocus.SetActive(true);
        SubWeaponFocus.SetActive(false);
        ArtifactFocus.SetActive(false);
        TalismanFocus.SetActive(false);

        //背景の読み込み
        UIAssetLoadController assetLoader = BackGroundImage.GetComponent<UIAssetLoadController>();
        // Background texture is requested through the image's own UIAssetLoadController.
        string url = "/Image/Ui_bg/bu0002_tex";
        assetLoader.Load(url, false, false);
        
        //ジョブ絞り込みを格納しているディクショナリの中身を初期化
        InitJobSortDic(weaponScene);
        //武器リストの作成	
        StartCoroutine(MakeWeaponList(EquipWeaponType.MAIN_WEAPON, 1));
        //ユニットモデルを作成
        StartCoroutine(LoadUnitModel());
        //ユニットモデルにオブジェクトを追加
        StartCoroutine(LoadUnitModelBackGround());

        //ユニット情報の表示
        UnitParameter unit_param = ComboExtensions.GetUnitParameter((int)data.unit_id);

        // Base stat texts come from the GameDataManager entry for this unit id, not from the
        // passed record.
        UnitDefHpValueText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].hp.ToString();
        UnitDefAtkValueText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].atk.ToString();
        UnitDefAgiValueText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].agi.ToString();
        
        // Bonus texts subtract the passed record's stats from GetUnitParameter. With a parameter
        // HP of 1500 and a unit hp of 1200, the HP text shows 300, with no sign added.
        UnitPlusHpValueText.text = (unit_param.HP - data.hp).ToString();
        UnitPlusAtkValueText.text = (unit_param.Atk - data.atk).ToString();
        UnitPlusAgiValueText.text = (unit_param.Agi - data.agi).ToString();

        // In detail mode with quest data, the light level uses the quest-specific GetPoint and
        // adds bonus_value when the quest's element_ids contain the unit's use_element and the
        // bonus is non-zero. For example, a point of 5000 with a bonus of 300 shows 5300.
        if (IsDetail && Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData != null)
        {
            int point = Singleton<UnitDetailDataV2>.Instance.Data.GetPoint(Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
            int up_point = Singleton<UnitDetailDataV2>.Instance.Data.GetEnchantUpPoint(Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
            int bonus_point = 0;
            if (Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.element_ids != null &&
                Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.element_ids.Contains(Singleton<UnitDetailDataV2>.Instance.Data.unitDM.use_element) &&
                Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value != 0)
            {
                up_point += Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value;
                bonus_point = Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value;
            }
            this.LightLvText.text = (point + bonus_point).ToString();
        }
        else
        {
            // Outside that case, the unit's point across all option groups is shown.
            this.LightLvText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].GetPoint(ComprehensiveExtensions.PointOption.ALL).ToString();
        }
        // The added figure is the accessory and weapon part of the point, shown as "(+n)".
        this.LightLvAddText.text = "(+" + Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].GetPoint(ComprehensiveExtensions.PointOption.ACCE | ComprehensiveExtensions.PointOption.WEAPON).ToString() + ")";

        //先に武器関連
        if (data.main_weapon_ids[0] != 0)
        {
            // Slot 0 of main_weapon_ids holds the equipped main weapon, and 0 means empty. With a
            // weapon equipped, the stat panel is shown and the icon is loaded by the weapon's
            // weapon_id.
            weaponListBaseDetailObj.SetActive(true);
            MainWeaponIcon.gameObject.SetActive(true);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(MainWeaponIcon, 12, Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[0]].weapon_id);

            // Awakening 0 shows nothing. Values below 4 show as text, so 2 gives "+2". A value of
            // 4 or more clears the text and shows the max marker instead. Every weapon icon in
            // this class uses the same three-way rule.
            if (Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[0]].awakening != 0)
            {
                if (Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[0]].awakening < 4)
                {
                    MainWeaponAwakeText.text = "+" + Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[0]].awakening.ToString();
                    MainWeaponAwakeMax.SetActive(false);
                }
                else
                {
                    MainWeaponAwakeText.text = "";
                    MainWeaponAwakeMax.SetActive(true);
                }
            }
            else
            {
                MainWeaponAwakeText.text = "";
                MainWeaponAwakeMax.SetActive(false);
            }
            // The stat panel controller receives the equipped weapon record together with
            // UpdateEquipWeapon and MultiAction as its callbacks, then fills its base status.
            weaponListBaseDetailController.Set(Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[0]], EquipWeaponType.MAIN_WEAPON,my_unit_data.id, UpdateEquipWeapon,MultiAction);
            weaponListBaseDetailController.BaseStatusSet();
        }
        else
        {
            // Empty main slot: the panel, icon, awakening text and max marker are all hidden or
            // cleared. The controller is still given the slot type, unit id and callbacks, with a
            // null weapon.
            weaponListBaseDetailObj.SetActive(false);
            MainWeaponIcon.gameObject.SetActive(false);
            MainWeaponAwakeText.text = "";
            MainWeaponAwakeMax.SetActive(false);
            weaponListBaseDetailController.Set(null, EquipWeaponType.MAIN_WEAPON, my_unit_data.id, UpdateEquipWeapon, MultiAction);
        }

        // The sub slot only shows its icon and awakening here; at start the stat panel always
        // follows the main weapon.
        if (data.sub_weapon_ids[0] != 0)
        {
            SubWeaponIcon.gameObject.SetActive(true);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(SubWeaponIcon, 12, Singleton<GameDataManager>.Instance.userWeaponData.Data[data.sub_weapon_ids[0]].weapon_id);

            if (Singleton<GameDataManager>.Instance.userWeaponData.Data[data.sub_weapon_ids[0]].awakening != 0)
            {
                if (Singleton<GameDataManager>.Instance.userWeaponData.Data[data.sub_weapon_ids[0]].awakening < 4)
                {
                    SubWeaponAwakeText.text = "+" + Singleton<GameDataManager>.Instance.userWeaponData.Data[data.sub_weapon_ids[0]].awakening.ToString();
                    SubWeaponAwakeMax.SetActive(false);
                }
                else
                {
                    SubWeaponAwakeText.text = "";
                    SubWeaponAwakeMax.SetActive(true);
                }
            }
            else
            {
                SubWeaponAwakeText.text = "";
                SubWeaponAwakeMax.SetActive(false);
            }
        }
        else
        {
            SubWeaponIcon.gameObject.SetActive(false);
            SubWeaponAwakeText.text = "";
            SubWeaponAwakeMax.SetActive(false);

        }

        // Accessory icons are found in AccessoryUpgradeMasterData by the accessory_id string and
        // then the rank string, and the resulting id is loaded. accessories_id is the artifact
        // slot and accessories_id_2 the talisman slot; each is 0 when empty.
        if (data.accessories_id != 0)
        {
            ArtifactIcon.gameObject.SetActive(true);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ArtifactIcon, 4, CacheManager.AccessoryUpgradeMasterData[Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.accessories_id].accessory_id.ToString()][Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.accessories_id].rank.ToString()].id);
        }
        else
        {
            ArtifactIcon.gameObject.SetActive(false);
        }

        if (data.accessories_id_2 != 0)
        {
            TalismanIcon.gameObject.SetActive(true);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(TalismanIcon, 4, CacheManager.AccessoryUpgradeMasterData[Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.accessories_id_2].accessory_id.ToString()][Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.accessories_id_2].rank.ToString()].id);
        }
        else
        {
            TalismanIcon.gameObject.SetActive(false);
        }

        // Page count for the initial arrow state, rounded up as with WeaponMaxPageNum. With
        // several pages the left arrow starts disabled because page 1 is shown. With one page both
        // arrows are made non-interactable, but their active state is left as it was.
        Dictionary<long, UserWeaponData> dataList = Singleton<GameDataManager>.Instance.userWeaponData.EquipWeaponDataList(my_unit_data, EquipWeaponType.MAIN_WEAPON);

        int max_page = 1;

        if (dataList.Count != 0)
        {
            if (dataList.Count % WeaponMaxPageNum > 0)
            {
                max_page = dataList.Count / WeaponMaxPageNum + 1;
            }
            else
            {
                max_page = dataList.Count / WeaponMaxPageNum;
            }

            PageText.text = "1/" + max_page.ToString();
        }
        else
        {
            PageText.text = "1/1";
        }

        if(max_page > 1)
        {
            LeftArrowBtn.gameObject.SetActive(true);
            RightArrowBtn.gameObject.SetActive(true);
            LeftArrowBtn.interactable = false;
            RightArrowBtn.interactable = true;
        }
        else
        {
            LeftArrowBtn.interactable = false;
            RightArrowBtn.interactable = false;
        }

        // Each focus button passes a click only when no switch or list build is running, its own
        // slot is not already focused, fewer than two touches are down, and Escape is not held.
        // AddTo(this) disposes the subscription when this component's object is destroyed.
        MainWeaponBtn.OnClickAsObservable().Where(x => !IsAnim && !IsMakeList && NowFocusType != EquipFocusType.MAIN_WEAPON 
                                                        && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                                                         {
                                                             StartCoroutine(MainWeaponProcessCoroutine());
                                                         }).AddTo(this);


        SubWeaponBtn.OnClickAsObservable().Where(x => !IsAnim && !IsMakeList && NowFocusType != EquipFocusType.SUB_WEAPON
                                                        && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                                                         {
                                                             StartCoroutine(SubWeaponProcessCoroutine());
                                                         }).AddTo(this);
        

        ArtifactBtn.OnClickAsObservable().Where(x => !IsAnim && !IsMakeList && NowFocusType != EquipFocusType.ARTIFACT
                                                        && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                                                         {
                                                             StartCoroutine(ArtifactProcessCoroutine());
                                                         }).AddTo(this);


        TalismanBtn.OnClickAsObservable().Where(x => !IsAnim && !IsMakeList && NowFocusType != EquipFocusType.TALISMAN
                                                        && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                                                         {
                                                             StartCoroutine(TalismanProcessCoroutine());
                                                         }).AddTo(this); ;


        // Arrows rebuild the neighbouring page of the focused weapon list. The interactable flags
        // that MakeWeaponList sets keep the page within 1 to the page count. Under an accessory
        // focus, the left arrow does nothing.
        LeftArrowBtn.OnClickAsObservable().Where(x => !IsMakeList && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                                                             {
                                                                 if (NowFocusType == EquipFocusType.MAIN_WEAPON)
                                                                         StartCoroutine(MakeWeaponList(EquipWeaponType.MAIN_WEAPON, NowPageNum - 1));
                                                                 else if (NowFocusType == EquipFocusType.SUB_WEAPON)
                                                                         StartCoroutine(MakeWeaponList(EquipWeaponType.SUB_WEAPON, NowPageNum - 1));
                                                             }).AddTo(this);

        // The right arrow treats every focus other than main weapon as the sub-weapon list.
        RightArrowBtn.OnClickAsObservable().Where(x => !IsMakeList && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                                                                 {
                                                                     if (NowFocusType == EquipFocusType.MAIN_WEAPON)
                                                                             StartCoroutine(MakeWeaponList(EquipWeaponType.MAIN_WEAPON, NowPageNum + 1));
                                                                     else
                                                                             StartCoroutine(MakeWeaponList(EquipWeaponType.SUB_WEAPON, NowPageNum + 1));
                                                                 }).AddTo(this);

        // Sort opens a drum-roll picker on the UI canvas, with its scroll area at a fixed anchored
        // offset. The chosen result comes back through the request callback to SortUpdate, which
        // rebuilds page 1 of the slot in now_slot.
        SortBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                                                                 {
                                                                     GameObject dramRoll = Instantiate(dramRollPrefab);
                                                                     dramRoll.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                                                                     Singleton<GameUIManager>.Instance.InitRectTransform(dramRoll, Vector3.one);

                                                                     GameObject DramRollScroll = dramRoll.transform.FindChild("DramRollScrollArea").gameObject;
                                                                     RectTransform DramRollRect = DramRollScroll.GetComponent<RectTransform>();

                                                                     DramRollRect.localPosition = Vector3.zero;
                                                                     DramRollRect.anchoredPosition = new Vector3(-422f, -32, 0);
                                                                     DramRollRect.localScale = Vector3.one;

                                                                     // The sort source is built from now_slot, so it
                                                                     // matches the weapon list last built rather than the
                                                                     // focused button.
                                                                     DataList = new List<WeaponSortData>(WeaponSort.GetEquipWeaponSortData(my_unit_data, (EquipWeaponType)now_slot));
                                                                     WeaponDramRollController.Request Req = new WeaponDramRollController.Request(IsDetail, weaponScene, DataList, JobSortDic, (Complete) =>
                                                                     {
                                                                         SortUpdate(Complete.result);
                                                                     });

                                                                     //このスクリプトをアタッチ
                                                                    ScrollDramRollController scrollDramRollController = dramRoll.GetComponent<ScrollDramRollController>();
                                                                     // ScrollDramRollController is added when the
                                                                     // instantiated picker does not already carry one.
                                                                     // Its first content entry is then hidden before the
                                                                     // request is applied.
                                                                     if(scrollDramRollController == null)
                                                                     {
                                                                         scrollDramRollController = dramRoll.AddComponent<ScrollDramRollController>();
                                                                     }
                                                                     //先頭の項目は非表示
                                                                     scrollDramRollController.ContentsList[0].gameObject.SetActive(false);
                                                                     WeaponDramRollController drollController = dramRoll.GetComponent<WeaponDramRollController>();
                                                                     drollController.Set(Req);
                                                                     drollController.Init();

                                                                 }).AddTo(this);
        //ボタンの設定
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            // Back button runs the exit animation and teardown in EndAnim.
            StartCoroutine(EndAnim());
        });

        // Started by name, so the 0.333 s wait is passed as the coroutine's single argument. The
        // tutorial check starts in the same frame.
        StartCoroutine("WaitAnimator", 0.333f);
        StartCoroutine("SetArtifactTutorial");


    }
    /// <summary>
    /// Continues the artifact tutorial according to userData.tutoArtifact; any other value does
    /// nothing. At 2, it disables the other buttons and spawns the ARTIFACT_2 guide bound to this
    /// controller. At 3, it switches to the artifact focus, starts the accessory tutorial for this
    /// unit, and preselects the first owned accessory whose upgrade-master id is 207. At 4, it
    /// waits, closes the loading and black windows, locks the back button, and hands
    /// EndArtifactTutorial to the adventure controller.
    /// </summary>
    IEnumerator SetArtifactTutorial()
    {
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2)
        {
            //ボタンを無効化
            SetTutorialButton(false);
            Singleton<UnitMainV2Object>.Instance.TutorialGuide = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialUnit();
            TutorialGuideController ctrl = Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>();
            ctrl.SetEquipController(this);
            ctrl.Init(TutorialGuideController.GuideType.ARTIFACT_2);
        }
        else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 3)
        {
            SetTutorialButton(false);
            // yield return on StartCoroutine waits until ArtifactProcessCoroutine has finished.
            // That way the accessory controller already has SlotType 1 and this unit when
            // InitTutorial runs.
            yield return StartCoroutine(ArtifactProcessCoroutine());
            AccessoryControllerV2.Instance.InitTutorial(1, my_unit_data.id);
            foreach (KeyValuePair<long, UserAccessoryData> acceData in Singleton<GameDataManager>.Instance.userAccessoryData.Data)
            {
                // The loop stops at the first match. When nothing matches, PrevItemAcceData stays
                // null, as the focus coroutine left it.
                if (CacheManager.AccessoryUpgradeMasterData[acceData.Value.accessoryDM.id.ToString()][acceData.Value.rank.ToString()].id == 207)
                {
                    AccessoryControllerV2.Instance.PrevItemAcceData = acceData.Value;
                    break;
                }
            }
            StartCoroutine(AccessoryControllerV2.Instance.CtrlList.AccessoryDetail.TutorialCoroutineSetAccessory());
        }
        else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 4)
        {
            SetTutorialButton(false);
            // Two half-second waits frame the window teardown. isTutoWait is cleared and
            // PlayAction assigned only after the second wait.
            yield return new WaitForSeconds(0.5f);
            Singleton<GameSceneManager>.Instance.PlayIOAnim(true);
            Singleton<UnitV2Instance>.Instance.DestroyBlackWindow();
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);

            yield return new WaitForSeconds(0.5f);
            Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
            Singleton<AdventureController>.Instance.ctrlData.PlayAction = EndArtifactTutorial;
        }
    }

    void EndArtifactTutorial()
    {
        // Replaces the tutorial guide with the ARTIFACT_END guide. It is assigned as the adventure
        // controller's PlayAction in the tutoArtifact 4 branch.
        Singleton<UnitMainV2Object>.Instance.TutorialGuide = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialUnit();
        Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.ARTIFACT_END);
    }

    public void SetTutorialButton(bool isActive)
    {
        // Toggles every button of this screen except ArtifactBtn, which is left as it is. The next
        // MakeWeaponList call overwrites the arrows' interactable flags again.
        MainWeaponBtn.interactable = isActive;
        SubWeaponBtn.interactable = isActive;
        TalismanBtn.interactable = isActive;
        SortBtn.interactable = isActive;
        LeftArrowBtn.interactable = isActive;
        RightArrowBtn.interactable = isActive;
    }

    IEnumerator WaitAnimator(float time)
    {
        // Opening guard: it locks the back button and spawns the caller's collider, then waits
        // time seconds for the entering animation. Afterwards it disables the cameras in
        // OtherCameraList and removes the guard. Because the cameras stay on during the wait, the
        // previous screen keeps drawing while this one animates in.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        if (IsTop)
        {
            Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
        }
        else if (IsDetail)
        {
            Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
        }
        yield return new WaitForSeconds(time);

        for (int i = 0; i < OtherCameraList.Count; i++)
        {
            OtherCameraList[i].enabled = false;
        }
        Singleton<BackButtonManager>.Instance.SetEneble(true);

        if (IsTop)
        {
            Singleton<UnitV2Instance>.Instance.DestroyCollider();
        }
        else if(IsDetail)
        {
            Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
        }
    }

    #region メイン武器処理
    /// <summary>メイン武器処理</summary>
    IEnumerator MainWeaponProcessCoroutine()
    {
        // IsAnim blocks other focus clicks during the switch. The EquipChange trigger and the 0.15
        // s wait play only when coming from an accessory focus; a switch between the two weapon
        // foci runs without yielding.
        IsAnim = true;
        if (NowFocusType == EquipFocusType.ARTIFACT || NowFocusType == EquipFocusType.TALISMAN)
        {
            UnitEquipAnimator.SetTrigger("EquipChange");
            yield return new WaitForSeconds(0.15f);
        }

        // Page text and arrows are reset to page 1 from the equip-list count. MakeWeaponList sets
        // them again from its own sorted list once it starts.
        Dictionary<long, UserWeaponData> dataList = Singleton<GameDataManager>.Instance.userWeaponData.EquipWeaponDataList(my_unit_data, EquipWeaponType.MAIN_WEAPON);

        int max_page = 1;

        if (dataList.Count != 0)
        {
            if (dataList.Count % WeaponMaxPageNum > 0)
            {
                max_page = dataList.Count / WeaponMaxPageNum + 1;
            }
            else
            {
                max_page = dataList.Count / WeaponMaxPageNum;
            }

            PageText.text = "1/" + max_page.ToString();
        }
        else
        {
            PageText.text = "1/1";
        }

        if(max_page > 1)
        {
            LeftArrowBtn.gameObject.SetActive(true);
            RightArrowBtn.gameObject.SetActive(true);
            LeftArrowBtn.interactable = false;
            RightArrowBtn.interactable = true;
        }
        else
        {
            LeftArrowBtn.interactable = false;
            RightArrowBtn.interactable = false;
        }

        WeaponList.SetActive(true);
        AcceList.SetActive(false);
        // NowFocusType changes before the list build, so arrow clicks and UpdateEquipWeapon
        // already see the new focus.
        NowFocusType = EquipFocusType.MAIN_WEAPON;
        MainWeaponFocus.SetActive(true);
        SubWeaponFocus.SetActive(false);
        ArtifactFocus.SetActive(false);
        TalismanFocus.SetActive(false);
        // This coroutine is not awaited, so IsAnim is cleared below while rows may still be
        // instantiating. IsMakeList covers that remainder.
        StartCoroutine(MakeWeaponList(EquipWeaponType.MAIN_WEAPON, 1));

        // Stat panel switches to the equipped main weapon, or is hidden and given a null weapon
        // when the slot is empty.
        if (my_unit_data.main_weapon_ids[0] != 0)
        {
            weaponListBaseDetailObj.SetActive(true);
            weaponListBaseDetailController.Set(Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]], EquipWeaponType.MAIN_WEAPON, my_unit_data.id, UpdateEquipWeapon, MultiAction);
            weaponListBaseDetailController.BaseStatusSet();
        }
        else
        {
            weaponListBaseDetailObj.SetActive(false);
            weaponListBaseDetailController.Set(null, EquipWeaponType.MAIN_WEAPON, my_unit_data.id, UpdateEquipWeapon, MultiAction);

        }
        IsAnim = false;

    }
    #endregion

    #region サブ武器処理
    /// <summary>サブ武器処理</summary>
    IEnumerator SubWeaponProcessCoroutine()
    {
        // Follows the same steps as the main-weapon switch, but with the sub slot's list and page
        // count. The sub weapon becomes the subject of the stat panel.
        IsAnim = true;
        if (NowFocusType == EquipFocusType.ARTIFACT || NowFocusType == EquipFocusType.TALISMAN)
        {
            UnitEquipAnimator.SetTrigger("EquipChange");
            yield return new WaitForSeconds(0.15f);
        }

        Dictionary<long, UserWeaponData> dataList = Singleton<GameDataManager>.Instance.userWeaponData.EquipWeaponDataList(my_unit_data, EquipWeaponType.SUB_WEAPON);

        int max_page = 1;

        if (dataList.Count != 0)
        {
            if (dataList.Count % WeaponMaxPageNum > 0)
            {
                max_page = dataList.Count / WeaponMaxPageNum + 1;
            }
            else
            {
                max_page = dataList.Count / WeaponMaxPageNum;
            }

            PageText.text = "1/" + max_page.ToString();
        }
        else
        {
            PageText.text = "1/1";
        }

        if(max_page > 1)
        {
            LeftArrowBtn.gameObject.SetActive(true);
            RightArrowBtn.gameObject.SetActive(true);
            LeftArrowBtn.interactable = false;
            RightArrowBtn.interactable = true;
        }
        else
        {
            LeftArrowBtn.interactable = false;
            RightArrowBtn.interactable = false;
        }
        
        WeaponList.SetActive(true);
        AcceList.SetActive(false);
        NowFocusType = EquipFocusType.SUB_WEAPON;
        MainWeaponFocus.SetActive(false);
        SubWeaponFocus.SetActive(true);
        ArtifactFocus.SetActive(false);
        TalismanFocus.SetActive(false);
        StartCoroutine(MakeWeaponList(EquipWeaponType.SUB_WEAPON, 1));

        if (my_unit_data.sub_weapon_ids[0] != 0)
        {
            weaponListBaseDetailObj.SetActive(true);
            weaponListBaseDetailController.Set(Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.sub_weapon_ids[0]], EquipWeaponType.SUB_WEAPON, my_unit_data.id, UpdateEquipWeapon, MultiAction);
            weaponListBaseDetailController.BaseStatusSet();
        }
        else
        {
            weaponListBaseDetailObj.SetActive(false);
            weaponListBaseDetailController.Set(null, EquipWeaponType.SUB_WEAPON, my_unit_data.id, UpdateEquipWeapon, MultiAction);

        }
        IsAnim = false;
    }

    void UpdateUserUnitdata()
    {
        // Pushes this unit's fresh GameDataManager record into the singleton of the screen that
        // opened this one. In detail mode that is the detail data plus its accessory status
        // refresh; in top mode it is the top screen's unit data. The two flags are checked
        // independently.
        if (IsDetail)
        {
            Singleton<UnitDetailDataV2>.Instance.Data = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id];
            Singleton<UnitDetailMainControllerV2>.Instance.SetAccessoryStatus();

        }
        if (IsTop)
        {
            Singleton<UnitMainV2Data>.Instance.UnitData = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id];
        }
    }

    #endregion
    /// <summary>
    /// Callback handed to the accessory controllers, run after an accessory change. It refreshes
    /// the caller's data, rewrites the stat texts and reloads my_unit_data. In multiplayer detail
    /// mode it notifies the battle lobby, and finally it runs artifactAction so the focused
    /// accessory slot is redrawn.
    /// </summary>
    public void ArtifactAction(long id)
    {
        UpdateUserUnitdata();

        UnitParameter unit_param = ComboExtensions.GetUnitParameter((int)my_unit_data.unit_id);
        
        UnitDefHpValueText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].hp.ToString();
        UnitDefAtkValueText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].atk.ToString();
        UnitDefAgiValueText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].agi.ToString();
     
        UnitPlusHpValueText.text = (unit_param.HP - my_unit_data.hp).ToString();
        UnitPlusAtkValueText.text = (unit_param.Atk - my_unit_data.atk).ToString();
        UnitPlusAgiValueText.text = (unit_param.Agi - my_unit_data.agi).ToString();

        my_unit_data = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id];

        // The lobby is told only in detail mode and only when the detail data is flagged as
        // multiplayer.
        if(IsDetail &&
            Singleton<UnitDetailDataV2>.Instance.IsMulti)
        {
            PhotonSingleton<BattleLobby.BattleLobbyManager>.Instance.UnitDataUpdateAction();
        }

        // artifactAction holds UpdateArtifact or UpdateTalisman, whichever accessory focus was
        // opened last. Both read my_unit_data, so they must run after the reload above.
        if (null != artifactAction)
            artifactAction();
    }

    
    #region アーティファクト処理
    /// <summary>アーティファクト処理</summary>
    IEnumerator ArtifactProcessCoroutine()
    {
        // At tutoArtifact 2, entering this focus advances the tutorial: the cursor is removed and
        // the guide is replaced with ARTIFACT_STR before the switch happens.
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2)
        {
            Singleton<UnitMainV2Instance>.Instance.DestroyTutorialCursol();
            Singleton<UnitMainV2Object>.Instance.TutorialGuide = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialUnit();
            TutorialGuideController ctrl = Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>();
            ctrl.SetEquipController(this);
            ctrl.Init(TutorialGuideController.GuideType.ARTIFACT_STR);
        }

        IsAnim = true;
        // The EquipChange animation plays only when leaving a weapon focus, mirroring the weapon
        // coroutines.
        if (NowFocusType == EquipFocusType.MAIN_WEAPON || NowFocusType == EquipFocusType.SUB_WEAPON)
        {
            UnitEquipAnimator.SetTrigger("EquipChange");
            yield return new WaitForSeconds(0.15f);
        }

        WeaponList.SetActive(false);
        AcceList.SetActive(true);
        NowFocusType = EquipFocusType.ARTIFACT;
        MainWeaponFocus.SetActive(false);
        SubWeaponFocus.SetActive(false);
        ArtifactFocus.SetActive(true);
        TalismanFocus.SetActive(false);

        // SlotType is 1 here and 2 in the talisman coroutine. PrevItemAcceData is cleared, so no
        // accessory stays preselected from an earlier visit.
        AccessoryControllerV2.Instance.SlotType = 1;
        AccessoryControllerV2.Instance.PrevItemAcceData = null;
        AccessoryControllerV2.Instance.SetEpuipData(my_unit_data.id, ArtifactAction);
        AccessoryListControllerV2 Controller = AcceList.GetComponent<AccessoryListControllerV2>();
        // artifactAction is replaced before the list is rebuilt, so a change made from the new
        // list is followed by UpdateArtifact.
        artifactAction = null;
        artifactAction = () =>
        {
            UpdateArtifact();
        };
        // The list is reset, emptied, refilled for this unit with ArtifactAction as its callback,
        // and scrolled back to the start, in that order.
        Controller.InitSelectable();
        Controller.DestroyAccessoryList();
        Controller.SetAccessory(my_unit_data.id, ArtifactAction);
        Controller.ResetScroll();
        IsAnim = false;
    }
    #endregion
    #region 護符処理
    /// <summary>護符処理</summary>
    IEnumerator TalismanProcessCoroutine()
    {
        IsAnim = true;
        if (NowFocusType == EquipFocusType.MAIN_WEAPON || NowFocusType == EquipFocusType.SUB_WEAPON)
        {
            UnitEquipAnimator.SetTrigger("EquipChange");
            yield return new WaitForSeconds(0.15f);
        }

        WeaponList.SetActive(false);
        AcceList.SetActive(true);
        NowFocusType = EquipFocusType.TALISMAN;
        MainWeaponFocus.SetActive(false);
        SubWeaponFocus.SetActive(false);
        ArtifactFocus.SetActive(false);
        TalismanFocus.SetActive(true);

        // Differs from the artifact switch only in SlotType 2, the focus marker and UpdateTalisman
        // as the follow-up. It has no tutorial step.
        AccessoryControllerV2.Instance.SlotType = 2;
        AccessoryControllerV2.Instance.PrevItemAcceData = null;
        AccessoryControllerV2.Instance.SetEpuipData(my_unit_data.id, ArtifactAction);
        AccessoryListControllerV2 Controller = AcceList.GetComponent<AccessoryListControllerV2>();
        artifactAction = null;
        artifactAction = () =>
        {
            UpdateTalisman();
        };
        Controller.InitSelectable();
        Controller.DestroyAccessoryList();
        Controller.SetAccessory(my_unit_data.id, ArtifactAction);
        Controller.ResetScroll();
        IsAnim = false;
    }
    #endregion

    #region 終了処理
    /// <summary>終了アニメーション～終了処理</summary>
    IEnumerator EndAnim()
    {
        // Teardown depends on the caller. In both modes the back button is locked and a collider
        // spawned, the caller's cameras come back on, and the exit animations start. After 0.333 s
        // the caller's scene animation resumes, the guard is removed, and the model and this
        // object are destroyed. With neither flag set, nothing happens.
        if (IsTop)
        {
            Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit);

            // Models in the four party slots are reset first; empty slots are skipped.
            for(int i = 0; i < 4; i++)
            {
                if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel == null)
                    continue;

                Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().ResetUnitModel();
            }

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<UnitChangeV2Instance>.Instance.InstanceUnitCollider();
            for (int i = 0; i < OtherCameraList.Count; i++)
            {
                OtherCameraList[i].enabled = true;
            }
            

            UnitEquipAnimator.SetBool("SceneAnimFlag", false);
            BackGroundAnim.SetBool("UnitBgFlag", false);
            // The focused party member's view is updated with the unit data that
            // UpdateUserUnitdata pushed, so equipment changed here shows on return.
            Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.
                                                GetComponent<PartyViewControllerV2>().
                                                Unit[Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].
                                                UpdateUnitStatus(Singleton<UnitMainV2Data>.Instance.UnitData);

            yield return new WaitForSeconds(0.333f);
            Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", true);
            Singleton<UnitChangeV2Instance>.Instance.DestroyUnitCollider();
            Singleton<BackButtonManager>.Instance.SetEneble(true);

            // UnitModel is destroyed explicitly before this screen object.
            if (UnitModel != null)
                Destroy(UnitModel);

            Destroy(this.gameObject);
        }
        else if (IsDetail)
        {
            Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail);
            // Detail mode rebuilds the detail screen's model and power display so the new
            // equipment appears there.
            Singleton<UnitDetailMainControllerV2>.Instance.DestroyModel();
            Singleton<UnitDetailMainControllerV2>.Instance.InstanceUnitModel();
            Singleton<UnitDetailMainControllerV2>.Instance.SetComprehensivePower();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
            for (int i = 0; i < OtherCameraList.Count; i++)
            {
                OtherCameraList[i].enabled = true;
            }


            UnitEquipAnimator.SetBool("SceneAnimFlag", false);
            BackGroundAnim.SetBool("UnitBgFlag", false);

            yield return new WaitForSeconds(0.333f);
            Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(1);
            Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
            Singleton<BackButtonManager>.Instance.SetEneble(true);

            if (UnitModel != null)
                Destroy(UnitModel);

            Destroy(this.gameObject);
        }
    }

    /// <summary>武器変更処理</summary>
    void UpdateEquipWeapon()
    {
        // Callback for weapon rows and the stat panel after an equip. It refreshes the caller's
        // data first. It then keeps the previous my_unit_data in currentUnit and compares it with
        // the fresh entry, so a change to the slot that is not focused can be detected and
        // redrawn.
        UpdateUserUnitdata();
        UserUnitData currentUnit = my_unit_data;
        my_unit_data = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id];
        //ユニット情報の表示
        UnitParameter unit_param = ComboExtensions.GetUnitParameter((int)my_unit_data.unit_id);

        UnitDefHpValueText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].hp.ToString();
        UnitDefAtkValueText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].atk.ToString();
        UnitDefAgiValueText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].agi.ToString();
        
        UnitPlusHpValueText.text = (unit_param.HP - my_unit_data.hp).ToString();
        UnitPlusAtkValueText.text = (unit_param.Atk - my_unit_data.atk).ToString();
        UnitPlusAgiValueText.text = (unit_param.Agi - my_unit_data.agi).ToString();

        if (IsDetail && Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData != null)
        {
            int point = Singleton<UnitDetailDataV2>.Instance.Data.GetPoint(Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
            int up_point = Singleton<UnitDetailDataV2>.Instance.Data.GetEnchantUpPoint(Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
            int bonus_point = 0;
            if (Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.element_ids != null &&
                Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.element_ids.Contains(Singleton<UnitDetailDataV2>.Instance.Data.unitDM.use_element) &&
                Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value != 0)
            {
                up_point += Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value;
                bonus_point = Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value;
            }
            this.LightLvText.text = (point + bonus_point).ToString();
        }
        else
        {
            this.LightLvText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].GetPoint(ComprehensiveExtensions.PointOption.ALL).ToString();
        }
        this.LightLvAddText.text = "(+" + Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].GetPoint(ComprehensiveExtensions.PointOption.ACCE | ComprehensiveExtensions.PointOption.WEAPON).ToString() + ")";

        //メイン武器選択中
        if (NowFocusType == EquipFocusType.MAIN_WEAPON)
        {
            // Main focus: the sub icon is redrawn only when its id differs from before. The main
            // slot, stat panel and model weapon are always redrawn, and then the current page of
            // the main list is rebuilt.
            if (currentUnit.sub_weapon_ids[0] != my_unit_data.sub_weapon_ids[0])
            {
                if (my_unit_data.sub_weapon_ids[0] != 0)
                {
                    SubWeaponIcon.gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(SubWeaponIcon, 12, Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.sub_weapon_ids[0]].weapon_id);

                    if (Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.sub_weapon_ids[0]].awakening != 0)
                    {
                        if (Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.sub_weapon_ids[0]].awakening < 4)
                        {
                            SubWeaponAwakeText.text = "+" + Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.sub_weapon_ids[0]].awakening.ToString();
                            SubWeaponAwakeMax.SetActive(false);
                        }
                        else
                        {
                            SubWeaponAwakeText.text = "";
                            SubWeaponAwakeMax.SetActive(true);
                        }
                    }
                    else
                    {
                        SubWeaponAwakeText.text = "";
                        SubWeaponAwakeMax.SetActive(false);
                    }
                }
                else
                {
                    SubWeaponIcon.gameObject.SetActive(false);
                    SubWeaponAwakeText.text = "";
                    SubWeaponAwakeMax.SetActive(false);
                }
            }

            if (my_unit_data.main_weapon_ids[0] != 0 )
            {
                weaponListBaseDetailObj.SetActive(true);
                MainWeaponIcon.gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(MainWeaponIcon, 12, Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]].weapon_id);

                if (Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]].awakening != 0)
                {
                    if (Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]].awakening < 4)
                    {
                        MainWeaponAwakeText.text = "+" + Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]].awakening.ToString();
                        MainWeaponAwakeMax.SetActive(false);
                    }
                    else
                    {
                        MainWeaponAwakeText.text = "";
                        MainWeaponAwakeMax.SetActive(true);
                    }
                }
                else
                {
                    MainWeaponAwakeText.text = "";
                    MainWeaponAwakeMax.SetActive(false);
                }
                weaponListBaseDetailController.Set(Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]], EquipWeaponType.MAIN_WEAPON, my_unit_data.id, UpdateEquipWeapon, MultiAction);
                weaponListBaseDetailController.BaseStatusSet();

                // Model weapon meshes follow the main weapon only. A new main weapon is loaded by
                // UpdateWeaponModel, and an empty slot restores the placeholders through
                // UpdateWeaponModelEmpty.
                StartCoroutine(UpdateWeaponModel());
            }
            else
            {
                weaponListBaseDetailObj.SetActive(false);
                MainWeaponIcon.gameObject.SetActive(false);
                MainWeaponAwakeText.text = "";
                MainWeaponAwakeMax.SetActive(false);
                weaponListBaseDetailController.Set(null, EquipWeaponType.MAIN_WEAPON, my_unit_data.id, UpdateEquipWeapon, MultiAction);
                UpdateWeaponModelEmpty();
            }
            StartCoroutine(MakeWeaponList(EquipWeaponType.MAIN_WEAPON, NowPageNum));
        }
        //サブ武器選択中
        else if (NowFocusType == EquipFocusType.SUB_WEAPON)
        {
            // Sub focus: the main icon and the model are updated only when the main id changed.
            // The sub slot and stat panel are always redrawn, and the current sub page is rebuilt.
            if (currentUnit.main_weapon_ids[0] != my_unit_data.main_weapon_ids[0])
            {
                if (my_unit_data.main_weapon_ids[0] == 0)
                {
                    MainWeaponIcon.gameObject.SetActive(false);
                    MainWeaponAwakeText.text = "";
                    UpdateWeaponModelEmpty();
                }
                else
                {
                    MainWeaponIcon.gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(MainWeaponIcon, 12, Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]].weapon_id);

                    if (Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]].awakening != 0)
                    {
                        if (Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]].awakening < 4)
                        {
                            MainWeaponAwakeText.text = "+" + Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]].awakening.ToString();
                            MainWeaponAwakeMax.SetActive(false);
                        }
                        else
                        {
                            MainWeaponAwakeText.text = "";
                            MainWeaponAwakeMax.SetActive(true);
                        }
                    }
                    else
                    {
                        MainWeaponAwakeText.text = "";
                        MainWeaponAwakeMax.SetActive(false);
                    }
                    StartCoroutine(UpdateWeaponModel());
                }
            }

            if (my_unit_data.sub_weapon_ids[0] != 0 )
            {
                weaponListBaseDetailObj.SetActive(true);
                SubWeaponIcon.gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(SubWeaponIcon, 12, Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.sub_weapon_ids[0]].weapon_id);

                if (Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.sub_weapon_ids[0]].awakening != 0)
                {
                    if (Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.sub_weapon_ids[0]].awakening < 4)
                    {
                        SubWeaponAwakeText.text = "+" + Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.sub_weapon_ids[0]].awakening.ToString();
                        SubWeaponAwakeMax.SetActive(false);
                    }
                    else
                    {
                        SubWeaponAwakeText.text = "";
                        SubWeaponAwakeMax.SetActive(true);
                    }
                }
                else
                {
                    SubWeaponAwakeText.text = "";
                    SubWeaponAwakeMax.SetActive(false);
                }
                weaponListBaseDetailController.Set(Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.sub_weapon_ids[0]], EquipWeaponType.SUB_WEAPON, my_unit_data.id, UpdateEquipWeapon, MultiAction);
                weaponListBaseDetailController.BaseStatusSet();
            }
            else
            {
                weaponListBaseDetailObj.SetActive(false);
                SubWeaponIcon.gameObject.SetActive(false);
                SubWeaponAwakeText.text = "";
                SubWeaponAwakeMax.SetActive(false);
                weaponListBaseDetailController.Set(null, EquipWeaponType.SUB_WEAPON, my_unit_data.id, UpdateEquipWeapon, MultiAction);
            }
            StartCoroutine(MakeWeaponList(EquipWeaponType.SUB_WEAPON, NowPageNum));
        }
    }

    /// <summary>アーティファクト変更処理</summary>
    public void UpdateArtifact()
    {
        // Redraws the artifact icon from my_unit_data, so ArtifactAction must reload that record
        // first. It then recomputes the light-level texts by the same rule used in Init.
        if (my_unit_data.accessories_id != 0)
        {

            ArtifactIcon.gameObject.SetActive(true);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ArtifactIcon, 4, CacheManager.AccessoryUpgradeMasterData[Singleton<GameDataManager>.Instance.userAccessoryData.Data[my_unit_data.accessories_id].accessory_id.ToString()][Singleton<GameDataManager>.Instance.userAccessoryData.Data[my_unit_data.accessories_id].rank.ToString()].id);
        }
        else
        {
            ArtifactIcon.gameObject.SetActive(false);
        }
        if (IsDetail && Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData != null)
        {
            int point = Singleton<UnitDetailDataV2>.Instance.Data.GetPoint(Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
            int up_point = Singleton<UnitDetailDataV2>.Instance.Data.GetEnchantUpPoint(Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
            int bonus_point = 0;
            if (Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.element_ids != null &&
                Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.element_ids.Contains(Singleton<UnitDetailDataV2>.Instance.Data.unitDM.use_element) &&
                Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value != 0)
            {
                up_point += Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value;
                bonus_point = Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value;
            }
            this.LightLvText.text = (point + bonus_point).ToString();
        }
        else
        {
            this.LightLvText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].GetPoint(ComprehensiveExtensions.PointOption.ALL).ToString();
        }
        this.LightLvAddText.text = "(+" + Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].GetPoint(ComprehensiveExtensions.PointOption.ACCE | ComprehensiveExtensions.PointOption.WEAPON).ToString() + ")";
    }

    /// <summary>護符変更処理</summary>
    public void UpdateTalisman()
    {
        // Same steps as UpdateArtifact, applied to the talisman slot in accessories_id_2.
        if (my_unit_data.accessories_id_2 != 0)
        {
            TalismanIcon.gameObject.SetActive(true);

            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(TalismanIcon, 4, CacheManager.AccessoryUpgradeMasterData[Singleton<GameDataManager>.Instance.userAccessoryData.Data[my_unit_data.accessories_id_2].accessory_id.ToString()][Singleton<GameDataManager>.Instance.userAccessoryData.Data[my_unit_data.accessories_id_2].rank.ToString()].id);
        }
        else
        {
            TalismanIcon.gameObject.SetActive(false);
        }
        if (IsDetail && Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData != null)
        {
            int point = Singleton<UnitDetailDataV2>.Instance.Data.GetPoint(Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
            int up_point = Singleton<UnitDetailDataV2>.Instance.Data.GetEnchantUpPoint(Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2, Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
            int bonus_point = 0;
            if (Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.element_ids != null &&
                Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.element_ids.Contains(Singleton<UnitDetailDataV2>.Instance.Data.unitDM.use_element) &&
                Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value != 0)
            {
                up_point += Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value;
                bonus_point = Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value;
            }
            this.LightLvText.text = (point + bonus_point).ToString();
        }
        else
        {
            this.LightLvText.text = Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].GetPoint(ComprehensiveExtensions.PointOption.ALL).ToString();
        }
        this.LightLvAddText.text = "(+" + Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_data.id].GetPoint(ComprehensiveExtensions.PointOption.ACCE | ComprehensiveExtensions.PointOption.WEAPON).ToString() + ")";
    }
    #endregion

    #region ユニットモデル作成
    /// <summary>
    /// ユニットモデル作成
    /// </summary>
    IEnumerator LoadUnitModel()
    {
        // Waits briefly before loading the model. Only the lobby pose is requested: Run (id 2), the
        // same animation UnitModelV2 loads.
        yield return new WaitForSeconds(0.1f);
        List<int> basicIds = new List<int>(new int[] { (int)UnitAnimName.Run });

        // The unit bundle is addressed by master unit id and skin id, then polled once per frame
        // until it is done.
        UnitAssetPath unitAsset = new UnitAssetPath(my_unit_data.unitDM.id, my_unit_data.skin_id);
        UnitBundle unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnim(unitAsset, basicIds, true);
        GameObject shadowObj = null;
        while (!unit.IsDone)
        {
            yield return 0;
        }
        UnitModel = unit.InstantiateModel(true);

        // Weapon meshes are swapped only when a main weapon is equipped. Otherwise the model keeps
        // the parts it was built with.
        if (my_unit_data.main_weapon_ids[0] != 0)
        {
            WeaponBundle weapon = Singleton<UnitLoader>.Instance.LoadWeapon(Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]].weapon_id);

            while (!weapon.IsDone)
            {
                yield return 0;
            }

            // The model's first weapon and sub_weapon transforms become hidden placeholders with a
            // _def suffix, which UpdateWeaponModel and UpdateWeaponModelEmpty later look up by
            // name. The shadow anchor is searched only inside this branch, so the shadow below is
            // added only when a main weapon is equipped.
            UnityEngine.Transform[] children = UnitModel.transform.GetComponentsInChildren<UnityEngine.Transform>(true);
            Transform def_main_weapon = null;
            Transform def_sub_weapon = null;
            foreach (Transform child in children)
            {
                if (def_main_weapon == null && child.name == "weapon")
                {
                    def_main_weapon = child;
                    child.gameObject.SetActive(false);
                    child.gameObject.name = "weapon_def";
                }
                if (def_sub_weapon == null && child.name == "sub_weapon")
                {
                    def_sub_weapon = child;
                    child.gameObject.SetActive(false);
                    child.gameObject.name = "sub_weapon_def";
                }
                if (shadowObj == null && child.name == "shadow")
                {
                    shadowObj = child.gameObject;
                }
            }

            // The weapon asset is instantiated under the model only so its weapon and sub_weapon
            // parts can be lifted out; both must exist in the asset. When a name occurs more than
            // once, the last match is used.
            GameObject weaponModel = (GameObject)Instantiate(weapon.WeaponAsset);
            weaponModel.transform.SetParent(UnitModel.transform);

            children = null;
            children = weaponModel.transform.GetComponentsInChildren<UnityEngine.Transform>(true);

            Transform sub_weapon = null;
            Transform main_Weapon = null;
            foreach (Transform child in children)
            {
                if (child.name == "sub_weapon")
                {
                    sub_weapon = child;
                }
                if (child.name == "weapon")
                {
                    main_Weapon = child;
                }
            }
            sub_weapon.SetParent(UnitModel.transform);
            main_Weapon.SetParent(UnitModel.transform);


            // Each grandchild's x and y scale is divided by the unit's master size, while the
            // model root is scaled by size at the end. With size 2, a local scale of 1 becomes
            // 0.5. The Vector2 converts to a Vector3 with z set to 0.
            foreach (Transform point in sub_weapon)
            {
                foreach (Transform point_child in point)
                {
                    point_child.localScale = new Vector2(point_child.localScale.x / (float)CacheManager.UnitMasterData[unitAsset.unit_id.ToString()].size, point_child.localScale.y / (float)CacheManager.UnitMasterData[unitAsset.unit_id.ToString()].size);
                }
            }

            foreach (Transform point in main_Weapon)
            {
                foreach (Transform point_child in point)
                {
                    point_child.localScale = new Vector2(point_child.localScale.x / (float)CacheManager.UnitMasterData[unitAsset.unit_id.ToString()].size, point_child.localScale.y / (float)CacheManager.UnitMasterData[unitAsset.unit_id.ToString()].size);
                }
            }

            // Placeholders are moved to the model's parent, cloned back under the model with their
            // _def names, and the originals destroyed. Clones of inactive objects stay inactive.
            // The emptied asset root is destroyed last, after its parts were moved out.
            def_main_weapon.SetParent(UnitModel.transform.parent);
            def_sub_weapon.SetParent(UnitModel.transform.parent);

            GameObject main_weapon_obj = (GameObject)Instantiate(def_main_weapon.gameObject);
            GameObject sub_weapon_obj = (GameObject)Instantiate(def_sub_weapon.gameObject);
            main_weapon_obj.name = "weapon_def";
            sub_weapon_obj.name = "sub_weapon_def";
            main_weapon_obj.transform.SetParent(UnitModel.transform);
            sub_weapon_obj.transform.SetParent(UnitModel.transform);

            Destroy(def_main_weapon.gameObject);
            Destroy(def_sub_weapon.gameObject);

            Destroy(weaponModel);
        }
        if(shadowObj != null)
        {
            // A copy of UnitShadow is placed under the model's shadow anchor at unit scale.
            GameObject shadow = (GameObject)Instantiate(UnitShadow);
            shadow.transform.SetParent(shadowObj.transform);
            //影を見ばえよくするための何か
            shadow.transform.localPosition = new Vector3(0, 0, -1);
            shadow.transform.localScale = Vector3.one;
        }

        // The layer is applied after all parts are attached, so every descendant, including
        // inactive ones, receives it.
        UnityEngine.Transform[] modelChild = UnitModel.transform.GetComponentsInChildren<UnityEngine.Transform>(true);
        foreach (Transform child in modelChild)
        {
            child.gameObject.layer = UnitStatusLayer;
        }
        // The model is placed at the parent's position without being parented to it, and
        // EquipWeaponUnitModelSyncronizer is given UnitModelParent. The model is turned 180° about
        // Y and scaled by the unit size on x and y only.
        UnitModel.transform.position = UnitModelParent.transform.position;
        UnitModel.transform.localRotation = Quaternion.Euler(0, 180, 0);
        UnitModel.transform.localScale = new Vector3((float)my_unit_data.unitDM.size, (float)my_unit_data.unitDM.size, 1);

        EquipWeaponUnitModelSyncronizer syncronizer = UnitModel.AddComponent<EquipWeaponUnitModelSyncronizer>();
        syncronizer.Syncronizer(UnitModelParent);

        // WorldSpaceEffect is set to false on the model's Animator when one exists.
        Animator anim = UnitModel.GetComponent<Animator>();
        if(anim != null)
        {
            anim.SetBool("WorldSpaceEffect", false);
        }
    }

    IEnumerator UpdateWeaponModel()
    {
        // Swaps the main weapon meshes on the existing UnitModel built by LoadUnitModel. Callers
        // start it only when main_weapon_ids[0] is non-zero, because that id is indexed
        // immediately.
        WeaponBundle weapon = Singleton<UnitLoader>.Instance.LoadWeapon(Singleton<GameDataManager>.Instance.userWeaponData.Data[my_unit_data.main_weapon_ids[0]].weapon_id);

        while (!weapon.IsDone)
        {
            yield return 0;
        }

        UnityEngine.Transform[] children = UnitModel.transform.GetComponentsInChildren<UnityEngine.Transform>(true);
        Transform def_main_weapon = null;
        Transform def_sub_weapon = null;
        // The first pass finds existing _def placeholders. The second pass makes the first weapon
        // or sub_weapon a placeholder only when none was found, and destroys every other transform
        // with those names, such as the parts attached by the previous swap or restored by
        // UpdateWeaponModelEmpty.
        foreach (Transform child in children)
        {
            if (child.name == "weapon_def")
            {
                def_main_weapon = child;
            }
            if (child.name == "sub_weapon_def")
            {
                def_sub_weapon = child;
            }
        }

        foreach (Transform child in children)
        {
            if (def_main_weapon == null && child.name == "weapon")
            {
                def_main_weapon = child;
                child.gameObject.SetActive(false);
                child.gameObject.name = "weapon_def";
            }
            else if (def_main_weapon != null && child.name == "weapon")
            {
                Destroy(child.gameObject);
            }
            if (def_sub_weapon == null && child.name == "sub_weapon")
            {
                def_sub_weapon = child;
                child.gameObject.SetActive(false);
                child.gameObject.name = "sub_weapon_def";
            }
            else if (def_sub_weapon != null && child.name == "sub_weapon")
            {
                Destroy(child.gameObject);
            }
        }

        // From here the attach steps match LoadUnitModel, except that the scale divisor is
        // unitDM.size and the layer is set before the old placeholders are destroyed. Destroy
        // takes effect at the end of the frame.
        GameObject weaponModel = (GameObject)Instantiate(weapon.WeaponAsset);
        weaponModel.transform.SetParent(UnitModel.transform);

        children = null;
        children = weaponModel.transform.GetComponentsInChildren<UnityEngine.Transform>(true);

        Transform sub_weapon = null;
        Transform main_Weapon = null;
        foreach (Transform child in children)
        {
            if (child.name == "sub_weapon")
            {
                sub_weapon = child;
            }
            if (child.name == "weapon")
            {
                main_Weapon = child;
            }
        }
        // Both parts must be present in the weapon asset, as in LoadUnitModel.
        sub_weapon.SetParent(UnitModel.transform);
        main_Weapon.SetParent(UnitModel.transform);
        foreach (Transform point in sub_weapon)
        {
            foreach (Transform point_child in point)
            {
                point_child.localScale = new Vector2(point_child.localScale.x / (float)my_unit_data.unitDM.size, point_child.localScale.y / (float)my_unit_data.unitDM.size);
            }
        }

        foreach (Transform point in main_Weapon)
        {
            foreach (Transform point_child in point)
            {
                point_child.localScale = new Vector2(point_child.localScale.x / (float)my_unit_data.unitDM.size, point_child.localScale.y / (float)my_unit_data.unitDM.size);
            }
        }

        def_main_weapon.SetParent(UnitModel.transform.parent);
        def_sub_weapon.SetParent(UnitModel.transform.parent);

        GameObject main_weapon_obj = (GameObject)Instantiate(def_main_weapon.gameObject);
        GameObject sub_weapon_obj = (GameObject)Instantiate(def_sub_weapon.gameObject);
        main_weapon_obj.name = "weapon_def";
        sub_weapon_obj.name = "sub_weapon_def";
        main_weapon_obj.transform.SetParent(UnitModel.transform);
        sub_weapon_obj.transform.SetParent(UnitModel.transform);

        UnityEngine.Transform[] modelChild = UnitModel.transform.GetComponentsInChildren<UnityEngine.Transform>(true);
        foreach (Transform child in modelChild)
        {
            child.gameObject.layer = UnitStatusLayer;
        }
        Destroy(def_main_weapon.gameObject);
        Destroy(def_sub_weapon.gameObject);

        Destroy(weaponModel);
    }

    void UpdateWeaponModelEmpty()
    {
        // Reverses a swap: every weapon and sub_weapon part is destroyed, and the _def
        // placeholders are renamed back and activated. The next UpdateWeaponModel call demotes
        // them to placeholders again. Both placeholders must exist, which holds once one of the
        // coroutines above has swapped a main weapon in.
        UnityEngine.Transform[] children = UnitModel.transform.GetComponentsInChildren<UnityEngine.Transform>(true);
        Transform def_main_weapon = null;
        Transform def_sub_weapon = null;
        foreach (Transform child in children)
        {
            if (child.name == "weapon")
            {
                Destroy(child.gameObject);
            }
            if (child.name == "sub_weapon")
            {
                Destroy(child.gameObject);
            }

            if (child.gameObject.name == "weapon_def")
                def_main_weapon = child;
            if (child.gameObject.name == "sub_weapon_def")
                def_sub_weapon = child;
        }

        def_main_weapon.transform.position = new Vector3(9999, 9999, 9999);
        def_main_weapon.gameObject.name = "weapon";
        def_main_weapon.gameObject.SetActive(true);
        def_main_weapon.transform.position = Vector3.zero;

        def_sub_weapon.transform.position = new Vector3(9999, 9999, 9999);
        def_sub_weapon.gameObject.name = "sub_weapon";
        def_sub_weapon.gameObject.SetActive(true);
        def_sub_weapon.transform.position = Vector3.zero;
    }
    #endregion

    #region 武器リスト作成処理
    /// <summary>
    /// 武器リスト作成処理
    /// </summary>
    IEnumerator MakeWeaponList(EquipWeaponType slot, int NowPage, Dictionary<long, UserWeaponData> sortList = null)
    {
        // Rebuilds one page of the weapon list for slot. Without sortList, the equip candidates
        // are sorted by the saved default sort type and JobSortDic; with sortList, that order is
        // used as given. It sets IsMakeList for the whole build and records the slot in now_slot
        // and the page in NowPageNum.
        IsMakeList = true;
        now_slot = (int)slot;

        // The sort label always shows the saved default type, even when sortList came from the
        // drum roll.
        SortText.text = WeaponSort.GetSortName(WeaponSort.LoadSortDefaultType(weaponScene));

#region List初期化
        // Existing rows are captured before new ones are added. Every active transform except one
        // named Content is destroyed, and Destroy takes effect at the end of the frame.
        Transform[] child = WeaponContent.transform.GetComponentsInChildren<UnityEngine.Transform>();

        Dictionary<long, UserWeaponData> dataList;
        if (sortList == null)
        {
            System.Collections.Generic.List<WeaponSortData> GetEquipWeaponData = new System.Collections.Generic.List<WeaponSortData>(WeaponSort.GetEquipWeaponSortData(my_unit_data, slot));
            System.Collections.Generic.List<WeaponSort.Result> result = GetEquipWeaponData.ConvertAll(x => new WeaponSort.Result(x));
            result = WeaponSort.CommonSort(WeaponSort.LoadSortDefaultType(weaponScene), JobSortDic, ref result);
            dataList = WeaponSort.returnUserWeaponSortData(result);
        }
        else
        {
            dataList = sortList;
        }
                                                                                
        WeaponScrollBar.value = 1;

        foreach (Transform point in child)
        {
            if (point.name == "Content")
                continue;

            Destroy(point.gameObject);
        }
#endregion
       

        NowPageNum = NowPage;
        int max_page = 1;
        if (dataList.Count != 0)
        {
            if (dataList.Count % WeaponMaxPageNum > 0)
            {
                max_page = dataList.Count / WeaponMaxPageNum + 1;
            }
            else
            {
                max_page = dataList.Count / WeaponMaxPageNum;
            }

            // Page text shows NowPage over the rounded-up page count. The left arrow is enabled
            // past page 1 and the right arrow until NowPage reaches max_page, so with 45 weapons,
            // page 3 of 3 enables only the left arrow.
            PageText.text = NowPage + "/" + max_page.ToString();
        }
        else
        {
            PageText.text = "1/1";
        }
        if(max_page > 1)
        {
            LeftArrowBtn.gameObject.SetActive(true);
            RightArrowBtn.gameObject.SetActive(true);
            if(NowPage > 1)
            {
                if(max_page <= NowPage)
                {
                    RightArrowBtn.interactable = false;
                    LeftArrowBtn.interactable = true;
                }
                else
                {
                    RightArrowBtn.interactable = true;
                    LeftArrowBtn.interactable = true;
                }
            }
            else
            {
                RightArrowBtn.interactable = true;
                LeftArrowBtn.interactable = false;
            }
        }
        else
        {
            LeftArrowBtn.interactable = false;
            RightArrowBtn.interactable = false;
        }

        int instanceCnt = 0;
        // The empty-state text appears when there are no candidates. In that case the page text
        // reads 1/1 and both arrows are disabled.
        if (dataList.Count < 1)
        {
            EmptyTextObj.SetActive(true);
        }
        else
        {
            EmptyTextObj.SetActive(false);
        }
        var WeaponDataList = new List<UserWeaponData>();

        foreach(KeyValuePair<long,UserWeaponData> dic in dataList)
        {
            WeaponDataList.Add(dic.Value);
        }

        // Rows are copied from the dictionary, in its enumeration order, into a list and indexed
        // from (NowPage − 1) × 20. The last page runs to the end of the list, so for 45 weapons
        // page 3 covers indices 40 to 44.
        int startIdx = (NowPage - 1) * WeaponMaxPageNum;
        for (int i = startIdx; i < (NowPage >= max_page ? WeaponDataList.Count : startIdx + WeaponMaxPageNum); i++)
        {
            // A frame is yielded after every six rows, so a full page is spread over several
            // frames.
            if (instanceCnt > 5)
            {
                yield return 0;
                instanceCnt = 0;
            }
            GameObject obj = Instantiate(WeaponListObject);
            RectTransform rt = obj.GetComponent<RectTransform>();
            rt.SetParent(WeaponContent.transform);
            rt.localScale = Vector3.one;
            rt.localPosition = Vector3.zero;
            rt.sizeDelta = Vector2.zero;

            WeaponListObjectController com = obj.GetComponent<WeaponListObjectController>();

            // Each row receives its weapon record, the slot, the unit id, UpdateEquipWeapon and
            // MultiAction.
            com.Init(WeaponDataList[i], slot, my_unit_data.id, UpdateEquipWeapon, MultiAction);

            instanceCnt++;
        }


        IsMakeList = false;
    }
    #endregion
    /// <summary>
    /// Builds the per-job filter only once; later calls return at once. An empty saved value
    /// enables every WeaponJob. Otherwise the flags are read in declaration order, so with three
    /// jobs and "True,False" the jobs get true, false and true.
    /// </summary>
    public void InitJobSortDic(WeaponScene weaponScene)
    {
        if (JobSortDic != null)
            return;

        JobSortDic = new Dictionary<WeaponJob, bool>();
        string jobValue = WeaponSort.LoadJobSort(weaponScene);
        if (jobValue == string.Empty)
        {
            string[] weaponJobNames = Enum.GetNames(typeof(WeaponJob));
            for (int i = 0; i < weaponJobNames.Length; i++)
                JobSortDic.Add((WeaponJob)Enum.Parse(typeof(WeaponJob), weaponJobNames[i]), true);
        }
        else
        {
            // The saved value is a comma-separated list of booleans in the order the WeaponJob
            // names are declared. Each entry must parse with Convert.ToBoolean ("True"/"False",
            // case-insensitive) or a FormatException is thrown. Jobs past the last entry are
            // enabled, and extra entries are ignored.
            string[] booleans = jobValue.Split(new char[] { ',' });
            List<bool> jobFlgs = new List<bool>();
            foreach (string bol in booleans)
                jobFlgs.Add(Convert.ToBoolean(bol));

            int index = 0;
            string[] weaponJobNames = Enum.GetNames(typeof(WeaponJob));
            for (int i = 0; i < weaponJobNames.Length; i++)
            {
                JobSortDic.Add((WeaponJob)Enum.Parse(typeof(WeaponJob), weaponJobNames[i]), index < jobFlgs.Count ? jobFlgs[index] : true);
                ++index;
            }
        }
    }

    private void SortUpdate(List<WeaponSort.Result> sortResult, int page = 1)
    {
        // Drum-roll callback: turns the sorted results into a dictionary and rebuilds page 1 of
        // now_slot in that order, bypassing the default sort in MakeWeaponList.
        Dictionary<long, UserWeaponData> dataList = WeaponSort.returnUserWeaponSortData(sortResult);

        StartCoroutine(MakeWeaponList((EquipWeaponType)now_slot, 1, dataList));
    }

}
