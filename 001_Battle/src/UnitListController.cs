/*
 * Runs a horizontally scrolling unit list for party editing that reuses a fixed set of tile
 * objects. SetUserUnitData clones up to MaxListCount tiles, then SetUnitList or UnitListSort sorts
 * the units and binds each tile to a sorted index. Each frame Update widens the gap around the
 * open center tile and opens a tile that stays centered for AnimationTime. It also recycles tiles
 * that leave the range by moving them to the far end and binding the next index. Item and
 * scrollcenter.Banner stay parallel by index, and the change, detail and sort popups are created
 * on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using System.Runtime.InteropServices;
using UniRx;

public class UnitListController : MonoBehaviourCustom {
    public ScrollCenterController scrollcenter;
	Vector2 Size;
	public GameObject CenterObject;

    //	各Listのデータ
    [SerializeField]
	public List<UnitListClick.ItemObjData> Item = new List<UnitListClick.ItemObjData>();

	int UnitCount;

	public GameObject tannzaku;

	public Button RemoveButton;

	public GameObject SortPopPrefab;
	public Button SortButton;

	//移動量
	int MoveNumber;
	//指定の値になったときに動かす
	int CenterObjNum;
	//中心の大きさ
	float Centersize;

	/// <summary>
	/// True while a center tile is open; it stops the center timer and tile recycling until
	/// ChangeCenterObj or CenterCloseImmediate clears it.
	/// </summary>
	bool AnimationFlag;

	RectTransform PanelRect;
	//指定された時間中心にいたらアニメーション
	public float AnimationTime = 0.2f;
	/// <summary>
	/// Seconds the current center index has stayed centered.
	/// </summary>
	float CenterTimeCount;

    public int MaxListCount = 12; //最大表示数

    //select unit's userUnitId.
    long Unit;
    /// <summary>
    /// Unit whose detail window was opened last; UpdateItem checks this unit for changes.
    /// </summary>
    public long CenterUnit_id;

    /// <summary>
    /// When true, tapping a centered tile proposes a party change instead of opening its detail.
    /// </summary>
    bool isUnitChange;

    public PartyChangePop changePop { get; private set; }

    UnitSortController SortController;
    public UnitDetail.UnitDetailManager Detail { get; private set; }

    public GameObject ChangePopObj;
    public GameObject DetailPrefab;

    /// <summary>
    /// Current sorted order; ItemObjData.num indexes into it.
    /// </summary>
    List<UnitSort.Result> sort = new List<UnitSort.Result>();

    Request request;

    public class Request
    {
        public Dictionary<long, UserUnitData> userUnit;
        public PartyData CurrentEditParty;
        public int CurrentEditUnitIndex {get;set;}

        /// <summary>
        /// Pri -> Pub
        /// </summary>
        public UnityAction<Response> ChangeCallback;
        /// <summary>
        /// Invoked by the Remove button after the change popup removes the unit.
        /// </summary>
        public UnityAction<Response> RemoveCallback;

        public SceneType sceneType;

        public Request(Dictionary<long, UserUnitData> userUnit, PartyData currentEditParty)
        {
            this.userUnit = userUnit;
            this.CurrentEditParty = currentEditParty;
        }
    }

    /// <summary>
    /// データの存在を保証すること
    /// </summary>
    public class Response
    {
        public Request request;


        public UserUnitData change;
        public UserUnitData priv;


        public Response(Request request)
        {
            this.request = request;
        }
    }

    public enum SceneType
    {
        Solo = 0,
        Multi = 1
    }

    void Awake(){
        // First().Repeat() takes one click and then resubscribes, so every click is handled in
        // turn; the sort popup is built on the first click.
        SortButton.OnClickAsObservable().First().Repeat().Subscribe(_ =>
        {
            SortPopupInstance().Active();
        });

		RemoveButton.OnClickAsObservable().First().Repeat().Subscribe(_ => {

            // Only request is set on this Response. changePop is used directly, so the change
            // popup must already exist, for example through SetPrivUnit, before Remove is clicked.
            var response = new Response(request);
            changePop.UnitRemove();
            if(request.RemoveCallback != null)
            {
                request.RemoveCallback.Invoke(response);
            }
        });
	}

    void OnDestroy()
    {
        // The detail and change popups are parented outside this object, so they are destroyed
        // here; the sort popup sits under this transform.
        if (Detail != null)
        {
            Destroy(Detail.gameObject);
        }
        if (changePop != null) 
		{
            Destroy(changePop.gameObject);
        }
    }

    /// <summary>
    /// 自分の選択したキャラ一覧を表示する
    /// </summary>
    void InitUnitListController(){
		scrollcenter.Automatic = false;
		PanelRect = scrollcenter.GetComponent<ScrollRect>().content;
		Centersize = 0;
		AnimationFlag = false;
		CenterTimeCount = 0;
		// Every scroll start closes the open center tile.
		scrollcenter.Start.AddListener(ChangeCenterObj);

		// Wires the template tile before any clones are made, so every clone carries these
		// references.
		var obj = tannzaku.GetComponent<UnitListClick>();
		obj.scroll = scrollcenter;
		obj.unit = this;
	}

    void initChangePopup() {
        var changePopupObj = GameObject.Instantiate(ChangePopObj);
        if(changePopupObj == null) {
            return;
        }
        RectTransform rect = changePopupObj.GetComponent<RectTransform>();
        // Parented to the footer's parent rather than to this list, and hidden until used; it
        // receives request only if SetUserUnitData ran first.
        rect.SetParent(FooderController.Instance.transform.parent);
        rect.localPosition = Vector3.zero;
        rect.localScale = Vector3.one;
        rect.sizeDelta = Vector2.zero;

        changePop = changePopupObj.GetComponent<PartyChangePop>();
        changePop.gameObject.SetActive(false);
        if(request != null)
        {
            changePop.request = this.request;
        }
    }

    public PartyChangePop PartyChangePopInstance() {
        if (changePop == null) {
            initChangePopup();
        }
        return changePop;
    }

    void initDetail() {
        var detailObj = (GameObject)GameObject.Instantiate(DetailPrefab, Vector3.zero, Quaternion.identity);
        detailObj.transform.SetParent(transform.parent);
        // Made the last sibling so it draws above its siblings.
        detailObj.transform.SetAsLastSibling();
        detailObj.transform.localPosition = Vector3.zero;
        detailObj.transform.localScale = Vector3.one;
        detailObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Detail = detailObj.GetComponent<UnitDetail.UnitDetailManager>();
        detailObj.SetActive(false);
    }

    public UnitDetail.UnitDetailManager DetailInstance() {
        if (Detail == null) {
            initDetail();
        }
        return Detail;
    }

    void InitSortPop() {
        var sortObj = (GameObject)GameObject.Instantiate(SortPopPrefab, Vector3.zero, Quaternion.identity);
        sortObj.transform.SetParent(FooderController.Instance.transform.parent);
        sortObj.transform.localScale = Vector3.one;
        sortObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        sortObj.GetComponent<RectTransform>().localPosition = Vector3.zero;
        SortController = sortObj.GetComponent<UnitSortController>();
        SortController.controller = this;
        // Moved under this controller so it is destroyed along with it.
        SortController.gameObject.transform.SetParent(SortController.controller.transform);
        SortController.gameObject.SetActive(false);
    }

    public UnitSortController SortPopupInstance() {
        if (SortController == null) {
            InitSortPop();
        }
        return SortController;
    }

	public void SetUserUnitData(Request request){
        
        this.request = request;
        InitUnitListController();

        // The tile count is the smaller of MaxListCount and the unit count: 30 units make 12
        // tiles, and 5 units make 5.
        int max = (MaxListCount > request.userUnit.Count) ? request.userUnit.Count : MaxListCount;
		for (int i = 0; i < max; i++)
		{
			//tanzaku
			var tanzakuObj = GameObject.Instantiate<GameObject>(tannzaku);
				 
			tanzakuObj.transform.SetParent(PanelRect);
			tanzakuObj.transform.localScale = Vector3.one;
			tanzakuObj.transform.localPosition = Vector3.zero;
		}
		// UnitCount counts all units, not tiles; the tiles get data only when SetInitItem binds
		// them.
		UnitCount = request.userUnit.Count;
	}

	//編集しているユニットから離した時
	public void SetUnitList(){
		Unit = 0;
		RemoveButton.interactable = false;
        RemoveButton.gameObject.SetActive(false);
		isUnitChange = false;
		SetInitItem();
	}
	//編集しているユニットを呼ぶとき
    public void SetUnitList(UserUnitData unit)
    {
        Unit = unit.id;
        // isSolo is true when editing slot 0 in a Multi scene.
        var isSolo = request.sceneType == SceneType.Multi && request.CurrentEditUnitIndex == 0;
        RemoveButton.gameObject.SetActive(true);
        // Remove needs fewer than three empty party slots, a nonzero unit id, and not the isSolo
        // case.
        RemoveButton.interactable = (request.CurrentEditParty.EmptyCount() < 3 && unit.id != 0 && !isSolo);
        isUnitChange = true;
        SetInitItem();
    }

    public void SetInitItem(){
		int item = UnitSort.LoadSortDefaultType();
		// Enum.Parse accepts the stored number's string, so a saved 2 gives the SortType whose
		// value is 2.
		UnitSort.SortType code = (UnitSort.SortType)Enum.Parse(typeof(UnitSort.SortType), item.ToString());

        sort = UnitSort.SortToResult(code, new List<UserUnitData>(request.userUnit.Values), request.CurrentEditParty);
		// Closes any open center tile before the tiles are rebound to the new order.
		ChangeCenterObj();
		Item.Clear();
		scrollcenter.initBanner(UnitCount);
		setBannerData();
    }

    void setTanzakuEvent(GameObject tanzaku){
		var item = tanzaku.GetComponent<UnitListClick>();
        // Callbacks are cleared first so a rebound tile keeps none from its previous mode.
        item.ClickCallback = null;
        item.LongTapCallback = null;
        if (isUnitChange)
        {
            item.ClickCallback = unit_id =>
            {
                PartyUnitChange(unit_id);
            };

            item.LongTapCallback = unit_id =>
            {
                DetailInstance().CreateUnitDetailWindow(GameDataManager.Instance.userUnitData.Data[unit_id], UpdateItem, null);
                // Stored so that UpdateItem, passed as the window's callback, knows which unit to
                // check.
                CenterUnit_id = unit_id;
            };
        }
        else
        {
            item.ClickCallback = unit_id =>
            {
                DetailInstance().CreateUnitDetailWindow(GameDataManager.Instance.userUnitData.Data[unit_id], UpdateItem, null);
                CenterUnit_id = unit_id;
            };
		}
	}

    public void UnitListSort()
    {
        sort = SortPopupInstance().SortUserUnit(request.CurrentEditParty, request.userUnit);

		// Unlike SetInitItem, this snaps the open tile to its closed loop state at once.
		CenterCloseImmediate();
		Item.Clear();
		scrollcenter.initBanner(UnitCount);
		setBannerData();
    }

	void setBannerData(){
		int i = 0;
		foreach (var tanzaku in scrollcenter.Banner){
			UnitListClick.ItemObjData obj = new UnitListClick.ItemObjData();
			// Tile i gets sorted index i and keeps its current x, so Item[i] matches Banner[i].
			setItemData(ref obj, i, tanzaku.transform.localPosition.x);
			Item.Add(obj);
			tanzaku.GetComponent<UnitListClick>().Set(obj, request.CurrentEditParty, Unit);
			setTanzakuEvent(tanzaku);
			++i;
		}
	}

	//中心に来たときに閉じるアニメーション非同期
	public void CenterCloseImmediate(){
		CenterTimeCount = 0;
		AnimationFlag = false;
		scrollcenter.NoCenter();
		if (CenterObject == null)
		{
			return;
		}
		var animator = CenterObject.GetComponent<Animator>();
		CenterObject.GetComponent<Animator>().SetBool("UnitListFlag", AnimationFlag);
		// Playing the loop state directly shows the tile closed without a close transition.
		animator.Play("UnitTanzakuCloseLoop");
		CenterObject.GetComponent<UnitListClick>().SetCenterFlag(false);
	}

	public void UpdateItem(){


		// Continues only if the centered unit's level, accessories, exp or limit over count differ
		// from the last sort.
		if(!CheckUpdateUnit()){
		    return;
		}

		float targetlengVec;
		// GetSelectUnitNum also replaces sort, and the rebinding loop below relies on that.
		int target = GetSelectUnitNum();
		int targetLeng = target - scrollcenter.ObjNum;

		targetlengVec = Item.Find(item => item.num == scrollcenter.ObjNum).posX;
		// Example: the center tile is at index 5 with posX 1000 and the slot width is 220. A unit
		// now at index 8 gives 1000 + 3 × 220 = 1660.
		targetlengVec += (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * (targetLeng);
        if (target != scrollcenter.ObjNum)
        {
            CenterCloseImmediate();
            // Jumps the scroll to the unit's new index, then recycles tiles, lays them out and
            // runs one Update pass by hand.
            scrollcenter.MoveImmediate(target, -targetlengVec);

            Centersize = 0;

            if (!AnimationFlag)
            {
                ButtonUpdate();
            }

            CenterSizeMove();
            CenterObject = null;
            Update();
        }

        target = 0;
        foreach (var i in Item)
        {
            UnitListClick.ItemObjData item = i;
            // ItemObjData is a class, so i is updated in place and Set below sees the new data.
            setItemData( ref item, i.num, i.posX);
            scrollcenter.Banner[Item.IndexOf(i)].GetComponent<UnitListClick>().Set(i, request.CurrentEditParty, Unit);
        }
	}

    //データが変更されていたら
    bool CheckUpdateUnit(){
        // Returns true on the first field that differs; CenterUnit_id must be present in both the
        // request and sort.
        UserUnitData update = request.userUnit[CenterUnit_id];
        UserUnitData original = sort.Find(ID => ID.id == CenterUnit_id);
        if (update.level != original.level)
        {
            return true;
        }
        if (update.accessories_id != original.accessories_id)
        {
            return true;
        }

        if (update.accessories_id_2 != original.accessories_id_2)
        {
            return true;
        }
        if (update.exp != original.exp)
        {
            return true;
        }
        if (update.limit_over_num != original.limit_over_num)
        {
            return true;
        }
        return false;
    }

	//データの中から選択しているユニットをピックアップ
	int GetSelectUnitNum(){
        int target = 0;
        sort = SortPopupInstance().SortUserUnit(request.CurrentEditParty, request.userUnit);

		// Linear search; if the unit is not found, the result equals the unit count.
		for (target = 0; target < request.userUnit.Count; target++){

            if (sort[target].id == CenterUnit_id)
			{
				break;
			}
		}
		return target;
	}

	public void PartyUnitChange(long Unit_id){
		// Tapping the unit already being edited does nothing.
		if (Unit == Unit_id)
		{
			return;
		}
        PartyChangePopInstance().SetChange(request.userUnit[Unit_id]);
    }

	void Update(){
        // Order matters: first the gap size from the open tile, then tile layout, then the center
        // timer, and recycling only while no tile is open.
        CenterSizeChenge();
		CenterSizeMove();
		CenterObj(); 
		if(!AnimationFlag){
			ButtonUpdate();
		}
	}

	//一定時間中心に来たら
	void CenterObj(){
		// Counts only while GetMoveFlag reports true and no tile is open.
		if (AnimationFlag || !scrollcenter.GetMoveFlag())
		{
			return;
		}
		if (CenterObjNum == scrollcenter.ObjNum)
		{
			CenterTimeCount += Time.deltaTime;
		}else{
			CenterTimeCount = 0;
			CenterObjNum = scrollcenter.ObjNum;
		}

		// Example: with AnimationTime 0.2 and 0.1 s per frame, the frame that changes index resets
		// the count. The second frame after it reaches 0.2 and opens the tile.
		if (CenterTimeCount < AnimationTime)
		{
			return;
		}
		Centersize = 0;
		CenterTimeCount = 0;
		AnimationFlag = true;
		SetCenterObj();

	}

	void SetCenterObj(){
		for (int i = 0; i < Item.Count; i++)
		{
			if (Item[i].num == scrollcenter.ObjNum)
			{
				CenterObject = scrollcenter.Banner[i];
				CenterObject.GetComponent<UnitListClick>().SetCenterFlag(true);
				// AnimationFlag is true at this point, so the animator opens the tile.
				CenterObject.GetComponent<Animator>().SetBool("UnitListFlag", AnimationFlag);
				break;
			}
		}
	}

	public void ChangeCenterObj(){
		CenterTimeCount = 0;
		AnimationFlag = false;
		scrollcenter.NoCenter();
		if (CenterObject != null)
		{
			// Unlike CenterCloseImmediate, only the animator bool is cleared, so the animator
			// itself closes the tile.
			CenterObject.GetComponent<Animator>().SetBool("UnitListFlag", AnimationFlag);
			CenterObject.GetComponent<UnitListClick>().SetCenterFlag(false);
		}
	}
	/// <summary>
	/// With slot width w = ButtonSize.x + Pitch, a tile counts as outside once its x plus the
	/// content x passes w × ItemLengthHalf + w / 2; w 220 and ItemLengthHalf 5 give 1210.
	/// </summary>
	void ButtonUpdate(){
		//コンテンツの移動が決まった値を纏ているか調べる
		float CenterRange = (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * scrollcenter.ItemLengthHalf + (scrollcenter.ButtonSize.x + scrollcenter.Pitch) / 2;
		float BorderRange = (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * UnitCount / 2 - (scrollcenter.ButtonSize.x + scrollcenter.Pitch) * scrollcenter.ItemLengthHalf ;
        float bottomLoop = 0;
        float topLoop = 0;

        //枠外にX座標が行ったら
        if (PanelRect.localPosition.x > BorderRange){
            topLoop = PanelRect.localPosition.x - BorderRange;
            topLoop -= scrollcenter.ButtonSize.x + scrollcenter.Pitch;
        }
        else if (PanelRect.localPosition.x < -BorderRange){ 
            bottomLoop = -BorderRange - PanelRect.localPosition.x;
            bottomLoop -= scrollcenter.ButtonSize.x + scrollcenter.Pitch;
        }

		foreach (var i in scrollcenter.Banner)
		{
			//クラスタのローカルポジションを確認する
			RectTransform rect = i.GetComponent<RectTransform>();
			float local = PanelRect.localPosition.x + rect.localPosition.x;
			if (local > CenterRange)
			{
				// A tile past the right limit lowers MoveNumber and one past the left limit raises
				// it; PanelInit then recycles that many tiles.
				MoveNumber--;
			}

			if (local < -CenterRange)
			{
				MoveNumber++;
			}
		}
		PanelInit();
	}

	void CenterSizeChenge(){
		if(CenterObject != null){
			// Half the extra width of the open tile: a 400-wide tile against a 200 button gives
			// 100, the shift applied on each side.
			Centersize = (CenterObject.GetComponent<RectTransform>().sizeDelta.x - scrollcenter.ButtonSize.x)/2;

		}
	}

	void CenterSizeMove(){
		for (int i = 0; i < Item.Count; i++)
		{
			if (Item[i].num != CenterObjNum)
			{
				// Tiles after the center index move right by Centersize and tiles before it move
				// left, leaving room around the open tile.
				if (Item[i].num > CenterObjNum)
				{
					scrollcenter.Banner[i].transform.localPosition = new Vector3(Item[i].posX + Centersize, 0, 0);
				}
				else{
					scrollcenter.Banner[i].transform.localPosition = new Vector3(Item[i].posX - Centersize, 0, 0);
				}
			}
			else{
				scrollcenter.Banner[i].transform.localPosition = new Vector3(Item[i].posX, 0, 0);
			}

		}
	}

	//移動量を決めたらこちら
	void PanelInit(){
		if (MoveNumber == 0)
		{
			return;
		}

		if (MoveNumber > 0){
			BannerScrollUp();  
		}
		else{
			BannerScrollDown();
		}
        MoveNumber = 0;
	}

	//枠外に行った時
	void BannerScrollUp(){
		int count = scrollcenter.Banner.Count;
		for (int i = 1; MoveNumber >= i; i++)
		{
			UnitListClick.ItemObjData item;
			item = Item[0];
			// The recycled tile takes the index one past the last tile: with 12 tiles on 0 to 11,
			// tile 0 becomes 12 at the last x plus one slot. Recycling stops at the final unit.
			if ((item.num + count) > (UnitCount -1))
			{
				return;
			}
			// Item and Banner change in the same order, so their indexes stay parallel.
			Item.RemoveAt(0);
            setItemData( ref item, item.num + count,  Item[Item.Count-1].posX + scrollcenter.ButtonSize.x + scrollcenter.Pitch);
			Item.Add(item);
			GameObject obj;
			obj = scrollcenter.Banner[0];
			scrollcenter.Banner.RemoveAt(0);
			obj.transform.localPosition = new Vector3(Item[Item.Count - 1].posX, 0, 0);
			obj.transform.SetAsLastSibling();
			var script = obj.GetComponent<UnitListClick>();
			script.Set(item, request.CurrentEditParty, Unit);
			scrollcenter.Banner.Add(obj);
		}
	}

	void BannerScrollDown(){
		int count = scrollcenter.Banner.Count;
		for (int i = -1; MoveNumber <= i; i--)
		{
			UnitListClick.ItemObjData item;
			item = Item[Item.Count-1];
			// Mirror of BannerScrollUp: with 12 tiles on 5 to 16, tile 16 becomes 4 at the first x
			// minus one slot; it stops rather than go below index 0.
			if ((item.num - count) < 0)
			{
				return;
			}
			Item.RemoveAt(Item.Count - 1);
            setItemData( ref item, item.num - count,  Item[0].posX - (scrollcenter.ButtonSize.x + scrollcenter.Pitch));
			Item.Insert(0, item);
			GameObject obj;
			obj = scrollcenter.Banner[scrollcenter.Banner.Count - 1];
			scrollcenter.Banner.RemoveAt(scrollcenter.Banner.Count - 1);
			obj.transform.SetAsFirstSibling();
			obj.transform.localPosition = new Vector3(Item[0].posX, 0, 0);
			var script = obj.GetComponent<UnitListClick>();
			script.Set(item, request.CurrentEditParty, Unit);
			scrollcenter.Banner.Insert(0, obj);
		}
	}

    public void SetPrivUnit(int formationIndex, PartyData currentEditParty, UserUnitData data) {
        // Updates the request before the popup reads it.
        request.CurrentEditUnitIndex = formationIndex;
        request.CurrentEditParty = currentEditParty;
        PartyChangePopInstance().SetPriv(formationIndex, request.CurrentEditParty, data);

        changePop.SetPriv(formationIndex, request.CurrentEditParty, data);
    }

    private void setItemData( ref UnitListClick.ItemObjData item, int num, float posX )
    {
        item.num        = num;
        item.posX       = posX;
        item.userUnitId = sort[item.num].id;
        item.isOutJob   = sort[item.num].isOutJob;
        item.isSelectUnit = item.userUnitId == Unit;
        item.isUnitChange = isUnitChange;
        // Marked as leader when the id matches the party's leader slot; isParty marks any party
        // member.
        item.isLeader = item.userUnitId == request.CurrentEditParty.GetleaderId(request.CurrentEditParty.leaderIndex);
        item.isParty = request.CurrentEditParty.isPartyUnit(item.userUnitId);
    }

}
