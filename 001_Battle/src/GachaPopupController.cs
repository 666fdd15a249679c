// ガチャに使うポップアップの処理

// ========== using宣言(ネームスペースの使用宣言) ==========
using System;
using UnityEngine;
using UnityEngine.UI;

// ========== クラス定義 ==========
public class GachaPopupController : MonoBehaviourCustom{
	/// <summary>
	/// Creates the ticket list popup from the prefab held by GachaObject, parents it to the shared
	/// UI canvas, lays out its RectTransform at unit scale, initializes it, and then registers its
	/// Close with the back button manager.
	/// </summary>
	public void MakeTicketListPopup(){
		GameObject obj = Instantiate(SingletonMonoBehaviour<GachaObject>.Instance.ticketPopup);
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		TicketListPopupController script = obj.GetComponent<TicketListPopupController>();
		script.Init();
		//戻るボタンをセット
		Singleton<BackButtonManager>.Instance.SetEvent(script, script.Close);
	}
	/// <summary>
	/// Runs the same steps as the ticket popup, but uses the tear prefab and its
	/// FairyTearExchangePopup component.
	/// </summary>
	public void MakeFairyTearPopup(){
		GameObject obj = Instantiate(SingletonMonoBehaviour<GachaObject>.Instance.tearPopup);
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		FairyTearExchangePopup script = obj.GetComponent<FairyTearExchangePopup>();
		script.Init();
		//戻るボタンをセット
		Singleton<BackButtonManager>.Instance.SetEvent(script, script.Close);
	}
	/// <summary>
	/// Runs the same steps as the other popups, except that the given gacha data is passed to Init.
	/// </summary>
	public void MakeProvidesPercentage(GachaDataModel data){
		GameObject obj = Instantiate(SingletonMonoBehaviour<GachaObject>.Instance.providesPercentage);
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		ProvidesPercentagePopupController script = obj.GetComponent<ProvidesPercentagePopupController>();
		script.Init(data);
		//戻るボタンをセット
		Singleton<BackButtonManager>.Instance.SetEvent(script,script.Close);
	}
	public void MakeStaminaShop(){
		// Hands the work to the popup controller held by GameUIManager instead of building a
		// prefab here.
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeItemShopPopup();
	}
	public GameObject MakeOraclePopup(string message,Action endAction){
		// Loads the prefab from Resources by name on every call.
		GameObject obj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		// Adds the controller at runtime, unlike the other popups, which fetch it from their
		// prefab.
		var  script = obj.AddComponent<OraclePopupController>();
		script.Init(message,endAction);
		//戻るボタンをセット
		Singleton<BackButtonManager>.Instance.SetEvent(script,script.Close);
		// Only this method returns the created popup to the caller.
		return obj;
	}
}
