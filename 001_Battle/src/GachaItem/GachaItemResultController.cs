/*
 * Runs the result screen of an event item draw, where event items or gems are spent on one or ten
 * "treasure battle" draws. Start builds a GachaItemModel from the last draw response and Init
 * fills in holdings, costs and icons, then wires the four draw buttons and back. Two stages then
 * play in order: EventPointProduction counts the earned points from the "get" label into the
 * "have" label, then GachaItemProduction runs ProductionCoroutine, which reveals each drawn item.
 * One Skip button is rebound at each stage so that a tap jumps to the end of the current stage. A
 * confirmed draw posts eid, draw_type and use_type through gachaItemConnectData.Load; success
 * reloads the GachaItem scene, and isDown blocks the screen's buttons while a draw or a scene
 * change is under way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace GachaItem
{
    /// <summary>
    /// Reads the draw outcome from model (DrawAssets, AddAssets, EventItemCount,
    /// event_before_point, over_falg) and the costs and flags from the event's treasure_battle_data
    /// in GameDataManager. DropItems holds ten slots, one per item of a ten draw.
    /// </summary>
    public class GachaItemResultController : MonoBehaviour
    {
        [SerializeField]
        public RawImage GetpointRawImage;
        [SerializeField]
        public RawImage HavePointRawImage;
        [SerializeField]
        public Text GetPointValueText;
        [SerializeField]
        public Text HavePointValueText;
        [SerializeField]
        public Button ItemTreasureBattleOneBtn;
        [SerializeField]
        public Button ItemTreasureBattleTenBtn;
        [SerializeField]
        public Button GemTreasureBattleOneBtn;
        [SerializeField]
        public Button GemTreasureBattleTenBtn;
        [SerializeField]
        public Button BackBtn;
        [SerializeField]
        public Text ItemNameTitleText;
        [SerializeField]
        public Text HaveItemValueText;
        [SerializeField]
        public Text HaveGemValueText;

        [SerializeField]
        public RawImage ItemOneRawImage;
        [SerializeField]
        public RawImage ItemTenRawImage;
        [SerializeField]
        public RawImage HaveItemRawImage;

        //10個の目玉
        public GameObject[] DropItems = new GameObject[10];
        [SerializeField]
        public Texture whiteTex;
        /// <summary>
        /// Picked by a drawn asset's 1-based BoxType: BoxType 1 uses element 0, BoxType 3 uses
        /// element 2.
        /// </summary>
        [SerializeField]
        public Sprite[] EngramSprite = new Sprite[3];
        /// <summary>
        /// Shared material whose _MainTex is set to whiteTex before each item is revealed, both in
        /// ProductionCoroutine and in EndProduction.
        /// </summary>
        [SerializeField]
        public Material ItemMat;

        /// <summary>
        /// While true, the filter in SetSkip ignores Skip taps; IsSkip and GetIsSkip set and read
        /// it.
        /// </summary>
        bool isSkip = false;
        [SerializeField]
        public Button Skip;

        //リザルト全般制御用アニメーター
        [SerializeField]
        public Animator RootAnimator;

        /// <summary>
        /// Prefab that MakeEventEndPopup instantiates under the UI canvas.
        /// </summary>
        [SerializeField]
        public GameObject Popup01Mid;
        //イベントポイントの取得アニメーション用

        //タッチしたイベントポイント量
        long BeforeEventPoint;

        //イベントポイント音
        CriAtomExPlayback PlayBack;

        //ポイントの演出が終わっているかどうか
        bool IsEventPointProductionEnd = false;
        //ガチャ演出が終わっているかどうか
        bool IsGachaItemProductionStart = false;

        /// <summary>
        /// Holds the running ProductionCoroutine instance so that EndProduction can stop that exact
        /// coroutine.
        /// </summary>
        IEnumerator Coroutine;

        /// <summary>
        /// Screen lock: set on leaving or on confirming a draw, checked by every screen button's
        /// filter, and cleared only by ErrorAction.
        /// </summary>
        bool isDown = false;

        /// <summary>
        /// Built once in Start from the stored draw response; every display and request on this
        /// screen reads it.
        /// </summary>
        GachaItemModel model;

        /// <summary>
        /// Model creation has to come before Init, because Init and everything it starts read
        /// model.
        /// </summary>
        private void Start()
        {
            GachaItemUIController.Instance.SetUIActive(false, true);
            model = new GachaItemModel(GameDataManager.Instance.gachaItemConnectData.GachaItemJsonData);
            Init();
        }

        //プレイヤーが見ているガチャ画面の初期化
        //最初のタッチしたイベント情報
        public void Init()
        {
            // Gem total is paid plus free from UserDataController. It is set now and then again
            // every frame through UpdateAsObservable, which is disposed with this component, so a
            // balance change shows on the next frame.
            HaveGemValueText.text = (Singleton<UserDataController>.Instance.PurchasePaid + Singleton<UserDataController>.Instance.PurchaseFree).ToString();

            //ジェムの所持表示
            this.UpdateAsObservable().
                            Subscribe(_ =>
                            {
                                HaveGemValueText.text = (Singleton<UserDataController>.Instance.PurchasePaid + Singleton<UserDataController>.Instance.PurchaseFree).ToString();
                            }).
                            AddTo(this);

            // Stays 0 when the user has no entry for this event or for the item used by the draw.
            long Have_event_item_num = 0;
            // Title is the master-data name of the item the draw uses, followed by the particle
            // "で".
            ItemNameTitleText.text = CacheManager.EventItemMasterData[model.use_event_item_id.ToString()].name + "で";

            //使用アイテムHave表示
            if (GameDataManager.Instance.userEventItemData.Data.ContainsKey(model.EventID))
            {
                if (GameDataManager.Instance.userEventItemData.Data[model.EventID].ContainsKey(model.use_event_item_id))
                {
                    Have_event_item_num = GameDataManager.Instance.userEventItemData.Data[model.EventID][model.use_event_item_id].num;
                }
                else
                {
                    Have_event_item_num = 0;
                }
            }

            // Starting values for the count animation: all earned points sit in the "get" label
            // and the previous total in the "have" label.
            GetPointValueText.text = model.EventItemCount.ToString();
            HavePointValueText.text = model.event_before_point.ToString();
            if (Have_event_item_num != 0)
            {
                // The "#,#" format adds thousands separators, e.g. 12345 gives "12,345", but it
                // formats 0 as an empty string, which is why zero is handled separately with "0".
                HaveItemValueText.text = String.Format("{0:#,#}\r\n", Have_event_item_num);
            }
            else
            {
                HaveItemValueText.text = "0";
            }

            // The reveal slots are configured now but stay covered until ProductionCoroutine or
            // EndProduction opens them.
            GachaItemInit();

            //ガチャライン用アイコン周りの設定
            ItemOneRawImage.GetComponent<UIAssetLoadController>().Load("/Image/icon/EventItem/ei" + model.use_event_item_id.Complete(4) + "_tex", false);
            ItemTenRawImage.GetComponent<UIAssetLoadController>().Load("/Image/icon/EventItem/ei" + model.use_event_item_id.Complete(4) + "_tex", false);
            HaveItemRawImage.GetComponent<UIAssetLoadController>().Load("/Image/icon/EventItem/ei" + GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.use_event_item_id.Complete(4) + "_tex", false);
            GetpointRawImage.GetComponent<UIAssetLoadController>().Load("/Image/icon/TreasureBattle/et" + model.EventItemID.Complete(4) + "_tex", false);
            HavePointRawImage.GetComponent<UIAssetLoadController>().Load("/Image/icon/TreasureBattle/et" + model.EventItemID.Complete(4) + "_tex", false);


            // Disables each item draw the user cannot pay for and shows its shortage marker.
            // Example: holding 5 with a one-draw cost of 1 and a ten-draw cost of 10 leaves the
            // one-draw button active but disables the ten-draw button.
            if (Have_event_item_num < GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_item_once)
            {
                ItemTreasureBattleOneBtn.interactable = false;
                PoorItemOnce.SetActive(true);
            }

            if (Have_event_item_num < GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_item_tenth)
            {
                ItemTreasureBattleTenBtn.interactable = false;
                PoorItemTenth.SetActive(true);
            }

            // A flag value of exactly 1 shows the matching fever-time confirmation object; any
            // other value hides it.
            if (GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_fever_purchase_confirm == 1)
            {
                ConfirmFeverTimeGemObj.SetActive(true);
            }
            else
            {
                ConfirmFeverTimeGemObj.SetActive(false);
            }
            if (GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_fever_item_confirm == 1)
            {
                ConfirmFeverTimeItemObj.SetActive(true);
            }
            else
            {
                ConfirmFeverTimeItemObj.SetActive(false);
            }

            // Cost labels for the four draw buttons, each prefixed with "×".
            ItemOnceText.text = "×" + GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_item_once.ToString();
            ItemTenText.text = "×" + GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_item_tenth.ToString();
            GemOnceText.text = "×" + GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_purchase_once.ToString();
            GemTenText.text = "×" + GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_purchase_tenth.ToString();

            // Started after all labels are set, because the count animation reads and overwrites
            // GetPointValueText and HavePointValueText.
            EventPointStart();

            // Clicks are dropped while isDown is set, during a multi-touch, or while Escape is
            // held.
            ItemTreasureBattleOneBtn.OnClickAsObservable()
                .Where(x => !isDown && Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                    .Subscribe(_ =>
                    {
                        // The event's exchange window is checked on every click, since it can
                        // close while the screen is open. Outside it, only the event-end popup is
                        // shown.
                        if (EventTimeManager.CheckEventExChangeTime(model.EventID, (GameDataManager.EventType)GameDataManager.Instance.eventData.collectEventData[model.EventID].event_type))
                        {
                            // Arguments are item name, cost, draw_type 1 (one draw), use_type 1
                            // (items) and the label "1". The ten-draw button passes draw_type 2
                            // and "10".
                            MakeItemPopup(CacheManager.EventItemMasterData[model.use_event_item_id.ToString()].name, GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_item_once, 1, 1, "1");
                        }
                        else
                        {
                            MakeEventEndPopup(null);
                        }
                    })
                    .AddTo(this);

            ItemTreasureBattleTenBtn.OnClickAsObservable()
                .Where(x => !isDown && Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                    .Subscribe(_ =>
                    {
                        if (EventTimeManager.CheckEventExChangeTime(model.EventID, (GameDataManager.EventType)GameDataManager.Instance.eventData.collectEventData[model.EventID].event_type))
                        {
                            MakeItemPopup(CacheManager.EventItemMasterData[model.use_event_item_id.ToString()].name, GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_item_tenth, 2, 1, "10");
                        }
                        else
                        {
                            MakeEventEndPopup(null);
                        }
                    })
                    .AddTo(this);

            GemTreasureBattleOneBtn.OnClickAsObservable()
                .Where(x => !isDown && Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                    .Subscribe(_ =>
                    {
                        if (EventTimeManager.CheckEventExChangeTime(model.EventID, (GameDataManager.EventType)GameDataManager.Instance.eventData.collectEventData[model.EventID].event_type))
                        {
                            // Gems are compared as free plus paid from GameDataManager's userData.
                            // A shortfall opens the shop offer instead of the confirmation.
                            if (GameDataManager.Instance.userData.PurchaseFree +
                                GameDataManager.Instance.userData.PurchasePaid <
                                GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_purchase_once)
                            {
                                MakeNotMoneyPopup();
                            }
                            else
                            {
                                // Gem draws pass use_type 2; draw_type is 1 here and 2 for the
                                // ten-draw button below.
                                MakeMoneyPopup(GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_purchase_once, 1, 2, "1");
                            }
                        }
                        else
                        {
                            MakeEventEndPopup(null);
                        }
                    })
                    .AddTo(this);

            GemTreasureBattleTenBtn.OnClickAsObservable()
                .Where(x => !isDown && Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                    .Subscribe(_ =>
                    {
                        if (EventTimeManager.CheckEventExChangeTime(model.EventID, (GameDataManager.EventType)GameDataManager.Instance.eventData.collectEventData[model.EventID].event_type))
                        {
                            if (GameDataManager.Instance.userData.PurchaseFree +
                                GameDataManager.Instance.userData.PurchasePaid <
                                GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_purchase_tenth)
                            {
                                MakeNotMoneyPopup();
                            }
                            else
                            {
                                MakeMoneyPopup(GameDataManager.Instance.eventData.collectEventData[model.EventID].treasure_battle_data.treasure_battle_purchase_tenth, 2, 2, "10");
                            }
                        }
                        else
                        {
                            MakeEventEndPopup(null);
                        }
                    })
                    .AddTo(this);

            // Leaving locks the screen through isDown and the back handler first, sets ResultPhase
            // 2, then changes to the MultiLoby scene. The hardware back event registered below
            // does the same steps.
            BackBtn.OnClickAsObservable()
                .Where(x => !isDown && Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                    .Subscribe(_ =>
                    {
                        BackButtonManager.Instance.SetEneble(false);
                        isDown = true;
                        RootAnimator.SetInteger("ResultPhase", 2);
                        GameSceneManager.Instance.ChangeScene(SCENE_NAME.MultiLoby);
                    })
                    .AddTo(this);

            BackButtonManager.Instance.SetEvent(this, () =>
            {
                BackButtonManager.Instance.SetEneble(false);
                isDown = true;
                RootAnimator.SetInteger("ResultPhase", 2);
                GameSceneManager.Instance.ChangeScene(SCENE_NAME.MultiLoby);
            });
        }
        /// <summary>
        /// Tells the user the event has ended. The popup can be closed with its positive button or
        /// the back key; both paths wait for the close animation, then re-enable input, run the
        /// optional action and destroy the popup.
        /// </summary>
        private void MakeEventEndPopup(Action action)
        {
            // Placed under the UI canvas with unit scale at the centre, with sizeDelta cleared.
            GameObject pop = Instantiate(Popup01Mid);
            RectTransform rect = pop.GetComponent<RectTransform>();
            rect.SetParent(GameUIManager.Instance.Canvas.transform);
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            rect.sizeDelta = Vector2.zero;
            var pc = pop.GetComponent<PopupObjects>();

            pc.titleText.text = "確認";
            pc.detailText.text = "イベントが終了しました。";

            // First() makes the button act once; TakeUntilDestroy(this) and AddTo(pop) end the
            // subscription when this screen or the popup is destroyed.
            pc.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
            {
                // Lobby and back input stay locked until the close animation ends, so a second tap
                // during the animation does nothing.
                LobbyButtonManager.Instance.isDown = true;
                BackButtonManager.Instance.DeleteLastEvent();
                BackButtonManager.Instance.SetEneble(false);

                // The follow-up runs only after the animator's "PopupFlag" bool turns false, i.e.
                // once the close animation has finished.
                pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    BackButtonManager.Instance.SetEneble(true);
                    LobbyButtonManager.Instance.isDown = false;
                    if (action != null) action();
                    Destroy(pop);
                });
            }).AddTo(pop);

            // Back-key path for the same popup, with an OK sound effect.
            BackButtonManager.Instance.SetEvent(this, () =>
            {
                LobbyButtonManager.Instance.isDown = true;
                BackButtonManager.Instance.SetEneble(false);

                pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    BackButtonManager.Instance.SetEneble(true);
                    LobbyButtonManager.Instance.isDown = false;
                    if (action != null) action();
                    Destroy(pop);
                });

            }, SE_NAME.OK_SMALL);
        }
        //ジェム課金用のポップアップ
        public void MakeMoneyPopup(int use_num, int draw_type, int use_type, string num)
        {
            // Gem confirmation popup. draw_type (1 one draw, 2 ten draws) and use_type (2 for gems
            // in the callers) are posted as they are; use_num and num only feed the question text.
            GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
            pop.transform.SetParent(GameUIManager.Instance.Canvas.transform);
            GameUIManager.Instance.InitRectTransform(pop, Vector3.one);
            var pc = pop.GetComponent<PopupObjects>();

            var OkBtn = pc.positiveBtn;
            var CancelBtn = pc.negativeBtn;
            pc.positiveText.text = "はい";
            pc.negativeText.text = "いいえ";

            // One-shot confirm filtered like the screen buttons, without the isDown check.
            OkBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                .First()
                .Subscribe(_ =>
                {
                    // The exchange window is checked again at confirm time. If it closed while the
                    // popup was open, the event-end popup opens instead and nothing is posted.
                    if (EventTimeManager.CheckEventExChangeTime(model.EventID, (GameDataManager.EventType)GameDataManager.Instance.eventData.collectEventData[model.EventID].event_type))
                    {
                        BackButtonManager.Instance.SetEneble(false);
                        isDown = true;
                        // Request body: event id, draw count type and payment type, all as
                        // strings.
                        Dictionary<string, string> postData = new Dictionary<string, string>()
                    {
                        { "eid",model.EventID.ToString()},
                        { "draw_type",draw_type.ToString()},
                        { "use_type",use_type.ToString()}
                    };


                        // Runs on this component, so the request and its callbacks stop if this
                        // screen is destroyed. EndAction runs on success and ErrorAction on error.
                        StartCoroutine(GameDataManager.Instance.gachaItemConnectData.Load(postData, EndAction, ErrorAction));
                        // The popup closes while the request runs; the back event it registered is
                        // removed before the popup is destroyed.
                        pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            BackButtonManager.Instance.DeleteLastEvent();
                            Destroy(pop);
                        });
                    }
                    else
                    {
                        MakeEventEndPopup(null);
                    }
                });
            // Cancel closes the popup, removes its back event and gives back control to the back
            // button, without posting anything.
            CancelBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                .First()
                .Subscribe(_ =>
                {
                    BackButtonManager.Instance.SetEneble(false);
                    pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        BackButtonManager.Instance.DeleteLastEvent();
                        BackButtonManager.Instance.SetEneble(true);
                        Destroy(pop);
                    });
                });

            // Back-key path: it closes the popup the same way as cancel.
            BackButtonManager.Instance.SetEvent(this, () =>
            {
                BackButtonManager.Instance.SetEneble(false);
                pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    BackButtonManager.Instance.SetEneble(true);
                    Destroy(pop);
                });

            }, () => { });
            pc.titleText.text = "確認";
            // Text is set after the handlers. Example: use_num 300 and num "10" ask whether to use
            // 300 gems for 10 treasure battles.
            pc.detailText.text = "ジェムを" + use_num.ToString() + "個使用して、\nトレジャーバトルを" + num.ToString() + "回行いますか？";
        }
        //アイテム使用用のポップアップ
        public void MakeItemPopup(string name, int use_num, int draw_type, int use_type, string num)
        {
            // Works like MakeMoneyPopup but names the event item and its count. Callers pass
            // use_type 1 for item draws.
            GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
            pop.transform.SetParent(GameUIManager.Instance.Canvas.transform);
            GameUIManager.Instance.InitRectTransform(pop, Vector3.one);
            var pc = pop.GetComponent<PopupObjects>();

            var OkBtn = pc.positiveBtn;
            var CancelBtn = pc.negativeBtn;
            pc.positiveText.text = "はい";
            pc.negativeText.text = "いいえ";

            OkBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                .First()
                .Subscribe(_ =>
                {
                    if (EventTimeManager.CheckEventExChangeTime(model.EventID, (GameDataManager.EventType)GameDataManager.Instance.eventData.collectEventData[model.EventID].event_type))
                    {
                        BackButtonManager.Instance.SetEneble(false);
                        isDown = true;
                        Dictionary<string, string> postData = new Dictionary<string, string>()
                        {
                            { "eid",model.EventID.ToString()},
                            { "draw_type",draw_type.ToString()},
                            { "use_type",use_type.ToString()}
                        };

                        StartCoroutine(GameDataManager.Instance.gachaItemConnectData.Load(postData, EndAction, ErrorAction));

                        pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            BackButtonManager.Instance.DeleteLastEvent();
                            Destroy(pop);
                        });

                    }
                    else
                    {
                        MakeEventEndPopup(null);
                    }
                });
            CancelBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                .First()
                .Subscribe(_ =>
                {
                    BackButtonManager.Instance.SetEneble(false);
                    pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        BackButtonManager.Instance.DeleteLastEvent();
                        BackButtonManager.Instance.SetEneble(true);
                        Destroy(pop);
                    });
                });

            BackButtonManager.Instance.SetEvent(this, () =>
            {
                BackButtonManager.Instance.SetEneble(false);
                pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    BackButtonManager.Instance.SetEneble(true);
                    Destroy(pop);
                });

            }, () => { });
            pc.titleText.text = "確認";
            pc.detailText.text = name + "を" + use_num.ToString() + "個使用して、\nトレジャーバトルを" + num.ToString() + "回行いますか？";
        }


        /// <summary>
        /// Success path of a draw: it sets ResultPhase 2 and loads the GachaItem scene again, so
        /// Start rebuilds the screen from the stored draw response.
        /// </summary>
        private void EndAction()
        {
            RootAnimator.SetInteger("ResultPhase", 2);
            GameSceneManager.Instance.ChangeScene(SCENE_NAME.GachaItem);
        }

        /// <summary>
        /// Error path of a draw: it unlocks the back button and the screen buttons so the user can
        /// try again.
        /// </summary>
        private void ErrorAction()
        {
            BackButtonManager.Instance.SetEneble(true);
            isDown = false;
        }

        //イベントポイントの通信周りの変化をさせるコルーチン開始
        void EventPointStart()
        {
            // Skip stays hidden during the 0.5 s pause before counting starts.
            Skip.gameObject.SetActive(false);
            // Started and stopped by name, which lets EventPointProductionSkip stop it with
            // StopCoroutine("EventPointProduction").
            StopCoroutine("EventPointProduction");
            StartCoroutine("EventPointProduction");
        }

        //最初のイベント通過
        IEnumerator EventPointProduction()
        {
            yield return new WaitForSeconds(0.5f);
            // Binds Skip to EventPointProductionSkip for the counting stage.
            SetSkip(EventPointProductionSkip);
            SetSkip(EventPointProductionSkip);

            // Counting starts from the model's pre-draw point total.
            long haveEventPoint = model.event_before_point;
            long havePoint = 0;
            if (GameDataManager.Instance.userEventItemData.Data.ContainsKey(model.EventID))
            {
                if (GameDataManager.Instance.userEventItemData.Data[model.EventID].ContainsKey(model.EventItemID))
                {
                    havePoint = GameDataManager.Instance.userEventItemData.Data[model.EventID][model.EventItemID].num;
                }
                else
                {
                    havePoint = 0;
                }
            }


            // Points still to move from the "get" label to the "have" label.
            long getEventPoint = model.EventItemCount;
            //後者側のイベントポイント増やし系
            PlayBack = CriSoundManager.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.CrystalCount);
            // Base step is earned points / 30 / target frame rate in integer division, clamped to
            // at least 1. Example: 9000 points at 30 fps gives 9000/30 = 300, then 300/30 = 10; 50
            // points at 60 fps gives 0, which becomes 1. A negative frame rate also makes it 1.
            long up = getEventPoint / 30 / Application.targetFrameRate < 1 ? 1 : getEventPoint / 30 / Application.targetFrameRate;
            long upValue = up;
            // One step per frame while points remain, with the count sound playing.
            while (getEventPoint > 0)
            {
                yield return Waits.Wait;
                // When the step would overshoot, the remainder moves instead and the loop ends. An
                // exact match goes through the else branch and also reaches 0.
                if (getEventPoint - upValue < 0)
                {
                    haveEventPoint += getEventPoint;
                    getEventPoint = 0;
                }
                else
                {
                    getEventPoint -= upValue;
                    haveEventPoint += upValue;
                }
                // The step grows by the base step every frame, so the count speeds up: with base
                // 10 it moves 10, 20, 30…, and 9000 points take about 42 frames.
                upValue += up;
                GetPointValueText.text = getEventPoint.ToString();
                HavePointValueText.text = haveEventPoint.ToString();
            }
            // Stops the count sound started before the loop.
            PlayBack.Stop();

            GetPointValueText.text = "0";

            // The final "have" value is the stored count of EventItemID from userEventItemData,
            // not the counted sum. It is "0" when the event or item entry is missing.
            if (GameDataManager.Instance.userEventItemData.Data.ContainsKey(model.EventID))
            {
                if (GameDataManager.Instance.userEventItemData.Data[model.EventID].ContainsKey(model.EventItemID))
                {
                    HavePointValueText.text = GameDataManager.Instance.userEventItemData.Data[model.EventID][model.EventItemID].num.ToString();
                }
                else
                {
                    HavePointValueText.text = "0";
                }
            }
            else
            {
                HavePointValueText.text = "0";
            }

            // StartCoroutine runs GachaItemProduction at once up to its first wait, so Skip is
            // already rebound to EndProduction before this flag is set.
            StartCoroutine(GachaItemProduction());
            IsEventPointProductionEnd = true;

        }

        /// <summary>
        /// Skip handler for the counting stage. Once counting has finished it does nothing;
        /// otherwise it stops the sound and the counting coroutine, shows the final labels and
        /// starts the item stage. GachaItemProduction's own guard keeps that stage from starting
        /// twice.
        /// </summary>
        void EventPointProductionSkip()
        {
            if (IsEventPointProductionEnd)
            {
                return;
            }
            PlayBack.Stop();
            StopCoroutine("EventPointProduction");
            GetPointValueText.text = "0";
            if (GameDataManager.Instance.userEventItemData.Data.ContainsKey(model.EventID))
            {
                if (GameDataManager.Instance.userEventItemData.Data[model.EventID].ContainsKey(model.EventItemID))
                {
                    HavePointValueText.text = GameDataManager.Instance.userEventItemData.Data[model.EventID][model.EventItemID].num.ToString();
                }
                else
                {
                    HavePointValueText.text = "0";
                }
            }
            else
            {
                HavePointValueText.text = "0";
            }
            StartCoroutine(GachaItemProduction());
        }

        //当たりアイテム周りの初期化
        void GachaItemInit()
        {
            // One slot per drawn asset, in order. AddAssets is read at the same index, so it needs
            // at least as many entries as DrawAssets.
            for (int i = 0; i < model.DrawAssets.Count; i++)
            {
                DropItems[i].SetActive(true);
                // Cover image chosen by the asset's BoxType, offset by 1 into EngramSprite.
                DropItems[i].GetComponent<GachaItemObject>().Engram.GetComponent<Image>().sprite = EngramSprite[model.DrawAssets[i].BoxType - 1];
                DropItems[i].GetComponent<GachaItemObject>().controller = this;
                DropItems[i].GetComponent<GachaItemObject>().MyAssetType = model.DrawAssets[i].TypeID;
                DropItems[i].GetComponent<GachaItemObject>().MyAssetID = model.DrawAssets[i].ID;
                DropItems[i].GetComponent<GachaItemObject>().SetDetailPopBtn();
                // The added asset's type and id are kept on the slot next to the drawn asset; the
                // reveal compares the two types to pick the badge.
                DropItems[i].GetComponent<GachaItemObject>().MyAddAssetType = model.AddAssets[i].TypeID;
                DropItems[i].GetComponent<GachaItemObject>().MyAddAssetID = model.AddAssets[i].ID;
            }
        }

        //イベントポイントの演出が全部終わったときに呼ばれる
        IEnumerator GachaItemProduction()
        {
            // Both the natural end of counting and EventPointProductionSkip start this coroutine;
            // the flag lets only the first call run ProductionCoroutine.
            if (IsGachaItemProductionStart)
            {
                yield break;
            }
            IsGachaItemProductionStart = true;

            // The instance is stored before it starts, so EndProduction can stop it.
            Coroutine = ProductionCoroutine();
            yield return StartCoroutine(Coroutine);


        }

        /// <summary>
        /// Reveals the slots one by one. Each slot takes 0.3 s plus 0.5 s, so ten items take 8 s,
        /// followed by a final 1 s pause before the result phase begins.
        /// </summary>
        IEnumerator ProductionCoroutine()
        {
            // From here a Skip tap calls EndProduction, which reveals everything at once.
            SetSkip(EndProduction);

            //渡された情報に応じて当たりアイテムとの演出開始
            for (int i = 0; i < model.DrawAssets.Count; i++)
            {
                CriSoundManager.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RuneGet);
                // The material texture and the slot's image are both set to whiteTex before the
                // item icon loads into the slot.
                ItemMat.SetTexture("_MainTex", whiteTex);
                DropItems[i].GetComponent<GachaItemObject>().DropItemRoot.SetActive(true);
                yield return new WaitForSeconds(0.3f);
                DropItems[i].GetComponent<GachaItemObject>().DropItem.texture = whiteTex;
                DropItems[i].GetComponent<GachaItemObject>().Engram.SetActive(false);

                // Loads the drawn asset's icon into the slot's DropItem image by type and id.
                GameManager.Instance.IconLoader.DownLoadRawImage(DropItems[i].GetComponent<GachaItemObject>().DropItem, model.DrawAssets[i].TypeID, model.DrawAssets[i].ID, true);

                // A unit prize whose added asset has a different type shows the tear badge with
                // the added asset's count. Otherwise a plain "×n" is shown only when more than one
                // was drawn.
                if (DropItems[i].GetComponent<GachaItemObject>().MyAssetType == (int)TYPE.UNIT && DropItems[i].GetComponent<GachaItemObject>().MyAssetType != DropItems[i].GetComponent<GachaItemObject>().MyAddAssetType)
                {
                    DropItems[i].GetComponent<GachaItemObject>().Tear.SetActive(true);
                    DropItems[i].GetComponent<GachaItemObject>().TearText.text = model.AddAssets[i].Count.ToString();
                }
                else if (model.DrawAssets[i].Count > 1)
                {
                    DropItems[i].GetComponent<GachaItemObject>().NumText.gameObject.SetActive(true);
                    DropItems[i].GetComponent<GachaItemObject>().NumText.text = "×" + model.DrawAssets[i].Count.ToString();
                }
                // Pause before the next slot, which paces the reveal.
                yield return new WaitForSeconds(0.5f);
            }
            // Same ending as EndProduction: it sets the animator to the result phase, hides Skip
            // and marks everything as shown.
            yield return new WaitForSeconds(1);
            //最後の演出処理
            RootAnimator.SetBool("TapSkipFlag", true);
            RootAnimator.SetInteger("ResultPhase", 1);
            Skip.gameObject.SetActive(false);
            // Public flag set only here and in EndProduction.
            isAllProductionEnd = true;

            // isOverArtifact lets the excess popup open at most once, whichever of this coroutine
            // or EndProduction reaches the end.
            if (!isOverArtifact)
            {
                isOverArtifact = true;

                // over_falg 1 means the model carries an over_message whose title and detail go to
                // the excess-item popup.
                if (model.over_falg == 1)
                {
                    GameUIManager.Instance.ctrlPopup.MakeExcessItemPopup(GameUIManager.Instance.Canvas, model.over_message.title, model.over_message.detail);
                }
            }
        }

        /// <summary>
        /// Skip handler for the item stage. It stops the count sound and the running reveal, then
        /// brings every slot, including ones already revealed, into its final state with the same
        /// texture, icon and badge rules as ProductionCoroutine.
        /// </summary>
        void EndProduction()
        {
            PlayBack.Stop();
            // Coroutine is assigned before ProductionCoroutine starts, and that coroutine is what
            // binds Skip to this method, so it is set when a skip tap arrives.
            if (Coroutine != null)
            {
                StopCoroutine(Coroutine);
            }

            for (int i = 0; i < model.DrawAssets.Count; i++)
            {
                GachaItemObject item = DropItems[i].GetComponent<GachaItemObject>();
                ItemMat.SetTexture("_MainTex", whiteTex);
                item.DropItemRoot.SetActive(true);
                DropItems[i].GetComponent<GachaItemObject>().DropItem.texture = whiteTex;
                item.Engram.SetActive(false);
                // Each slot's own animator gets TapSkipFlag so it can jump to its revealed state.
                item.DropItemRoot.GetComponent<Animator>().SetBool("TapSkipFlag", true);
                GameManager.Instance.IconLoader.DownLoadRawImage(DropItems[i].GetComponent<GachaItemObject>().DropItem.GetComponent<RawImage>(), model.DrawAssets[i].TypeID, model.DrawAssets[i].ID, true);

                if (DropItems[i].GetComponent<GachaItemObject>().MyAssetType == (int)TYPE.UNIT && DropItems[i].GetComponent<GachaItemObject>().MyAssetType != DropItems[i].GetComponent<GachaItemObject>().MyAddAssetType)
                {
                    DropItems[i].GetComponent<GachaItemObject>().Tear.SetActive(true);
                    DropItems[i].GetComponent<GachaItemObject>().TearText.text = model.AddAssets[i].Count.ToString();
                }
                else if (model.DrawAssets[i].Count > 1)
                {
                    DropItems[i].GetComponent<GachaItemObject>().NumText.gameObject.SetActive(true);
                    DropItems[i].GetComponent<GachaItemObject>().NumText.text = "×" + model.DrawAssets[i].Count.ToString();
                }
            }
            //最後の演出処理
            RootAnimator.SetBool("TapSkipFlag", true);
            RootAnimator.SetInteger("ResultPhase", 1);
            Skip.gameObject.SetActive(false);
            isAllProductionEnd = true;
            if (!isOverArtifact)
            {
                isOverArtifact = true;

                if (model.over_falg == 1)
                {
                    GameUIManager.Instance.ctrlPopup.MakeExcessItemPopup(GameUIManager.Instance.Canvas, model.over_message.title, model.over_message.detail);
                }
            }
        }

        /// <summary>
        /// Binds Skip to one action for one tap. Taps are ignored while isSkip is set, during a
        /// multi-touch, or while Escape is held.
        /// </summary>
        void SetSkip(UnityAction action)
        {
            // Turning Skip off ends any earlier binding through TakeUntilDisable. Turning it back
            // on lets the new subscription be the only one that fires.
            Skip.gameObject.SetActive(false);
            Skip.gameObject.SetActive(true);
            // First() drops the binding after one tap; AddTo(Skip) disposes it if the button is
            // destroyed.
            Skip.OnClickAsObservable()
                .Where(x => !isSkip && Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                .First()
                .TakeUntilDisable(Skip).
                Subscribe(_ =>
                {
                    if (action != null)
                    {
                        action();
                    }
                })
                .AddTo(Skip);
        }

        /// <summary>
        /// Sets the flag that SetSkip's filter checks.
        /// </summary>
        void IsSkip(bool on)
        {
            isSkip = on;
        }

        /// <summary>
        /// Reads the same flag.
        /// </summary>
        bool GetIsSkip()
        {
            return isSkip;
        }

        //ジェムの所持が足りない時に呼ばれる
        public void MakeNotMoneyPopup()
        {
            // Shown when free plus paid gems are below the chosen gem cost, with yes/no buttons
            // set up like the confirmation popups.
            GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
            pop.transform.SetParent(GameUIManager.Instance.Canvas.transform);
            GameUIManager.Instance.InitRectTransform(pop, Vector3.one);
            var pc = pop.GetComponent<PopupObjects>();
            var okBtn = pc.positiveBtn;
            var cancelBtn = pc.negativeBtn;
            pc.positiveText.text = "はい";
            pc.negativeText.text = "いいえ";
            // "Yes" closes the popup first, then opens the shop UI with an empty callback.
            okBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                .First()
                .Subscribe(_ =>
                {
                    BackButtonManager.Instance.SetEneble(false);
                    pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        BackButtonManager.Instance.DeleteLastEvent();
                        BackButtonManager.Instance.SetEneble(true);
                        Destroy(pop);
                        GameUIManager.Instance.ctrlShop.MakeShopUI(delegate ()
                        {
                        });
                    });
                });
            cancelBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && (!Input.GetKey(KeyCode.Escape)))
                .First()
                .Subscribe(_ =>
                {
                    BackButtonManager.Instance.SetEneble(false);
                    pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        BackButtonManager.Instance.DeleteLastEvent();
                        BackButtonManager.Instance.SetEneble(true);
                        Destroy(pop);
                    });
                });
            BackButtonManager.Instance.SetEvent(this, () =>
            {
                BackButtonManager.Instance.SetEneble(false);
                pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    BackButtonManager.Instance.SetEneble(true);
                    Destroy(pop);
                });

            }, () => { });
            pc.titleText.text = "ジェム不足";
            pc.detailText.text = "ジェムが足りません。\nジェムを購入しますか？";
        }


        public GameObject RunePopup;
        public GameObject AccePopup;
        public GameObject EventItemPopup;
        public GameObject ItemPopup;
        public GameObject UserIconPopup;
        public GameObject UnitDetailPopup;

        /// <summary>
        /// Cost labels filled by Init from treasure_battle_data, each as "×" plus the amount.
        /// </summary>
        [SerializeField]
        public Text ItemOnceText;
        [SerializeField]
        public Text ItemTenText;
        [SerializeField]
        public Text GemOnceText;
        [SerializeField]
        public Text GemTenText;

        /// <summary>
        /// Shown only when the matching fever confirmation flag in treasure_battle_data equals 1.
        /// </summary>
        [SerializeField]
        public GameObject ConfirmFeverTimeItemObj;
        [SerializeField]
        public GameObject ConfirmFeverTimeGemObj;
        /// <summary>
        /// Shortage markers shown when held items are below the one-draw or ten-draw cost.
        /// </summary>
        [SerializeField]
        public GameObject PoorItemOnce;
        [SerializeField]
        public GameObject PoorItemTenth;


        /// <summary>
        /// Ensures the excess-item popup is opened at most once per screen.
        /// </summary>
        bool isOverArtifact = false;
        /// <summary>
        /// Set once the reveal has finished, either naturally or through EndProduction.
        /// </summary>
        public bool isAllProductionEnd = false;
        public GameObject WeaponDetail;

    }



}
