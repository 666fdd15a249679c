/*
 * A confirm popup that buys more storage capacity for artifacts or weapons. Init fills in the
 * current and new capacity and the cost from user data and server config for the given type, then
 * wires up OK, Cancel and the back button. OK checks that paid plus free currency covers the cost,
 * then either starts ExtentionNetwork or shows the shop's not-enough-money popup. ExtentionNetwork
 * sends use_num and add_num to the type's endpoint, waits for the reply, and on success shows a
 * result popup whose button or back action closes both popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ExtentionType = UnitV2Controller.ExtensionsType;

public class WarehouseExtensionController : MonoBehaviour
{
	/// <summary>
	/// Relative endpoint paths that are joined to GetServerProgramPath when the request is sent.
	/// </summary>
	public const string artifact_extention_path = "api/item/artifact/extension";

	public const string weapon_extention_path = "api/item/weapon/extension";

	public Text BeforeMaxHaveNumText;

	public Text AfterMaxHaveNumText;

	public Text UseJemNumText;

	public Button OKBtn;

	public Button CancelBtn;

	public PopupObjects popUpObjects;

	public void Init(ExtentionType type)
	{
		// Types other than Artifact and Weapon leave all three texts unchanged.
		switch (type)
		{
		case ExtentionType.Artifact:
			this.popUpObjects.titleText.text = "アーティファクト倉庫拡張";
			this.BeforeMaxHaveNumText.text = Singleton<GameDataManager>.Instance.userData.ArtifactMax.ToString();
			// The new capacity is the current max plus the server's add count; for example, a max
			// of 100 and an add count of 10 shows 110.
			this.AfterMaxHaveNumText.text = (Singleton<GameDataManager>.Instance.userData.ArtifactMax + Singleton<Config>.Instance.serverConfig.artifactExtensionAddNum).ToString();
			this.UseJemNumText.text = Singleton<Config>.Instance.serverConfig.artifactExtensionUseNum.ToString();
			break;
		case ExtentionType.Weapon:
			this.popUpObjects.titleText.text = "武器倉庫拡張";
			this.BeforeMaxHaveNumText.text = Singleton<GameDataManager>.Instance.userData.weapon_max.ToString();
			this.AfterMaxHaveNumText.text = (Singleton<GameDataManager>.Instance.userData.weapon_max + Singleton<Config>.Instance.serverConfig.weaponExtensionAddNum).ToString();
			this.UseJemNumText.text = Singleton<Config>.Instance.serverConfig.weaponExtensionUseNum.ToString();
			break;
		}
		(from x in this.OKBtn.OnClickAsObservable()
		where Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		select x).Subscribe(delegate(Unit _)
		{
			switch (type)
			{
			case ExtentionType.Artifact:
				// Paid and free currency count together, so 30 paid plus 20 free covers a cost of
				// 50.
				if (Singleton<GameDataManager>.Instance.userData.PurchasePaid + Singleton<GameDataManager>.Instance.userData.PurchaseFree >= Singleton<Config>.Instance.serverConfig.artifactExtensionUseNum)
				{
					base.StartCoroutine(this.ExtentionNetwork(type));
				}
				else
				{
					// The callback is empty, so nothing follows when the shortage popup closes.
					Singleton<GameUIManager>.Instance.ctrlStaminaShop.MakeNotMoneyPopup(delegate
					{
					});
				}
				break;
			case ExtentionType.Weapon:
				if (Singleton<GameDataManager>.Instance.userData.PurchasePaid + Singleton<GameDataManager>.Instance.userData.PurchaseFree >= Singleton<Config>.Instance.serverConfig.weaponExtensionUseNum)
				{
					base.StartCoroutine(this.ExtentionNetwork(type));
				}
				else
				{
					Singleton<GameUIManager>.Instance.ctrlStaminaShop.MakeNotMoneyPopup(delegate
					{
					});
				}
				break;
			}
		}).AddTo(this);
		(from x in this.CancelBtn.OnClickAsObservable()
		where Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		select x).Subscribe(delegate(Unit _)
		{
			// Cancel and back both only play this popup's close animation and destroy it.
			this.popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				UnityEngine.Object.Destroy(base.gameObject);
			});
		}).AddTo(this);
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			this.popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				UnityEngine.Object.Destroy(base.gameObject);
			});
		}, null);
	}

	private IEnumerator ExtentionNetwork(ExtentionType type)
	{
		// The loading window opens before the request and closes once it finishes, whether or not
		// the request fails.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		string path = string.Empty;
		int useNum = 0;
		int add = 0;
		switch (type)
		{
		case ExtentionType.Artifact:
			path = "api/item/artifact/extension";
			useNum = Singleton<Config>.Instance.serverConfig.artifactExtensionUseNum;
			add = Singleton<Config>.Instance.serverConfig.artifactExtensionAddNum;
			break;
		case ExtentionType.Weapon:
			path = "api/item/weapon/extension";
			useNum = Singleton<Config>.Instance.serverConfig.weaponExtensionUseNum;
			add = Singleton<Config>.Instance.serverConfig.weaponExtensionAddNum;
			break;
		}
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		QueryParams.Add("use_num", useNum.ToString());
		QueryParams.Add("add_num", add.ToString());
		// The response is disposed when the using block ends, after its popup text has been read.
		using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + path, QueryParams, true, true, null, true))
		{
			// Polls once per fixed update until the download completes.
			while (!res.IsDone)
			{
				yield return new WaitForFixedUpdate();
			}
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			// On error nothing further happens here, and this extension popup stays open.
			if (res.Error == null)
			{
				// The result popup is built from the Popup01Medium prefab under the UI canvas,
				// with its title and detail taken from the response's data object.
				GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Popup01Medium"));
				RectTransform rt = obj.GetComponent<RectTransform>();
				rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				rt.localPosition = Vector3.zero;
				rt.localScale = Vector3.one;
				rt.sizeDelta = Vector3.zero;
				PopupObjects com = obj.GetComponent<PopupObjects>();
				com.titleText.text = res.JsonData["data"]["title"].ToString();
				com.detailText.text = res.JsonData["data"]["detail"].ToString();
				(from x in com.positiveBtn.OnClickAsObservable()
				where Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
				select x).Subscribe(delegate(Unit _)
				{
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						UnityEngine.Object.Destroy(obj);
					});
					this.popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						UnityEngine.Object.Destroy(base.gameObject);
					});
				}).AddTo(this);
				// This back event is registered on top of the one from Init, and it also closes
				// both popups.
				Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
				{
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						UnityEngine.Object.Destroy(obj);
					});
					this.popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						UnityEngine.Object.Destroy(base.gameObject);
					});
				}, null);
			}
		}
	}
}
