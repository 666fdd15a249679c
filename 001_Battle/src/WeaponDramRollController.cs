/*
 * Runs a drum-roll picker for the weapon sort order and reports the chosen order to whoever opened
 * it. The caller must call Set before Init, because the focus coroutine and every sort read the
 * stored Request. Init makes sure a ScrollDramRollController exists, registers a back-button
 * close, and gives each row a click handler. When there are two or more rows, it also scrolls to
 * the saved sort type. Confirming the centred row runs executeSort, passes the Response to
 * request.sortCallback, and destroys the picker.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Collections;
using UniRx;
using DG.Tweening;

public class WeaponDramRollController : MonoBehaviourCustom
{
    public ScrollDramRollController controller;
    /// <summary>
    /// Set by Set before Init. SetDramRollFocus, executeSort and SortClose all read it.
    /// </summary>
    private Request request;

    /// <summary>
    /// Multiplier on the per-frame step in MoveContent; a larger value reaches the target in fewer
    /// frames.
    /// </summary>
    public float DramScrollSpeed = 2f;


    public void Set(Request request)
    {
        this.request = request;
    }

    public void Init()
    {
        // Uses the inspector reference if one is assigned. Otherwise it takes an existing
        // component on this object, and only adds a new one when none exists.
        if (controller == null)
        {
            controller = this.gameObject.GetComponent<ScrollDramRollController>();
            if (controller == null)
            {
                controller = this.gameObject.AddComponent<ScrollDramRollController>();
            }
        }

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Destroy(gameObject);
        });

		controller.Init (20, 0.175f);

        List<GameObject> objList = controller.ContentsList;
        foreach (GameObject obj in objList)
        {
            LimitingDistanceClick Limitclick = obj.GetComponent<LimitingDistanceClick>();
            // Every row needs a LimitingDistanceClick component, otherwise Limitclick is null
            // here.
            Limitclick.OnClick.AddListener(
                () =>
                {
                    GameObject nearObj = controller.GetNearObject();
                    // A tap on the row GetNearObject returns confirms that sort. A tap on any
                    // other row plays the select sound and scrolls that row into place instead.
                    if (nearObj == obj)
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                        // The row's sibling index is cast straight to WeaponSortType. The order of
                        // the content's children must therefore match the enum values.
                        SortClose((WeaponSortType)obj.transform.GetSiblingIndex());

                    }
                    else
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                        controller.MoveTargetObject(obj);
                    }

                });
        }

        // Needs at least two rows, because the top-position fallback in SetDramRollFocus reads
        // ContentsList[1].
        if (controller.ContentsList.Count > 1)
        {
            StartCoroutine("SetDramRollFocus");
        }
    }

    private IEnumerator SetDramRollFocus()
    {
        Response response = new Response(this.request);

        int focusIndex = WeaponSort.LoadSortDefaultType(response.request.nowScene);

        // A saved index of 0 or less leaves the list at its initial scroll position.
        if (focusIndex <= 0)
        {
            yield break;
        }

        // Input is blocked and the row text and scrollbar graphic are hidden while the content
        // jumps. They are restored once the position is set.
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);

        controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = false;
        // Textを一旦非表示にする
        foreach (var content in controller.ContentsList)
        {
            content.transform.GetChild(0).GetComponent<Text>().enabled = false;
        }
        // Waits one frame before the row positions below are read.
        yield return 0;

        // Takes the first row's y as the top, or the second row's y when the first row is
        // inactive.
        float topLocalPositionY = controller.ContentsList[0].activeSelf ?
                                    controller.ContentsList[0].GetComponent<RectTransform>().localPosition.y
                                    : controller.ContentsList[1].GetComponent<RectTransform>().localPosition.y;

        // Example: top row at y 0 and focus row at y −300 give length −300. The content then moves
        // to y + 300, which brings the focus row to the top position.
        float length = controller.ContentsList[focusIndex].GetComponent<RectTransform>().localPosition.y - topLocalPositionY;

 
        RectTransform rt = controller.Content.GetComponent<RectTransform>();
        // カーソル調整
        rt.localPosition = new Vector3(rt.localPosition.x,
                                       rt.localPosition.y - length, rt.localPosition.z);

        // Textの表示を戻す
        foreach (var content in controller.ContentsList)
        {
            content.transform.GetChild(0).GetComponent<Text>().enabled = true;
        }
        controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = true;

        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);

        yield break;
    }

    private IEnumerator MoveContent(GameObject nearObj, GameObject targetObj)
    {
        float length = nearObj.GetComponent<RectTransform>().localPosition.y - targetObj.GetComponent<RectTransform>().localPosition.y;

        RectTransform controllerRt = controller.Content.GetComponent<RectTransform>();

        // isAdd records the direction, so the loop below knows which way counts as reaching or
        // passing nextY.
        bool isAdd = length > 0 ? true : false;

        float nowY = controllerRt.localPosition.y;
        float nextY = controllerRt.localPosition.y + length;

        // Per-frame step. For example, length 100, DramScrollSpeed 2, ReturnTime 0.5 and
        // targetFrameRate 60 give 100·2/0.5/60 ≈ 6.67 units per frame.
        float dis = length * DramScrollSpeed / controller.ReturnTime / Application.targetFrameRate;

        if (nowY != nextY)
        {
            int time_count = 0;
            // Caps the number of frames at |length| / ReturnTime, which is 200 for the example
            // above, so the loop ends even if nextY is never reached.
            int max_count = (int)(Mathf.Abs(length) / controller.ReturnTime);
            while (true)
            {
                // 移動差分が各差分に入る
                controllerRt.localPosition = new Vector3(controllerRt.localPosition.x,
                                                         controllerRt.localPosition.y + dis, controllerRt.localPosition.z);

                // 移動差分が入った結果、nextYと同じ、または超えた場合
                if ((isAdd && controllerRt.localPosition.y >= nextY) ||
                    (!isAdd && controllerRt.localPosition.y <= nextY))
                {
                    // 正確な値を代入して終わり
                    break;
                }
                time_count++;
                if (time_count > max_count)
                {
                    break;
                }
                yield return 0;
            }
            // nextYと同じ値を代入する
            controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, nextY, controllerRt.localPosition.z);
        }
    }

    public void Close()
    {
        Destroy(this.gameObject);
        // Removes the back-button event that Init registered.
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
    }

	public void SortClose(WeaponSortType sortType)
	{
		//結果処理
		Response response = executeSort(request, sortType);

		//コールバック処理
		if (request != null)
		{
			// Hands the sorted Response back to the code that opened the picker.
			request.sortCallback(response);
		}

        //閉じる
        Destroy(this.gameObject);
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
    }

    private Response executeSort(Request request, WeaponSortType sortType)
    {
        Response response = new Response(request);
        WeaponSortType newSortType = sortType;

        // ソート情報を退避
        WeaponSort.SaveSortDefaultType(newSortType, response.request.nowScene);
        // 復元用　絞込みによる武器一覧遷移対策
        WeaponSort.SaveJobSort(request.JobCategory, response.request.nowScene);

        if (request.IsUnitDetail)
        {
            List<WeaponSort.Result> tmpResult = response.result;
            // Reloads the sort type that was just saved and sorts through SortFromUnitDetail. The
            // result list is passed by ref through a local, and the return value replaces
            // response.result.
            response.result = (WeaponSort.SortFromUnitDetail(WeaponSort.LoadSortDefaultType(response.request.nowScene), request.JobCategory, ref tmpResult));
        }
        else
        {
            // Outside unit detail, the chosen type goes to CommonSort as an int together with the
            // job filter.
            response.result = (WeaponSort.CommonSort((int)newSortType, request.JobCategory, ref response.result));
        }

        return response;
    }

    /// <summary>
    /// ソート依頼
    /// </summary>
    /// <param name="nowScene"></param>
    /// <param name="userWeaponSortData"></param>
    /// <param name="jobCategoryDic"></param>
    /// <param name="sortCallback"></param>
    public class Request
    {
        /// <summary>
        /// Selects which WeaponSort routine executeSort uses.
        /// </summary>
        public bool IsUnitDetail;
        public WeaponScene nowScene;
        public List<WeaponSortData> userWeaponSortData;
        public Dictionary<WeaponJob, bool> JobCategory;
        public UnityAction<Response> sortCallback;
		
        public Request(bool isUnitDetail, 
                       WeaponScene nowScene, 
                       List<WeaponSortData> userWeaponSortData, 
                       Dictionary<WeaponJob, bool> jobCategory, 
                       UnityAction<Response> sortCallback)
        {
            IsUnitDetail = isUnitDetail;
            this.nowScene = nowScene;
            this.userWeaponSortData = userWeaponSortData;
            this.JobCategory = jobCategory;
            this.sortCallback = sortCallback;
        }
    }

    /// <summary>
    /// ソート結果
    /// </summary>
    public class Response
    {
        public List<WeaponSort.Result> result;
        public Request request;

        /// <summary>
        /// Wraps each entry of request.userWeaponSortData in a WeaponSort.Result, in the same
        /// order. Every Response therefore starts as an unsorted copy of the request's list.
        /// </summary>
        public Response(Request request)
        {
            this.result = new List<WeaponSort.Result >();
            this.request = request;
            foreach (var data in request.userWeaponSortData)
            {
                result.Add(new WeaponSort.Result(data));
            }
        }
    }

}
