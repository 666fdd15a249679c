/*
 * Builds the popup where the player picks one quest-clear treasure and then claims it from the
 * server. Init plays a tap sound, stores the end callback, sets the title, shows the selection
 * hint only when there is a choice, and calls MakeList. MakeList fills one of two scroll views
 * with row controllers whose taps start GetItem, and may play a bonus effect over them. GetItem
 * sends a single claim request and parses the granted items. It then plays the open effect and
 * hands the items to the get-item popup, which runs EndAction and destroys this popup when closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace Battle
{
    public class BattleResultDimensionClearRewardPopupController: MonoBehaviourCustom
    {
        private const string getUrl = "api/guild/dimension/treasure/get";
        public GameObject Content;
        public GameObject ListObject;
        public Scrollbar scroll_bar;
        public GameObject SelectInfoObj;
        public PopupObjects popupObjects;
        private UnityAction EndAction;
        /// <summary>
        /// Set at the end of MakeList; until then GetItem returns at once.
        /// </summary>
        private bool IsInit;
        /// <summary>
        /// Set by the first GetItem and never cleared, so each popup sends at most one claim
        /// request and later taps are ignored.
        /// </summary>
        private bool IsGet;
        public GameObject ScrollView;
        public GameObject ScrollView_Over7;
        public GameObject Content_Over7;
        public Scrollbar Scroll_Bar;
        public void Init(UnityAction action){
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            EndAction = action;
            popupObjects.titleText.text = "クエストクリア報酬選択";
            // The hint is shown only for two or more treasures; with zero or one it is hidden.
            if(Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasures.Count > 1){
                SelectInfoObj.SetActive(true);
            }else{
                SelectInfoObj.SetActive(false);
            }
            MakeList(action);
        }

        public void MakeList(UnityAction action){
            // GetComponentsInChildren also returns Content's own transform, which is why the name
            // check below is needed. Every other descendant is destroyed.
            Transform[] child = Content.GetComponentsInChildren<Transform>();
            foreach (Transform childs in child)
            {
                //Contentは破壊しない
                if (childs.name == "Content")
                {
                    continue;
                }
                Destroy(childs.gameObject);
            }
            // Fewer than seven treasures go into the default ScrollView under Content; seven or
            // more hide it and use ScrollView_Over7 with Content_Over7. For example, 6 rows land
            // in Content and 7 rows land in Content_Over7.
            if(Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasures.Count < 7){
                for(int i = 0; i < Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasures.Count; i++){
                    GameObject obj = Instantiate(ListObject);
                    obj.transform.SetParent(Content.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                    // Every row gets the same treasure_value, and its tap starts GetItem with that
                    // row's id and group.
                    obj.GetComponent<BattleResultDimensionClearRewardListObjectController>().Init(Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasures[i], Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasure_value, (int id, int group) => {
                    StartCoroutine(GetItem(id, group));
                });
                }
                // A flag value of 1 plays the bonus effect over the rows just created.
                if(Singleton<BattleResultDataController>.Instance.rewardEffectData.treasure_bonus_flag == 1){
                    StartCoroutine(BonusProduction());
                }
            }else{
                ScrollView.SetActive(false);
                ScrollView_Over7.SetActive(true);
                // The bar is reset here and again one frame later by ScrollBarZero, so any change
                // made while the new rows are added is undone.
                Scroll_Bar.value = 0;
                for(int i = 0; i < Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasures.Count; i++){

                    GameObject obj = Instantiate(ListObject);
                    obj.transform.SetParent(Content_Over7.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                    obj.GetComponent<BattleResultDimensionClearRewardListObjectController>().Init(Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasures[i], Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasure_value, (int id, int group) => {
                        StartCoroutine(GetItem(id, group));
                });
                }
                StartCoroutine("ScrollBarZero");
                if(Singleton<BattleResultDataController>.Instance.rewardEffectData.treasure_bonus_flag == 1){
                    StartCoroutine(BonusProductionOver7());
                }
            }
            IsInit = true;
        }

        /// <summary>
        /// Waits one frame, then puts the over-seven scrollbar back to 0.
        /// </summary>
        private IEnumerator ScrollBarZero(){
            yield return 0;
            Scroll_Bar.value = 0;
        }

        /// <summary>
        /// Waits half a second, plays the bonus sound and shows the bonus popup with the server's
        /// message. It triggers each row's bonus animation and raises each row's count to
        /// treasure_value plus treasure_bonus_value (3 + 2 shows ×5). The popup is removed one
        /// second later, while the raised counts stay.
        /// </summary>
        public IEnumerator BonusProduction(){
            yield return new WaitForSeconds(0.5f);
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RewardRoomMaster);
            GameObject bonus = Instantiate(Singleton<BattleResultObject>.Instance.LaboDimensionRewardBonusPopup);
            bonus.GetComponent<BonusPopupObject>().Text.text = Singleton<BattleResultDataController>.Instance.rewardEffectData.treasure_bonus_message;
            BattleResultDimensionClearRewardListObjectController[] child = Content.GetComponentsInChildren<BattleResultDimensionClearRewardListObjectController>();
            foreach(BattleResultDimensionClearRewardListObjectController childs in child){
                childs.BonusAnimator.SetTrigger("BonusFlag");
                childs.ValueText.text = "×" + (Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasure_value + Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasure_bonus_value);
            }
            yield return new WaitForSeconds(1f);
            Destroy(bonus);
        }
        /// <summary>
        /// Runs the same sequence as BonusProduction but reads its rows from Content_Over7.
        /// </summary>
        public IEnumerator BonusProductionOver7(){
            yield return new WaitForSeconds(0.5f);
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RewardRoomMaster);
            GameObject bonus = Instantiate(Singleton<BattleResultObject>.Instance.LaboDimensionRewardBonusPopup);
            bonus.GetComponent<BonusPopupObject>().Text.text = Singleton<BattleResultDataController>.Instance.rewardEffectData.treasure_bonus_message;
            BattleResultDimensionClearRewardListObjectController[] child = Content_Over7.GetComponentsInChildren<BattleResultDimensionClearRewardListObjectController>();
            foreach(BattleResultDimensionClearRewardListObjectController childs in child){
                childs.BonusAnimator.SetTrigger("BonusFlag");
                childs.ValueText.text = "×" + (Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasure_value + Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasure_bonus_value);
            }
            yield return new WaitForSeconds(1f);
            Destroy(bonus);
        }


        /// <summary>
        /// Both guards run before the first yield, so a tap made while a request is pending returns
        /// immediately.
        /// </summary>
        private IEnumerator GetItem(int id, int group){
            if(!IsInit){
                yield break;
            }
            if(IsGet){
                yield break;
            }
            IsGet = true;
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            // The back button is disabled and its last event is removed so it cannot act while the
            // request is pending. It is enabled again once the open effect has been created.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            QueryParams.Add("quest_id", Singleton<BattleResultDataManager>.Instance.QuestData.questId.ToString());
            QueryParams.Add("treasure_id", id.ToString());
            QueryParams.Add("group_id", group.ToString());
            //type
            QueryParams.Add("get_type", 1.ToString());
            // The response is polled once per frame until it is done. The using block disposes it
            // after the item list has been copied out, so the callbacks below only touch the
            // copied list.
            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + getUrl,QueryParams)){
                while(!nr.IsDone){
                    yield return 0;
                }
                List<DimensionGetItemData> DimensionGetItemDataList = new List<DimensionGetItemData>();
                // Each entry of data.get_item becomes one DimensionGetItemData, kept in response
                // order.
                for(int i = 0; i < nr.JsonData["data"]["get_item"].Count; i++){
                    DimensionGetItemData DimensionGetItemData = new DimensionGetItemData();
                    DimensionGetItemData.Set(nr.JsonData["data"]["get_item"][i]);
                    DimensionGetItemDataList.Add(DimensionGetItemData);
                }
                GameObject pre = Instantiate(Singleton<BattleResultObject>.Instance.DimensionTreasureOpenPre);
                // When the open effect calls back, the get-item popup is placed on the main canvas
                // with type 2. Closing it runs EndAction and then destroys this selection popup.
                pre.GetComponent<BattleResultDimensionTreasureOpenController>().Init(() => {
                    GameObject iconPopup = Instantiate(Singleton<BattleResultObject>.Instance.DimensionGetItemPopup);
                    iconPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(iconPopup, Vector3.one);
                    iconPopup.GetComponent<BattleResultDimensionGetItemPopupController>().Init(2, DimensionGetItemDataList, EndAction, () => {
                        Destroy(this.gameObject);
                    });
                });
                // These lines run as soon as the open effect is created, not after it finishes.
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }
    }
}
