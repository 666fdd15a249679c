/*
 * Builds a drum-roll list of rank-range buttons, one per page, and reports which page the player
 * picks. Init creates the buttons and registers each with the ScrollDramRollController on the same
 * object. Tapping the entry that the controller reports as nearest calls the caller's action with
 * that page's label and index and closes the popup; tapping any other entry scrolls the roll so
 * that entry takes the nearest one's place. onePageCount is shared by Init and the label builder,
 * so Init sets it before any button is made.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// ランキングの表示範囲をDramRollで選択するUI
/// </summary>
public class RankingShowRangeDramRoll : MonoBehaviourCustom
{
    // ボタンのPrefab
    [SerializeField] private GameObject ButtonPre;
    // ボタンの親オブジェクト
    [SerializeField] private GameObject parent;

    [SerializeField] private Animator anim;

    // ScrollDramRollController
    private ScrollDramRollController ctrlDramRoll;

    // 一ページの数
    private int onePageCount;

    /// <summary>
    /// MonoBehaviourCustomのStart通過後に呼ばれるので安全
    /// </summary>
    public void Init(Action<string,int> buttonAction, int allCount, int onePageCount)
    {
        ctrlDramRoll = this.gameObject.GetComponent<ScrollDramRollController>();
        ctrlDramRoll.Init(20f, 0.175f);

        this.onePageCount = onePageCount;

        // Rounds up so a partial last page still gets a button: 95 entries with 10 per page give 10 buttons
        // covering ranks 1-95.
        for (int i = 0; i < (allCount + onePageCount - 1) / onePageCount; ++i)
        {
            MakeBase(i, buttonAction);
        }
    }

    private string getShowRangeText(int index)
    {
        // Index 2 with 10 per page gives 21位-30位; the upper end always spans a full page, so index
        // 9 gives 91位-100位 whatever the entry count.
        int fromRank = (index * onePageCount) + 1;
        int toRank = (index * onePageCount) + onePageCount;
        return fromRank.ToString() + "位-" + toRank.ToString() + "位";
    }

    /// <summary>
    /// エントリーさせるベースの作成
    /// </summary>
    private void MakeBase(int index, Action<string,int> buttonAction)
    {
        GameObject entry = Instantiate(ButtonPre);

        entry.transform.SetParent(parent.transform);
        // Parented first, then its RectTransform is reset with scale one so the instance fits the
        // list layout.
        Singleton<GameUIManager>.Instance.InitRectTransform(entry, Vector3.one);

        Text text = entry.GetComponentInChildren<Text>();
        if (text != null)
        {
            text.text = getShowRangeText(index);
        }
        // ScrollListに入れる
        ctrlDramRoll.ContentsList.Add(entry);

        CriButtonSoundPlayer pSound = entry.GetComponent<CriButtonSoundPlayer>();
        if (pSound != null)
        {
            // The button's own sound player is removed because the click handler plays a different
            // sound depending on whether the tapped entry is the nearest one.
            Destroy(pSound);
        }
        pSound = null;

        // ボタンが押されたか
        LimitingDistanceClick dCdeleteButton = entry.GetComponent<LimitingDistanceClick>();
        // OnClick is created when missing so the subscription below has an event to listen to.
        if (dCdeleteButton.OnClick == null) { dCdeleteButton.OnClick = new LimitingDistanceClick.LimitClick(); }
        dCdeleteButton.OnClick.AsObservable ()
            .Subscribe(_ =>
            {
                // index and entry are captured per button, so each handler reports its own page.
                GameObject nearObj = ctrlDramRoll.GetNearObject();
                // 押したボタンが最も自分に近いかどうかで分岐
                if (nearObj == entry)
                {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                    buttonAction(getShowRangeText(index),index);

                    // After the action runs the popup plays its exit animation and is destroyed,
                    // so one page is chosen per popup.
                    Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
                    {
                        Destroy(this.gameObject);
                    });
                }
                else
                {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                    // 近い側へ移動させる
                    StartCoroutine(MoveContent(nearObj, entry));
                }
            }).AddTo(this);
    }

    /// <summary>
    /// ContentsParentの強制移動
    /// </summary>
    IEnumerator MoveContent(GameObject nearObj, GameObject targetObj)
    {
        // length is the vertical gap from the tapped entry to the nearest one; moving the content
        // by that amount puts the tapped entry where the nearest one was.
        float length = nearObj.GetComponent<RectTransform>().localPosition.y - targetObj.GetComponent<RectTransform>().localPosition.y;

        RectTransform controllerRt = ctrlDramRoll.Content.GetComponent<RectTransform>();

        bool isAdd = length > 0 ? true : false;

        float nowY = controllerRt.localPosition.y;

        float nextY = controllerRt.localPosition.y + length;

        // Per-frame step: with length 120, ReturnTime 2 and targetFrameRate 60, dis is 120 × 2 / 2
        // / 60 = 2 units.
        float dis = (length * 2 / ctrlDramRoll.ReturnTime) / Application.targetFrameRate;

        if (nowY != nextY)
        {
            int time_count = 0;
            // Upper bound on loop frames so the move ends even if the steps never reach nextY;
            // with the numbers above it is 60.
            int max_count = (int)(Mathf.Abs(length) / ctrlDramRoll.ReturnTime);

            while (true)
            {
                controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, controllerRt.localPosition.y + dis, controllerRt.localPosition.z);
                // Stops as soon as the content reaches or passes nextY in the direction of travel.
                if ((isAdd && controllerRt.localPosition.y >= nextY) ||
                    (!isAdd && controllerRt.localPosition.y <= nextY))
                {
                    break;
                }

                time_count++;
                if(time_count > max_count)
                {
                    break;
                }

                yield return 0;
            }
            // Snaps to nextY so overshoot from the last step, or a stop at the frame limit, leaves
            // the roll exactly in place.
            controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, nextY, controllerRt.localPosition.z);
        }
    }
}
