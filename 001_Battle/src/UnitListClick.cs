using System;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Handles one recycled tile in the unit list. Set binds it to an ItemObjData slot and refreshes
/// its badges, and the controller moves it between slots while scrolling. Tapping a tile that is
/// not centered scrolls it to the center. Once the controller marks it centered, taps and long taps
/// go to the callbacks with the tile's unit id.
/// </summary>
public class UnitListClick : MonoBehaviourCustom {
    protected ItemObjData item;
    [System.Serializable]
    public class ItemObjData{
		/// <summary>
		/// num indexes the controller's sorted unit list; posX is the slot's x in the scroll
		/// content.
		/// </summary>
		public int num;
		public float posX;//座標
		public bool isOutJob;
        public long userUnitId;
        public bool isSelectUnit;
        public bool isLeader;
        public bool isParty;
        public bool isUnitChange;
    }

    public UnitListPanelView View;
	public ScrollCenterController scroll;
	public UnitListController unit;

	bool Centerflag;

	public GameObject Selected;
    public GameObject TapInfoActive;
    public Image TapInfo;
	public Sprite TapUnitDetail;
	public Sprite TapUnitChange;

	public GameObject Player;
	public GameObject Party;
    public RawImage DisableMask;

	public CanvasGroup HideCenterGroup;

    public UnityAction<long> ClickCallback;
    public UnityAction<long> LongTapCallback;

    void Awake(){
		Centerflag = false;
	}

	public void SetUserUnitDetail(){
		if (!Centerflag)
		{
			return;
		}
        if (LongTapCallback != null)
        {
            LongTapCallback(item.userUnitId);
        }
    }

	public void SetCenterFlag(bool flag){
        // Skips inactive tiles and unchanged flags, so the view objects are only toggled on a real
        // change.
        if (!gameObject.GetActive() || flag == Centerflag)
        {
            return;
        }
		View.unitProxy.gameObject.SetActive(flag);
		View.UpTarget.gameObject.SetActive(!flag);
        View.BottomTarget.gameObject.SetActive(!flag);
        // The tap hint stays hidden on the unit already selected for editing.
        TapInfoActive.SetActive(flag && !item.isSelectUnit);
		Centerflag = flag;
	}

	public void Click(){
		if (Centerflag)
		{
            if (ClickCallback != null)
            {
                ClickCallback(item.userUnitId);
            }
		}else{
			scroll.MoveButton(item.num,-item.posX);
			unit.ChangeCenterObj();
		}
	}

    void OnDisable() {
        HideCenterGroup.alpha = 1;
    }

	public void Set(ItemObjData item, PartyData party, long selectUnit){
		this.item = item;
        View.SetData(GameDataManager.Instance.userUnitData.Data[item.userUnitId]);
        Observe();
	}

    public void Observe()
    {
        View.UpdateUnitStatus();
        DisableMask.gameObject.SetActive(item.isOutJob);
		Selected.SetActive(item.isSelectUnit);
        TapInfo.sprite = item.isUnitChange ? TapUnitChange : TapUnitDetail;
        Player.SetActive(item.isLeader);
		// The leader shows only the Player badge, never the Party badge.
		Party.SetActive(item.isParty && !item.isLeader);
    }
}
