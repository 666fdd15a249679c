/*
 * Drives the weapon sort buttons. Start wires the dram sort button to open a
 * WeaponDramRollController popup on the canvas and reload DataList. It wires the sort button to
 * OnClick, which fetches fresh sort data and passes it with wsType to WeaponSortProcess.
 * UnitWeapon reports whether a weapon is the first main or sub weapon of any entry in uniWeapon.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;
using UniRx;

//工房-一覧画面-ソートボタンに付随
public class WeaponSortController : MonoBehaviour
{

    private List<WeaponSortData> DataList = new List<WeaponSortData>();
    private List<UserUnitData> uniWeapon = new List<UserUnitData>();

    private int nowPage = 1;
    private const int pageMaxNum = 20;
    private List<List<WeaponSort.Result>> pageList = new List<List<WeaponSort.Result>>();
    private List<WeaponSort.Result> nowPageList = new List<WeaponSort.Result>();


    public Button sortButton;
    public GameObject weaponSortPre;

    public WeaponSortType wsType;

    public Button weaponDramSortButton;

    public Button weaponRefineSortButton;

    private Dictionary<WeaponJob, bool> jobSortDic;

    public long Unit_id;

    private bool SaleFlag;
    private List<WeaponSort.Result> sortList;
    private int maxPage;

    public Text NowPageText;

    public Text MaxPageText;
    public Button NextButton;
    public Button PrevButton;

    private List<UserAccessoryData> weaponComp = new List<UserAccessoryData>();

    void Start()
    {
        weaponDramSortButton.OnClickAsObservable().Subscribe(_ =>
        {
            GameObject dramRoll = Instantiate(weaponSortPre);
            dramRoll.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(dramRoll, Vector3.one);
            var com = dramRoll.GetComponent<WeaponDramRollController>();
            com.Init();
            // DataList is replaced with a new list copied from GetWeaponSortData after the popup
            // is initialised.
            DataList = new List<WeaponSortData>(WeaponSort.GetWeaponSortData());
        }).AddTo(weaponDramSortButton);

        // Clicks are ignored during multi-touch or while Escape is held.
        sortButton.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => OnClick()).AddTo(sortButton);
    }

    public bool UnitWeapon(WeaponSortData data)
    {
        long _id = data.uwData.id;

        foreach (var uniData in uniWeapon)
        {
            // Only index 0 of each id array is compared, so every entry needs at least one main
            // and one sub id or indexing throws.
            if (_id == uniData.main_weapon_ids[0])
            {
                return true;
            }
            if (_id == uniData.sub_weapon_ids[0])
            {
                return true;
            }
        }

        return false;
    }

    private void SortUpdate(List<WeaponSort.Result> sortResult, int page = 1)
    {

     }

    void Update()
    {
    }

    public void OnClick()
    {
        var res = new List<WeaponSortData>();

        // This replaces the empty list created on the previous line; each click works on freshly
        // fetched data.
        res = WeaponSort.GetWeaponSortData();

        WeaponSort.WeaponSortProcess(wsType, res);

        foreach (var data in res)
        {
        }
    }

    static int ComparePair(UserWeaponData x, UserWeaponData y)
    {

        // Orders weapons by ascending id; for example, ids 3 and 7 give -1, so 3 comes first.
        return x.id.CompareTo(y.id);
    }

}
