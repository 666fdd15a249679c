/*
 * Drives a Scrollbar from world positions. The first and last entries of IconObjDic mark the two
 * ends of the range, and centerObj marks the current position. Setup must run after IconObjDic has
 * entries, because First and Last throw on an empty dictionary. Setup sizes the bar and sets
 * isSetupEnd; after that, Update recomputes the value and size every frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GBScrollbarController : MonoBehaviourCustom
{
	public Scrollbar bar;

	public GameObject centerObj;

	private GameObject leftObj;

	private GameObject rightObj;

	public bool isSetupEnd;

	public Dictionary<int, GameObject> IconObjDic = new Dictionary<int, GameObject>();

	private float distance = 1f;

	private float scale = 1f;

	private float rtYSize = 4f;

	public void Setup(GameObject center)
	{
		centerObj = center;
		leftObj = IconObjDic.First((KeyValuePair<int, GameObject> x) => true).Value;
		rightObj = IconObjDic.Last((KeyValuePair<int, GameObject> x) => true).Value;
		SetSize();
		isSetupEnd = true;
	}

	private void SetSize()
	{
		if (IconObjDic.Count < 2)
		{
			bar.size = 1f;
			return;
		}
		scale = Singleton<GameUIManager>.Instance.Canvas.transform.localScale.y;
		float top = ((!(leftObj.transform.position.y >= centerObj.transform.position.y)) ? centerObj.transform.position.y : leftObj.transform.position.y);
		float bottom = ((!(rightObj.transform.position.y <= centerObj.transform.position.y)) ? centerObj.transform.position.y : rightObj.transform.position.y);
		float span = top - bottom;
		distance = Vector2.Distance(leftObj.transform.position, rightObj.transform.position);
		// Converts the world distance into canvas units through the canvas y scale. For example,
		// distance 8 at scale 2 gives 4, and with rtYSize 4 visibleRate becomes 4 / 4 = 1. A zero
		// result falls back to rtYSize, which also gives a rate of 1.
		float canvasDistance = distance / ((scale != 0f) ? scale : 1f);
		if (canvasDistance == 0f)
		{
			canvasDistance = rtYSize;
		}
		float visibleRate = rtYSize / canvasDistance;
		if (visibleRate > 1f)
		{
			visibleRate = 1f;
		}
		bar.size = visibleRate - (1f - distance / span);
	}

	private void Update()
	{
		if (isSetupEnd)
		{
			// The value rises as centerObj moves above rightObj, measured against the end-to-end
			// distance.
			bar.value = (centerObj.transform.position.y - rightObj.transform.position.y) / distance;
			SetSize();
		}
	}
}
