/*
 * Replaces the unit in one party slot with a chosen unit, reading and writing the party and slot
 * state held in the UnitListDataV2 singleton. SetChange is the entry point. When the target slot
 * is empty, it writes the change at once, answers through the request's ChangeCallback and
 * destroys the popup. When the slot is occupied, it shows before and after status panels and waits
 * for ChangeUnit or Cancel. ChangeUnit swaps the two units between their slots, starts the close
 * animation and then reports back.
 */
using System.Collections;
using UnityEngine;

public class PartyChangePopV2 : MonoBehaviourCustom
{
	/// <summary>
	/// The unit picked to enter the slot. SetChange sets it, and the other methods read it.
	/// </summary>
	private UserUnitData changedata;

	public UnitStatusController PrevUnitStatus;

	public UnitStatusController NextUnitStatus;

	/// <summary>
	/// The slot number, from 1 to 4, where changedata already sits. It is written only as a side
	/// effect of ChangeUnitInParty.
	/// </summary>
	private int UnitPartyNum;

	/// <summary>
	/// The opener sets this. Its ChangeCallback receives a Response whose priv is the slot's
	/// current unit data and whose change is changedata.
	/// </summary>
	public UnitListControllerV2.Request request
	{
		private get;
		set;
	}

	public void SetChange(UserUnitData unit)
	{
		this.changedata = unit;
		// A CurrentUnitData id of 0 marks an empty target slot. Because of &&, ChangeUnitInParty
		// runs only for empty slots, and that call also records UnitPartyNum.
		if (Singleton<UnitListDataV2>.Instance.CurrentUnitData.id == 0L && this.ChangeUnitInParty())
		{
			this.SetChangeEmrtyUnit();
			UnitListControllerV2.Response response = new UnitListControllerV2.Response(this.request);
			response.priv = Singleton<UnitListDataV2>.Instance.CurrentUnitData;
			response.change = this.changedata;
			Singleton<GameSceneManager>.Instance.SetHeaderName(Singleton<UnitListControllerV2>.Instance.prevName);
			if (this.request.ChangeCallback != null)
			{
				this.request.ChangeCallback(response);
			}
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			MonoBehaviourCustom.Destroy(base.gameObject);
		}
		else if (Singleton<UnitListDataV2>.Instance.CurrentUnitData.id == 0L)
		{
			// Only this branch resets CurrentPartyData to the request's edited party before the
			// new unit is written.
			Singleton<UnitListDataV2>.Instance.CurrentPartyData = this.request.CurrentEditParty;
			this.SetUnitIdToEmpty();
			UnitListControllerV2.Response response = new UnitListControllerV2.Response(this.request);
			response.priv = Singleton<UnitListDataV2>.Instance.CurrentUnitData;
			response.change = this.changedata;
			Singleton<GameSceneManager>.Instance.SetHeaderName(Singleton<UnitListControllerV2>.Instance.prevName);
			if (this.request.ChangeCallback != null)
			{
				this.request.ChangeCallback(response);
			}
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			MonoBehaviourCustom.Destroy(base.gameObject);
		}
		else
		{
			// For an occupied slot, a back handler is registered that closes the comparison popup.
			// The left panel then gets the slot's current unit and the right panel gets the
			// candidate, and both use the same quest comprehension and gimmick data.
			Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				base.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					MonoBehaviourCustom.Destroy(base.gameObject);
				});
			}, null);
			this.PrevUnitStatus.QuestComprehensionData = Singleton<UnitListDataV2>.Instance.QuestComprehensionData;
			this.PrevUnitStatus.QuestGimmickList = Singleton<UnitListDataV2>.Instance.QuestGimmickList;
			// Looks up the current unit's full data by id in the user's unit dictionary.
			this.PrevUnitStatus.SetData(Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<UnitListDataV2>.Instance.CurrentUnitData.id]);
			this.PrevUnitStatus.UpdateUnitStatus();
			this.NextUnitStatus.QuestComprehensionData = Singleton<UnitListDataV2>.Instance.QuestComprehensionData;
			this.NextUnitStatus.QuestGimmickList = Singleton<UnitListDataV2>.Instance.QuestGimmickList;
			this.NextUnitStatus.SetData(this.changedata);
			this.NextUnitStatus.UpdateUnitStatus();
		}
	}

	/// <summary>
	/// Writes changedata into the slot at FormationIndex. It is called only when the slot is empty
	/// and the unit is not already in the party.
	/// </summary>
	private void SetUnitIdToEmpty()
	{
		Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(Singleton<UnitListDataV2>.Instance.FormationIndex, this.changedata.id);
	}

	/// <summary>
	/// Moves a unit already in the party into the empty slot. It checks slots 1 to 4 and clears
	/// only the first match, then writes the unit at FormationIndex. For example, with the unit in
	/// slot 3 and FormationIndex 1, slot 3 becomes 0 and slot 1 gets the unit.
	/// </summary>
	private void SetChangeEmrtyUnit()
	{
		// The leader id is read before any slot is cleared, so it still reflects the old layout.
		long leaderId = Singleton<UnitListDataV2>.Instance.CurrentPartyData.GetleaderId(Singleton<UnitListDataV2>.Instance.CurrentPartyData.leaderIndex);
		if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit01_id == this.changedata.id)
		{
			Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(1, 0L);
		}
		else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit02_id == this.changedata.id)
		{
			Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(2, 0L);
		}
		else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit03_id == this.changedata.id)
		{
			Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(3, 0L);
		}
		else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit04_id == this.changedata.id)
		{
			Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(4, 0L);
		}
		Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(Singleton<UnitListDataV2>.Instance.FormationIndex, this.changedata.id);
		// If the moved unit was the leader, its id is passed on to SetleaderIndex.
		if (leaderId == this.changedata.id)
		{
			Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetleaderIndex(this.changedata.id);
		}
	}

	/// <summary>
	/// Starts the coroutine by its name string, so renaming ChangeUnitCoroutine would break this
	/// call.
	/// </summary>
	public void ChangeUnit()
	{
		base.StartCoroutine("ChangeUnitCoroutine");
	}

	private IEnumerator ChangeUnitCoroutine()
	{
		// This must run before ChangeUnit_ID, because it records the candidate's old slot in
		// UnitPartyNum while the party still has its old layout.
		bool Flag = this.ChangeUnitInParty();
		this.ChangeUnit_ID();
		// If the candidate was already in the party, its old slot now gets the displaced unit. For
		// example, with current unit A in slot 2 and candidate B in slot 4, ChangeUnit_ID puts B
		// in slot 2 and this line puts A in slot 4.
		if (Flag)
		{
			Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(this.UnitPartyNum, Singleton<UnitListDataV2>.Instance.CurrentUnitData.id);
		}
		Singleton<GameSceneManager>.Instance.SetHeaderName(Singleton<UnitListControllerV2>.Instance.prevName);
		// Removes the last two back-button events, the top one being the handler that SetChange
		// registered.
		Singleton<BackButtonManager>.Instance.DeleteLastEvent();
		Singleton<BackButtonManager>.Instance.DeleteLastEvent();
		UnitListControllerV2.Response back = new UnitListControllerV2.Response(this.request);
		back.priv = Singleton<UnitListDataV2>.Instance.CurrentUnitData;
		back.change = this.changedata;
		// The back button stays disabled until the close animation sets PopupFlag to false.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		PopupObjects pObjs = base.GetComponent<PopupObjects>();
		pObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		});
		// The callback runs 0.2 seconds after the close animation starts, not when it ends.
		yield return new WaitForSeconds(0.2f);
		if (this.request.ChangeCallback != null)
		{
			this.request.ChangeCallback(back);
		}
		yield break;
	}

	/// <summary>
	/// Finds the slot that holds the current unit, checking 1 to 4 and stopping at the first match,
	/// and puts changedata there. If no slot matches, nothing changes.
	/// </summary>
	private void ChangeUnit_ID()
	{
		if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit01_id == Singleton<UnitListDataV2>.Instance.CurrentUnitData.id)
		{
			Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(1, this.changedata.id);
		}
		else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit02_id == Singleton<UnitListDataV2>.Instance.CurrentUnitData.id)
		{
			Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(2, this.changedata.id);
		}
		else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit03_id == Singleton<UnitListDataV2>.Instance.CurrentUnitData.id)
		{
			Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(3, this.changedata.id);
		}
		else if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit04_id == Singleton<UnitListDataV2>.Instance.CurrentUnitData.id)
		{
			Singleton<UnitListDataV2>.Instance.CurrentPartyData.SetUnitID(4, this.changedata.id);
		}
	}

	/// <summary>
	/// Returns whether changedata is already in slots 1 to 4, and on a match stores that slot in
	/// UnitPartyNum. On false, UnitPartyNum keeps its previous value.
	/// </summary>
	private bool ChangeUnitInParty()
	{
		if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit01_id == this.changedata.id)
		{
			this.UnitPartyNum = 1;
			return true;
		}
		if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit02_id == this.changedata.id)
		{
			this.UnitPartyNum = 2;
			return true;
		}
		if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit03_id == this.changedata.id)
		{
			this.UnitPartyNum = 3;
			return true;
		}
		if (Singleton<UnitListDataV2>.Instance.CurrentPartyData.unit04_id == this.changedata.id)
		{
			this.UnitPartyNum = 4;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Closes without changing the party. After the close animation, it removes the top back event,
	/// re-enables the back button and destroys the popup.
	/// </summary>
	public void Cancel()
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		PopupObjects pObjs = base.GetComponent<PopupObjects>();
		pObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
		{
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			MonoBehaviourCustom.Destroy(base.gameObject);
		});
	}
}
