/*
 * Opens accessory selection for a unit, either as a list reused across calls or as a
 * multi-accessory popup made fresh on each call. Both views close through PushBackButtonProcess.
 * That call destroys the multi popup if one exists, or otherwise hides the list and reloads the
 * unit data. After that, UnitDetailManager disables its accessory view. multiflag records which of
 * the two views was closed last. Attaching or changing an accessory sends a server request and
 * refreshes the detail view only when the request succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace UnitDetail{
	/// <summary>
	/// アクセサリー取り付けコントローラ
	/// </summary>
	public class AccessaryAttachController : MonoBehaviourCustom {
		/// <summary>
		/// ユーザーユニット内データ
		/// </summary>
		public UserUnitData userUnit;
		public bool multiflag;

		public UnityEngine.Events.UnityAction<long> Action;

		/// <summary>
		/// アクセサリーリスト
		/// </summary>
		public GameObject accessaryBasePrefab;
		/// <summary>
		/// アクセサリーリスト
		/// </summary>
		public GameObject accessotyDetailMultiPrefab;
		/// <summary>
		/// アクセサリーコントローラー
		/// </summary>
		public AccessoryListController AccessoryController {
			get;
			private set;
		}
		/// <summary>
		/// アクセサリー詳細複数表示窓オブジェクト
		/// </summary>
		public UserAccessoryData[] Accessory;
		/// <summary>
		/// The popup is parented under the footer's parent, not under this object.
		/// </summary>
		private AccessoryMultiPop multi;

		public GameObject PopupObject { private set; get; }
		private UnitDetailManager UDM;
		private List<GameObject> accessaries = new List<GameObject>();

		void Awake () {
			UDM = gameObject.GetComponent<UnitDetailManager>();
		}

		void Start () {
		}
	
		void Update () {
		}

		/// <summary>
		/// Destroyed here because the multi popup is not a child of this object and would otherwise
		/// outlive it.
		/// </summary>
		void OnDestroy(){
			if(multi != null){
				Destroy(multi.gameObject);
			}
		}

		/// <summary>
		/// アクセサリー一つ表示モードウィンドウ
		/// </summary>
		public void CreateIsChangePopup(int slotType){
			// The list is created once and then reused; each call only resets its slot, selection
			// and unit.
			if(AccessoryController == null){
				GameObject obj = (GameObject)Instantiate(accessaryBasePrefab, Vector3.zero, Quaternion.identity);
				RectTransform rect = obj.GetComponent<RectTransform>();
				rect.SetParent(gameObject.transform);
				rect.localPosition = Vector3.zero;
				rect.sizeDelta = Vector2.zero;
				rect.localScale = Vector3.one;
				AccessoryController = obj.GetComponent<AccessoryListController>();
				AccessoryController.SetCloseAction(PushBackButtonProcess);
			}
			AccessoryController.SlotType = slotType;
			AccessoryController.gameObject.SetActive(true);
			AccessoryController.InitSelectable();
			AccessoryController.SetAccessory(userUnit.id, Action);
		}

		/// <summary>
		/// アクセサリー複数表示モードウィンドウ
		/// </summary>
		public void CreateIsChangeMultiPopup(int slotType){
			var footer = SingletonMonoBehaviour<FooderController>.Instance;
			GameObject obj = (GameObject)Instantiate (accessotyDetailMultiPrefab, Vector3.zero, Quaternion.identity);
			RectTransform rect = obj.GetComponent<RectTransform>();
			rect.SetParent(footer.transform.parent);
			rect.localPosition = Vector3.zero;
			rect.sizeDelta = Vector2.zero;
			rect.localScale = Vector3.one;

			multi = obj.GetComponent<AccessoryMultiPop>();
			multi.gameObject.SetActive(true);
			// slotType is 1-based, so slot 1 shows Accessory[0].
			multi.SetPop(Accessory[slotType - 1],() => {
				PushBackButtonProcess();
			});
		}

		private void CloseAccessoryList(){
			// Unity's overloaded null check treats a destroyed popup as null, so later closes fall
			// through to the list branch.
			if(multi != null){
				Destroy(multi.gameObject);
				multiflag = false;
			} else if(AccessoryController != null){
				AccessoryController.gameObject.SetActive(false);
				// Reloads the unit from GameDataManager so changes made in the list are shown.
				UDM.SetUserUnitData(Singleton<GameDataManager>.Instance.userUnitData.Data[userUnit.id]);
				multiflag = true;
			}
		}

		/// <summary>
		/// アクセサリー着脱用の確認ウィンドウで使われる。
		/// GameDataManagerからユーザーアクセサリーリストを下に、アクセサリー一覧を再描画
		/// </summary>
		private void PositiveAction(){
			if(PopupObject != null){ Destroy (PopupObject);	}
			DrawUserAccessaryList();
		}

		/// <summary>
		/// アクセサリー着脱確認ウィンドウで使われる。
		/// アクセサリー化脱確認ウィンドウを消すだけ
		/// </summary>
		private void NegativeAction(){
			if(PopupObject != null){ Destroy (PopupObject);	}
			UDM.AccessaryMainObject.SetActive(false);
		}

		/// <summary>
		/// 外すか外さないか確認ウィンドウから呼ばれる。
		/// アクセサリーリストを下に、アクセサリー一覧を再描画
		/// </summary>
		private void DrawUserAccessaryList(){
			StartCoroutine (DrawUserAccessaryListCoroutine());
		}
		/// <summary>
		/// Instantiates one object per user accessory and yields after each one, so creation is
		/// spread over frames.
		/// </summary>
		private IEnumerator DrawUserAccessaryListCoroutine(){
			Dictionary<long, UserAccessoryData> data = Singleton<GameDataManager>.Instance.userAccessoryData.Data;
			int i;
			for(i = 0; i < data.Count; i++){
				GameObject obj = GameObject.Instantiate (accessaryBasePrefab);
				obj.GetComponent<Button>().OnClickAsObservable().Subscribe();
				accessaries.Add(obj);
				yield return 0;
			}
		}

		private void StatusCheckPositiveAction(){
			// An id of zero or below means nothing is attached. Attach and change both start the
			// same request.
			if(userUnit.accessories_id <= 0){
				AttachAccessary();
			} else {
				ChangeAccessary();
			}
		}
		private void StatusCheckNegativeAction(){
			if(PopupObject != null){ Destroy (PopupObject);	}
		}

		/// <summary>
		/// アクセサリーを変える
		/// </summary>
		private void ChangeAccessary(){
			AttachAccessary();
		}
		/// <summary>
		/// アクセサリーをつける
		/// </summary>
		private void AttachAccessary(){
			StartCoroutine(LvUpTransmissionCoroutine());
		}
		private IEnumerator LvUpTransmissionCoroutine(){
			// The id is read before the first yield, so the reload after the request uses this
			// unit even if userUnit changes meanwhile.
			long user_unit_id = userUnit.id;
			string url = GetAccessaryURL();

			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download (url, CreatePostData (), isUseSessionId: true, isMakeSessionIdOnEmpty: true)) {
				// Polls once per frame until the request completes; the using block then disposes
				// the response.
				while (!response.IsDone)
					yield return 0;
				
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				// Reloaded even when the request failed; only ViewUpdate depends on success.
				UDM.SetUserUnitData(Singleton<GameDataManager>.Instance.userUnitData.GetData(user_unit_id));

				if(response.Error == null){
					ViewUpdate();
				}
			}
		}
		private string GetAccessaryURL(){
			string Url = Singleton<NetworkManager>.Instance.GetUrl(
				Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/"
				);
			return Url;
		}
		private Dictionary<string, string> CreatePostData(){
			// Returns an empty post body.
			Dictionary<string, string> data = new Dictionary<string, string> ();
			return data;
		}

		public void PushBackButtonProcess(){
			CloseAccessoryList();
			UDM.SetDisableAccessaryProcess();
		}

		private void ViewUpdate(){
			UDM.ViewUpdate();
		}
}

} // namespace UnitDetail{
