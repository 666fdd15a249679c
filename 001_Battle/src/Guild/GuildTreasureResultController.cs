/*
 * Runs the guild treasure result screen: it builds a GachaItemModel from the draw JSON held in
 * gachaItemConnectData, counts the earned event points into the owned total, then reveals each
 * drawn asset in the DropItems slots. Init fills the labels and wires every button once, while Set
 * recomputes the ticket, remaining-count and reset-button state whenever new box data arrives from
 * a reset or from the box-check popup. Drawing again goes through a confirmation popup that calls
 * LoadGuildTreasure and switches to the GachaItem scene on success. One Skip button is re-bound
 * per phase, first to skip the point count and then to finish the item reveal, and flags keep each
 * phase and the excess-item popup to a single run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;
using System.Collections.Generic;
using System.Linq;

namespace Guild {
    /// <summary>
    /// Scene controller whose model must be built in Start before Init or Set reads it; the
    /// count-up and reveal coroutines run on this component.
    /// </summary>
    public class GuildTreasureResultController : MonoBehaviourCustom {
        /// <summary>
        /// Relative endpoint for emptying the box; Reset appends it to GetServerProgramPath() and
        /// sends only schedule_id.
        /// </summary>
        private const string reset_url = "api/guild/treasure/reset";
        public RawImage GetpointRawImage;
        public RawImage HavePointRawImage;
        public Text GetPointValueText;
        public Text HavePointValueText;
        public Button OneBtn;
        public Button TenBtn;
        public Button BackBtn;
        public RawImage ItemOneRawImage;
        public RawImage ItemTenRawImage;
        public RawImage HaveItemRawImage;
        public Texture whiteTex;
        public Material ItemMat;
        /// <summary>
        /// Skip clicks pass the filter in SetSkip only while this is false; IsSkip is the setter.
        /// </summary>
        private bool isSkip;
        public Button Skip;
        public Animator RootAnimator;
        private long BeforeEventPoint;
        /// <summary>
        /// Playback handle of the count-up sound, so the loop end, EventPointProductionSkip and
        /// EndProduction can each stop it.
        /// </summary>
        private CriAtomExPlayback PlayBack;
        /// <summary>
        /// Set once the count-up loop has finished, so a late skip tap does nothing instead of
        /// starting the item reveal again.
        /// </summary>
        private bool IsEventPointProductionEnd;
        /// <summary>
        /// One-shot guard inside GachaItemProduction; both the natural end and the skip path call
        /// that method, and only the first gets through.
        /// </summary>
        private bool IsGachaItemProductionStart;
        /// <summary>
        /// Holds the ProductionCoroutine enumerator so EndProduction can stop that exact instance
        /// before drawing the final state.
        /// </summary>
        private IEnumerator Coroutine;
        /// <summary>
        /// Set when leaving the scene; every main button filter rejects clicks while it is true,
        /// and ErrorAction clears it.
        /// </summary>
        private bool isDown;
        /// <summary>
        /// Created in Start from the stored draw JSON and updated in place by Set, so all labels
        /// and slots read from this one instance.
        /// </summary>
        private GachaItem.GachaItemModel model;
        /// <summary>
        /// One slot per drawn asset, addressed with the same index as model.DrawAssets and
        /// model.AddAssets.
        /// </summary>
        public GameObject[] DropItems = new GameObject[10];
        /// <summary>
        /// Picked with BoxType - 1, so BoxType is expected to be 1-based and no larger than this
        /// array's length.
        /// </summary>
        public Sprite[] EngramSprite = new Sprite[3];
        public bool isAllProductionEnd;
        //ガチャ結果
        public GameObject RunePopup, AccePopup, EventItemPopup, ItemPopup, UserIconPopup, UnitDetailPopup;
        public Text ItemOnceText, ItemTenText;
        public GameObject PoorItemOnce, PoorItemTenth;

        public Text PoorItemOnceText;
        public Text PoorItemTenthText;

        public GameObject BoxCheckPopPre;
        /// <summary>
        /// Makes sure the excess-item popup opens at most once, even if both ProductionCoroutine
        /// and EndProduction reach their ending steps.
        /// </summary>
        private bool isOverArtifact = false;
        public GameObject WeaponDetail;

        public Button BoxCheckBtn;
        public Button BoxResetBtn;
        public Text HaveTicketText;

        public Text RemainText;
        public Text TenText;

        public Text TenBtnText;

        /// <summary>
        /// Hides the shared GachaItem UI, then builds the model before Init, because Init
        /// dereferences model on its first line.
        /// </summary>
        private void Start() {
            Singleton<GachaItem.GachaItemUIController>.Instance.SetUIActive(false, true);

            model = new GachaItem.GachaItemModel(Singleton<GameDataManager>.Instance.gachaItemConnectData.GachaItemJsonData);

            Init();
        }
        /// <summary>
        /// Called after a box reset and by the box-check popup's callback; the labels and flags are
        /// returned to their defaults first because this runs many times and earlier results must
        /// not carry over.
        /// </summary>
        public void Set(LitJson.JsonData json) {
            model.UpdateData(json);
            RemainText.text = model.remaining_count.ToString();
            PoorItemOnce.SetActive(false);
            PoorItemTenth.SetActive(false);
            PoorItemOnceText.gameObject.SetActive(true);
            PoorItemTenthText.gameObject.SetActive(true);
            TenText.text = "×10";
            TenBtnText.text = "10";
            // Reset is allowed unless the box is still full; for example, max 100 and remaining
            // 100 disables it, while 99 enables it.
            BoxResetBtn.interactable = true;
            if(model.max_remaining_count == model.remaining_count) {
                BoxResetBtn.interactable = false;
            }
            if (model.remaining_count > 0) {
                //まわすボタン
                if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num < 10 || model.remaining_count < 10) {
                    // Fewer than 2 possible: the multi-draw button is covered. For 3 tickets and 1
                    // remaining, 1 < 3 also hides the covering text.
                    if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num < 2 || model.remaining_count < 2) {
                        // Nothing can be drawn (no tickets), so both draw buttons are covered.
                        if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num < 1 || model.remaining_count < 1) {
                            PoorItemOnce.SetActive(true);
                            PoorItemTenth.SetActive(true);
                        }
                        else {
                            if (model.remaining_count < Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num) {
                                PoorItemTenthText.gameObject.SetActive(false);

                            }

                            PoorItemTenth.SetActive(true);
                        }
                    }
                    else {
                        // Between 2 and 9 draws possible, so the labels show the smaller of
                        // tickets and remaining; with 15 tickets and 4 remaining they read "×4"
                        // and "4", with 7 tickets and 20 remaining "×7" and "7".
                        if (model.remaining_count < Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num) {
                            TenText.text = "×" + model.remaining_count.ToString();
                            TenBtnText.text = model.remaining_count.ToString();
                        }
                        else {
                            TenText.text = "×" + Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num.ToString();
                            TenBtnText.text = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num.ToString();
                        }
                    }
                }
            }
            else {
                // Box empty: both buttons are covered and their explanatory text is hidden.
                PoorItemOnceText.gameObject.SetActive(false);
                PoorItemTenthText.gameObject.SetActive(false);
                PoorItemOnce.SetActive(true);
                PoorItemTenth.SetActive(true);
            }
        }
        public Text ItemNameText;
        /// <summary>
        /// Fills every label, prepares the drop slots, starts the point count-up and subscribes
        /// every button once; call only after model exists.
        /// </summary>
        public void Init()
        {
            // Ticket name comes from item master data keyed by the ticket id the model names.
            ItemNameText.text = Singleton<GameDataManager>.Instance.itemData.itemData[model.use_event_item_id].name;
            GetPointValueText.text = model.EventItemCount.ToString();
            HavePointValueText.text = model.event_before_point.ToString();
            HaveTicketText.text = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num.ToString();
            RemainText.text = model.remaining_count.ToString();
            // The slots get their types, ids and box sprites here, before the reveal coroutine
            // reads them.
            GachaItemInit();

            // Same ticket and remaining-count rules as Set, applied once at startup; BoxResetBtn
            // is only ever disabled here, never set back to true.
            if(model.max_remaining_count == model.remaining_count) {
                BoxResetBtn.interactable = false;
            }
            if(model.remaining_count > 0) {
                //まわすボタン
                    if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num < 10 || model.remaining_count < 10) {
                        if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num < 2 || model.remaining_count < 2) {
                            if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num < 1 || model.remaining_count < 1) {
                                PoorItemOnce.SetActive(true);
                                PoorItemTenth.SetActive(true);
                            }
                            else {
                                if(model.remaining_count < Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num ) {
                                    PoorItemTenthText.gameObject.SetActive(false);
                                                    
                                }
                      
                                PoorItemTenth.SetActive(true);
                            }
                        }
                        else {
                            if(model.remaining_count < Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num ) {
                                TenText.text = "×" + model.remaining_count.ToString();
                                TenBtnText.text = model.remaining_count.ToString();
                            }
                            else {
                                TenText.text = "×" + Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num.ToString();
                                TenBtnText.text = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num.ToString();
                            }
                        }
                    }
            }
            else {
                PoorItemOnceText.gameObject.SetActive(false);
                PoorItemTenthText.gameObject.SetActive(false);
                PoorItemOnce.SetActive(true);
                PoorItemTenth.SetActive(true);
            }


            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ItemOneRawImage, 2, model.use_event_item_id);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ItemTenRawImage, 2, model.use_event_item_id);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(HaveItemRawImage, 2, model.use_event_item_id);

            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(GetpointRawImage, 15, 1);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(HavePointRawImage, 15, 1);
            EventPointStart();//ボタンセットのために先に

            // Filter shared by all buttons here: it ignores clicks while leaving the scene, during
            // multi-touch, and while Escape is held.
            OneBtn.OnClickAsObservable().Where(x => !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                // draw_type 1 with one ticket for the single draw.
                MakeItemPopup(Singleton<GameDataManager>.Instance.itemData.itemData[model.use_event_item_id].name,1,1, model.schedule_id);
            }).AddTo(this);

            TenBtn.OnClickAsObservable().Where(x => !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                // Draw count is the smallest of 10, tickets held and items left; 7 tickets with 4
                // remaining becomes 7 and then 4.
                int use_item_count = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket,model.use_event_item_id).num >= 10 ? 10: Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, model.use_event_item_id).num;
                if(model.remaining_count < use_item_count) {
                    use_item_count = model.remaining_count;
                }
                MakeItemPopup(Singleton<GameDataManager>.Instance.itemData.itemData[model.use_event_item_id].name, use_item_count, 2, model.schedule_id);
            }).AddTo(this);
            // The box-check popup gets Set as its callback, so changes it makes flow back into
            // this screen's labels.
            BoxCheckBtn.OnClickAsObservable().Where(x => !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                MakeBoxCheckPopup();
            }).AddTo(this);

            BoxResetBtn.OnClickAsObservable().Where(x => !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                MakeBoxResetPopup();
            }).AddTo(this);

            // Leaving: the back key is disabled and isDown is set before the scene change, so no
            // second tap can start another transition.
            BackBtn.OnClickAsObservable().Where(x => !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                isDown = true;
                RootAnimator.SetInteger("ResultPhase", 2);
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild);
            }).AddTo(this);
            // The hardware back button runs the same exit as BackBtn.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                isDown = true;
                RootAnimator.SetInteger("ResultPhase", 2);
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild);
            });
        }

            /// <summary>
            /// Confirmation for emptying the box; the popup is parented to this object, and the
            /// warning text is chosen by gold_remaining_flag.
            /// </summary>
            void MakeBoxResetPopup() {
            var pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
            pop.transform.SetParent(gameObject.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            var com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "BOXをリセット";
            // A gold_remaining_flag of 1 switches to the longer warning about gold chest drops
            // still left.
            if(model.gold_remaining_flag == 1) {
                com.detailText.text = "金の宝箱からドロップするアイテムが残っています。\n本当にBOXをリセットしますか？\n※BOXをリセットすると\n収録されている景品が初期状態にもどります。";
            }else {
                com.detailText.text = "BOXをリセットしますか？\n※BOXをリセットすると\n収録されている景品が初期状態にもどります。";
            }

            com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                // Confirming runs Reset, which closes this popup itself once the server answers.
                StartCoroutine(Reset(pop));

            }).AddTo(this);

            com.negativeBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                // Removes the back-key event registered below for this popup, so the back key no
                // longer targets a destroyed popup.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // Back key closes the popup and re-enables the back key once the close animation ends.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }

        /// <summary>
        /// Confirmation before drawing; draw_type, use_num and schedule_id are sent as query
        /// parameters. First() means each button handles one click per popup.
        /// </summary>
        public void MakeItemPopup(string name,int use_num, int draw_type,int schedule_id) { //マスターデータからアイテム名をもってくる
            var obj = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
            obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
            var com = obj.GetComponent<PopupObjects>();
            Button button1 = com.positiveBtn;
            Button button2 = com.negativeBtn;
            com.positiveText.text = "はい";
            com.negativeText.text = "いいえ";

            button1.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ => {
                // The back key stays disabled while the request runs; EndAction leaves the scene
                // and ErrorAction turns it back on.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Dictionary<string, string> QueryParams = new Dictionary<string, string>();
                    QueryParams.Add("draw_type",draw_type.ToString());//ガチャを引く
                    QueryParams.Add("use_count",use_num.ToString());
                    QueryParams.Add("schedule_id",schedule_id.ToString() );
                
                StartCoroutine(Singleton<GameDataManager>.Instance.gachaItemConnectData.LoadGuildTreasure(QueryParams, EndAction,ErrorAction));
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Destroy(obj);
                });
            });

            // Cancel removes this popup's back event, then re-enables the back key after the close
            // animation.
            button2.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(obj);
                });
            });
            // The second, empty callback is passed to SetEvent alongside the close action.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(obj);
                });
            }, () => { });
            com.titleText.text = "確認";
            // The plural wording repeats the count, e.g. use_num 4 asks to use 4 tickets for 4
            // treasure battles.
            if(use_num > 1) {
                com.detailText.text = name + "を" + use_num.ToString() + "枚使用して、\nトレジャーバトルを" + use_num.ToString() + "回行いますか？";
            }
            else {
                com.detailText.text = name + "を" + use_num.ToString() + "枚使用して、\nトレジャーバトルを行いますか？";
            }
        }

        /// <summary>
        /// A successful draw sets the root to phase 2 and moves to the GachaItem scene.
        /// </summary>
        void EndAction() {
            RootAnimator.SetInteger("ResultPhase", 2);

            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.GachaItem);
        }
        /// <summary>
        /// A failed draw returns control: the back key is enabled and isDown is cleared so the
        /// buttons respond again.
        /// </summary>
        void ErrorAction() {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            isDown = false;
        }



        /// <summary>
        /// Opens the box contents popup from a prefab and passes the model's box data plus Set, so
        /// a change made there refreshes this screen.
        /// </summary>
        public void MakeBoxCheckPopup() {
            var pop = (GameObject)Instantiate(BoxCheckPopPre);
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            var com = pop.GetComponent<GuildTreasureBoxConfController>();
            com.Init(model.box_infos, model.remaining_count, model.max_remaining_count, model.schedule_id, model.gold_remaining_flag, Set);
        }

        /// <summary>
        /// Skip is hidden until EventPointProduction binds it after its first wait; stopping by
        /// name first leaves at most one count-up running.
        /// </summary>
        private void EventPointStart() {
            Skip.gameObject.SetActive(false);
            StopCoroutine("EventPointProduction");
            StartCoroutine("EventPointProduction");
        }
        /// <summary>
        /// Counts the earned points into the held total with a growing step. up = earned / 30 /
        /// targetFrameRate, at least 1; 36000 points at 60 gives up 20, and steps of 20, 40, 60…
        /// use up 36000 in about 60 iterations.
        /// </summary>
        private IEnumerator EventPointProduction() {
            yield return new WaitForSeconds(0.5f);
            // Each SetSkip call disables and re-enables Skip, which ends the earlier
            // TakeUntilDisable subscription, so one binding to EventPointProductionSkip remains.
            SetSkip(EventPointProductionSkip);
            SetSkip(EventPointProductionSkip);
            long haveEventPoint = model.event_before_point;
            long havePoint = model.event_after_point;
            long getEventPoint = model.EventItemCount;
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.CrystalCount);
            long up = getEventPoint / 30 / Application.targetFrameRate < 1 ? 1 : getEventPoint / 30 / Application.targetFrameRate;
            long upValue = up;
            while (getEventPoint > 0) {
                yield return Waits.Wait;

                // The last step is clamped so the remaining amount never goes below zero.
                if (getEventPoint - upValue < 0) {
                    haveEventPoint += getEventPoint;
                    getEventPoint = 0;
                }
                else {
                    getEventPoint -= upValue;
                    haveEventPoint += upValue;
                }

                upValue += up;

                GetPointValueText.text = getEventPoint.ToString();
                HavePointValueText.text = haveEventPoint.ToString();
            }
            PlayBack.Stop();
            GetPointValueText.text = "0";
            // The final held value is read from userData.ContributePoint rather than the counted
            // local.
            HavePointValueText.text = Singleton<GameDataManager>.Instance.userData.ContributePoint.ToString();
            // Starts the reveal before setting the end flag; GachaItemProduction's own guard
            // prevents a double start if the skip path got there first.
            StartCoroutine(GachaItemProduction());
            IsEventPointProductionEnd = true;
        }
        /// <summary>
        /// Jumps to the final point values. Stopping by string works because EventPointStart
        /// started the coroutine by name.
        /// </summary>
        private void EventPointProductionSkip() {
            if (IsEventPointProductionEnd) return;
            PlayBack.Stop();
            StopCoroutine("EventPointProduction");
            GetPointValueText.text = "0";
            HavePointValueText.text = Singleton<GameDataManager>.Instance.userData.ContributePoint.ToString();
            StartCoroutine(GachaItemProduction());
        }
        /// <summary>
        /// Assigns each drawn asset to a slot. DrawAssets.Count must not exceed DropItems.Length,
        /// and AddAssets needs at least as many entries.
        /// </summary>
        private void GachaItemInit() {
            for (int i = 0; i < model.DrawAssets.Count; i++) {
                DropItems[i].SetActive(true);
                DropItems[i].GetComponent<GachaItem.GachaItemObject>().Engram.GetComponent<Image>().sprite = EngramSprite[model.DrawAssets[i].BoxType - 1];
                DropItems[i].GetComponent<GachaItem.GachaItemObject>().MyAssetType = model.DrawAssets[i].TypeID;
                DropItems[i].GetComponent<GachaItem.GachaItemObject>().MyAssetID = model.DrawAssets[i].ID;
                DropItems[i].GetComponent<GachaItem.GachaItemObject>().GuildSetDetailPopBtn();
                DropItems[i].GetComponent<GachaItem.GachaItemObject>().MyAddAssetType = model.AddAssets[i].TypeID;
                DropItems[i].GetComponent<GachaItem.GachaItemObject>().MyAddAssetID = model.AddAssets[i].ID;
            }
        }
        /// <summary>
        /// Runs ProductionCoroutine once and keeps its enumerator so EndProduction can stop it.
        /// </summary>
        private IEnumerator GachaItemProduction() {
            if (IsGachaItemProductionStart) yield break;
            IsGachaItemProductionStart = true;
            Coroutine = ProductionCoroutine();
            yield return StartCoroutine(Coroutine);
        }
        /// <summary>
        /// Reveals the slots one at a time, 0.8 s each plus a final second, so 10 items take about
        /// 9 s. Skip is re-bound to EndProduction for this phase.
        /// </summary>
        private IEnumerator ProductionCoroutine() {
            SetSkip(EndProduction);
            for (int i = 0; i < model.DrawAssets.Count; i++) {
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RuneGet);
                ItemMat.SetTexture("_MainTex", whiteTex);
                DropItems[i].GetComponent<GachaItem.GachaItemObject>().DropItemRoot.SetActive(true);
                yield return new WaitForSeconds(0.3f);
                DropItems[i].GetComponent<GachaItem.GachaItemObject>().DropItem.texture = whiteTex;
                DropItems[i].GetComponent<GachaItem.GachaItemObject>().Engram.SetActive(false);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[i].GetComponent<GachaItem.GachaItemObject>().DropItem, model.DrawAssets[i].TypeID, model.DrawAssets[i].ID, true);
                // Type 7 with a different added-asset type shows the Tear badge with the added
                // count; otherwise a count above 1 shows "×N", e.g. "×3".
                if(DropItems[i].GetComponent<GachaItem.GachaItemObject>().MyAssetType == 7&& DropItems[i].GetComponent<GachaItem.GachaItemObject>().MyAssetType != DropItems[i].GetComponent<GachaItem.GachaItemObject>().MyAddAssetType ) {
                    DropItems[i].GetComponent<GachaItem.GachaItemObject>().Tear.SetActive(true);
                    DropItems[i].GetComponent<GachaItem.GachaItemObject>().TearText.text = model.AddAssets[i].Count.ToString();
                }
                else if (model.DrawAssets[i].Count > 1) {
                    DropItems[i].GetComponent<GachaItem.GachaItemObject>().NumText.gameObject.SetActive(true);
                    DropItems[i].GetComponent<GachaItem.GachaItemObject>().NumText.text = "×" + model.DrawAssets[i].Count.ToString();
                }

                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(1f);
            // Ending steps: the root goes to phase 1, Skip is hidden, isAllProductionEnd is set,
            // and the excess popup opens once when over_falg is 1.
            RootAnimator.SetBool("TapSkipFlag", true);
            RootAnimator.SetInteger("ResultPhase", 1);
            Skip.gameObject.SetActive(false);
            isAllProductionEnd = true;
            if (!isOverArtifact) {
                isOverArtifact = true;
                if (model.over_falg == 1) {
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<GameUIManager>.Instance.Canvas, model.over_message.title, model.over_message.detail);
                }
            }
        }
        /// <summary>
        /// Skip target for the reveal: stops the sound and ProductionCoroutine, then puts every
        /// slot straight into its final state and runs the same ending steps.
        /// </summary>
        private void EndProduction() {
            PlayBack.Stop();
            if (Coroutine != null) {
                StopCoroutine(Coroutine);
            }
            for (int i = 0; i < model.DrawAssets.Count; i++) {
                GachaItem.GachaItemObject gachaItemObject = DropItems[i].GetComponent<GachaItem.GachaItemObject>();
                ItemMat.SetTexture("_MainTex", whiteTex);
                gachaItemObject.DropItemRoot.SetActive(true);
                DropItems[i].GetComponent<GachaItem.GachaItemObject>().DropItem.texture = whiteTex;
                gachaItemObject.Engram.SetActive(false);
                // Each slot's own animator also gets TapSkipFlag so its entrance animation jumps
                // ahead.
                gachaItemObject.DropItemRoot.GetComponent<Animator>().SetBool("TapSkipFlag", true);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[i].GetComponent<GachaItem.GachaItemObject>().DropItem.GetComponent<RawImage>(), model.DrawAssets[i].TypeID, model.DrawAssets[i].ID, true);
                if (DropItems[i].GetComponent<GachaItem.GachaItemObject>().MyAssetType == 7 && DropItems[i].GetComponent<GachaItem.GachaItemObject>().MyAssetType != DropItems[i].GetComponent<GachaItem.GachaItemObject>().MyAddAssetType) {
                    DropItems[i].GetComponent<GachaItem.GachaItemObject>().Tear.SetActive(true);
                    DropItems[i].GetComponent<GachaItem.GachaItemObject>().TearText.text = model.AddAssets[i].Count.ToString();
                }
                else if (model.DrawAssets[i].Count > 1) {
                    DropItems[i].GetComponent<GachaItem.GachaItemObject>().NumText.gameObject.SetActive(true);
                    DropItems[i].GetComponent<GachaItem.GachaItemObject>().NumText.text = "×" + model.DrawAssets[i].Count.ToString();
                }
            }
            RootAnimator.SetBool("TapSkipFlag", true);
            RootAnimator.SetInteger("ResultPhase", 1);
            Skip.gameObject.SetActive(false);
            isAllProductionEnd = true;
            if (!isOverArtifact) {
                isOverArtifact = true;
                if (model.over_falg == 1) {
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<GameUIManager>.Instance.Canvas, model.over_message.title, model.over_message.detail);
                }
            }
        }

        /// <summary>
        /// Empties the box on the server, reloads the screen through Set, then swaps the reset
        /// popup for a completion popup showing the server message.
        /// </summary>
        IEnumerator Reset(GameObject pop) {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            QueryParams.Add("schedule_id", model.schedule_id.ToString());

            using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + reset_url, QueryParams, true, true)) {
                // Polls the request once per frame until it finishes, inside the using block that
                // disposes the request.
                while (!nr.IsDone) {
                    yield return 0;
                }

                Set(nr.JsonData["data"]);
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                // Removes the reset popup's back event before Make01MidPopup registers its own, so
                // the right event is removed.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Make01MidPopup("完了", nr.JsonData["data"]["message"].ToString());
                pop.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        /// <summary>
        /// Single-button notice popup; its button and the back key both close it and re-enable the
        /// back key after the animation.
        /// </summary>
        public void Make01MidPopup(string titleText, string detailText) {
            var pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            var com = pop.GetComponent<PopupObjects>();
            com.titleText.text = titleText;
            com.detailText.text = detailText;

            com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
                
            }).AddTo(this);

            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }


        /// <summary>
        /// Re-binds Skip to a new action. Toggling the object disables it, ending the previous
        /// TakeUntilDisable subscription; First() then allows one tap per binding.
        /// </summary>
        private void SetSkip(UnityEngine.Events.UnityAction action) {
            Skip.gameObject.SetActive(false);
            Skip.gameObject.SetActive(true);
            Skip.OnClickAsObservable().Where(x => !isSkip && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().TakeUntilDisable(Skip).Subscribe(_ => {
                if (action != null) {
                    action();
                }
            }).AddTo(Skip);
        }

        private void IsSkip(bool on) {
            isSkip = on;
        }
        private bool GetIsSkip() {
            return isSkip;
        }
    }
}
