/*
 * Shows a confirmation popup for exchanging owned material weapons for one target weapon, then
 * hands off to the exchange animation. Init builds the target's detail panel and one icon per
 * entry of controller.ExchangeWeaponList, and wires OK, Cancel and the back button. OK sends the
 * exchange request through WeaponNetworkController. Its callback runs Producion, which preloads
 * each asset the animation needs one at a time, then spawns ProductionPre and passes it this
 * popup's GameObject so the animation can destroy the popup when it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class WeaponExchangePopupController : MonoBehaviour {

	//詳細ベースオブジェクト
	public GameObject DetailBase;
	/// <summary>
	/// Holds one slot per material icon. Init indexes it by position in ExchangeWeaponList, so that
	/// list must hold at most five entries.
	/// </summary>
	public GameObject[] MaterialParent = new GameObject[5];
	//詳細parentオブジェクト
	public GameObject DetailParent;
	//武器アイコン
	public GameObject WeaponIconObj;
	//ポップアップ、データ
	public PopupObjects popUpObjects;
	//演出プレファブ
	public GameObject ProductionPre;

	public Button OKBtn;
	public Button CancelBtn;

	bool IsLoadProduction;

	bool isMainWeaponImage;
	bool isAlfaWeaponImage;

	/// <summary>
	/// Slot 0 is the target weapon's icon and slots 1 to 5 are the materials, matching the counter
	/// in Producion.
	/// </summary>
	bool[] IsWeaponIconLoad = new bool[6];

	public void Init(SelectWeaponData swData , WeaponExchangeMaterialController controller){
		GameObject obj = Instantiate (DetailBase);
		obj.transform.SetParent (DetailParent.transform);
		GameUIManager.Instance.InitRectTransform (obj, Vector3.one);
		obj.GetComponent<WeaponDetailController> ().InitNoUserWeapon (CacheManager.WeaponMasterData [swData.weaponID.ToString ()]);

		int cnt = 0;
		foreach (KeyValuePair<long, UserWeaponData> weapons in controller.ExchangeWeaponList) {
			GameObject icon = Instantiate (WeaponIconObj);
			icon.transform.SetParent (MaterialParent [cnt].transform);
			GameUIManager.Instance.InitRectTransform (icon, Vector3.one);
			icon.GetComponent<WeaponIconController> ().SetAll (CacheManager.WeaponMasterData [weapons.Value.weapon_id.ToString ()], weapons.Value, true,true,true);
			// Called with no arguments, so the tint goes back to white even when SetAll just
			// grayed a refine-disabled weapon.
			icon.GetComponent<WeaponIconController> ().UpdateColor ();
			cnt++;
		}

		OKBtn.OnClickAsObservable ()
			.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				// Removes the last two registered back-button entries, then disables the back
				// button while the request and animation run.
				BackButtonManager.Instance.DeleteLastEvent();
				BackButtonManager.Instance.DeleteLastEvent();
				BackButtonManager.Instance.SetCloneDate();
				BackButtonManager.Instance.SetEneble(false);
				// Builds the request parameters. For example, two materials with ids 10 and 20
				// give get_wid=target id, uwids[0]=10 and uwids[1]=20, numbered in the list's
				// enumeration order.
				Dictionary<string, string> p = new Dictionary<string, string>();
				p.Add("get_wid" , swData.weaponID.ToString());
				int i = 0;
				foreach (KeyValuePair<long, UserWeaponData> weapons in controller.ExchangeWeaponList) {
					p.Add("uwids["+i.ToString()+"]" , weapons.Value.id.ToString());
					i++;
				}
				StartCoroutine(WeaponNetworkController.Instance.ExchangeWeapon(p ,()=>{
					StartCoroutine(Producion(swData, controller));		
				}));


			}).AddTo(this);

		CancelBtn.OnClickAsObservable ()
			.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				BackButtonManager.Instance.DeleteLastEvent();
				popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
					Destroy(this.gameObject);
				});	

			}).AddTo(this);

		// Registers the hardware back action for this popup; Cancel removes it again with
		// DeleteLastEvent before closing.
		BackButtonManager.Instance.SetEvent(this, ()=>{
			popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
				Destroy(this.gameObject);
			});	
		});
	}

	/// <summary>
	/// Waits on each asset in turn by polling its flag every frame. On a timeout, the load
	/// coroutine offers a retry that restarts itself, and because the flag stays false this loop
	/// keeps waiting until a retry succeeds.
	/// </summary>
	IEnumerator Producion(SelectWeaponData swData , WeaponExchangeMaterialController controller){
		
		BackButtonManager.Instance.SetEneble (false);
		StartCoroutine (LoadProduction ());
		while (!IsLoadProduction) {
			yield return 0;
		}

		StartCoroutine (LoadMainWeaponImage (swData.weaponID));
		while (!isMainWeaponImage) {
			yield return 0;	
		}

		StartCoroutine (LoadAlfaWeaponImage (swData.weaponID));
		while (!isAlfaWeaponImage) {
			yield return 0;
		}

		StartCoroutine (LoadWeaponIcon (swData.weaponID , 0));
		while (!IsWeaponIconLoad [0]) {
			yield return 0;
		}

		// Starts at 1 because slot 0 holds the target icon. count is a per-iteration copy used by
		// both the call and the wait.
		int cnt = 1;
		foreach (KeyValuePair<long, UserWeaponData> weapons in controller.ExchangeWeaponList) {
			int count =cnt;
			StartCoroutine(LoadWeaponIcon(weapons.Value.weapon_id , count));
			while (!IsWeaponIconLoad [count]) {
				yield return 0;
			}
			cnt ++;
		}

		GameDataManager.Instance.isConnect = false;
		GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow ();
		GameObject obj = Instantiate (ProductionPre);
		RectTransform rt = obj.GetComponent<RectTransform>();
		rt.localPosition = Vector3.zero;
		rt.localScale = Vector3.one;
		rt.sizeDelta = Vector2.zero;

		WeaponExchangeProductionController com = obj.GetComponent<WeaponExchangeProductionController> ();
		// From here the animation handles teardown: it receives this popup's GameObject and
		// destroys it in End.
		StartCoroutine (com.Init (swData , this.gameObject , controller));

	}

	/// <summary>
	/// Each loader follows the same pattern: it polls until the bundle request finishes and sets
	/// its flag on success. Otherwise it shows a timeout popup whose first action retries this
	/// coroutine and whose second returns to the logo screen.
	/// </summary>
	IEnumerator LoadProduction()
	{
		string url = "/Production/UI/pu0004_pre";
		using (var nr = NetworkManager.Instance.LoadAssetBundle(url, true))
		{
			while (!nr.IsDone)
				yield return 0;
			if (!nr.isTimeout)
			{	
				IsLoadProduction = true;
			}else{
				GameUIManager.Instance.ctrlPopup.MakeTimeoutPopup ("タイトルへ", () => {
					StartCoroutine (LoadProduction ());
				}, GoBackLogo);		
			}
		}
	}

	IEnumerator LoadMainWeaponImage(int id)
	{
		string url = "/Image/illust/Weapon/wt" + id.Complete(4).ToString() + "_c_tex";
		using (var nr = NetworkManager.Instance.LoadAssetBundle(url, true))
		{
			while (!nr.IsDone)
				yield return 0;
			
			if (!nr.isTimeout)
			{	
				isMainWeaponImage = true;
			}else{
				GameUIManager.Instance.ctrlPopup.MakeTimeoutPopup ("タイトルへ", () => {
					StartCoroutine (LoadMainWeaponImage(id));
				}, GoBackLogo);		
			}
		}
	}

	IEnumerator LoadAlfaWeaponImage(int id)
	{
		string url = "/Image/illust/Weapon/wt" + id.Complete(4).ToString() + "_a_tex";
		using (var nr = NetworkManager.Instance.LoadAssetBundle(url, true))
		{
			while (!nr.IsDone)
				yield return 0;

			if (!nr.isTimeout)
			{	
				isAlfaWeaponImage = true;
			}else{
				GameUIManager.Instance.ctrlPopup.MakeTimeoutPopup ("タイトルへ", () => {
					StartCoroutine (LoadAlfaWeaponImage(id));
				}, GoBackLogo);		
			}
		}
	}

	IEnumerator LoadWeaponIcon(int id , int i)
	{
		string url = "/Image/icon/Weapon/wi" + id.Complete(4) + "_tex";
		using (var nr = NetworkManager.Instance.LoadAssetBundle(url, true))
		{
			while (!nr.IsDone)
				yield return 0;
			
			if (!nr.isTimeout)
			{	
				IsWeaponIconLoad[i] = true;
			}else{
				GameUIManager.Instance.ctrlPopup.MakeTimeoutPopup ("タイトルへ", () => {
					StartCoroutine (LoadWeaponIcon(id, i));
				}, GoBackLogo);		
			}
		}
	}
	private void GoBackLogo()
	{
		StartCoroutine(GameSceneManager.Instance.GoBackLogo());
	}
}
