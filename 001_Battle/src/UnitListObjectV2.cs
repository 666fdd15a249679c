/*
 * Holds the prefabs that UnitListInstanceV2 instantiates and the slots where it keeps each live
 * instance. It also holds references for the gimmick area, icons and effects.
 */
using UnityEngine;
using UnityEngine.UI;
public class UnitListObjectV2 : Singleton<UnitListObjectV2>
{
    //UnitThumnail作成用のベース
    public GameObject UnitTanzakuBaseV2Pre;
    //ユニットリストのソートPrefab
    public GameObject UnitListSortPopupV2Pre;
    //ユニットのチェンジポップアップ
    public GameObject UnitChangePopupV2Pre;
    //ユニットの詳細を開く
    public GameObject UnitDetailV2Pre;
    //ユニットのソートやサポートソートのPrefab
    public GameObject SortDramrRollPre;
    //ユニットの画面全体にコライダーを作るPrefab
    public GameObject UnitColliderPre;
    //ユニットの上限解放のPrefab
    public GameObject UnitLimitBreakPre;

    //処理用のPrefab
    //ユニットのチュートリアルのカーソル
    public GameObject TutorialCursol;
    //ユニットChangeのポップアップ
    public GameObject UnitChange;
    //ユニットListのソートポップアップ
    public GameObject UnitSort;
    //ユニットDetail
    public GameObject UnitDetail;
    //全画面のコライダー
    public GameObject UnitCollider;
    //ユニットListをタッチ出来なくするコライダー
    public GameObject UnitListCollider;
    //サポートソートやユニットソートのドラム
    public GameObject SortDramrRoll;
    //ユニットの上限解放
    public GameObject UnitLimitBreak;


    //ギミック条件処理用のPrefab
    //ギミック条件処理用のエリアUI
    public GameObject GimmickArea;
    //ギミック条件処理用のアイコンPrefab
    public GameObject GimmickIconPre;
    //ギミック条件処理用のエフェクトPrefab
    public GameObject GimmickEffe;
    //ギミック条件処理用のアイコン
    public GameObject[] GimmickIcons = new GameObject[4];
    //ギミック条件処理用のエフェクト
    public GameObject[] GimmickEffes = new GameObject[4];

    /// <summary>
    /// Only the two collider instances are destroyed with the singleton; the other live slots are
    /// left as they are. base.OnDestroy runs after the colliders are released.
    /// </summary>
    protected override void OnDestroy()
    {
        if (UnitCollider != null) {
            MonoBehaviourCustom.Destroy(UnitCollider);
            UnitCollider = null;
        }
        if (UnitListCollider != null) {
            MonoBehaviourCustom.Destroy(UnitListCollider);
            UnitListCollider = null;
        }
        base.OnDestroy();
    }
}
