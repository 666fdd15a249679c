/*
 * Drives the limit-break popup for one unit. Init reads the item cost of the next break from the
 * cached limit-break master, fills the labels and wires the buttons. Start either shows a shortage
 * notice or a confirm popup. Confirming posts the unit id to the break_limit API, binds the unit's
 * voice, reloads UnitData from the game data cache and runs SetBreakProduct. That coroutine shows
 * the strength effect, refreshes the opening screen by Type and closes both popups. Each popup
 * registers a back-key handler, and close paths call DeleteLastEvent once more for each of
 * DetailAction and LvUpAction that is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class BreakLimitControllerV2 : Singleton<BreakLimitControllerV2>
{
	/// <summary>
	/// Picks which screen SetBreakProduct refreshes after a break; only UNIT_DETAIL and UNIT_TOP
	/// get their own handling there.
	/// </summary>
	public enum LimitBreakType
	{
		UNIT_DETAIL,
		UNIT_LIST,
		UNIT_LV_UP,
		UNIT_TOP,
	}

	public Button BreakLimitStartButton;
	public Button BreakLimitCancelButton;
	public Text LimitValueText;
	public Text LimitMaxValueText;
	public Text NeedItemNumText;
	public Text HaveItemNumText;
	public Text BeforeLevelText;
	public Text AfterLevelText;

	/// <summary>
	/// Optional callbacks from the opener. When set, they add DeleteLastEvent calls on close paths,
	/// and a successful break clears DetailAction before running LvUpAction.
	/// </summary>
	public Action LvUpAction;
	public Action LvStatusAction;
	public Action DetailAction;

	public GameObject BreakLimitPrefab;
	/// <summary>
	/// The confirm popup made in PushBreakLimitStartButtonProcess; SetBreakProduct closes and
	/// destroys it, so it must exist before a break succeeds.
	/// </summary>
	public GameObject PopupObject { get; private set; }

	public GameObject UnitStrengthPre;
	public GameObject UnitStrength;

	public UserUnitData UnitData;

	public LimitBreakType Type;

	/// <summary>
	/// Stays -1 until CheckNeedItemNum runs; ChangeButtonState treats zero or below as not
	/// breakable.
	/// </summary>
	private int breakLimitItemNum = -1;

	/// <summary>
	/// Handle of the break voice, kept so DestroyUnitVoice can stop it.
	/// </summary>
	private CriAtomExPlayback? UnitVoice = null;

	/// <summary>
	/// UnitData must be assigned first, because CheckNeedItemNum reads it without a null check. The
	/// cost is read before UpdateDrawData, which displays it.
	/// </summary>
	public void Init()
	{
		CheckNeedItemNum();
		UpdateDrawData();
		SetButton();
	}

	private void SetButton()
	{
		// First().Repeat() takes one click and resubscribes, so Start stays live after each press.
		// Presses with two or more touches, or while Escape is held, are ignored. The cost is
		// looked up from limit_over_num + 1; for example, a unit with 2 breaks uses entry "3" for
		// its rarity.
		BreakLimitStartButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
		{
			int need = CacheManager.LimitBreakMasterData[UnitData.unitDM.rarity.ToString()][(UnitData.limit_over_num + 1).ToString()].tears;
			// Too few items: show a one-button notice instead of the confirm popup.
			if(need > Singleton<GameDataManager>.Instance.userData.BreakLimitItem)
			{
				GameObject popupObj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
				popupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(popupObj, Vector3.one);
				PopupObjects obj = popupObj.GetComponent<PopupObjects>();
				obj.titleText.text = "確認";
				obj.detailText.text = "妖精の涙が不足しています。";
				Button PositiveButton = obj.positiveBtn;
				// OK waits for the notice's close animation, then removes its back-key entry and
				// destroys it.
				PositiveButton.OnClickAsObservable().First().Subscribe(__ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
					{
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
						MonoBehaviourCustom.Destroy(popupObj);
						popupObj = null;
					});
				});

				// The back key closes the notice with the same animation.
				Singleton<BackButtonManager>.Instance.SetEvent (
					this,
					()=> {
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            MonoBehaviourCustom.Destroy(popupObj);
                            popupObj = null;});});
			}
			else
			{
				PushBreakLimitStartButtonProcess();
			}
		});

		// Cancel fires once. It runs DetailAction at once; after the close animation it removes
		// the extra entries for DetailAction and LvUpAction plus this popup's own entry, then
		// destroys this popup.
		BreakLimitCancelButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
		{
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            if (DetailAction != null)
            {
                DetailAction();
            }
			this.gameObject.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
			{
                if (DetailAction != null)
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                }
                if (LvUpAction != null)
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                }

				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                MonoBehaviourCustom.Destroy(this.gameObject);

                });
		});

        // The back key mirrors Cancel. It removes the extra entries for DetailAction and
        // LvUpAction, then destroys this popup.
        Singleton<BackButtonManager>.Instance.SetEvent (
            this,
            ()=> {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                if (DetailAction != null)
                {
                    DetailAction();
                }
                this.gameObject.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
                    {
                        if (DetailAction != null)
                        {
                            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        }
                        if (LvUpAction != null)
                        {
                            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        }

                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        MonoBehaviourCustom.Destroy(this.gameObject);

                    });});
	}

	/// <summary>
	/// Shows the confirm popup with the cost in its message and keeps it in PopupObject for
	/// SetBreakProduct to close.
	/// </summary>
	private void PushBreakLimitStartButtonProcess()
	{
		string itemNum = (CacheManager.LimitBreakMasterData[UnitData.unitDM.rarity.ToString()][(UnitData.limit_over_num + 1).ToString()].tears).ToString();
		string message = ("妖精の涙を" + itemNum + "個を消費し\n限界突破しますか？");
		GameObject popupObj = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
		popupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popupObj, Vector3.one);
		PopupObjects obj = popupObj.GetComponent<PopupObjects>();
		Button PositiveButton = obj.positiveBtn;
		Button NegativeButton = obj.negativeBtn;
		obj.titleText.text = "限界突破";
		obj.detailText.text = message;

		PopupObject = popupObj;

		// Yes resubscribes after each press, so each valid press starts a new transmission
		// coroutine.
		PositiveButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
		{
			BreakLimitTransmission();
		});

		// No closes only the confirm popup and leaves this popup open.
		NegativeButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				MonoBehaviourCustom.Destroy(popupObj);
				popupObj = null;
			});
		});

		Singleton<BackButtonManager>.Instance.SetEvent (
			this,
			()=> {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					MonoBehaviourCustom.Destroy(popupObj);
					popupObj = null;});});
	}

	/// <summary>
	/// Disables Start when the cost is zero or below (-1 before CheckNeedItemNum), when the user
	/// owns fewer items than the cost, or when breaks have reached the rarity's limit_break_value.
	/// For example, a cost of 3 with 2 items owned disables it. The need label is updated only when
	/// enabling.
	/// </summary>
	public void ChangeButtonState()
	{
		if(breakLimitItemNum <= 0 ||
           Singleton<UserDataController>.Instance.BreakLimitItem < breakLimitItemNum ||
			UnitData.limit_over_num >= CacheManager.RarityMasterData[UnitData.unitDM.rarity.ToString()].limit_break_value)
		{
			BreakLimitStartButton.interactable = false;
		}
		else
		{
			BreakLimitStartButton.interactable = true;
			NeedItemNumText.text = breakLimitItemNum.ToString();
		}
	}

	/// <summary>
	/// The cost of the next break comes from the master entry for the rarity and limit_over_num +
	/// 1.
	/// </summary>
	public void CheckNeedItemNum()
	{
		breakLimitItemNum = CacheManager.LimitBreakMasterData[UnitData.unitDM.rarity.ToString()][(UnitData.limit_over_num + 1).ToString()].tears;
	}

	private void BreakLimitTransmission()
	{
		StartCoroutine(BreakLimitTransmissionCoroutine());
	}

	/// <summary>
	/// The unit id is captured first because UnitData is replaced after the call. The coroutine
	/// polls the response each frame, swaps the connect spinner for a load spinner, binds the unit
	/// voice, then reloads UnitData and starts SetBreakProduct by name.
	/// </summary>
	private IEnumerator BreakLimitTransmissionCoroutine()
	{
		long user_unit_id = UnitData.id;

		string Url = GetBreakLimitURL();
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Singleton<BackButtonManager>.Instance.SetCloneDate();

		using(NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(Url, CreatePostData(), true, true, null))
		{
			while(!response.IsDone)
			{
				yield return 0;
			}

			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

			StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(UnitData.unitDM.id, ()=>
			{
				UnitData = Singleton<GameDataManager>.Instance.userUnitData.GetData(user_unit_id);
				StartCoroutine("SetBreakProduct");
			}));
		}
	}

	private IEnumerator SetBreakProduct()
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		InstanceUnitStrength();
		Singleton<UnitStrengthController>.Instance.Init(UnitStrengthController.StrengthType.BREAK_LIMIT);

		// One frame passes between starting the strength effect and closing the popups.
		yield return 0;
            
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        Singleton<BackButtonManager>.Instance.SetPrevData();

		// DetailAction is cleared before LvUpAction runs, so later checks of it skip it.
		if(LvUpAction != null)
		{
			DetailAction = null;
			LvUpAction();
		}

		// Both popups play their close animations. Only the confirm popup's callback removes
		// back-key entries (two, plus one more when LvUpAction is set) and destroys PopupObject.
		this.gameObject.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false);
		PopupObject.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
		{
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            if (LvUpAction != null)
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            }

            MonoBehaviourCustom.Destroy(PopupObject);
			PopupObject = null;
		});

		// A multi-unit detail screen reloads its units; the top screen gets the new UnitData and
		// level-up button state.
		if(Type == LimitBreakType.UNIT_DETAIL && Singleton<UnitDetailDataV2>.Instance.IsMulti)
		{
			Singleton<UnitDetailDataV2>.Instance.MaltiUnitUpdata();
		}
		else if(Type == LimitBreakType.UNIT_TOP)
		{
			Singleton<UnitMainV2Data>.Instance.UnitData = UnitData;
			Singleton<UnitMainV2Controller>.Instance.SetLvUpButtonState(UnitData);
		}

		if(LvStatusAction != null)
		{
			LvStatusAction();
		}

		// Stops any voice the detail screen is playing before the break voice starts.
		if(Type == LimitBreakType.UNIT_DETAIL)
		{
			if(Singleton<UnitDetailDataV2>.Instance.UnitVoice != null)
			{
				Singleton<UnitDetailDataV2>.Instance.UnitVoice.Value.Stop();
				Singleton<UnitDetailDataV2>.Instance.UnitVoice = null;
			}
		}

		// Loads the break voice for the unit, then plays it and keeps the handle in UnitVoice.
		Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(UnitData.unitDM.id, CriSoundModel.EtcVoice.BreakLimit);
		UnitVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(UnitData.unitDM.id, CriSoundModel.EtcVoice.BreakLimit);
	}

	private string GetBreakLimitURL()
	{
		string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/unit/break_limit");
		return Url;
	}

	/// <summary>
	/// The request body carries only the owned unit's id.
	/// </summary>
	private Dictionary<string, string> CreatePostData()
	{
		return new Dictionary<string, string>()
		{
            { "user_unit_id", UnitData.id.ToString() }
		};
	}

	/// <summary>
	/// Shows current and max breaks, and the cost, which reads "0" once at the cap. Owned items are
	/// capped at "999999+". Max level is shown before and after; the after value adds 5 while under
	/// the cap, so max_lv 40 with 1 of 4 breaks shows 40 and 45. Each label may be left unset.
	/// </summary>
	private void UpdateDrawData()
	{
		if(UnitData == null) { return; }

		// 限界突破可能数
		int over_num = CacheManager.RarityMasterData[UnitData.unitDM.rarity.ToString()].limit_break_value;

		if(LimitValueText != null)
		{
			LimitValueText.text = UnitData.limit_over_num.ToString();
		}
		if(LimitMaxValueText != null)
		{
			LimitMaxValueText.text = over_num.ToString();
		}
		if(NeedItemNumText != null)
		{	
			NeedItemNumText.text = (" " + (UnitData.limit_over_num >= over_num ? "0" : breakLimitItemNum.ToString()));
		}
		if(HaveItemNumText != null)
		{
			HaveItemNumText.text = " " + (Singleton<UserDataController>.Instance.BreakLimitItem > 999999 ? "999999+" : Singleton<UserDataController>.Instance.BreakLimitItem.ToString());
		}
		if(BeforeLevelText != null)
		{
			BeforeLevelText.text = UnitData.max_lv.ToString();
		}

		int after_level = (UnitData.limit_over_num < over_num) ? (UnitData.max_lv + 5) : (UnitData.max_lv);
		if(AfterLevelText != null)
		{
			AfterLevelText.text = after_level.ToString();
		}
	}

	/// <summary>
	/// Creates the strength effect with no parent and keeps it in UnitStrength for
	/// DestroyUnitStrength.
	/// </summary>
	public GameObject InstanceUnitStrength()
	{
		GameObject obj = (GameObject)Instantiate(UnitStrengthPre);
		UnitStrength = obj;

		return obj;
	}

	public void DestroyUnitStrength()
	{
		if(UnitStrength == null)
		{
			return;
		}

		MonoBehaviourCustom.Destroy(UnitStrength);
		UnitStrength = null;
	}

	public void DestroyUnitVoice()
	{
		if(UnitVoice == null) { return; }

		UnitVoice.Value.Stop();
		UnitVoice = null;
	}
}
