/*
 * Sets up the draw buttons, pickup display and info button for one gacha. Init resets the area
 * when given null; otherwise it marks the gacha as focused, stores it, refreshes the pickup and
 * calls SetButton. ProductionEnd repeats that refresh for the stored gacha. SetButton first resets
 * the normal buttons, then builds either a normal layout or a three-step layout driven by the
 * user's challengeCount for the step-up draw type. Both paths end by re-arming the info button,
 * which opens a web view popup.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GachaAreaController : MonoBehaviourCustom
{
	[SerializeField]
	private GameObject payOneButton;

	[SerializeField]
	private GameObject payTenButton;

	[SerializeField]
	private GameObject oneButton;

	[SerializeField]
	private GameObject tenButton;

	[SerializeField]
	private GameObject ticketButton;

	[SerializeField]
	private GameObject step1Button;

	[SerializeField]
	private GameObject step2Button;

	[SerializeField]
	private GameObject step3Button;

	[SerializeField]
	private Animator stepupButtonAnimator;

	[SerializeField]
	private GameObject NormalButtonParent;

	[SerializeField]
	private GameObject StepupButtonParent;

	[SerializeField]
	private GridLayoutGroup NormalButtonGrid;

	[SerializeField]
	private GameObject PayButtonParent;

	[SerializeField]
	private GameObject FreeButtonParent;

	[SerializeField]
	private Button infoButton;

	[SerializeField]
	private GachaPickupController pickupController;

	private GameObject movieObj;

	private GachaMovieController ctrlMovie;

	/// <summary>
	/// Subscription to the info button's clicks. It is disposed before each new subscription, so
	/// one click opens one web view.
	/// </summary>
	private IDisposable infoDis;

	/// <summary>
	/// The gacha currently shown. Every Set*Button method and the info button read it, so it must
	/// be non-null before SetButton runs.
	/// </summary>
	private GachaDataModel data;

	[SerializeField]
	private GameObject webViewPref;

	[SerializeField]
	private GameObject WebObject;

	public void Init(GachaDataModel _data)
	{
		// A null gacha hides the pickup and the info button and turns off the five normal buttons.
		// The data field keeps the previous gacha.
		if (_data == null)
		{
			InitButton();
			SetActivePickup(false);
			infoButton.gameObject.SetActive(false);
			if (infoDis != null)
			{
				infoDis.Dispose();
			}
		}
		else
		{
			// Records the shown gacha as the focused one in the shared GachaDataBase.
			SingletonMonoBehaviour<GachaDataBase>.Instance.focusGachaId = _data.id;
			data = _data;
			setPickup();
			SetButton();
			GachaMainUIController component = SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>();
		}
	}

	/// <summary>
	/// Rebuilds the pickup and buttons from the stored data without touching the focused id. It
	/// relies on an earlier Init having stored a non-null gacha.
	/// </summary>
	public void ProductionEnd()
	{
		setPickup();
		SetButton();
	}

	private void setPickup()
	{
		GachaPickupController.Data data = new GachaPickupController.Data();
		data.gachaData = this.data;
		pickupController.StopAllCoroutines();
		// The Set coroutine is started on this component, so it stops if this object is disabled
		// or destroyed.
		StartCoroutine(pickupController.Set(data));
	}

	public void SetActivePickup(bool isActive)
	{
		pickupController.SetActivePickup(isActive);
	}

	/// <summary>
	/// Chooses the step-up layout when stepFlg is set. When endFlg is nonzero, it falls back to
	/// normal buttons if there is no step-up draw type (-1) or the user already has 3 or more
	/// challenges. For example, endFlg 1 with challengeCount 3 gives false, while endFlg 0 stays
	/// step-up at any count.
	/// </summary>
	private bool IsStep(GachaDataModel data)
	{
		if (data.stepFlg)
		{
			if (data.endFlg != 0)
			{
				int stepupDrawType = data.GetStepupDrawType();
				if (stepupDrawType == -1)
				{
					return false;
				}
				UserGachaData gachaData = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData(data.id, stepupDrawType);
				// With no user record, the challenge count is treated as 0.
				int challengeCount = ((gachaData != null) ? gachaData.challengeCount : 0);
				if (challengeCount >= 3)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Hides the five normal buttons but re-enables their parents and the pay and free groups. Each
	/// Set*Button then only switches on what applies, and setButtonPosition hides groups that end
	/// up empty.
	/// </summary>
	private void InitButton()
	{
		payOneButton.SetActive(false);
		payTenButton.SetActive(false);
		oneButton.SetActive(false);
		tenButton.SetActive(false);
		ticketButton.SetActive(false);
		payOneButton.transform.parent.gameObject.SetActive(true);
		payTenButton.transform.parent.gameObject.SetActive(true);
		oneButton.transform.parent.gameObject.SetActive(true);
		tenButton.transform.parent.gameObject.SetActive(true);
		PayButtonParent.SetActive(true);
		FreeButtonParent.SetActive(true);
	}

	private void SetButton()
	{
		InitButton();
		if (!IsStep(data))
		{
			NormalButtonParent.SetActive(true);
			StepupButtonParent.SetActive(false);
			SetPayOneButton();
			SetPayTenButton();
			SetOneButton();
			SetTenButton();
			SetTicketButton();
			setButtonPosition();
		}
		else
		{
			StepupButtonParent.SetActive(true);
			NormalButtonParent.SetActive(false);
			setStepupButtonAnimator();
			SetStep1Button();
			SetStep2Button();
			SetStep3Button();
			// InitButton re-enabled the ten button's parent, so the step-up path hides it again
			// here.
			tenButton.transform.parent.gameObject.SetActive(false);
		}
		// Runs on both paths, so the info button always targets the current data.
		CtrlInfoButton();
	}

	/// <summary>
	/// Reads activeInHierarchy, which is true only when every ancestor is active. It must therefore
	/// run after the Set*Button calls and the group toggles above.
	/// </summary>
	private void setButtonPosition()
	{
		PayButtonParent.SetActive(payOneButton.activeInHierarchy || payTenButton.activeInHierarchy);
		FreeButtonParent.SetActive(oneButton.activeInHierarchy || tenButton.activeInHierarchy);
		// Two free buttons give 2, one gives 1, none gives 0; freeButtonCount is 1 for exactly one free
		// button.
		int freeButtonCount = ((!oneButton.activeInHierarchy) ? 1 : 2) - ((!tenButton.activeInHierarchy) ? 1 : 0);
		int paidButtonCount = (payOneButton.activeInHierarchy ? 1 : 0) + (payTenButton.activeInHierarchy ? 1 : 0);
		// The constraint count is 2 only for exactly one free plus one paid button. For example, a
		// free single with a paid ten gives 2; any other mix gives 1.
		NormalButtonGrid.constraintCount = ((freeButtonCount == 1 && paidButtonCount == 1) ? 2 : 1);
		GachaButtonController oneButtonController = oneButton.GetComponent<GachaButtonController>();
		GachaButtonController tenButtonController = tenButton.GetComponent<GachaButtonController>();
		bool hasDiscount = oneButtonController.isDiscount || tenButtonController.isDiscount;
		bool hasCountLimit = oneButtonController.isCountLimit || tenButtonController.isCountLimit;
		// A discount or count-limit mark on either free button adds 12 units of vertical spacing
		// and moves the grid from y -148 to -142.
		NormalButtonGrid.spacing = ((!hasDiscount && !hasCountLimit) ? Vector2.zero : new Vector2(0f, 12f));
		Vector3 localPosition = NormalButtonGrid.transform.localPosition;
		float y = ((hasDiscount || hasCountLimit) ? (-142f) : (-148f));
		NormalButtonGrid.transform.localPosition = new Vector3(localPosition.x, y, localPosition.z);
	}

	private void SetPayOneButton()
	{
		payOneButton.GetComponent<GachaButtonController>().ButtonDispose();
		// Detail keys map to buttons as follows: paid single is "3", paid ten "4", free single "1"
		// and free ten "2". A missing key leaves the button hidden.
		string key = 3.ToString();
		if (data.details.ContainsKey(key))
		{
			payOneButton.transform.parent.gameObject.SetActive(true);
			payOneButton.SetActive(true);
			GachaButtonController buttonController = payOneButton.GetComponent<GachaButtonController>();
			// When a "1" entry exists it is the main model and "default" is passed alongside it.
			// Otherwise "default" alone is used, with null in that slot.
			if (!data.details[key].ContainsKey("1"))
			{
				buttonController.InitPayOne(data.details[key]["default"], data.isCompensationOnceEnd, data.compensationOnceResetTime, false, null, false, data.weaponGachaFlg);
			}
			else
			{
				buttonController.InitPayOne(data.details[key]["1"], data.isCompensationOnceEnd, data.compensationOnceResetTime, false, data.details[key]["default"], false, data.weaponGachaFlg);
			}
		}
		else
		{
			payOneButton.gameObject.SetActive(false);
		}
	}

	private void SetPayTenButton()
	{
		payTenButton.GetComponent<GachaButtonController>().ButtonDispose();
		// Same layout as the paid single, but with key "4" and the tenth-draw compensation values.
		string key = 4.ToString();
		if (data.details.ContainsKey(key))
		{
			payTenButton.transform.parent.gameObject.SetActive(true);
			payTenButton.SetActive(true);
			GachaButtonController buttonController = payTenButton.GetComponent<GachaButtonController>();
			if (!data.details[key].ContainsKey("1"))
			{
				buttonController.InitPayTen(data.details[key]["default"], data.isCompensationTenthEnd, data.compensationTenthResetTime, false, null, false, data.weaponGachaFlg);
			}
			else
			{
				buttonController.InitPayTen(data.details[key]["1"], data.isCompensationTenthEnd, data.compensationTenthResetTime, false, data.details[key]["default"], false, data.weaponGachaFlg);
			}
		}
		else
		{
			payTenButton.gameObject.SetActive(false);
		}
	}

	private void SetOneButton()
	{
		oneButton.GetComponent<GachaButtonController>().ButtonDispose();
		// With no campaign entries the free single comes from details["1"]. With campaigns it
		// appears only if campaign has "1", and details["1"]["default"] is then passed as the
		// second model with the fourth argument true, so details["1"] must exist too.
		if (data.campaign.Count == 0)
		{
			if (data.details.ContainsKey("1"))
			{
				oneButton.transform.parent.gameObject.SetActive(true);
				oneButton.SetActive(true);
				GachaButtonController buttonController = oneButton.GetComponent<GachaButtonController>();
				if (!data.details["1"].ContainsKey("1"))
				{
					buttonController.InitOne(data.details["1"]["default"], false, null, false, data.weaponGachaFlg);
				}
				else
				{
					buttonController.InitOne(data.details["1"]["1"], false, data.details["1"]["default"], false, data.weaponGachaFlg);
				}
			}
		}
		else if (data.campaign.ContainsKey("1"))
		{
			oneButton.transform.parent.gameObject.SetActive(true);
			oneButton.SetActive(true);
			oneButton.GetComponent<GachaButtonController>().InitOne(data.campaign["1"], false, data.details["1"]["default"], true, data.weaponGachaFlg);
		}
	}

	private void SetTenButton()
	{
		tenButton.GetComponent<GachaButtonController>().ButtonDispose();
		// Mirrors SetOneButton for the free ten, using key "2" in both details and campaign.
		if (data.campaign.Count == 0)
		{
			if (data.details.ContainsKey("2"))
			{
				tenButton.transform.parent.gameObject.SetActive(true);
				tenButton.SetActive(true);
				GachaButtonController buttonController = tenButton.GetComponent<GachaButtonController>();
				if (!data.details["2"].ContainsKey("1"))
				{
					buttonController.InitTen(data.details["2"]["default"], false, null, false, data.weaponGachaFlg);
				}
				else
				{
					buttonController.InitTen(data.details["2"]["1"], false, data.details["2"]["default"], false, data.weaponGachaFlg);
				}
			}
		}
		else if (data.campaign.ContainsKey("2"))
		{
			tenButton.transform.parent.gameObject.SetActive(true);
			tenButton.SetActive(true);
			tenButton.GetComponent<GachaButtonController>().InitTen(data.campaign["2"], false, data.details["2"]["default"], true, data.weaponGachaFlg);
		}
	}

	private void SetTicketButton()
	{
		// Observable.Return emits once at once, so Where and Subscribe act as an if. The ticket
		// button is set up only when ticketIds contains no 0; otherwise it stays hidden from
		// InitButton.
		Observable.Return(!data.ticketIds.Contains(0)).Where((bool x) => x).Subscribe(delegate
		{
			ticketButton.GetComponent<GachaStepButtonController>().ButtonDispose();
			ticketButton.SetActive(true);
			GachaDetailModel ticketModel = GachaDetailModel.GetTicketModel(data);
			ticketButton.GetComponent<GachaButtonController>().InitTicket(data.ticketIds, ticketModel, null);
		});
	}

	private void SetStep1Button()
	{
		step1Button.transform.parent.parent.gameObject.SetActive(true);
		step1Button.transform.parent.gameObject.SetActive(true);
		int stepupDrawType = data.GetStepupDrawType();
		UserGachaData gachaData = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData(data.id, stepupDrawType);
		int challengeCount = ((gachaData != null) ? gachaData.challengeCount : 0);
		// isChallengeLast is true when challengeCount % 3 is 0 for endFlg 0, or when
		// challengeCount is exactly 0 otherwise. For example, count 3 gives true with endFlg 0 but
		// false with endFlg 1.
		if (data.campaign.Count == 0)
		{
			bool isChallengeLast = true;
			if (data.endFlg == 0)
			{
				if (challengeCount % 3 != 0)
				{
					isChallengeLast = false;
				}
			}
			else if (challengeCount != 0)
			{
				isChallengeLast = false;
			}
			GachaDetailModel gachaDetailModel = null;
			// Takes the first detail model, in dictionary order, whose challengeCount is above 0.
			// The button is set up only when one exists, and details must hold the step-up draw
			// type as a key.
			foreach (GachaDetailModel value in data.details[stepupDrawType.ToString()].Values)
			{
				if (value.challengeCount > 0)
				{
					gachaDetailModel = value;
					break;
				}
			}
			if (gachaDetailModel != null)
			{
				// The step-1 slot shows only while challengeCount % 3 is below 1. Counts 0 and 3
				// show it; counts 1 and 2 hide it.
				step1Button.transform.parent.gameObject.SetActive(challengeCount % 3 < 1);
				step1Button.GetComponent<GachaStepButtonController>().ButtonDispose();
				step1Button.SetActive(true);
				step1Button.GetComponent<GachaStepButtonController>().InitStep1(isChallengeLast, gachaDetailModel);
			}
		}
		else
		{
			// During a campaign the step-1 slot becomes a ticket button built from campaign["1"].
			GachaDetailModel campaignDetailModel = data.campaign["1"];
			if (campaignDetailModel != null)
			{
				step1Button.GetComponent<GachaButtonController>().ButtonDispose();
				step1Button.SetActive(true);
				step1Button.GetComponent<GachaButtonController>().InitTicket(data.ticketIds, campaignDetailModel, null);
			}
		}
	}

	/// <summary>
	/// Follows the step-1 pattern shifted by one. It is current at challengeCount % 3 == 1 for
	/// endFlg 0, or at count 1 otherwise, and it needs a detail whose challengeCount is above 1.
	/// During a campaign the slot becomes a single draw from campaign["1"].
	/// </summary>
	private void SetStep2Button()
	{
		step2Button.transform.parent.parent.gameObject.SetActive(true);
		step2Button.transform.parent.gameObject.SetActive(true);
		int stepupDrawType = data.GetStepupDrawType();
		UserGachaData gachaData = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData(data.id, stepupDrawType);
		int challengeCount = ((gachaData != null) ? gachaData.challengeCount : 0);
		if (data.campaign.Count == 0)
		{
			bool isChallengeLast = true;
			if (data.endFlg == 0)
			{
				if (challengeCount % 3 != 1)
				{
					isChallengeLast = false;
				}
			}
			else if (challengeCount != 1)
			{
				isChallengeLast = false;
			}
			GachaDetailModel gachaDetailModel = null;
			foreach (GachaDetailModel value in data.details[stepupDrawType.ToString()].Values)
			{
				if (value.challengeCount > 1)
				{
					gachaDetailModel = value;
					break;
				}
			}
			if (gachaDetailModel != null)
			{
				// Shown for remainders 0 and 1, and hidden at remainder 2, once step 2 of the
				// cycle is done.
				step2Button.transform.parent.gameObject.SetActive(challengeCount % 3 < 2);
				step2Button.GetComponent<GachaButtonController>().ButtonDispose();
				step2Button.SetActive(true);
				step2Button.GetComponent<GachaStepButtonController>().InitStep2(isChallengeLast, gachaDetailModel);
			}
		}
		else
		{
			GachaDetailModel campaignDetailModel = data.campaign["1"];
			if (campaignDetailModel != null)
			{
				step2Button.GetComponent<GachaStepButtonController>().ButtonDispose();
				step2Button.SetActive(true);
				step2Button.GetComponent<GachaButtonController>().InitOne(campaignDetailModel, true, null, false, data.weaponGachaFlg);
			}
		}
	}

	/// <summary>
	/// Current at challengeCount % 3 == 2 for endFlg 0, or at count 2 otherwise, and it needs a
	/// detail whose challengeCount is above 2. During a campaign it becomes a ten draw from
	/// campaign["2"]. Unlike steps 1 and 2, its direct parent's visibility is not changed here.
	/// </summary>
	private void SetStep3Button()
	{
		step3Button.transform.parent.parent.gameObject.SetActive(true);
		int stepupDrawType = data.GetStepupDrawType();
		UserGachaData gachaData = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData(data.id, stepupDrawType);
		int challengeCount = ((gachaData != null) ? gachaData.challengeCount : 0);
		if (data.campaign.Count == 0)
		{
			bool isChallengeLast = true;
			if (data.endFlg == 0)
			{
				if (challengeCount % 3 != 2)
				{
					isChallengeLast = false;
				}
			}
			else if (challengeCount != 2)
			{
				isChallengeLast = false;
			}
			GachaDetailModel gachaDetailModel = null;
			foreach (GachaDetailModel value in data.details[stepupDrawType.ToString()].Values)
			{
				if (value.challengeCount > 2)
				{
					gachaDetailModel = value;
					break;
				}
			}
			if (gachaDetailModel != null)
			{
				step3Button.GetComponent<GachaButtonController>().ButtonDispose();
				step3Button.SetActive(true);
				step3Button.GetComponent<GachaStepButtonController>().InitStep3(isChallengeLast, gachaDetailModel);
			}
		}
		else
		{
			GachaDetailModel campaignDetailModel = data.campaign["2"];
			if (campaignDetailModel != null)
			{
				step3Button.GetComponent<GachaStepButtonController>().ButtonDispose();
				step3Button.SetActive(true);
				step3Button.GetComponent<GachaButtonController>().InitTen(campaignDetailModel, true, null, false, data.weaponGachaFlg);
			}
		}
	}

	private void setStepupButtonAnimator()
	{
		int stepupDrawType = data.GetStepupDrawType();
		UserGachaData gachaData = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData(data.id, stepupDrawType);
		int num = ((gachaData != null) ? gachaData.challengeCount : 0);
		// The position in the three-step cycle drives both the animator integer and the state
		// name. For example, challengeCount 4 gives 4 % 3 = 1, flag 1 and state GachaBtnPosi_02
		// through the D2 format.
		num %= 3;
		stepupButtonAnimator.SetInteger("StepUpBtnFlag", num);
		string stateName = $"GachaBtnPosi_{num + 1:D2}";
		stepupButtonAnimator.Play(stateName);
	}

	private void CtrlInfoButton()
	{
		if (infoDis != null)
		{
			infoDis.Dispose();
		}
		infoButton.gameObject.SetActive(true);
		// Clicks during a multi-touch or while Escape is held are ignored. There is no First(), so
		// every accepted click opens another web view until infoDis is disposed.
		infoDis = infoButton.OnClickAsObservable().Where((Unit x) => UnityEngine.Input.touchCount < 2 && !UnityEngine.Input.GetKey(KeyCode.Escape)).Subscribe(delegate
		{
			MakeInfoWebView(data);
		})
			.AddTo(this);
	}

	/// <summary>
	/// Instantiates the web view prefab under the canvas and finds its parts by the child names
	/// CloseBtn, Root and WebViewArea, including inactive children. A missing name leaves that
	/// reference null. Closing plays Root's animator before destroying the popup.
	/// </summary>
	private void MakeInfoWebView(GachaDataModel data)
	{
		GameObject webview = UnityEngine.Object.Instantiate(webViewPref);
		webview.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(webview, Vector3.one);
		Animator anim = null;
		GameObject webViewArea = null;
		Button button = null;
		Transform[] componentsInChildren = webview.GetComponentsInChildren<Transform>(true);
		foreach (Transform transform in componentsInChildren)
		{
			if (transform.name == "CloseBtn")
			{
				button = transform.GetComponent<Button>();
			}
			else if (transform.name == "Root")
			{
				anim = transform.GetComponent<Animator>();
			}
			else if (transform.name == "WebViewArea")
			{
				webViewArea = transform.gameObject;
			}
		}
		StartCoroutine(LawConnect(data.URL, anim, button, webViewArea, delegate
		{
			Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, delegate
			{
				UnityEngine.Object.Destroy(webview);
			});
		}));
	}

	/// <summary>
	/// Creates the web view object, loads the gacha URL as converted by the network layer, and fits
	/// the view to WebViewArea by turning that area's size and position into top, bottom, left and
	/// right edges.
	/// </summary>
	private IEnumerator LawConnect(string webUrl, Animator anim, Button button, GameObject webViewArea, Action endAction)
	{
		GameObject webObj = UnityEngine.Object.Instantiate(WebObject);
		webObj.transform.position = Vector3.zero;
		WebViewManager com = webObj.GetComponent<WebViewManager>();
		string url = GMSingleton<GameManager>.Instance.Network.GetWebviewUrl(webUrl, true);
		RectTransform webViewAreaRect = webViewArea.GetComponent<RectTransform>();
		int top = Singleton<GameUIManager>.Instance.GetHeightSize(true, webViewAreaRect.sizeDelta.y, webViewAreaRect.localPosition.y);
		int bot = Singleton<GameUIManager>.Instance.GetHeightSize(false, webViewAreaRect.sizeDelta.y, webViewAreaRect.localPosition.y);
		int left = Singleton<GameUIManager>.Instance.GetWidthSize(true, webViewAreaRect.sizeDelta.x, webViewAreaRect.localPosition.x);
		int right = Singleton<GameUIManager>.Instance.GetWidthSize(false, webViewAreaRect.sizeDelta.x, webViewAreaRect.localPosition.x);
		com.WebSet(url, top, bot, left, right);
		yield return 0;
		// There are two closing routes: the close button's first filtered click and the back
		// button. Both refresh and destroy webObj, then run endAction to animate and destroy the
		// popup.
		button.OnClickAsObservable().Where((Unit _) => UnityEngine.Input.touchCount < 2 && !UnityEngine.Input.GetKey(KeyCode.Escape)).First()
			.Subscribe(delegate
			{
				com.Reflesh();
				com = null;
				if (webObj != null)
				{
					UnityEngine.Object.Destroy(webObj);
				}
				webObj = null;
				endAction();
			});
		// The back button target is attached to webObj, so destroying webObj on either route also
		// removes that component.
		BackButtonTarget bTarget = webObj.AddComponent<BackButtonTarget>();
		Singleton<BackButtonManager>.Instance.SetEvent(bTarget, delegate
		{
			com.Reflesh();
			com = null;
			if (webObj != null)
			{
				UnityEngine.Object.Destroy(webObj);
			}
			webObj = null;
			endAction();
		}, null);
	}
}
