/*
 * Shows a popup of job toggles that filters and sorts the user's weapons. Set stores a Request,
 * and Init reads it for the scene. Init then restores each toggle from the comma-separated
 * booleans saved for that scene, loads job icons and wires the Sort and Cancel buttons. Sorting
 * copies the toggle states into the request's JobCategory, saves them and sorts a Response built
 * from the request's weapon data. That Response goes to the request's callback before the popup
 * destroys itself; Cancel and the back button close without sorting.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections.Generic;

public class WeaponRefineController : MonoBehaviourCustom {

	// データ
	private Request request;

	[SerializeField]
	public OnEventWaitAnimator closeAnim;

	// ボタンオブジェクトのリスト
	[SerializeField]
	public List<JobObject> ClassObjects;

	// ボタンオブジェクトのリスト
	[SerializeField]
	public List<JobObject> JobObjects;

	// ソートボタン
	[SerializeField]
	public Button SortButton;

	// キャンセルボタン
	[SerializeField]
	public Button CancelButton;

	/// <summary>
	/// データのリクエスト取得
	/// </summary>
	/// <param name="request">Request.</param>
	public void Set(WeaponRefineController.Request request) {
		this.request = request;
	}

	/// <summary>
	/// ソートの初期化
	/// </summary>
	public void Init() {
		// The Response is only used here to reach the request's scene, and its constructor needs a
		// request with non-null weapon data, so Set must run before Init.
		var response = new Response(request);
		string sortData = WeaponSort.LoadJobSort(response.request.nowScene);
		// With no saved string for the scene, every class and job toggle starts on.
		if (sortData == string.Empty) {
			foreach (JobObject item in this.ClassObjects) {
				item.Toggle.isOn = true;
			}
			foreach (JobObject item in this.JobObjects) {
				UIAssetLoadController icon = item.Toggle.gameObject.GetComponent<UIAssetLoadController>();
				if (icon == null) {
					icon = item.Toggle.gameObject.AddComponent<UIAssetLoadController>();
				}
				icon.LoadUIsize = LoadingController.LOAD_UI_SIZE.L32x32;
				// D4 pads the numeric job to four digits, so job 7 gives
				// "/Image/icon/job_mini/jo0007_mini_tex".
				string iconPath = string.Format("/Image/icon/job_mini/jo{0:D4}_mini_tex", (int)WeaponSort.GetJob(item.JobType));
				icon.Load(iconPath, false, true);
				item.Toggle.isOn = true;
			}
		} else {
			// For example, "true,false,true" decodes to [true, false, true]. A JobType of 1 turns
			// its toggle off, and a JobType of 5 is past the end and turns on. Convert.ToBoolean
			// accepts only "True" or "False", ignoring case and surrounding spaces, and throws
			// FormatException on any other entry.
			string[] splitSortData = sortData.Split(',');
			List<bool> decodeSortData = new List<bool>();
			foreach (string item in splitSortData) {
				decodeSortData.Add(Convert.ToBoolean(item));
			}
			foreach (JobObject item in this.ClassObjects) {
				// The saved string is indexed by the numeric JobType value; a JobType past the end
				// of a shorter string is turned on, here and in the job loop below.
				item.Toggle.isOn = (int)item.JobType < decodeSortData.Count ? decodeSortData[(int)item.JobType] : true;
			}
			foreach (JobObject item in this.JobObjects) {
				UIAssetLoadController icon = item.Toggle.gameObject.GetComponent<UIAssetLoadController>();
				if (icon == null) {
					icon = item.Toggle.gameObject.AddComponent<UIAssetLoadController>();
				}
				icon.LoadUIsize = LoadingController.LOAD_UI_SIZE.L32x32;
				string iconPath = string.Format("/Image/icon/job_mini/jo{0:D4}_mini_tex", (int)WeaponSort.GetJob(item.JobType));
				icon.Load(iconPath, false, true);
				item.Toggle.isOn = (int)item.JobType < decodeSortData.Count ? decodeSortData[(int)item.JobType] : true;
			}
		}
		// The buttons respond only after Init has subscribed these handlers.
		this.CancelButton.OnClickAsObservable().Subscribe(_ => { this.Close(); });
		this.SortButton.OnClickAsObservable().Subscribe(_ => { this.SortClose(); });
	}

	/// <summary>
	///オブジェクトが有効になった時に呼ばれる
	/// </summary>
	private void OnEnable() {
		// The back button closes the popup through the close animation without sorting, with input
		// disabled until the callback restores it.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
				Destroy(this.gameObject);
			});
		}, null);
	}

	public void SortClose() {
		// Back button and event system input stay off until the close callback turns them on
		// again, so no other input reaches the scene while the popup closes.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
			// The sort runs inside the close callback, so the caller receives results only after
			// the close animation has finished.
			Response response = executeSort(this.request);
			if (this.request != null)
				this.request.sortCallback(response);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
			Destroy(this.gameObject);
		});
	}

	public void Close() {
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
			Destroy(this.gameObject);
		});
		// Unlike in SortClose, the back button event is removed right away instead of inside the
		// callback.
		Singleton<BackButtonManager>.Instance.DeleteLastEvent();
	}

	/// <summary>
	/// ソート実行
	/// </summary>
	/// <param name="request">リクエスト</param>
	private Response executeSort(Request request) {
		//結果
		var response = new Response(request);
		// Class and job toggles are both written, so the saved filter restores what the user left
		// checked.
		foreach (JobObject item in this.ClassObjects) {
			// The indexer adds missing keys or overwrites existing ones, so class entries need not
			// already be in the dictionary.
			request.JobCategory[item.JobType] = item.isOn;
		}
		foreach (JobObject item in this.JobObjects) {
			if (request.JobCategory.ContainsKey(item.JobType)) {
				request.JobCategory[item.JobType] = item.isOn;
			} else {
				request.JobCategory.Add(item.JobType, item.isOn);
			}
		}
		// The default sort type is stored per scene as an int and cast back to the enum.
		WeaponSortType defType = (WeaponSortType)WeaponSort.LoadSortDefaultType(request.nowScene);
		WeaponSort.SaveJobSort(request.JobCategory, request.nowScene);
		// The unsorted list built from userWeaponSortData is passed in, and the returned list
		// replaces it.
		response.result = WeaponSort.CommonSort((int)defType, request.JobCategory, ref response.result);
		return response;
	}

	/// <summary>
	/// 職業ソートオブジェクト
	/// </summary>
	[Serializable]
	public class JobObject {
		public WeaponJob JobType;
		public Toggle Toggle;

		/// <summary>
		/// An entry with no Toggle assigned counts as off, so it is saved and filtered as
		/// unchecked.
		/// </summary>
		public bool isOn {
			get {
				if (Toggle != null) {
					return Toggle.isOn;
				}
				return false;
			}
		}
	}

	/// <summary>
	/// リクエスト
	/// </summary>
	public class Request {
		public WeaponScene nowScene;
		public List<WeaponSortData> userWeaponSortData;
		/// <summary>
		/// This dictionary is written in place by executeSort, so the caller's dictionary holds the
		/// new filter afterwards.
		/// </summary>
		public Dictionary<WeaponJob, bool> JobCategory;
		public UnityAction<Response> sortCallback;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="nowScene">現在のシーン</param>
		public Request(
			WeaponScene nowScene,
			List<WeaponSortData> userWeaponSortData,
			Dictionary<WeaponJob, bool> jobCategory,
			UnityAction<Response> sortCallback
		) {
			this.nowScene = nowScene;
			this.userWeaponSortData = userWeaponSortData;
			this.JobCategory = jobCategory;
			this.sortCallback = sortCallback;
		}
	}

	/// <summary>
	/// レスポンス
	/// </summary>
	public class Response {
		public List<WeaponSort.Result> result;
		public Request request;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="request">リクエスト</param>
		public Response(Request request) {
			// Adds one Result per entry in userWeaponSortData, in the same order, as the input
			// that CommonSort later reorders.
			this.result = new List<WeaponSort.Result>();
			this.request = request;

			foreach (WeaponSortData item in request.userWeaponSortData) {
				this.result.Add(new WeaponSort.Result(item));
			}
		}
	}
}
