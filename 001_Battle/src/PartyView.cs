/*
 * Lays out the party slots, lets the units be moved sideways and then rewrites the party's unit
 * order from where they stop. Start records each slot's home position and the spacing between
 * slots, and PanelMove offsets every unit from its home. Stop sorts the units by SetPosition,
 * renumbers them and writes the new order and the leader back into PartyData. Set and
 * SetLeadericon fill the slots from party data using 1-based slot numbers.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

public class PartyView : MonoBehaviourCustom {
	
	public PartyUnit[] Unit;
	
	List<Vector2> Position = new List<Vector2>();
	List<PartyUnit> unitlist = new List<PartyUnit>();
	float Lenge;
	
	int leaderNum;
	
	// Use this for initialization
	void Start () {

		for (int idx = 0; idx < Unit.Length; idx++) {
			RectTransform r = Unit[idx].gameObject.GetComponent<RectTransform>();
			Position.Add(r.anchoredPosition);
			unitlist.Add(Unit[idx]);
			Unit[idx].recttransform = r;
			Unit[idx].SetPosition = Unit[idx].recttransform.anchoredPosition.x;
		}
		// This is the spacing between the first two slots, and PanelMove scales its offsets by it,
		// so Unit needs at least two entries.
		Lenge = Vector2.Distance(Position[0],Position[1]);
	}
	
	public void PanelMove(float[] lenge)
	{
		for(int i = 0; i < unitlist.Count;i ++)
		{
			unitlist[i].PositionChange(new Vector2(Position[i].x + Lenge*lenge[i],Position[i].y),lenge[i]);
		}
	}
	
	public void Stop(PartyData data)
	{
		// The larger SetPosition sorts first, so Unit[0] ends up holding the unit with the largest
		// x.
		unitlist.Sort(delegate(PartyUnit a, PartyUnit b){ 
			return PanelSort(a.SetPosition,b.SetPosition);});
		for(int i = 0; i < unitlist.Count; i++)
		{
			Unit[i] = unitlist[i];
			unitlist[i].SetPosition = Position[i].x;
			Unit[i].move = 0;
			Unit[i].FormationIndex = i + 1;
		}
		// The leader id is read before the slots are rewritten, so that SetleaderIndex can find
		// the leader's new slot afterwards.
		long leaderID = data.GetleaderId(data.leaderIndex);
		
		data.SetUnitID(1,Unit[0].Data.id);
		data.SetUnitID(2,Unit[1].Data.id);
		data.SetUnitID(3,Unit[2].Data.id);
		data.SetUnitID(4,Unit[3].Data.id);
		
		data.SetleaderIndex(leaderID);
	}
	private int PanelSort(float a, float b)
	{
		return (int)(b - a);
	}
	
	public void Set(PartyData data, Dictionary<long, UserUnitData> Userunitdata)
	{   
		const int UNIT_ID_NULL = 0;
		
		SetLeadericon(data);
		// A unit id of 0 marks an empty slot; any other id must be a key of Userunitdata, or the
		// lookup throws.
		if(data.unit01_id == UNIT_ID_NULL) Unit[0].Set(1,null);
		else Unit[0].Set(1,Userunitdata[data.unit01_id]);
		
		if(data.unit02_id == UNIT_ID_NULL) Unit[1].Set(2,null);
		else Unit[1].Set(2,Userunitdata[data.unit02_id]);
		
		if(data.unit03_id == UNIT_ID_NULL) Unit[2].Set(3,null);
		else Unit[2].Set(3,Userunitdata[data.unit03_id]);
		
		if(data.unit04_id == UNIT_ID_NULL) Unit[3].Set(4,null);
		else Unit[3].Set(4,Userunitdata[data.unit04_id]);
		
	}
	
	public void UpdateParty()
	{
		foreach(PartyUnit unit in Unit)
		{
			unit.UpdateUnit();
		}
	}
	
	public void SetLeadericon(PartyData data)
	{
		int slot = 1;
		foreach(PartyUnit a in Unit)
		{
			if(data.leaderIndex == slot) a.SetPlayserIcon(true);
			else a.SetPlayserIcon(false);
			slot ++;
		}
	}
		
	// Update is called once per frame
	void Update () {

	}
}
