/*
 * Scrolls text rows sideways like a ticker when they are wider than a set size. Init wraps each
 * RectTransform in ScrollTexts in an AutoHorizonalScroll, Update moves every scroller each frame,
 * and Observe puts them all back at their start positions. Awake must run before Init, since it
 * creates the list that Init fills.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// テキストを横方向に流すUIを初期化する
/// </summary>
public class TextHorizonalScroll : MonoBehaviour
{
    /// <summary>
    /// スクロールするテキスト
    /// </summary>
    public List<RectTransform> ScrollTexts;
    private List<AutoHorizonalScroll> horizonalScroller;
    public float Speed;
    public float ActiveScrollSize;
    void Awake()
    {
        horizonalScroller = new List<AutoHorizonalScroll>();
    }

    public void Init()
    {
        foreach (RectTransform t in ScrollTexts)
        {
            // Each scroller takes the text's anchored position at this moment as its start
            // position.
            AutoHorizonalScroll scroller = new AutoHorizonalScroll(t, Speed, ActiveScrollSize);
            horizonalScroller.Add(scroller);
        }
    }

    /// <summary>
    /// スクロールを再スタートさせる
    /// </summary>
    public void Observe()
    {
        horizonalScroller.ForEach(x => { x.InitScroll(); });
    }

    void Update()
    {
        horizonalScroller.ForEach(x => { x.Move(); });
    }

    /// <summary>
    /// 自動横スクロール用
    /// </summary>
    public class AutoHorizonalScroll
    {
        /// <summary>
        /// スクロール速度
        /// </summary>
        public float speed;
        /// <summary>
        /// スクロールさせる対象
        /// </summary>
        public RectTransform scrollTarget;
        /// <summary>
        /// スクロールさせる対象の全オブジェクト
        /// </summary>
        public List<RectTransform> scrollObjects;

        /// <summary>
        /// 一時的に使うスクロール値
        /// </summary>
        float moveValue;
        /// <summary>
        /// スクロールタイマー
        /// </summary>
        float frame;
        /// <summary>
        /// スクロールが開始する最低の横幅
        /// </summary>
        float activeScrollSize;
        /// <summary>
        /// 初期位置
        /// </summary>
        Vector2 m_startPosition;

        public AutoHorizonalScroll(RectTransform scrollTarget, float speed, float activeScrollSize)
        {
            this.scrollTarget = scrollTarget;
            this.speed = speed;
            this.activeScrollSize = activeScrollSize;
            m_startPosition = this.scrollTarget.anchoredPosition;
            InitScroll();
        }

        /// <summary>
        /// 動くのか
        /// </summary>
        public bool isActive
        {
            get
            {
                if (scrollTarget == null) { return false; }
                // Only texts wider than activeScrollSize move; shorter ones stay still.
                return scrollTarget.sizeDelta.x > activeScrollSize;
            }
        }

        /// <summary>
        /// 初期化・横スクロール用
        /// </summary>
        public void InitScroll()
        {
            // Clearing moveValue and frame makes the next Move wait before scrolling again.
            moveValue = 0;
            frame = 0;
            if (scrollTarget != null)
            {
                scrollTarget.anchoredPosition = m_startPosition;
            }
        }

        /// <summary>
        /// 動かす
        /// </summary>
        public void Move()
        {
            if (!isActive) { return; }

            // 少し待つ (Application.targetFrameRate は 1 秒)
            if (moveValue == 0 && frame < Application.targetFrameRate) { frame++; return; }

            // The pause counter is cleared so the next pass waits a full targetFrameRate frames
            // again.
            frame = 0;
            Vector3 move = scrollTarget.transform.localPosition;
            // speed is in units per frame, not per second, so the scroll rate follows the frame
            // rate.
            move.x -= speed;
            scrollTarget.transform.localPosition = move;
            moveValue += speed;

            // Once the text has moved past its own width it jumps back to the start and moveValue
            // returns to zero, which starts the pause again: width 300 at speed 2 resets after 151
            // steps.
            if (moveValue > scrollTarget.sizeDelta.x)
            {
                moveValue = 0;
                scrollTarget.anchoredPosition = m_startPosition;
            }
        }
    }
}
