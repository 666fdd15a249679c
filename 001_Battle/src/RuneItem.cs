/*
 * Displays one rune from a Request. A null request hides the item; otherwise it loads the icon
 * asset bundle and shows the count and the master-data name. Tap passes the tap to the request's
 * callback and then to action.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// アイテムのリスト項目の基底クラス
/// </summary>
public class RuneItem : MonoBehaviourCustom
{
	public Text			numText;
	public GameObject	FocusImage;
	public Text			Name;
	public UIAssetLoadController iconLoader;
	public RawImage		RuneTex;
	/// <summary>
	/// Loading indicator, created on the first load and reused by later loads.
	/// </summary>
	protected GameObject loadingObj;

	///　表示リクエスト保持
	public Request		request;

	public UnityEngine.Events.UnityAction<RuneItem> action;

	void Awake()
	{
		// Copies the material so each item has its own instance instead of changing the shared
		// one.
		RuneTex.material = new Material(RuneTex.material);
	}

	/// <summary>
	/// 設定処理
	/// </summary>
	public void Set(Request request)
	{
		this.request = request;
		Observe();
	}

	/// <summary>
	/// 表示処理
	/// </summary>
	protected virtual void Observe()
	{
		bool active = (request == null) ? false : true;
		gameObject.SetActive(active);

		if (!active) {
			return;
		}
		int rune_id = request.model.rune_id;
		// Pads the id to four digits, so rune 7 loads "/Image/icon/Rune/ru0007_tex.ab".
		string url = string.Format("/Image/icon/Rune/ru{0:D4}_tex.ab", rune_id);
		// A coroutine cannot start on an object that is inactive in the hierarchy, so the icon
		// loads only while every parent is active.
		if(gameObject.activeInHierarchy) {
			StartCoroutine(LoadImage(url));
		}

		// Counts above 9999 display as "9999+".
		if(numText != null) {
            if (request.model.num > 9999)
            {
                numText.text = "9999+";
            }
            else
            {
                numText.text = request.model.num.ToString();
            }
		}

		RuneDataModel runeData = CacheManager.RuneMasterData[request.model.rune_id.ToString()];
		if (Name != null) {
			Name.text = runeData.name;
		}
	}

	protected IEnumerator LoadImage(string path)
	{
		if (loadingObj == null) {
			loadingObj = iconLoader.MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, transform);
		} else {
			loadingObj.SetActive(true);
		}
		// The texture stays invisible while loading; on an error the previous texture is shown
		// again.
		RuneTex.color = Color.clear;
		using(NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path)) {
			while(!response.IsDone) {
				yield return null;
			}
			if(response.Error == null) {
				if (RuneTex != null) {
					RuneTex.texture = response.AssetBundle as Texture2D;
				}
			}
		}
		RuneTex.color = Color.white;
		loadingObj.SetActive(false);
	}

	public void Tap()
	{
		// Multi-touch taps are ignored; otherwise the request's OnClick gets a Response wrapping
		// the request, and then action gets this item.
		if(Input.touchCount >= 2) {return;}
		Response res;
		if(request != null && request.OnClick != null) {
			res = new Response(request);
			request.OnClick.Invoke(res);
		}

		if(action != null) {
			action.Invoke(this);
		}
	}

	/// <summary>
	/// リクエスト
	/// </summary>
	public class Request
	{
		/// 表示に使用するModelクラス
		public UserJobRuneData model;
		public UnityEngine.Events.UnityAction<Response> OnClick;
		public Request(UserJobRuneData model, UnityEngine.Events.UnityAction<Response> onClick)
		{ 
			this.model = model;	
			this.OnClick = onClick;
		}
	}

	/// <summary>
	/// レスポンス
	/// </summary>
	public class Response
	{
		public Request request;
		public Response(Request request)
		{
			this.request = request;
		}
	}
}
