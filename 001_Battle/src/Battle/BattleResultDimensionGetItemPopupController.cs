/*
 * Shows the items granted by a dimension reward and closes by OK or by the back button. Init picks
 * the title from type: 1 for mission clear, 2 for quest clear, and any other value leaves the text
 * unchanged. It then adds one icon row for each item and registers both close paths.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Battle
{
    public class BattleResultDimensionGetItemPopupController: MonoBehaviourCustom
    {
        public GameObject Content;
        public GameObject GetItemBase;
        public Button OKBtn;
        public PopupObjects popupObjects;
        public Text TitleText;
        public void Init(int type, List<DimensionGetItemData> list, UnityAction action, UnityAction endAction){
            switch(type){
                case 1:
                    TitleText.text = "ミッションクリア報酬獲得アイテム";
                    break;
                case 2:
                    TitleText.text = "クエストクリア報酬獲得アイテム";
                    break;
            }
            for(int i = 0; i < list.Count; i++){
                GameObject obj = Instantiate(GetItemBase);
                obj.transform.SetParent(Content.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                obj.GetComponent<BattleResultGetItemIconController>().Init(list[i]);
            }
            // OK turns itself off so a second tap cannot start another close. Both paths wait for
            // the close animation's PopupFlag to become false. Then they call action and endAction
            // in that order, destroy the popup and enable the back button again.
            OKBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                OKBtn.interactable = false;
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                popupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
                    action();
                    endAction();
                    Destroy(this.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);
            // Unlike the OK path, this path does not call DeleteLastEvent before closing.
            Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    popupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
                    action();
                    endAction();
                    Destroy(this.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }
    }
}
