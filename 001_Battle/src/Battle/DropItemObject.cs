/*
 * Holds the data and child objects for one dropped item on the battle result screen and wires up
 * its taps. SetSkip and EnableSkip act on a LimitingDistanceClick on the same object and do
 * nothing if there is none. SetDetailPopBtn opens a detail popup chosen by MyAssetType. It opens
 * only after the mission item controller has finished all production, and while that controller is
 * neither ended nor sliding.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Video;

namespace Battle {
public class DropItemObject : MonoBehaviour {
    // GameObject
    public GameObject DropItem;
    public GameObject DropItemRoot;
    public GameObject Engram;
    public GameObject BonusNum_2;
    public GameObject BonusNum_4;
    public GameObject BonusNum_5;
    public GameObject BonusNum_10;
    public GameObject Tear;
    public Text TearText;

    // int
    public int MyAssetType;
    public int MyAssetID;
    public int MyAssetCount;
    public int MyAddAssetType;
    public int MyAddAssetID;
    public int MyAddAssetCount;
    public int MyItemFactor;
    public int MyRoomMasterFactor;
    public Button DetailPopupBtn;
    public BattleResultMissionItemController controller;
    public BattleResultDataController.BonusType MyBonusType;
    public GameObject BonusEffDecision;

    public void SetSkip(UnityAction action){
        if (!gameObject.GetComponent<LimitingDistanceClick>()){
            return;
        }
        LimitingDistanceClick tmp = gameObject.GetComponent<LimitingDistanceClick>();
        // Turning the component off and on ends any earlier SetSkip subscription, because
        // TakeUntilDisable completes on disable. This leaves only the newest action attached.
        tmp.enabled = false;
        tmp.enabled = true;
        // First() makes the action fire on one click only. The subscription also ends if the
        // component is disabled first.
        tmp.OnClick.AsObservable().First().TakeUntilDisable(tmp).Subscribe(_ => {
            action();
        }).AddTo(tmp);
    }

    /// <summary>
    /// Performs the same off and on toggle without subscribing again, which drops any pending skip
    /// action.
    /// </summary>
    public void EnableSkip(){
        if (!gameObject.GetComponent<LimitingDistanceClick>()){
            return;
        }
        LimitingDistanceClick tmp = gameObject.GetComponent<LimitingDistanceClick>();
        tmp.enabled = false;
        tmp.enabled = true;
    }


    public void SetDetailPopBtn(){
        // Only asset types 3, 4, 9, 12 and 16 get a detail popup. For any other type the Button
        // component is turned off, so taps do nothing.
        if(MyAssetType == 3 || MyAssetType == 4 || MyAssetType == 9 || MyAssetType == 12 || MyAssetType == 16){
            DetailPopupBtn.OnClickAsObservable().Where(x => controller.isAllProductionEnd && !controller.IsEnd && !controller.isSlide && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                switch(MyAssetType){
                case 3:
                    Singleton<BattleResultObject>.Instance.RunePopup.OpenRunePopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform, MyAssetID);
                    break;

                case 4:
                    Singleton<BattleResultObject>.Instance.AccePopup.OpenAccePop(Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform, MyAssetID);
                    break;

                case 9:
                    // Type 9 opens the shared event item popup without passing MyAssetID.
                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleResultObject>.Instance.EventItemPopup, Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform);
                    break;

                case 12:
                    SetWeaponDetail(MyAssetID);
                    break;

                case 16:
                    GameObject t = GameObject.Instantiate(Singleton<BattleResultObject>.Instance.AwakeItemPopup);
                    t.transform.SetParent(Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(t, Vector3.one);
                    t.GetComponent<AwakeItemPopup>().SetData(MyAssetID);
                    break;
                }
            }).AddTo(this);
        } else {
            DetailPopupBtn.enabled = false;
        }
    }


    /// <summary>
    /// Unlike the other popups, the weapon detail is parented to ResultBase's parent rather than to
    /// the result popup canvas. Its data is looked up in WeaponMasterData using the id as a string
    /// key.
    /// </summary>
    private void SetWeaponDetail(int id){
        var weaponObj = GameObject.Instantiate(Singleton<BattleResultObject>.Instance.WeaponDetail);
        weaponObj.transform.SetParent(Singleton<BattleResultObject>.Instance.ResultBase.transform.parent);
        Singleton<GameUIManager>.Instance.InitRectTransform(weaponObj, Vector3.one);
        var ctrl = weaponObj.GetComponent<WeaponDetailPopupController>();
        ctrl.InitResultWeapon(CacheManager.WeaponMasterData[id.ToString()]);
    }
}
} // namespace Battle
