/*
 * Finds the gift, notice, mission and job craft buttons under the scene UI, stores each one's
 * Balloon child in a fixed slot, and passes the balloon's first Text to a per-button handler.
 * Handlers write the badge text, then show or hide the balloon through the matching OnOff method,
 * which also checks the stored balloon preferences. Init must run first; SetGiftBalloonText
 * refreshes the gift badge later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MypageBalloonController : MonoBehaviour
{
    /// <summary>
    /// Receives the first Text found under a balloon.
    /// </summary>
    delegate void BalloonFunc(Text text);

    /// <summary>
    /// Slots: 0 gift, 1 notice, 2 mission, 3 job craft. A slot stays null when its button has no
    /// Balloon child, and the matching OnOff method then does nothing.
    /// </summary>
    GameObject[] balloonObjArray = new GameObject[4];
    MypagePopupController ctrlMypagePopup;
    Text GiftBalloonText;

    public void Init()
    {
        ctrlMypagePopup = gameObject.GetComponent<MypagePopupController>();
        InitObj();
    }

    void InitObj()
    {
        // Passing true includes inactive objects, so buttons and balloons hidden at this point are
        // still found.
        var objs = SingletonMonoBehaviour<MypageObject>.Instance.SceneUIObj.GetComponentsInChildren<Transform>(true);
        foreach (var obj in objs)
        {
            if (obj.name == "GiftBtn")
            {
                InitBalloon(obj.gameObject, 0, CtrlGiftBalloon, ctrlMypagePopup.MakeGiftPopup);
            }
            else if (obj.name == "NoticeBtn")
            {
                Action noticeAction = delegate
                {
                    ctrlMypagePopup.MakeInfoPopup(Singleton<GameDataManager>.Instance.InfoURL, delegate
                    {
                    });
                };
                InitBalloon(obj.gameObject, 1, CtrlInfoBalloon, noticeAction);
                // Only the notice button is wired here; MypageButtonController wires the gift,
                // mission and job craft buttons.
                InitButton(obj.gameObject, noticeAction);
            }
            else if (obj.name == "MissionBtn")
            {
                InitBalloon(obj.gameObject, 2, CtrlMissionBalloon, ctrlMypagePopup.MakeMissionPopup);
            }
            else if (obj.name == "JobCraftBtn")
            {
                InitBalloon(obj.gameObject, 3, CtrlJobcraftBalloon, ctrlMypagePopup.MakeMissionPopup);
            }
        }
    }

    void InitBalloon(GameObject obj, int index, BalloonFunc bFunc, Action buttonFunc)
    {
        var balloonObj = obj.GetComponentsInChildren<Transform>(true);
        foreach (var b in balloonObj)
        {
            if (b.name == "Balloon")
            {
                balloonObjArray[index] = b.gameObject;
                InitText(b.gameObject, bFunc);
                break;
            }
        }
    }

    void InitButton(GameObject obj, Action buttonFunc)
    {
        var Button = obj.GetComponent<Button>();
        // First().Repeat() handles one click then resubscribes, so the action runs on every click;
        // AddTo ends the subscription when the button object is destroyed.
        Button.OnClickAsObservable().First().Repeat().Subscribe(_ =>
        {
            buttonFunc();
        }).AddTo(obj);
    }

    void InitText(GameObject obj, BalloonFunc bFunc)
    {
        var text = obj.GetComponentsInChildren<Transform>(true);
        foreach (var t in text)
        {
            // Only the first Text in the balloon's hierarchy, the balloon itself included, goes to
            // the handler.
            if (t.GetComponent<Text>() != null)
            {
                bFunc(t.GetComponent<Text>());
                break;
            }
        }
    }

    void CtrlGiftBalloon(Text text)
    {
        GiftBalloonText = text;
        // Counts above 99 are capped for display: 150 shows 99+, 42 shows 42. The Text is kept so
        // SetGiftBalloonText can update it later.
        text.text = SingletonMonoBehaviour<MypageData>.Instance.GiftNum > 99 ? "99+" : SingletonMonoBehaviour<MypageData>.Instance.GiftNum.ToString();
        GiftOnOff(SingletonMonoBehaviour<MypageData>.Instance.GiftNum);
    }
    public void SetGiftBalloonText()
    {
        // Until Init has found the gift balloon there is nothing to update.
        if (GiftBalloonText == null)
            return;

        GiftBalloonText.text = SingletonMonoBehaviour<MypageData>.Instance.GiftNum > 99 ? "99+" : SingletonMonoBehaviour<MypageData>.Instance.GiftNum.ToString();
        GiftOnOff(SingletonMonoBehaviour<MypageData>.Instance.GiftNum);
    }

    void CtrlInfoBalloon(Text text)
    {
        // infoData fills the text and calls InfoOnOff with a number; zero hides the balloon.
        Singleton<GameDataManager>.Instance.infoData.SetText(text, InfoOnOff);
    }

    void CtrlMissionBalloon(Text text)
    {
        Singleton<GameDataManager>.Instance.missionData.SetText(text, MissionOnOff);
    }

    void CtrlJobcraftBalloon(Text text)
    {
        // When job craft is locked the balloon is left as it is, neither filled nor hidden.
        if (!Singleton<UserDataController>.Instance.isJobcraftOpen)
            return;
        // The balloon shows only when there are points and a job gift can be opened; the second
        // check runs only if the first passes.
        bool hs = Singleton<GameDataManager>.Instance.jobCategoryData.HasPoint();
        if (hs)
            hs = Singleton<GameDataManager>.Instance.jobCategoryData.CheckCanOpenJobGift();
        text.text = "!";
        JobcraftOnOff(hs);
    }

    void GiftOnOff(int num)
    {
        if (balloonObjArray[0] == null)
            return;
        // Hidden when there are no gifts or the present balloon preference is off.
        if (num == 0 || !Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isPresent)
        {
            balloonObjArray[0].SetActive(false);
        }
        else
        {
            balloonObjArray[0].SetActive(true);
        }
    }

    void InfoOnOff(int num)
    {
        if (balloonObjArray[1] == null)
            return;
        if (num == 0)
        {
            balloonObjArray[1].SetActive(false);
        }
        else
        {
            balloonObjArray[1].SetActive(true);
        }
    }

    void MissionOnOff(int num)
    {
        if (balloonObjArray[2] == null)
            return;
        if (num == 0 || !Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isMission)
        {
            balloonObjArray[2].SetActive(false);
        }
        else
        {
            balloonObjArray[2].SetActive(true);
        }
    }

    void JobcraftOnOff(bool flg)
    {
        if (balloonObjArray[3] == null)
            return;
        if (!flg || !Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isJobCraft)
        {
            balloonObjArray[3].SetActive(false);
        }
        else
        {
            balloonObjArray[3].SetActive(true);
        }
    }
}
