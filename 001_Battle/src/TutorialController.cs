/*
 * Drives the tutorial's scenario and battle UI. Awake attaches a controller object as a child.
 * Init then builds a tutorial canvas and camera, finds named children under the canvas and hands
 * them to AdventureController, sets tutorial flags, and starts the adventure coroutine. Battle
 * popups, a reusable background window and arrows are created on demand. Popups are parented to
 * TutorialCanvas, so Init must run before InstanceTutorialPopup. A popup closes through its
 * positive button or the back button; either way endAction runs, then the popup is destroyed from
 * the close-animation callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Battle;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UniRx;

/// <summary>
/// Single shared instance through Singleton; OnDestroy cleans up here and then defers to the base
/// class.
/// </summary>
public class TutorialController : Singleton<TutorialController>
{
    /// <summary>敵情報用テキスト</summary>

    [HideInInspector]
    public TextAsset[] TutoText;


    /// <summary>プレハブ</summary>
    [SerializeField]
    public GameObject ControllerPre;

    [SerializeField]
    public GameObject TutorialCanvasPre;
    [SerializeField]
    public GameObject TutorialCameraPre;

    [SerializeField]
    public GameObject TutorialBattlePopupPre;
    [SerializeField]
    public GameObject TutorialBattlePopup01;
    [SerializeField]
    public GameObject TutorialArrowPre;
    [SerializeField]
    public GameObject TutorialCollider;
    [SerializeField]
    public GameObject TutorialAlertPre;


    [SerializeField]
    public GameObject BackWindowPre;

    /// <summary>
    /// Created by Init and torn down in OnDestroy; stays null before Init runs.
    /// </summary>
    public GameObject TutorialCanvas;
    public GameObject TutorialCamera;
    /// <summary>
    /// Cached background window; null means none exists, and InstanseBackWindow then creates one.
    /// </summary>
    public GameObject BackWindow;

    /// <summary>
    /// 各チュートリアルタイプ
    /// </summary>
    public enum EachTutorialType
    {
        ARTIFACT,                       //アーティファクトチュートリアル
        ROOT,

    };

    /// <summary>
    /// Values are explicit and sparse, so casting an unlisted int gives an unnamed value rather
    /// than an error.
    /// </summary>
    public enum TutorialType
    {
        NONE                 = -1,
        DOWNLOAD             = 0,           //ダウンロード開始        
        TUTO_SCENARIO_1      = 2,
        BATTLE_1             = 4,           //1戦目
        USER_NAME            = 8,           //ユーザーネーム入力       
        TUTO_SCENARIO_2      = 11,          //チュートリアルシナリオ2
        OPENING              = 12,
        WORLD_1              = 13,          //最初のワールド
        SCENARIO_1_A         = 18,          //1章開始からボス出現まで
        BATTLE_2             = 20,          //2戦目
        LVUP_START           = 23,          //強化開始
        LVUP                 = 24,          //アーツ強化
        LVUP_END             = 25,          //強化終了
        WORLD_2              = 26,          //ワールド2
        SCENARIO_1_B         = 27,          //1章ボス出現から討伐
        BATTLE_3             = 29,          //3戦目（ボス戦）
        SCENARIO_1_C         = 35,          //1章ボス討伐からガチャ猫
        WORLD_3              = 37,          //ワールド3
        GACHA                = 38,          //ガチャ2体目
        MYPAGE_1             = 41,          //マイページ1
        MYPAGE_2             = 43,          //マイページ2
        END                  = 99,          //チュートリアル終了

        STR_ARTIFACT         = 100,         //アーティファクトチュートリアル開始
        EQUIP_ARTIFACT       = 101,         //アーティファクトセット

    }

    public enum TutorialTransStep
    {
        ARTIFACT_1 = 2,
        ARTIFACT_2 = 3,
    }

    public enum ArtifactMasterId
    {
        UPGRADE_ONE,
        UPGRADE_TWO,
    }



    /// <summary>
    /// The controller is parented to this object, so Unity destroys it along with this object.
    /// </summary>
    private void Awake()
    {
        //ゲームコントローラーを生成
        GameObject controllerobj = Instantiate(ControllerPre) as GameObject;
        controllerobj.transform.SetParent(transform);

    }

    /// <summary>
    /// Canvas and camera are instantiated without a parent, so they would outlive this object
    /// unless destroyed here; the fields are nulled so stale references are not reused.
    /// </summary>
    protected override void OnDestroy()
    {
        MonoBehaviourCustom.Destroy(TutorialCanvas);
        TutorialCanvas = null;
        MonoBehaviourCustom.Destroy(TutorialCamera);
        TutorialCamera = null;

        base.OnDestroy();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        //チュートリアルキャンバスを生成
        TutorialCanvas = InstanceTutorialCanvas();

        //チュートリアルカメラを生成
        TutorialCamera = InstanceTutorialCamera();

        //カメラを設定
        TutorialCanvas.GetComponent<Canvas>().worldCamera = TutorialCamera.GetComponent<Camera>();

        //UIキャンバスを設定
        AdventureController.Instance.ctrlObj.UICanvas = GameUIManager.Instance.Canvas;

        {
            //チュートリアルキャンバス以下のオブジェクトを取得し管理クラスへ参照を渡す
            Transform[] childObj = TutorialCanvas.GetComponentsInChildren<Transform>(true);

            // Matching is by exact name. Inactive children are included because of the true
            // argument, and if two children share a name, the later one in traversal order
            // overwrites the earlier.
            foreach (Transform target in childObj)
            {
                if (target.name == "Adventure")             //アドベンチャーシーン
                {
                    AdventureController.Instance.ctrlObj.AdventureContent = target.gameObject;

                }
                else if (target.name == "CharaImageContent")   //キャラクター表示
                {
                    AdventureController.Instance.ctrlObj.CharaImageContent = target.gameObject;

                }
                else if (target.name == "ConversationContent") //会話
                {
                    AdventureController.Instance.ctrlObj.ConversationContent = target.gameObject;

                }
                else if (target.name == "Button")              //ボタン
                {
                    AdventureController.Instance.ctrlButton.TapButton = target.GetComponent<Button>();
                    // Hidden at setup; other code is expected to show it when it is needed.
                    AdventureController.Instance.ctrlButton.TapButton.gameObject.SetActive(false);        //無効化しておく

                }
                else if(target.name == "ScreenCollider")       //スクリーンを止めるコライダー      
                {
                    AdventureController.Instance.ctrlObj.TutoScreen = target.gameObject;
                    AdventureController.Instance.ctrlObj.TutoScreen.SetActive(false);        //無効化しておく
                }
                else if(target.name == "TutorialRoot")
                {
                    AdventureController.Instance.ctrlObj.TutoRoot = target.gameObject;
                }
                else if(target.name == "SkipButton")
                {
                    AdventureController.Instance.ctrlButton.SkipButton = target.GetComponent<Button>();
                }
            }

        }

        //ボタン初期化
        AdventureController.Instance.ctrlButton.Init();

        //フラグ初期化
        AdventureController.Instance.AdventureFlagInit();

        //チュートリアルにするため、frag１
        AdventureController.Instance.ctrlData.isNotAdventure = true;

        //チュートリアルにするため、pupUpIdを無効値にする。
        AdventureController.Instance.ctrlData.PopupId = -1;
        // Both popup fields are set to -1 so that no scenario popup id is treated as selected
        // during the tutorial.
        AdventureController.Instance.ctrlData.PopupType = -1;           //チュートリアルの中のポップアップ

        // Going straight into a battle forces isNotActiveLoader, which skips the loading window
        // step below.
        if(AdventureController.Instance.ctrlData.isTutoBattle)
        {
            //バトル直行だったら
            AdventureController.Instance.ctrlData.isNotActiveLoader = true;
        }

        //最初のローディングをアクティブに
        if (!AdventureController.Instance.ctrlData.isNotActiveLoader)
        {
            
            // Any existing loading window is removed first, so that only the middle loading window
            // remains.
            GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();

            GameUIManager.Instance.ctrlLoading.MakeMidlleLoadingWindow();
        }

        // The coroutine runs on this component, so it stops if this object is disabled or
        // destroyed.
        StartCoroutine(AdventureController.Instance.MainAdventure());

        // Polls isTutoEnd once per frame and does nothing after it turns true.
        StartCoroutine(EndCoroutine());
    }

    /// <summary>
    /// チュートリアルキャンバス生成
    /// </summary>
    /// <returns></returns>
    GameObject InstanceTutorialCanvas()
    {

        // No parent is given, so the canvas sits at the scene root.
        GameObject instance = GameObject.Instantiate(TutorialCanvasPre) as GameObject;

        return instance;
    }

    /// <summary>
    /// カメラ生成
    /// </summary>
    /// <returns></returns>
    GameObject InstanceTutorialCamera()
    {
        // Scale and position are reset; with no parent, local position is also world position.
        GameObject instance = GameObject.Instantiate(TutorialCameraPre) as GameObject;
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;

        return instance;
    }

    /// <summary>
    /// 終了
    /// </summary>
    /// <returns></returns>
    IEnumerator EndCoroutine()
    {
        while(!AdventureController.Instance.ctrlData.isTutoEnd)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// The prefab is chosen in order. A non-null tex always selects the image popup, even for
    /// FREE_BATTLE. FREE_BATTLE without a texture selects the alert prefab and switches the close
    /// flag to "AlertFlag". Anything else gets the plain text popup. For example, ATK_ATK with a
    /// texture gives the image popup with the combo text.
    /// </summary>
    public GameObject InstanceTutorialPopup(PopupType type, Texture2D tex, Action endAction = null)
    {
        GameObject instance = null;
        // Animator flag name passed to closeAnim when closing; it depends on which prefab was
        // chosen.
        string CLOSE_FLAG = "PopupFlag";
        if (tex != null)
        {
            instance = GameObject.Instantiate(TutorialBattlePopupPre) as GameObject;
        }
        else if(type == PopupType.FREE_BATTLE)
        {
            instance = Instantiate(TutorialAlertPre) as GameObject;
            CLOSE_FLAG = "AlertFlag";
        }
        else
        {
            instance = GameObject.Instantiate(TutorialBattlePopup01) as GameObject;
        }
        
        // Throws if Init has not created TutorialCanvas yet.
        instance.transform.SetParent(TutorialCanvas.transform);
        GameUIManager.Instance.InitRectTransform(instance, Vector3.one);

        var battlePopupObj = instance.GetComponent<PopupObjects>();
        if (tex != null)
        {
            battlePopupObj.rawImage.texture = tex;
        }
        // The filter ignores clicks made with two or more touches or while Escape is held. First()
        // makes the subscription handle a single click and then complete.
        battlePopupObj.positiveBtn
            .OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ =>
            {
                // 「戻る」ボタン無効化
                BackButtonManager.Instance.SetEneble(false);
                // This path also calls DeleteLastEvent; the back-button path below does not.
                BackButtonManager.Instance.DeleteLastEvent();

                //ストーリー用プレハブは終了時何かする
                if (endAction != null)
                {
                    endAction();
                }

                //振動を止める
                battlePopupObj.closeAnim.WaitBooleanEndEvent(CLOSE_FLAG, false, () =>
                {
                    // 「戻る」ボタン有効化
                    BackButtonManager.Instance.SetEneble(true);

                    MonoBehaviourCustom.Destroy(instance);
                    // Clears only the captured variable; the reference returned to the caller
                    // still points at the destroyed object, which Unity then compares equal to
                    // null.
                    instance = null;
                });

            });

        // 「戻る」ボタン管理クラス
        BackButtonManager.Instance.SetEvent(this, () =>
        {
            // 「戻る」ボタン無効化
            BackButtonManager.Instance.SetEneble(false);

            //ストーリー用プレハブは終了時何かする
            if (endAction != null)
            {
                // Mirrors the positive-button close: endAction runs first, then the close
                // animation, then destruction.
                endAction();
            }

            //振動を止める
            battlePopupObj.closeAnim.WaitBooleanEndEvent(CLOSE_FLAG, false, () =>
            {
                // 「戻る」ボタン有効化
                BackButtonManager.Instance.SetEneble(true);

                MonoBehaviourCustom.Destroy(instance);
                instance = null;
            });
        }, null);

        ///テキスト初期化
        if (type == PopupType.ATK_ATK)
        {
            // Text is chosen by type. COOL_DOWN has no branch, so it keeps the prefab's own text.
            battlePopupObj.detailText.text = "攻撃→攻撃のコンボを\n敵に当ててみましょう。";

        }
        else if (type == PopupType.SPECIAL)
        {
            battlePopupObj.detailText.text = "必殺を敵に当ててみましょう。";

        }
        else if (type == PopupType.ATK_SP)
        {
            battlePopupObj.detailText.text = "次は攻撃→必殺を敵に当ててみましょう。";

        }
        else if (type == PopupType.ATK_ATK_SP)
        {
            battlePopupObj.detailText.text = "次は攻撃→攻撃→必殺を\n敵に当ててみましょう。";

        }
        else if (type == PopupType.CLERIC)
        {
            battlePopupObj.detailText.text = "タイプ：クレリックは味方を回復してくれます。\n危なくなったら回復してくれるのを待ちましょう。";
        }
        else if (type == PopupType.ARCHER)
        {
            battlePopupObj.detailText.text = "タイプ：アーチャーは遠距離から大ダメージを与えますが\n体力が低いので敵を近付かせないように守りましょう";
        }
        else if (type == PopupType.BREAK)
        {
            battlePopupObj.detailText.text = "ボスがＢＲＥＡＫしました。\n攻撃や必殺でタイミング良く打ち上げて、\n落とさないようにコンボを決めてみましょう。";
        }
        else if (type == PopupType.SKILL)
        {
            battlePopupObj.detailText.text = "フェンサーはコンボを繋ぐ事に特化したタイプです。\n特殊ボタンを押すと、強力なアッパーで敵を大きく打ち上げられます。\n特殊ボタンを押してみましょう。";
        }
        else if (type == PopupType.ULT)
        {
            battlePopupObj.detailText.text = "奥義ゲージがＭＡＸ！奥義ボタンを押して、強力な連撃をお見舞いしましょう！\n奥義はコンボの最後に使用することで、ダメージがより増加します。";
        }
        else if (type == PopupType.FREE_BATTLE)
        {
            battlePopupObj.detailText.text = "自由に攻撃して敵を撃破しよう！";
        }

        // The caller receives the live popup; it is destroyed later by either close path.
        return instance;
    }

    /// <summary>
    /// 背景を出す画像
    /// </summary>
    /// <returns></returns>
    public GameObject InstanseBackWindow()
    {
        // Lazy creation: repeated calls return the same window until DestroyBackWindow clears it.
        if (BackWindow != null)
        {
            return BackWindow;
        }

        BackWindow = Instantiate(BackWindowPre);
        // Needs a BattleManager instance with BattleUI present; the window is placed under the
        // battle UI rather than the tutorial canvas.
        BackWindow.transform.SetParent(PhotonSingleton<BattleManager>.Instance.BattleUI.transform);
        GameUIManager.Instance.InitRectTransform(BackWindow, Vector3.one);

        return BackWindow;
    }

    public void DestroyBackWindow()
    {
        if (BackWindow == null)
            return;

        // Calling this with no window is a no-op, because of the null check above.
        MonoBehaviourCustom.Destroy(BackWindow);
        BackWindow = null;
    }

    /// <summary>
    /// 上スクロール矢印を出す
    /// </summary>
    /// <returns></returns>
    public GameObject InstanceTutorialArrow(int id = 2)
    {
        // No parent is set, so the caller must place the arrow. id is written to the animator's
        // "TutorialArrowFlag" integer, 2 by default.
        GameObject instance = GameObject.Instantiate(TutorialArrowPre) as GameObject;
        instance.GetComponent<Animator>().SetInteger("TutorialArrowFlag", id);

        return instance;
    }

    /// <summary>
    /// FREE_BATTLE is the only value that changes prefab choice, and only when no texture is
    /// passed.
    /// </summary>
    public enum PopupType
    {
        ARCHER      = 2,        //アーチャー
        CLERIC      = 3,       //クレリック
        SKILL       = 4,       //特殊スキル
        ULT         = 5,       //奥義
        COOL_DOWN   = 6,       //必殺連発
        BREAK       = 7,       //敵ブレイク攻撃
        ATK_ATK     = 8,       //コンボ(攻撃, 攻撃)
        SPECIAL     = 9,       //コンボ(必殺)
        ATK_SP      = 10,      //コンボ(攻撃, 必殺)
        ATK_ATK_SP  = 11,      //コンボ(攻撃, 攻撃, 必殺)
        FREE_BATTLE = 100,     //敵全滅
    }
}
