/*
 * Shows a drum-roll picker of six status labels and reports the chosen index through a callback.
 * Init takes the ScrollDramRollController on the same object and builds one button per label. A
 * tap on the button nearest the roll's centre confirms that choice and closes the picker; a tap on
 * any other button scrolls the roll so that button takes the nearest one's place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GroupStatusDramRoll : MonoBehaviourCustom
{
    [SerializeField]
    GameObject ButtonPre = null;

    [SerializeField]
    GameObject parent = null;

    [SerializeField]
    Animator anim = null;

    private ScrollDramRollController ctrlDramRoll;

    /// <summary>
    /// Index 0 is the catch-all option; the index of a label is the value passed to the callback.
    /// </summary>
    string[] statusStr = { "なんでも", "まったり", "ゆったり", "にぎやか", "活発", "超活発"};

    public void Init(Action<int> buttonAction)
    {
        this.ctrlDramRoll = this.gameObject.GetComponent<ScrollDramRollController>();
        this.ctrlDramRoll.Init(20f, 0.175f);

        MakeList(buttonAction);
    }

    void MakeList(Action<int> buttonAction)
    {
        //なんでもボタン作成
        MakeBase(0, buttonAction);

        //それ以外のボタン作成
        for (int i = statusStr.Length - 1; i > 0; i--)
        {
            MakeBase(i, buttonAction);
        }
    }

    void MakeBase(int statusIndex, Action<int> buttonAction)
    {
        var obj = GameObject.Instantiate(this.ButtonPre);
        obj.transform.SetParent(this.parent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj);
        var Text = obj.GetComponentInChildren<Text>();
        if (Text != null)
        {
            Text.text = this.statusStr[statusIndex];
        }
        // Added to the drum-roll's list so GetNearObject and the scroll logic can see the button.
        this.ctrlDramRoll.ContentsList.Add(obj);

        var sound =  obj.GetComponent<CriButtonSoundPlayer>();
        if (sound != null)
        {
            // The button's own sound player is removed because the click handler below plays its
            // own sound for each case.
            GameObject.Destroy(sound);
        }
        sound = null;

        var btn = obj.GetComponent<LimitingDistanceClick>();

        // OnClick is created if missing before subscribing to it.
        if (btn.OnClick == null)
        {
            btn.OnClick = new LimitingDistanceClick.LimitClick();
        }
        btn.OnClick.AsObservable().Subscribe(_ =>
        {
            // The button nearest the centre counts as the current choice; only a tap on it
            // confirms.
            var near = this.ctrlDramRoll.GetNearObject();
            if (near == obj)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                buttonAction(statusIndex);
                Close();
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                StartCoroutine(MoveContent(near, obj));
            }
        }).AddTo(this);
    }

    IEnumerator MoveContent(GameObject nearObj,GameObject targetObj)
    {
        // Distance the content must move so the target ends where the nearest button was; its sign
        // gives the direction.
        float length = nearObj.GetComponent<RectTransform>().localPosition.y -targetObj.GetComponent<RectTransform>().localPosition.y;
        RectTransform controllerRt = this.ctrlDramRoll.Content.GetComponent<RectTransform>();

        bool isAdd = length > 0 ? true : false;


        float nowY = controllerRt.localPosition.y;
        float nextY = controllerRt.localPosition.y + length;
        // Step per frame. Example: length 120, ReturnTime 0.2 and a target frame rate of 60 give
        // 120*2/0.2/60 = 20 per frame, so about 6 frames.
        float dis = length * 2 / this.ctrlDramRoll.ReturnTime / Application.targetFrameRate;

        if (nowY != nextY)
        {
            int time_count = 0;
            // Upper bound on loop passes so the move stops even if the goal is never crossed; with
            // the numbers above it is 600.
            int max_count = (int)(Mathf.Abs(length)/this.ctrlDramRoll.ReturnTime);
            while (true)
            {
                //1F移動
                controllerRt.localPosition = new Vector3
                                            (controllerRt.localPosition.x,
                                            controllerRt.localPosition.y + dis,
                                            controllerRt.localPosition.z);

                //ゴールを越えたら、強制終了
                if ((isAdd && controllerRt.localPosition.y >= nextY) ||
                    (!isAdd && controllerRt.localPosition.y <= nextY))
                {
                    break;
                }

                ////最大回数越え時も破る
                time_count++;
                if (time_count > max_count)
                {
                    break;
                }

                // Waits one frame between steps.
                yield return 0;
            }


            // Snaps exactly onto the goal, since the last step can overshoot it.
            controllerRt.localPosition = new Vector3
                                            (controllerRt.localPosition.x,
                                            nextY,
                                            controllerRt.localPosition.z);
        }
    }

    void Close()
    {
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
        {
            GameObject.Destroy(this.gameObject);
        });
    }
}
