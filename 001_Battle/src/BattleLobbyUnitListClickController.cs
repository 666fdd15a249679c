/*
 * A single cell in the battle lobby unit list. SetImage stores the cell's index, scroll offset and
 * unit id, and sets the selected, leader and party markers and the status view. Click depends on
 * that stored data. On a cell that is not centred, Click scrolls it into the centre. On a centred
 * cell, it either swaps the unit into the party (change mode) or opens a unit detail window.
 * SetCenterFlag switches the cell between the unit proxy and its up/bottom targets.
 */
using UnityEngine;

public class BattleLobbyUnitListClickController : MonoBehaviourCustom {
	float X;
    public UnitDetail.UnitDetailManager manager;
    public ScrollCenterController scroll;
	public BattleLobbyUnitListController unit;
	private int num;
	private long data_id;
	public GameObject Selected;
	private bool Centerflag;
	public GameObject Player;
	public GameObject Party;
    bool ChangeMode;
    
	void Awake(){
		Centerflag=false;
	}
	public void SetUserUnitDetail()
	{
		unit.CenterUnit_id=data_id;
		
		InitDetile();
	}
    public void SetChangeMode(bool flag)
    {
        ChangeMode = flag;
    }
    
	public void SetCenterFlag(bool flag){
        var status = GetComponent<UnitStatusView>();
		// The objects are swapped only when the cell is active and the flag actually changes.
		// Centerflag is stored either way, so an inactive cell records the new state without
		// swapping its objects.
		if (gameObject.GetActive () && flag!=Centerflag) {
			if(flag)
			{
                status.unitProxy.gameObject.SetActive(true);
				GetComponent<UnitListPanelView>().UpTarget.gameObject.SetActive(false);
				GetComponent<UnitListPanelView>().BottomTarget.gameObject.SetActive(false);
			}
			else
			{
                status.unitProxy.gameObject.SetActive(false);
				GetComponent<UnitListPanelView>().UpTarget.gameObject.SetActive(true);
				GetComponent<UnitListPanelView>().BottomTarget.gameObject.SetActive(true);
			}
		}
		Centerflag=flag;
	}
	public void Click()
	{
		if (Centerflag) {
            if (ChangeMode)
            {
                unit.PartyUnitChange(data_id);
            }
            else
            {
                unit.CenterUnit_id = data_id;
                InitDetile();
            }
		} else {
			// Scrolls by the negated stored offset together with the cell index; for example, an
			// item.x of 120 is passed as -120.
			scroll.MoveButton (num, -X);
			unit.ChangeCenterObj ();
		}


	}
	void InitDetile()
	{
		// The detail window is placed under the canvas content layer with zero local position,
		// unit scale and zero sizeDelta. UpdateItem is passed as the callback that refreshes the
		// list, and null is passed for the long-typed callback.
		GameObject obj  = (GameObject)Instantiate(Singleton<BattleLobby.BattleLobbyObject>.Instance.UnitDetail, Vector3.zero, Quaternion.identity);
		
		
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
		
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale    = Vector3.one;
		
		obj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        obj.GetComponent<UnitDetail.UnitDetailManager>().CreateUnitDetailWindow(
			Singleton<GameDataManager>.Instance.userUnitData.Data[data_id]
			,new UnityEngine.Events.UnityAction( UpdateItem)
			,(UnityEngine.Events.UnityAction<long>)null);
		
	}
	void UpdateItem()
	{
		unit.UpdateItem ();
	}

	void Start () {
		
	}
	public void SetImage(BattleLobbyUnitListController.ItemStruct item,PartyData party,long selectUnit)
	{
		num = item.num;
		X = item.x;
		data_id = item.data_id;

        SetSelectedIcon(selectUnit);
        SetPlayserAndPartyIcon(party);
        var view = GetComponent<UnitStatusView>();

        view.SetData(Singleton<GameDataManager>.Instance.userUnitData.Data[data_id]);
        view.UpdateUnitStatus();
	}
	void SetSelectedIcon(long id){
		if (data_id == id) {
			Selected.SetActive(true);
		}else{
			Selected.SetActive(false);
			}
    }
    void SetPlayserAndPartyIcon(PartyData party)
    {
        // The leader check runs first, so a leader whose id also matches a party slot shows only
        // the Player marker.
        if (data_id == party.GetleaderId(party.leaderIndex))
        {
            Player.SetActive(true);
            Party.SetActive(false);
        }
        else if(data_id == party.unit01_id || data_id == party.unit02_id || data_id == party.unit03_id || data_id == party.unit04_id)
        {

            Party.SetActive(true);
            Player.SetActive(false);
        }else
        {
            Party.SetActive(false);
            Player.SetActive(false);
        }
    }

}
