/*
 * Snaps a vertical ScrollRect to fixed pages by moving the container toward a target position.
 * Initialize must run first: it builds one position per page and sets the start scroll position.
 * DragEnd and OnDrag are driven by drag input, while Next, Prev, Set and ScrollImmediate choose a
 * page in code. FixedUpdate then eases the container toward m_LerpTarget, and currentIndex follows
 * whichever page was chosen last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class VerticalScrollSnap : MonoBehaviour
{
	private List<Vector3> m_Positions;              //Holds all the positions of the screens/pages

	private ScrollRect m_ScrollRect;

	private Vector3 m_LerpTarget;                   //Position to Lerp towards
	private bool m_Lerp;                            //Should we Lerp

	[Tooltip("the container the screens or pages belong to")]
	public Transform ScreensContainer;
	[Tooltip("要素数")]
	public int Screens = 1;									//Number of pages available
	[Tooltip("開始位置(インデックス)")]
	public int StartingScreen = 1;

	public UnityEngine.Events.UnityAction<int> ChangeEvent;

	private RectTransform m_ScrollViewRectTrans;

	// 追加
	public UnityEngine.UI.HorizontalOrVerticalLayoutGroup layoutGroup;

	public void Initialize()
	{
		m_ScrollRect = gameObject.GetComponent<ScrollRect>();
		m_ScrollViewRectTrans = gameObject.GetComponent<RectTransform>();
		layoutGroup = ScreensContainer.GetComponent<HorizontalOrVerticalLayoutGroup>();

		m_ScrollRect.inertia = false;
		m_Lerp = false;
		m_Positions = new List<Vector3>();


		if (Screens > 0)
		{
			Vector3 startPos = ScreensContainer.localPosition;

			float space = layoutGroup != null ? layoutGroup.spacing :  0f;

			// Pages are one view height plus layout spacing apart, e.g. Screens=3, height 100,
			// spacing 10 gives offsets 0, 110 and 220 above the start.
			Vector3 endPos = ScreensContainer.localPosition + (Vector3.up * (Screens - 1) * (m_ScrollViewRectTrans.rect.height + space));

			for (int i = 0; i < Screens; i++)
			{
				float divider = Screens > 1 ? (Screens - 1) : 1; // When there's only 1 screen it would be a divider by 0, which doesn't work

				float v = i / divider;
				m_ScrollRect.verticalNormalizedPosition = v;
				m_Positions.Add(Vector3.Lerp(startPos, endPos, v));
			}
		}

		// StartingScreen is 1-based and 1 maps to the top: with Screens=3, screen 1 gives 1.0,
		// screen 2 gives 0.5 and screen 3 gives 0.0.
		m_ScrollRect.verticalNormalizedPosition = 1.0f - ((StartingScreen - 1) / (float)(Screens > 1 ? Screens - 1 : 1));
	}

	public void Init()
	{
		m_LerpTarget = Vector3.zero;
		m_Lerp = false;
	}

	void FixedUpdate()
	{
		if (m_Lerp)
		{
			// Each step covers a share of the remaining distance, so the motion slows near the
			// target and stops within 0.001 units.
			ScreensContainer.localPosition = Vector3.Lerp(ScreensContainer.localPosition, m_LerpTarget, 10 * Time.deltaTime);

			if (Vector3.Distance(ScreensContainer.localPosition, m_LerpTarget) < 0.001f)
			{
				m_Lerp = false;
			}
		}
	}

	public void DragEnd()
	{
		if (m_ScrollRect.vertical)
		{
			m_Lerp = true;

			// FindClosestFrom also sets currentIndex, so ChangeEvent receives the index of the
			// page being snapped to.
			m_LerpTarget = FindClosestFrom(ScreensContainer.localPosition, m_Positions);

			// 追加
			if (ChangeEvent != null) {
				ChangeEvent(currentIndex);
			}
		}
	}

	public void OnDrag()
	{
		m_Lerp = false;
	}

	/// <summary>
	/// Scans m_Positions; on an empty list it returns Vector3.zero and leaves currentIndex
	/// unchanged.
	/// </summary>
	private Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
	{
		Vector3 closest = Vector3.zero;
		float distance = Mathf.Infinity;

		for (int i = 0; i < m_Positions.Count; i++)
		{
			if (Vector3.Distance(start, m_Positions[i]) < distance)
			{
				distance = Vector3.Distance(start, m_Positions[i]);
				closest = m_Positions[i];
				currentIndex = i;
			}
		}
		return closest;
	}

	private int currentIndex = 0;

	public int GetCurrentIndex()
	{
		// Finds the page nearest m_LerpTarget, not the current container position, and ignores
		// pages 1000 or more units away. On equal distances the later index wins, and index 0 is
		// used when nothing qualifies.
		float distance = 1000.0f;
		int newIndex = -1;

		for (int i = 0; i < m_Positions.Count; i++)
		{
			float tempDis = Vector3.Distance(m_Positions[i], m_LerpTarget);

			if (distance < tempDis)
			{
				continue;
			}

			distance = tempDis;
			newIndex = i;
		}
		currentIndex = newIndex > -1 ? newIndex : 0;

		return currentIndex;
	}

	public int Next()
	{
		GetCurrentIndex();

		// At the last page the index stays put and no movement starts.
		if (currentIndex + 1 < m_Positions.Count)
		{
			currentIndex++;
		}
		else
		{
			return currentIndex;
		}

		m_Lerp = true;
		m_LerpTarget = m_Positions[currentIndex];

		return currentIndex;
	}

	// Prev
	public int Prev()
	{
		GetCurrentIndex();

		if (currentIndex - 1 >= 0)
		{
			currentIndex--;
		}
		else
		{
			return currentIndex;
		}

		m_Lerp = true;
		m_LerpTarget = m_Positions[currentIndex];

		return currentIndex;
	}

	public void Set(int index)
	{
		if (index < 0 || index >= m_Positions.Count)
		{
			return;
		}

		m_Lerp = true;
		m_LerpTarget = m_Positions[index];
		currentIndex = index;
	}

	public void ScrollImmediate(int index)
	{
		if (index < 0 || index >= m_Positions.Count)
		{
			return;
		}

		// Keeps StartingScreen 1-based and moves at once, with no easing.
		StartingScreen = index+1;
		m_LerpTarget = m_Positions[index];
		ScreensContainer.localPosition = m_Positions[index];
		currentIndex = index;
	}
}
