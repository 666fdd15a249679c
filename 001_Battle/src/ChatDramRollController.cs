/*
 * Shows one button for each report type in ChatDataBase in a drum-roll scroll list and passes the
 * chosen type to the caller. A tap on the button that ScrollDramRollController.GetNearObject
 * reports as nearest runs the callback and closes the popup. A tap on any other button instead
 * scrolls the content so that button takes the nearest one's place. Init must run first because it
 * fetches the scroll controller the other methods use.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
public class ChatDramRollController : MonoBehaviourCustom
{
    [SerializeField]
    private GameObject ButtonPre;
    [SerializeField]
    private GameObject parent;
    [SerializeField]
    private Animator anim;

    private ScrollDramRollController ctrlDramRoll;
    /// <summary>
    /// Fetches the ScrollDramRollController on the same GameObject and initializes it before any
    /// buttons are made, since MakeBase adds each button to its ContentsList.
    /// </summary>
    public void Init(Action<int> buttonAction)
    {
        ctrlDramRoll = gameObject.GetComponent<ScrollDramRollController>();
        ctrlDramRoll.Init(20f, 0.175f);

        MakeList(buttonAction);
    }

    private void MakeList(Action<int> buttonAction)
    {
        foreach(int type in Singleton<ChatDataBase>.Instance.ReportType.Keys)
        {
            MakeBase(type, buttonAction);
        }
    }

    private void MakeBase(int reportType,Action<int> buttonAction)
    {
        GameObject obj = Instantiate(ButtonPre) as GameObject;
        obj.transform.SetParent(parent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        Text btnText = obj.GetComponentInChildren<Text>();
        if(btnText != null)
        {
            btnText.text = Singleton<ChatDataBase>.Instance.ReportType[reportType];
        }

        // Registering the button lets the scroll controller consider it when picking the nearest
        // object.
        ctrlDramRoll.ContentsList.Add(obj);

        var btn = obj.GetComponent<LimitingDistanceClick>();
        // Creates the click event if the prefab left it null, so the subscription below has an
        // event to observe.
        if(btn.OnClick == null)
        {
            btn.OnClick = new LimitingDistanceClick.LimitClick();
        }
        btn.OnClick.AsObservable().Subscribe(_ =>
        {
            GameObject nearObj = ctrlDramRoll.GetNearObject();
            if(nearObj == obj)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                buttonAction(reportType);
                Close();
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                StartCoroutine(MoveContent(nearObj, obj));
            }
        }).AddTo(this);
    }

    /// <summary>
    /// length is the vertical offset from the target to the nearest button. Adding it to the
    /// content's y moves the target to where the nearest button was. The content moves by dis each
    /// frame until it reaches or passes nextY, or until max_count frames pass, and then it snaps
    /// exactly to nextY. For example, length 100 with ReturnTime 0.5 and targetFrameRate 60 gives
    /// dis of about 6.67 per frame and a max_count of 200.
    /// </summary>
    IEnumerator MoveContent(GameObject nearObj, GameObject targetObj)
    {
        float length = nearObj.GetComponent<RectTransform>().localPosition.y - targetObj.GetComponent<RectTransform>().localPosition.y;
        RectTransform controllerRt = ctrlDramRoll.Content.GetComponent<RectTransform>();
        bool isAdd = length > 0 ? true : false;

        float nowY = controllerRt.localPosition.y;
        float nextY = controllerRt.localPosition.y + length;
        float dis = length * 2 / ctrlDramRoll.ReturnTime / Application.targetFrameRate;
        // Nothing moves when the target is already in the nearest position.
        if (nowY != nextY)
        {
            int time_count = 0;
            int max_count = (int)(Mathf.Abs(length) / ctrlDramRoll.ReturnTime);
            while (true)
            {
                controllerRt.localPosition = new Vector3(
                    controllerRt.localPosition.x,
                    controllerRt.localPosition.y + dis,
                    controllerRt.localPosition.z);

                if (isAdd && controllerRt.localPosition.y >= nextY || !isAdd && controllerRt.localPosition.y <= nextY)
                {
                    break;
                }
                ++time_count;
                if (time_count > max_count)
                {
                    break;
                }
                yield return 0;
            }
            controllerRt.localPosition = new Vector3(
                controllerRt.localPosition.x,
                nextY,
                controllerRt.localPosition.z);

        }
    }

    /// <summary>
    /// Plays the closing animation and destroys the popup after it finishes. A confirming tap calls
    /// this after running the callback.
    /// </summary>
    private void Close()
    {
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => {
            Destroy(gameObject);
        });
    }
}
