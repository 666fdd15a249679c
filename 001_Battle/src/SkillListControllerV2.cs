/*
 * Builds a unit's skill list screen and a detail popup for whichever entry is tapped.
 * InstanceSkillList creates one row prefab for the ultimate, one for the job special, and one per
 * entry in AttackCommand and SpAttackCommand, and wires each row's detail callback back to
 * SetUltData, SetJobActionData or SetAtkActionData. Each detail builder instantiates a new detail
 * prefab, locates its child widgets by name into this object's fields, and then fills text, icons
 * and upgrade lines from CacheManager master data. Rank limits come from the unit-unlock table for
 * the unit's rarity. While a close animation plays, a full-canvas collider blocks input and the
 * shared BackButtonManager is disabled.
 */
using Battle;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スキルリストコントローラー
/// </summary>
public class SkillListControllerV2 : MonoBehaviour
{
    /// <summary>
    /// Source of the rarity, job, level, ultimate id and command ranks that every lookup below
    /// reads; it must be set before InstanceSkillList runs.
    /// </summary>
    public UserUnitData Data;                                       // ユニットデータ
    public GameObject SkillListBaseV3Pre;                           // スキルリストベースプレハブ
    public GameObject SkillListDetailPre;                           // スキル詳細プレハブ
    public GameObject SkillIconPopupV2Pre;                          // スキルアイコンポップアッププレハブ
    public GameObject ColliderPre;                                  // 押せないようにするコライダープレハブ
    public Button BackButton;                                       // 戻るボタン
    public Animator SkillListAnim;                                  // リストアニメーター
    public Animator SkillListDetailAnim;                            // 詳細アニメーター
    /// <summary>
    /// Atk, SpAtk, JobSp and Ult are the parents under which InstanceSkillList places the rows for
    /// each skill group.
    /// </summary>
    public GameObject Atk;                                          // てきげきぼたんベース
    public GameObject SpAtk;                                        // SPてきげきぼたんベース
    public GameObject JobSp;                                        // JobSpぼたんベース
    public GameObject Ult;                                          // うるてぼたんベース
    /// <summary>
    /// The caller fills AttackCommand and SpAttackCommand before InstanceSkillList, which builds
    /// one row per entry; each Skill.Index selects that command's slot in Data.commandList and its
    /// commandNN column in the unlock table.
    /// </summary>
    [HideInInspector] public List<Battle.Skill> AttackCommand = new List<Battle.Skill>();        // 攻撃コマンド
    [HideInInspector] public List<Battle.Skill> SpAttackCommand = new List<Battle.Skill>();        // 攻撃コマンド
    /// <summary>
    /// The HideInInspector fields here are not set in the Inspector; InstanceSkillListDetailPre
    /// fills them from the children of the most recently created detail popup.
    /// </summary>
    [HideInInspector] public GameObject SkillLvBase;                // レベルベース
    [HideInInspector] public GameObject NoIconObj;                  // アイコンがない場合に色をもたせる
    [HideInInspector] public GameObject EmptyUpgradeText;           // "拡張なし文字"
    [HideInInspector] public GameObject ImpossibleUpgradeText;      // "強化不能文字"
    public Text SkillNameText;                                      // スキルステータスの名前
    public Text SkillDetailText;                                    // スキル詳細説明
    /// <summary>
    /// SkillStatusInfoText is replaced by a new five-element array each time a detail popup is
    /// built, so any Inspector assignment is lost after the first detail is opened.
    /// </summary>
    public Text[] SkillStatusInfoText;                              // スキル強化値のテキスト
    public Text DetailDamageText;                                   // ダメージテキスト
    public Image SkillTypeIcon;                                     // スキルタイプアイコン
    public Image TypeIcon;                                          // タイプアイコン
    public Image SkillNameBase;                                     // スキル名前の背景
    public RawImage StatusIcon;                                     // ステータス変化アイコン
    /// <summary>
    /// SkillEfectImage is reallocated to six slots per detail popup; SetStatusIcon packs the
    /// special-effect icons into these slots in order.
    /// </summary>
    public RawImage[] SkillEfectImage;                              // スキルエフェクト
    /// <summary>
    /// Indexed 0 to 3 by attack type (Slash, Smash, Shot, Magic) in SetStatusIcon.
    /// </summary>
    public Sprite[] TypeSprite;                                     // タイプアイコンスプライト
    /// <summary>
    /// Indexed 0 to 5 by element (None, Fire, Water, Earth, Light, Dark) in SetStatusIcon.
    /// </summary>
    public Sprite[] ElementSprite;                                  // エレメントアイコンスプライト
    public GameObject DamageBase;                                   // ダメージベースbg
    /// <summary>
    /// Overwritten with the UpgradeView on the detail popup's SkillLvBase child; SetAtkActionData
    /// passes it the current and maximum rank.
    /// </summary>
    public UpgradeView view;
    /// <summary>
    /// Points at Data.commandList once InstanceSkillList runs, and is indexed by command index to
    /// read each command's current rank.
    /// </summary>
    private List<int> SkillRankList = new List<int>();              // スキルランクリスト
    /// <summary>
    /// Holds at most one blocker at a time, because InstantceCollider destroys the previous one
    /// before storing the new one.
    /// </summary>
    private GameObject Collider;                                    // ボタンを押させないようにするコライダー
    /// <summary>
    /// Latest detail popup; DetailBackButtonCoroutine destroys only this object, so a popup opened
    /// earlier and replaced is no longer tracked here.
    /// </summary>
    private GameObject Detail;                                      // 詳細後ろのボタンを押せないようにするコライダー
    /// <summary>
    /// Found on the detail popup; it shows "+" plus the upgrade row's light_lv for attack skills
    /// and "-" for the ultimate and job special.
    /// </summary>
    private Text SynthesisValueText;                                // 合成するとプラスされちゃう値

    /// <summary>
    /// メモリリークが起きないようUIを破棄
    /// GameObject破棄のDestroyがよばれるのでそのときに強制破棄
    /// </summary>
    void OnDestroy()
    {
        // The collider is parented to the shared canvas, not to this object, so it would outlive
        // this screen unless it is destroyed explicitly here.
        DestroyCollider();
        return;
    }

    /// <summary>
    /// スキルリスト作成
    /// </summary>
    public void InstanceSkillList()
    {
        // Must run before any row is built, because the attack loops below index this list with
        // command.Index.
        SkillRankList = this.Data.commandList;

        // Ultimate row: SetUltData on the row returns a two-int status descriptor, and
        // UltDetailEvent later calls back into this class to open the detail popup.
        GameObject ctrl1 = InstanceSkillListBase(Ult.transform);
        SkillListBaseControllerV2 baseCtr = ctrl1.GetComponent<SkillListBaseControllerV2>();
        baseCtr.UnitData = this.Data;
        int[] statusIconUltData = baseCtr.SetUltData(this.Data.unitDM.ougi_id);
        // The first element 1 picks the "id" icon path and 2 picks "ib", the same prefixes
        // SetStatusIcon uses for ailments and for status changes; the second element is the icon
        // number, and any other first value means no status icon is loaded.
        if (statusIconUltData[0] == 1 || statusIconUltData[0] == 2)
        {
            // A loader component is reused if the row already has one and otherwise added; it puts
            // up a loading indicator that SetStatusCoroutine removes when the texture arrives.
            UIAssetLoadController controller = baseCtr.StatusIcon.GetComponent<UIAssetLoadController>();
            if (controller == null)
                controller = baseCtr.StatusIcon.gameObject.AddComponent<UIAssetLoadController>();
            controller.MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, baseCtr.StatusIcon.transform);
            StartCoroutine(SetStatusCoroutine(baseCtr, statusIconUltData[0] == 1 ? "/Image/icon/Status/id" + statusIconUltData[1].Complete(4) + "_tex" : "/Image/icon/Status/ib" + statusIconUltData[1].Complete(4) + "_tex"));
        }
        baseCtr.UltDetailEvent = SetUltData;


        // Job special row, built from the job skill for this unit's job id and unit id; tapping it
        // calls SetJobActionData.
        GameObject ctrl2 = InstanceSkillListBase(JobSp.transform);
        SkillListBaseControllerV2 jsCtr = ctrl2.GetComponent<SkillListBaseControllerV2>();
        jsCtr.UnitData = this.Data;
        var jobSkill = JobSkillDataModel.GetJobSkill((Job)Data.unitDM.job_id, Data.unitDM.id);
        int[] iconData = jsCtr.SetJobActionData(jobSkill);
        if (iconData[0] == 1 || iconData[0] == 2)
        {
            UIAssetLoadController controller = jsCtr.StatusIcon.GetComponent<UIAssetLoadController>();
            if (controller == null)
                controller = jsCtr.StatusIcon.gameObject.AddComponent<UIAssetLoadController>();
            controller.MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, jsCtr.StatusIcon.transform);
            StartCoroutine(SetStatusCoroutine(jsCtr, iconData[0] == 1 ? "/Image/icon/Status/id" + iconData[1].Complete(4) + "_tex" : "/Image/icon/Status/ib" + iconData[1].Complete(4) + "_tex"));
        }
        jsCtr.JobActionDetailEvent = SetJobActionData;

        // One row per normal attack command; the loop below repeats the same steps for SP attacks,
        // apart from the parent, the isSpAtk flag and the list it reads.
        using (var attackCommands = this.AttackCommand.GetEnumerator())
        {
            while (attackCommands.MoveNext())
            {
                var command = attackCommands.Current;
                GameObject ctrl3 = InstanceSkillListBase(Atk.transform);
                SkillListBaseControllerV2 atkCtr = ctrl3.GetComponent<SkillListBaseControllerV2>();
                atkCtr.UnitData = this.Data;

                // 未解放初期化
                bool isBeforeFirstRankUp = this.SkillRankList[command.Index] <= 0;
                if (isBeforeFirstRankUp)
                {
                    atkCtr.SetUnlockLevel(GetSkillUnlockLv(command.Index));
                }

                // The rank goes to SetSkillData as well, so the row can show values for the
                // current rank; the returned array follows the same descriptor layout as the
                // ultimate's.
                int[] statusIconData = atkCtr.SetSkillData(command, this.SkillRankList[command.Index]);
                if (statusIconData[0] == 1 || statusIconData[0] == 2)
                {
                    UIAssetLoadController controller = atkCtr.StatusIcon.GetComponent<UIAssetLoadController>();
                    if (controller == null)
                        controller = atkCtr.StatusIcon.gameObject.AddComponent<UIAssetLoadController>();
                    controller.MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, atkCtr.StatusIcon.transform);
                    StartCoroutine(SetStatusCoroutine(atkCtr, statusIconData[0] == 1 ? "/Image/icon/Status/id" + statusIconData[1].Complete(4) + "_tex" : "/Image/icon/Status/ib" + statusIconData[1].Complete(4) + "_tex"));
                }

                bool isImpossibleSkillUpgrade = GetNeedLevel(command.Index, this.SkillRankList[command.Index]) > this.Data.level;
                bool isFullSkillRank = GetSkillMaxRank(command.Index) <= this.SkillRankList[command.Index];
                // The row displays the current rank against the last row of the unlock table; for
                // example, a current rank 2 with a final command value 5 reads as 2 of 5.
                atkCtr.SetSkillRank(GetSkillMaxRank(command.Index), this.SkillRankList[command.Index]);

                // DetailEvent receives the skill id, rank, command index and skill from the row
                // and opens the detail popup through SetAtkActionData.
                atkCtr.isSpAtk = false; atkCtr.DetailEvent = SetAtkActionData;

                // The row whose SkillBaseID matches the one the shared detail controller is
                // currently showing gets highlighted, and its focus image is handed to that
                // controller; with several matches, the last one processed stays stored.
                if (command.SkillBaseID == Singleton<SkillDetailMainController>.Instance.CurrentSkillBaseId)
                {
                    atkCtr.FocusImage.SetActive(true);
                    Singleton<SkillDetailMainController>.Instance.Focus = atkCtr.FocusImage;
                }
            }
        }
        using (var spAttackCommands = this.SpAttackCommand.GetEnumerator())
        {
            while (spAttackCommands.MoveNext())
            {
                var command = spAttackCommands.Current;
                GameObject ctrl4 = InstanceSkillListBase(SpAtk.transform);
                SkillListBaseControllerV2 spAtkCtr = ctrl4.GetComponent<SkillListBaseControllerV2>();
                spAtkCtr.UnitData = this.Data;

                // 未解放初期化
                bool isBeforeFirstRankUp = this.SkillRankList[command.Index] <= 0;
                // Same unlock test as the attack loop: rank 0 or below shows the unlock level
                // instead of a normal rank.
                if (this.SkillRankList[command.Index] <= 0)
                {
                    spAtkCtr.SetUnlockLevel(GetSkillUnlockLv(command.Index));
                }

                int[] statusIconData = spAtkCtr.SetSkillData(command, this.SkillRankList[command.Index]);
                if (statusIconData[0] == 1 || statusIconData[0] == 2)
                {
                    UIAssetLoadController controller = spAtkCtr.StatusIcon.GetComponent<UIAssetLoadController>();
                    if (controller == null)
                        controller = spAtkCtr.StatusIcon.gameObject.AddComponent<UIAssetLoadController>();
                    controller.MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, spAtkCtr.StatusIcon.transform);
                    StartCoroutine(SetStatusCoroutine(spAtkCtr, statusIconData[0] == 1 ? "/Image/icon/Status/id" + statusIconData[1].Complete(4) + "_tex" : "/Image/icon/Status/ib" + statusIconData[1].Complete(4) + "_tex"));
                }

                bool isImpossibleSkillUpgrade = GetNeedLevel(command.Index, this.SkillRankList[command.Index]) > this.Data.level;
                bool isFullSkillRank = GetSkillMaxRank(command.Index) <= this.SkillRankList[command.Index];
                spAtkCtr.SetSkillRank(GetSkillMaxRank(command.Index), this.SkillRankList[command.Index]);

                // isSpAtk is true here, so the row can tell an SP attack apart from a normal one
                // while still sharing SetAtkActionData for its detail popup.
                spAtkCtr.isSpAtk = true; spAtkCtr.DetailEvent = SetAtkActionData;

                if (command.SkillBaseID == Singleton<SkillDetailMainController>.Instance.CurrentSkillBaseId)
                {
                    spAtkCtr.FocusImage.SetActive(true);
                    Singleton<SkillDetailMainController>.Instance.Focus = spAtkCtr.FocusImage;
                }
            }
        }

        // The filter ignores clicks made with two or more touches or while Escape is held.
        // First().Repeat() takes a single click and then resubscribes, so the button keeps working
        // for later clicks.
        BackButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
        {
            // The on-screen back button removes the last back event registered with the manager
            // before closing, so the handler registered below is not left behind for this screen.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            StartCoroutine("BackButtonCoroutine");
        });

        // Registers the device back action for this screen, which runs the same close coroutine as
        // the on-screen button.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            StartCoroutine("BackButtonCoroutine");
        });
    }

    /// <summary>
    /// バックボタン処理コルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator BackButtonCoroutine()
    {
        // Input is blocked and the global back handling is turned off while the close animation
        // plays, so a second tap cannot start another close.
        InstantceCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        SkillListAnim.SetBool("SkillListFlag", false);
        // Waits for the list close animation set by the flag above to finish before tearing down.
        yield return new WaitForSeconds(0.333f);
        DestroyCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        // Destroying this object triggers OnDestroy, which calls DestroyCollider again; by then
        // Collider is already null, so that call returns at once.
        Destroy(this.gameObject);
        // Swiping in the shared UI is allowed again only after this screen is gone.
        Singleton<GameUIManager>.Instance.isCanSwipe = true;
    }

    /// <summary>
    /// 詳細のバックボタン処理コルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator DetailBackButtonCoroutine()
    {
        // Same sequence as BackButtonCoroutine, but it animates and destroys only the detail popup
        // and leaves the skill list open.
        InstantceCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        SkillListDetailAnim.SetBool("SkillListDetailFlag", false);
        yield return new WaitForSeconds(0.333f);
        DestroyCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Destroy(this.Detail);
    }

    /// <summary>
    /// ボタンを押させないようにするコライダー作成
    /// </summary>
    /// <returns>コライダー</returns>
    GameObject InstantceCollider()
    {
        DestroyCollider();
        // The blocker is parented to the shared canvas and laid out by InitRectTransform, so it
        // covers the UI rather than just this list.
        GameObject collider = Instantiate(ColliderPre) as GameObject;
        collider.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(collider, Vector3.one);
        Collider = collider;

        return collider;
    }

    /// <summary>
    /// コライダー破棄
    /// </summary>
    void DestroyCollider()
    {
        // Returning on null lets OnDestroy and both coroutines call this without checking whether
        // a blocker exists.
        if (Collider == null)
            return;

        Destroy(Collider);
        Collider = null;
    }

    /// <summary>
    /// スキルアイコンポップアップ作成
    /// </summary>
    /// <returns></returns>
    GameObject InstantceSkillIconPopup()
    {
        // Opened by the detail popup's help button; the popup is not tracked in a field, so this
        // class never destroys it.
        GameObject go = Instantiate(SkillIconPopupV2Pre) as GameObject;
        go.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);

        return go;
    }


    /// <summary> スキルリストベースクローン作成 </summary>
    GameObject InstanceSkillListBase(Transform parent)
    {
        // Each row is parented under the given group object and laid out through
        // GameUIManager.InitRectTransform.
        GameObject SkillList = Instantiate(SkillListBaseV3Pre) as GameObject;
        SkillList.transform.SetParent(parent);
        Singleton<GameUIManager>.Instance.InitRectTransform(SkillList, Vector3.one);

        return SkillList;
    }

    /// <summary>
    /// スキルアイテムの詳細クローン作成
    /// </summary>
    /// <returns></returns>
    GameObject InstanceSkillListDetailPre()
    {
        // Each call makes a new popup and repoints Detail and every widget field at it, so all
        // detail fillers must call this first and only then touch SkillNameText, StatusIcon and
        // the other fields.
        GameObject detailObj = Instantiate(SkillListDetailPre) as GameObject;
        detailObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(detailObj, Vector3.one);
        this.Detail = detailObj;

        // Passing true includes inactive children. The popup's root transform is also in the
        // result, which is why the "SkillListDetail(Clone)" branch below can find the Animator,
        // since Unity adds "(Clone)" to an instantiated object's name.
        Transform[] trans = detailObj.GetComponentsInChildren<Transform>(true);

        // Fresh arrays are created so that slots come only from this popup; any child not found by
        // name leaves a null slot that later loops would dereference.
        SkillEfectImage = new RawImage[6];
        SkillStatusInfoText = new Text[5];
        foreach (var tran in trans)
        {
            // 戻るボタンを押して
            if (tran.name == "BackButton" || tran.name == "CloseBtn")
            {
                // Both close buttons remove the last registered back event and start the detail
                // close coroutine, using the same click filter as the list's back button.
                tran.GetComponent<Button>().OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    StartCoroutine("DetailBackButtonCoroutine");
                });
            }
            else if (tran.name == "SkillHelpBtn")
            {
                tran.GetComponent<Button>().OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
                {
                    InstantceSkillIconPopup();
                });
            }
            else if (tran.name == "SkillLvBase")
            {
                SkillLvBase = tran.gameObject;
                view = tran.GetComponent<UpgradeView>();
            }
            else if (tran.name == "NoIconText")
            {
                NoIconObj = tran.gameObject;
            }
            else if (tran.name == "EmptyUpgradeText")
            {
                EmptyUpgradeText = tran.gameObject;
            }
            else if (tran.name == "ImpossibleUpgradeText")
            {
                ImpossibleUpgradeText = tran.gameObject;
            }
            else if (tran.name == "SkillNameText")
            {
                SkillNameText = tran.GetComponent<Text>();
            }
            else if (tran.name == "SkillDetailText")
            {
                SkillDetailText = tran.GetComponent<Text>();
            }
            else if (tran.name == "SkillStatusText01")
            {
                SkillStatusInfoText[0] = tran.GetComponent<Text>();
            }
            else if (tran.name == "SkillStatusText02")
            {
                SkillStatusInfoText[1] = tran.GetComponent<Text>();
            }
            else if (tran.name == "SkillStatusText03")
            {
                SkillStatusInfoText[2] = tran.GetComponent<Text>();
            }
            else if (tran.name == "SkillStatusText04")
            {
                SkillStatusInfoText[3] = tran.GetComponent<Text>();
            }
            else if (tran.name == "SkillStatusText05")
            {
                SkillStatusInfoText[4] = tran.GetComponent<Text>();
            }
            else if (tran.name == "SkillTypeIcon")
            {
                SkillTypeIcon = tran.GetComponent<Image>();
            }
            else if (tran.name == "TypeIcon")
            {
                TypeIcon = tran.GetComponent<Image>();
            }
            else if (tran.name == "StatusIcon")
            {
                StatusIcon = tran.GetComponent<RawImage>();
            }
            else if (tran.name == "SkillEffIcon01")
            {
                SkillEfectImage[0] = tran.GetComponent<RawImage>();
            }
            else if (tran.name == "SkillEffIcon02")
            {
                SkillEfectImage[1] = tran.GetComponent<RawImage>();
            }
            else if (tran.name == "SkillEffIcon03")
            {
                SkillEfectImage[2] = tran.GetComponent<RawImage>();
            }
            else if (tran.name == "SkillEffIcon04")
            {
                SkillEfectImage[3] = tran.GetComponent<RawImage>();
            }
            else if (tran.name == "SkillEffIcon05")
            {
                SkillEfectImage[4] = tran.GetComponent<RawImage>();
            }
            else if (tran.name == "SkillEffIcon06")
            {
                SkillEfectImage[5] = tran.GetComponent<RawImage>();
            }
            else if (tran.name == "SkillListDetail(Clone)")
            {
                SkillListDetailAnim = tran.GetComponent<Animator>();
            }
            else if (tran.name == "DamageText")
            {
                DetailDamageText = tran.GetComponent<Text>();
            }
            else if (tran.name == "SkillNameBase")
            {
                SkillNameBase = tran.GetComponent<Image>();
            }
            else if (tran.name == "DamageBase")
            {
                DamageBase = tran.gameObject;
            }
            else if (tran.name == "SynthesisValueText")
            {
                SynthesisValueText = tran.GetComponent<Text>();
            }
        }

        // Registered after the widgets are collected, so the device back action closes this popup
        // before the list itself.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            StartCoroutine("DetailBackButtonCoroutine");
        });

        return detailObj;
    }

    /// <summary>
    /// アイコンを読み込んでアタッチする
    /// </summary>
    /// <param name="ctr"> スキルリストベースコントローラー </param>
    /// <param name="path"> 読み込むアイコンのパス </param>
    /// <returns></returns>
    IEnumerator SetStatusCoroutine(SkillListBaseControllerV2 ctr, string path)
    {
        // The response is polled once per frame until it finishes, and the using block disposes it
        // when the coroutine ends.
        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true, false, 0, string.Empty))
        {
            while (!response.IsDone)
            {
                yield return null;
            }

            // Only on success is the texture assigned and the loading indicator added in
            // InstanceSkillList removed.
            if (response.Error == null)
            {
                RawImage tex = ctr.StatusIcon;
                // The null check covers a row whose StatusIcon is gone by the time the asset
                // arrives.
                if (tex != null)
                {
                    tex.texture = response.AssetBundle as Texture2D;
                }
                ctr.StatusIcon.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
            }
        }
    }

    /// <summary>
    /// 強化に必要なレベルを取得
    /// </summary>
    /// <param name="commandIndex"> コマンドインデックス </param>
    /// <param name="rank"> 必要なスキルランク </param>
    /// <returns> 必要なレベル </returns>
    public int GetNeedLevel(int commandIndex, int rank)
    {
        // Unlock rows for the unit's rarity; this lookup, GetSkillUnlockLv and GetSkillMaxRank all
        // read the same table and compare its commandNN columns with a rank.
        var unitUnlockDictionary = CacheManager.UnitUnlockMasterData[Data.unitDM.rarity.ToString()];

        // コマンドに適したランクを割り出す
        UnitUnlockDataModel unitUnlockDataModel = null;
        // Rows are scanned in the order the dictionary yields them. The first row whose commandNN
        // for this command exceeds the given rank is kept, and its level is the one needed to go
        // past that rank.
        foreach (var dm in unitUnlockDictionary.Values)
        {
            bool isImpossibleSkillUpgrade = false;

            // Command indexes 0 to 6 map to columns command01 to command07; any other index never
            // matches, so the method returns 0.
            switch (commandIndex)
            {
                case 0:
                    if (dm.command01 > rank)
                        isImpossibleSkillUpgrade = true;
                    break;
                case 1:
                    if (dm.command02 > rank)
                        isImpossibleSkillUpgrade = true;
                    break;
                case 2:
                    if (dm.command03 > rank)
                        isImpossibleSkillUpgrade = true;
                    break;
                case 3:
                    if (dm.command04 > rank)
                        isImpossibleSkillUpgrade = true;
                    break;
                case 4:
                    if (dm.command05 > rank)
                        isImpossibleSkillUpgrade = true;
                    break;
                case 5:
                    if (dm.command06 > rank)
                        isImpossibleSkillUpgrade = true;
                    break;
                case 6:
                    if (dm.command07 > rank)
                        isImpossibleSkillUpgrade = true;
                    break;
                default:
                    break;
            }
            // Example: rows (lv 10, command01 = 1), (lv 20, command01 = 2), (lv 30, command01 = 3)
            // with rank 2 and index 0. The first row with command01 > 2 is lv 30, so 30 is
            // returned.
            if (isImpossibleSkillUpgrade)
            {
                unitUnlockDataModel = dm;
                break;
            }
        }

        // If no row allows a rank above the given one, 0 is returned, which is never greater than
        // the unit's level.
        if (unitUnlockDataModel == null)
        {
            return 0;
        }

        return unitUnlockDataModel.lv;
    }

    /// <summary>
    /// スキル未解放時に解放になるレベルを取得する
    /// </summary>
    /// <param name="commandIndex"></param>
    /// <returns></returns>
    private int GetSkillUnlockLv(int commandIndex)
    {
        var unitUnlockDictionary = CacheManager.UnitUnlockMasterData[Data.unitDM.rarity.ToString()];

        // The values are copied into a list so that neighbouring rows can be read by position.
        var unlockRows = new List<UnitUnlockDataModel>(unitUnlockDictionary.Values);

        for (int i = 0; i < unlockRows.Count; i++)
        {
            // This stops before reading unlockRows[i + 1] past the end. Reaching the last row
            // without finding the 0→1 step returns -1.
            if (i + 1 >= unlockRows.Count)
                return -1;

            // Looks for the adjacent pair where this command's column goes from 0 to 1 and returns
            // the level of the later row. For example, command02 values 0, 0, 1 at levels 1, 5, 10
            // return 10 when i is 1.
            switch (commandIndex)
            {
                case 0:
                    if (unlockRows[i].command01 == 0 && unlockRows[i + 1].command01 == 1)
                        return unlockRows[i + 1].lv;
                    break;
                case 1:
                    if (unlockRows[i].command02 == 0 && unlockRows[i + 1].command02 == 1)
                        return unlockRows[i + 1].lv;
                    break;
                case 2:
                    if (unlockRows[i].command03 == 0 && unlockRows[i + 1].command03 == 1)
                        return unlockRows[i + 1].lv;
                    break;
                case 3:
                    if (unlockRows[i].command04 == 0 && unlockRows[i + 1].command04 == 1)
                        return unlockRows[i + 1].lv;
                    break;
                case 4:
                    if (unlockRows[i].command05 == 0 && unlockRows[i + 1].command05 == 1)
                        return unlockRows[i + 1].lv;
                    break;
                case 5:
                    if (unlockRows[i].command06 == 0 && unlockRows[i + 1].command06 == 1)
                        return unlockRows[i + 1].lv;
                    break;
                case 6:
                    if (unlockRows[i].command07 == 0 && unlockRows[i + 1].command07 == 1)
                        return unlockRows[i + 1].lv;
                    break;
                // An index outside 0 to 6 matches no case, so the loop runs out and the method
                // returns -1.
                default:
                    break;
            }
        }
        return -1;
    }


    /// <summary>
    /// スキルの最大強化可能ランクを取得
    /// </summary>
    /// <param name="commandIndex"> コマンドインデックス </param>
    /// <returns> 模擬可能ランク値 </returns>
    public int GetSkillMaxRank(int commandIndex)
    {
        // Stays 0 when the table is empty or the index is outside 0 to 6.
        int rank = 0;

        var unitUnlockDictionary = CacheManager.UnitUnlockMasterData[Data.unitDM.rarity.ToString()];

        var unlockRows = new List<UnitUnlockDataModel>(unitUnlockDictionary.Values);
        // The maximum is taken as this command's column in the last row the dictionary yields; for
        // example, a last row with command03 = 5 gives 5 for index 2.
        if (unlockRows.Count > 0)
        {
            // とりあえずすべてのスキルの最大を入れてみて
            switch (commandIndex)
            {
                case 0:
                    rank = unlockRows[unlockRows.Count - 1].command01;
                    break;
                case 1:
                    rank = unlockRows[unlockRows.Count - 1].command02;
                    break;
                case 2:
                    rank = unlockRows[unlockRows.Count - 1].command03;
                    break;
                case 3:
                    rank = unlockRows[unlockRows.Count - 1].command04;
                    break;
                case 4:
                    rank = unlockRows[unlockRows.Count - 1].command05;
                    break;
                case 5:
                    rank = unlockRows[unlockRows.Count - 1].command06;
                    break;
                case 6:
                    rank = unlockRows[unlockRows.Count - 1].command07;
                    break;
                default:
                    break;
            }
        }

        return rank;
    }

    /// <summary>
    /// 詳細作成(ウルテ
    /// </summary>
    void SetUltData(int ultID)
    {
        // The popup must exist before any of the widget fields below are written.
        InstanceSkillListDetailPre();
        // A Skill is built by hand from the ougi master row and its attack detail rows, because
        // the ultimate is known here only by its id.
        var ultSkill = new Battle.Skill();
        ultSkill.SkillID = ultID;
        ultSkill.Root = new BattleSkillParams(CacheManager.OugiMasterData[ultSkill.SkillID.ToString()]);
        ultSkill.Details = new List<BattleSkillDetail>();
        var details = CacheManager.OugiAtkMasterData[ultSkill.SkillID.ToString()];

        // One BattleSkillDetail per attack row; these details are what the icon scan further down
        // reads.
        foreach (var detail in details.Values)
            ultSkill.Details.Add(new BattleSkillDetail(detail));

        // リストのテキトー更新
        SkillNameText.text = ultSkill.Root.Name;
        SkillDetailText.text = CacheManager.OugiMasterData[ultSkill.SkillID.ToString()].ougi_tips;
        // The damage is read with rank -1, unlike attack skills, which pass their current rank.
        DetailDamageText.text = ultSkill.GetSkillDamage(-1).ToString();

        SynthesisValueText.text = "-";

        // The ultimate has no level display. InitStatus(true) clears the five upgrade lines and
        // shows the ImpossibleUpgradeText object.
        SkillLvBase.SetActive(false);
        InitStatus(true);

        // With no details, every icon is made fully transparent, pending loads are stopped, and
        // the no-icon marker is shown.
        if (ultSkill.Details == null)
        {
            // アイコン更新
            SkillTypeIcon.color = new Color(1, 1, 1, 0);
            TypeIcon.color = new Color(1, 1, 1, 0);
            StatusIcon.color = new Color(1, 1, 1, 0);
            StatusIcon.color = new Color(1, 1, 1, 0);
            StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();

            for (int i = 0; i < SkillEfectImage.Length; i++)
            {
                SkillEfectImage[i].color = new Color(1, 1, 1, 0);
                SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
            }

            NoIconObj.SetActive(true);
            return;
        }

        // アイコン更新
        AtkElement atk_type = AtkElement.Slash;// 攻撃タイプ
        Element atk_element = Element.None;// 属性
        StatusAilment atk_status = StatusAilment.None;// 確率で付与されるステータス変化
        StatusChanges atk_buff = StatusChanges.None;// 確率で付与されるステータス変化
        var isAir = 0;      // 空中かどうか
        var isDownAtk = 0;  // 打ち下ろしかどうか
        var isGbound = 0;   // グランドバウンドかどうか
        var isDaishrin = 0; // 大車輪かどうか
        var isKirimomi = 0; // キリモミかどうか
        var isHaritsuke = 0;// 張り付きかどうか
        var ForceKnockbackPower = 0;// 吹き飛ばし力があるかどうか
        foreach (var detail in ultSkill.Details)
        {
            // 攻撃タイプ
            if (atk_type == AtkElement.Slash && detail.AtkElement != AtkElement.Slash)
            {
                atk_type = detail.AtkElement;
            }
            // 属性
            if (atk_element == Element.None && detail.Element != Element.None)
            {
                atk_element = detail.Element;
            }
            // 付与するステータス変化
            if (atk_status == StatusAilment.None && (SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment)))
            {
                atk_status = detail.StatusAilment;
            }
            if (atk_buff == StatusChanges.None && (SkillUpGradeControllerV2.BuffStatus(detail.StatusChange)))
            {
                atk_buff = detail.StatusChange;
            }
            if (isAir == 0 && detail.IsAirAtk)
            {
                isAir = 1;
            }
            if (isDownAtk == 0 && detail.IsDownAtk)
            {
                isDownAtk = 1;
            }
            if (isGbound == 0 && detail.IsBoundAtk)
            {
                isGbound = 1;
            }
            if (isDaishrin == 0 && detail.IsDaisharinAtk)
            {
                isDaishrin = 1;
            }
            if (isKirimomi == 0 && detail.IsKirimomiAtk)
            {
                isKirimomi = 1;
            }
            if (isHaritsuke == 0 && detail.IsHaritsukeAtk)
            {
                isHaritsuke = 1;
            }
            if (ForceKnockbackPower == 0 && detail.ForceKnockbackPower != 0)
            {
                ForceKnockbackPower = 1;
            }
        }
        // The flags are passed in the order kirimomi, then daishrin, to match SetStatusIcon's
        // parameters, which is the reverse of the order they are declared above.
        SetStatusIcon(atk_type, atk_element, atk_status, atk_buff, isAir, isDownAtk, isGbound, isKirimomi, isDaishrin, isHaritsuke, ForceKnockbackPower);
    }

    /// <summary>
    /// 詳細作成(JobSP
    /// </summary>
    void SetJobActionData()
    {
        InstanceSkillListDetailPre();
        // The job skill is fetched again from the job id and unit id, in the same way the row was
        // built in InstanceSkillList.
        var jobSkill = JobSkillDataModel.GetJobSkill((Job)Data.unitDM.job_id, Data.unitDM.id);

        // リストのテキトー更新
        SkillNameText.text = jobSkill.Root.Name;
        // The Ranger (job 8) reads its description from the trap master data keyed by trap_id.
        // Every other job uses the job's special_tips.
        if (Data.unitDM.job_id == (int)Job.Ranger)
        {
            SkillDetailText.text = CacheManager.TrapSkillMasterData[Data.unitDM.trap_id.ToString()].tips;
        }
        else
        {
            SkillDetailText.text = CacheManager.JobMasterData[Data.unitDM.job_id.ToString()].special_tips;
        }
        // Job specials show no damage, so both the damage text's parent and the damage background
        // are hidden; every popup is a new instance, so this does not carry over to later popups.
        DetailDamageText.transform.parent.gameObject.SetActive(false);
        DamageBase.SetActive(false);

        SynthesisValueText.text = "-";

        SkillLvBase.SetActive(false);
        InitStatus(true);

        // Same empty-details fallback as the ultimate: transparent icons, stopped loads and the
        // no-icon marker shown.
        if (jobSkill.Details == null)
        {
            // アイコン更新
            SkillTypeIcon.color = new Color(1, 1, 1, 0);
            TypeIcon.color = new Color(1, 1, 1, 0);
            StatusIcon.color = new Color(1, 1, 1, 0);
            StatusIcon.color = new Color(1, 1, 1, 0);
            StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();

            for (int i = 0; i < SkillEfectImage.Length; i++)
            {
                SkillEfectImage[i].color = new Color(1, 1, 1, 0);
                SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
            }

            NoIconObj.SetActive(true);
            return;
        }

        // アイコン更新
        AtkElement atk_type = AtkElement.Slash;// 攻撃タイプ
        Element atk_element = Element.None;// 属性
        StatusAilment atk_status = StatusAilment.None;// 確率で付与されるステータス変化
        StatusChanges atk_buff = StatusChanges.None;// 確率で付与されるステータス変化
        var isAir = 0;      // 空中かどうか
        var isDownAtk = 0;  // 打ち下ろしかどうか
        var isGbound = 0;   // グランドバウンドかどうか
        var isDaishrin = 0; // 大車輪かどうか
        var isKirimomi = 0; // キリモミかどうか
        var isHaritsuke = 0;// 張り付きかどうか
        var ForceKnockbackPower = 0;// 吹き飛ばし力があるかどうか
        foreach (var detail in jobSkill.Details)
        {
            // 攻撃タイプ
            if (atk_type == AtkElement.Slash && detail.AtkElement != AtkElement.Slash)
            {
                atk_type = detail.AtkElement;
            }
            // 属性
            if (atk_element == Element.None && detail.Element != Element.None)
            {
                atk_element = detail.Element;
            }
            // 付与するステータス変化
            if (atk_status == StatusAilment.None && (SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment)))
            {
                atk_status = detail.StatusAilment;
            }
            if (atk_buff == StatusChanges.None && (SkillUpGradeControllerV2.BuffStatus(detail.StatusChange)))
            {
                atk_buff = detail.StatusChange;
            }
            if (isAir == 0 && detail.IsAirAtk)
            {
                isAir = 1;
            }
            if (isDownAtk == 0 && detail.IsDownAtk)
            {
                isDownAtk = 1;
            }
            if (isGbound == 0 && detail.IsBoundAtk)
            {
                isGbound = 1;
            }
            if (isDaishrin == 0 && detail.IsDaisharinAtk)
            {
                isDaishrin = 1;
            }
            if (isKirimomi == 0 && detail.IsKirimomiAtk)
            {
                isKirimomi = 1;
            }
            if (isHaritsuke == 0 && detail.IsHaritsukeAtk)
            {
                isHaritsuke = 1;
            }
            if (ForceKnockbackPower == 0 && detail.ForceKnockbackPower != 0)
            {
                ForceKnockbackPower = 1;
            }
        }

        // Same argument order as in SetUltData, with kirimomi before daishrin.
        SetStatusIcon(atk_type, atk_element, atk_status, atk_buff, isAir, isDownAtk, isGbound, isKirimomi, isDaishrin, isHaritsuke, ForceKnockbackPower);
    }

    /// <summary>
    /// アクション詳細作成
    /// </summary>
    void SetAtkActionData(int skillId, int rank, int commandIndex, Battle.Skill skill)
    {
        InstanceSkillListDetailPre();
        // Attack details show the level base, which the ultimate and job special hide.
        SkillLvBase.SetActive(true);

        // リストのテキトー更新
        SkillNameText.text = CacheManager.SkillMasterData[skillId.ToString()].name;
        SkillDetailText.text = CacheManager.SkillMasterData[skillId.ToString()].skill_tips;
        // Damage is computed at the rank the row passed in, so it changes as the command's rank
        // rises.
        DetailDamageText.text = skill.GetSkillDamage(rank).ToString();
        // The current rank and the table maximum from GetSkillMaxRank drive the UpgradeView.
        view.SetSkillRank(rank, GetSkillMaxRank(commandIndex));
        // SetStatus fills the upgrade lines and the "+" synthesis value for this rank; it also
        // hides ImpossibleUpgradeText, unlike InitStatus(true).
        SetStatus(skill.SkillBaseID, rank);

        // Same empty-details fallback as the other two detail builders.
        if (skill.Details == null)
        {
            // アイコン更新
            SkillTypeIcon.color = new Color(1, 1, 1, 0);
            TypeIcon.color = new Color(1, 1, 1, 0);
            StatusIcon.color = new Color(1, 1, 1, 0);
            StatusIcon.color = new Color(1, 1, 1, 0);
            StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();

            for (int i = 0; i < SkillEfectImage.Length; i++)
            {
                SkillEfectImage[i].color = new Color(1, 1, 1, 0);
                SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
            }

            NoIconObj.SetActive(true);
            return;
        }

        // アイコン更新
        AtkElement atk_type = AtkElement.Slash;// 攻撃タイプ
        Element atk_element = Element.None;// 属性
        StatusAilment atk_status = StatusAilment.None;// 確率で付与されるステータス変化
        StatusChanges atk_buff = StatusChanges.None;// 確率で付与されるステータス変化
        var isAir = 0;      // 空中かどうか
        var isDownAtk = 0;  // 打ち下ろしかどうか
        var isGbound = 0;   // グランドバウンドかどうか
        var isDaishrin = 0; // 大車輪かどうか
        var isKirimomi = 0; // キリモミかどうか
        var isHaritsuke = 0;// 張り付きかどうか
        var ForceKnockbackPower = 0;// 吹き飛ばし力があるかどうか
        foreach (var detail in skill.Details)
        {
            // 攻撃タイプ
            if (atk_type == AtkElement.Slash && detail.AtkElement != AtkElement.Slash)
            {
                atk_type = detail.AtkElement;
            }
            // 属性
            if (atk_element == Element.None && detail.Element != Element.None)
            {
                atk_element = detail.Element;
            }
            // 付与するステータス変化
            if (atk_status == StatusAilment.None && (SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment)))
            {
                atk_status = detail.StatusAilment;
            }
            if (atk_buff == StatusChanges.None && (SkillUpGradeControllerV2.BuffStatus(detail.StatusChange)))
            {
                atk_buff = detail.StatusChange;
            }
            if (isAir == 0 && detail.IsAirAtk)
            {
                isAir = 1;
            }
            if (isDownAtk == 0 && detail.IsDownAtk)
            {
                isDownAtk = 1;
            }
            if (isGbound == 0 && detail.IsBoundAtk)
            {
                isGbound = 1;
            }
            if (isDaishrin == 0 && detail.IsDaisharinAtk)
            {
                isDaishrin = 1;
            }
            if (isKirimomi == 0 && detail.IsKirimomiAtk)
            {
                isKirimomi = 1;
            }
            if (isHaritsuke == 0 && detail.IsHaritsukeAtk)
            {
                isHaritsuke = 1;
            }
            if (ForceKnockbackPower == 0 && detail.ForceKnockbackPower != 0)
            {
                ForceKnockbackPower = 1;
            }
        }

        SetStatusIcon(atk_type, atk_element, atk_status, atk_buff, isAir, isDownAtk, isGbound, isKirimomi, isDaishrin, isHaritsuke, ForceKnockbackPower);
    }

    /// <summary>
    /// テキスト部分を初期化
    /// </summary>
    void InitStatus(bool isSkill)
    {
        // All five lines are emptied and hidden. EmptyUpgradeText is always hidden, and
        // ImpossibleUpgradeText follows isSkill, which both callers pass as true.
        SkillStatusInfoText[0].text = string.Empty;
        SkillStatusInfoText[1].text = string.Empty;
        SkillStatusInfoText[2].text = string.Empty;
        SkillStatusInfoText[3].text = string.Empty;
        SkillStatusInfoText[4].text = string.Empty;

        for (int i = 0; i < SkillStatusInfoText.Length; i++)
        {
            SkillStatusInfoText[i].gameObject.SetActive(false);
        }
        EmptyUpgradeText.SetActive(false);
        ImpossibleUpgradeText.SetActive(isSkill);
    }

    /// <summary>
    /// アイコンを読み込んで設定する
    /// </summary>
    /// <param name="atk_type"> 攻撃タイプ </param>
    /// <param name="atk_element"> 属性 </param>
    /// <param name="status"> ステータス異常 </param>
    /// <param name="buff"> ステータス上昇 </param>
    /// <param name="air"> 空中 </param>
    /// <param name="down_atk"> 打ち下ろし </param>
    /// <param name="g_bound"> グランドバウンド </param>
    /// <param name="daishrin"> 大車輪 </param>
    /// <param name="kirimomi"> キリモミ攻撃 </param>
    /// <param name="harituke"> 吸着 </param>
    /// <param name="huge_knockback"> 吹き飛び </param>
    void SetStatusIcon(AtkElement atk_type, Element atk_element, StatusAilment status,
        StatusChanges buff, int air, int down_atk, int g_bound, int kirimomi, int daishrin, int harituke, int huge_knockback)
    {
        // All three icons are made opaque first, because the empty-details fallback and an earlier
        // state may have left them transparent.
        SkillTypeIcon.color = new Color(1, 1, 1, 1);
        TypeIcon.color = new Color(1, 1, 1, 1);
        StatusIcon.color = new Color(1, 1, 1, 1);

        // 攻撃タイプ部分
        if (atk_type == AtkElement.Slash)
        {
            SkillTypeIcon.sprite = TypeSprite[0];
        }
        else if (atk_type == AtkElement.Smash)
        {
            SkillTypeIcon.sprite = TypeSprite[1];
        }
        else if (atk_type == AtkElement.Shot)
        {
            SkillTypeIcon.sprite = TypeSprite[2];
        }
        else if (atk_type == AtkElement.Magic)
        {
            SkillTypeIcon.sprite = TypeSprite[3];
        }

        // These element checks are separate ifs, not an else chain, but the values are distinct,
        // so at most one branch sets both the element sprite and the colour of the name
        // background.
        if (atk_element == Element.None)
        {
            TypeIcon.sprite = ElementSprite[0];
            SkillNameBase.color = new Color32(80, 80, 80, 255);
        }
        if (atk_element == Element.Fire)
        {
            TypeIcon.sprite = ElementSprite[1];
            SkillNameBase.color = new Color32(255, 28, 00, 255);
        }
        if (atk_element == Element.Water)
        {
            TypeIcon.sprite = ElementSprite[2];
            SkillNameBase.color = new Color32(59, 133, 133, 255);
        }
        if (atk_element == Element.Earth)
        {
            TypeIcon.sprite = ElementSprite[3];
            SkillNameBase.color = new Color32(00, 237, 67, 255);
        }
        if (atk_element == Element.Light)
        {
            TypeIcon.sprite = ElementSprite[4];
            SkillNameBase.color = new Color32(255, 216, 80, 255);
        }
        if (atk_element == Element.Dark)
        {
            TypeIcon.sprite = ElementSprite[5];
            SkillNameBase.color = new Color32(187, 80, 255, 255);
        }

        //デバフ
        if (status != StatusAilment.None)
        {
            StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/id" + ((int)status).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        }
        //バフ
        else if (buff != StatusChanges.None)
        {
            StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/ib" + ((int)buff).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        }
        else
        {
            StatusIcon.color = new Color(1, 1, 1, 0);
            StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();
        }


        // 特殊効果部分
        if (air + down_atk + g_bound + kirimomi + daishrin + harituke + huge_knockback == 0)
        {
            NoIconObj.SetActive(true);
        }
        else
        {
            NoIconObj.SetActive(false);
        }
        // Every slot is first cleared and hidden. Each slot then takes the next flag still set, in
        // a fixed order, and clears it, so icons fill from slot 0 without gaps.
        for (int i = 0; i < SkillEfectImage.Length; i++)
        {
            SkillEfectImage[i].color = new Color(1, 1, 1, 0);
            SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
            SkillEfectImage[i].gameObject.SetActive(false);

            //空中
            if (air == 1)
            {
                SkillEfectImage[i].gameObject.SetActive(true);
                SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 1.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                air = 0;
            }
            //打ち下ろし
            else if (down_atk == 1)
            {
                SkillEfectImage[i].gameObject.SetActive(true);
                SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 2.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                down_atk = 0;
            }
            //グランドバウンド
            else if (g_bound == 1)
            {
                SkillEfectImage[i].gameObject.SetActive(true);
                SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 3.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                g_bound = 0;
            }
            //大車輪 or キリモミ
            else if (kirimomi == 1 || daishrin == 1)
            {
                SkillEfectImage[i].gameObject.SetActive(true);
                SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 4.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                kirimomi = 0;
                daishrin = 0;
            }
            //張り付き
            else if (harituke == 1)
            {
                SkillEfectImage[i].gameObject.SetActive(true);
                SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 5.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                harituke = 0;
            }
            //吹き飛び
            else if (huge_knockback == 1)
            {
                SkillEfectImage[i].gameObject.SetActive(true);
                SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 6.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                huge_knockback = 0;
            }
        }
    }

    /// <summary>
    /// ステータスを反映する
    /// </summary>
    void SetStatus(int skillBaseId, int rank)
    {
        // Both notices start hidden; only the empty notice can come back on, at the end of this
        // method.
        EmptyUpgradeText.SetActive(false);
        ImpossibleUpgradeText.SetActive(false);
        // Loads the upgrade row for this skill base at the given rank. Its base_id selects the
        // skill base master row, whose skill_type of 3 sets the flag passed to every DrawStatus
        // call.
        var upgradeDataModel = skillBaseId.GetSkillUpgradeDataModel(rank);
        bool arawazaFlg = CacheManager.SkillBaseMasterData[upgradeDataModel.base_id.ToString()].skill_type == 3;
        SynthesisValueText.text = "+" + upgradeDataModel.light_lv;

        SkillStatusInfoText[0].text = SkillUpGradeControllerV2.DrawStatus(upgradeDataModel.upgrade_type1, upgradeDataModel.upgrade_value1, arawazaFlg);
        SkillStatusInfoText[1].text = SkillUpGradeControllerV2.DrawStatus(upgradeDataModel.upgrade_type2, upgradeDataModel.upgrade_value2, arawazaFlg);
        SkillStatusInfoText[2].text = SkillUpGradeControllerV2.DrawStatus(upgradeDataModel.upgrade_type3, upgradeDataModel.upgrade_value3, arawazaFlg);

        SkillStatusInfoText[3].text = string.Empty;
        SkillStatusInfoText[4].text = string.Empty;

        // Counts the hidden (empty) lines while setting each line's visibility.
        int length = 0;
        for (int i = 0; i < SkillStatusInfoText.Length; i++)
        {
            if (SkillStatusInfoText[i].text == string.Empty)
            {
                SkillStatusInfoText[i].gameObject.SetActive(false);
                length++;
            }
            else
            {
                SkillStatusInfoText[i].gameObject.SetActive(true);
            }
        }

        // All five lines being empty, which happens when the three DrawStatus results are all
        // empty, shows the "no upgrade" notice in their place.
        if (length == SkillStatusInfoText.Length)
        {
            EmptyUpgradeText.SetActive(true);
        }
    }
}
