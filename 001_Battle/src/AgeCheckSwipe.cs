/*
 * Scrolls a list vertically by dragging. While a finger is down, the list follows it. On release,
 * it either glides with a decaying speed and then eases the row nearest world y 0 toward it, or,
 * if an end of the list has passed basePosY, springs back inside. topObj and bottomObj mark the
 * list's ends. Every movement goes through IsVertOver, which pulls the list back when an end has
 * been passed and refreshes which registered rows are visible. One pointer drives the list at a
 * time, tracked by tapCount and two per-pointer dictionaries. The glide stops as soon as another
 * list writes its transform into ctrlAgeCheck.swipeTrans, so ctrlAgeCheck must be assigned before
 * any drag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

public class AgeCheckSwipe : MonoBehaviourCustom, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    /// <summary>
    /// Offset is the world point under the pointer when the drag starts, on the plane of
    /// SwipeTarget.
    /// </summary>
    private Vector3 Offset;
    private RectTransform rt;
    /// <summary>
    /// OnMousePosition holds SwipeTarget's world position at drag start, and OffsetPosition the
    /// press point, both keyed by pointer id.
    /// </summary>
    private Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();
    private Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();

    public GameObject topObj;
    public GameObject bottomObj;
    public int boardId;
    /// <summary>
    /// tapCount is incremented in OnBeginDrag and decremented in OnEndDrag, so it counts the drags
    /// in progress.
    /// </summary>
    public int tapCount;
    public bool isSetEnd;
    public AgeCheckController ctrlAgeCheck;
    /// <summary>
    /// Each frame, the glide speed is divided by slipAmount and the spring-back step is multiplied
    /// by it.
    /// </summary>
    public float slipAmount = 1.15f;
    public GameObject SwipeTarget;

    int CurrentPointerId;

    private List<GameObject> objList = new List<GameObject>();
    private bool isDrag;
    private bool isSlip;
    private float basePosY;

    /// <summary>
    /// 各オブジェクトが画面内にあるか判定
    /// </summary>
    /// <param name="obj">判定対象オブジェクト</param>
    private void CheckObjPos(GameObject obj)
    {
        // Entries more than 500 units above or below the canvas centre are hidden to skip drawing
        // off-screen rows; the check runs again each time the list moves.
        float posY = GameUIManager.Instance.Canvas.transform.InverseTransformPoint(obj.transform.position).y;
        if (posY < -500 || posY > 500)
        {
            obj.SetActive(false);
        }
        else
        {
            obj.SetActive(true);
        }
    }
    
    /// <summary>
    /// 各オブジェクトをリストに追加
    /// </summary>
    /// <param name="obj">オブジェクト</param>
    public void SetObj(GameObject obj)
    {
        this.objList.Add(obj);
        // A new row's visibility is set at once, so it does not wait for the first movement.
        this.CheckObjPos(obj);
    }

    // Use this for initialization
    private void Start()
    {
        // basePosY is read once here; a later move of the canvas is not picked up.
        this.basePosY = GameUIManager.Instance.Canvas.transform.position.y;

        //クリックイベントの設定
        LimitingDistanceClick setting = this.gameObject.GetComponent<LimitingDistanceClick>();
        if (setting == null) setting = this.gameObject.AddComponent<LimitingDistanceClick>();
        if (setting.OnClick == null) { setting.OnClick = new LimitingDistanceClick.LimitClick(); }

        // The normal and pressed colours both get alpha 0.
        Color32 nonColor = Color.white; nonColor.a = 0;
        setting.NormalColor = nonColor;
        setting.PressColor = nonColor;
        setting
            .OnClick
            .AsObservable()
            .Where(_ => this.isDrag == false)
            .First()
            .Subscribe(_ => { })
            .AddTo(this);
    }

    /// <summary>
    /// 変数初期化
    /// </summary>
    /// <param name="ped"></param>
    private void initDrag(PointerEventData ped)
    {
        this.rt = this.SwipeTarget.GetComponent<RectTransform>();
        // Claiming swipeTrans makes any glide still running on another AgeCheckSwipe with the same
        // controller stop at its next check.
        this.ctrlAgeCheck.swipeTrans = this.transform;

        //タップした点のモノをワールド座標でゲット
        RectTransformUtility.ScreenPointToWorldPointInRectangle(this.rt, ped.position, ped.pressEventCamera, out this.Offset);
        // Both coroutines are started by name, so these string-based stops can end them; isSlip is
        // cleared as well, so a glide loop cannot continue.
        this.StopCoroutine("SlipMap1");
        this.StopCoroutine("Bound");
        this.isSlip = false;
    }
    
    /// <summary>
    /// ドラッグ開始時
    /// </summary>
    /// <param name="ped"></param>
    public void OnBeginDrag(PointerEventData ped)
    {
        this.isDrag = true;
        this.tapCount = this.tapCount + 1;
        // Only the first concurrent drag sets up tracking here. A second finger raises tapCount to
        // 2 and is adopted in OnDrag instead.
        if (this.tapCount == 1 && !this.OnMousePosition.ContainsKey(ped.pointerId))
        {
            this.initDrag(ped);
            this.OnMousePosition.Add(ped.pointerId, this.rt.position);
            this.OffsetPosition.Add(ped.pointerId, this.Offset);
            this.CurrentPointerId = ped.pointerId;
        }
    }

    /// <summary>
    /// ドラッグ中
    /// </summary>
    /// <param name="ped"></param>
    public void OnDrag(PointerEventData ped)
    {
        // Events from another pointer are ignored unless exactly two drags are active and that
        // pointer is not yet tracked, in which case it becomes the current pointer.
        if (this.CurrentPointerId != ped.pointerId)
        {
            if (this.tapCount == 2 && !this.OnMousePosition.ContainsKey(ped.pointerId))
            {
                this.initDrag(ped);
                this.OnMousePosition.Add(ped.pointerId, this.rt.position);
                this.OffsetPosition.Add(ped.pointerId, this.Offset);
                this.CurrentPointerId = ped.pointerId;
            }
            else
            {
                return;
            }
        }

        //画面タップ時のオブジェクトの位置+タップして移動した位置の差を求めてオフセットして計算
        //タップして移動した位置
        Vector3 m3Pos;
        // The list moves only while tapCount is below 2. For example, with a start y of 100, a
        // press at y 50 and the pointer now at y 80, the new y is 100 + (80 - 50) = 130. Only y
        // changes.
        if (this.tapCount < 2 && RectTransformUtility.ScreenPointToWorldPointInRectangle(this.rt, ped.position, ped.pressEventCamera, out m3Pos))
        {
            if (this.OnMousePosition.ContainsKey(this.CurrentPointerId))
            {
                Vector3 pos = this.rt.position;
                pos.y = (this.OnMousePosition[this.CurrentPointerId] + (m3Pos - this.OffsetPosition[this.CurrentPointerId])).y;
                this.rt.position = pos;
            }
        }
        // Runs even when the list did not move, so an overshoot keeps being pulled back.
        this.IsVertOver(this.rt);
        
    }

    public void OnEndDrag(PointerEventData ped)
    {
        // The release is ignored unless the pointer was tracked, in which case the list stays
        // where it is.
        this.tapCount = this.tapCount - 1;
        if (this.OnMousePosition.ContainsKey(ped.pointerId))
        {
            this.OnMousePosition.Remove(ped.pointerId);
            this.OffsetPosition.Remove(ped.pointerId);

            // Clearing both dictionaries also drops the other finger's entry.
            this.OnMousePosition.Clear();
            this.OffsetPosition.Clear();
        }
        else
        {
            return;
        }

        //ドラッグを離したときに滑る
        this.isSlip = true;

        //上限下限超えてたら滑らせるのをやめる
        if (this.topObj.transform.position.y < this.basePosY || this.bottomObj.transform.position.y > this.basePosY)
        {
            this.StopCoroutine("Bound");
            this.StartCoroutine("Bound");
        }
        else
        {
            this.StopCoroutine("SlipMap1");
            this.StartCoroutine("SlipMap1", ped.delta);
        }

        this.isDrag = false;
    }

    /// <summary>
    /// ドラッグを話したときに滑る
    /// </summary>
    /// <param name="del"></param>
    /// <returns></returns>
    private IEnumerator SlipMap1(Vector2 del)
    {
        if (this.ctrlAgeCheck.swipeTrans != this.transform)
        {
            yield break;
        }
        bool isHor = false;

        while (this.isSlip)
        {
            if (this.ctrlAgeCheck.swipeTrans != this.transform)
            {
                yield break;
            }
            // For example, a delta y of 20 becomes 20 / 1.15 ≈ 17.39, and half of that, about
            // 8.70, is added to the local y. The glide ends once |del.y| falls to 0.005 or below.
            del = new Vector2(del.x / this.slipAmount,
                del.y / this.slipAmount);

            if (!isHor)
            {
                this.rt.localPosition = new Vector3(this.rt.localPosition.x, this.rt.localPosition.y + del.y / 2, 0);
                isHor = this.IsVertOver(this.rt);

                //pre以下の差だったらやめる(ずれ防止)
                if (del.y <= 0.005f && del.y >= -0.005f)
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

        // Picks the registered row whose world y is closest to 0, and splits its distance into 15
        // steps.
        float min = float.MaxValue;
        float dlt = 0;
        foreach (var obj in this.objList)
        {
            if (min > Mathf.Abs(obj.transform.position.y))
            {
                min = Mathf.Abs(obj.transform.position.y);
                dlt = obj.transform.position.y / 15;
            }
        }

        Vector3 pos = this.rt.transform.position;
        for (int i = 0; i < 15; i++)
        {
            //動いているときは処理しない
            if (this.ctrlAgeCheck.swipeTrans != this.transform)
            {
                yield break;
            }
            yield return 0;
            pos.y -= dlt;
            // The step grows by a factor of 1.15 each frame over the 15 frames, and the list is
            // checked against its ends after each step.
            dlt *= 1.15f;
            this.rt.transform.position = pos;
            this.IsVertOver(this.rt);
        }
    }

    private IEnumerator Bound()
    {
        float dltX = 0;
        bool isHor = false;

        //ボトムが上
        bool isRight = false;
        // If the top end is below basePosY, the negative gap moves the list up. If the bottom end
        // is above it, the bottom check runs second and overwrites the step.
        if (this.topObj.transform.position.y < this.basePosY)
        {
            dltX = this.topObj.transform.position.y - this.basePosY;
            isRight = true;
        }

        //トップが下
        if (this.bottomObj.transform.position.y > this.basePosY)
        {
            dltX = this.bottomObj.transform.position.y - this.basePosY;
            isRight = false;
        }

        // The first step is a tenth of the gap. For example, with the top 100 below base, the list
        // rises 10, then 11.5, and so on, until the top crosses basePosY.
        dltX = dltX / 10;

        while (true)
        {
            this.rt.position = new Vector3(this.rt.position.x, this.rt.position.y - dltX, this.rt.position.z);
            this.objList.ForEach(this.CheckObjPos);
            dltX *= this.slipAmount;

            if (!isHor)
            {
                if (isRight)
                {
                    if (this.topObj.transform.position.y > this.basePosY)
                    {
                        isHor = true;
                    }
                }

                if (!isRight)
                {
                    if (this.bottomObj.transform.position.y < this.basePosY)
                    {
                        isHor = true;
                    }
                }
            }
            if (isHor)
            {
                break;
            }

            yield return 0;
        }
    }

    /// <summary>
    /// 上限下限をオーバーしてないか
    /// </summary>
    /// <returns></returns>
    private bool IsVertOver(RectTransform rect)
    {
        bool tmp = false;

        Vector2 add = Vector2.zero;
        Vector2 difAdd = Vector2.zero;
        // The list is pulled back by the overshoot divided by 1.25 per call. For example, with the
        // top 50 below base, add is -40, so the list rises 40.
        var def = 1.25f;

        if (this.topObj.transform.position.y < this.basePosY)
        {
            add = new Vector2(0, (this.topObj.transform.position.y - this.basePosY) / def);
        }

        if (this.bottomObj.transform.position.y > this.basePosY)
        {
            add = new Vector2(0, (this.bottomObj.transform.position.y - this.basePosY) / def);
        }

        this.rt.position -= (Vector3)difAdd + (Vector3)add;
        this.objList.ForEach(this.CheckObjPos);
        return tmp;
    }
}
