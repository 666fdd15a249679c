/*
 * Shows a guild's pending join requests as pages of up to twenty rows and lets the user accept or
 * reject each one. Init keeps the caller's request list, draws the current page with MakeList and
 * wires the arrow, close and back-key handlers. Each row is handed this controller and its
 * request. Confirming in the accept or reject popup starts the Approve coroutine. Approve posts
 * the chosen status, shows a result popup on success, refills the shared list from the response
 * and redraws the page. The back button manager is disabled around rebuilds, requests and close
 * animations, and each popup registers a back event that its buttons remove again.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Guild
{
    /// <summary>
    /// ギルド加入申請リストコントローラクラス.
    /// </summary>
    public class GuildApplicantListController : MonoBehaviourCustom
    {
        /// <summary>ギルド加入申請の最大値.</summary>
        const int maxNum = 20;

        /// <summary>ギルド加入申請 承認 URL 定数.</summary>
        const string guildApproveUrl = "api/guild/request/set/status";

        /// <summary>リストベース.</summary>
        public GameObject ListBase;
        /// <summary>ギルド加入申請 ゼロ 文字テキスト.</summary>
        public GameObject NotApplicantTextObj;
        /// <summary>閉じるボタン.</summary>
        public Button CancelBtn;
        /// <summary>スクロールバー.</summary>
        public Scrollbar scroll_bar;
        /// <summary>スクロールビューボディ.</summary>
        public GameObject Content;
        /// <summary>リストにデータがない時のオブジェクト.</summary>
        public GameObject EmptyObj;
        /// <summary>右にページ移動するボタン.</summary>
        public Button RightBtn;
        /// <summary>左にページ移動するボタン.</summary>
        public Button LeftBtn;
        /// <summary>ページ数テキスト.</summary>
        public Text PageNumText;

        /// <summary>現在ページ数.</summary>
        private int nowPageNum;
        /// <summary>作成中.</summary>
        private bool isMake;
        /// <summary>枠がしまるアニメーション.</summary>
        public OnEventWaitAnimator closeAnim;

        /// <summary>加入申請リスト.</summary>
        public List<GuildRequestData> GuildRequestDataList = new List<GuildRequestData>();

        /// <summary>ベースポップコントローラ.</summary>
        GuildBasePopupController CtrlBasePop;

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="ctrlBasePop">必須： ベースポップコントローラ.</param>
        /// <param name="list">必須： リスト.</param>
        public void Init(GuildBasePopupController ctrlBasePop, List<GuildRequestData> list)
        {
            // 参照を保存.
            CtrlBasePop = ctrlBasePop;
            // The list is kept by reference, not copied, so UpdateList later clears and refills
            // the caller's own list instance.
            GuildRequestDataList = list;

            // リスト作成.
            MakeList();

            // 左矢印ボタンを押したとき.
            this.LeftBtn.OnClickAsObservable().Where(_ => !this.isMake && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // MakeList disables the left arrow on the first page, so a click here comes from a
                // later page. The isMake filter drops clicks that arrive while a page is being
                // rebuilt.
                nowPageNum--;
                MakeList();
            }).AddTo(this);

            // 右矢印ボタンを押したとき(押されるボタン).
            this.RightBtn.OnClickAsObservable().Where(_ => !this.isMake && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // The index is not bounded here because MakeList clamps it to the last page. For
                // example, 45 requests give three pages, so an index of 3 becomes 2.
                nowPageNum++;
                MakeList();
            }).AddTo(this);

            // 閉じるボタンを押したとき.
            this.CancelBtn.OnClickAsObservable().Where(_ => !this.isMake && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // DeleteLastEvent pairs with the SetEvent call at the end of this Init. The back
                // button stays disabled until the close animation has finished and the object is
                // gone.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                // Destruction waits until the PopupFlag close animation ends. Only then is the
                // back button enabled again.
                this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(this.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // バックボタンを押したとき.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                // Runs the same close sequence as the close button, but starts it from the device
                // back key.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(this.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }

        /// <summary>
        /// 初期化(ギルド情報画面(join_form)，ギルド申請画面から呼ぶ用)
        /// </summary>
        /// <param name="list">リスト.</param>
        /// <param name="action">アクション.</param>
        public void Init(List<GuildRequestData> list, System.Action action)
        {
            // 参照を保存.
            GuildRequestDataList = list;

            // リスト作成.
            MakeList();

            // 左矢印ボタンを押したとき.
            this.LeftBtn.OnClickAsObservable().Where(_ => !this.isMake && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // Paging works as in the first Init. CtrlBasePop is never set on this path, so
                // Approve skips its SetButtonInteractable step when the list was opened this way.
                nowPageNum--;
                MakeList();
            }).AddTo(this);

            // 右矢印ボタンを押したとき(押されるボタン).
            this.RightBtn.OnClickAsObservable().Where(_ => !this.isMake && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                nowPageNum++;
                MakeList();
            }).AddTo(this);

            // 閉じるボタンを押したとき.
            this.CancelBtn.OnClickAsObservable().Where(_ => !this.isMake && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                // Unlike the close callback, the caller's action runs immediately, before the
                // close animation starts and before the popup is destroyed.
                action();
                this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(this.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // バックボタンを押したとき.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                // The back key also runs the action before the close animation.
                action();
                this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(this.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }

        /// <summary>
        /// リスト作成.
        /// </summary>
        public void MakeList()
        {
            // 一度ボタンを押させない様に.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            // isMake blocks the arrow and close handlers while rows are rebuilt. Because MakeList
            // is synchronous, the flag is true only during this call.
            this.isMake = true;

            int _maxPageNum = 1;
            // Page count is the count divided by 20, rounded up, with at least one page. 0
            // requests give 1 page, 20 give 1, 40 give 2, and 45 give 3 because 45 % 20 = 5, so 45
            // / 20 + 1 = 3.
            if (GuildRequestDataList.Count % maxNum > 0 || GuildRequestDataList.Count < maxNum)
            {
                _maxPageNum = (GuildRequestDataList.Count / maxNum) + 1;
            }
            else
            {
                // Only exact multiples of 20 from 20 upward reach this branch, for example 40
                // requests give 40 / 20 = 2 pages.
                _maxPageNum = GuildRequestDataList.Count / maxNum;
            }

            // データがなければ、「該当するユーザーはいません。」のテキストを表示
            if (GuildRequestDataList.Count < 1)
            {
                // With no requests, the empty message is shown and the page label below still
                // reads 1/1.
                EmptyObj.SetActive(true);
            }
            else
            {
                EmptyObj.SetActive(false);
            }

            // 現在ページ数が最大ページ数を超えていたら、編集する.
            if (nowPageNum > _maxPageNum - 1)
            {
                // Only the upper bound is clamped, which keeps the page valid after the list
                // shrinks. For example, on index 2 with 41 requests, one approval leaves 40
                // requests and two pages, so the index drops to 1.
                nowPageNum = _maxPageNum - 1;
            }

            // 表示数を超えていたら.
            if (GuildRequestDataList.Count > maxNum)
            {
                // 現在ページ数が0だったら.
                if (nowPageNum == 0)
                {
                    // Arrows are only usable when there is more than one page. On the first page
                    // only the right arrow works.
                    this.LeftBtn.interactable = false;
                    this.RightBtn.interactable = true;
                }
                // 現在ページ数が最後のページだったら.
                else if (nowPageNum + 1 == _maxPageNum)
                {
                    // This is the last page, for example index 2 of 3 pages, since 2 + 1 == 3.
                    this.LeftBtn.interactable = true;
                    this.RightBtn.interactable = false;
                }
                else
                {
                    this.LeftBtn.interactable = true;
                    this.RightBtn.interactable = true;
                }
            }
            else
            {
                // Twenty or fewer requests fit on a single page, so both arrows stay disabled.
                this.LeftBtn.interactable = false;
                this.RightBtn.interactable = false;
            }

            // ページ番号テキストの反映.
            PageNumText.text = (nowPageNum + 1).ToString() + "/" + _maxPageNum;

            // リストを消す.
            Transform[] _Transforms = this.Content.GetComponentsInChildren<Transform>();
            // GetComponentsInChildren returns Content's own transform plus every descendant. The
            // name check keeps the container while each row and the objects under it are
            // destroyed.
            foreach (Transform _Transform in _Transforms)
            {
                if (_Transform.name == "Content")
                {
                    continue;
                }
                else
                {
                    // Destroy takes effect at the end of the frame, so the old rows and the new
                    // ones created below exist together until then.
                    Destroy(_Transform.gameObject);
                }
            }

            // リストのスクロールを最上部へ移動.
            scroll_bar.value = 1.0f;

            int _count = 0;
            // Rows for page p start at index p * 20. For example, with 45 requests, page index 1
            // draws indices 20 to 39 and page index 2 draws 40 to 44.
            for (int i = (this.nowPageNum * maxNum); i < GuildRequestDataList.Count; i++)
            {
                // Stops after 20 rows even when more requests follow.
                if (_count > maxNum - 1)
                {
                    break;
                }

                // Each row is a clone of the ListBase template placed under Content.
                GameObject _item = GameObject.Instantiate(ListBase) as GameObject;
                _item.transform.SetParent(Content.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(_item);

                // Each row receives this controller together with its own request entry.
                _item.GetComponent<GuildApplicantListBaseController>().Init(this, GuildRequestDataList[i]);

                _count++;
            }

            // Releases the two guards that were set at the top of the method.
            this.isMake = false;
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }

        /// <summary>
        /// 申請承認ポップ作成.
        /// </summary>
        /// <param name="data">必須： データ.</param>
        /// <param name="ctrlPop">
        /// ユーザープロフィールポップコントローラ(ギルド情報画面(join_form)から呼ばれたとき必要)
        /// </param>
        public void MakeApprovePopup(GuildRequestData data, UserProfielPopupController ctrlPop = null)
        {
            // ポップアップ生成.
            GameObject pop = (GameObject)GameObject.Instantiate(Resources.Load("Popup02Medium"));
            // The confirmation popup is parented directly under the shared canvas.
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "承認確認";
            // The message combines the applicant's name with the guild term from the server
            // config.
            com.detailText.text =
                data.user_data.user_name + "の" +
                    GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name +
                    "への加入を承認しますか？";
            com.positiveText.text = "承認";

            // 承認ボタンを押したとき.
            com.positiveBtn.OnClickAsObservable().
                Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // The subscription is bound with AddTo(this), so it lives as long as the list
                // controller, not as long as the popup.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                // The coroutine runs on this list controller rather than on the popup, so
                // destroying the popup below does not stop the request. The Approve enum value is
                // sent as the int status.
                StartCoroutine(this.Approve(data, (int)GuildRequestStatus.Approve, ctrlPop));

                // The close animation plays while the request is still in flight.
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // 閉じるボタンを押したとき.
            com.negativeBtn.OnClickAsObservable().
                Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // Cancelling sends nothing. The popup's back event is removed before its close
                // animation starts.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    //開いているポップアップを手前に持ってくる
                    if (ctrlPop != null)
                    {
                        ctrlPop.unitCamera.depth = 100;
                    }
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // バックボタンを押したとき.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                // The back key closes the popup like the cancel button, and no request is sent.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    //開いているポップアップを手前に持ってくる
                    if (ctrlPop != null)
                    {
                        ctrlPop.unitCamera.depth = 100;
                    }
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }

        /// <summary>
        /// 申請不許可ポップ作成.
        /// </summary>
        /// <param name="data">必須： データ.</param>
        /// <param name="ctrlPop">ユーザープロフィールポップコントローラ(ギルド情報画面(join_form)から呼ばれたとき必要)</param>
        public void MakeNonApprovePopup(GuildRequestData data, UserProfielPopupController ctrlPop = null)
        {
            // ポップアップ生成.
            GameObject pop = (GameObject)GameObject.Instantiate(Resources.Load("Popup02Medium"));
            // Uses the same two-button resource as the approval popup.
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "破棄確認";
            // Follows the same flow as the approval popup, but the message names only the
            // applicant.
            com.detailText.text = data.user_data.user_name + "の加入申請を破棄しますか？";
            com.positiveText.text = "破棄";

            // 破棄ボタンを押したとき.
            com.positiveBtn.OnClickAsObservable().
                Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                // Sends the UnApprove status, and the list controller again owns the coroutine.
                StartCoroutine(this.Approve(data, (int)GuildRequestStatus.UnApprove, ctrlPop));

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // 閉じるボタンを押したとき.
            com.negativeBtn.OnClickAsObservable().
                Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // Cancelling sends nothing and restores the profile popup's camera after closing.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    //開いているポップアップを手前に持ってくる
                    if (ctrlPop != null)
                    {
                        ctrlPop.unitCamera.depth = 100;
                    }
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // バックボタンを押したとき.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                // The back key closes the popup without sending a request.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    //開いているポップアップを手前に持ってくる
                    if (ctrlPop != null)
                    {
                        ctrlPop.unitCamera.depth = 100;
                    }
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }

        /// <summary>
        /// リストを更新.
        /// </summary>
        /// <param name="json">JSON.</param>
        private void UpdateList(JsonData json)
        {
            // Clears the same list instance the caller passed to Init before refilling it. If the
            // response has no request array, the list stays empty and MakeList shows the empty
            // message.
            GuildRequestDataList.Clear();

            // ギルドリクエスト作成.
            if (json["data"].KeyExists("request") && json["data"]["request"] != null &&
                json["data"]["request"].IsArray)
            {
                // Each array entry becomes one GuildRequestData filled by its Set method, kept in
                // server order.
                for (int r_count = 0; r_count < json["data"]["request"].Count; r_count++)
                {
                    GuildRequestData request = new GuildRequestData();
                    request.Set(json["data"]["request"][r_count]);
                    GuildRequestDataList.Add(request);
                }
            }
        }

        /// <summary>
        /// 加入承認に関して.
        /// </summary>
        /// <param name="data">データ.</param>
        /// <param name="type">
        /// 許可タイプ (1:承認　2:不許可).
        /// </param>
        /// <param name="ctrlPop">
        /// コントローラーポップ.
        /// </param>
        private IEnumerator Approve(GuildRequestData data, int type, UserProfielPopupController ctrlPop = null)
        {
            // ボタンを押させない処理.
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            // Now Loading.MakeSmallLoadingWindow.
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            // 今回のAPIに必要になるパラメータを設定.
            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            // guild_id comes from the player's current guild data and request_id from the chosen
            // request.
            QueryParams.Add("guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
            QueryParams.Add("request_id", data.id.ToString());
            // The status is the int value of the GuildRequestStatus passed in by the popup.
            QueryParams.Add("status", type.ToString());

            // ダウンロードを開始する.
            using (NetworkManager.NetworkResponse nr =
                Singleton<NetworkManager>.Instance.Download(
                    Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildApproveUrl, QueryParams,
                    true, true))
            {
                // Polls once per frame until the response is done, because yield return 0 waits
                // one frame.
                while (!nr.IsDone)
                {
                    // ダウンロード完了まで待つ.
                    yield return 0;
                }

                //承認もしくは否認した際、ギルドの最大人数を超えていないか確認したいので
                //ギルド情報を更新する
                if (CtrlBasePop != null)
                {
                    // Runs only when the first Init set CtrlBasePop. It comes before the error
                    // check, so it also runs when the request fails.
                    CtrlBasePop.SetButtonInteractable();
                }

                // エラーがなければ完了ポップを作る.
                if (nr.Error == null)
                {
                    // The completion popup appears only on success. On error, no message is shown
                    // here, but the list is still rebuilt below, from the response's data if any.
                    switch (type)
                    {
                        case (int)GuildRequestStatus.Approve:
                            // The result popup gets a null action, so its OK button only closes
                            // it.
                            this.Make01MidPopup("確認", "申請を承認しました。", null);
                            break;
                        case (int)GuildRequestStatus.UnApprove:
                            this.Make01MidPopup("確認", "申請を破棄しました。", null);
                            break;
                    }
                }

                //参照しているポップアップを閉じる
                if (ctrlPop != null)
                {
                    // Closes the profile popup the request came from, whether the request
                    // succeeded or failed.
                    ctrlPop.Close();
                }

                // Refreshes the guild top screen through its controller after every finished
                // request, regardless of error.
                Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();

                // リストを更新.
                if (nr.JsonData != null && nr.JsonData.KeyExists("data"))
                {
                    // The list is replaced only when the response has a data key. Otherwise
                    // MakeList redraws the unchanged list and clamps the page if needed.
                    this.UpdateList(nr.JsonData);
                }
                this.MakeList();

                //ボタンを押させるようにする.
                Singleton<BackButtonManager>.Instance.SetEneble(true);

                // The loading window is removed last. The response itself is disposed when the
                // using block ends.
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        /// <summary>
        /// 一ボタンの中サイズポップ生成.
        /// </summary>
        /// <param name="titleText">タイトルテキスト.</param>
        /// <param name="detailText">詳細テキスト.</param>
        /// <param name="action">アクション.</param>
        public void Make01MidPopup(string titleText, string detailText, System.Action action)
        {
            // ポップアップ生成.
            GameObject pop = (GameObject)GameObject.Instantiate(Resources.Load("Popup01Medium"));
            // This one-button popup is parented under the canvas, like the confirmation popups.
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = titleText;
            com.detailText.text = detailText;

            // OKボタンを押したとき.
            com.positiveBtn.OnClickAsObservable().
                Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                // The optional action runs after the close animation and before the popup is
                // destroyed.
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // バックボタンを押したとき.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                // The back key closes the popup the same way and still runs the action.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }
    }
}
