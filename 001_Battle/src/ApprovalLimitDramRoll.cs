/*
 * Builds a drum-roll list of three approval choices and reports the chosen index to the caller.
 * Init fetches the ScrollDramRollController on the same object and sets it up. It then
 * instantiates one button per entry of approvalStr and adds each to the roll's ContentsList.
 * Tapping the entry nearest the roll's centre passes that entry's index to the callback and closes
 * the popup. Tapping any other entry scrolls the content so the tapped entry moves to where the
 * nearest one sits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using System;

/// <summary>
/// 承認制限ドラムロール
/// </summary>
public class ApprovalLimitDramRoll : MonoBehaviourCustom
{
    [SerializeField]
    GameObject ButtonPre;
    [SerializeField]
    GameObject parent;
    [SerializeField]
    Animator anim;
    ScrollDramRollController ctrlDramRoll;

    /// <summary>
    /// Labels in list order. The callback receives the position in this array, so indices 0, 1 and
    /// 2 map to these entries in this order.
    /// </summary>
    string[] approvalStr = new string[]{
        "どちらも","あり","なし"
        };

    public void Init(Action<int> buttonAction)
    {
        ctrlDramRoll = gameObject.GetComponent<ScrollDramRollController>();
        ctrlDramRoll.Init(20f, 0.175f);
        MakeList(buttonAction);
    }

    void MakeList(Action<int> buttonAction)
    {
        for (int i = 0; i < approvalStr.Length; i++)
        {
            MakeBase(i, buttonAction);
        }
    }

    void MakeBase(int index, Action<int> buttonAction)
    {
        GameObject obj = Instantiate(ButtonPre);
        obj.transform.SetParent(parent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        Text objText = obj.GetComponentInChildren<Text>();
        if (objText != null)
        {
            objText.text = approvalStr[index];
        }
        ctrlDramRoll.ContentsList.Add(obj);
        // The tap handler below plays its own sound for each outcome, so the prefab's button-sound
        // component is removed.
        CriButtonSoundPlayer sound = obj.GetComponent<CriButtonSoundPlayer>();
        if (sound != null)
        {
            Destroy(sound);
        }
        sound = null;

        LimitingDistanceClick button = obj.GetComponent<LimitingDistanceClick>();
        // OnClick may be unset on the prefab; creating it here lets the subscription below attach.
        if (button.OnClick == null)
        {
            button.OnClick = new LimitingDistanceClick.LimitClick();
        }
        button.OnClick.AsObservable().Subscribe(_ =>
        {
            GameObject nearObj = ctrlDramRoll.GetNearObject();

            // Only a tap on the entry currently nearest the centre confirms; any other tap just
            // scrolls.
            if (nearObj == obj)
            {
                Singleton<CriSoundManager>.Instance.
                    PlaySystemSE(
                    "TapSoundSE",
                    CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                buttonAction(index);
                Close();
            }
            else
            {
                Singleton<CriSoundManager>.Instance.
                    PlaySystemSE(
                    "TapSoundSE",
                    CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                StartCoroutine(MoveContent(nearObj, obj));
            }
        }).AddTo(this);
    }

    IEnumerator MoveContent(GameObject nearObj, GameObject targetObj)
    {
        // Adding this gap to the content's y moves the tapped entry into the nearest one's spot.
        // For example, nearest at y=0 and target at y=-40 gives a length of 40, so the content
        // rises by 40.
        float length = nearObj.GetComponent<RectTransform>().localPosition.y - targetObj.GetComponent<RectTransform>().localPosition.y;

        RectTransform controllerRt = ctrlDramRoll.Content.GetComponent<RectTransform>();

        bool isAdd = (length > 0 ? true : false);
        float nowY = controllerRt.localPosition.y;
        float nextY = controllerRt.localPosition.y + length;
        // Per-frame step is twice the distance divided by ReturnTime and by the target frame rate.
        // For example, length 40, a ReturnTime of 0.2 and 60 fps give 80 / 0.2 / 60 ≈ 6.67 per
        // frame.
        float dis = (length * 2) / ctrlDramRoll.ReturnTime / Application.targetFrameRate;

        if (nowY != nextY)
        {
            int time_count = 0;
            // Iteration cap of |length| / ReturnTime, truncated to int, so the loop ends even if
            // the steps never reach nextY.
            int max_count = (int)(Mathf.Abs(length) / ctrlDramRoll.ReturnTime);
            while (true)
            {
                controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, controllerRt.localPosition.y + dis, controllerRt.localPosition.z);
                // Stops once the content reaches or passes nextY in the direction of travel.
                if ((isAdd && controllerRt.localPosition.y >= nextY) || (!isAdd && controllerRt.localPosition.y <= nextY))
                {
                    break;
                }
                time_count++;
                if (time_count > max_count)
                {
                    break;
                }
                // Waits one frame between steps.
                yield return 0;
            }
            // Snaps exactly to nextY, so overshoot from the last step or an early stop by the
            // counter leaves no offset.
            controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, nextY, controllerRt.localPosition.z);
        }
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    void Close()
    {
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(gameObject); });
    }
}
