/*
 * A drum-roll popup for choosing the sort order of an accessory list. A caller stores a Request
 * with Set and then calls Init. Init wires the ScrollDramRollController, the back button and one
 * tap handler per row, then starts a coroutine that scrolls to the saved default row. Tapping the
 * centred row saves the choice, sorts a Response built from the request, hands it to the request's
 * callback and destroys the popup. Because SortClose reads the stored request, Set has to run
 * before any row can be tapped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class AccesoryDramRollController : MonoBehaviourCustom
{
	/// <summary>
	/// Input for one sort: the accessories to sort, the job and category filter maps, a flag for
	/// unit-detail mode and the callback that receives the sorted Response.
	/// </summary>
	public class Request
	{
        public bool IsUnitDetail;
		public List<UserAccessoryData> userAccessory;

		public Dictionary<AccessoryJob, bool> JobCategory;

		public Dictionary<AccessoryCategory, bool> Category;

		public UnityAction<Response> sortCallback;

		public Request(bool isUnitDetail, List<UserAccessoryData> userAccessory, Dictionary<AccessoryJob, bool> jobCategory, Dictionary<AccessoryCategory, bool> category, UnityAction<Response> sortCallback)
		{
            IsUnitDetail = isUnitDetail;
			this.userAccessory = userAccessory;
			this.JobCategory = jobCategory;
			Category = category;
            this.sortCallback = sortCallback;
		}
	}

	public class Response
	{
		public List<AccessorySortV2.Result> result;

		public Request request;

		/// <summary>
		/// Wraps each UserAccessoryData in an AccessorySortV2.Result in list order. An empty
		/// userAccessory list gives an empty result, and executeSort later replaces result with the
		/// sorted list.
		/// </summary>
		public Response(Request request)
		{
			result = new List<AccessorySortV2.Result>();
			this.request = request;
			foreach (UserAccessoryData item in request.userAccessory)
			{
				result.Add(new AccessorySortV2.Result(item));
			}
		}
	}

	public ScrollDramRollController controller;

	private Request request;

	/// <summary>
	/// Used only by MoveContent to scale the distance the content moves each frame.
	/// </summary>
	public float DramScrollSpeed = 2f;

	public void Set(Request request)
	{
		this.request = request;
	}

	public void Init()
	{
		// Reuses a ScrollDramRollController already on this object and adds one only when none
		// exists, so the popup works with or without one in the prefab.
		if (controller == null)
		{
			controller = base.gameObject.GetComponent<ScrollDramRollController>();
			if (controller == null)
			{
				controller = base.gameObject.AddComponent<ScrollDramRollController>();
			}
		}
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Destroy(base.gameObject);
		});
		controller.Init(20f, 0.175f);
		foreach (GameObject item in controller.ContentsList)
		{
			// Each listener compares the near object against its own row, so every row needs its
			// own captured reference.
			GameObject ia = item;
			ia.GetComponent<LimitingDistanceClick>().OnClick.AddListener(delegate
			{
				GameObject nearObject = controller.GetNearObject();
				// Tapping the row nearest the centre confirms it, and tapping any other row only
				// scrolls it into the centre. The sibling index is cast to AccessorySortType, so
				// rows must stay in the same order as that enum.
				if (nearObject == ia)
				{
					Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
					SortClose((AccessorySortType)ia.transform.GetSiblingIndex());
				}
				else
				{
					Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
					controller.MoveTargetObject(ia);
				}
			});
		}
		// With one row or none there is nothing to scroll to.
		if (controller.ContentsList.Count > 1)
		{
			StartCoroutine("SetDramRollFocus");
		}
	}

	private IEnumerator SetDramRollFocus()
	{
		int focusIndex = AccessorySort.LoadSortDefaultType();
		// An index of 0 is already the first row at the top, and a negative value has no row, so
		// both leave the content where it is.
		if (focusIndex <= 0)
		{
			yield break;
		}
		// Input, the scrollbar graphic and the row labels stay off for one frame while layout
		// settles, so the jump to the focus row is not seen or interrupted.
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = false;
		foreach (GameObject item in controller.ContentsList)
		{
			item.transform.GetChild(0).GetComponent<Text>().enabled = false;
		}
		yield return 0;
		// Example: row 0 at y=0 and the focus row at y=-40 give length -40, so the content rises
		// by 40 and the focus row takes row 0's place.
		float length = controller.ContentsList[focusIndex].GetComponent<RectTransform>().localPosition.y - controller.ContentsList[0].GetComponent<RectTransform>().localPosition.y;
		RectTransform rt = controller.Content.GetComponent<RectTransform>();
		rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y - length, rt.localPosition.z);
		foreach (GameObject item in controller.ContentsList)
		{
			item.transform.GetChild(0).GetComponent<Text>().enabled = true;
		}
		controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = true;
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
		yield break;
	}

	/// <summary>
	/// Steps the content by dis each frame until it passes nextY, with at most max_count extra
	/// frames. With length 100, speed 2, ReturnTime 0.5 and a target of 60 fps, each step is about
	/// 6.67, and the loop stops after 200 frames at most.
	/// </summary>
	private IEnumerator MoveContent(GameObject nearObj, GameObject targetObj)
	{
		float length = nearObj.GetComponent<RectTransform>().localPosition.y - targetObj.GetComponent<RectTransform>().localPosition.y;
		RectTransform controllerRt = controller.Content.GetComponent<RectTransform>();
		bool isAdd = ((length > 0f) ? true : false);
		float nowY = controllerRt.localPosition.y;
		float nextY = controllerRt.localPosition.y + length;
		float dis = length * DramScrollSpeed / controller.ReturnTime / (float)Application.targetFrameRate;
		if (nowY != nextY)
		{
			int time_count = 0;
			int max_count = (int)(Mathf.Abs(length) / controller.ReturnTime);
			while (true)
			{
				controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, controllerRt.localPosition.y + dis, controllerRt.localPosition.z);
				if ((isAdd && controllerRt.localPosition.y >= nextY) || (!isAdd && controllerRt.localPosition.y <= nextY))
				{
					break;
				}
				time_count++;
				if (time_count > max_count)
				{
					break;
				}
				yield return 0;
			}
			// Snaps to the exact target so the last step cannot overshoot.
			controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, nextY, controllerRt.localPosition.z);
		}
	}

	public void Close()
	{
		Destroy(base.gameObject);
		// Removes the back-button event that Init registered.
		Singleton<BackButtonManager>.Instance.DeleteLastEvent();
	}

	public void SortClose(AccessorySortType sortType)
	{
		Response response = executeSort(request, sortType);
		if (request != null)
		{
			request.sortCallback.Invoke(response);
		}
		Destroy(base.gameObject);
		Singleton<BackButtonManager>.Instance.DeleteLastEvent();
	}

    /// <summary>
    /// アクセサリー一覧のソートを実装する。
    /// </summary>
    private Response executeSort(Request request, AccessorySortType sortType)
    {
        var response = new Response(request);
        var sortKey = sortType;               
        // The chosen type and the category filter are saved before sorting so the next popup
        // focuses this row.
        AccessorySortV2.SaveSortDefaultType(sortKey);
        AccessorySortV2.SaveAcceCategorySort(request.Category);

        if (request.IsUnitDetail)
        {
            // In unit-detail mode only the accessories whose category matches the controller's
            // current SlotType are kept, and the sort uses the saved default type rather than
            // sortKey directly.
            var result = response.result.FindAll(a => a.accessoryDM.category == AccessoryControllerV2.Instance.SlotType);
            response.result = AccessorySortV2.SortFromUnitDetail(
                AccessorySortV2.LoadSortDefaultType(),
                request.JobCategory,
                ref result
                );

        }
        else
        {
            // Otherwise the full list is sorted by sortKey with both the job and category filters.
            response.result = AccessorySortV2.Sort((int)sortKey, request.JobCategory, request.Category, ref response.result);
        }
        
        return response;
    }
}
