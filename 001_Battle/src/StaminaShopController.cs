/*
 * Builds and tears down the stamina popups: a gem purchase confirmation for shop goods, the
 * stamina-full and gem-recovery prompts, a gem-shortage question and a recovery-complete notice.
 * Each popup is instantiated under the GameUIManager canvas, wired with UniRx click streams that
 * ignore clicks made with two or more touches or while Escape is held, and registered with
 * BackButtonManager so the back key also closes it. A typical close disables the back button,
 * waits on the popup's close animation, deletes the last back event, re-enables the back button
 * and destroys the object. The fields checkObj, checkStaminaObj and currentPopup carry the open
 * popups between these callbacks, so later steps such as EndAction and HealCompletionPopup need
 * checkStaminaObj to still be set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

public class StaminaShopController : MonoBehaviourCustom
{
	/// <summary>
	/// Prefab used for the gem-recovery prompt, that is, every MakeNotStaminaPopup type other than
	/// 0.
	/// </summary>
	public GameObject ChargePointPre;
	/// <summary>
	/// Purchase confirmation popup from MakeBuyCheckPopup; it is set to null after
	/// CloseCheckBuyPopupCoroutine destroys it.
	/// </summary>
	GameObject checkObj;
	/// <summary>
	/// The open stamina prompt; while it is non-null MakeNotStaminaPopup refuses to open another
	/// one, and EndAction, HealCompletionPopup and CloseCurrentPopup read it.
	/// </summary>
	GameObject checkStaminaObj;
    /// <summary>
    /// Recovery-complete notice; HealCompletionPopup keeps yielding until this becomes null.
    /// </summary>
    GameObject currentPopup;
	OnEventWaitAnimator shopAnim;
	/// <summary>
	/// Animator from the confirmation popup's "Root" child, driven through its PopupFlag bool.
	/// </summary>
	Animator checkAnim;

	GameObject ShortagePopupObj;

	OnEventWaitAnimator shortageAnim;

	/// <summary>
	/// Maps an item id to the label that shows its owned count; UpdateStaminaItemList only rewrites
	/// ids found here.
	/// </summary>
	Dictionary<int, Text> itemNumTextDic=new Dictionary<int, Text>();

	/// <summary>
	/// False while the confirmation popup animates; the OK filter drops clicks until it is true
	/// again.
	/// </summary>
	bool isAnimEnd=true;

	public GameObject shopPref;
	public GameObject shopBasePref;
	public GameObject popup02;
	public GameObject popup02small;
	public GameObject shopObj{ get; private set;}

    /// <summary>
    /// Writes the owned count of the given id in the stamina item category to its label. An id with
    /// no label is ignored, and an id with no owned entry shows 0.
    /// </summary>
    private void UpdateStaminaItemList(int id)
    {
        if (itemNumTextDic.ContainsKey(id))
        {
            int ownedNum = 0;

            // The loop does not break, so if several entries share the id the last one wins.
            foreach (UserItemData itemData in Singleton<GameDataManager>.Instance.userItemData.Data[ItemCategory.StaminaItem])
            {
                if (itemData.itemId == id)
                {
                    ownedNum = itemData.num;
                }
            }

            itemNumTextDic[id].text = ownedNum.ToString();
        }
    }

    /// <summary>
    /// Fills popup02 by walking every descendant and matching names: TitleText gets the title, Root
    /// supplies checkAnim, a Text under Panel gets the price and goods lines, and BtnRoot under
    /// Btn01 or Btn02 becomes cancel or OK. endAction is passed on to the purchase and expired-sale
    /// paths.
    /// </summary>
    public void MakeBuyCheckPopup(ItemShopGoods goodsData,System.Action endAction)
	{
		checkObj =(GameObject)Instantiate (popup02);
		checkObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(checkObj,Vector3.one);

		//バックボタン
		var targetMono = checkObj.AddComponent<BackButtonTarget> ();

		// GetComponentsInChildren includes the root and, without includeInactive, only active
		// children; a child whose name differs from these is simply left unwired.
		Transform[] children = checkObj.GetComponentsInChildren<Transform>();

		foreach (Transform child in children)
		{
			if (child.name == "TitleText")
			{
				Text titleText= child.GetComponent<Text> ();

				titleText.text = "購入確認";
			}
			else if (child.name == "Root")
			{
				checkAnim = child.GetComponent<Animator> ();
			}
			else if (child.name == "Text"&&child.parent.name=="Panel")
			{
				Text detail = child.GetComponent<Text> ();

				// Price and goods lines are concatenated, so a price of 50 puts 50 in front of the
				// item lines built by GetShopGoodsString.
				detail.text = "ジェム" + goodsData.price + "個消費して\n" + GetShopGoodsString(goodsData) + "買いますか？";
			}
			else if (child.name == "BtnRoot")
			{
				if (child.parent.name == "Btn01")
				{
					CheckNoButton (child.GetComponent<Button> ());
				}
				else if (child.parent.name == "Btn02")
				{
					CheckOkButton (goodsData,child.GetComponent<Button> (),endAction);
				}
			}
		}
        // The back key closes the confirmation popup with the cancel sound, the same as the cancel
        // button.
        Singleton<BackButtonManager>.Instance.SetEvent(targetMono, () =>
        {
            CloseCheckBuyPopup();
        }, SE_NAME.CANCEL, null);
    }

	private void CheckOkButton(ItemShopGoods goodsData,Button button,System.Action endAction)
	{
		// First().Repeat() resubscribes after each accepted click, so the button keeps working for
		// later presses; isAnimEnd also drops presses while the popup animates.
		button.OnClickAsObservable ().Where (_ => isAnimEnd && Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First ().Repeat ().Subscribe (_ => {
			CheckMoney (goodsData,endAction);
		});
	}

	private void CheckNoButton(Button button)
	{
		// Unlike OK, cancel does not wait for isAnimEnd.
		button.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First ().Repeat ().Subscribe (_ => {
			CloseCheckBuyPopup();
		});
	}

	private void CheckMoney(ItemShopGoods goodsData,System.Action endAction)
	{
		StartCoroutine(CheckMoneyCoroutoine (goodsData,endAction));
	}

	/// <summary>
	/// Builds one line per goods slot with the asset name and count. Slot 1 is always included;
	/// slots 2 to 5 only when both id and value are non-zero, so item2Id 0 with item2Value 3 skips
	/// slot 2.
	/// </summary>
	private string GetShopGoodsString(ItemShopGoods goodsData)
	{
		string ret = AssetString.GetAssetName((ASSET_TYPE)goodsData.assetType1, goodsData.item1Id,0,false)+"を"+goodsData.item1Value+"個\n";

		if (goodsData.item2Id != 0 && goodsData.item2Value != 0)
		{
			ret += AssetString.GetAssetName((ASSET_TYPE)goodsData.assetType2, goodsData.item2Id,0,false)+"を"+goodsData.item2Value+"個\n";
		}
		if (goodsData.item3Id != 0 && goodsData.item3Value != 0)
		{
			ret += AssetString.GetAssetName((ASSET_TYPE)goodsData.assetType3, goodsData.item3Id,0,false)+"を"+goodsData.item3Value+"個\n";
		}
		if (goodsData.item4Id != 0 && goodsData.item4Value != 0)
		{
			ret += AssetString.GetAssetName((ASSET_TYPE)goodsData.assetType4, goodsData.item4Id,0,false)+"を"+goodsData.item4Value+"個\n";
		}
		if (goodsData.item5Id != 0 && goodsData.item5Value != 0)
		{
			ret += AssetString.GetAssetName((ASSET_TYPE)goodsData.assetType5, goodsData.item5Id,0,false)+"を"+goodsData.item5Value+"個\n";
		}
		return ret;
	}

	/// <summary>
	/// Equal start and end times mean no sale window, so the goods are always buyable. Otherwise
	/// they are buyable only while endTime lies strictly after the current game time; at exactly
	/// endTime the result is false.
	/// </summary>
	private bool IsLimitTimeClear(ItemShopGoods goodsData)
	{
		if (goodsData.startTime == goodsData.endTime)
		{
			return true;
		}

		double time = (goodsData.endTime - Singleton<GameDataManager>.Instance.GetCurrentDateTime ()).TotalSeconds;

		return time > 0;
	}

	/// <summary>
	/// Checks gems first, then the sale window. Only when both pass does the server purchase start,
	/// closing the confirmation popup afterwards. An expired sale shows a notice whose button
	/// closes the popup and calls endAction. The final one-second wait only delays the end of the
	/// coroutine.
	/// </summary>
	private IEnumerator CheckMoneyCoroutoine(ItemShopGoods goodsData,System.Action endAction)
	{
		if (IsEnoughMoney (goodsData.price))
		{
			if (IsLimitTimeClear (goodsData))
			{
				StartCoroutine (ShopItemBuyConnect(goodsData,endAction,() =>
				{
					CloseCheckBuyPopup();
				}));
			}
			else
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup("確認", "既に販売期間が終了しています。",()=>
				{
					CloseCheckBuyPopup();
					endAction();
				},true);
			}
		}
		else
		{
			MakeShortageMoneyPopup ();
		}

		yield return new WaitForSeconds (1);
	}

	private void CloseCheckBuyPopup()
	{
		StartCoroutine (CloseCheckBuyPopupCoroutine());
	}

	private IEnumerator AnimCheckBuyPopupCoroutineDontDestroy(bool flg)
	{
		// Turns off the EventSystem so no UI input lands during the 0.3 second PopupFlag
		// animation. When checkAnim is null, input comes back at once without waiting.
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		isAnimEnd = false;
		if(checkAnim != null)
		{
			checkAnim.SetBool("PopupFlag",flg);

			yield return new WaitForSeconds(0.3f);
		}
		isAnimEnd = true;
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
	}

	private IEnumerator CloseCheckBuyPopupCoroutine()
	{
		// Waits for the close animation to finish before checkObj is destroyed.
		yield return StartCoroutine (AnimCheckBuyPopupCoroutineDontDestroy(false));

		Destroy (checkObj);
		checkObj = null;
	}

	private bool IsEnoughMoney(int needMoney)
	{
		// Free and paid gems are summed as a long; a price equal to the total counts as enough.
		long hasMoney = Singleton<UserDataController>.Instance.PurchaseFree + Singleton<UserDataController>.Instance.PurchasePaid;

		return needMoney <= hasMoney;
	}

	private void MakeShortageMoneyPopup()
	{
		// The shortage popup comes from ctrlShop, and its callback closes the confirmation popup.
		Singleton<GameUIManager>.Instance.ctrlShop.MakeEmptyPopup (() => {
			CloseCheckBuyPopup ();
		});
	}

	/// <summary>
	/// The caller's endAction arrives here as shopInitAction and runs when the result popup is
	/// dismissed, or right away on error. This method's own endAction closes the confirmation popup
	/// once the loading window is gone.
	/// </summary>
	private IEnumerator ShopItemBuyConnect(ItemShopGoods goodsData,System.Action shopInitAction,System.Action endAction)
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		Dictionary<string,string> queryParams = new Dictionary<string,string>();

		// Only the goods id is sent, as the "bid" query parameter.
		queryParams.Add("bid",goodsData.id.ToString());

		using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/shop/buy",queryParams))
		{
			// Polls once per frame until the request is done; the using block disposes the
			// response afterwards.
			while(!data.IsDone)
			{
				yield return 0;
			}

			if (data.Error == null)
			{
				// On success the label keyed by the goods id is refreshed, and a popup lists the
				// goods that were bought.
				UpdateStaminaItemList (goodsData.id);
                string resultString = GetShopGoodsString(goodsData);
                resultString += "買いました。";
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認",resultString,shopInitAction,true);
			}
			else
			{
				shopInitAction();
			}
		}

		// Removing the loading window and calling endAction happen after the using block, on both
		// success and error.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		endAction();
	}

	public void MakeStaminaPopup()
	{
		// Swiping stays off while the popup is up; PopupStaminaItem fills the instantiated
		// shopPref through SetStaminaItem.
		Singleton<GameUIManager> .Instance.isCanSwipe = false;

		GameObject staminaGem = (GameObject)Instantiate (shopPref);
		staminaGem.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(staminaGem,Vector3.one);

		PopupStaminaItem staminaItem = staminaGem.AddComponent<PopupStaminaItem> ();

		staminaItem.SetStaminaItem ();
	}

	/// <summary>
    /// スタミナ回復確認ポップアップ type 0 スタミナが満タン 1 ジェムで回復
    /// </summary>
    public void MakeNotStaminaPopup(int type,System.Action endAction=null)
	{
		// Only one stamina prompt can exist. A call made while checkStaminaObj is set returns at
		// once and does not call endAction.
		if (checkStaminaObj != null)
		{
			return;
		}

		Singleton<GameUIManager> .Instance.isCanSwipe = false;

		// Type 0 loads the Popup01Medium resource; any other value uses ChargePointPre, so the
		// else branch below handles every non-zero type.
		checkStaminaObj=type == 0 ? (GameObject)Instantiate (Resources.Load ("Popup01Medium")) : (GameObject)Instantiate (ChargePointPre);
		checkStaminaObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(checkStaminaObj,Vector3.one);

		//バックボタン
		var targetMono = checkStaminaObj.AddComponent<BackButtonTarget> ();

		// Both prefabs must carry PopupObjects with the buttons, texts and closeAnim used below.
		PopupObjects com=checkStaminaObj.GetComponent<PopupObjects> ();

		Button pButton = com.positiveBtn;
		Button nButton = com.negativeBtn;

		if (type == 0)
		{
			//OK
			pButton.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First ().Subscribe (_ => {
				
                // Type 0 OK closes the prompt through its animation. endAction runs right after
                // the close starts, before the prompt is destroyed.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
                    BackButtonManager.Instance.DeleteLastEvent();
                    BackButtonManager.Instance.SetEneble(true);
					Destroy (checkStaminaObj);
					checkStaminaObj = null;
					Singleton<GameUIManager> .Instance.isCanSwipe = true;

				});

				if(endAction != null){
					endAction();
				}
			});

			com.titleText.text = "スタミナ満タン";
			com.detailText.text = "スタミナが満タンです。\n回復できませんでした。";

		}
		else
		{
			//OK
			pButton.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First ().Repeat().Subscribe (_ => {
				// The cost is a fixed 10 gems, here and in the detail text. With 10 or more gems
				// in total the flow continues; otherwise the prompt closes and the shortage
				// question opens.
				if (Singleton<UserDataController>.Instance.PurchaseFree+Singleton<UserDataController>.Instance.PurchasePaid >= 10)
				{
					Singleton<GameUIManager>.Instance.isCanSwipe = true;
					// When stamina is already at or above its maximum, a second stamina-full popup
					// (sube) is stacked on top. Its OK closes both sube and the prompt, deleting
					// one back event for each.
					if(Singleton<UserDataController>.Instance.Stamina >= Singleton<UserDataController>.Instance.StaminaMax){

						GameObject sube =  (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
						sube.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
						Singleton<GameUIManager>.Instance.InitRectTransform(sube,Vector3.one);

						PopupObjects sub =sube.GetComponent<PopupObjects> ();

						Button ppButton = sub.positiveBtn;

						ppButton.OnClickAsObservable ().Where (__ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First ().Subscribe (__ => {

                            Singleton<BackButtonManager>.Instance.SetEneble(false);
							sub.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
                                BackButtonManager.Instance.DeleteLastEvent();
                                BackButtonManager.Instance.SetEneble(true);
								Destroy (sube);
								sube = null;
							});
                            BackButtonManager.Instance.SetEneble(false);
							com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
                                BackButtonManager.Instance.DeleteLastEvent();
                                BackButtonManager.Instance.SetEneble(true);
								Destroy (checkStaminaObj);
								checkStaminaObj = null;
								Singleton<GameUIManager>.Instance.isCanSwipe = true;
							});
						});

                        // This back event is registered on the controller itself. It closes sube
                        // without deleting a back event and closes the prompt with one deletion.
                        Singleton<BackButtonManager>.Instance.SetEvent(this,()=>
                        {
                            
                            Singleton<BackButtonManager>.Instance.SetEneble(false);
                            sub.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
                                BackButtonManager.Instance.SetEneble(true);
                                Destroy (sube);
                                sube = null;
                            });
                            BackButtonManager.Instance.SetEneble(false);
                            com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
                                BackButtonManager.Instance.DeleteLastEvent();
                                BackButtonManager.Instance.SetEneble(true);
                                Destroy (checkStaminaObj);
                                checkStaminaObj = null;
                                Singleton<GameUIManager>.Instance.isCanSwipe = true;
                            });
                            
                        }, SE_NAME.OK_SMALL, () => {
                            
                        });

						sub.titleText.text = "スタミナ満タン";
						sub.detailText.text = "スタミナが満タンです。\n回復できませんでした。";
					}
					else
					{
						// GameDataManager.MakeShopAction is set to EndAction, so whatever invokes
						// it closes this prompt and opens the shortage question. endAction runs
						// now.
						Singleton<GameDataManager>.Instance.MakeShopAction = EndAction;
						if(endAction != null){
							endAction ();
						}
					}

				}
				else
				{
					//おかね足りない
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					// checkStaminaObj is cleared before MakeNotMoneyPopup, so when the shortage
					// flow calls back, the new type 1 prompt passes the single-instance check.
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                        BackButtonManager.Instance.DeleteLastEvent();
                        BackButtonManager.Instance.SetEneble(true);
						Destroy (checkStaminaObj);
						checkStaminaObj = null;

                        MakeNotMoneyPopup(()=>{
                            MakeNotStaminaPopup(1);
                        });
					});
				}
			});
			//Cancel
			nButton.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First().Subscribe (_ => {
                // Cancel uses First() without Repeat, so only one click takes effect.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
                    BackButtonManager.Instance.DeleteLastEvent();
                    BackButtonManager.Instance.SetEneble(true);
					Destroy (checkStaminaObj);
					checkStaminaObj = null;
					Singleton<GameUIManager> .Instance.isCanSwipe = true;

				});
			});
			com.positiveText.text = "はい";
			com.negativeText.text = "いいえ";
			com.titleText.text = "スタミナ回復";
			com.detailText.text = "ジェムを10個使って、\nスタミナを全回復しますか？";
			// Shows the combined free and paid gem balance at the time the prompt opens; the text
			// is not updated while the prompt stays up.
			com.numText.text = (Singleton<UserDataController>.Instance.PurchaseFree + Singleton<UserDataController>.Instance.PurchasePaid).ToString();
		}

        // The back key closes the prompt through CloseCheckStaminaPopup, which deletes no back
        // event; for type 0 it also calls endAction.
        Singleton<BackButtonManager>.Instance.SetEvent(targetMono, () =>
        {
			CloseCheckStaminaPopup();

			if(type==0&&endAction!=null){
				endAction();
			}

        }, null);
	}

	/// <summary>
	/// Reads checkStaminaObj, so it must run while the prompt still exists. It closes the prompt
	/// the same way as the gem-shortage branch, then opens the shortage question, whose callback
	/// reopens a type 1 prompt.
	/// </summary>
	private void EndAction()
	{
		PopupObjects com=checkStaminaObj.GetComponent<PopupObjects> ();

		Singleton<BackButtonManager>.Instance.SetEneble(false);
		com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
            BackButtonManager.Instance.DeleteLastEvent();
            BackButtonManager.Instance.SetEneble(true);
			Destroy (checkStaminaObj);
			checkStaminaObj = null;

			MakeNotMoneyPopup(()=>{
				MakeNotStaminaPopup(1);
			});
		});
	}

	/// <summary>
	/// Two-button gem-shortage question. OK closes it and opens the shop UI with endAction as the
	/// shop's callback. Cancel and back only close it and re-enable swiping, so endAction is never
	/// called on those paths.
	/// </summary>
	public void MakeNotMoneyPopup(System.Action endAction)
	{
		GameObject check =(GameObject)Instantiate (Resources.Load ("Popup02Medium"));
		check.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(check,Vector3.one);

		PopupObjects notCom=check.GetComponent<PopupObjects> ();

		Button pButton = notCom.positiveBtn;
		Button nButton = notCom.negativeBtn;

		notCom.positiveText.text="はい";
		notCom.negativeText.text="いいえ";

		//OK
		pButton.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First ().Subscribe (_ => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			notCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                BackButtonManager.Instance.DeleteLastEvent();
                BackButtonManager.Instance.SetEneble(true);
				Destroy (check);
				// endAction is wrapped in the first callback of MakeShopUI; the second argument is
				// null.
				Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(() =>{
					endAction();
				},null);
			});

		});
		//Cancel
		nButton.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First().Subscribe (_ => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			notCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                BackButtonManager.Instance.DeleteLastEvent();
                BackButtonManager.Instance.SetEneble(true);
				Destroy (check);
				Singleton<GameUIManager>.Instance.isCanSwipe = true;

			});

		});

        // Registered on the controller rather than on a BackButtonTarget; this close path deletes
        // no back event.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			notCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                BackButtonManager.Instance.SetEneble(true);
				Destroy (check);
                Singleton<GameUIManager>.Instance.isCanSwipe = true;

			});

        }, () => { });
		notCom.titleText.text = "ジェム不足";
		notCom.detailText.text = "ジェムが足りません。\nジェムを購入しますか？";

	}



	/// <summary>
	/// Shows the recovery-complete notice and yields each frame until currentPopup is cleared, so a
	/// caller yielding on this coroutine resumes only after both the notice and the stamina prompt
	/// behind it are closed.
	/// </summary>
	public IEnumerator HealCompletionPopup()
	{
        currentPopup = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
        currentPopup.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(currentPopup, Vector3.one);


		//バックボタン
        var targetMono = currentPopup.AddComponent<BackButtonTarget> ();

        PopupObjects com = currentPopup.GetComponent<PopupObjects> ();

		Button pButton = com.positiveBtn;

        com.titleText.text = "回復完了";
        com.detailText.text = "スタミナを回復しました！";

		//OK
		pButton.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First().Subscribe (_ => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			// checkStaminaObj must still be set here. The prompt's close animation has an empty
			// callback, and both popups are destroyed in the notice's callback.
			PopupObjects sub=checkStaminaObj.GetComponent<PopupObjects>();

			sub.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
			});
				
			com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
                BackButtonManager.Instance.DeleteLastEvent();
                BackButtonManager.Instance.SetEneble(true);
				Singleton<GameUIManager> .Instance.isCanSwipe = true;
                Destroy (currentPopup);
                Destroy (checkStaminaObj);
                currentPopup = null;
				checkStaminaObj = null;

			});
		});

        // The back key routes to CloseCurrentPopup with the small OK sound.
        Singleton<BackButtonManager>.Instance.SetEvent(targetMono, CloseCurrentPopup,SE_NAME.OK_SMALL, null);

        while (currentPopup != null)
        {
            yield return 0;
        }
	}







	/// <summary>
	/// Back-key close for the stamina prompt. Unlike the button paths it does not call
	/// DeleteLastEvent, and it needs checkStaminaObj to be non-null.
	/// </summary>
	private void CloseCheckStaminaPopup()
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		checkStaminaObj.GetComponent<PopupObjects> ().closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Destroy (checkStaminaObj);
			checkStaminaObj = null;
			Singleton<GameUIManager>.Instance.isCanSwipe = true; 
		});
	}


	/// <summary>
	/// Back-key counterpart of the notice's OK: starts both close animations, then destroys both
	/// popups when the notice's animation ends. checkStaminaObj must be non-null.
	/// </summary>
	private void CloseCurrentPopup()
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		PopupObjects com = checkStaminaObj.GetComponent<PopupObjects> ();

		com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
		});
		currentPopup.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
            BackButtonManager.Instance.DeleteLastEvent();
            BackButtonManager.Instance.SetEneble(true);
			Singleton<GameUIManager> .Instance.isCanSwipe = true;
            Destroy (currentPopup);
            Destroy (checkStaminaObj);
            currentPopup = null;
			checkStaminaObj = null;
		});
	}

	/// <summary>
	/// Returns the open stamina prompt, or null when none is open.
	/// </summary>
	public GameObject GetCheckObject()
	{
		return checkStaminaObj;
	}
}
