/*
 * Shows one of two ranking views in the multiplayer top bar, picked by the runtime type of the
 * data passed to Subscribe.
 */
using UnityEngine;

/// <summary>
/// 協力プレイの上部バーに表示するビューを管理するクラス
/// SoloRankingPresenterと違いスライドで画面切替できないので複数ビューを持つために作成
/// </summary>
public class MultiRankingPresenter : MonoBehaviour
{
    [SerializeField]
    private MultiRankingUserView RoomRankingView;

    [SerializeField]
    private MultiUserRecordView RankingUserView;

    [SerializeField]
    private GameObject RoomViewObj;

    [SerializeField]
    private GameObject RankingUserObj;

    public void Subscribe(BaseRankingView.BaseData data)
    {
        RoomViewObj.SetActive(data is MultiRankingUserView.Data);
        RankingUserObj.SetActive(data is MultiUserRecordView.Data);

        // Data of any other type hides both objects but is still passed to RankingUserView.
        BaseRankingView view = data is MultiRankingUserView.Data ? RoomRankingView as BaseRankingView : RankingUserView;
        view.Set(data);
        view.Observe();
    }
}
