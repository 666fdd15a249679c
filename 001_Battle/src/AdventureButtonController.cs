/*
 * Connects the adventure screen's tap and skip buttons to shared flags on the AdventureController
 * singleton's ctrlData. Nothing is subscribed until Init runs. Two streams watch the same tap
 * click: the first ends a pending tap wait, and the second cuts the current conversation line
 * short. The skip button opens a single confirmation popup. Confirming either skips a tutorial
 * adventure after the popup's close animation, or runs the ChangeScene coroutine, which fades to
 * black and then jumps to a skip point or ends the scenario.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AdventureButtonController : MonoBehaviour
{
    public Button TapButton;
    public Button SkipButton;
    public Button FastForwardButton;
    /// <summary>
    /// Blocks a second OK, cancel or back press from acting while a popup close is in progress. It
    /// is set true on the first press and reset in the close-animation callbacks, or in ChangeScene
    /// on the skip-point path.
    /// </summary>
    private bool isSkip;
    private PopupObjects pObj;
    /// <summary>
    /// Holds the frame in which the first tap stream cleared isTap, and stays -1 until that
    /// happens. The second stream compares it with Time.frameCount, so the click that ended a tap
    /// wait does not also set isCut.
    /// </summary>
    private int tapHandledFrame = -1;

    public void Init()
    {
        CtrlTapButton();
        CtrlSkipButton();
    }

    public void CtrlTapButton()
    {
        // Clicks pass only with fewer than two touches and Escape not held, and only while a tap
        // is awaited and fast-forward is off. First().Repeat() handles one passing click, then
        // resubscribes for the next.
        TapButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Select(_ => Singleton<AdventureController>.Instance.ctrlData.isTap && !Singleton<AdventureController>.Instance.ctrlData.isFastForward)
            .Where(x => x)
            .First()
            .Repeat()
            .Subscribe(_ =>
                {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.TEXT_TAP]);
                    Singleton<AdventureController>.Instance.ctrlData.isTap = false;
                    // The first stream has already set isTap to false by this point, so the second
                    // stream cannot rely on isTap alone; this frame number tells it the click was
                    // already used.
                    tapHandledFrame = Time.frameCount;
                    Singleton<AdventureController>.Instance.ctrlData.isReading = false;

                    Singleton<AdventureController>.Instance.ctrlInstance.DestroyTapCursol();
                }
            );

        // Cuts the line short only when no tap is pending or was handled this frame, a
        // conversation is showing, it is not already cut, and fast-forward is off.
        TapButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Select(_ => Singleton<AdventureController>.Instance.ctrlData.isTap || Time.frameCount == tapHandledFrame)
            .Where(x => !x)
            .Select(_ => Singleton<AdventureController>.Instance.ctrlData.isConversation)
            .Where(y => y)
            .Select(_ => Singleton<AdventureController>.Instance.ctrlData.isCut)
            .Where(z => !z)
            .Select(_ => !Singleton<AdventureController>.Instance.ctrlData.isFastForward)
            .Where(w => w)
            .First()
            .Repeat()
            .Subscribe(_ =>
                {
                    Singleton<AdventureController>.Instance.ctrlData.isCut = true;
                    // Clears isWait together with isCut so the conversation stops waiting.
                    Singleton<AdventureController>.Instance.ctrlData.isWait = false;
                }
            );
    }

    public void CtrlSkipButton()
    {
        // A screen without a skip button gets no skip handling.
        if (SkipButton == null)
            return;

        SkipButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Select(_ => !Singleton<AdventureController>.Instance.ctrlData.isFastForward)
            .Where(x => x)
            .First()
            .Repeat()
            .Subscribe(_ =>
                {
                    // Only one popup can exist at a time, and SkipPopup stays non-null until
                    // DeleteSkipPopup clears it.
                    if (Singleton<AdventureController>.Instance.ctrlObj.SkipPopup != null)
                        return;

                    Singleton<AdventureController>.Instance.ctrlObj.SkipPopup = Singleton<AdventureController>.Instance.ctrlInstance.InstanceSkipPopup();

                    pObj = Singleton<AdventureController>.Instance.ctrlObj.SkipPopup.GetComponent<PopupObjects>();
                    pObj.titleText.text = "スキップ確認";
                    pObj.detailText.text = "スキップします。\nよろしいですか？";

                    Button okBtn = pObj.positiveBtn;
                    Button ngBtn = pObj.negativeBtn;

                    // Remembers whether the back button was enabled, then enables it so the back
                    // key can close the popup. The close callbacks restore the remembered state.
                    bool isBackButtonEnable = Singleton<BackButtonManager>.Instance.GetEneble();
                    Singleton<BackButtonManager>.Instance.SetEneble(true);

                    // First() limits the OK button to a single response per popup, and the isSkip
                    // check also blocks it once cancel or back has started closing.
                    okBtn.OnClickAsObservable()
                        .Select(x => isSkip)
                        .Where(x => !x && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .First()
                        .Subscribe(ok =>
                            {
                                isSkip = true;
                                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                                Singleton<BackButtonManager>.Instance.SetEneble(false);

                                // The tutorial path waits for the popup's PopupFlag to turn false
                                // before calling SkipTutoAdv and destroying the popup. The other
                                // path leaves the popup in place and fades out.
                                if (Singleton<AdventureController>.Instance.ctrlData.isTutoAdvSkip)
                                {
                                    Singleton<AdventureController>.Instance.ctrlData.isSkip = true;
                                    pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                                    {
                                        isSkip = false;
                                        Singleton<BackButtonManager>.Instance.SetEneble(isBackButtonEnable);
                                        Singleton<AdventureController>.Instance.ctrlAdvCon.SkipTutoAdv();
                                        DeleteSkipPopup();
                                    }
                                    );
                                }
                                else
                                {
                                    StartCoroutine(ChangeScene());
                                }
                            }
                        );

                    ngBtn.OnClickAsObservable()
                        .Select(x => isSkip)
                        .Where(x => !x && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .First()
                        .Subscribe(no =>
                            {
                                // Disables the back button so it cannot act again while the close
                                // animation plays.
                                isSkip = true;
                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                                    {
                                        isSkip = false;
                                        Singleton<BackButtonManager>.Instance.SetEneble(isBackButtonEnable);
                                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                                        DeleteSkipPopup();
                                    }
                                );
                            }
                        );

                    // The back button closes the popup like cancel does, but leaves isSkip
                    // unchanged. The pObj check ignores the event once the popup is gone.
                    Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                        {
                            if (pObj == null)
                                return;

                            Singleton<BackButtonManager>.Instance.SetEneble(false);
                            pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                                {
                                    DeleteSkipPopup();
                                    Singleton<BackButtonManager>.Instance.SetEneble(isBackButtonEnable);
                                }
                            );
                        }
                    );
                }
            );
    }

    /// <summary>
    /// Destroys the popup object and clears both references so the next skip click can open a new
    /// popup.
    /// </summary>
    private void DeleteSkipPopup()
    {
        Destroy(Singleton<AdventureController>.Instance.ctrlObj.SkipPopup);
        Singleton<AdventureController>.Instance.ctrlObj.SkipPopup = null;
        pObj = null;
    }

    private IEnumerator ChangeScene()
    {
        var sObj = Singleton<AdventureController>.Instance.ctrlInstance.InstanceScreen(0);
        Singleton<AdventureController>.Instance.ctrlObj.SkipScreen = sObj;

        var image = sObj.GetComponent<AdventureScreenController>().image;
        image.color = new Color(0, 0, 0, 0);

        float time = 0.5f;
        // The alpha step per iteration is 1 / time / targetFrameRate. With targetFrameRate 60 the
        // step is 1 / 0.5 / 60 ≈ 0.033, so about 30 iterations reach full black. Each iteration
        // waits for a fixed update rather than a frame.
        float alpha = 1f / time / Application.targetFrameRate;
        float delta = 0;
        while (true)
        {
            delta += alpha;
            image.color = new Color(0, 0, 0, delta);

            // The loop exits only after the last color is set, so the screen ends fully opaque.
            if (delta >= 1f)
                break;

            yield return new WaitForFixedUpdate();
        }

        // When isSkipCheck is set, the skip state is reset and play jumps to the skip point.
        // Otherwise the adventure ends and isScenarioEnd is flagged.
        if (Singleton<AdventureController>.Instance.ctrlData.isSkipCheck)
        {
            isSkip = false;
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Singleton<AdventureController>.Instance.ctrlData.isSkipCheck = false;
            Singleton<AdventureController>.Instance.ctrlAdvCon.SetSkipPoint();
        }
        else
        {
            Singleton<AdventureController>.Instance.End();
            Singleton<AdventureController>.Instance.ctrlData.isScenarioEnd = true;
        }
    }
}
