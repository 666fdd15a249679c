/*
 * Presents the recording target choices as a drum roll and reports the selected RecordType to a
 * RecordSettingController. Init saves the controller, prepares the ScrollDramRollController, hooks
 * a tap listener onto every entry and starts a coroutine that moves the roll to the stored
 * recordType. Tapping the entry GetNearObject returns confirms it through SetRecordType with the
 * entry's label and RecordType, then destroys this roll; tapping any other entry scrolls the roll
 * to it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RecordPlaceDramRollController : MonoBehaviourCustom
{
    /// <summary>
    /// Scales the per-frame step used by MoveContent.
    /// </summary>
    private const float DramScrollSpeed = 2f;

    public GameObject[] ListObject;

    public ScrollDramRollController sController = null;
    private RecordSettingController settingCom = null;
    private GameObject centerObj = null;

    public void Init(RecordSettingController controller)
    {
        settingCom = controller;

        sController.Init(20, 0.175f);
        centerObj = sController.GetNearObject();

        for (int i = 0; i < ListObject.Length; i++)
        {
            SetBtn(controller, i);
        }

        // Started by string name, so the method name and this string have to match.
        StartCoroutine("SetDramRollFocus");
    }

    /// <summary>
    /// The index is a parameter so each listener holds its own value; capturing the loop variable
    /// itself would give all listeners ListObject.Length.
    /// </summary>
    private void SetBtn(RecordSettingController controller, int i)
    {
        //ドラムロール移動ボタン制御
        ListObject[i].GetComponent<RecordDramRollListObject>().click.OnClick.AddListener(() =>
        {
            centerObj = sController.GetNearObject();
            // Reference equality: only the entry GetNearObject currently returns is confirmed on
            // tap.
            if (centerObj == ListObject[i])
            {
                // 選択されたもの == 選択されてるものだった
                // SE
                CriSoundManager.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                // 確定
                controller.SetRecordType(
                    ListObject[i].GetComponent<RecordDramRollListObject>().Text.text,
                    ListObject[i].GetComponent<RecordDramRollListObject>().RecordType);

                //破棄
                Destroy(gameObject);
            }
            else
            {
                // SE
                CriSoundManager.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                //ドラムロール移動
                sController.MoveTargetObject(ListObject[i]);
            }
        });
    }

    /// <summary>
    /// ドラムロール開始時の移動
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator SetDramRollFocus()
    {
        ScrollDramRollController controller
            = gameObject.GetComponent<ScrollDramRollController>();

        // Subtracting 1 means recordType 1 or below leaves the roll where it is, while recordType
        // 3 focuses ContentsList index 2.
        int focusIndex = (int)settingCom.recordType - 1;
        // 0なら何もせずにreturn
        if (focusIndex <= 0)
        {
            yield break;
        }

        // Input, the scrollbar graphic and every item's text are disabled during the jump and
        // enabled again once the content is placed.
        GameSceneManager.Instance.SetEventSystemEneble(false);
        controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = false;
        foreach (var item in controller.ContentsList)
        {
            item.transform.GetChild(0).GetComponent<Text>().enabled = false;
        }

        // 1フレ待つ
        yield return 0;

        // E.g. entry 0 at y 0 and entry 2 at y -120 give -120; subtracting it raises the content
        // by 120, bringing entry 2 to entry 0's spot.
        float length =
            controller.ContentsList[focusIndex].GetComponent<RectTransform>().localPosition.y -
            controller.ContentsList[0].GetComponent<RectTransform>().localPosition.y;

        RectTransform rt = controller.Content.GetComponent<RectTransform>();
        rt.localPosition = new Vector3(//最大値より低くなるから
           rt.localPosition.x,
           rt.localPosition.y - length,
           rt.localPosition.z);

        foreach (var item in controller.ContentsList)
        {
            item.transform.GetChild(0).GetComponent<Text>().enabled = true;
        }
        controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = true;
        GameSceneManager.Instance.SetEventSystemEneble(true);
    }


    /// <summary>
    /// ドラムロールを選択したものに移す
    /// </summary>
    /// <param name="nearObj"></param>
    /// <param name="targetObj"></param>
    /// <returns></returns>
    private System.Collections.IEnumerator MoveContent(GameObject nearObj, GameObject targetObj)
    {
        ScrollDramRollController controller
            = gameObject.GetComponent<ScrollDramRollController>();

        // Positive when the target sits below nearObj, making the content rise with isAdd true.
        float length =
            nearObj.GetComponent<RectTransform>().localPosition.y -
            targetObj.GetComponent<RectTransform>().localPosition.y;

        RectTransform controllerRt = controller.Content.GetComponent<RectTransform>();

        bool isAdd;
        if (length > 0) isAdd = true;
        else isAdd = false;

        float nowY = controllerRt.localPosition.y;
        float nextY = controllerRt.localPosition.y + length;
        // E.g. length 100, ReturnTime 0.5, targetFrameRate 60 give 100 * 2 / 0.5 / 60 ≈ 6.67 per
        // frame, about 15 frames.
        float dis = length * DramScrollSpeed / controller.ReturnTime / Application.targetFrameRate;

        if (nowY != nextY)
        {
            // Frame limit; with those numbers (int)(100 / 0.5) = 200.
            int time_count = 0, max_count = (int)(Mathf.Abs(length) / controller.ReturnTime);
            while (true)
            {
                controllerRt.localPosition = new Vector3(
                        controllerRt.localPosition.x,
                        controllerRt.localPosition.y + dis,
                        controllerRt.localPosition.z);

                if ((isAdd && (controllerRt.localPosition.y >= nextY)) || (!isAdd && (controllerRt.localPosition.y <= nextY))) break;

                time_count++;
                // Whichever exit the loop takes, the content is then set exactly to nextY.
                if (time_count > max_count) break;
                yield return 0;
            }
            //移動終了

            controllerRt.localPosition = new Vector3(
                controllerRt.localPosition.x,
                nextY,
                controllerRt.localPosition.z);
        }
    }
}
