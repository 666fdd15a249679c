/*
 * Makes one entry of the sort drum roll respond to taps. Tapping the entry nearest the drum's
 * center chooses its SortType: the choice is saved, the list is re-sorted only if the saved type
 * changed, and the drum is closed. Tapping any other entry scrolls the drum to that entry.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class UnitSortDramRollList : MonoBehaviourCustom
{
    public ScrollDramRollController CtrlDram;           // スクロールドラムコントローラ

    public int SortType;                                // ソート種別

    public void Init()
    {
        // イベント初期化
        LimitingDistanceClick limitDragClick = GetComponent<LimitingDistanceClick>();
        // Creates the click event if none is assigned, so AsObservable below has an event to
        // attach to.
        if (limitDragClick.OnClick == null) limitDragClick.OnClick = new LimitingDistanceClick.LimitClick();


        limitDragClick.OnClick
            .AsObservable()
            .Where((Unit) => !Singleton<GameSceneManager>.Instance.isChanging)
            .First()
            .Repeat()
            .Subscribe((Unit) =>
            {

                if (CtrlDram.GetNearObject() == gameObject)
                {
                    // サウンド再生
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);

                    // 一番近い
                    int current = UnitSortV2.LoadSortDefaultType();         //　保存されたソートの種類
                    UnitSortV2.SaveSortDefaultType((UnitSortV2.SortType)SortType);      // ソートタイプのセーブ
                    if (current != UnitSortV2.LoadSortDefaultType())
                    {
                        Singleton<UnitListControllerV2>.Instance.SetSortName();     // ソート名のセット
                        Singleton<UnitListControllerV2>.Instance.UnitListSort();    // ユニットリストのソート
                    }

                    // The back-button entry is removed before the drum is destroyed.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();     // 戻るボタンのスタックを削除
                    Singleton<UnitListInstanceV2>.Instance.DestroySortDramRoll(); // ソートドラムロール削除

                }
                else
                {
                    // サウンド再生
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                    CtrlDram.MoveTargetObject(gameObject);  // スクロールドラムを移動
                                        
                }
            });
    }
}
