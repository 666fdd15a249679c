/*
 * Shows a popup for a gift that is not yet released and, when the player confirms, unlocks it and
 * plays the follow-up sequence. Setup caches board components, saves the current job type, picks a
 * job type with enough points to pay the unlock cost, and builds the per-job buttons, the cancel
 * button and the release button. Release runs a chain of coroutines: the server connect, the close
 * animation, the board focus and icon change, the line redraw, a notice when the gift joins
 * separate areas, and a board-completion check that can move to a new board. A tutorial note ends
 * the chain. Both release and cancel restore the job type that was selected when the popup opened.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class UnrelasePopupController : MonoBehaviourCustom {
	public GameObject icon;

	public Button releaseButton;

	public Button cancelButton;

	public Text JobGiftNameText;

	public Text needJpText;

	public Text effectText;

	public GameObject descriptionObj;

	public List<GameObject> JobButtonList;

	public Animator anim;

	/// <summary>
	/// Holds only the buttons whose job type is in the gift's canOpenJobTypeList, and
	/// CheckAllActiveFlg refreshes every one of them.
	/// </summary>
	private List<UnreleaseJobButton> ctrlButtonList = new List<UnreleaseJobButton>();

	/// <summary>
	/// SelectJobType can change the global selection, so this value is read in Setup before that
	/// call, and ReleaseGift and waitCloseAnim restore it.
	/// </summary>
	private int preSelectJobType;

	JobcraftBoardMaker ctrlBoardMaker;
	CraftBoardLineMaker ctrlLineMaker;
	JCButtonController ctrlCraftUI;
	BoardController ctrlBoard;

	/// <summary>
	/// The controller references must be cached here, because ReleaseProduction and OpenNewBoard
	/// use them later without checking for null.
	/// </summary>
	public void Setup(CraftJobData data){
		ctrlBoardMaker = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<JobcraftBoardMaker>();
		ctrlLineMaker = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<CraftBoardLineMaker>();
		ctrlCraftUI = SingletonMonoBehaviour<JobcraftObject>.Instance.SceneObjRoot.GetComponent<JCButtonController>();
		ctrlBoard = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<BoardController>();
		preSelectJobType = SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType;
		CtrlJobButton(data);
		SetIcon(data);
		SetText(data);
		CtrlCancelButton();
		CtrlReleaseButton(data);
		CheckReleaseButtonActive(data);
	}

	private void SetIcon(CraftJobData data){
		// This popup's icon uses a RawImage rather than an Image.
		icon.GetComponent<RawImage>().enabled = false;
		icon = SingletonMonoBehaviour<JobcraftObject>.Instance.GetIconPrefab(data, data.status, icon, 100);
	}

	private void SetText(CraftJobData data){
		GiftDataModel model = CacheManager.GiftMasterData[data.boardType.ToString()][data.index.ToString()];
		GiftDataString gs = new GiftDataString ();

		string typeStr = gs.GetTargetStr (model.type1);
		string effectStr = gs.GetEffectStr (model.type2);
		int upValue = gs.IsUp (model.type2);
		string flg = upValue > 0 ? "UP" : string.Empty;
		string sym = upValue > 0 ? "+" : upValue == 0 ? string.Empty :"-";
		JobGiftNameText.text = typeStr + effectStr + flg;
		needJpText.text = model.unlock_jp.ToString ();
		// The "%" suffix is added only when type2 is above 1.
		effectText.text = typeStr + "の" + effectStr + sym + model.value + (model.type2 <= 1 ? string.Empty : "%");
	}

	/// <summary>
	/// Keeps the current selection when it is allowed and its points reach unlock_jp, or when it is
	/// allowed but has no user data. Otherwise it picks the lowest allowed type whose points are
	/// enough. Example: allowed {4,2}, current 1, costing 100, with type 2 at 50 and type 4 at 200,
	/// selects 4. If no type qualifies, the selection is left unchanged.
	/// </summary>
	private void SelectJobType(CraftJobData data){
		if (data.canOpenJobTypeList.Contains (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType)) {
			UserJobCategoryData userData = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType);
			GiftDataModel model = CacheManager.GiftMasterData[data.boardType.ToString()][data.index.ToString()];
			if (userData == null) {
				return;
			}
			if(userData.point >= model.unlock_jp){
				return;
			}
		}
		// Sorting a copy picks the lowest type first and leaves the gift's own list in its
		// original order.
		List<int> bufferList = new List<int>();
		for (int i = 0; i < data.canOpenJobTypeList.Count; ++i) {
			bufferList.Add (data.canOpenJobTypeList [i]);
		}
		bufferList.Sort ();
		for (int j = 0; j < bufferList.Count; ++j) {
			UserJobCategoryData userData = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(bufferList[j]);
			GiftDataModel model = CacheManager.GiftMasterData[data.boardType.ToString()][data.index.ToString()];
			if (userData != null) {
				if(userData.point >= model.unlock_jp){
					SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType(bufferList[j]);
					break;
				}
			}

		}

	}

	private void CtrlJobButton(CraftJobData data){
		descriptionObj.SetActive (false);
		if (data.canOpenJobTypeList.Count > 1) {
			descriptionObj.SetActive (true);
		}
		SelectJobType (data);
		// Element i of JobButtonList stands for job type i+1, so element 0 is type 1. Buttons for
		// types that cannot open are hidden. The rest get CheckAllActiveFlg as their change
		// callback.
		for (int i = 0; i < JobButtonList.Count; ++i) {
			if (!data.canOpenJobTypeList.Contains (i + 1)) {
				JobButtonList [i].SetActive (false);
			} else {
				UnreleaseJobButton ctrl = JobButtonList [i].GetComponent<UnreleaseJobButton> ();
				ctrl.Init (data, CheckAllActiveFlg);
				ctrlButtonList.Add (ctrl);
			}
		}
		CheckAllActiveFlg (data);
	}

	/// <summary>
	/// Runs after a job button changes the selection, so each button and the release button reflect
	/// the new type.
	/// </summary>
	private void CheckAllActiveFlg(CraftJobData iconData){
		foreach (UnreleaseJobButton ctrl in ctrlButtonList) {
			ctrl.CheckActiveFlg (iconData);
		}
		CheckReleaseButtonActive (iconData);
	}


	private void CheckReleaseButtonActive(CraftJobData data){
		UserJobCategoryData userData = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType);
		GiftDataModel model = CacheManager.GiftMasterData[data.boardType.ToString()][data.index.ToString()];

		// During the tutorial, release is always enabled. Outside it, release is disabled for
		// missing data, zero points, points below the cost (for example 80 against 100), or a
		// selected type the gift does not allow.
		if (!SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial) {
			if (userData == null || userData.point == 0 || userData.point < model.unlock_jp || !data.canOpenJobTypeList.Contains (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType)) {
				releaseButton.interactable = false;
			} else {
				releaseButton.interactable = true;
			}	
		} else {
			releaseButton.interactable = true;
		}
	}

	private void CtrlReleaseButton(CraftJobData data){
		CheckReleaseButtonActive (data);
		// Only the first valid click is handled. Swiping is turned back on as soon as the release
		// coroutine reaches its first yield, not when it finishes.
		releaseButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe(_ => {
			Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoArrow();

			StartCoroutine(ReleaseGift(data));
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		})
			.AddTo(this);
	}

	/// <summary>
	/// The back button stays off through the whole sequence. Input comes back only after
	/// ReleaseProduction, and the back button returns only outside the tutorial. Destroy comes
	/// last, because coroutines started on this object stop once it is destroyed.
	/// </summary>
	private IEnumerator ReleaseGift(CraftJobData data){
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);
		Singleton<BackButtonManager>.Instance.SetEneble (false);
		GiftDataModel masterData = CacheManager.GiftMasterData[data.boardType.ToString()][data.index.ToString()];
		// Passes the master id, not the board index, together with the currently selected job
		// type. The callback removes the loading window.
		yield return StartCoroutine (Singleton<JobcraftConnectController>.Instance.GetGiftConnect (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType, masterData.id, delegate {
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
			Singleton<BackButtonManager>.Instance.SetEneble (false);
		}));
		Singleton<BackButtonManager>.Instance.SetEneble (false);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		// Restoring the saved type before ReleaseProduction means the line highlight and any new
		// board use the type the player had before opening the popup.
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType (preSelectJobType);
		// The popup only animates closed here, so it stays alive to run the remaining steps.
		yield return StartCoroutine (ClosePopupDontDestroy ());
		yield return StartCoroutine (ReleaseProduction (data));
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
		ctrlCraftUI.UpdateParam ();
		if (!SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial) {
			Singleton<BackButtonManager>.Instance.SetEneble (true);
		}
		Destroy (gameObject);

	}

	private IEnumerator ReleaseProduction(CraftJobData data){
		// The neighbour list is built before the icon changes, so it reflects their statuses
		// before this release.
		List<CraftJobData> preConnectList = GetPreConnectList (data);
		yield return StartCoroutine (ctrlBoard.FocusReleaseIcon(data.index));
		yield return new WaitForSeconds (0.25f);
		yield return StartCoroutine (ctrlBoardMaker.ChangeReleaseIconCorutine (data.index));
		ctrlLineMaker.MakeLine ();
		SingletonMonoBehaviour<JobcraftObject>.Instance.AllocationLineSelectOn (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType);
		yield return StartCoroutine (CheckAreaConnect (preConnectList));
		yield return StartCoroutine (CompleteProduction ());
		yield return StartCoroutine (tutoDescription());
	}

	/// <summary>
	/// Turns job types 1 to 5 into color-tagged rich-text labels, and any other value into an empty
	/// string.
	/// </summary>
	private string GetJobTypeString(int type){
		string str = string.Empty;
		switch(type){
		case 1: str = "<color=#28c8d2>軽戦士</color>";break;
		case 2: str = "<color=#e65050>重戦士</color>";break;
		case 3: str = "<color=#3c8cff>装甲士</color>";break;
		case 4: str = "<color=#46c83c>遊撃士</color>";break;
		case 5: str = "<color=#d26eff>術士</color>";break;
		}
		return str;
	}

	/// <summary>
	/// Sorts the caller's list in place, joins the labels with "・" and appends a suffix. For
	/// example, [5,1] gives the label for 1, then "・", then the label for 5, then the suffix.
	/// </summary>
	private string GetJobTypeListString(List<int> list){
		list.Sort ();
		string str = string.Empty;
		for (int i = 0; i < list.Count; ++i) {
			if (i != 0) {
				str = str + "・";
			}
			str = str + GetJobTypeString (list [i]);
		}
		str = str + "エリア";

		return str;
	}

	/// <summary>
	/// Skips ids of 0 and the gift's own index. It keeps neighbours with status 0 or 1, storing
	/// their Clone() results.
	/// </summary>
	private List<CraftJobData> GetPreConnectList(CraftJobData data){
		Dictionary<int, CraftJobData> boardDic = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic;
		List<CraftJobData> returnList = new List<CraftJobData> ();


		for (int j = 0; j < data.connectIdList.Count; j++) {
			if (data.connectIdList [j] == 0 || data.connectIdList [j] == data.index) {
				continue;
			}
			int i = data.connectIdList [j];
			if (boardDic [i].status == 1 || boardDic [i].status == 0) {
				returnList.Add (boardDic [i].Clone ());
			}
		}
		return returnList;
	}

	/// <summary>
	/// Compares the lists as sets: each element of the longer list must appear in the other, and on
	/// equal counts the elements of list2 are checked. {1,2} against {2,1} gives true, and {1,2}
	/// against {1} gives false.
	/// </summary>
	private bool CheckSameList(List<int> list1, List<int> list2){
		if (list1.Count > list2.Count) {
			for (int i = 0; i < list1.Count; ++i) {
				if (!list2.Contains (list1 [i])) {
					return false;
				}
			}
		} else {
			for (int i = 0; i < list2.Count; ++i) {
				if (!list1.Contains (list2 [i])) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Removes every entry whose job-type set matches a later entry, so each distinct set stays
	/// once as its last occurrence. Example: A{1}, B{2}, C{1} leaves B and C. Removal waits until
	/// after the loops so the indices stay valid.
	/// </summary>
	private void CheckAlreadyConnectArea(List<CraftJobData> connectList){
		List<CraftJobData> removeList = new List<CraftJobData> ();
		List<CraftJobData> bufferList = new List<CraftJobData> (connectList);
		for (int i = 0; i < connectList.Count; ++i) {
			for (int j = i + 1; j < bufferList.Count; ++j) {
				if (j >= bufferList.Count) {
					break;
				}
				if (CheckSameList (connectList [i].canOpenJobTypeList, bufferList [j].canOpenJobTypeList)) {
					if (!removeList.Contains (connectList [i])) {
						removeList.Add (connectList [i]);
					}
					break;
				}
			}
		}
		for (int i = 0; i < removeList.Count; ++i) {
			connectList.Remove (removeList [i]);
		}
	}

	private IEnumerator CheckAreaConnect(List<CraftJobData> preList){
		CheckAlreadyConnectArea (preList);
		// One neighbour area or none means nothing new was connected, so no notice is shown.
		if (preList.Count <= 1) {
			yield break;
		}
		List<List<int>> newAreaList = new List<List<int>>();

		for (int i = 0; i < preList.Count; ++i) {
			newAreaList.Add (preList [i].canOpenJobTypeList);
		}

		// Orders the areas by how many job types they hold, largest first. The last area gets a
		// different joining particle.
		List<List<int>> newAreaList2 = newAreaList.Select (d => new {d}).OrderByDescending (x => x.d.Count).Select (x => x.d).ToList();

		string areaString = string.Empty;
			

		for (int i = 0 ; i < newAreaList2.Count ; ++ i) {
			areaString = areaString + GetJobTypeListString (newAreaList2 [i]);
			if (i != newAreaList2.Count - 1) {
				areaString = areaString + "と\n";
			} else {
				areaString = areaString + "が\n";
			}
		}
		string str = "複数のエリアに隣接する\nギフトを開放したことにより\n";
		str = str + areaString;
		str = str + "接続されました！\nこのエリアに隣接するギフトは\n複数種類のJPで開放ができます。";

		// Input and the back button are opened only while the notice is up, then closed again so
		// the rest of the sequence can't be interrupted.
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble (true);
		GameObject obj = Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup ("エリア接続", str);
		// Unity's == treats a destroyed object as null, so this loop ends when the player closes
		// the popup.
		while (obj != null) {
			yield return 0;
		}

		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble (false);
	}

	/// <summary>
	/// The board counts as complete when every gift of the selected board whose map entry has start
	/// == 0 is in the release list. Gifts with any other start value are skipped. The completion
	/// effect and the new-board offer run only in that case.
	/// </summary>
	private IEnumerator CompleteProduction(){

		Dictionary<string, GiftDataModel> modelDic = CacheManager.GiftMasterData[SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectBoartType.ToString()];
		List<int> releaseList = Singleton<GameDataManager>.Instance.jobcraftData.GetReleaseIndexList (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectBoartType);
		bool isComp = true;

		foreach (string key in modelDic.Keys) {
			GiftMapDataModel model = CacheManager.GiftMapMasterData [modelDic [key].id.ToString ()];
			if (model.start == 0) {
				if (!releaseList.Contains (model.gift_index)) {
					isComp = false;
					break;
				}
			} else {
				continue;
			}

		}
		if (isComp) {
			//演出
			yield return StartCoroutine(CompreteProduction());
			yield return StartCoroutine (CheckOpenBoard ());
		}
		yield return 0;
	}
		
	/// <summary>
	/// Parents the completion effect to the canvas, plays the sound, waits 2 s, then removes it.
	/// </summary>
	private IEnumerator CompreteProduction(){//生産完了演出
		GameObject obj = Instantiate (SingletonMonoBehaviour<JobcraftObject>.Instance.completeProductionPre)as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		Singleton<CriSoundManager>.Instance.PlaySystemSE (CriSoundModel.SystemSE.JobCraftComplete);
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		yield return new WaitForSeconds (2f);
		Destroy (obj);
		obj = null;
	}

	/// <summary>
	/// Runs only in the tutorial. After the player dismisses the note, it clears the tutorial flag
	/// and turns swiping, buttons, the back button and the global menu back on.
	/// </summary>
	private IEnumerator tutoDescription(){
		if (!SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial) {
			yield break;
		}
		Singleton<GameUIManager>.Instance.IsButtonOn = false;
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoWindow ("【JPについて】", "JPはパーティに編成された各ジョブが\nクエストをクリアすることで得られます。", new Vector3 (0, -200, 0), false);
		// Waiting for the button to be released first keeps a press that is still held from
		// dismissing the window at once.
		while (Input.GetMouseButton (0)) {
			yield return 0;
		}

		while (!Input.GetMouseButtonDown (0)) {
			yield return 0;
		}
		Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoWindow ();
		yield return new WaitForSeconds (0.3f);
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial = false;
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		Singleton<GameUIManager>.Instance.isCanSwipe = true;
		Singleton<GameUIManager>.Instance.IsButtonOn = true;
		SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(true);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton.interactable = true;

	}

	private IEnumerator CheckOpenBoard(){
		// Boards whose unlock_board_id equals the current board are the ones this completion
		// unlocks. If there are none, the offer is skipped.
		IEnumerable<string> newBoard = CacheManager.CraftBoardMasterData.Where (x => SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectBoartType == x.Value.unlock_board_id).Select (x => x.Value.name);
		if (newBoard.Count () == 0) {
			yield break;
		}
		GameObject obj = Instantiate(SingletonMonoBehaviour<JobcraftObject>.Instance.Popup02Large)as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		Button okButton = null;
		Button cancelButton = null;
		Animator anim = null;
		Transform[] children = obj.GetComponentsInChildren<Transform>();

		// The popup's parts are found by child name and parent name: Title is hidden, the Text
		// under Content gets the first new board's name, BtnRoot under Btn02 is OK, BtnRoot under
		// Btn01 is cancel, and Root holds the Animator.
		for(int i = 0; i < children.Length; ++i){
			if(children[i].name == "Title"){
				children[i].gameObject.SetActive(false);
			}else if(children[i].name == "Text" && children[i].parent.name == "Content"){
				string newBoardName = newBoard.First(x => true).ToString();
				children[i].GetComponent<Text>().text = "新しいクラフトボードが開放されました！\n｢" + newBoardName + "｣\n新しいボードへ行きますか？";
			}else if(children[i].name == "BtnRoot" && children[i].parent.name == "Btn02"){
				okButton = children[i].GetComponent<Button>();
			}else if(children[i].name == "BtnRoot" && children[i].parent.name == "Btn01"){
				cancelButton = children[i].GetComponent<Button>();
			}else if(children[i].name == "Root"){
				anim = children[i].GetComponent<Animator>();
			}
		}

		// OK, cancel and the back button each set this flag after the 0.3 s close animation and
		// the destroy. The loop below waits on it, which holds ReleaseGift until the player
		// chooses.
		bool isPushed = false;

		okButton.OnClickAsObservable()
			.First()
			.Subscribe(_ => {
				// OK starts the board switch first and closes the popup from its end callback.
				StartCoroutine(OpenNewBoard(delegate{
					StartCoroutine(CloseCheckOpenBoardPopupCoroutine(anim, delegate{
						Destroy(obj);
						obj = null;
						isPushed = true;
					}));
				}));
			})
			.AddTo(obj);
		cancelButton.OnClickAsObservable()
			.First()
			.Subscribe(_ => {
				StartCoroutine(CloseCheckOpenBoardPopupCoroutine(anim, delegate{
					Destroy(obj);
					obj = null;
					isPushed = true;
				}));
			})
			.AddTo(obj);
		
		Singleton<BackButtonManager>.Instance.SetEneble (true);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble (true);
		// The back button closes the popup the same way cancel does.
		Singleton<BackButtonManager>.Instance.SetEvent (this, delegate {
			StartCoroutine(CloseCheckOpenBoardPopupCoroutine(anim, delegate{
				Destroy(obj);
				obj = null;
				isPushed = true;
			}));
		}, null);
		while (!isPushed) {
			yield return 0;
		}

	}

	private IEnumerator CloseCheckOpenBoardPopupCoroutine(Animator anim, System.Action endAction){
		anim.SetBool("PopupFlag", false);
		yield return new WaitForSeconds (0.3f);
		endAction.Invoke ();
	}

	private IEnumerator OpenNewBoard(System.Action endAction){
		// The first matching id is used, in the order the dictionary enumerates. The end callback
		// runs one frame later, without waiting for MakeBoard's callback.
		List<int> nextBoardIdList = CacheManager.CraftBoardMasterData.Where (x => SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectBoartType == x.Value.unlock_board_id).Select (x => x.Value.id).ToList();
		int nextId = 0;
		if (nextBoardIdList.Count > 0) {
			nextId = nextBoardIdList [0];
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectBoardType (nextId);
			ctrlBoardMaker.MakeBoard (nextId, SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType, delegate {
				ctrlBoardMaker.GiftButtonOnOff (true, false);
				SingletonMonoBehaviour<JobcraftObject>.Instance.AllocationLineSelectOn (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType);
				ctrlBoard.MoveStartJobPos (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType);
			});
		}
		yield return 0;
		endAction.Invoke ();
			

	}

	private void CtrlCancelButton(){
		// In the tutorial, cancel is disabled and never subscribed, so release is the only way
		// out.
		if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial) {
			cancelButton.interactable = false;
			return;
		}
		cancelButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe(_ => {
			ClosePopup ();
		})
			.AddTo(this);
	}

	/// <summary>
	/// Closes only visually: nothing is destroyed or restored and input is left as it is.
	/// </summary>
	private IEnumerator ClosePopupDontDestroy(){
		anim.SetBool ("PopupFlag", false);
		yield return new WaitForSeconds (0.3f);
	}

	public void ClosePopup(){
		StartCoroutine (waitCloseAnim ());
	}

	/// <summary>
	/// Input is off while the 0.3 s animation plays. The saved job type is restored before the
	/// destroy, and swiping and input come back after it.
	/// </summary>
	private IEnumerator waitCloseAnim(){
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		anim.SetBool("PopupFlag", false);
		yield return new WaitForSeconds(0.3f);
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType (preSelectJobType);
		Destroy (gameObject);
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
	}

}
