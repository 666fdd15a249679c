/*
 * Drives the VIP reward popup. It fills up to three reward slots, two banners and a days-left
 * counter from VIP user data, and shows a character image with an optional face overlay and speech
 * balloon. The OK button and the back button share one close sequence: clear the VipGetPopupFlag
 * animator bool, run closeAction, close the popup, then run the shop callback. When closePopupAnim
 * is set, Close destroys the object after a 0.3 second animation, and the shop callback waits the
 * same 0.3 seconds. The exchange button instead closes this popup and opens a SmileExchangePopup
 * that inherits the shop callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using LitJson;
using UniRx;

public class VipGetPopupController : MonoBehaviour
{

	[SerializeField]
	private Button okBtn;

	[SerializeField]
	private Button exchangeBtn;
	
	[SerializeField]
	private PopupObjects popUpObjects;
	
	[SerializeField]
	private GameObject item1;
	
	[SerializeField]
	private GameObject item2;
	
	[SerializeField]
	private GameObject item3;
	
	[SerializeField]
	private GameObject exchangeBanner;
	
	[SerializeField]
	private GameObject exchangePopup;

	[SerializeField]
	private Animator closeAnim;

	[SerializeField]
	private Animator closePopupAnim;

	[SerializeField]
	private GameObject remainText;
	
	[SerializeField]
	private GameObject PipiImage;

	[SerializeField]
	private Sprite pipiMainSprite;
	
	[SerializeField]
	private Texture pipiMainTex;

	[SerializeField]
	private Texture pipiAlphaTex;

	[SerializeField]
	private Texture pipiFaceTex;

	[SerializeField]
	private Texture pipiFaceAlphaTex;

	[SerializeField]
	private GameObject pipiBalloon;

	[SerializeField]
	private GameObject title01;

	[SerializeField]
	private GameObject title02;

	[SerializeField]
	private GameObject conformBanner;
	
	[SerializeField]
	private Text courseText;

	/// <summary>
	/// Exchange id stored by SetData and handed to the SmileExchangePopup when the exchange button
	/// is pressed.
	/// </summary>
	private int smileExchangeId;

	private RawImage PipiRawImage;

	private Action closeAction;

	/// <summary>
	/// Set through SetShopActionAfterClose; it must be set before the exchange button is pressed,
	/// because the new popup receives the value current at click time.
	/// </summary>
	private Action closeShopAction;

	void Awake()
	{
		SetPipiTexDefault ();
		Init();
	}
	
	public void SetPipiTexDefault()
	{
		if(PipiImage != null)
		{
			PipiRawImage = PipiImage.GetComponent<RawImage>();

			// Replaces the shared material with a per-instance copy, so overlay textures set here
			// and cleared in OnDestroy affect only this popup.
			PipiRawImage.material = new Material(PipiRawImage.material);
			PipiRawImage.material.SetTexture("_OverTex",null);
			PipiRawImage.material.SetTexture("_OverAlphaTex",null);
		}
	}
	
	/// <summary>
	/// Relies on PipiRawImage having been assigned by SetPipiTexDefault during Awake.
	/// </summary>
	public void SetPipiTex()
	{
		if(PipiImage != null)
		{
			PipiRawImage.material.SetTexture("_OverTex",pipiFaceTex);
			PipiRawImage.material.SetTexture("_OverAlphaTex",pipiFaceAlphaTex);
		}
	}

	void OnDestroy()
	{
		if(PipiRawImage != null)
		{
			PipiRawImage.material.SetTexture("_MainTex",null);
			PipiRawImage.material.SetTexture("_AlphaTex",null);
			PipiRawImage.material.SetTexture("_OverTex",null);
			PipiRawImage.material.SetTexture("_OverAlphaTex",null);
			PipiRawImage.material = null;
		}
	}

	public void SetPipiBalloon(string text = "")
	{
		if(pipiBalloon != null)
		{
			// An empty text, which is the default argument, plays the balloon out through its
			// animator instead of showing anything.
			if(text == string.Empty)
			{
				pipiBalloon.GetComponent<Animator>().SetBool("TextBalloonFlag",false);
			}
			else
			{
				StartCoroutine(SetPipiBalloonIn(text));
			}
		}
	}

	public IEnumerator SetPipiBalloonIn(string text)
	{
		if(pipiBalloon != null)
		{
			yield return new WaitForSeconds(0.3f);
			pipiBalloon.SetActive(true);
			pipiBalloon.GetComponentInChildren<Text>().text = text;
		}
		
	}

	public void SetPipiBalloonOut()
	{
		if (pipiBalloon != null && pipiBalloon.GetActive ()) {
			pipiBalloon.GetComponent<Animator> ().SetBool ("TextBalloonFlag", false);
		}
	}

	/// <summary>
	/// Must be called before SetData, which fills, and may hide, the counter only when it is
	/// already active.
	/// </summary>
	public void SetRemainText()
	{
		remainText.SetActive(true);
	}

	public void SetTitleToFirstBonus()
	{
		title01.SetActive(true);
		title02.SetActive(false);
	}

    public void SetData(int _sid, JsonData data)
    {
		this.smileExchangeId = _sid;

		if (remainText != null && remainText.GetActive ()) {
			// Days left in a 30-day period: with dayIndex 28 this gives 30 - 28 - 1 = 1; at
			// dayIndex 29 it is 0 and the counter is hidden.
			int remainingDays = 30 - Singleton<GameDataManager>.Instance.userVipData.Data.dayIndex - 1;
			remainText.GetComponentInChildren<Text>().text = "あと" + remainingDays.ToString() + "日";

			if(remainingDays == 0)
				remainText.SetActive(false);
		}
		
		if(exchangeBanner != null)
		{
			string path = "/Image/VIP/ExchangeBanner/bv" +_sid.Complete(4) + "_mini_tex";
			exchangeBanner.GetComponent<UIAssetLoadController>().Load(path,false,true);
		}
		
		if(conformBanner != null)
		{
			string path2 = "/Image/VIP/BOXCheckBanner/bx" +     Singleton<GameDataManager>.Instance.userVipData.Data.luckyBoxId.Complete(4) + "_ch_tex";
			conformBanner.GetComponent<UIAssetLoadController>().Load(path2,false,true);
		}

		// data must hold at least one entry. Each entry's asset_type_id, asset_id and asset_count
		// are converted from their string form, so a non-numeric value makes Convert.ToInt32
		// throw. Each slot shows the downloaded icon and a label made of the item name, x and the
		// count.
		var _assettypeid = Convert.ToInt32(data[0]["asset_type_id"].ToString());
		var _assetid = Convert.ToInt32(data[0]["asset_id"].ToString());
		var _assetCount = Convert.ToInt32(data[0]["asset_count"].ToString());
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(item1.GetComponent<RawImage>(), _assettypeid, _assetid);
		item1.transform.GetComponentInChildren<Text>().text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(_assettypeid, _assetid) + "x" + _assetCount.ToString();
		
		// Slots two and three are filled only when the array has that many entries and are hidden
		// otherwise; entries past the third are ignored.
		if(data.Count > 1)
		{
			_assettypeid = Convert.ToInt32(data[1]["asset_type_id"].ToString());
			_assetid = Convert.ToInt32(data[1]["asset_id"].ToString());
			_assetCount = Convert.ToInt32(data[1]["asset_count"].ToString());
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(item2.GetComponent<RawImage>(), _assettypeid, _assetid);
			item2.transform.GetComponentInChildren<Text>().text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(_assettypeid, _assetid) + "x" + _assetCount.ToString();
		}
		else
		{
			item2.SetActive(false);
		}
		
		if(data.Count > 2)
		{
			_assettypeid = Convert.ToInt32(data[2]["asset_type_id"].ToString());
			_assetid = Convert.ToInt32(data[2]["asset_id"].ToString());
			_assetCount = Convert.ToInt32(data[2]["asset_count"].ToString());
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(item3.GetComponent<RawImage>(), _assettypeid, _assetid);
			item3.transform.GetComponentInChildren<Text>().text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(_assettypeid, _assetid) + "x" + _assetCount.ToString();
		}
		else
		{
			item3.SetActive(false);
		}

	}

    private void Init()
    {
		if(courseText != null)
		{
			courseText.text = Singleton<GameDataManager>.Instance.userVipData.Data.bonusName;
		}

		// Back-button path: the same sequence as the OK button, but without disabling it or
		// deleting a back event.
		Singleton<BackButtonManager>.Instance.SetEvent(this,()=>
        {
			if(closeAnim != null)
			{
				closeAnim.SetBool("VipGetPopupFlag",false);
			}

			if(closeAction != null)
			{
				closeAction();
			}

			Close();
			CloseShopAction();
			
		}, null);

		okBtn.OnClickAsObservable ().Where (x => (UnityEngine.Input.touchCount < 2) && !UnityEngine.Input.GetKey(KeyCode.Escape)).Subscribe (_ => 
        {
            // Disabled at once so repeated taps during the 0.3 second close cannot run the
            // sequence twice.
            okBtn.interactable = false;
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

			if(closeAnim != null)
			{
				closeAnim.SetBool("VipGetPopupFlag",false);
			}

			if(closeAction != null)
			{
				closeAction();
			}

			Close();
			CloseShopAction();

        }).AddTo(this);

		if(exchangeBtn != null)
		{
			exchangeBtn.OnClickAsObservable ().Where (x => (UnityEngine.Input.touchCount < 2) && !UnityEngine.Input.GetKey(KeyCode.Escape)).Subscribe (_ => 
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();

				if(closeAnim != null)
				{
					closeAnim.SetBool("VipGetPopupFlag",false);
				}

				Close();

				// The exchange popup is parented alongside this one. closeAction is not run on
				// this path; the shop callback is passed to the new popup instead.
				var obj = Instantiate(exchangePopup);
				obj.transform.SetParent(transform.parent);
				Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
				obj.GetComponent<SmileExchangePopup>().Init(this.smileExchangeId);
				obj.GetComponent<SmileExchangePopup>().closeAction = closeShopAction;

			}).AddTo(this);
		}
    }

	public void SetCloseBtnAction(Action action)
	{
		this.closeAction = action;

		// The action is also registered as a back-button event for this popup, in addition to the
		// one registered in Init.
		Singleton<BackButtonManager>.Instance.SetEvent(this, action, null);
	}

	public void Close()
	{
		SetPipiBalloonOut ();

		if(closePopupAnim != null)
		{
			StartCoroutine (CloseCoroutine());
		}
		else
		{
			Destroy(gameObject);
		}
		
	}

	/// <summary>
	/// Does nothing when no shop callback was set. Otherwise, when the popup animates out, it waits
	/// 0.3 seconds first, matching the delay in CloseCoroutine.
	/// </summary>
	private void CloseShopAction()
	{
		if(closeShopAction != null)
		{
			if(closePopupAnim != null)
			{
				StartCoroutine (CloseShopActionCoroutine());
			}
			else
			{
				closeShopAction();
			}
		}
	}

	private IEnumerator CloseShopActionCoroutine()
	{
		yield return new WaitForSeconds(0.3f);

		closeShopAction ();
	}

	private IEnumerator CloseCoroutine()
	{
		closePopupAnim.SetBool ("VipGetPopupFlag", false);

		yield return new WaitForSeconds(0.3f);
		
		Destroy (gameObject);

	}

	public void SetShopActionAfterClose(Action action)
	{
		this.closeShopAction = action;
	}

}
