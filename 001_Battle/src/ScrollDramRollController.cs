/*
 * Makes a scroll list snap to an item: after a drag or scroll bar release, the content glides
 * until the nearest entry in ContentsList sits where the content's local y equals minus that
 * entry's anchored y. Init must run first; it attaches the scroll bar handler and
 * ScrollDramRollEvent, which report back by setting isScroll or calling MoveNearObject. While
 * isScroll is set, Update watches the vertical velocity and starts the snap once it is slow
 * enough. The two coroutines step the content with inertia off, and isMove makes IsCanClick refuse
 * clicks meanwhile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ScrollDramRollController : MonoBehaviour
{
    public GameObject Content;
    public ScrollRect MyScrollRect;
    public RectOffset LimitScrollRect = new RectOffset();
    public List<GameObject> ContentsList = new List<GameObject>();

    public float EndMinSpeed = 20f;//慣性を止める際の最低スピード
    public float ReturnTime = 0.175f;//慣性を止めたいたあと画面中央に来るまでの時間
    /// <summary>
    /// Set while a snap coroutine moves the content, and cleared when it finishes or the scroll bar
    /// is pressed.
    /// </summary>
    public bool isMove;

    /// <summary>
    /// Set when a drag ends with motion, so Update waits for inertia to slow before snapping.
    /// </summary>
    public bool isScroll;

    public Button BackGroundButton;
    /// <summary>
    /// Optional callback run just before the object is destroyed by the background button or the
    /// back button.
    /// </summary>
    public Action BackButtonAction;

    public void Init(float _EndMinSpeed = 20f, float _ReturnTime = 0.175f)
    {
        this.EndMinSpeed = _EndMinSpeed;
        this.ReturnTime = _ReturnTime;
        StopMoveNearObject();

        if (MyScrollRect.verticalScrollbar != null)
        {
            // The check keeps a second handler off a scroll bar that already has one.
            if (MyScrollRect.verticalScrollbar.GetComponent<ScrollBarDramRollController>() == null)
                MyScrollRect.verticalScrollbar.gameObject.AddComponent<ScrollBarDramRollController>().CtrlDramRoll = this;
        }

        var vertical = Content.GetComponent<VerticalLayoutGroup>();
        if (vertical != null)
        {
            // Copies LimitScrollRect into the layout padding; a horizontal layout takes only left
            // and right.
            vertical.padding.top = LimitScrollRect.top;
            vertical.padding.bottom = LimitScrollRect.bottom;
            vertical.padding.left = LimitScrollRect.left;
            vertical.padding.right = LimitScrollRect.right;
        }
        var Horizontal = Content.GetComponent<HorizontalLayoutGroup >();
        if (Horizontal != null)
        {
            Horizontal.padding.left = LimitScrollRect.left;
            Horizontal.padding.right = LimitScrollRect.right;
        }

        // Passes drag-end events from the ScrollRect to this controller.
        MyScrollRect.gameObject.AddComponent<ScrollDramRollEvent>().CtrlDramRoll = this;

        if (BackGroundButton != null)
        {
            // Only the first qualifying click is handled: taps with two or more touches, or while
            // Escape is held, are ignored, and First ends the stream after one.
            BackGroundButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ =>
            {
                if (BackButtonAction != null)
                    BackButtonAction.Invoke();

                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(gameObject);
            });
        }

        // The back button runs the same close action, without deleting a registration itself.
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
        {
            if (BackButtonAction != null)
                BackButtonAction.Invoke();

            Destroy(gameObject);
        });
    }

    void Update()
    {
        if (MyScrollRect == null || !isScroll)
            return;

        // Only the y speed is checked: with EndMinSpeed 20, a velocity.y of -15 gives 15 < 20, so
        // snapping starts.
        if (EndMinSpeed > Mathf.Abs(MyScrollRect.velocity.y))
        {
            isScroll = false;
            //慣性を殺して、位置をスナップする
            MoveNearObject();
        }
    }

    public void MoveNearObject()
    {
        // Coroutines are started and stopped by name because StopCoroutine with a string only
        // stops those begun with the string form; stopping both first keeps a single snap running.
        StopCoroutine("MoveNearObjectCoroutine");
        StopCoroutine("MoveTargetObjectCoroutine");
        StartCoroutine("MoveNearObjectCoroutine");
    }

    public void StopMoveNearObject()
    {
        StopCoroutine("MoveTargetObjectCoroutine");
        StopCoroutine("MoveNearObjectCoroutine");
    }

    /// <summary>
    /// Animates to a given item instead of the nearest one; target needs a RectTransform.
    /// </summary>
    public void MoveTargetObject(GameObject target)
    {
        StopCoroutine("MoveTargetObjectCoroutine");
        StopCoroutine("MoveNearObjectCoroutine");
        StartCoroutine("MoveTargetObjectCoroutine", target);
    }

    IEnumerator MoveNearObjectCoroutine()
    {
        // Turning inertia off keeps the ScrollRect from moving the content while the coroutine
        // steps it.
        MyScrollRect.inertia = false;
        isMove = true;

        float minValue = 0f;
        float nextPos = 0f;

        var rt = Content.GetComponent<RectTransform>();
        rt.position = new Vector3(rt.position.x, Content.transform.position.y, rt.position.z);

        // ContentsList needs at least one item, because GetNearObject returns null when it is
        // empty.
        nextPos = GetNearObject().GetComponent<RectTransform>().anchoredPosition.y;

        // The destination is set in local space and read back in world space, then the old world y
        // is restored, which gives the world distance without a visible jump.
        var CurrentWorldPos = rt.position;
        var prevPosY = rt.position.y;
        rt.localPosition = new Vector3(rt.localPosition.x, nextPos * -1, rt.localPosition.z);
        var NextWorldPos = rt.position;
        rt.position = new Vector3(rt.position.x, prevPosY, rt.position.z);
        minValue = NextWorldPos.y - CurrentWorldPos.y;
        var nextWorldPos = NextWorldPos.y;

        bool isAdd = minValue > 0f ? true : false;
        // Distance per step: 120 units with ReturnTime 0.175 at 60 fps gives 120 / 0.175 / 60 ≈
        // 11.43, so about 10.5 steps.
        float dis = minValue / ReturnTime / Application.targetFrameRate;

        if (rt.position.y != nextWorldPos)
        {
            int time_count = 0;
            // Caps the step count at |distance| / ReturnTime, which is 685 for 120 units and
            // 0.175.
            int max_count = (int) (Mathf.Abs(minValue) / ReturnTime);

            while (true)
            {
                rt.position = new Vector3(rt.position.x, rt.position.y + dis, rt.position.z);
                if (isAdd && rt.position.y >= nextWorldPos || !isAdd && rt.position.y <= nextWorldPos)
                {
                    break;
                }

                time_count++;
                if (time_count > max_count)
                    break;

                yield return new WaitForFixedUpdate();
            }
        }

        // Lands exactly on the target, since the last step may overshoot.
        rt.position = new Vector3(rt.position.x, nextWorldPos, rt.position.z);

        // After one frame the local y is set again, so it ends at exactly minus the item's
        // anchored y rather than at a world-to-local conversion.
        yield return 0;
        rt.localPosition = new Vector3(rt.localPosition.x, nextPos * -1, rt.localPosition.z);

        isMove = false;
        MyScrollRect.inertia = true;
    }

    /// <summary>
    /// Same stepping as MoveNearObjectCoroutine, with the given target in place of the nearest
    /// item.
    /// </summary>
    IEnumerator MoveTargetObjectCoroutine(GameObject target)
    {
        MyScrollRect.inertia = false;
        isMove = true;

        float minValue = 0f;
        float nextPos = 0f;

        var rt = Content.GetComponent<RectTransform>();
        rt.position = new Vector3(rt.position.x, Content.transform.position.y, rt.position.z);

        nextPos = target.GetComponent<RectTransform>().anchoredPosition.y;

        var CurrentWorldPos = rt.position;
        var prevPosY = rt.position.y;
        rt.localPosition = new Vector3(rt.localPosition.x, nextPos * -1, rt.localPosition.z);
        var NextWorldPos = rt.position;
        rt.position = new Vector3(rt.position.x, prevPosY, rt.position.z);
        minValue = NextWorldPos.y - CurrentWorldPos.y;
        var nextWorldPos = NextWorldPos.y;

        bool isAdd = minValue > 0f ? true : false;
        float dis = minValue / ReturnTime / Application.targetFrameRate;

        if (rt.position.y != nextWorldPos)
        {
            int time_count = 0;
            int max_count = (int) (Mathf.Abs(minValue) / ReturnTime);
            while (true)
            {
                rt.position = new Vector3(rt.position.x, rt.position.y + dis, rt.position.z);
                if (isAdd && rt.position.y >= nextWorldPos || !isAdd && rt.position.y <= nextWorldPos)
                {
                    break;
                }

                time_count++;
                if (time_count > max_count)
                    break;

                yield return new WaitForFixedUpdate();
            }
        }

        rt.position = new Vector3(rt.position.x, nextWorldPos, rt.position.z);

        yield return 0;
        rt.localPosition = new Vector3(rt.localPosition.x, nextPos * -1, rt.localPosition.z);

        isMove = false;
        MyScrollRect.inertia = true;
    }

    public void SetContentPosition(Vector3 Position)
    {
        var rt = Content.GetComponent<RectTransform>();
        // The content's y becomes the negated y of the given value; the x and z of Position are
        // unused.
        rt.anchoredPosition = new Vector3(rt.anchoredPosition.x, -Position.y);
    }

    public void SetContentXPosition(float x)
    {
        var rt = Content.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y);
    }

    /// <summary>
    /// Scores each item by |content local y + item anchored y| and keeps the smallest; a tie keeps
    /// the earlier item. Example: content y 150 with items at -100 and -160 scores 50 and 10, so
    /// the second wins.
    /// </summary>
    public GameObject GetNearObject()
    {
        var rt = Content.GetComponent<RectTransform>();
        rt.position = new Vector3(rt.position.x, Content.transform.position.y, rt.position.z);

        GameObject result = null;
        float sa = 0;

        for (int i = 0; i < ContentsList.Count; i++)
        {
            float difY = ContentsList[i].GetComponent<RectTransform>().anchoredPosition.y;
            float myY = rt.localPosition.y + difY;
            myY = Mathf.Abs(myY);

            if (i == 0)
            {
                sa = myY;
                result = ContentsList[i];
            }
            else
            {
                if (myY < sa)
                {
                    sa = myY;
                    result = ContentsList[i];
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Jumps to the nearest item at once, with no animation and no change to isMove or inertia.
    /// </summary>
    public void SetNearPosition()
    {
        var rt = Content.GetComponent<RectTransform>();
        var differPosition = GetNearObject().GetComponent<RectTransform>().anchoredPosition.y;

        rt.localPosition = new Vector3(rt.localPosition.x, differPosition * -1, rt.localPosition.z);
    }

    /// <summary>
    /// Clicks are refused during inertia scrolling or a snap animation.
    /// </summary>
    public bool IsCanClick()
    {
        if (isScroll || isMove)
            return false;

        return true;
    }
}
