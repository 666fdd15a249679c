/*
 * Runs a lobby tap mini-game and a fairy speech balloon, and holds the lobby's default and event
 * banner views. Awake gives the character image its own material copy and reads the PipiDeath and
 * PipiStageClear flags kept on LobbyManager, so the outcome of earlier play is shown again
 * whenever this object is created. SetBtn must be called after that to wire the two buttons. Each
 * FairyBtn tap goes to Play, which raises one of two shared counters on LobbyManager. At each
 * milestone it swaps the face overlay textures taken from LobbyObject, triggers an animator flag
 * and plays a voice. The isDown and IsPlaying flags block new taps while a balloon change or a
 * reaction is running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class LobbyMultiBaseObject : MonoBehaviourCustom
{
    public GameObject DefaultBase;
    public GameObject EventBase;
    public Image eventBanner;
    public Text timeText;
    public GameObject BackGround;
    public Text Fairytext;
    public Button FairyBtn;
    public Button FairyBalloonBtn;
    public Animator FairyBalloonAnimator;
    public Animator FairyAnimator;
    public GameObject PipiImage;
    public GameObject PipiBalloon;
    /// <summary>
    /// Horizontal offsets for the two sway coroutines. For example, a width of 50 moves an image at
    /// x=100 to 150, then to 50, then back to 100, one frame apart.
    /// </summary>
    public float PipiSwayBigWidth = 50f;
    public float PipiSwaySmallWidth = 10f;
    /// <summary>
    /// Distance the image drops each frame in the PipiDeath coroutine.
    /// </summary>
    public float PipiFallSpeed = 10f;
    /// <summary>
    /// Tap thresholds used by Play. Reaching MidTap (25) or MaxTap (50) gives a milestone reaction,
    /// and every Multiple (5) taps gives a smaller one. Play does nothing once either counter has
    /// reached MaxTap.
    /// </summary>
    private int MaxTap = 50;
    private int MidTap = 25;
    private int Multiple = 5;

    /// <summary>
    /// True while the balloon text is being swapped by ChangeFlag. FairyBtn taps are ignored while
    /// it is set.
    /// </summary>
    private bool isDown = false;
    /// <summary>
    /// True while a tap reaction is running. Plain taps clear it at once; milestone taps clear it
    /// one second later through WaitFlagChange.
    /// </summary>
    private bool IsPlaying = false;

    private RawImage PipiRawImage;
    private void OnDestroy()
    {
        // PipiRawImage stays null if Awake never ran, so this check skips the cleanup in that
        // case.
        if(PipiRawImage != null)
        {
            PipiRawImage.texture = null;
            // Empties every texture slot on the per-instance material made in Awake before the
            // reference is dropped.
            PipiRawImage.material.SetTexture("_MainTex", null);
            PipiRawImage.material.SetTexture("_AlphaTex", null);
            PipiRawImage.material.SetTexture("_OverTex", null);
            PipiRawImage.material.SetTexture("_OverAlphaTex", null);
            PipiRawImage.material = null;
        }
    }

    private void Awake()
    {
        PipiRawImage = PipiImage.GetComponent<RawImage>();
        // Copies the material so the SetTexture calls below and in Play change only this image,
        // not the shared material asset.
        PipiRawImage.material = new Material(PipiRawImage.material);
        // Starts with no overlay so the plain face shows unless a saved flag below says otherwise.
        PipiRawImage.material.SetTexture("_OverTex", null);
        PipiRawImage.material.SetTexture("_OverAlphaTex", null);

        // PipiDeath takes priority over PipiStageClear: the death loop animation is shown and the
        // balloon hidden, and the clear face is not applied.
        if (Singleton<LobbyManager>.Instance.PipiDeath)
        {
            FairyAnimator.SetBool("FairyDeathLoop", true);
            PipiBalloon.SetActive(false);
        }
        else if (Singleton<LobbyManager>.Instance.PipiStageClear)
        {
            PipiRawImage.material.SetTexture("_OverTex", Singleton<LobbyObject>.Instance.PipiFaceTex[2]);
            PipiRawImage.material.SetTexture("_OverAlphaTex", Singleton<LobbyObject>.Instance.PipiFaceAlphaTex);
        }
    }

    /// <summary>
    /// UIの設定
    /// </summary>
    public void SetFairytext(string text)
    {
        Fairytext.text = text;
    }

    public void SetBanneImage(Sprite sprite)
    {
        eventBanner.sprite = sprite;
    }

    public void SetBtn()
    {
        // UniRx click streams: AddTo(this) disposes each subscription when this component is
        // destroyed. Calling SetBtn twice would add a second handler to each button.
        FairyBtn.OnClickAsObservable()
            .Where(x => !isDown && !IsPlaying)
            .Subscribe(_ =>
            {
                Play();
            }).AddTo(this);

        // Balloon clicks are not filtered, so each click sets isDown and starts another ChangeFlag
        // run.
        FairyBalloonBtn.OnClickAsObservable()
            .Subscribe(_ =>
            {
                isDown = true;
                StartCoroutine("ChangeFlag");
            }).AddTo(this);
    }

    /// <summary>
    /// Hides the balloon and waits 0.3 seconds for its animation, then sets the next line from
    /// LobbyManager's speech controller. It then shows the balloon again and releases FairyBtn by
    /// clearing isDown.
    /// </summary>
    private IEnumerator ChangeFlag()
    {
        FairyBalloonAnimator.SetBool("TextBalloonFlag", false);
        yield return new WaitForSeconds(0.3f);
        SetFairytext(Singleton<LobbyManager>.Instance.pipiSpeechController.GetSpeech());
        FairyBalloonAnimator.SetBool("TextBalloonFlag", true);
        isDown = false;
    }

    /// <summary>
    /// Picks side 0 or 1 at random and raises LoranCnt or PipiCnt on LobbyManager. Both counters
    /// persist there across instances of this object. For example, with LoranCnt at 24, side 0
    /// makes it 25, which equals MidTap. That sets face texture 0, triggers the attack animation
    /// and holds IsPlaying for one second.
    /// </summary>
    private void Play()
    {
        IsPlaying = true;
        System.Random r = new System.Random();
        // Next(0, 2) returns 0 or 1; the upper bound is exclusive.
        int side = r.Next(0, 2);

        if (Singleton<LobbyManager>.Instance.LoranCnt < MaxTap && Singleton<LobbyManager>.Instance.PipiCnt < MaxTap)
        {
            switch (side)
            {
                case 0:
                    ++Singleton<LobbyManager>.Instance.LoranCnt;

                    // Checks MidTap and MaxTap first, so 25 and 50 get milestone reactions even
                    // though both are also multiples of 5.
                    if (Singleton<LobbyManager>.Instance.LoranCnt == MidTap || Singleton<LobbyManager>.Instance.LoranCnt == MaxTap)
                    {
                        if (Singleton<LobbyManager>.Instance.LoranCnt == MidTap)
                        {
                            PipiRawImage.material.SetTexture("_OverTex", Singleton<LobbyObject>.Instance.PipiFaceTex[0]);
                            PipiRawImage.material.SetTexture("_OverAlphaTex", Singleton<LobbyObject>.Instance.PipiFaceAlphaTex);

                            FairyAnimator.SetBool("FairyAttackFlag", false);
                            FairyAnimator.SetBool("FairyAttackFlag", true);

                            //台詞
                            Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_16", "uv0143_bt_16");
                            StartCoroutine("WaitFlagChange");
                        }
                        else if (Singleton<LobbyManager>.Instance.LoranCnt == MaxTap)
                        {
                            PipiRawImage.material.SetTexture("_OverTex", Singleton<LobbyObject>.Instance.PipiFaceTex[2]);
                            PipiRawImage.material.SetTexture("_OverAlphaTex", Singleton<LobbyObject>.Instance.PipiFaceAlphaTex);

                            FairyAnimator.SetBool("FairyVictoryFlag", false);
                            FairyAnimator.SetBool("FairyVictoryFlag", true);

                            // Saved on LobbyManager so Awake shows face texture 2 on later visits.
                            Singleton<LobbyManager>.Instance.PipiStageClear = true;

                            Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_18", "uv0143_bt_18");
                            StartCoroutine("WaitFlagChange");
                        }
                    }
                    else if (Singleton<LobbyManager>.Instance.LoranCnt % Multiple == 0)
                    {
                        PipiRawImage.material.SetTexture("_OverTex", Singleton<LobbyObject>.Instance.PipiFaceTex[0]);
                        PipiRawImage.material.SetTexture("_OverAlphaTex", Singleton<LobbyObject>.Instance.PipiFaceAlphaTex);

                        FairyAnimator.SetBool("FairyAttackFlag", false);
                        FairyAnimator.SetBool("FairyAttackFlag", true);

                        //台詞
                        Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_02", "uv0143_bt_02_1");
                        StartCoroutine("WaitFlagChange");
                    }
                    else
                    {
                        // On an ordinary tap the overlay is removed so the base face shows again,
                        // and IsPlaying is released at once so the next tap is accepted.
                        PipiRawImage.material.SetTexture("_OverTex", null);
                        PipiRawImage.material.SetTexture("_OverAlphaTex", null);

                        Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_01", "uv0143_bt_01_1");
                        IsPlaying = false;
                    }
                    break;
                case 1:
                    ++Singleton<LobbyManager>.Instance.PipiCnt;
                    // Mirrors the LoranCnt branch on the PipiCnt side, using face textures 1 and 3
                    // and the damage and death animator flags.
                    if (Singleton<LobbyManager>.Instance.PipiCnt == MidTap || Singleton<LobbyManager>.Instance.PipiCnt == MaxTap)
                    {
                        if (Singleton<LobbyManager>.Instance.PipiCnt == MidTap)
                        {
                            PipiRawImage.material.SetTexture("_OverTex", Singleton<LobbyObject>.Instance.PipiFaceTex[1]);
                            PipiRawImage.material.SetTexture("_OverAlphaTex", Singleton<LobbyObject>.Instance.PipiFaceAlphaTex);

                            //台詞
                            Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_17", "uv0143_bt_17");
                            StartCoroutine("WaitFlagChange");
                        }
                        else if (Singleton<LobbyManager>.Instance.PipiCnt == MaxTap)
                        {
                            PipiRawImage.material.SetTexture("_OverTex", Singleton<LobbyObject>.Instance.PipiFaceTex[3]);
                            PipiRawImage.material.SetTexture("_OverAlphaTex", Singleton<LobbyObject>.Instance.PipiFaceAlphaTex);

                            FairyAnimator.SetBool("FairyDeathFlag", false);
                            FairyAnimator.SetBool("FairyDeathFlag", true);
                            PipiBalloon.SetActive(false);

                            //台詞
                            Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_11", "uv0143_bt_11");

                            // Saved on LobbyManager so Awake starts the death loop and hides the
                            // balloon whenever this object is created again.
                            Singleton<LobbyManager>.Instance.PipiDeath = true;

                            StartCoroutine("WaitFlagChange");
                        }
                    }
                    else if (Singleton<LobbyManager>.Instance.PipiCnt % Multiple == 0)
                    {
                        PipiRawImage.material.SetTexture("_OverTex", Singleton<LobbyObject>.Instance.PipiFaceTex[1]);
                        PipiRawImage.material.SetTexture("_OverAlphaTex", Singleton<LobbyObject>.Instance.PipiFaceAlphaTex);

                        FairyAnimator.SetBool("FairyDamageFlag", false);
                        FairyAnimator.SetBool("FairyDamageFlag", true);

                        //台詞
                        Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_08", "uv0143_bt_08");
                        StartCoroutine("WaitFlagChange");
                    }
                    else
                    {
                        PipiRawImage.material.SetTexture("_OverTex", null);
                        PipiRawImage.material.SetTexture("_OverAlphaTex", null);

                        Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_07", "uv0143_bt_07");
                        IsPlaying = false;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Holds IsPlaying for one second after a milestone or every-fifth-tap reaction, so FairyBtn
    /// taps are ignored during it.
    /// </summary>
    private IEnumerator WaitFlagChange()
    {
        yield return new WaitForSeconds(1.0f);
        IsPlaying = false;
    }

    private IEnumerator PipiSwayBig()
    {
        // Keeps the starting x so the image comes back exactly to it after the two one-frame
        // offsets. Writing the position also sets z to 0.
        float nowPosX = PipiImage.transform.localPosition.x;
        PipiImage.transform.localPosition = new Vector3(nowPosX + PipiSwayBigWidth, PipiImage.transform.localPosition.y, 0f);
        yield return 0;
        PipiImage.transform.localPosition = new Vector3(nowPosX - PipiSwayBigWidth, PipiImage.transform.localPosition.y, 0f);
        yield return 0;
        PipiImage.transform.localPosition = new Vector3(nowPosX, PipiImage.transform.localPosition.y, 0f);

        yield break;
    }

    private IEnumerator PipiSwaySmall()
    {
        float nowPosX = PipiImage.transform.localPosition.x;
        PipiImage.transform.localPosition = new Vector3(nowPosX + PipiSwaySmallWidth, PipiImage.transform.localPosition.y, 0f);
        yield return 0;
        PipiImage.transform.localPosition = new Vector3(nowPosX - PipiSwaySmallWidth, PipiImage.transform.localPosition.y, 0f);
        yield return 0;
        PipiImage.transform.localPosition = new Vector3(nowPosX, PipiImage.transform.localPosition.y, 0f);

        yield break;
    }
    /// <summary>
    /// Disables FairyBtn and hides the balloon, then moves the image down by PipiFallSpeed each
    /// frame until y drops below -800. For example, from y=0 with a speed of 10, it takes 81 steps
    /// to reach -810. The two-argument Vector3 sets z to 0.
    /// </summary>
    private IEnumerator PipiDeath()
    {
        FairyBtn.enabled = false;
        PipiBalloon.SetActive(false);

        while (true)
        {
            if (PipiImage.transform.localPosition.y < -800)
            {
                break;
            }
            PipiImage.transform.localPosition = new Vector3(PipiImage.transform.localPosition.x, PipiImage.transform.localPosition.y - PipiFallSpeed);
            yield return 0;
        }
    }

    public void DestroyEventTimeComponent()
    {
        // Removes the EventTimeController from EventBase if it has one. Unity's Destroy removes
        // the component at the end of the frame, not at once.
        if (EventBase.GetComponent<EventTimeController>())
        {
            Destroy(EventBase.GetComponent<EventTimeController>());
        }
    }
}
