/*
 * Shows a popup that lists exchange offers fetched from the server, next to the player's
 * BreakLimitItem count. Init sets the count text, arms the close button and starts
 * TearExchangeConnect. That coroutine shows a loading window, waits for the shop list request,
 * fills exchangeGoodsDic by offer id and then starts MakeList. MakeList destroys any earlier rows,
 * builds one hidden ExchangeItemBase row per offer, shows them all, asks each row for its icon and
 * finally removes the loading window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FairyTearExchangePopup : MonoBehaviourCustom
{
	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private GameObject content;

	[SerializeField]
	private GameObject listBasePre;

	[SerializeField]
	private Text havePointText;

	[SerializeField]
	private Animator anim;

	/// <summary>
	/// Close-button subscription. CtrlButton disposes it before replacing it, so repeated calls
	/// never stack handlers.
	/// </summary>
	private IDisposable dis;

	private List<GameObject> objList = new List<GameObject>();

	public Dictionary<int, Texture2D> iconDic = new Dictionary<int, Texture2D>();

	private Dictionary<int, ExchangeItemBase> baseConDic = new Dictionary<int, ExchangeItemBase>();

	private Dictionary<int, ExchangeGoods> exchangeGoodsDic = new Dictionary<int, ExchangeGoods>();

	public void Init()
	{
		ChangeFairyTearNumText();
		CtrlButton();
		StartCoroutine(TearExchangeConnect());
	}

	public IEnumerator TearExchangeConnect()
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Singleton<GameDataManager>.Instance.isConnect = true;
		using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/shop/tears/list", null, true, true, null, true))
		{
			while (!data.IsDone)
			{
				yield return 0;
			}
			// Runs only after the request finishes and reports no error; rows are built from
			// whatever SetGoodsData stored.
			if (data.Error == null)
			{
				SetGoodsData(data.JsonData["data"]["exchangeItems"]);
			}
		}
		// MakeList starts even when the request failed. This keeps the loading window opened above
		// from staying on screen, because MakeList is what destroys it.
		StartCoroutine(MakeList());
	}

	private void SetGoodsData(JsonData json)
	{
		// Clearing first means each call replaces the previous offer set. Dictionary.Add throws on
		// a duplicate id, which stops the loop at that entry.
		exchangeGoodsDic.Clear();
		for (int i = 0; i < json.Count; i++)
		{
			ExchangeGoods exchangeGoods = new ExchangeGoods();
			exchangeGoods.Set(json[i]);
			exchangeGoodsDic.Add(exchangeGoods.id, exchangeGoods);
		}
	}

	private IEnumerator MakeList()
	{
		for (int j = 0; j < objList.Count; j++)
		{
			UnityEngine.Object.Destroy(objList[j]);
		}
		objList.Clear();
		baseConDic.Clear();
		int index = 0;
		foreach (ExchangeGoods value in exchangeGoodsDic.Values)
		{
			MakeBase(value);
			// index is tested before it is incremented, so the coroutine yields after the 1st,
			// 6th, 11th row and so on. Those are the rows where index was 0, 5 and 10, which
			// spreads the instantiation over frames.
			if (index++ % 5 == 0)
			{
				yield return 0;
			}
		}
		// Rows stay inactive until all of them exist, so the list appears in one step rather than
		// growing frame by frame.
		SetListActive();
		SetBaseIcon();
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	}

	private void MakeBase(ExchangeGoods data)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(listBasePre);
		gameObject.transform.SetParent(content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		gameObject.SetActive(false);
		ExchangeItemBase itemBase = gameObject.GetComponent<ExchangeItemBase>();
		itemBase.Init(this, data);
		baseConDic.Add(data.id, itemBase);
		objList.Add(gameObject);
	}

	private void SetListActive()
	{
		for (int i = 0; i < objList.Count; i++)
		{
			objList[i].SetActive(true);
		}
	}

	private void SetBaseIcon()
	{
		foreach (ExchangeItemBase value in baseConDic.Values)
		{
			value.SetIconImg();
		}
	}

	public void ChangeFairyTearNumText()
	{
		// The display is capped at four digits: 9999 shows as is, while 10000 or more shows as
		// 9999+.
		havePointText.text = ((Singleton<UserDataController>.Instance.BreakLimitItem <= 9999) ? Singleton<UserDataController>.Instance.BreakLimitItem.ToString() : "9999+");
	}

	private void CtrlButton()
	{
		if (dis != null)
		{
			dis.Dispose();
		}
		dis = null;
		// First() ends the stream after one click, so the popup closes only once. AddTo ties the
		// subscription to this object's lifetime.
		dis = closeButton.OnClickAsObservable().First().Subscribe(delegate
		{
			Close();
		})
			.AddTo(this);
	}

	public void Close()
	{
		// The popup's GameObject is destroyed only from the callback passed with the close
		// animation.
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, delegate
		{
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}
}
