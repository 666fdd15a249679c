/*
 * Snaps the children of a ScrollRect's content, laid out in a row of equal ButtonSize + Pitch
 * slots, so that one banner sits in the centre. It can also step left or right, ease to a given
 * position or auto-advance on a timer. initBanner lays out and sizes the row and centres
 * CenterObjNum. Each frame, Update rebuilds the layout if the child count changed while Automatic
 * is set, snaps a released list or eases toward MovePosition, and schedules auto-advance. Drag
 * start and end positions, taken through the Start and End events, decide whether a short flick
 * becomes a one-banner step. MoveLeft and MoveRight turn input off through GameSceneManager, and
 * OnFinished, raised when a move or snap settles, turns it back on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;
using UnityEngine.Events;

[RequireComponent(typeof(ScrollRect))]
public class ScrollCenterController : MonoBehaviour , 
                            UnityEngine.EventSystems.IDragHandler,
                            UnityEngine.EventSystems.IEndDragHandler
{

    [System.Serializable]
    public class ScrollStart : UnityEvent
    {

    }
    [System.Serializable]
    public class ScrollEnd : UnityEvent
    {

    }

    [System.Serializable]
    public class ScrollLoadEnd : UnityEvent
    {

    }

    /// <summary>
    /// Seconds between automatic one-banner advances, counted again after each mouse press. A value
    /// of 0 turns auto-advance off.
    /// </summary>
    public float ONMoveTime;
	/// <summary>
	/// Minimum drag distance for a released drag to become a one-banner step. The drag must also be
	/// shorter than half a slot.
	/// </summary>
	public float MoveLenge;
    /// <summary>
    /// Easing divisor: each frame the panel covers 1/MoveEndFram of the remaining gap. With 4 and a
    /// gap of 200, the steps are 50, then 37.5, and so on.
    /// </summary>
    public int MoveEndFram;
    public int CenterObjNum;
    /// <summary>
    /// The ScrollRect's content; its local x is what every snap and move changes.
    /// </summary>
    private RectTransform PanelRect;
    private ScrollRect ScrollObj;
    /// <summary>
    /// Offset added to the next step so it is measured from where a flick started rather than where
    /// it ended. During a snap it holds the remaining distance.
    /// </summary>
    private Vector2 SETScrollpos;
    private Vector2 MovePosition;
    /// <summary>
    /// Half a slot when the item count is even, 0 when it is odd. It shifts the snap grid so an
    /// even row can still centre a banner.
    /// </summary>
    private int X_Offset;
    /// <summary>
    /// -1 for an even count. It is used when a snap slot is turned back into a banner index.
    /// </summary>
    private int Center_Offset;
    public bool Automatic = true;
    private int ItemCount;
    /// <summary>
    /// True while MoveStopButton eases toward MovePosition. MoveLeft and MoveRight refuse new steps
    /// while it is set.
    /// </summary>
    private bool Moveflag;
    private float MoveTime;
    public long ItemLengthHalf;
    public UnityEvent OnFinished;
    /// <summary>
    /// Index of the banner in, or heading for, the centre. The step methods keep it within 0 to
    /// ItemCount - 1.
    /// </summary>
    public int ObjNum;

    private Vector2 _BannerSize = new Vector2();
    public Vector2 BannerSize
    {
        get { return (this._BannerSize); }
        set { this._BannerSize = value; }
    }
    private Vector2 _ButtonSize = new Vector2();
    public Vector2 ButtonSize {
        get { return (this._ButtonSize); }
        set { this._ButtonSize = value; }
    }

    /// <summary>
    /// Gap between banners; one slot is ButtonSize + Pitch wide.
    /// </summary>
    [SerializeField]
    private float _Pitch;
    public float Pitch
    {
        get { return (this._Pitch); }
        set { this._Pitch = value; }
    }


    /// <summary>
    /// Raised by OnDrag once a drag has moved at least 20 units sideways, unless ClickFrag is
    /// already set.
    /// </summary>
    public ScrollStart Start;

    public ScrollEnd End;

    public ScrollLoadEnd loadend;

    public List<GameObject> Banner = new List<GameObject>();

    /// <summary>
    /// Set when a drag begins or by Click, and cleared after drag-end handling or by NoClick. While
    /// it is set, snapping and eased moves pause.
    /// </summary>
    private bool ClickFrag;
    /// <summary>
    /// True once a move or snap has settled on a slot. It blocks further snapping until a drag or a
    /// new move clears it.
    /// </summary>
    private bool CenterStop;

    //　EventSystemの登録
    UnityEngine.EventSystems.EventSystem current;

    static UnityAction emt;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        MoveTime = Time.time + ONMoveTime;
        // Forced to at least 1 so the easing never divides by zero.
        if(MoveEndFram == 0)
        {
            MoveEndFram = 1;
        }
        Moveflag = false;
        ScrollObj = this.gameObject.GetComponent<ScrollRect>();

        GameObject Panel = ScrollObj.content.gameObject;
        PanelRect = Panel.GetComponent<RectTransform>();
        InitScroll();
        CenterStop = false;

        // Registered once, so every settled move or snap turns input back on, including after
        // MoveLeft or MoveRight turned it off.
        OnFinished.AddListener(() =>
        {
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
        });

    }


    //ドラッグ始まったら戻すの止める
    public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        //ドラッグ開始と定義
        //保存用
        Vector2 ItemVector2 = eventData.position - eventData.pressPosition;
        // Drags of less than 20 units sideways from the press point are ignored, so a tap with
        // slight movement does not count as a scroll.
        if(ItemVector2.x < 20 && ItemVector2.x > -20)
        {
            return;
        }
        // The Start handler sets ClickFrag, so Start fires only on the first qualifying frame of a
        // drag.
        if (!ClickFrag)
        {
            Start.Invoke();
        }
        // A real drag cancels any eased move and allows a fresh snap once it ends.
        Moveflag = false;
        CenterStop = false;
    }

    //スクロール停止
    public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Both End subscriptions in InitScroll run in the order they were added: the first records
        // the end position and the second compares it with the start.
        End.Invoke();
    }


    /// <summary>
    /// Children are appended to Banner, so Banner must be empty beforehand, as ScrollItem ensures.
    /// ButtonSize is taken from the last child.
    /// </summary>
    public void initBanner()
    {
        ScrollObj = this.gameObject.GetComponent<ScrollRect>();

        GameObject Panel = ScrollObj.content.gameObject;
        PanelRect = Panel.GetComponent<RectTransform>();
        PanelRect.localPosition = Vector3.zero;
        PanelRect.localScale = Vector3.one;
        ItemCount = 0;

        foreach (Transform ChildTransform in PanelRect)
        {
            GameObject ChildObj = ChildTransform.gameObject;
            Banner.Add(ChildObj);
            RectTransform ChildRectTransform = ChildObj.GetComponent<RectTransform>();
            ButtonSize = ChildRectTransform.sizeDelta;
            
        }
        ItemCount = Banner.Count;
        ItemLengthHalf = Banner.Count / 2;
        X_Offset = 0;
        Center_Offset = 0;
        // With an even count no banner sits on the content's midpoint, so the snap grid moves by
        // half a slot. Example: ButtonSize.x 200 and Pitch 20 give X_Offset 110.
        if (ItemCount % 2 == 0)
        {
            X_Offset = (int)(ButtonSize.x + Pitch) / 2;
            Center_Offset = -1;
        }
        // Content width is the span between the first and last banner centres plus this object's
        // width, so both end banners can reach the centre. Example: 5 banners, slot 220 and width
        // 600 give 880 + 600 = 1480.
        PanelRect.sizeDelta = new Vector2((ButtonSize.x + Pitch) * (ItemCount - 1) + (this.GetComponent<RectTransform>().sizeDelta.x), ButtonSize.y);
        setBannerPosition();
        // Centres banner CenterObjNum: half the row span minus CenterObjNum slots. With 5 banners,
        // slot 220 and CenterObjNum 1, x = -220 + 440 = 220.
        PanelRect.anchoredPosition = new Vector2((ButtonSize.x + Pitch) * -CenterObjNum + (((ButtonSize.x + Pitch) * (ItemCount - 1)) / 2), 0);

        loadend.Invoke();
    }

    //バナーの位置変更
    private void setBannerPosition()
    {
        // Banner i sits i slots from the left end, minus half the span, which centres the row on
        // the content. With 5 banners and slot 220, the positions are -440, -220, 0, 220 and 440.
        for (int i = 0; i < Banner.Count; i++)
        {
            RectTransform ChildRectTransform = Banner[i].GetComponent<RectTransform>();
            ChildRectTransform.SetParent(PanelRect);
            ChildRectTransform.localScale = Vector3.one;

            if (ScrollObj.horizontal)
            {
                ChildRectTransform.anchoredPosition = new Vector3((ButtonSize.x + Pitch) * i - ((((ButtonSize.x + Pitch) * (ItemCount - 1)) / 2)), 0, 0);
            }
            else
            {
                ChildRectTransform.anchoredPosition = new Vector3(0, (ButtonSize.y +Pitch) * i - ((((ButtonSize.y + Pitch) * (ItemCount - 1)) / 2)), 0);
            }

            ChildRectTransform.sizeDelta = ButtonSize;
            // ObjNum becomes CenterObjNum only when that index exists and there is more than one
            // banner; otherwise it keeps its old value.
            if (ItemCount >= CenterObjNum + 1 && ItemCount > 1)
                ObjNum = CenterObjNum;
        }
    }

    /// <summary>
    /// Lets other code pause snapping and eased moves the way a drag does; NoClick resumes them.
    /// </summary>
    public void Click()
    {
        ClickFrag = true;
    }

    public void NoClick()
    {
        ClickFrag = false;
    }

    //アイテム数を呼び出して中心にする
    public void initBanner(int Count)
    {
        // Unlike the parameterless version, this clears Banner, keeps a ButtonSize that is already
        // set, and takes the count from Count. With Automatic on and Count different from the
        // child count, the next ScrollItem lays the row out again using the child count.
        CenterStop = false;
        ScrollObj = this.gameObject.GetComponent<ScrollRect>();

        PanelRect = ScrollObj.content;
        PanelRect.localPosition = Vector3.zero;
        PanelRect.localScale = Vector3.one;
        if(Banner.Count > 0)
        {
            Banner.Clear();
        }
        foreach (Transform ChildTransform in PanelRect)
        {
            GameObject ChildObj = ChildTransform.gameObject;
            Banner.Add(ChildObj);
            RectTransform ChildRectTransform = ChildObj.GetComponent<RectTransform>();
            if (ButtonSize == Vector2.zero)
            {
                ButtonSize = ChildRectTransform.sizeDelta;
            }
        }
        ItemCount = Count;
        ItemLengthHalf = Banner.Count / 2;
        X_Offset = 0;
        Center_Offset = 0;
        if (ItemCount % 2 == 0)
        {
            X_Offset = (int)(ButtonSize.x + Pitch) / 2;
            Center_Offset = -1;
        }
        // A single banner needs no scroll range, so the content takes this object's size.
        if (ItemCount == 1)
        {
            PanelRect.sizeDelta = this.GetComponent<RectTransform>().sizeDelta;
        }
        else {
            PanelRect.sizeDelta = new Vector2((ButtonSize.x + Pitch) * (ItemCount-1) + (this.GetComponent<RectTransform>().sizeDelta.x), this.GetComponent<RectTransform>().sizeDelta.y);
        }
        setBannerPosition();
        PanelRect.anchoredPosition = new Vector2((ButtonSize.x + Pitch) * -CenterObjNum + (((ButtonSize.x + Pitch) * (ItemCount - 1)) / 2), 0);

        loadend.Invoke();
    }

    /// <summary>
    /// position and endposition are locals captured by the subscriptions, so they last from a
    /// drag's Start event to its End event.
    /// </summary>
    private void InitScroll()
    {
        //開始時の位置を保存
        float position = 0;
        //終了時の位置を保存
        float endposition = 0;
        //開始地点
        Start.AsObservable()
            .Subscribe(_ => 
            {
                position = PanelRect.localPosition.x;
                ClickFrag = true;
            }
        );
        //終了時の位置
        End.AsObservable()
            .Subscribe(_ => {
                endposition = PanelRect.localPosition.x;
            }
        );

        End.AsObservable()
            .Subscribe(_ =>
            {
                // A flick becomes a one-slot step only if it moved more than MoveLenge and less
                // than half a slot; longer drags are left to the snap. Example: slot 220 and
                // MoveLenge 30 mean a drag of 80 steps, while a drag of 130 does not.
                float f = (ButtonSize.x + Pitch) / 2;
                //バナーが右側に動いたとき
                if (endposition > position)
                {
                    if (MoveLenge < endposition - position && f > endposition - position)
                    {
                        // Cancels the distance already dragged, so MoveRight's target is one slot
                        // from where the drag started.
                        SETScrollpos = new Vector2(-(endposition - position), 0);
                        MoveRight();
                    }
                }
                //バナーが左側に動いたとき
                else
                {
                    //検知方向が逆になってるので方向転換する
                    if (MoveLenge < position - endposition && f > position - endposition)
                    {
                        SETScrollpos = new Vector2(position - endposition, 0);
                        MoveLeft();
                    }
                }

                // Clearing the flag lets MoveStopButton snap or ease from the next frame.
                ClickFrag = false;
            }
        );
    }

    public int GetX_Offset()
    {
        return X_Offset;
    }

    public void NoCenter()
    {
        CenterStop = false;
    }

    public bool GetMoveFlag()
    {
        // Returns CenterStop, which is true once the list has settled on a slot.
        return CenterStop;
    }

    // Update is called once per frame
    void Update ()
    {
        // ScrollItem runs first, so a changed child count is laid out again before any snapping
        // this frame.
        if (Automatic)
            ScrollItem();

        // Requiring at least one banner also keeps the modulo operations in MoveBanner and
        // MoveStopButton away from zero.
        if (ItemCount >= 1)
            ScrollUpdate();

    }

    private void ScrollUpdate()
    {
        MoveStopButton();
        MoveBanner();
    }
    
    /*表示物が変更された場合、
        バナーも初期化する*/
    private void ScrollItem()
    {
        int CountTest = PanelRect.transform.childCount;
        if (CountTest != ItemCount)
        {
            Banner.Clear();
            initBanner();
        }
    }

    //バナーを繰り返しサイド移動を行う。
    private void MoveBanner()
    {
        //スクロールを使っているときは停止する
        if (Input.GetMouseButton(0))
        {
            MoveTime = Time.time + ONMoveTime;
        }
        if (Time.time > MoveTime && ONMoveTime != 0) {
            // Auto-advance moves one slot right, like MoveRight, and wraps the index: with 5
            // items, 0 becomes (0 - 1 + 5) % 5 = 4.
            MovePosition = new Vector2(PanelRect.localPosition.x + (ButtonSize.x + Pitch), 0);
            ObjNum = (ObjNum - 1 + ItemCount) % ItemCount;
            MoveTime = Time.time + ONMoveTime;
            Moveflag = true;
        }
    }
    
    //ボタン押下時の動き　左方向へ
    public void MoveLeft()
    {
        // Input is disabled before the checks below and stays so until a move or snap finishes,
        // unless the step is refused at an end.
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
        if (Moveflag)
        {
            return;
        }
        // Unless the ScrollRect is unrestricted, the last banner is an end stop, so the step is
        // refused and input is restored at once.
        if (ScrollObj.movementType != ScrollRect.MovementType.Unrestricted)
        {
            if(ObjNum == ItemCount - 1)
            {
                Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
                return;
            }
        }
        // Target is one slot left of the current position, corrected by SETScrollpos. The
        // correction is then cleared so a later button press steps exactly one slot.
        MovePosition     = new Vector2(PanelRect.localPosition.x + SETScrollpos.x - (ButtonSize.x + Pitch), 0);
        SETScrollpos = Vector2.zero;
        ObjNum = ObjNum + 1;
        // Wraps the index: with 5 items, 4 + 1 becomes 0.
        if(ObjNum >= ItemCount)
        {
            ObjNum = ObjNum % ItemCount;
        }
        Moveflag = true;
    }

    //ボタン押下時の動き　右方向へ
    public void MoveRight()
    {
        // Input goes off first and stays off while an earlier move is still running, until that
        // move's OnFinished.
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
        if (Moveflag)
        {
            return;
        }
        if(ScrollObj.movementType != ScrollRect.MovementType.Unrestricted)
        {
            // At index 0 of a restricted list the step is refused and input restored.
            if (ObjNum == 0)
            {
                Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
                return;
            }
        }
        MovePosition     = new Vector2(PanelRect.localPosition.x + SETScrollpos.x + (ButtonSize.x +Pitch), 0);
        SETScrollpos = Vector2.zero;
        ObjNum = ObjNum - 1;
        if(ObjNum < 0)
        {
            // Wraps the index: with 5 items, -1 becomes 4.
            ObjNum = ItemCount + ObjNum;
        }
        Moveflag = true;
    }

    /// <summary>
    /// Eases to an explicit x and takes ObjNum as the banner that lands there. The caller must keep
    /// the two consistent, since nothing here relates them.
    /// </summary>
    public void MoveButton(int num,float X)
    {
        ObjNum = num;
        MovePosition = new Vector2(X, 0);
        SETScrollpos = Vector2.zero;

        CenterStop = false;
        Moveflag = true;
    }

    /// <summary>
    /// Jumps without easing. CenterStop keeps its value, so if it is false the next frame snaps to
    /// the nearest slot and recomputes ObjNum.
    /// </summary>
    public void MoveImmediate(int num,float posX)
    {
        ObjNum = num;
        PanelRect.localPosition = new Vector3(posX, PanelRect.localPosition.y, PanelRect.localPosition.z);
        Moveflag = false;
    }

    private void MoveStopButton()
    {
        //指定位置にスクロールする
        if (!Moveflag && !CenterStop)
        {
            float TDPanelPos = PanelRect.localPosition.x;
            // Slot index after removing X_Offset. The int conversions truncate toward zero, so the
            // remainder below carries the sign needed for rounding.
            int TDPanelPosint = (int)(TDPanelPos - X_Offset) / ((int)ButtonSize.x + (int)Pitch);
            
            //計算の剰余(正負判定用)
            int Remainder = (int)(TDPanelPos - X_Offset) % ((int)ButtonSize.x + (int)Pitch);
            // Rounds to the nearest slot. Example with slot 220 and X_Offset 0: x 350 gives 1
            // remainder 130 > 110, so slot 2; x -350 gives slot -2.
            if (Remainder >= 0)
            {
                TDPanelPosint = TDPanelPosint + (Remainder > (ButtonSize.x + Pitch) / 2 ? 1 : 0);
            }
            else {
                TDPanelPosint = TDPanelPosint - (Remainder < -(ButtonSize.x + Pitch) / 2 ? 1 : 0);
            }

            //移動位置
            Remainder = TDPanelPosint * ((int)ButtonSize.x + (int)Pitch) + X_Offset - (int)PanelRect.localPosition.x;

            //Key番目が一番近い判定
            if(TDPanelPosint > 0)
            {
                // Moving the content right by k slots brings banner ItemCount / 2 + Center_Offset
                // - k to the centre, wrapped into range. With 5 banners, slot 1 gives (2 + 5 - 1)
                // % 5 = 1.
                ObjNum = (ItemCount / 2 + Center_Offset + ItemCount - (TDPanelPosint % ItemCount)) % ItemCount;
            }
            else
            {
                // For slot 0 or below, subtracting the slot only adds, so the sum stays
                // non-negative. With 5 banners, slot -1 gives (2 + 5 + 1) % 5 = 3.
                ObjNum = (ItemCount / 2 + Center_Offset + ItemCount - TDPanelPosint) % ItemCount;
            }

            if (!ClickFrag)
            {
                // Snapping waits until the fling slows to no more than two button widths per
                // second in either direction.
                if (isScroll())
                {
                    ScrollObj.velocity = Vector2.zero;
                    // Remainder now holds the distance to the nearest slot, which is eased by
                    // 1/MoveEndFram this frame. Velocity is zeroed before and after so inertia
                    // cannot pull the content away.
                    SETScrollpos = new Vector2(Remainder, 0);
                    PanelRect.localPosition = new Vector3(PanelRect.localPosition.x + SETScrollpos.x/ MoveEndFram, 0, 0);
                    ScrollObj.velocity = Vector2.zero;

                    // Both tests reduce to the distance to the slot being under 10 units, whatever
                    // its sign; the list then settles and raises OnFinished.
                    if (0 >= SETScrollpos.x)
                    {
                        if (PanelRect.localPosition.x - (PanelRect.localPosition.x + SETScrollpos.x) < 10)
                        {
                            PanelRect.localPosition = new Vector3(PanelRect.localPosition.x + SETScrollpos.x, 0, 0);
                            Moveflag = false;
                            CenterStop = true;
                            OnFinished.Invoke();
                        }
                    }
                    if (0 < SETScrollpos.x)
                    {
                        if (PanelRect.localPosition.x + (SETScrollpos.x - PanelRect.localPosition.x) < 10)
                        {
                            PanelRect.localPosition = new Vector3(PanelRect.localPosition.x + SETScrollpos.x, 0, 0);
                            Moveflag = false;
                            CenterStop = true;
                            OnFinished.Invoke();
                        }

                    }

                }
            }
        }

        // Eased move toward MovePosition, covering 1/MoveEndFram of the gap each frame. Within 10
        // units it jumps onto the target, settles and raises OnFinished; ClickFrag pauses the move
        // without cancelling it.
        if (Moveflag && !ClickFrag)
        {

            PanelRect.localPosition = new Vector3(PanelRect.localPosition.x + (MovePosition.x - PanelRect.localPosition.x) / MoveEndFram, 0, 0);
            ScrollObj.velocity = Vector2.zero;

            if (PanelRect.localPosition.x >= MovePosition.x)
            {
                if (PanelRect.localPosition.x - MovePosition.x < 10)
                {
                    PanelRect.localPosition = MovePosition;
                    Moveflag = false;
                    CenterStop = true;
                    OnFinished.Invoke();
                }
            }
            if (PanelRect.localPosition.x < MovePosition.x)
            {
                if (MovePosition.x - PanelRect.localPosition.x < 10)
                {
                    PanelRect.localPosition = MovePosition;
                    Moveflag = false;
                    CenterStop = true;
                    OnFinished.Invoke();
                }
            }
        }

    }
    private bool isScroll()
    {
        // Example: with ButtonSize.x 200, snapping is allowed once the absolute horizontal
        // velocity is 400 or less.
        if (ScrollObj.velocity.x > ButtonSize.x * 2)
            return false;
        if (ScrollObj.velocity.x < -ButtonSize.x * 2)
            return false;
        return true;
    }
}
