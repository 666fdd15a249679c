/*
 * Keeps the skill detail screen's state and creates or destroys its skill list and skill upgrade
 * panels from prefabs, parenting each instance under this singleton's transform and storing the
 * live reference in a public field. Init and InitNotBackButton both set the header and build the
 * list; only Init registers a back action. That back action runs BackButtonCoroutine, which blocks
 * further back input and plays the list's exit animation. It rebuilds the unit detail screen
 * halfway through the 0.3 s animation time, then destroys the skill detail root held by
 * UnitDetailObjectV2. The Current/Prev skill fields hold the open and previously opened skill for
 * other code to read.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UniRx;

using Battle;

public class SkillDetailMainController : Singleton<SkillDetailMainController>
{
    /* PUBLIC */
    //Prefabs
    public GameObject SkillDetailListPre;
    public GameObject SkillUpgradePre;

    //Instances
    public GameObject SkillDetailList;
    public GameObject SkillUpgrade;

    [HideInInspector]
    public int CurrentSkillId;      // 現在開いているスキル
    [HideInInspector]
    public int CurrentSkillRank;    // 現在開いているスキルのレベル
    [HideInInspector]
    public int CurrentCommandId;    // 現在開いているスキルのコマンドID

    [HideInInspector]
    public int PrevSkillId;         // 前回開いたスキル
    [HideInInspector]
    public int PrevSkillRank;       // 前回開いたスキルのレベル
    [HideInInspector]
    public int PrevCommandId;      // 前回開いたスキルのコマンドID

    [HideInInspector]
    public int BaloonCount;

    [HideInInspector]
    public int CurrentSkillBaseId;

    public GameObject Focus;

    public GameObject TutorialArrow;

    public GameObject SkillUpGradeButton;

    [HideInInspector]
    public bool isTips;
    [HideInInspector]
    public bool isSpAtk;

    [HideInInspector]
    public Battle.Skill PrevSkill;
    [HideInInspector]
    public Battle.Skill CurrentSkill;
    [HideInInspector]
    public Battle.Skill NextSkill;

    /* PRIVATE */
    private float AnimTime = 0.3f;  // SkillDetailPopup.animのアニメーション時間


    public Sprite[] TypeSprite;
    public Sprite[] ElementSprite;

    public Action TutoAction;

    public Vector3 LastPosition;

    public SkillTabType TabType;
    public AtkElement CurrentAttackElement;
    public Element CurrentElement;
    public StatusAilment CurrentStatusAilment;
    public StatusChanges CurrentStatusChange;

    public AtkElement PrevAttackElement;
    public Element PrevElement;
    public StatusAilment PrevStatusAilment;
    public StatusChanges PrevStatusChange;

    //タブのタイプ
    public enum SkillTabType
    {
        //アタック
        ATTACK = 0,
        //分身
        SP_ATTACK = 1,
        //スキル
        SKILL_ATTACK = 2,
    }

    /* METHOD */
    /* ----------------------------------- */
    /// <summary>
    /// 初期化呼び出し
    /// </summary>
    public void Init()
    {
        // The header is switched to the skill list name before the list is built, so the screen
        // shows the right title as soon as the list appears.
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail_SkillList);

        GameObject SkillDetailListObj = InstanceSkillDetailList();
        SkillDetailListController skillDetailListController = SkillDetailListObj.GetComponent<SkillDetailListController>();
        // InstanceSkillDetailList has already stored the new instance in SkillDetailList, so that
        // field points at this list while SetInitData runs.
        skillDetailListController.SetInitData();
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            // The coroutine is started by its method name string, which Unity resolves by
            // reflection, so renaming BackButtonCoroutine would stop this from finding it without
            // a compile error.
            StartCoroutine("BackButtonCoroutine");
        });
        //ガチャのキャラ詳細から名前をタップしてスキル確認した場合
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GachaItem)
        {
            // The extra on-screen back button is shown only when the list was opened from the
            // gacha item scene.
            skillDetailListController.BackButton.SetActive(true);
            // The Where filter ignores clicks made with two or more touches or while Escape is
            // held, and First completes the stream after one accepted click, so this handler runs
            // at most once per list.
            skillDetailListController.ItemGachaBackButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(__ =>
            {
                // The back event registered earlier in this method is dropped first, because this
                // path starts the same coroutine directly from the on-screen button.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                StartCoroutine("BackButtonCoroutine");
            });
        }
    }
    

    /// <summary>
    /// Builds the list like Init but registers no back action and no gacha back button, so the
    /// caller must provide its own way back.
    /// </summary>
    public void InitNotBackButton()
    {

        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail_SkillList);

        GameObject SkillDetailListObj = InstanceSkillDetailList();
        SkillDetailListController skillDetailListController = SkillDetailListObj.GetComponent<SkillDetailListController>();
        skillDetailListController.SetInitData();
    }

    /* メソッド -----------------------------------*/

    /* ================================== */
    /* 戻る処理 */
    /* ---------------------------------- */
    /// <summary>
    /// 戻るボタン押下時のコルーチン
    /// </summary>
    private IEnumerator BackButtonCoroutine()
    {
        //遷移開始
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        //ユニット詳細シーンの当たり判定を作る
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();

        //スキル一覧画面
        SkillDetailListController skillDetailListController = Singleton<SkillDetailMainController>.Instance.SkillDetailList.GetComponent<SkillDetailListController>();
        //ユニット詳細に戻るアニメーション開始
        skillDetailListController.SceneAnime.SetInteger("DetailSceneFlag", 2);
        // AnimTime / 2 is 0.15 s; together with the second wait, the two pauses add up to the 0.3
        // s animation length.
        yield return new WaitForSeconds(AnimTime / 2);

        //ユニット詳細画面出現前のシーン変更・セット
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail);
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailMain();
        // Init runs on the freshly instantiated unit detail main before its entry animation (6) is
        // set.
        Singleton<UnitDetailMainControllerV2>.Instance.Init();
        Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(6);
        yield return new WaitForSeconds(AnimTime / 2);

        //前ループでのスキル情報破棄
        Destroy(Singleton<UnitDetailObjectV2>.Instance.SkillDetailMain);
        // The reference is cleared explicitly so later code does not hold on to the destroyed
        // root.
        Singleton<UnitDetailObjectV2>.Instance.SkillDetailMain = null;

        //ガチャシーンの場合はUIのバックボタンを非表示にする
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
        {
            // In the gacha scene, the UI back button is hidden once the unit detail screen is
            // back.
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
        }
        //遷移終了
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        //ユニット詳細シーンの当たり判定を破棄する
        Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    }

    /* メソッド -----------------------------------*/

    /* ================================== */
    /* プレハブのインスタンス化関数たち */
    /* ---------------------------------- */
    /// <summary>
    /// スキル一覧生成
    /// </summary>
    public GameObject InstanceSkillDetailList()
    {
        GameObject SkillDetailListInstance = Instantiate(SkillDetailListPre) as GameObject;
        // Parenting under this controller means the panel is destroyed along with it.
        SkillDetailListInstance.transform.SetParent(transform);
        // サイズ・位置調整
        Singleton<GameUIManager>.Instance.InitRectTransform(SkillDetailListInstance, Vector3.one);

        // Only the newest instance is tracked here; DestroySkillDetailList acts on this reference
        // alone.
        SkillDetailList = SkillDetailListInstance;

        return SkillDetailListInstance;
    }
    /// <summary>
    /// スキル一覧破棄
    /// </summary>
    public void DestroySkillDetailList()
    {
        // The null check makes repeated calls harmless; Unity's overloaded null test is also true
        // for an object that has already been destroyed.
        if (SkillDetailList == null) { return; }
        Destroy(SkillDetailList);

        SkillDetailList = null;
    }

    /// <summary>
    /// スキルアップ生成
    /// </summary>
    public GameObject InstanceSkillUpgrade()
    {
        GameObject SkillUpgradeInstance = Instantiate(SkillUpgradePre) as GameObject;
        SkillUpgradeInstance.transform.SetParent(transform);
        // サイズ・位置調整
        Singleton<GameUIManager>.Instance.InitRectTransform(SkillUpgradeInstance, Vector3.one);

        // The same single-reference rule applies as for the list: DestroySkillUpgrade removes only
        // the instance stored here.
        SkillUpgrade = SkillUpgradeInstance;

        return SkillUpgradeInstance;
    }
    /// <summary>
    /// スキルアップ破棄
    /// </summary>
    public void DestroySkillUpgrade()
    {
        if (SkillUpgrade == null) { return; }
        Destroy(SkillUpgrade);

        SkillUpgrade = null;
    }
}
