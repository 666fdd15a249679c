/*
 * Fills an equip comparison popup with two detail panels. The accessory the unit wears in the
 * chosen slot goes under AcceDetail01, and the candidate accessory goes under AcceDetail02. Both
 * panels are created from AccessoryDetailPrefab and switched to display-only mode.
 */
using UnityEngine;

public class AccessoryEquipPop : MonoBehaviourCustom {
    public GameObject AcceDetail01;
    public GameObject AcceDetail02;
    public GameObject AccessoryDetailPrefab;

    private void Start() {
    }

    private void Update() {
    }

    /// <summary>
    /// slotType 2 reads the unit's second accessory slot, while 1 and any other value read the
    /// first. The unit id and both accessory ids are indexed directly, so they must exist in the
    /// cached user data.
    /// </summary>
    public void Set(long Unit_id, long useraccessory_id, int slotType) {
        long _accessoryid;
        switch (slotType) {
            case 1:
                _accessoryid = GameDataManager.Instance.userUnitData.Data[Unit_id].accessories_id;
                break;
            case 2:
                _accessoryid = GameDataManager.Instance.userUnitData.Data[Unit_id].accessories_id_2;
                break;
            default:
                _accessoryid = GameDataManager.Instance.userUnitData.Data[Unit_id].accessories_id;
                break;
        }
        UserAccessoryData accessory = GameDataManager.Instance.userAccessoryData.Data[_accessoryid];
        GameObject gameObject = (GameObject)Instantiate(AccessoryDetailPrefab, Vector3.zero, Quaternion.identity);
        gameObject.transform.SetParent(AcceDetail01.transform);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;
        gameObject.name = "01";
        AccessoryDetailController detail = gameObject.GetComponent<AccessoryDetailController>();
        detail.Set(accessory, 0L);
        // Activated again after Set, because an id of 0 would make Set hide it through SetNull.
        detail.AccessoryActiveObj.SetActive(true);
        detail.UpGradeMode();
        gameObject = (GameObject)Instantiate(AccessoryDetailPrefab, Vector3.zero, Quaternion.identity);
        accessory = GameDataManager.Instance.userAccessoryData.Data[useraccessory_id];
        detail = gameObject.GetComponent<AccessoryDetailController>();
        detail.Set(accessory, 0L);
        detail.AccessoryActiveObj.SetActive(true);
        detail.UpGradeMode();
        gameObject.transform.SetParent(AcceDetail02.transform);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;
        gameObject.name = "02";
    }
}
