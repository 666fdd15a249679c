/*
 * Vertical banner scrolling follows the first pointer, glides with decaying momentum after
 * release, and then snaps the banner nearest targetWorldPos onto it. Drags register their pointer
 * id and offset, and OnEndDrag starts the GachaBannerSlip coroutine. That coroutine sets the
 * shared isCenterMoving flag, which banner clicks check. The coroutine aborts whenever
 * ctrlBanner.nowSwipeTrans points at another transform, so only the view that was swiped last
 * keeps animating. IsHorizontalOver pulls the strip back when the end markers pass the target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class GachaBannerCenterScrollView : MonoBehaviour, IEventSystemHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    private Vector3 Offset;
    private RectTransform rt;
	public GameObject targetObj;
	public GameObject rightObj;
	public GameObject leftObj;

	private Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3> ();
	private Dictionary<int, Vector3> OffsetPosition =new Dictionary<int, Vector3> ();
	public Vector3 targetWorldPos;

	public Dictionary<int, GameObject> bannerObjDic = new Dictionary<int, GameObject> ();

	public BannerController ctrlBanner;

	/// <summary>
	/// Counts pointers currently dragging. It goes up in OnBeginDrag and down in OnEndDrag.
	/// </summary>
	public int tapCount = 0;

	private int CurrentPointerId;

    private bool isSlip = false;
	public float slipAmount = 1.15f;

	void initDrag(PointerEventData ped)
	{
		rt = targetObj.GetComponent<RectTransform> ();
		RectTransformUtility.ScreenPointToWorldPointInRectangle (rt, ped.position, ped.pressEventCamera, out Offset);

		// Claiming nowSwipeTrans makes any running glide of another view abort on its next frame.
		ctrlBanner.nowSwipeTrans = this.transform;
		// 全てのオブジェ拡大率を同じに
		foreach (var obj in bannerObjDic.Values) 
		{
			obj.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		}

		// Stopping any running glide here means a new touch takes over from the momentum animation
		// instead of fighting it.
		StopCoroutine ("GachaBannerSlip");
		isSlip = false;
	}


	public void OnBeginDrag(PointerEventData ped)
	{
		tapCount++;
		if (tapCount == 1 && !OnMousePosition.ContainsKey(ped.pointerId)) 
		{
			initDrag (ped);
			OnMousePosition.Add (ped.pointerId, rt.position);
			OffsetPosition.Add (ped.pointerId, Offset);

			CurrentPointerId = ped.pointerId;
		}
	}

	public void OnDrag (PointerEventData ped)
	{
		if (CurrentPointerId != ped.pointerId) {
			// A second finger can take ownership only if it has not been registered yet. Other
			// pointers are ignored.
			if (tapCount == 2 && !OnMousePosition.ContainsKey(ped.pointerId)) {
				initDrag (ped);
				OnMousePosition.Add (ped.pointerId, rt.position);
				OffsetPosition.Add (ped.pointerId, Offset);

				CurrentPointerId = ped.pointerId;
			} else {
				return;
			}
		}

		Vector3 Position = Vector3.zero;
		// With two pointers down, the strip does not move and only the end-marker correction below
		// runs.
		if (tapCount < 2 && RectTransformUtility.ScreenPointToWorldPointInRectangle (rt, ped.position, ped.pressEventCamera, out Position))
        {
			if (OnMousePosition.ContainsKey (CurrentPointerId)) 
			{
				Vector3 mpos = this.rt.position;
				// Only y follows the pointer: start position plus how far the pointer has moved
				// since the press.
				mpos.y = (OnMousePosition [CurrentPointerId] + (Position - OffsetPosition [CurrentPointerId])).y;
				this.rt.position = mpos;
			}
		}
		this.IsHorizontalOver (rt);
	}

	public void OnEndDrag(PointerEventData ped)
	{
		tapCount--;
		if (OnMousePosition.ContainsKey (ped.pointerId)) 
		{
			OnMousePosition.Remove (ped.pointerId);
			OffsetPosition.Remove (ped.pointerId);
			// Both dictionaries are cleared, so lifting either finger ends tracking for every
			// pointer.
			OnMousePosition.Clear ();
			OffsetPosition.Clear ();
		} 
		else 
		{
			return;
		}

        this.isSlip = true;
		StopCoroutine ("GachaBannerSlip");
		StartCoroutine ("GachaBannerSlip", ped.delta);
	}

	IEnumerator GachaBannerSlip(Vector2 del)
	{
		if (ctrlBanner.nowSwipeTrans != this.transform) 
		{
			yield break;
		}
		SingletonMonoBehaviour<GachaDataBase>.Instance.isCenterMoving = true;
        bool isHor = false;

		while (isSlip) 
		{
			if (ctrlBanner.nowSwipeTrans != this.transform) 
			{
				SingletonMonoBehaviour<GachaDataBase>.Instance.isCenterMoving = false;
				yield break;
			}
			// Momentum decays by slipAmount each frame, and the strip moves half the current
			// delta. For example, a release delta of 20 becomes 17.4, then 15.1, and so on.
			del = new Vector2(del.x / this.slipAmount, del.y / this.slipAmount);

			if (!isHor) 
			{
				this.rt.localPosition = new Vector3(this.rt.localPosition.x, this.rt.localPosition.y + del.y / 2, 0);
				isHor = IsHorizontalOver (rt);
				// The glide ends once the decayed delta falls within ±0.5.
				if (del.y <= 0.5f && del.y >= -0.5f) 
				{
					isHor = true;
				}
			}

			if (isHor) 
			{
				this.isSlip = false;
				break;
			}
					
			yield return 0;
		}

		float min = float.MaxValue;
		float dlt = 0;
		int targetId = 0;
        Transform targetTrans = null;

        foreach (var bannerId in bannerObjDic.Keys)
        {
            if (min > Mathf.Abs(bannerObjDic[bannerId].transform.position.y - targetWorldPos.y))
            {
                min = Mathf.Abs(bannerObjDic[bannerId].transform.position.y - targetWorldPos.y);
                // The snap starts at one fifteenth of the nearest banner's offset from the target.
                dlt = (bannerObjDic[bannerId].transform.position.y - targetWorldPos.y) / 15;
                targetId = bannerId;
                targetTrans = bannerObjDic[bannerId].transform;
            }
        }
        

        Vector3 pos = this.rt.transform.position;
        for (int frame = 0; frame < 15; frame++) 
		{
			if (ctrlBanner.nowSwipeTrans != this.transform) 
			{
				SingletonMonoBehaviour<GachaDataBase>.Instance.isCenterMoving = false;
				yield break;
			}
			yield return 0;

			pos.y -= dlt;
			// Each step grows by 15%. For an offset of 30, the steps are 2, 2.3, 2.65 and so on,
			// and the sum passes 30 around the ninth frame, where CheckLastSrip ends the loop.
			dlt *= 1.15f;
			this.rt.transform.position = pos;
			this.IsHorizontalOver (rt);

			if (CheckLastSrip (dlt, targetTrans)) 
			{
				break;
			}
		}

		SingletonMonoBehaviour<GachaDataBase>.Instance.isCenterMoving = false;
		this.ctrlBanner.SetGachaFocus (targetId);

		if (SingletonMonoBehaviour<GachaDataBase>.Instance.focusGachaId == targetId) 
		{
			// Only the banner that actually became focused is set back to full scale, after
			// initDrag shrank all banners to 0.9.
			targetTrans.localScale = new Vector3 (1, 1, 1);
        }
    }
	public void StopCoroutine()
	{
		this.StopAllCoroutines ();
	}

	private bool IsHorizontalOver(RectTransform rect)
	{
        bool flag = false;
        Vector2 del = Vector2.zero;
        Vector2 pivot = Vector2.zero;
		float dvd = 1.25f;
		if (rightObj.transform.position.y > targetWorldPos.y) {
			// If the right marker has moved above the target, the strip is pulled down by that gap
			// divided by 1.25. The left marker works the mirror way.
			del = new Vector2(0 , (rightObj.transform.position.y - targetWorldPos.y) / dvd);
		}
		if(leftObj.transform.position.y < targetWorldPos.y)
			del = new Vector2(0 , (leftObj.transform.position.y - targetWorldPos.y) /dvd);
		rect.position -= (Vector3)pivot + (Vector3) del;

        return flag;
	}

	private bool CheckLastSrip(float dlt, Transform trans){
		bool passedCentre = false;
		Vector2 pivot = Vector2.zero;

		// The sign of dlt gives the direction of travel. Once the banner has crossed the target,
		// the strip is shifted back by the overshoot so the banner lands exactly on the target.
		if (dlt > 0) {
			if (trans.position.y < targetWorldPos.y) {
				pivot += new Vector2(0, (trans.position.y - targetWorldPos.y));
				passedCentre = true;
			}
		} else if (dlt < 0) {
			if (trans.position.y > targetWorldPos.y) {
				pivot += new Vector2(0, (trans.position.y - targetWorldPos.y));
				passedCentre = true;
			}
		}
		rt.position -= (Vector3)pivot;
		return passedCentre;
	}
}
