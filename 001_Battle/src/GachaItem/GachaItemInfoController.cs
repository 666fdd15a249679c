/*
 * Drives the gacha result UI: it animates the event item counter, reveals the drawn boxes one at a
 * time, and forwards the tap, skip and speed buttons to GachaItemManager. Button listeners call
 * through the action fields, which Awake fills and OnDestroy clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GachaItem
{
	public class GachaItemInfoController : MonoBehaviour
	{
		public GameObject TargetObj;

		public Text eventItemValue;

		public GachaBox[] Box;

		public Sprite[] ItemSprite;

		public RawImage ItemImage;

		public Button ScreenTouch;

		private Action action;

		public Button SkipButton;

		private Action skipaction;

		public Button TimeButton;

		private Action timeaction;

		public Text SpeedTime;

		private int dataCount;

		private int getItemCount;

		private int value;

		private int prevValue;

		/// <summary>
		/// Playback speed multiplier, toggled between 1 and 2 by SpeedUP and shown as ×1 or ×2.
		/// </summary>
		private int time = 1;

		private void Awake()
		{
			eventItemValue.text = "0";
			dataCount = 0;
			prevValue = 0;
			getItemCount = 0;
			time = 1;
			SpeedTime.text = "×" + time;
			SetScreenTouchAction();
			ScreenTouch.onClick.AddListener(delegate
			{
				if (action != null)
				{
					action();
				}
			});
			SkipButton.onClick.AddListener(delegate
			{
				if (skipaction != null)
				{
					skipaction();
				}
			});
			TimeButton.onClick.AddListener(delegate
			{
				if (timeaction != null)
				{
					timeaction();
				}
			});
		}

		private void OnDestroy()
		{
			action = null;
			skipaction = null;
			timeaction = null;
		}

		public void SetImage()
		{
			ItemImage.gameObject.SetActive(true);
			ItemImage.texture = Singleton<GachaItemManager>.Instance.Model.EventIconTex;
		}

		public void SetEventItemValue(int value)
		{
			// Unity cannot start a coroutine on an inactive object, so the update is dropped while
			// hidden; stopping first means a new value restarts the animation from prevValue.
			if (base.gameObject.GetActive())
			{
				StopCoroutine("SetValue");
				StartCoroutine("SetValue", value);
			}
		}

		/// <summary>
		/// Counts up linearly over 1.5 seconds, and the local time is separate from the speed
		/// field. With prevValue 10 and endvalue 40, at 0.75 seconds it shows 30*0.75/1.5+10 = 25.
		/// prevValue becomes endvalue only on completion, so an interrupted run restarts from the
		/// old value.
		/// </summary>
		private IEnumerator SetValue(int endvalue)
		{
			float endtime = 1.5f;
			float time = 0f;
			eventItemValue.text = prevValue.ToString();
			int value = endvalue - prevValue;
			while (time < endtime)
			{
				eventItemValue.text = (int)((float)value * time / endtime + (float)prevValue) + "";
				yield return new WaitForFixedUpdate();
				time += Time.deltaTime;
			}
			prevValue = endvalue;
			eventItemValue.text = endvalue.ToString();
		}

		public void SetGetItemData(List<DrawAssets> drawData)
		{
			dataCount = drawData.Count;
			for (int i = 0; i < drawData.Count; i++)
			{
				// BoxType is 1-based, so type 1 uses ItemSprite[0]; Box must have at least
				// drawData.Count entries.
				Box[i].SetImage(ItemSprite[drawData[i].BoxType - 1]);
			}
		}

		public GameObject GetTargetObj()
		{
			return TargetObj;
		}

		/// <summary>
		/// Reveals the next hidden box in draw order and does nothing once all dataCount boxes are
		/// shown.
		/// </summary>
		public void GetItem()
		{
			if (getItemCount < dataCount)
			{
				Box[getItemCount].SetActive(true);
				getItemCount++;
			}
		}

		/// <summary>
		/// Calls beyond the remaining boxes are no-ops, so this shows whatever is still hidden.
		/// </summary>
		public void SetAllActive()
		{
			for (int i = 0; i < dataCount; i++)
			{
				GetItem();
			}
		}

		public void SetScreenTouchActive(bool active)
		{
			ScreenTouch.gameObject.SetActive(active);
		}

		private void SetScreenTouchAction()
		{
			action = Tap;
			skipaction = Skip;
			timeaction = SpeedUP;
		}

		private void Tap()
		{
			// Hides the touch layer before notifying the manager, so a second tap cannot fire
			// until SetScreenTouchActive shows it again.
			ScreenTouch.gameObject.SetActive(false);
			Singleton<GachaItemManager>.Instance.Tap();
		}

		private void Skip()
		{
			Singleton<GachaItemManager>.Instance.Skip();
		}

		private void SpeedUP()
		{
			if (time == 1)
			{
				time = 2;
			}
			else
			{
				time = 1;
			}
			SpeedTime.text = "×" + time;
			Singleton<GachaItemManager>.Instance.ChangeTimeScale(time);
		}
	}
}
