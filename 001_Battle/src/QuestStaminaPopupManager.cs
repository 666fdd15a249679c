/// <summary>
/// QuestStaminaPopupManager
/// クエスト受注前のスタミナ不足・回復ポップアップのクラス
/// </summary>
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using LitJson;

/// <summary>
/// Walks the player through the screens shown before a quest when stamina falls short: a shortage
/// prompt, a choice between items and gems, a confirmation, a server request, and then a result
/// popup. MyPopup is the popup currently in charge, and PrevMyPopup keeps the item-select popup
/// while a confirmation sits on top of it. The whole object is destroyed once the quest can start
/// or the player backs out.
/// </summary>
public class QuestStaminaPopupManager : MonoBehaviour {
	//クエストに必要なスタミナ
	public int Stamina;
	/// <summary>
	/// Prefabs used to build the popups. Here only StaminaEmptyPre, EmptyPre and ItemSelectPre are
	/// passed to CreatePopup. The result and full-stamina popups are loaded from Resources instead.
	/// </summary>
	public GameObject StaminaEmptyPre;
	public GameObject EmptyPre;
	public GameObject ItemSelectPre;
	public GameObject ChargePointEmptyPre;
	public GameObject ChargePointPre;
	public GameObject StaminaItemBtnPre;

	/// <summary>
	/// The popup this manager currently drives. CreatePopup does nothing while it is non-null, so
	/// flows clear it or move it to PrevMyPopup before opening the next one.
	/// </summary>
	public GameObject MyPopup;
	/// <summary>
	/// Holds the item-select popup while a confirmation popup is open. The negative and back
	/// handlers of the confirmation restore it into MyPopup, and the heal coroutines run its close
	/// animation after a success.
	/// </summary>
	public GameObject PrevMyPopup;

	public AudioClip DecisionSe;
	public AudioClip CancelSe;

	//実行する次の処理
	public Action LastAction;
	/// <summary>
	/// Run by EndNextAction once current stamina covers the quest cost, right after this object is
	/// scheduled for destruction. The object that creates this popup is expected to assign it.
	/// </summary>
	public Action NextAction;
	public MonoBehaviour LastMono;

    /// <summary>
    /// Blocks repeated presses of the confirmation "yes" button while a heal request is running. It
    /// is reset when a popup closes, when the request fails, or when stamina turns out to be full.
    /// </summary>
    public bool isButton = false;

    /// <summary>
    /// Back input stays off from creation until Start has built the first popup and registered its
    /// handlers.
    /// </summary>
    void Awake() {
        //バックボタンを無効
        Singleton<BackButtonManager>.Instance.SetEneble(false);
    }

	private IEnumerator Start() {
		// The rest of Start runs one frame after the first.
		yield return 0;

        //スタミナが空かスタミナ回復しなければクエストを受けれないなら
        if(Stamina <= Singleton<UserDataController>.Instance.StaminaMax + Singleton<UserDataController>.Instance.Stamina && Singleton<UserDataController>.Instance.Stamina < Singleton<UserDataController>.Instance.StaminaMax) {
			// This branch runs when recovery could make the quest playable and stamina is below
			// max. For example, with max 100, current 30 and quest cost 50, 50 <= 130 and 30 <
			// 100, so the shortage prompt appears. A cost of 150 exceeds 130, and a current value
			// of 100 fails the second test; both fall to the cap-shortage message below.
			CreatePopup (StaminaEmptyPre);
			StaminaEmpty ();
        } else {
            //回復してもスタミナが満たない場合
            CreatePopup((GameObject)Resources.Load("Popup01Medium"));
            // This popup has only an OK path. Closing it destroys the popup but leaves this
            // manager object in place.
            PopupObjects MyPopupObjects = MyPopup.GetComponent<PopupObjects>();

            MyPopupObjects.titleText.text = "スタミナ上限不足";
            MyPopupObjects.detailText.text = "スタミナの上限値が足りないため\nこのクエストを受けることができません\n（ジョブクラフトでスタミナ上限値を上げよう）";
            Button PositiveBtn = MyPopupObjects.positiveBtn;

            // Each button stream ignores clicks made with two or more touches or while Escape is
            // held. First() then makes the handler fire once.
            PositiveBtn
                .OnClickAsObservable()
                .Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
                .First()
                .Subscribe(_ => {
                    //イベント登録を消す
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    // Back input is turned off while the close animation plays and turned back on
                    // in its callback, so a back press cannot start a second close halfway
                    // through. The same pattern repeats throughout the class.
                    MyPopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                        () => {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Destroy(MyPopup);
                            MyPopup = null;
                            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        });
                });
            //バックボタンが押された時
            Singleton<BackButtonManager>.Instance.SetEvent(this, 
                () => { 
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    MyPopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                        () => {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Destroy(MyPopup);
                            MyPopup = null;
                        });
                }, SE_NAME.OK_SMALL, () => {} );
        }
        // Turns back input on again, ending the lockout that Awake started.
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// Creates a popup as a child of this object, at the local origin, at unit scale, and with a
    /// zero sizeDelta so the rect matches its anchor area. SetAsLastSibling draws it above its
    /// siblings. If MyPopup is already set, the call is ignored, so callers must null or move
    /// MyPopup first.
    /// </summary>
    void CreatePopup(GameObject prefab) {
		if (MyPopup != null)
			return;

		GameObject obj = Instantiate (prefab);
		obj.transform.SetParent (this.gameObject.transform);

		RectTransform rt = obj.GetComponent<RectTransform> ();
		rt.localPosition = Vector3.zero;
		rt.localScale = Vector3.one;
		rt.sizeDelta = Vector2.zero;
		obj.transform.SetAsLastSibling ();

		MyPopup = obj;
	}

	/// <summary>
	/// Runs as the endAction of both heal coroutines. The component found on MyPopup decides the
	/// branch: a PopupObjects popup (a confirmation) gets one path, and anything else is treated as
	/// the item-select popup.
	/// </summary>
	void EndNextAction(){
		PopupObjects MyPopupObjects = MyPopup.GetComponent<PopupObjects> ();

		// Confirmation path. If stamina now covers the quest, the object is destroyed and the
		// quest continues. If not, the confirmation and the stored item-select popup are both
		// destroyed and one more back event is removed, leaving the manager with no popup.
		if (MyPopupObjects != null) {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            MyPopupObjects.closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
				() => {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    isButton = false;
					if (Stamina <= Singleton<UserDataController>.Instance.Stamina) {
                        Destroy(this.gameObject);
                        // Destroy is deferred to the end of the frame in Unity, so NextAction
                        // still runs after it is requested.
                        NextAction();
					} else {
						if (MyPopup != null) {
							Destroy(MyPopup);
							MyPopup = null;
						}
						if (PrevMyPopup != null) {
							Destroy(PrevMyPopup);
							PrevMyPopup = null;
						}
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					}

				});
		} else {
			// Item-select path. If the heal was still not enough, the shortage prompt is rebuilt
			// so the player can recover again.
			PopupItemSelectController MyPopupObjects2 = MyPopup.GetComponent<PopupItemSelectController> ();

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            MyPopupObjects2.closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
                () => {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					isButton = false;
                    if (Stamina <= Singleton<UserDataController>.Instance.Stamina)
                    {
                        Destroy(this.gameObject);
                        NextAction();
                    }
                    else
                    {
                        CreatePopup(StaminaEmptyPre);
                        StaminaEmpty();
                    }
                });
		}
	}

	/// <summary>
	/// Fills the shortage prompt. "Yes" leads to the recovery choice. "No" and back both close the
	/// prompt and destroy the whole manager. The back handler registered here is removed on the
	/// "no" path before the close starts.
	/// </summary>
	void StaminaEmpty(){
		PopupObjects MyPopupObjects = MyPopup.GetComponent<PopupObjects> ();
		MyPopupObjects.titleText.text = "スタミナ不足";
		MyPopupObjects.detailText.text = "スタミナが不足しています。\n回復アイテムを消費して回復しますか？";
		// Sets a half-second close animation time. Every popup this class fills does the same.
		MyPopupObjects.closeAnim.time = 0.5f;
		MyPopupObjects.positiveText.text = "はい";
		MyPopupObjects.negativeText.text = "いいえ";

		// This stream uses only First(), without Repeat, so after one press the button does
		// nothing until a new popup is built.
		MyPopupObjects.positiveBtn
			.OnClickAsObservable()
            .Where(__ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First()
			.Subscribe (_ => {
				//さらに下のポップアップへ
				CheckStaminaPopup();
			});

		MyPopupObjects.negativeBtn
			.OnClickAsObservable()
            .Where(__ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
			.First()
			.Subscribe (_ => {
                // The "no" handler removes the back event first, since the object is about to be
                // destroyed.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
				MyPopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
					() => {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(this.gameObject);
                    });
			});
        //バックボタンが押された時
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                MyPopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                    () => {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(this.gameObject);
                    });
            }, () => { });
    }

	/// <summary>
	/// Closes the shortage prompt. Once its animation ends, it destroys the prompt, removes its
	/// back event, and opens the item-select popup whichever way IsHaveItem answers.
	/// </summary>
	void CheckStaminaPopup(){
		//アイテムを持っていれば次のポップアップ
		PopupObjects MyPopupObjects = MyPopup.GetComponent<PopupObjects> ();
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        MyPopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
			() => {
				// MyPopup is cleared here so that CreatePopup will accept the item-select prefab.
				Destroy(MyPopup);
                MyPopup = null;
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
				if (IsHaveItem()) {
					//ハートのかけらを使った場合
					CreatePopup(ItemSelectPre);
					SelectRecovery();
				} else {
					//ハートのかけらを持ってなかった場合
					CreatePopup(ItemSelectPre);
					SelectRecovery();
				}
		});
	}

	/// <summary>
	/// Returns true if the stamina-item category holds any entry with a positive count. With id 1
	/// or 2 it only counts that item id; any other id, including the default -1, matches any item.
	/// A missing category returns false.
	/// </summary>
	bool IsHaveItem(int id = -1){
		if (Singleton<GameDataManager>.Instance.userItemData.Data.ContainsKey (ItemCategory.StaminaItem) == false)
			return false;

		foreach(UserItemData data in Singleton<GameDataManager>.Instance.userItemData.Data[ItemCategory.StaminaItem]){
			if (id == 1 || id == 2) {
				if (data.itemId == id && data.num > 0) {
					return true;
				}
			} else {
				if (data.num > 0) {
					return true;
				}
			}
		}

		return false;
	}

    /// <summary>
    /// Wires the item-select popup. UseButton[0] uses item 2, UseButton[1] uses item 1, and
    /// UseButton[2] goes to the gem recovery. Each item button is wired only when the player owns
    /// that item.
    /// </summary>
    private void SelectRecovery()
    {
        PopupItemSelectController select = MyPopup.GetComponent<PopupItemSelectController>();
		select.closeAnim.time = 0.5f;

        // Cancel and back both close this popup and then destroy the whole manager.
        select.CancelButton
            .OnClickAsObservable()
            .Where(__ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First()
            .Subscribe(_ =>
            {
                //イベント登録を消す
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                select.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                    () => {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(this.gameObject);
                    });
            });

		if (IsHaveItem (2)) {
			// First().Repeat() re-subscribes after each click, so the button keeps working and the
			// filter still applies to each press. TakeUntilDestroy(select) ends the stream when
			// the item-select popup is destroyed.
			select.UseButton [0].GetComponent<Button> ()
				.onClick
				.AsObservable ()
                .Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
                .First()
				.Repeat ()
				.TakeUntilDestroy (select)
				.Subscribe (_ => {
					SeleceRecoveryItem (2);
				});
		}
		if (IsHaveItem (1)) {
			select.UseButton [1].GetComponent<Button> ()
				.onClick
				.AsObservable ()
                .Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
                .First()
				.Repeat ()
				.TakeUntilDestroy (select)
                .Subscribe (_ => {
					SeleceRecoveryItem (1);
				});
		}
		// The gem button is always wired. Its confirmation uses the EmptyPre prefab, filled by
		// RecoveryEmpty.
		select.UseButton [2].GetComponent<Button> ()
			.onClick
			.AsObservable ()
            .Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First()
			.Repeat ()
			.TakeUntilDestroy (select)
			.Subscribe (_ => {
				// Moves the item-select popup aside so a confirmation can open on top of it. The
				// same steps appear in SeleceRecoveryItem.
				PrevMyPopup = MyPopup;
                MyPopup = null;
				CreatePopup (EmptyPre);
				RecoveryEmpty ();
			});
        //バックボタンが押された時
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                select.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                    () => {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(this.gameObject);
                    });
            }, () => { });
    }

	/// <summary>
	/// Stacks an item confirmation over the item-select popup, keeping the latter in PrevMyPopup.
	/// </summary>
	void SeleceRecoveryItem(int id){
		PrevMyPopup = MyPopup;
        MyPopup = null;
        CreatePopup (EmptyPre);
		UseRecoverItem (id);
	}

	/// <summary>
	/// Fills the confirmation for one stamina item. Item 1 restores half of StaminaMax; other ids
	/// restore all of it. A successful "yes" runs StaminaHeal and then EndNextAction.
	/// </summary>
	void UseRecoverItem(int id){
        PopupObjects MyPopupObjects = MyPopup.GetComponent<PopupObjects>();
        MyPopupObjects.titleText.text = "回復確認";
		if (id == 1) {
			// Adds a warning when one item 1 cannot cover the quest. Halving uses integer
			// division, so a max of 75 gives 37. For example, with current 10, max 100 and cost
			// 70, 10 + 50 = 60 < 70, so the red note is shown.
			if (Singleton<GameDataManager>.Instance.userData.Stamina + Singleton<GameDataManager>.Instance.userData.StaminaMax/2 < Stamina) {
				MyPopupObjects.detailText.text = Singleton<GameDataManager>.Instance.itemData.itemData [id].name + "を使って、\nスタミナを" + (Singleton<GameDataManager>.Instance.userData.StaminaMax/2).ToString() + "回復しますか？\n<color=red>※1個では現在選択中クエストの\nスタミナを満たせません</color>";
			} else {
				MyPopupObjects.detailText.text = Singleton<GameDataManager>.Instance.itemData.itemData [id].name + "を使って、\nスタミナを" + (Singleton<GameDataManager>.Instance.userData.StaminaMax/2).ToString() + "回復しますか？";
			}
		} else {
			MyPopupObjects.detailText.text = Singleton<GameDataManager>.Instance.itemData.itemData [id].name + "を使って、\n全回復しますか？";
		}


		// The owned count stays 0 if no entry matches the id.
		int HasNum = 0;

		foreach (UserItemData data in Singleton<GameDataManager>.Instance.userItemData.Data[ItemCategory.StaminaItem]) {
            if (id == data.itemId) {
                HasNum = data.num;
                break;
            }
		}

		MyPopupObjects.rawImage.GetComponent<GetRawImageIcon> ().LoadImageIcon ("/Image/icon/Item/ci" + id.Complete (4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
		MyPopupObjects.numText.text = HasNum.ToString ();
		MyPopupObjects.closeAnim.time = 0.5f;
		MyPopupObjects.positiveText.text = "はい";
		MyPopupObjects.negativeText.text = "いいえ";

		// This button repeats because a failed or refused heal leaves the confirmation open for
		// another try. isButton stops a second request while one is running.
		MyPopupObjects.positiveBtn
			.OnClickAsObservable()
            .Where(__ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
			.First()
			.Repeat()
			.Subscribe (_ => {
				if(isButton) {
					return;
				}
                isButton = true;
				// At full stamina no request is sent; a separate full-stamina popup explains this.
				if(Singleton<UserDataController>.Instance.Stamina >= Singleton<UserDataController>.Instance.StaminaMax) {
					StaminaFullPopup();
					isButton = false;
				} else {
					StartCoroutine (StaminaHeal (() => {
						EndNextAction ();
					}, id));
				}
			});

		// "No" closes only the confirmation and puts the item-select popup back in MyPopup.
		// PrevMyPopup still refers to it afterwards.
		MyPopupObjects.negativeBtn
			.OnClickAsObservable()
            .Where(__ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First()
			.Subscribe (_ => {
				PopupObjects MyPopupObjects2 = MyPopup.GetComponent<PopupObjects> ();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                MyPopupObjects2.closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
					() => {
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        isButton = false;
						Destroy(MyPopup);
						// Restoring the previous popup keeps later calls such as EndNextAction and
						// StaminaFullPopup working on the item-select popup.
						MyPopup = PrevMyPopup;
				});
			});
        //バックボタンが押された時
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                PopupObjects MyPopupObjects2 = MyPopup.GetComponent<PopupObjects>();
                MyPopupObjects2.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                    () => {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        isButton = false;
                        Destroy(MyPopup);
                        MyPopup = PrevMyPopup;
                    });
            }, () => { });
    }

	/// <summary>
	/// Fills the gem confirmation. The shown total is free plus paid gems. "Yes" calls
	/// CheckChargePointPopup, and "no" or back close this popup and restore the previous one.
	/// </summary>
	void RecoveryEmpty(){
		PopupObjects MyPopupObjects = MyPopup.GetComponent<PopupObjects> ();
		MyPopupObjects.titleText.text = "スタミナ回復";
		MyPopupObjects.detailText.text = "ジェムを10個使って、\nスタミナを全回復しますか？";
		MyPopupObjects.numText.text = (Singleton<UserDataController>.Instance.PurchaseFree+Singleton<UserDataController>.Instance.PurchasePaid).ToString();
		MyPopupObjects.closeAnim.time = 0.5f;
		MyPopupObjects.positiveText.text = "はい";
		MyPopupObjects.negativeText.text = "いいえ";

		// Repeats so that "yes" can be pressed again while this popup stays open.
		MyPopupObjects.positiveBtn
			.OnClickAsObservable()
            .Where(__ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First()
			.Repeat()
			.Subscribe (_ => {
				CheckChargePointPopup();
			});

		// Removes the back event before closing, since this popup is going away.
		MyPopupObjects.negativeBtn
			.OnClickAsObservable()
            .Where(__ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
			.First()
			.Subscribe (_ => {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
				MyPopupObjects.closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
					() => {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(MyPopup);
						MyPopup = PrevMyPopup;
					});
			});
        //バックボタンが押された時
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                MyPopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                    () => {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(MyPopup);
                        MyPopup = PrevMyPopup;
                    });
            }, () => { });
    }

	/// <summary>
	/// Needs at least 10 gems in total, the same figure stated in the popup text. With enough gems
	/// and stamina below max, it starts the server recovery. Without enough, it closes the popup
	/// and shows the stamina shop's shortage popup, whose callback rebuilds the gem confirmation.
	/// </summary>
	void CheckChargePointPopup(){
		if (Singleton<UserDataController>.Instance.PurchaseFree + Singleton<UserDataController>.Instance.PurchasePaid >= 10) {
			if(Singleton<UserDataController>.Instance.Stamina >= Singleton<UserDataController>.Instance.StaminaMax) {
				StaminaFullPopup();
			} else {
				// Hands EndAction to GameDataManager before the request starts. EndAction runs the
				// same close-and-shortage steps as the else branch below.
				Singleton<GameDataManager>.Instance.MakeShopAction = EndAction;
				StartCoroutine (StaminaHealCharge (() => {
					EndNextAction ();
				}));
			}
		} else {
			PopupObjects MyPopupObjects = MyPopup.GetComponent<PopupObjects> ();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            MyPopupObjects.closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
				() => {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(MyPopup);
					MyPopup = null;
					// The shortage popup comes from the stamina shop controller. MyPopup is
					// already null at this point, so CreatePopup in the callback can open a new
					// gem confirmation.
					Singleton<GameUIManager>.Instance.ctrlStaminaShop.MakeNotMoneyPopup (() => {
						CreatePopup (EmptyPre);
						RecoveryEmpty ();
					});
				});
		}
	}

	/// <summary>
	/// Closes the current PopupObjects popup and then opens the stamina shop's shortage popup. Its
	/// callback rebuilds the gem confirmation.
	/// </summary>
	void EndAction(){
		PopupObjects MyPopupObjects2 = MyPopup.GetComponent<PopupObjects> ();
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        MyPopupObjects2.closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
			() => {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(MyPopup);
				MyPopup = null;
				Singleton<GameUIManager>.Instance.ctrlStaminaShop.MakeNotMoneyPopup (() => {
					CreatePopup (EmptyPre);
					RecoveryEmpty ();
				});
			});
	}

	/// <summary>
	/// Sends the item id to the stamina-use endpoint and waits for the response one frame at a
	/// time. On success it shows a result popup and waits until that popup is destroyed. On failure
	/// it only clears the loading state and isButton, so the confirmation stays usable.
	/// </summary>
	IEnumerator StaminaHeal(Action endAction, int id){
        // A loading window and isConnect are set while the request is open. Both are cleared when
        // the request ends.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        Dictionary<string ,string> QueryParams = new Dictionary<string, string>();
        QueryParams.Add("item_id", id.ToString());
        Singleton<GameDataManager>.Instance.isConnect = true;
        // The using block disposes the response when the coroutine leaves it, whether it succeeds
        // or fails.
        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/item/stamina/use", QueryParams)) {
			while (!data.IsDone) {
				yield return 0;
			}
			if (data.Error == null) {
                Singleton<GameDataManager>.Instance.isConnect = false;
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                // The result popup is parented to the shared Canvas, not to this object, so its
                // lifetime does not follow this manager.
                GameObject popup = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
				RectTransform rt = popup.GetComponent<RectTransform> ();
				rt.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
				rt.localPosition = Vector3.zero;
				rt.localScale = Vector3.one;
				rt.sizeDelta = Vector2.zero;
				PopupObjects MyPopupObjects = popup.GetComponent<PopupObjects>();

				MyPopupObjects.titleText.text = "回復完了";
				MyPopupObjects.detailText.text = "スタミナを回復しました！";
				Button PositiveBtn = MyPopupObjects.positiveBtn;

                PositiveBtn
                    .OnClickAsObservable()
                    .First()
                    .Subscribe(_ =>
                    {
        	            // endAction (EndNextAction) runs before the close animations start, so the
        	            // stamina check and any NextAction happen first. Then the item-select
        	            // popup kept in PrevMyPopup closes, along with this result popup.
        	            endAction ();
				        PrevMyPopup.GetComponent<PopupItemSelectController>().closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
					        () => {
					        });
				        MyPopupObjects.closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
					        () => {
						        Destroy(popup);
                                popup = null;
					        });
                    });
				//バックボタンが押された時
				Singleton<BackButtonManager>.Instance.SetEvent(this, 
					() => {
						endAction ();
						PrevMyPopup.GetComponent<PopupItemSelectController>().closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
							() => {
							});
						MyPopupObjects.closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
							() => {
								Destroy(popup);
                                popup = null;
							});
					}, SE_NAME.OK_SMALL, () => {} );

				// Keeps the coroutine alive until a close callback sets popup to null.
				while(popup != null){
					yield return 0;
				}
			} else {
				// On error, the loading window and connect flag are cleared, and isButton is reset
				// so "yes" can be pressed again.
				Singleton<GameDataManager>.Instance.isConnect = false;
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				isButton = false;
			}
		}
	}

	/// <summary>
	/// Follows the same flow as StaminaHeal but calls the gem recovery endpoint without query
	/// parameters. Here the close of PrevMyPopup is guarded by a null check.
	/// </summary>
	IEnumerator StaminaHealCharge(Action endAction){
        Singleton<GameDataManager>.Instance.isConnect = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        // The request body is empty. Success is judged only by a null Error.
        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/item/purchase/use")) {
			while (!data.IsDone) {
				yield return 0;
			}
			if (data.Error == null) {
                Singleton<GameDataManager>.Instance.isConnect = false;
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                GameObject popup = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
				RectTransform rt = popup.GetComponent<RectTransform> ();
				rt.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
				rt.localPosition = Vector3.zero;
				rt.localScale = Vector3.one;
				rt.sizeDelta = Vector2.zero;
				PopupObjects MyPopupObjects = popup.GetComponent<PopupObjects>();

				MyPopupObjects.titleText.text = "回復完了";
				MyPopupObjects.detailText.text = "スタミナを回復しました！";
				Button PositiveBtn = MyPopupObjects.positiveBtn;

                PositiveBtn
                    .OnClickAsObservable()
                    .First()
                    .Subscribe(_ =>
                    {
        	            endAction();
                        // PrevMyPopup is checked for null here before its close animation is
                        // started.
                        if (PrevMyPopup != null)
                        {
                            PrevMyPopup.GetComponent<PopupItemSelectController>().closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                                () =>
                                {
                                });
                        }
				        MyPopupObjects.closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
					        () => {
						        Destroy(popup);
                                popup = null;
					        });
                    });
				//バックボタンが押された時
				Singleton<BackButtonManager>.Instance.SetEvent(this, 
					() => {
						endAction ();
                        if (PrevMyPopup != null)
                        {
                            PrevMyPopup.GetComponent<PopupItemSelectController>().closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                                () =>
                                {
                                });
                        }
						MyPopupObjects.closeAnim.WaitBooleanEndEvent ("PopupFlag", false,
							() => {
								Destroy(popup);
                                popup = null;
							});
					}, SE_NAME.OK_SMALL, () => {} );

				// Keeps the coroutine alive until the result popup's close callback clears popup.
				while(popup != null){
					yield return 0;
				}
			}
		}
	}

    //スタミナ満タンのポップアップ
    void StaminaFullPopup()
    {
        // Builds the full-stamina notice on the shared Canvas. InitRectTransform sets it up at
        // unit scale.
        GameObject popup = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

        PopupObjects MyPopupObjects = popup.GetComponent<PopupObjects>();
        Button PositiveBtn = MyPopupObjects.positiveBtn;

        //はいを押したら
        PositiveBtn
            .OnClickAsObservable()
            .Where(__ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First()
            .Subscribe(__ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                //スタミナポップアップを閉じるアニメ
                if (MyPopup != null)
                    MyPopup.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                        () => {
                        });

                MyPopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                    () => {
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        // The OK path removes two back events: the one registered below for this
                        // notice and one registered earlier by the popup underneath. Both popups
                        // are then destroyed.
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(popup);
                        popup = null;
                        Destroy(MyPopup);
                        MyPopup = null;
                    });
            });
        //バックボタンが押された時
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                //スタミナポップアップを閉じるアニメ
                if (MyPopup != null)
                    MyPopup.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                        () => {
                        });

                MyPopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                    () => {
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(popup);
                        popup = null;
                        Destroy(MyPopup);
                        MyPopup = null;
                    });
            }, SE_NAME.OK_SMALL, () => { });

        //あらかじめセットされたテキスト
        MyPopupObjects.titleText.text = "スタミナ満タン";
        // Setting the text after the handlers are wired changes nothing; it only needs to happen
        // before the popup is seen.
        MyPopupObjects.detailText.text = "スタミナが満タンです。\n回復できませんでした。";
    }
}
