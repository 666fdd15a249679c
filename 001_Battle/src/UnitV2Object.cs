/*
 * Holds the unit screen's scene references, prefabs and menu controls as one shared store. Fields
 * ending in Pre are prefabs that UnitV2Instance clones. Fields such as Collider, UnitAccessory,
 * BreakLimit and the weapon screens hold the live clones it records, and its Destroy methods reset
 * them to null. The remaining fields are buttons, texts and panels of the unit, item, weapon and
 * artifact menus.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitV2Object : Singleton<UnitV2Object>
{
    public GameObject UnitMainMenu;     // 撤退タグで下に見える一番メインのまだメニューになってないもの
    /// <summary>
    /// Set by UnitV2Instance.InstanceUnitCollider and cleared by DestroyCollider or by OnDestroy
    /// below.
    /// </summary>
    public GameObject Collider;         // コライダーの展開

    /// <summary>
    /// InstanceUnitMain parents the main panel under this object, so it must be assigned before
    /// that call.
    /// </summary>
    public GameObject Root;             // Mainのオブジェクトを展開するルート
    public GameObject UnitMain;         // 下に表示される全体枠
    public GameObject UnitList;         // パーティリスト
    public GameObject UnitAccessory;    // 展開後のメニュー枠
    public GameObject UnitRuneList;     // ルーン管理リスト表示枠
    /// <summary>
    /// Written by UnitV2Manager from InstanceBlackWindow's return value, not by UnitV2Instance
    /// itself.
    /// </summary>
    public GameObject BlackWindow;      // 真っ黒い枠
    public GameObject UnitFocusFront;   // チュートリアルなどをする背面固定
    /// <summary>
    /// Added to UnitLvUpControllerV2.CameraList when the level-up tutorial starts.
    /// </summary>
    public Camera UnitUICamera;      // UI用のカメラ
    public GameObject BreakLimit;       // 限界突破処理
    /// <summary>
    /// InstanceUnitEquip does not write this field; DestroyUnitEquip clears whatever other code has
    /// stored in it.
    /// </summary>
    public GameObject UnitEquip;        // キャラ装備メニュー
    public GameObject WeaponSell;       // 武器売る
    public GameObject WeaponExchange;   // 武器交換
    public GameObject WeaponStrength;   //武器を強化

    // 変数はPrefabを突っ込む場所
    public GameObject UnitScreenColliderPre;    // コライダーのPre
    public GameObject UnitMainV2Pre;    // UnitMainのPre
    public GameObject UnitListPre;      // パーティリスト＋編成画面
    public GameObject UnitAccessoryV2Pre;   // 展開後にメニュー表示するところ(パーティリストまできている)
    public GameObject UnitRuneListV2Pre;    // ルーンリストの表示
    public GameObject TutorialCanvasPre;    // チュートリアルのCanvas
    public GameObject UnitLvUpCanvasPre;    // レベルアップ演出のCanvas
    public GameObject BlackWindowPre;       // 黒い枠
    public GameObject UnitFocusFrontPre;    // 背景の背面固定用
    public GameObject BreakLimitPre;        // 限界突破する。
    public GameObject ItemListPopupPre;     // アイテムの一覧
    public GameObject WeaponExtensionPopupPre;  // 武器倉庫拡張表示
    public GameObject WeaponSellPre;        // 武器を売る
    public GameObject UnitEquipPre;         // キャラクターの装備
    public GameObject UnitWeaponStrengthPre; // 武器を強化
    public GameObject UnitWeaponExchangePre; // 武器を交換
    public GameObject UnitAwakeCanvasPre;   // 覚醒表示の合成演出
    public GameObject AwakeItemListPopupPre;

    /// <summary>
    /// Its GameObject is deactivated when the Tutorial 25 level-up setup starts.
    /// </summary>
    public Animator UnitFrontAnim;  // フロントのキャラクター

    public GameObject LimitOverObj;
    public GameObject LvMaxObj;
    public GameObject AwakeMaxObj;
    public GameObject LockAwakeObj;
    public GameObject SkillCompleteObj;

    public GameObject Balloon;  // チュートリアル用バルーン

    // ユニットメニュー関連
    public Text     NameText01;     // 名前上部
    public Text     NameText02;     // 名前下部
    public Text     ValueText;      // ユニットのレベルと最大レベル
    public Button   LvUpBtn;        // ユニットレベルアップボタン
    public Button   LimitOverBtn;   // ユニット限界突破ボタン
    public Button   EquipBtn;       // ユニット装備ボタン
    public Button   SkillBtn;       // ユニットスキルレベルアップボタン
    public Button   AwakeBtn;       // ユニット覚醒ボタン
    public RawImage JobIcon;        // ジョブのアイコン
    public UIAssetLoadController LoadController;    // ローダー

    public Button LeaderBtn;        // リーダーにするやつ
    public Button UnitChangeBtn;    // ユニット変更ボタン
    public Button UnitDetailBtn;    // ユニット詳細ボタン

    // アイテムメニュー関連
    public GameObject TopMenu;      // 固定オブジェクト
    public Button TrainingBtn;  //  パーティーの外しボタン
    public Button InventoryBtn;    // Topからきたアイテムボタン
    public Button AcceGradeUpBtn;  // アクセプレミアム充填ボタン
    public Button WeponGradeUpBtn;

    public GameObject ItemMenu;     // アイテムメニュー
    public Button MagiaBtn;         // アイテムのマギア
    public Button ItemBtn;          //アイテム
    public Button AwakeItemBtn;     //武器、覚醒装備
    public Button ItemBackBtn;      //アイテム画面に戻る

    //武器メニュー
    public GameObject WeponMenu;    // 武器メニュー
    public Button WeponPowerUpBtn;  // 武器の強化画面へ
    public Button WeponExchangeBtn; // 武器の交換画面へ
    public Button WeponSellBtn;     // 武器の売る画面へ
    public Button WeponExtensionBtn;    // 武器倉庫拡張へ
    public Button WeponBackBtn;     // 武器メニューから戻る
    //エレメントメニュー
    public GameObject ArtifactMenu;    // アーティファクトメニュー
    public Button ArtifactPowerUpBtn;  // アーティファクトの強化画面へ
    public Button ArtifactExchangeBtn; // アーティファクトの交換画面へ
    public Button ArtifactSellBtn;     // アーティファクトの売る画面へ
    public Button ArtifactExtensionBtn;    // アーティファクト倉庫拡張へ
    public Button ArtifactBackBtn;     // アーティファクトメニューから戻る

    /// <summary>
    /// The collider is parented to the GameUIManager canvas by InstanceUnitCollider, so it is
    /// destroyed here explicitly before the base singleton cleanup.
    /// </summary>
    protected override void OnDestroy ()
    {
        if (Collider != null) {
            MonoBehaviourCustom.Destroy (Collider);
            Collider = null;
        }
        base.OnDestroy ();
    }
}
