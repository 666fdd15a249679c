/*
 * Shows a confirmation popup before a weapon is equipped on a unit and sends the equip request
 * when confirmed. Init fills the icons and name from the unit's post-change data, then wires three
 * exits: the equip button, the cancel button and the back button. Each exit hands
 * WaitBooleanEndEvent the "PopupFlag" flag and a callback that destroys this object. The button
 * paths first remove the back-button event, and only the equip path calls the network and the
 * three optional callbacks.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class WeaponEquipAlertController : MonoBehaviour {

    /// <summary>
    /// ユニットアイコン
    /// </summary>
    public RawImage UnitIcon;
    /// <summary>
    /// ユニット適性クラス
    /// </summary>
    public RawImage JobIcon;
    /// <summary>
    /// ユニット名テキスト
    /// </summary>
    public Text UnitNameText;
    /// <summary>
    /// 装着ボタン
    /// </summary>
    public Button EquipBtn;
    /// <summary>
    /// キャンセルボタン
    /// </summary>
    public Button CancelBtn;
    /// <summary>
    /// ポップアップ
    /// </summary>
    public PopupObjects popUpObjects;

    /// <summary>
    /// アイコンなどの初期化
    /// </summary>
    /// <param name="muuData">対象ユニット</param>
    /// <param name="uuData">装着ユニットの変化後情報</param>
    /// <param name="uwData">装着武器</param>
    /// <param name="now_slot">装着位置</param>
	public void Init(UserUnitData muuData, UserUnitData uuData, UserWeaponData uwData, EquipWeaponType now_slot, System.Action multi_action, System.Action equip_action, System.Action end_action)
    {
        // The icon, job icon and name come from uuData, while the equip request uses muuData's id.
        UnitAssetPath unitAssetPath = new UnitAssetPath(uuData.unitDM.id, uuData.skin_id);
        UIAssetLoadController unitAssetLoadController = UnitIcon.GetComponent<UIAssetLoadController>();
        unitAssetLoadController.Load(GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(unitAssetPath), false, true);

        UIAssetLoadController jobIconAssetLoadController = JobIcon.GetComponent<UIAssetLoadController>();
        jobIconAssetLoadController.Load("Image/icon/job_mini/jo" + uuData.unitDM.job_id.Complete(4) + "_mini_tex", false, true);

        UnitNameText.text = uuData.unitDM.name;

        EquipBtn.OnClickAsObservable()
            .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Subscribe(_ =>
        {
            // Removes the back-button event that Init registers at the end, since this popup is
            // about to close.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            Dictionary<string, string> queryParams = new Dictionary<string, string>();
            queryParams.Add("user_unit_id", muuData.id.ToString());
            queryParams.Add("uwid", uwData.id.ToString());
            // The slot is sent as the integer value of the EquipWeaponType.
            queryParams.Add("slot", ((int)now_slot).ToString());

            // The callbacks and the close run only in the completion action given to EquipWeapon,
            // not right after the tap.
            StartCoroutine(Singleton<WeaponNetworkController>.Instance.EquipWeapon(queryParams, () =>
            {
				// The three callbacks run in a fixed order: multi, equip, then end. Any of them
				// may be null and is then skipped.
				if(multi_action != null) {
					multi_action();
				}

 
				if(equip_action != null){
					equip_action();
				}

				if(end_action != null){
                    end_action();
				}

              
                this.popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(this.gameObject);
                });
            }));
        }).AddTo(this);

        CancelBtn.OnClickAsObservable()
            .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
            Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            
            //ポップアップ閉じる
            this.popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(this.gameObject);
            });
        }).AddTo(this);

        // The back-button path closes the popup without calling DeleteLastEvent itself.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            this.popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(this.gameObject);
            });
        });
    }
}
