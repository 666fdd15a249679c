/*
 * Shows a unit's currently equipped accessory beside a candidate accessory. Set reads the old
 * accessory id from the chosen slot of the unit and looks up both accessories in the user
 * accessory data. It then creates one detail prefab under AcceDetail01 for the current accessory
 * and one under AcceDetail02 for the candidate, each shown active and in upgrade mode.
 */
using UnityEngine;
using UniRx;

public class AccessoryEquipPopV2 : MonoBehaviourCustom
{
    public GameObject AcceDetail01;
    public GameObject AcceDetail02;
    public GameObject AccessoryDetailPrefab;

    void Start()
    {
    }

    void Update()
    {

    }

    public void Set(long Unit_id, long useraccessory_id, int slotType)
    {
        long old_acce_id = 0;
        // Only slotType 2 reads the second slot; 1 and any other value, such as 0, read
        // accessories_id.
        switch (slotType)
        {
            case 1:
                old_acce_id = Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id;
                break;
            case 2:
                old_acce_id = Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2;
                break;
            default:
                old_acce_id = Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id;
                break;
        }
        UserAccessoryData Data;
        Data = Singleton<GameDataManager>.Instance.userAccessoryData.Data[old_acce_id];



        GameObject detailObj;
        detailObj = GameObject.Instantiate(AccessoryDetailPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // Parenting first makes the following localPosition and localScale relative to
        // AcceDetail01.
        detailObj.transform.parent = AcceDetail01.transform;
        detailObj.transform.localPosition = Vector3.zero;
        detailObj.transform.localScale = Vector3.one;
        // The names "01" and "02" tell the current and candidate detail objects apart in the
        // hierarchy.
        detailObj.name = "01";
        var script = detailObj.GetComponent<AccessoryDetailControllerV2>();
        script.Set(Data,0,0,false);
        script.AccessoryActiveObj.SetActive(true);
        script.UpGradeMode();

        detailObj = GameObject.Instantiate(AccessoryDetailPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        // The same Data variable is reused, now holding the candidate accessory.
        Data = Singleton<GameDataManager>.Instance.userAccessoryData.Data[useraccessory_id];

        script = detailObj.GetComponent<AccessoryDetailControllerV2>();
        script.Set(Data,0,0, false);
        script.AccessoryActiveObj.SetActive(true);
        script.UpGradeMode();

        // This copy is configured before it is parented, but position and scale are still reset
        // after parenting so they are local to AcceDetail02.
        detailObj.transform.parent = AcceDetail02.transform;
        detailObj.transform.localPosition = Vector3.zero;
        detailObj.transform.localScale = Vector3.one;
        detailObj.name = "02";

    }

}
