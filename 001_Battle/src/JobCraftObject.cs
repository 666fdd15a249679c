/*
 * Keeps scene-wide references to job-craft prefabs, roots and the camera, and manages the board's
 * line and icon objects. DeleteBoardObj clears rings, icons and lines through JobcraftDataManager
 * and this class. CheckPosition records which icons lie furthest in each direction and refreshes
 * the swipe range. GetIconPrefab creates the icon object that matches an icon's status.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JobcraftObject : SingletonMonoBehaviour<JobcraftObject>{

	public GameObject scenePref;

	public GameObject MajicSquareObj;

	public GameObject SceneManager;//Manager
	public GameObject Controller;//Controller

	public GameObject BoardPre;
	public GameObject sceneObj{ get; set; }
	public GameObject SceneObjRoot;//動的変更１ :ジョブクラフトのトップ画面(UI)
	public GameObject BoardParent;//ジョブクラフトの背景いろいろ
	public GameObject BoardObjRoot;//追加オジェクトのrootオブジェクト
	public GameObject LineObjRoot;

	public GameObject MaskObjRoot;// rect mask 2d

	/// <summary>
	/// Start icon prefabs, indexed by startType minus one in GetIconPrefab.
	/// </summary>
	public List<GameObject> StartPre;
	public GameObject ReleasePre;
	public GameObject BrankPre;
	public GameObject ClosePre;
	
	public  GameObject iconEffect;//エフェクト(タップ時)
	public GameObject giftOpenEffect;//エフェクト(アイテムを手に入れたら)

	public GameObject ReleaseLinePre;
	public GameObject UnReleaseLinePre;
	public GameObject BrankLinePre;

	public GameObject AllocationAreaPre;//制限枠
	public GameObject RingPre;//破壊したリング
	public GameObject releasePopupPre;//ジョブ解放した時のポップアップ
	public GameObject unReleasePopupPre;

	public GameObject changeBoardPre;//ジョブボード変更ウインドウ
	public GameObject UpStatusPopupPre;//ステータスアップポップアップ
	public GameObject UpStatusTypeTextPre;//現在の合計値表示
	public GameObject UpStatusTextPre;//現在の合計値表示

	public GameObject ResetPopupPre;//リセットポップアップ
	public GameObject ChangeBoardIconPre;
	public GameObject Popup02Large;
	public GameObject Popup02Small;
	public GameObject effectBg;
	public GameObject completeProductionPre;//ジョブクラフトコンプリート用演出
	

	public Camera scaleCamera;
	public Material allocationMaterial;

	/// <summary>
	/// Board line objects; DeleteLineObj destroys every value and empties the dictionary.
	/// </summary>
	public Dictionary<int,GameObject> lineObjDic = new Dictionary<int, GameObject> ();
	/// <summary>
	/// Allocation lines, each with the job types it belongs to, shown by AllocationLineSelectOn.
	/// </summary>
	public List<AllocationLineData> allocationLineList =new List<AllocationLineData>();

	/// <summary>
	/// Shows or hides the board content, the square object and the mask root together.
	/// </summary>
	public void ChangeBoardSwitchActive(bool isActive){
		BoardObjRoot.SetActive (isActive);
		MajicSquareObj.SetActive (isActive);
		MaskObjRoot.SetActive (isActive);
	}


	public GameObject PosObj;

	/// <summary>
	/// Rings and icons are removed through the data manager first, then the lines. PosObj is
	/// destroyed one frame later, and its reference is cleared even when it was already null.
	/// </summary>
	public IEnumerator DeleteBoardObj (){//リトライボタン

		SingletonMonoBehaviour<JobcraftDataManager>.Instance.DeleteRingData ();
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.DeleteCraftIcon ();

		DeleteLineObj ();

		yield return 0;
		if (PosObj != null) {
			Destroy (PosObj);
		}
		PosObj = null;
	}

	/// <summary>
	/// ボード上にある線全消去
	/// </summary>
	public void DeleteLineObj(){
		foreach (var line in lineObjDic.Values) {
			Destroy (line);
		}

		lineObjDic.Clear ();


		for (int i = 0; i < allocationLineList.Count; i++) {
			Destroy (allocationLineList[i].obj);
			allocationLineList[i].obj = null;
		}
		allocationLineList.Clear ();
	}

	/// <summary>
	/// Turns every allocation line off, then back on only where its jobTypeList contains jobType,
	/// so no line from an earlier selection stays visible.
	/// </summary>
	public void AllocationLineSelectOn(int jobType){
		for (int i = 0; i < allocationLineList.Count; i++) {
			allocationLineList [i].obj.SetActive (false);
			if (allocationLineList [i].jobTypeList.Contains (jobType)) {
				allocationLineList [i].obj.SetActive (true);
			}
		}
	}
	/// <summary>
	/// Hides all allocation lines without removing them.
	/// </summary>
	public void AllocationLineOff(){
		for (int i = 0; i < allocationLineList.Count; i++) {
			allocationLineList [i].obj.SetActive (false);
		}
	}


	/// <summary>
	/// ボード上にあるジョブアイコン範囲をチェック
	/// </summary>
	public void CheckPosition(){
		// Bounds start at the float extremes so the first icon sets all four.
		float maxPosY = float.MinValue;
		float minPosY = float.MaxValue;
		float maxPosX = float.MinValue;
		float minPosX = float.MaxValue;

		foreach (int jobId in SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.Keys) {
			// With strict comparisons, the first icon found keeps a key on a tie, and a single
			// icon takes all four keys. An empty dictionary leaves the keys unchanged.
			if (maxPosY < SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic [jobId].iconObj.transform.position.y) {
				maxPosY = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic [jobId].iconObj.transform.position.y;
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.highObjKey = jobId;
			}
			if (minPosY > SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic [jobId].iconObj.transform.position.y) {
				minPosY = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic [jobId].iconObj.transform.position.y;
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.lowObjKey = jobId;
			}
			if (maxPosX < SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic [jobId].iconObj.transform.position.x) {
				maxPosX = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic [jobId].iconObj.transform.position.x;
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.rightObjKey = jobId;
			}
			if (minPosX > SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic [jobId].iconObj.transform.position.x) {
				minPosX = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic [jobId].iconObj.transform.position.x;
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.leftObjKey = jobId;
			}
		}
		// maxCamSize is recomputed from the current icon positions after the keys are updated.
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetMinScale ();
	}


	/// <summary>
	/// status is compared with the ICON_STATUS values. size is passed only to the asset-loader
	/// paths, and the method returns the created instance, not a prefab asset.
	/// </summary>
	public GameObject GetIconPrefab(CraftJobData jobData, int status, GameObject parent,int size = 150){
		GameObject prefab = null;

		switch (status) {

		case CraftJobData.ICON_STATUS.UNDER_START://スタートアイコン
			// A startType of 1 selects the first StartPre entry.
			prefab = SingletonMonoBehaviour<JobcraftObject>.Instance.StartPre[jobData.startType -1];
			prefab = Instantiate(prefab);
			prefab.transform.SetParent(parent.transform);
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localScale = Vector3.one;
			break;

		case CraftJobData.ICON_STATUS.UNDER_PRISENT://開放済みプレゼント
			// Gift master data is looked up by board type, then by icon index, both as strings.
			GiftDataModel oldGiftAttr = CacheManager.GiftMasterData[jobData.boardType.ToString()][jobData.index.ToString()];
			// A non-zero type1 selects an item icon; 0 selects the stamina icon, whose released
			// form also receives the gift value.
			if (oldGiftAttr.type1 != 0)
			{
				prefab = SingletonMonoBehaviour<JobcraftAssetLoader>.Instance.GetReleaseIconObj(oldGiftAttr.type1, oldGiftAttr.type2, parent, size);
			}
			else
			{
				prefab = SingletonMonoBehaviour<JobcraftAssetLoader>.Instance.GetStaminaReleaseIconObj (parent, size, oldGiftAttr.value);
			}
			break;

		case CraftJobData.ICON_STATUS.UNDER_STATUS://未開放プレゼント
			GiftDataModel newGiftAttr = CacheManager.GiftMasterData[jobData.boardType.ToString()][jobData.index.ToString()];
			if (newGiftAttr.type1 != 0)
			{
				prefab = SingletonMonoBehaviour<JobcraftAssetLoader>.Instance.GetUnReleaseIconObj(newGiftAttr.type1, newGiftAttr.type2, parent, size);
			}
			else
			{
				prefab = SingletonMonoBehaviour<JobcraftAssetLoader>.Instance.GetStaminaUnreleaseIconObj (parent, size);
			}
			break;

		case CraftJobData.ICON_STATUS.UNDER_BLANK://解放済み空白アイコン
			prefab = SingletonMonoBehaviour<JobcraftObject>.Instance.BrankPre;
			// Local prefabs are instantiated under parent with local position reset to zero and
			// scale to one.
			prefab = Instantiate(prefab);
			prefab.transform.SetParent(parent.transform);
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localScale = Vector3.one;
			break;

		// Any status not listed above gets the closed blank icon.
		default://未解放空白アイコン
			prefab = SingletonMonoBehaviour<JobcraftObject>.Instance.ClosePre;
			prefab = Instantiate(prefab);
			prefab.transform.SetParent(parent.transform);
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localScale = Vector3.one;
			break;
		}

		return prefab;
	}

}
