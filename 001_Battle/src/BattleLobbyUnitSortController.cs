/*
 * Runs the unit list's sort panel: it wires the job and sort-mode buttons, remembers the selected
 * mode and a bit mask of prioritized jobs, and builds sorted unit lists. SortUserUnit clones the
 * party and units and moves units of prioritized jobs into a first group. It sorts that group and
 * the rest separately with DataSort, then joins them. Active shows the panel and registers a
 * back-button handler, NoActive closes it and removes the handler, and InitNoActive only hides it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleLobbyUnitSortController : MonoBehaviourCustom
{
    public enum SortType
    {
        PARTY, RANK, LEVEL, HP, ATK, AGL, GET
    }

    public GameObject[] jobButton;
    public BattleLobbyUnitSortButton PARTY;
    public BattleLobbyUnitSortButton RANK;
    public BattleLobbyUnitSortButton LEVEL;
    public BattleLobbyUnitSortButton HP;
    public BattleLobbyUnitSortButton ATK;
    public BattleLobbyUnitSortButton AGL;
    public BattleLobbyUnitSortButton GET;
    public BattleLobbyUnitListController controller;
    public Color ONcolor;
    public Color OFFcolor;

    PartyData partydata;
    bool Flag;
    /// <summary>
    /// Bit i set means units with job_id i + 1 are listed ahead of the others.
    /// </summary>
    int PriorityJobFlag;
    SortType SortFlag;


    void Start()
    {
        PriorityJobFlag = 0;
        // Bitwise NOT of zero sets every bit, so at start every job button's job counts as
        // prioritized.
        PriorityJobFlag = ~PriorityJobFlag;
        SortFlag = SortType.PARTY;

        InitJobButton();
        InitSortButton();
    }

    void InitJobButton()
    {
        int i = 0;
        foreach (var t in jobButton)
        {
            var unit = t.GetComponent<BattleLobbyUnitJobButton>();
            // JobId is the array position, matching the bit index that SortUserUnit tests.
            unit.JobId = i;
            unit.Controller = this;
            unit.Init();
            i++;
        }
    }

    void InitSortButton()
    {
        PARTY.type = BattleLobbyUnitSortController.SortType.PARTY;
        PARTY.Init();

        RANK.type = BattleLobbyUnitSortController.SortType.RANK;
        RANK.Init();

        LEVEL.type = BattleLobbyUnitSortController.SortType.LEVEL;
        LEVEL.Init();

        HP.type = BattleLobbyUnitSortController.SortType.HP;
        HP.Init();

        ATK.type = BattleLobbyUnitSortController.SortType.ATK;
        ATK.Init();

        AGL.type = BattleLobbyUnitSortController.SortType.AGL;
        AGL.Init();

        GET.type = BattleLobbyUnitSortController.SortType.GET;
        GET.Init();


        // Selects PARTY as the starting mode; On also calls SetSortType, which turns every other
        // button Off.
        PARTY.On();
    }

    public void SetPriortyJobFlag(int num, string name)
    {
        // XOR toggles one job's bit; e.g. num 2 flips the bit worth 4, moving job_id 3 units
        // between the prioritized and remaining groups.
        PriorityJobFlag = PriorityJobFlag ^ (1 << num);
    }

    public void SetSortType(SortType type)
    {
        // The selected button has already painted itself as on, so only the others are reset here.
        SortFlag = type;
        if(SortFlag != SortType.PARTY)
        {
            PARTY.Off();
        }

        if (SortFlag != SortType.RANK)
        {
            RANK.Off();
        }

        if (SortFlag != SortType.LEVEL)
        {
            LEVEL.Off();
        }

        if (SortFlag != SortType.HP)
        {
            HP.Off();
        }

        if (SortFlag != SortType.ATK)
        {
            ATK.Off();
        }

        if (SortFlag != SortType.AGL)
        {
            AGL.Off();
        }

        if (SortFlag != SortType.GET)
        {
            GET.Off();
        }
        
    }

    public List<UserUnitData> SortUserUnit(PartyData party, Dictionary<long, UserUnitData> UnitDic)
    {
        List<UserUnitData> data = new List<UserUnitData>();
        List<UserUnitData> retList = new List<UserUnitData>();
        // PartySort reads partydata, so it is set here before any DataSort call.
        partydata = party.Clone();
        var unitList = new List<UserUnitData>(UnitDic.Values);
        foreach(var item in unitList)
        {
            data.Add(item.Clone());
        }

        int i = 0;
        int len = jobButton.Length;
        while (i < len)
        {

            int flag = 1 << i;
            int checkflag = PriorityJobFlag & flag;
            
            // Matching units are moved rather than copied, since RemoveAll drops them from data
            // and no unit ends up in both groups.
            if (checkflag == flag)
            {
                retList.AddRange(data.FindAll(x => x.unitDM.job_id == i + 1));
                data.RemoveAll(x => x.unitDM.job_id == (i+1));
            }

            i++;
        }
        // Each group is sorted on its own, so prioritized units stay ahead whatever the mode.
        if(retList.Count != 0)
        {
            DataSort(retList);
        }
        if (data.Count != 0)
        {
            DataSort(data);
            retList.AddRange(data);
        }
        return retList;
    }

    /// <summary>
    /// Party members found by the four unit ids in partydata are pulled out, both parts are sorted
    /// by rarity and the members are reinserted at the front; ids that match no unit are skipped.
    /// </summary>
    void PartySort(List<UserUnitData> data)
    {
        List<UserUnitData> temp = new List<UserUnitData>();
        UserUnitData u;
        if ((u = data.Find(a => a.id == partydata.unit01_id)) != null)
        {
            temp.Add(u);
            data.Remove(u);
        }

        if((u = data.Find(a => a.id == partydata.unit02_id)) != null)
        {
            temp.Add(u);
            data.Remove(u);
        }

        if ((u = data.Find(a => a.id == partydata.unit03_id)) != null)
        {
            temp.Add(u);
            data.Remove(u);
        }

        if ((u = data.Find(a => a.id == partydata.unit04_id)) != null)
        {
            temp.Add(u);
            data.Remove(u);
        }
       
        temp.Sort((a, b) => BattleLobbyUnitSort.RarityUpper(a, b));
        data.Sort((a, b) => BattleLobbyUnitSort.RarityUpper(a, b));
        data.InsertRange(0, temp);
        
    }

    void DataSort(List<UserUnitData> data)
    {
        // Sorts in place; exactly one branch matches because SortFlag holds a single mode.
        if (SortFlag == SortType.PARTY)
            PartySort(data);
        
        if (SortFlag == SortType.RANK)
            data.Sort((a, b) => BattleLobbyUnitSort.RarityUpper(a, b));

        if (SortFlag == SortType.LEVEL)
            data.Sort((a, b) => BattleLobbyUnitSort.LevelUpper(a, b));
        
        if (SortFlag == SortType.HP)
            data.Sort((a, b) => BattleLobbyUnitSort.HpUpper(a, b));
        
        if (SortFlag == SortType.ATK)
            data.Sort((a, b) => BattleLobbyUnitSort.ATKUpper(a, b));
        
        if (SortFlag == SortType.AGL)
            data.Sort((a, b) => BattleLobbyUnitSort.AGLUpper(a, b));
        
        if (SortFlag == SortType.GET)
            data.Sort((a, b) => BattleLobbyUnitSort.GetUpper(a, b));
        
    }

    public void SetChangeFlag(bool flag) {
        //フラグの可変対応

        Flag = flag;
    }

    public void UnitSortButton()
    {
        // Passes the flag stored by SetChangeFlag to the list before closing the panel.
        controller.SetInitItem(Flag);
        NoActive();
    }

    public void Active()
    {
        gameObject.SetActive(true);
        // Reparented beside the footer while open; every close path moves it back under the list
        // controller.
        gameObject.transform.SetParent(FooderController.Instance.transform.parent);

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            this.gameObject.transform.SetParent(controller.transform);
            gameObject.SetActive(false);
            
        });
        
    }

    public void NoActive()
    {
        // Drops the handler that Active registered, so the back button doesn't fire it again.
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
        gameObject.transform.SetParent(controller.transform);
        gameObject.SetActive(false);
    }

    public void InitNoActive()
    {
        // Hides the panel without touching BackButtonManager, for when Active has not registered a
        // handler.
        gameObject.transform.SetParent(controller.transform);
        gameObject.SetActive(false);
    }
}
