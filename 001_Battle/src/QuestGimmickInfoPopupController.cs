/*
 * Opens the quest gimmick popup. Init fills one detail row per gimmick, up to the number of slots,
 * and wires both the close button and the back button to play the close animation and then destroy
 * the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using System.Collections.Generic;

public class QuestGimmickInfoPopupController : MonoBehaviour
{
    public GameObject[] gimmickObj = new GameObject[4];
    public Button close;
    public Animator anim;

    public void Init(List<QuestGimmickClass> gimmickList, List<int> QuestBreakGimmickIdList = null)
    {

        // Gimmicks beyond gimmickObj.Length are ignored, and slots past the list's count keep
        // whatever state they had.
        for (int i = 0; i < gimmickList.Count; i++)
        {
            if (i >= gimmickObj.Length)
            {
                break;
            }

            gimmickObj[i].SetActive(true);
            var control = gimmickObj[i].GetComponent<QuestGimmickInfoDetailPopup>();
            control.GimmickId = gimmickList[i].id;
            control.GimmickLv = gimmickList[i].level;
            control.QuestBreakGimmickIdList = QuestBreakGimmickIdList;
            control.Init();
        }

        // 閉じるアニメ終了時に自身を破棄する
        close.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
        {
            // Clicks count only with fewer than two touches and while Escape is not held. The last
            // back-button event is removed before the close animation starts.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(
            anim, 
            () => { 
                Destroy(gameObject); 
            });
        });

        // The back-button path only closes the popup. Each Init call adds another click
        // subscription and another back-button event.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(
                anim,
                () => {
                    Destroy(gameObject);
                });
        });
    }
}
