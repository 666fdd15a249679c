/*
 * Runs a guild treasure popup. Init takes a TicketResponseData, fills in the item name, the held
 * count and the remaining box count, decides which draw buttons get covered by empty overlays, and
 * wires every button. The draw buttons open a confirmation popup whose positive button sends
 * draw_type, use_count and schedule_id through gachaItemConnectData; on success the game switches
 * to the GachaItem scene. The reset button asks for confirmation, calls the reset endpoint and
 * feeds the returned data into Set, which the box confirmation popup also gets as its callback, so
 * response_data is the state they all share. Each popup registers a BackButtonManager event and
 * removes it when its own buttons close it, and the hint button opens an info popup with an
 * embedded web view that ClosePopup tears down.
 */
namespace Guild
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UniRx;

    public class GuildTreasurePopupController : MonoBehaviourCustom
    {
        /// <summary>
        /// Relative path; Reset puts the server program path from GameDataManager in front of it.
        /// </summary>
        private const string reset_url = "api/guild/treasure/reset";

        public Button HintBtn;
        public Button CancelBtn;
        public RawImage OneIconImage;
        public Text OneText;
        public Text OneBtnText;
        public Button OneBtn;
        public RawImage TexIconImage;
        public Text TenText;
        public Text TenBtnText;
        public Button TenBtn;
        public RawImage IconImage;
        public Text ItemNameText;
        public Text HaveText;
        public GameObject OneEmptyObj;
        public Text OneEmptyText;
        public GameObject TenEmptyObj;
        public Text TenEmptyText;
        public GameObject Parent;
        public OnEventWaitAnimator closeAnim;

        public Button BoxConfBtn;
        public Button BoxResetBtn;
        public Text RemainBoxNumText;

        public GameObject BoxCheckPopPre;

        /// <summary>
        /// Stored by Init and refreshed in place by Set; it is null until Init runs, so Set and
        /// every popup builder depend on Init having been called first.
        /// </summary>
        private TicketResponseData response_data;

        public GameObject WebObject;
        public GameObject InfoPopup;

        /// <summary>
        /// Found by name inside the info popup by InitPopup; its size and local position become the
        /// web view margins.
        /// </summary>
        private RectTransform WebViewAreaRect;
        private GameObject webObj;
        /// <summary>
        /// Non-null while the info popup is open, which blocks a second one; ClosePopup clears it
        /// together with webObj and com.
        /// </summary>
        private GameObject InfoPopupObj;

        private WebViewManager com;

        private Button okButton;

        /// <summary>
        /// Redraws the popup from a server JSON payload after a reset or a box change. Unlike Init,
        /// it first restores the reset button, the overlays and the ten-draw labels to their
        /// defaults, because the popup may already be showing an older state.
        /// </summary>
        public void Set(LitJson.JsonData json)
        {
            this.response_data.UpdateData(json);
            this.BoxResetBtn.interactable = true;
            this.OneEmptyObj.SetActive(false);
            this.TenEmptyObj.SetActive(false);
            this.OneEmptyText.gameObject.SetActive(true);
            this.TenEmptyText.gameObject.SetActive(true);
            this.TenText.text = "×10";
            this.TenBtnText.text = "10";

            // Reset is disabled whenever remaining_count equals max_remaining_count; otherwise it
            // stays enabled from the line above.
            if (this.response_data.max_remaining_count == this.response_data.remaining_count)
            {
                this.BoxResetBtn.interactable = false;
            }

            this.RemainBoxNumText.text = this.response_data.remaining_count.ToString();
            this.HaveText.text = GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, this.response_data.treasure_battle.item_id).num.ToString();
            // Decision tree on r = remaining_count and n = held count: both at least 10 keeps the
            // default ×10 labels; otherwise the branches below shrink the ten-draw count or cover
            // buttons.
            if (this.response_data.remaining_count > 0)
            {
                if (GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, this.response_data.treasure_battle.item_id).num < 10 || this.response_data.remaining_count < 10)
                {
                    if (GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, this.response_data.treasure_battle.item_id).num < 2 || this.response_data.remaining_count < 2)
                    {
                        // Inside the r > 0 branch only n can fail this test, so it means no items
                        // are held: both draw buttons are covered and their texts stay visible.
                        if (GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, this.response_data.treasure_battle.item_id).num < 1 || this.response_data.remaining_count < 1)
                        {
                            this.OneEmptyObj.SetActive(true);
                            this.TenEmptyObj.SetActive(true);
                        }
                        else
                        {
                            // Here n and r are both at least 1 and one of them is 1, so only the
                            // one-draw is possible. The ten-draw overlay is always shown, with its
                            // text hidden when r < n: for example r=1, n=5 hides it, while n=1,
                            // r=5 keeps it.
                            if (this.response_data.remaining_count < GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, this.response_data.treasure_battle.item_id).num)
                            {
                                this.TenEmptyText.gameObject.SetActive(false);
                            }

                            this.TenEmptyObj.SetActive(true);
                        }
                    }
                    else
                    {
                        // Both values are at least 2 and at least one is below 10, so the ten-draw
                        // labels show the smaller of r and n. For example n=4, r=7 gives ×4; r=3,
                        // n=8 gives ×3; equal values go to the else branch and show the same
                        // number.
                        if (this.response_data.remaining_count < GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, this.response_data.treasure_battle.item_id).num)
                        {
                            this.TenText.text = "×" + this.response_data.remaining_count.ToString();
                            this.TenBtnText.text = this.response_data.remaining_count.ToString();
                        }
                        else
                        {
                            this.TenText.text = "×" + GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, this.response_data.treasure_battle.item_id).num.ToString();
                            this.TenBtnText.text = GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, this.response_data.treasure_battle.item_id).num.ToString();
                        }
                    }
                }
            }
            else
            {
                // The box is empty: both overlays are shown with their text objects hidden, unlike
                // the no-items case above, where the texts stay visible.
                this.OneEmptyText.gameObject.SetActive(false);
                this.TenEmptyText.gameObject.SetActive(false);
                this.OneEmptyObj.SetActive(true);
                this.TenEmptyObj.SetActive(true);
            }
        }

        /// <summary>
        /// Call once right after the popup is instantiated. It stores data, starts loading the
        /// decorative asset bundle, fills the labels, applies the same overlay tree as Set, loads
        /// the icons, and subscribes every button plus the back-button event.
        /// </summary>
        public void Init(TicketResponseData data)
        {
            this.response_data = data;

            this.StartCoroutine(this.DownLoadPre());

            // The name comes from the item master keyed by the treasure_battle item_id; the same
            // lookup builds the confirmation text later.
            this.ItemNameText.text = GameDataManager.Instance.itemData.itemData[this.response_data.treasure_battle.item_id].name;
            this.RemainBoxNumText.text = data.remaining_count.ToString();
            this.HaveText.text = GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, data.treasure_battle.item_id).num.ToString();

            if (this.response_data.max_remaining_count == this.response_data.remaining_count)
            {
                this.BoxResetBtn.interactable = false;
            }

            // Same tree as in Set, reading data directly. Init does not reset TenText or
            // TenBtnText, so when both counts are 10 or more the prefab's own labels remain.
            if (data.remaining_count > 0)
            {
                if (GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, data.treasure_battle.item_id).num < 10 || data.remaining_count < 10)
                {
                    if (GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, data.treasure_battle.item_id).num < 2 || data.remaining_count < 2)
                    {
                        if (GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, data.treasure_battle.item_id).num < 1 || data.remaining_count < 1)
                        {
                            this.OneEmptyObj.SetActive(true);
                            this.TenEmptyObj.SetActive(true);
                        }
                        else
                        {
                            if (data.remaining_count < GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, data.treasure_battle.item_id).num)
                            {
                                this.TenEmptyText.gameObject.SetActive(false);
                            }

                            this.TenEmptyObj.SetActive(true);
                        }
                    }
                    else
                    {
                        if (data.remaining_count < GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, data.treasure_battle.item_id).num)
                        {
                            this.TenText.text = "×" + data.remaining_count.ToString();
                            this.TenBtnText.text = data.remaining_count.ToString();
                        }
                        else
                        {
                            this.TenText.text = "×" + GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, data.treasure_battle.item_id).num.ToString();
                            this.TenBtnText.text = GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, data.treasure_battle.item_id).num.ToString();
                        }
                    }
                }
            }
            else
            {
                this.OneEmptyText.gameObject.SetActive(false);
                this.TenEmptyText.gameObject.SetActive(false);
                this.OneEmptyObj.SetActive(true);
                this.TenEmptyObj.SetActive(true);
            }

            if (this.response_data.max_remaining_count == this.response_data.remaining_count)
            {
                this.BoxResetBtn.interactable = false;
            }

            // Loads the same item icon into the header image and both draw-button images.
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.IconImage, 2, data.treasure_battle.item_id, false);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.OneIconImage, 2, data.treasure_battle.item_id, false);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.TexIconImage, 2, data.treasure_battle.item_id, false);

            // Every click stream here skips taps made with two or more touches and clicks while
            // Escape is held; AddTo(this) disposes the subscription when this popup is destroyed.
            this.HintBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                this.CreateWebView(data.treasure_battle.url);
            }).AddTo(this);

            this.OneBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // A single draw always uses one item and sends draw_type 1.
                this.MakeTreasureBattlePop(1, 1, response_data.schedule_id);
            }).AddTo(this);

            this.TenBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // The count is the held number capped at 10, then capped again by remaining_count.
                // For example 15 held and 7 left gives 10, then 7; this path sends draw_type 2.
                int num = GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, data.treasure_battle.item_id).num >= 10 ? 10 : GameDataManager.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, data.treasure_battle.item_id).num;
                if (data.remaining_count < num)
                {
                    num = data.remaining_count;
                }

                this.MakeTreasureBattlePop(num, 2, response_data.schedule_id);
            }).AddTo(this);

            this.BoxConfBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                this.MakeBoxCheckPopup();
            }).AddTo(this);

            this.BoxResetBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                this.MakeBoxResetPopup();
            }).AddTo(this);

            this.CancelBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // Blocks the back button during the close animation and removes the event
                // registered below, then re-enables it once the object is destroyed.
                BackButtonManager.Instance.SetEneble(false);

                BackButtonManager.Instance.DeleteLastEvent();

                this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(this.gameObject);

                    BackButtonManager.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // The back-button path closes the popup the same way, but without calling
            // DeleteLastEvent.
            BackButtonManager.Instance.SetEvent(this,
                () =>
                {
                    BackButtonManager.Instance.SetEneble(false);

                    this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(this.gameObject);

                        BackButtonManager.Instance.SetEneble(true);
                    });
                },
                null);
        }

        /// <summary>
        /// Opens the box confirmation popup on the main canvas. It gets the box infos, counts,
        /// schedule_id and gold flag, plus Set as its callback so it can redraw this popup with new
        /// data.
        /// </summary>
        public void MakeBoxCheckPopup()
        {
            GameObject pop = Instantiate(this.BoxCheckPopPre);
            pop.transform.SetParent(GameUIManager.Instance.Canvas.transform);
            GameUIManager.Instance.InitRectTransform(pop, Vector3.one);
            pop.GetComponent<GuildTreasureBoxConfController>().Init(response_data.box_infos, response_data.remaining_count, response_data.max_remaining_count, response_data.schedule_id, response_data.gold_remaining_flag, this.Set);
        }

        /// <summary>
        /// index is both the number of items used and the number of battles, and type becomes
        /// draw_type. The popup is parented to this object, so destroying this popup also removes
        /// it.
        /// </summary>
        public void MakeTreasureBattlePop(int index, int type, int schedule_id)
        {
            GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
            pop.transform.SetParent(this.gameObject.transform);
            GameUIManager.Instance.InitRectTransform(pop, Vector3.one);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "確認";
            // Counts above 1 get a text that also states the number of battles; a count of 1 gets
            // the shorter text.
            if (index > 1)
            {
                com.detailText.text = GameDataManager.Instance.itemData.itemData[response_data.treasure_battle.item_id].name + "を" + index.ToString() + "枚使用して\nトレジャーバトルを" + index.ToString() + "回行いますか？";
            }
            else
            {
                com.detailText.text = GameDataManager.Instance.itemData.itemData[response_data.treasure_battle.item_id].name + "を" + index.ToString() + "枚使用して\nトレジャーバトルを行いますか？";
            }

            // Starts the draw request and closes the confirmation at once; EndAction or
            // ErrorAction runs when the request finishes.
            com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                Dictionary<string, string> nameValue = new Dictionary<string, string>();
                nameValue.Add("draw_type", type.ToString());
                nameValue.Add("use_count", index.ToString());
                nameValue.Add("schedule_id", schedule_id.ToString());

                this.StartCoroutine(GameDataManager.Instance.gachaItemConnectData.LoadGuildTreasure(nameValue, this.EndAction, this.ErrorAction));

                pop.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);
                });
            }).AddTo(this);

            com.negativeBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                BackButtonManager.Instance.SetEneble(false);

                BackButtonManager.Instance.DeleteLastEvent();

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);

                    BackButtonManager.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // Lets the back button close this confirmation; registered after the popup's own
            // buttons are wired.
            BackButtonManager.Instance.SetEvent(this,
                () =>
                {
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(pop);

                        BackButtonManager.Instance.SetEneble(true);
                    });
                },
                null);
        }

        /// <summary>
        /// Builds the reset confirmation from the same Popup02Medium resource; the wording gets an
        /// extra warning line when gold_remaining_flag is 1.
        /// </summary>
        private void MakeBoxResetPopup()
        {
            GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
            pop.transform.SetParent(this.gameObject.transform);
            GameUIManager.Instance.InitRectTransform(pop, Vector3.one);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "BOXをリセット";

            if (this.response_data.gold_remaining_flag == 1)
            {
                com.detailText.text = "金の宝箱からドロップするアイテムが残っています。\n本当にBOXをリセットしますか？\n"
                                    + "※BOXをリセットすると\n収録されている景品が初期状態にもどります。";
            }
            else
            {
                com.detailText.text = "BOXをリセットしますか？\n"
                                    + "※BOXをリセットすると\n収録されている景品が初期状態にもどります。";
            }

            com.positiveBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(x =>
                {
                    // The confirmation popup is passed along so Reset can close it only after the
                    // server has answered.
                    this.StartCoroutine(this.Reset(pop));
                }).AddTo(this);

            com.negativeBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(x =>
                {
                    BackButtonManager.Instance.SetEneble(false);

                    BackButtonManager.Instance.DeleteLastEvent();

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(pop);

                        BackButtonManager.Instance.SetEneble(true);
                    });
                }).AddTo(this);

            BackButtonManager.Instance.SetEvent(this,
                () =>
                {
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(pop);

                        BackButtonManager.Instance.SetEneble(true);
                    });
                },
                null);
        }

        /// <summary>
        /// Blocks the back button, shows a loading window, posts schedule_id to the reset endpoint,
        /// then redraws both the guild top screen and this popup from the response's data node.
        /// </summary>
        private IEnumerator Reset(GameObject pop)
        {
            BackButtonManager.Instance.SetEneble(false);
            GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            QueryParams.Add("schedule_id", this.response_data.schedule_id.ToString());
            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(GameDataManager.Instance.GetServerProgramPath() + reset_url, QueryParams, true, true, null, true))
            {
                // Polls once per frame until the response completes; after that the data node is
                // read with no error branch.
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
                // Redraws the overlays, counts and reset button from the reset result before the
                // completion popup appears.
                this.Set(nr.JsonData["data"]);

                BackButtonManager.Instance.SetEneble(false);

                // Removes the confirmation's back event before Make01MidPopup registers its own;
                // doing it the other way round would remove the new event instead.
                BackButtonManager.Instance.DeleteLastEvent();

                // The completion text is the message field returned by the server.
                this.Make01MidPopup("完了", nr.JsonData["data"]["message"].ToString());

                pop.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);

                    BackButtonManager.Instance.SetEneble(true);
                });

                // The loading window is removed last, after the result popup exists.
                GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        /// <summary>
        /// Single-button popup on the main canvas; its button and the back button both animate it
        /// closed, destroy it and re-enable the back button.
        /// </summary>
        public void Make01MidPopup(string titleText, string detailText)
        {
            GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
            pop.transform.SetParent(GameUIManager.Instance.Canvas.transform);
            GameUIManager.Instance.InitRectTransform(pop, Vector3.one);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = titleText;
            com.detailText.text = detailText;

            com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                BackButtonManager.Instance.SetEneble(false);

                BackButtonManager.Instance.DeleteLastEvent();

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);

                    BackButtonManager.Instance.SetEneble(true);
                });
            }).AddTo(this);

            BackButtonManager.Instance.SetEvent(this,
                () =>
                {
                    BackButtonManager.Instance.SetEneble(false);

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(pop);

                        BackButtonManager.Instance.SetEneble(true);
                    });
                },
                null);
        }

        /// <summary>
        /// Shows a placeholder under Parent and a small loading window, loads a prefab from a fixed
        /// asset bundle path, places the instance under Parent, then removes both placeholders.
        /// </summary>
        private IEnumerator DownLoadPre()
        {
            UIAssetLoadController load = this.Parent.GetComponent<UIAssetLoadController>();
            load.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L64x64, this.Parent.transform, null);

            GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

            // Polls each frame like Reset; the asset is cast straight to GameObject once the load
            // is done.
            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/Object/bo0003_pre", true, false, 0, string.Empty))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                GameObject pre = (GameObject)Instantiate(nr.AssetBundle);
                pre.transform.SetParent(this.Parent.transform);
                GameUIManager.Instance.InitRectTransform(pre, Vector3.one);
                load.DestroyAssetLoadObj();
                load.DestroyAssetLoadParentObj();

                GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        /// <summary>
        /// Runs after a successful draw request. The scene change is requested first, then this
        /// popup plays its close animation, is destroyed and re-enables the back button.
        /// </summary>
        private void EndAction()
        {
            GameSceneManager.Instance.ChangeScene(SCENE_NAME.GachaItem);

            this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(this.gameObject);

                BackButtonManager.Instance.SetEneble(true);
            });
        }

        /// <summary>
        /// Only re-enables the back button; the popup stays open, so the player can try again or
        /// cancel.
        /// </summary>
        private void ErrorAction()
        {
            BackButtonManager.Instance.SetEneble(true);
        }

        private void CreateWebView(string url)
        {
            // Started by method name, which passes url as the coroutine's single argument.
            this.StartCoroutine("CreateWebViewCoroutine", url);
        }

        private IEnumerator CreateWebViewCoroutine(string url)
        {
            // Allows only one info popup at a time; ClosePopup sets InfoPopupObj back to null.
            if (InfoPopupObj != null)
            {
                yield break;
            }

            CriSoundManager.Instance.PlaySystemSE(CriSoundModel.SystemSE.Info);

            this.InfoPopupObj = Instantiate(InfoPopup);
            InfoPopupObj.transform.SetParent(GameUIManager.Instance.Canvas.transform);

            GameUIManager.Instance.InitRectTransform(this.InfoPopupObj, Vector3.one);
            InfoPopupObj.transform.localPosition = Vector3.zero;
            // Removes a UserPolicyManager component if the instantiated prefab has one.
            var userPolicy = InfoPopupObj.GetComponent<UserPolicyManager>();
            if (userPolicy != null)
            {
                Destroy(userPolicy);
                userPolicy = null;
            }

            // InitPopup runs synchronously until its first yield, so WebViewAreaRect and okButton
            // are already assigned when the margins below are computed.
            this.StartCoroutine(this.InitPopup(InfoPopupObj));

            this.webObj = (GameObject)Instantiate(this.WebObject);
            this.webObj.transform.position = Vector3.zero;
            com = webObj.GetComponent<WebViewManager>();

            // Attaches a WebViewDestroyReflesh to the popup, holding the web view manager and
            // object.
            var dr = InfoPopupObj.AddComponent<WebViewDestroyReflesh>();
            dr.manager = this.webObj.GetComponent<WebViewManager>();
            dr.WebObj = this.webObj;

            bool isEnd = false;
            // Top, bottom, left and right margins come from WebViewAreaRect's size and position;
            // GetInfoHTML calls back when it is done, which ends the wait loop below.
            this.StartCoroutine(GetInfoHTML(Singleton<NetworkManager>.Instance.GetWebviewUrl(url, true),
                                   GameUIManager.Instance.GetHeightSize(true, this.WebViewAreaRect.sizeDelta.y, this.WebViewAreaRect.localPosition.y),
                                   GameUIManager.Instance.GetHeightSize(false, this.WebViewAreaRect.sizeDelta.y, this.WebViewAreaRect.localPosition.y),
                                   GameUIManager.Instance.GetWidthSize(true, this.WebViewAreaRect.sizeDelta.x, this.WebViewAreaRect.localPosition.x),
                                   GameUIManager.Instance.GetWidthSize(false, this.WebViewAreaRect.sizeDelta.x, this.WebViewAreaRect.localPosition.x),
                                   () =>
                                   {
                                       isEnd = true;
                                   }));

            while (!isEnd)
            {
                yield return 0;
            }

            yield break;
        }

        private IEnumerator InitPopup(GameObject obj)
        {
            // Searches every descendant, inactive ones included, by exact name; if a name is
            // missing, the matching field keeps its previous value.
            Transform[] children = obj.GetComponentsInChildren<Transform>(true);

            foreach (Transform child in children)
            {
                if (child.name == "CloseBtn")
                {
                    this.okButton = child.GetComponent<Button>();
                }
                else if (child.name == "WebViewArea")
                {
                    this.WebViewAreaRect = child.GetComponent<RectTransform>();
                }
            }

            // For the first second after opening, the back button is blocked and the close button
            // has no handler yet.
            BackButtonManager.Instance.SetEneble(false);

            yield return new WaitForSeconds(1f);

            BackButtonManager.Instance.SetEneble(true);

            // First() makes the close handler fire once; tying it to InfoPopupObj disposes it when
            // the popup is destroyed.
            this.okButton.OnClickAsObservable().First().Subscribe(x =>
            {
                BackButtonManager.Instance.DeleteLastEvent();

                this.ClosePopup();
            }).AddTo(this.InfoPopupObj);

            // Registers ClosePopup as the back-button action for the info popup.
            BackButtonManager.Instance.SetEvent(this, this.ClosePopup, null);
        }

        private void ClosePopup()
        {
            // Does nothing unless the popup, the manager and the web object all exist, so a second
            // close has no effect.
            if (this.InfoPopupObj == null || com == null || webObj == null)
            {
                return;
            }

            // Reflesh is called on the manager before its object is destroyed; nulling the fields
            // lets CreateWebViewCoroutine open a new popup later.
            com.Reflesh();
            com = null;
            Destroy(this.webObj);
            this.webObj = null;
            Destroy(this.InfoPopupObj);
            this.InfoPopupObj = null;
        }

        /// <summary>
        /// Waits 0.3 seconds, gives the URL and the four margins to com, waits one more frame, then
        /// runs endAction. It relies on com having been set by CreateWebViewCoroutine before it
        /// starts.
        /// </summary>
        public IEnumerator GetInfoHTML(string url, int top, int bot, int left, int right, System.Action endAction)
        {
            yield return new WaitForSeconds(0.3f);

            com.WebSet(url, top, bot, left, right);

            yield return 0;

            endAction();
        }
    }
}
