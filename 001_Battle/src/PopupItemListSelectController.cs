/*
 * Runs a popup that lists usable items as AddItemBaseController rows. Start builds the list for
 * one mode, checking isItemDrop, isExp and isSoloExp in that order. It then wires the cancel
 * button and a back-button event, and both play the close animation, destroy the popup and call
 * EndAction if it is set. Each row gets this popup's closeAnim and GameObject, so its own handlers
 * can close and destroy the whole popup after a use. In solo mode the rows are every active ticket
 * plus one gem row.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections.Generic;
using ITEM_CATEGORY = ItemCategory;

    public class PopupItemListSelectController : MonoBehaviour {

    	public Action EndAction;
        public Button CancelButton;
        public GameObject AddItemBasePre;
        public Transform Parent;
        public OnEventWaitAnimator closeAnim;
        public Text SingleInfo;
        public Text DoubleInfo;
        public Text MultipleInfo;
        public Text Title;

        /// <summary>
        /// Forwarded to each assist row to decide whether it shows Limit.
        /// </summary>
        public int LockItemFlag = 0;
        public bool isItemDrop = false;
        public bool isExp = false;
        public bool isSoloExp = false;
        public bool isAuto = false;

        void Start()
        {
            if(isItemDrop)
            {
                this.InitItemDrop();
            }
            else if(isExp)
            {
                this.InitExp();
            }
            else if(isSoloExp)
            {
                this.InitSoloExp();
            }

            // Repeat keeps the button live for later clicks; each click that passes the touch and
            // Escape filter starts a close.
            this.CancelButton
                .onClick
                .AsObservable()
                .Where(_ => ( Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) ))
                .First()
                .Repeat()
                .Subscribe(_ => 
                {
                    BackButtonManager.Instance.SetEneble(false); 
                    this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> 
                    { 
                            BackButtonManager.Instance.DeleteLastEvent();
                            BackButtonManager.Instance.SetEneble(true);
                        Destroy(this.gameObject);
                        if(this.EndAction != null) this.EndAction();
                    });
                }); 

            BackButtonManager.Instance.SetEvent(
                this, 
                () => { BackButtonManager.Instance.SetEneble(false);
                            this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> 
                        {
                            BackButtonManager.Instance.SetEneble(true);
                            Destroy(this.gameObject);
                            if(this.EndAction != null) this.EndAction();
                        });}, 
                null); 
        }
         
        /// <summary>
        /// Adds one row per active drop-rate item. Exactly two rows shows DoubleInfo, three or more
        /// shows MultipleInfo, and zero or one shows neither.
        /// </summary>
        public void InitItemDrop()
        { 
            int listCnt = 0;

            foreach(KeyValuePair<int, ItemData> g in GameDataManager.Instance.itemData.itemData) {
                if(g.Value.category_id == (int)ITEM_CATEGORY.DROP_RATE_UP_ITEM && g.Value.active == 1) {
                    this.InstanceItemBase(g.Value);
                    ++listCnt;
                }
            }

            if(listCnt == 2) { this.DoubleInfo.gameObject.SetActive(true); }
            if(listCnt >= 3) { this.MultipleInfo.gameObject.SetActive(true); }
        }
        /// <summary>
        /// Same counting rule as InitItemDrop, applied to active EXP items.
        /// </summary>
        public void InitExp()
        {    
            int listCnt = 0;

            this.SingleInfo.text = "アイテム1個を消費することで次のバトル中に獲得した\nEXPとソウルクリスタルを増やすアイテムです。";

            // EXP UPかつAvailableのみ表示させる
            foreach(KeyValuePair<int, ItemData> g in GameDataManager.Instance.itemData.itemData) {
                if(g.Value.category_id == (int)ITEM_CATEGORY.EXP_UP_ITEM && g.Value.active == 1) {
                    this.InstanceItemBase(g.Value);
                    ++listCnt;
                }
            }

            if(listCnt == 2) { this.DoubleInfo.gameObject.SetActive(true); }
            if(listCnt >= 3) { this.MultipleInfo.gameObject.SetActive(true); }
        }

        private void InitSoloExp()
        {
            this.Title.text = "クエスト解放確認";

            this.SingleInfo.text = "経験値クエストを一時的に解放することができます。\nオープンする方法を選択してください。";

            foreach(KeyValuePair<int, ItemData> g in GameDataManager.Instance.itemData.itemData)
            {
                if(g.Value.category_id == (int)ITEM_CATEGORY.EXP_UP_TIKET && g.Value.active == 1)
                {
                    this.InstanceItemBase(g.Value);
                }
            }

            // Null data adds the gem row, always after the tickets.
            this.InstanceItemBase(null);
        }

        /// <summary>
        /// Creates a row under Parent; null data gives id 0. closeAnim and Parent are set before
        /// the row's Init call because its click handlers read them. In solo mode, null data
        /// becomes the gem row; outside solo mode, a null-data row gets no Init call.
        /// </summary>
        public GameObject InstanceItemBase(ItemData data)
        {
            var obj = Instantiate(AddItemBasePre);
            obj.transform.SetParent(this.Parent);
            GameUIManager.Instance.InitRectTransform(obj, Vector3.one);
            var com = obj.GetComponent<AddItemBaseController>();
            com.id = data == null ? 0 : data.id;
            if(this.isSoloExp)
            {
                com.closeAnim = this.closeAnim;
                com.Parent = this.gameObject;

                if(data != null)
                {
                    com.InitExpItem(data);
                }
                else
                {
                    com.InitJemExp();
                }
            }
            else if(data != null)
            {
                com.closeAnim = this.closeAnim;
                com.Parent = this.gameObject;
                com.InitAssistItem(data, this.LockItemFlag);
            }

            return obj;
        }
    }
