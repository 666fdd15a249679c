/*
 * Sends weapon requests (equip, sell, upgrade, exchange) to the game server as coroutines that
 * callers run with StartCoroutine. Each one shows a small loading window and builds the URL from
 * the server program path plus its own path constant. It then polls the response every fixed
 * update until done and runs the caller's callback only when there is no error. The methods differ
 * in cleanup: equip and sell close the loading window, equip and upgrade set the isConnect flag,
 * and sell also plays a sound and shows a result popup built from the response.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using LitJson;


public class WeaponNetworkController : Singleton<WeaponNetworkController>
{
	/// <summary>
	/// Each relative API path is appended to GetServerProgramPath() to form the request URL.
	/// </summary>
	public const string equip_weapon_path = "api/unit/weapon/equip";
	public const string sell_weapon_path = "api/weapon/sell";
    public const string strengthening_weapon_path = "api/weapon/upgrade";
    public const string exchange_weapon_path = "api/weapon/exchange";
	
    public IEnumerator EquipWeapon(Dictionary<string, string> QueryParams, System.Action action)
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        Singleton<GameDataManager>.Instance.isConnect = true;

        // The using block disposes the response when the method finishes.
        using (var res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + equip_weapon_path, QueryParams))
        {
        
            while (!res.IsDone)
                yield return new WaitForFixedUpdate();

            // The flag and loading window are cleared before the error check, so they are reset
            // whether the request succeeded or failed.
            Singleton<GameDataManager>.Instance.isConnect = false;
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

            if (res.Error == null)
            {
                if (action != null)
                {
                    action();
                }
            }
        }
    }

	/// <summary>
	/// Unlike EquipWeapon, this leaves isConnect untouched; the loading window is closed before the
	/// error check.
	/// </summary>
	public IEnumerator SellWeapon(Dictionary<string,string> QueryParams,System.Action action)
	{
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            
		using (var res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + sell_weapon_path,QueryParams))
		{
			while(!res.IsDone)
				yield return new WaitForFixedUpdate();

            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            
            
            if(res.Error == null)
            {
                if (action != null)
                {
				    action();
	            }

                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.BREAK_ACCESSORY]);

                GameObject obj = (GameObject)Instantiate(Resources.Load("Popup01Small"));
                RectTransform rt = obj.GetComponent<RectTransform>();
                rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.sizeDelta = (Vector2)Vector3.zero;

                PopupObjects com = obj.GetComponent<PopupObjects>();
                // The success JSON is expected to hold data.title and data.detail, and both are
                // shown as they are in the popup.
                com.titleText.text = res.JsonData["data"]["title"].ToString();
                com.detailText.text = res.JsonData["data"]["detail"].ToString();

                // The OK button drops the back-button event registered below and disables the back
                // button while the close animation plays. It then re-enables the back button and
                // destroys the popup.
                Observable.Where<UniRx.Unit>(UnityUIComponentExtensions.OnClickAsObservable(com.positiveBtn), x => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
                    .Subscribe(_ =>
                    {
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Destroy(obj);
                        });
                    }).AddTo(this);
                // The back key closes the popup the same way, but without the DeleteLastEvent call
                // made by the OK button.
                Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Destroy(obj);
                        });
                    });
            }
			
		}
	}

    /*
     * 武器を強化
     */
    public IEnumerator StrengtheningWeapon(Dictionary<string, string> QueryParams, UnityEngine.Events.UnityAction<JsonData> action)
    {
        // The loading window and isConnect flag set here are not reset in this method; the
        // callback gets the whole response JSON.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        Singleton<GameDataManager>.Instance.isConnect = true;

        using (var res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + strengthening_weapon_path, QueryParams))
        {

            while (!res.IsDone)
                yield return new WaitForFixedUpdate();

            if (res.Error == null)
            {
                if (action != null)
                {
                    action(res.JsonData);
                }
            }
        }
    }

    /// <summary>
    /// As with upgrading, the loading window opened here is not closed in this method, and
    /// isConnect is never set.
    /// </summary>
    public IEnumerator ExchangeWeapon(Dictionary<string, string> QueryParams, System.Action action)
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        using (var res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + exchange_weapon_path, QueryParams))
        {

            while (!res.IsDone)
                yield return new WaitForFixedUpdate();

            if (res.Error == null)
            {
                if (action != null)
                {
                    action();
                }
            }
        }
    }
}
