/*
 * Popup for swapping or removing units in a four-slot party. SetPriv must run first to record the
 * party, the unit in the chosen slot and that slot's index. SetChange then receives the candidate
 * and either fills an empty slot at once or shows both units for ChangeUnit to confirm. Results
 * return through request.ChangeCallback, and the popup registers and removes its own
 * BackButtonManager events.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class PartyChangePop : MonoBehaviourCustom
{
	[Serializable]
	public class ViewObject
	{
		public UnitStatusView view;
        public UIAssetLoadController iconLoader;
	}

	/// <summary>
	/// Priv shows the unit currently in the slot; Change shows the candidate replacing it.
	/// </summary>
	public ViewObject Priv;
    public ViewObject Change;

    private List<PartyData> PartyList;
    private PartyData Party;
    private UserUnitData privdata;
    private UserUnitData changedata;
    /// <summary>
    /// Slot number 1–4 where the candidate already sits, as found by ChangeUnitInParty; it keeps
    /// its old value when no slot matches.
    /// </summary>
    private int UnitPartyNum;
    /// <summary>
    /// Slot index from SetPriv; it is used only when an empty slot is filled.
    /// </summary>
    private int formationIndex;

    public UnitListController.Request request { private get; set; }

    public void SetPriv(int formationIndex, PartyData party, UserUnitData unit)
	{
		Party = party;

		privdata = unit;
		Priv.view.SetData(privdata);
        this.formationIndex = formationIndex;
    }

	public void SetChange(UserUnitData unit)
	{
        changedata = unit;

        // An empty slot whose candidate already sits elsewhere in the SetPriv party stops here,
        // with no change and no callback.
        if (privdata.id == 0 && ChangeUnitInParty())
        {
            return;
        }

        if (privdata.id == 0)
        {
            // For an empty slot, Party is replaced by the request's party under edit before the
            // candidate is written at formationIndex.
            Party = request.CurrentEditParty;
            setUnitIdToEmpty();

            UnitListController.Response res = new UnitListController.Response(request);
            res.priv = privdata;
            res.change = changedata;
            if (request.ChangeCallback != null)
            {
                request.ChangeCallback(res);
            }

            // Removes the last registered back-button event; this path shows no popup and
            // registers none of its own.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            return;
        }

        this.gameObject.SetActive(true);
        Action backCancel = ()=>
        {
            gameObject.SetActive(false);
        };
        // The back button now just hides this popup; ChangeUnit and Cancel remove this entry
        // again.
        Singleton<BackButtonManager>.Instance.SetEvent(this, backCancel);

        Change.view.SetData(changedata);

        Priv.view.UpdateUnitStatus();
        // The icon name zero-pads the unit id to four digits; for example, unit_id 12 loads
        // .../un0012_mini_tex.
        Priv.iconLoader.Load("/Image/illust/Icon_128/" + string.Format("un{0:D4}_mini_tex", privdata.unit_id), false, true);

        Change.view.UpdateUnitStatus();
        Change.iconLoader.Load("/Image/illust/Icon_128/" + string.Format("un{0:D4}_mini_tex", changedata.unit_id), false, true);
    }

	public void ChangeUnit()
	{
        // Must run before the swap, because after ChangeUnit_ID writes the candidate it would also
        // be found in the slot it just took.
        bool candidateInParty = ChangeUnitInParty ();

		ChangeUnit_ID ();
        if (candidateInParty)
        {
            // When the candidate came from another slot, the displaced unit moves there, so the
            // two trade places. For example, a candidate from slot 3 replacing slot 1 leaves the
            // old slot-1 unit in slot 3.
            Party.SetUnitID(UnitPartyNum, privdata.id);
        }

        // Removes the two most recent back-button events, the top one being the hide action
        // SetChange registered.
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();

        UnitListController.Response res = new UnitListController.Response(request);
        res.priv = privdata;
        res.change = changedata;
        if (request.ChangeCallback != null)
        {
            request.ChangeCallback(res);
        }

        this.gameObject.SetActive(false);
    }

	private void ChangeUnit_ID()
	{
        // Writes the candidate into the first slot, in order 1–4, that holds the previous unit's
        // id; if none matches, the party is unchanged.
        if (Party.unit01_id == privdata.id)
        {
            Party.SetUnitID(1, changedata.id);
        }
        else if (Party.unit02_id == privdata.id)
        {
            Party.SetUnitID(2, changedata.id);
        }
        else if (Party.unit03_id == privdata.id)
        {
            Party.SetUnitID(3, changedata.id);
        }
        else if (Party.unit04_id == privdata.id)
        {
            Party.SetUnitID(4, changedata.id);
        }
    }

    private void setUnitIdToEmpty()
    {
        Party.SetUnitID(formationIndex, changedata.id);
    }

	/// <summary>
	/// Reports whether the candidate already occupies a slot and records the first match, checked
	/// in order 1–4.
	/// </summary>
	private bool ChangeUnitInParty()
    {
        if (Party.unit01_id == changedata.id)
        {
            UnitPartyNum = 1;
			return true;
        }
        else if (Party.unit02_id == changedata.id)
		{
            UnitPartyNum = 2;
			return true;
        }
        else if (Party.unit03_id == changedata.id)
		{
            UnitPartyNum = 3;
			return true;
        }
        else if (Party.unit04_id == changedata.id)
		{
            UnitPartyNum = 4;
			return true;
        }
        return false;
	}

	public bool UnitRemove()
	{
		// The leader id is read before the slot is cleared, so the check below still recognises
		// the removed unit.
		long id = Party.GetleaderId(Party.leaderIndex);


		if (Party.unit01_id == privdata.id)
		{
			Party.SetUnitID(1, 0);
		}
		else if (Party.unit02_id == privdata.id)
		{
			Party.SetUnitID(2, 0);
		}
		else if (Party.unit03_id == privdata.id)
		{
			Party.SetUnitID(3, 0);
		}
		else if (Party.unit04_id == privdata.id)
		{
			Party.SetUnitID(4, 0);
		}

		// If the removed unit was the leader, the first remaining filled slot in order 1–4 passes
		// its unit id to SetleaderIndex; when every slot is empty the leader is left untouched.
		// The method returns true on every path.
		if (id == privdata.id)
        {
            if (Party.unit01_id != 0) Party.SetleaderIndex(Party.unit01_id);
            else if (Party.unit02_id != 0) Party.SetleaderIndex(Party.unit02_id);
            else if (Party.unit03_id != 0) Party.SetleaderIndex(Party.unit03_id);
            else if (Party.unit04_id != 0) Party.SetleaderIndex(Party.unit04_id);
		}
		return true;
	}

	public void Cancel()
	{
        this.gameObject.SetActive(false);
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
	}
	
	void Update(){

    }
}
