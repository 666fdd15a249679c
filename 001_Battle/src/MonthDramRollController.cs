/*
 * Builds a 12-entry month picker on a ScrollDramRollController. Setup instantiates and labels one
 * entry per month and wires its click. Tapping the centred entry reports that month and closes the
 * picker, while tapping another entry scrolls to it. A coroutine defers the initial scroll to the
 * requested month. MonthMoveContent steps the content vertically toward a target entry over
 * several frames.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using System;

public class MonthDramRollController : MonoBehaviourCustom {

    [SerializeField]
    private GameObject parent;
    [SerializeField]
    private GameObject dramRollBase;

    private ScrollDramRollController ctrlMonthDramRoll;

    public void Setup(int monthIndex, Action<int> setAction)
    {
        ctrlMonthDramRoll = gameObject.GetComponent<ScrollDramRollController>();
        ctrlMonthDramRoll.Init(20f, 0.175f);
        for (int i = 0; i < 12; i++)
        {
            GameObject obj = GameObject.Instantiate(dramRollBase);
            // The name holds the 1-based month number and is parsed back when the month is
            // reported.
            obj.name = (i + 1).ToString();
            obj.transform.SetParent(parent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
            ctrlMonthDramRoll.ContentsList.Add(obj);

            // Passing true includes inactive children, so the label is found even if it is hidden.
            Transform[] trans = obj.GetComponentsInChildren<Transform>(true);

            foreach (var tran in trans)
            {
                if (tran.name == "DramRollValueText")
                {
                    UnityEngine.UI.Text text = tran.GetComponent<UnityEngine.UI.Text>();
                    text.text = (i + 1).ToString() + "月";
                    break;
                }
            }

            LimitingDistanceClick btn = obj.GetComponent<LimitingDistanceClick>();
            // A click passes only with fewer than two touches and Escape not held.
            // First().Repeat() resubscribes after each click, so the entry keeps responding.
            btn.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
            {
                GameObject nearObj = ctrlMonthDramRoll.GetNearObject();
                if (nearObj == obj)
                {
                    setAction(Convert.ToInt32(obj.name));
                    Destroy(this.gameObject);
                }
                else
                {
                    ctrlMonthDramRoll.MoveTargetObject(obj);
                }
            });
        }

        // monthIndex is 1-based and becomes a list index, so month 1 maps to index 0. Values
        // outside 1..12 fail with an index error inside the coroutine.
        StartCoroutine(WaitOneFrame(monthIndex - 1));
    }

    private IEnumerator WaitOneFrame(int monthIndex)
    {
        yield return new WaitForFixedUpdate();

        ctrlMonthDramRoll.SetContentPosition(ctrlMonthDramRoll.ContentsList[monthIndex].GetComponent<RectTransform>().anchoredPosition);
    }

    private IEnumerator MonthMoveContent(GameObject nearObj, GameObject targetObj)
    {
        float length = (nearObj.GetComponent<RectTransform>()).localPosition.y - (targetObj.GetComponent<RectTransform>()).localPosition.y;

        RectTransform controllerRt = ctrlMonthDramRoll.Content.GetComponent<RectTransform>();

        bool isAdd = length > 0 ? true : false;

        float nowY = controllerRt.localPosition.y;

        float nextY = controllerRt.localPosition.y + length;

        // Per-frame step is length·2/ReturnTime/targetFrameRate. For example, length 100,
        // ReturnTime 0.5 and 30 fps give about 13.3, which reaches the target in 8 steps.
        // max_count, |length|/ReturnTime (200 here), caps the loop, and the last line snaps to
        // nextY.
        float dis = (length) * 2 / ctrlMonthDramRoll.ReturnTime / Application.targetFrameRate;

        if (nowY != nextY)
        {
            int time_count = 0;
            int max_count = (int)(Mathf.Abs(length) / ctrlMonthDramRoll.ReturnTime);

            while (true)
            {
                controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, controllerRt.localPosition.y + dis, controllerRt.localPosition.z);

                if ((isAdd && controllerRt.localPosition.y >= nextY) || (!isAdd && controllerRt.localPosition.y <= nextY))
                    break;

                time_count++;

                if (time_count > max_count)
                    break;

                yield return 0;
            }
            controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, nextY, controllerRt.localPosition.z);
        }
    }
}
