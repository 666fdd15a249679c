/*
 * Keeps the party view panels, the party number toggles and the party name field. Num is the index
 * of the party on show, -1 until SetParty(int, ...) sets it, and partyData is that party's data.
 * The name field commits non-empty text to partyData and restores the last accepted name when it
 * is cleared. The player-unit change button is enabled only when the party has at most two empty
 * slots.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using UnityEngine.UI;

public class UnitPartyController : MonoBehaviourCustom {
    public PartyView[] PartyObj;
    public Toggle[] Partynum;
    public Text PartyNameNum;
    public InputField PartyName;
    PartyData partyData;
    string Name;
    public Button PlayerUnitChange, PlayerUnitCancel;

    private void Awake() {
        PartyName.OnEndEditAsObservable().Subscribe(_ => { InputSetPartyName(); });
    }

    private void OnEnable() {
        PlayerUnitChange.interactable = partyData.EmptyCount() <= 2;
    }

    int PartyCount = 5;
    int Num = -1;

    public void Init() {
        foreach (var obj in PartyObj) {
            obj.gameObject.SetActive(false);
        }
    }

    public void SetParty(List<PartyData> Partydata, Dictionary<long, UserUnitData> Unitdata) {
        // Fills the first PartyCount (5) views, so both PartyObj and Partydata need at least five
        // entries.
        for (int i = 0; i < PartyCount; ++i) {
            PartyObj[i].Set(Partydata[i], Unitdata);

        }
    }
    
    public void SetParty(int partyIndex, PartyData partyData, Dictionary<long, UserUnitData> unitData) {
        // The view is activated only when the party index differs from the one on show.
        if (partyIndex != Num) {
            PartyObj[partyIndex].gameObject.SetActive(true);
        }

        Num = partyIndex;
        this.partyData = partyData;
        PartyObj[partyIndex].Set(partyData, unitData);

        PlayerUnitChange.interactable = partyData.EmptyCount() <= 2;
    }
    public void UpdataParty() {
        PartyObj[Num].UpdateParty();
    }

    public void SetPartyName(int num) {

        int numr = num + 1;
        // The label is 1-based: index 2 shows "PARTY3".
        PartyNameNum.text = "PARTY" + numr ;
        // Num must already be a valid index, set by SetParty, before the toggles are switched.
        Partynum[Num].isOn = false;
        Num = num;
        Partynum[Num].isOn = true;
        PartyName.text = partyData.partyName;
        Name = PartyName.text;
    }

    public void SetPartyName() {
        PartyNameNum.text = "PARTY" + (Num + 1).ToString();
        Partynum[Num].isOn = true;
        PartyName.text = partyData.partyName;
        Name = PartyName.text;
    }

    public void InputSetPartyName() {
        if (PartyName.text.Length == 0) {
            // An empty name is not accepted; the field goes back to the last accepted name kept in
            // Name.
            PartyName.text = Name;
            return;
        }
        else {
            Name = PartyName.text;
            partyData.SetPartyName(PartyName.text);
        }
    }

    
    public void SetLastSibling() {
        // Moving both parents to the end of their sibling lists draws them over the other
        // siblings.
        PartyNameNum.transform.parent.SetAsLastSibling();
        PartyName.transform.parent.SetAsLastSibling();
    }
    public void Move(float[] lenge,int num) {
        PartyObj[num].PanelMove(lenge);
    }

    public void Stop(int num) {
        PartyObj[num].Stop(partyData);
    }

    public void SetLeader(int num) {
        PartyObj[num].SetLeadericon(partyData);
    }
}
