/*
 * Fills a drum-roll popup with one button per text and starts the content scrolled so the button
 * at initScrollIndex is in view. Tapping the button the ScrollDramRollController reports as
 * nearest confirms it: the OK sound plays, the callback gets that text and index, and the popup
 * animates out and destroys itself. Tapping any other button plays the select sound and slides the
 * content so the tapped button takes the nearest one's place.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ProfileUnitListDrum : MonoBehaviour {
    [SerializeField]
    private GameObject ButtonPre;
    [SerializeField]
    private GameObject parent;
    [SerializeField]
    private Animator anim;

    private ScrollDramRollController ctrlDramRoll;
    private List<string> drumTexts;

    public void Init(System.Action<string,int> buttonAction,List<string> drumTexts,int initScrollIndex)
    {
        ctrlDramRoll = gameObject.GetComponent<ScrollDramRollController>();
        // The drum controller is set up before MakeBase, which adds each button to its
        // ContentsList.
        ctrlDramRoll.Init(20f, 0.175f);

        this.drumTexts = drumTexts;

        for (int i = 0; i < drumTexts.Count; i++)
        {
            MakeBase(i, buttonAction);
        }

        RectTransform contentRt = parent.GetComponent<RectTransform>();
        float buttonSize = ButtonPre.GetComponent<RectTransform>().sizeDelta.y;
        // Moves the content up by one button height per index: with 80-unit buttons and index 2,
        // it moves 160 up.
        contentRt.anchoredPosition = new Vector2(contentRt.anchoredPosition.x, contentRt.anchoredPosition.y + buttonSize * initScrollIndex);
    }

    //ドラム用拡張
    private string getShowRangeText(int index)
    {
        return drumTexts[index];
    }


    //UI
    //スワイプ可能なリストを作るための初期化
    private void MakeBase(int index, System.Action<string, int> buttonAction)
    {
        GameObject obj = GameObject.Instantiate(ButtonPre);
        obj.transform.SetParent(parent.transform);
        obj.SetActive(true);

        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        //ボタンのエリアが小さい場合は変更し、
        //getShowRangeTextのリストの初期化文からの返答を調整する

        var text = obj.GetComponentInChildren<Text>();
        if (text != null)
        {
            text.text = getShowRangeText(index);
        }

        ctrlDramRoll.ContentsList.Add(obj);
        CriButtonSoundPlayer cri = obj.GetComponent<CriButtonSoundPlayer>();
        if (cri != null)
        {
            // The button's own sound component is removed, so the only tap sound is the one the
            // click handler chooses.
            GameObject.Destroy(cri);
        }
        cri = null;

        LimitingDistanceClick click = obj.GetComponent<LimitingDistanceClick>();
        // Creates the click event if the prefab has none, because it is subscribed to below.
        if (click.OnClick == null)
        {
            click.OnClick = new LimitingDistanceClick.LimitClick();
        }

        // Each handler keeps its own index and obj; AddTo ties the subscription to this
        // component's lifetime.
        click.OnClick.AsObservable().Subscribe(_ =>
        {
            GameObject nearObj = ctrlDramRoll.GetNearObject();

            //常に一意であるため仮分岐で
            if (nearObj == obj)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                buttonAction(getShowRangeText(index), index);
                // The drum object is destroyed only after the popup's closing animation finishes.
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
                {
                    GameObject.Destroy(gameObject);
                });
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                StartCoroutine(MoveContent(nearObj, obj));
            }
        }).AddTo(this);

    }

    private IEnumerator MoveContent(GameObject nearObj, GameObject targetObj)
    {
        float length = nearObj.GetComponent<RectTransform>().localPosition.y
            - targetObj.GetComponent<RectTransform>().localPosition.y;

        RectTransform controllerRt = ctrlDramRoll.Content.GetComponent<RectTransform>();
        // Positive length means the tapped button sits below the nearest one, so the content moves
        // up.
        bool isAdd = (length > 0) ? true : false;
        float nowY = controllerRt.localPosition.y;
        float nextY = controllerRt.localPosition.y + length;

        // Distance per second; each frame moves by this scaled with the frame's delta time.
        float dis = length * 2 / ctrlDramRoll.ReturnTime;

        if (nowY != nextY)
        {
            int time_count = 0;
            // Frame cap that ends the loop even if the target is never reached. Example: length
            // 160 and ReturnTime 0.175 give (int)(160 / 0.175) = 914 frames, while the move itself
            // takes about ReturnTime / 2.
            int max_count = (int)(Mathf.Abs(length) / ctrlDramRoll.ReturnTime);
            while (true)
            {
                controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, controllerRt.localPosition.y + dis * Time.deltaTime, controllerRt.localPosition.z);
                //ターゲットに到達したら終了
                if ((isAdd && (controllerRt.localPosition.y >= nextY)) || (!isAdd && (controllerRt.localPosition.y <= nextY)))
                {
                    break;
                }
                //もう無限ループ回避用
                time_count++;
                if (time_count > max_count)
                {
                    break;
                }
                yield return 0;
            }
            // Snaps to the exact target, since the last frame's step can overshoot and the frame
            // cap can stop short.
            controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, nextY, controllerRt.localPosition.z);
        }
    }

}
