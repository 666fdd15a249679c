/*
 * Builds a confirmation popup for selling a set of weapons. It shows an alert when the controller
 * reports one, then the controller's total crystal count, then one weapon icon per id in SellList.
 * The positive button sends the ids to SellWeapon, runs the caller's action and destroys the popup
 * after the close animation. The negative button and the back button only close the popup. A local
 * flag lets the sell request start once per popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;


public class WeaponSellPopupController : MonoBehaviour
{

    public GameObject WeaponIconObj;

    public GameObject AlertObj;
    public Text AlertText;

    public GameObject[] Content;

    public Text TotalSoulCrystalNumText;

    public PopupObjects popUpObjects;

    public void Init(WeaponSellController controller, UnityAction action)
    {

        
        if (controller.IsAlert())
        {
            AlertObj.SetActive(true);
            // The alert text uses the rarity name looked up by the server config's
            // WeaponSellAlertRarity value.
            AlertText.text = "※" + CacheManager.WeaponRarityMasterData[Singleton<Config>.Instance.serverConfig.WeaponSellAlertRarity.ToString()].name.ToString() + "以上または、一度でも覚醒した武器が混ざっています。";
        }
        else
        {
            AlertObj.SetActive(false);
        }


        TotalSoulCrystalNumText.text = controller.TotalSoulCrystalNum().ToString();

        var count = 0;
        // Icon n goes into Content[n], so SellList must not hold more ids than Content has slots,
        // or indexing throws.
        foreach (var id in controller.SellList)
        {
            var item = GameObject.Instantiate(WeaponIconObj);
            item.transform.SetParent(Content[count].transform);

            Singleton<GameUIManager>.Instance.InitRectTransform(item, Vector3.one);

            WeaponIconController wiController = item.GetComponent<WeaponIconController>();
            wiController.SetAll(CacheManager.WeaponMasterData[Singleton<GameDataManager>.Instance.userWeaponData.GetData(id).weapon_id.ToString()], Singleton<GameDataManager>.Instance.userWeaponData.GetData(id), true, true, true);
            wiController.UpdateColor();

            count++;
        }

           

        //ポジティブボタンで売る
        var selling = false;
        // The selling flag is set before the request and never reset, so later presses are
        // filtered out. Multi-touch and a held Escape key are also ignored.
        popUpObjects.positiveBtn.OnClickAsObservable().Where(x =>!selling && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
        {
            selling = true;
            // This drops the back-button event registered at the end of Init, so the back button
            // cannot also close the popup while the sale runs.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            Dictionary<string, string> idList = new Dictionary<string, string>();

            int  uwidIndex = 0;
            foreach (var id in controller.SellList)
            {
                // Form keys follow SellList order; for example, ids 15 and 22 become uwids[0]=15
                // and uwids[1]=22.
                idList.Add(("uwids[" + uwidIndex.ToString() + "]"), id.ToString());
                uwidIndex++;
            }

            StartCoroutine(Singleton<WeaponNetworkController>.Instance.SellWeapon(idList, () =>
            {
                // The caller's action runs before the close animation is awaited; a null action is
                // skipped.
                if (action != null) { action(); }
                
                popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(gameObject);
                });
            }));

        }).AddTo(this);

        //ネガティブボタンでコントローラー、オブジェクトを消す
        popUpObjects.negativeBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            //クローズアニメーション後の処理
            popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(gameObject);
            }
            );

        }).AddTo(this);

        //バックボタン入力時処理
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () =>
            {
                // The back button closes the popup the same way as the negative button, without
                // selling or calling action.
                popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(gameObject);
                });
            });
    }

}
