/*
 * Clamps the vertical scroll of a tower list between fixed bounds each frame and stops inertia at
 * either end. Init must run first: it sizes the upper bound from the event's tower count and
 * switches scrolling off for short lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BattleTower
{
  [RequireComponent(typeof(ScrollRect))]
  public class ScrollController : MonoBehaviour
  {
    [SerializeField]
    RectTransform m_content;
    [SerializeField]
    ScrollRect m_scroll_rect;
    [SerializeField]
    List<GameObject> m_childList = new List<GameObject>();
    public List<GameObject> ChildList
    {
      get
      {
        return m_childList;
      }
      set
      {
        m_childList = value;
      }
    }
    public RectTransform Content
    {
      get
      {
        return m_content;
      }
      set
      {
        m_content = value;
      }
    }
    public ScrollRect scroll_rect
    {
      get
      {
        return m_scroll_rect;
      }
      set
      {
        m_scroll_rect = value;
      }
    }
    [SerializeField]
    private float m_spacing = 8.0f;
    [SerializeField]
    private float sizeY = 116;
    private bool IsNotScroll = false;

    public float ListSpacing
    {
      get
      {
        return m_spacing;
      }
      set
      {
        m_spacing = value;
      }
    }

    [SerializeField]
    private int maxInstanceCnt = 50;
    public float EndScrollSpeed = 20.0f;
    /// <summary>
    /// Upper bound before Init is 124 * 50 - 270 = 5930.
    /// </summary>
    private float maxPosY = 124 * 50 - 270;
    private float minPosY = 148;

    public void Init(int event_id)
    {
      // Three or fewer towers fit without scrolling, so the ScrollRect is disabled and Update
      // stops clamping.
      if (GameDataManager.Instance.eventData.collectEventData[event_id].TowerData.Count <= 3)
      {
        scroll_rect.enabled = false;
        IsNotScroll = true;
      }

      // Each tower counts as 124 units, less 270; for 10 towers the content may move up to 970.
      maxPosY = GameDataManager.Instance.eventData.collectEventData[event_id].TowerData.Count * 124 - 270;
    }

    void Update()
    {
      if (IsNotScroll == true)
      {
        return;
      }

      // StopMovement cancels the ScrollRect's velocity first, so it does not keep pushing past the
      // bound after the position is reset.
      if (Content.localPosition.y < minPosY)
      {
        scroll_rect.StopMovement();
        Content.localPosition =
          new Vector3(this.Content.transform.localPosition.x, minPosY, Content.localPosition.z);
      }

      else if (Content.localPosition.y > maxPosY)
      {
        scroll_rect.StopMovement();
        Content.localPosition =
          new Vector3(Content.localPosition.x, maxPosY, Content.localPosition.z);
      }
    }
  }
}
