/*
 * Keeps a scrollbar in step with the horizontal board icon row. Setup takes the first and last
 * entries of boardIconObjDic as the row's ends, so the dictionary must be filled and non-empty
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class CBScrollbarController : MonoBehaviourCustom
{
	public Scrollbar bar;
	public Dictionary<int,GameObject> boardIconObjDic = new Dictionary<int,GameObject>();
	private GameObject leftObj;
	private GameObject rightObj;
	private RectTransform rt;
	private float distance = 1;
	private bool isSetupEnd;
	private float scale = 1;

	public void Setup()
	{
		leftObj = boardIconObjDic.First(x=> true).Value;
		rightObj = boardIconObjDic.Last(x=> true).Value;
		rt = GetComponent<RectTransform>();

		SetSize();

		isSetupEnd = true;
	}

	private void SetSize()
	{
		scale = Singleton<GameUIManager>.Instance.Canvas.transform.localScale.x;
		var left = (leftObj.transform.position.x <= 0) ?  leftObj.transform.position.x : 0;
		var right = (rightObj.transform.position.x >= 0) ?  rightObj.transform.position.x : 0;
		var widthDistance = right - left;

		distance = Vector2.Distance(leftObj.transform.position, rightObj.transform.position);
		var div = distance / (scale != 0 ? scale : 1);
		if(div == 0)
		{
			div = rt.sizeDelta.y;
		}
		var pos = rt.sizeDelta.y / div;
		if(pos > 1)	pos = 1;
		// When an end has moved past x = 0, widthDistance exceeds distance and the bar shrinks:
		// left at 1 and right at 6 give width 6 and distance 5, so 1/6 is taken off.
		bar.size = pos -(1-distance/widthDistance);
	}

	private void Update ()
	{
		if(!isSetupEnd) return;
		

		// The left end at x = 0 gives 0, and the left end at -distance gives 1.
		bar.value = (leftObj.transform.position.x) / -distance;

		SetSize();
	}
}
