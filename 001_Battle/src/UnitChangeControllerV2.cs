/*
 * Runs the party-editing screen shared by the solo, multi lobby, my page, guild raid and unit
 * scenes. Init picks a mode from the current scene, builds the party view, records where the unit
 * models sit, then wires buttons that start a quest, open formation mode or cycle through five
 * parties. Most state lives in singletons (UnitChangeV2Data, UnitMainV2Data, UnitChangeV2Object),
 * which this controller reads and rewrites. PartyUnitDic is cleared and refilled each time the
 * displayed party object changes. SetGimmickBreak recomputes which quest gimmicks the current
 * party can break, both after Init and after each party slide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Singleton controller; its handlers are subscribed once per Init call, and the coroutines run on
/// this component.
/// </summary>
public class UnitChangeControllerV2 : Singleton<UnitChangeControllerV2> {
	/// <summary>
	/// One toggle per party. SetPartyUI turns on only the toggle at CurrentPartyNum, and
	/// SetChangeParty wraps that index within 0..4, matching these five entries.
	/// </summary>
	public Toggle[] PartyToggle = new Toggle[5];

	public Button BattlStartButton;
	public Button PlayerChangeButton;
	public Button PartyRightButton;
	public Button PartyLeftButton;
	public Button PartyNameChangeButton;

	public Text PartyNumText;
	public Text PartyNameText;
	public InputField_Fix InputPartyName;

	/// <summary>
	/// Four unit slots. SetFocusPos, SetInitUnitPosition and EndFormationMode index them 0..3
	/// directly, and InitInstance reads one per party unit.
	/// </summary>
	public UnitModelMoveController[] UnitMove = new UnitModelMoveController[4];

	public Button FormationBtn;


	float AnimationTime = 0.3f;


	/// <summary>
	/// The order matters. Mode must be set before SetButton and the party-change code read it.
	/// SetInitUnitPosition reads CurrentPartyObject's units, so it runs after InitInstance has
	/// built the party view.
	/// </summary>
	public void Init() {
		// モード別に初期化
		Singleton<UnitChangeV2Data>.Instance.Mode = Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2 ? UnitChangeV2Data.UnitMode.UNIT_SELECT : UnitChangeV2Data.UnitMode.NONE;

		// ユニット詳細の場合
		if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT)
		{
			Singleton<UnitChangeV2Data>.Instance.GetSkillData();
		}

		SetFocusPos();

		Singleton<UnitChangeV2Instance>.Instance.InstanaceModelRoot();

		InitInstance();

		SetInitUnitPosition();

        SetGimmickBreak();
	}



    private void InitInstance()
	{
		SetButton();

		Singleton<UnitChangeV2Data>.Instance.isPlayerChange = false;

		// Cleared before it is refilled with keys 0..n-1, so the Adds below never meet keys left
		// over from an earlier party.
		Singleton<UnitMainV2Data>.Instance.PartyUnitDic.Clear();

		// ユニットのパーティviewを表示
		GameObject PartyInstance = Singleton<UnitChangeV2Instance>.Instance.InstanceInitParty();
		PartyInstance.GetComponent<PartyViewControllerV2>().Set(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum], Singleton<GameDataManager>.Instance.userUnitData.Data,Singleton<UnitMainV2Data>.Instance.QuestComprehensionData);

		// ModelWorldPos[i] is taken from UnitMove[i], so the party view must not hold more units
		// than there are UnitMove slots.
		for (int i = 0; i < PartyInstance.GetComponent<PartyViewControllerV2>().Unit.Length; i++) {

			// モデルの初期位置を保持
			Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[i] = UnitMove[i].transform.position;

			// ユニットをListに登録
			Singleton<UnitMainV2Data>.Instance.PartyUnitDic.Add(i, PartyInstance.GetComponent<PartyViewControllerV2>().Unit[i].gameObject);
		}

		for (int i = 0; i < Singleton<UnitChangeV2Data>.Instance.ChangePositionX.Length; i++) {
			// Each entry is the x midpoint between neighbouring models. For models at x = -3 and x
			// = -1: -3 - (-3 - -1) / 2 = -2. Reading index i + 1 requires ModelWorldPos to have at
			// least one more entry than ChangePositionX.
			Singleton<UnitChangeV2Data>.Instance.ChangePositionX[i] = Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[i].x - (Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[i].x - Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[i + 1].x) / 2;
		}

		SetPartyUI();

		Singleton<UnitChangeModelControllerV2>.Instance.Init();


		// When tutoArtifact is 2 or 3, the party arrows, the name button and the name field are
		// switched off through EnableButton.
		if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2 || Singleton<GameDataManager>.Instance.userData.tutoArtifact == 3)
		{
			EnableButton(false);
		}
	}

	/// <summary>
	/// ボタンイベントをセットする
	/// </summary>
	private void SetButton()
	{
		// 出撃ボタン
		if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Solo)
		{
			// In the tutorial, the battle button is cloned under the tutorial overlay's Button
			// object at the same screen position. BattlStartButton is then rebound to the clone,
			// so the subscription below attaches to the clone rather than the original.
			if (Singleton<SoloManager>.Instance.IsTutorial())
			{
				// チュートリアル
				if (Singleton<SoloObject>.Instance.TutorialBattleButtonObj != null)
				{
					// Any earlier clone is destroyed first, so calling Init again does not stack
					// copies.
					Destroy(Singleton<SoloObject>.Instance.TutorialBattleButtonObj);
					Singleton<SoloObject>.Instance.TutorialBattleButtonObj = null;
				}

				Singleton<SoloObject>.Instance.TutorialBattleButtonObj = Instantiate(BattlStartButton.gameObject) as GameObject;
				Singleton<SoloObject>.Instance.TutorialBattleButtonObj.transform.SetParent(Singleton<SoloTutorialController>.Instance.Button.transform);
				RectTransform ButtonRt = Singleton<SoloObject>.Instance.TutorialBattleButtonObj.GetComponent<RectTransform>();
				ButtonRt.position = BattlStartButton.transform.position;
				ButtonRt.localScale = Vector3.one;
				BattlStartButton = Singleton<SoloObject>.Instance.TutorialBattleButtonObj.GetComponent<Button>();

				if(Singleton<SoloObject>.Instance.TutorialCursol != null){
					Destroy(Singleton<SoloObject>.Instance.TutorialCursol);
					Singleton<SoloObject>.Instance.TutorialCursol = null;
				}
				// The cursor is created with argument 2 and parented to the cloned button, 100
				// units above its centre, so it moves with the clone.
				Singleton<SoloObject>.Instance.TutorialCursol = Singleton<SoloInstance>.Instance.InstanceTutorialCursol (2);
				Singleton<SoloObject>.Instance.TutorialCursol.transform.SetParent (Singleton<SoloObject>.Instance.TutorialBattleButtonObj.transform);
				RectTransform CursolRt = Singleton<SoloObject>.Instance.TutorialCursol.GetComponent<RectTransform>();
				CursolRt.localScale = Vector3.one;
				CursolRt.localPosition = new Vector3 (0, 100f, 0);


				// This filter pattern repeats for most buttons in this method. Clicks are dropped
				// while a scene change is in progress, with two or more touches, or while Escape
				// is held. First().Repeat() takes one passing click, then resubscribes.
				BattlStartButton.OnClickAsObservable().Where(_ => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
				_ => {
					// The tutorial root is hidden before the quest-start coroutine runs.
					Singleton<SoloTutorialController>.Instance.Root.SetActive(false);

					StartCoroutine(Singleton<UnitMainV2Controller>.Instance.ChangeQuestAction());
				});

				if(Singleton<GameDataManager>.Instance.userData.Tutorial == 26)
				{
					// When Tutorial is 26, the container holding the cloned battle button is
					// hidden, which also hides the clone.
					Singleton<SoloTutorialController>.Instance.Button.SetActive(false);
				}
			}
			else
			{
				BattlStartButton.OnClickAsObservable().Where(_ => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2  && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
				_ => {
					StartCoroutine(Singleton<UnitMainV2Controller>.Instance.ChangeQuestAction());

				});
			}

		}
        else if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.MultiLoby || Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage) {
            //レアモンスターイベント中のボーナス
            if(EventTimeManager.CheckRareMonsterEventTime() && Singleton<GameDataManager>.Instance.userMultiFeverTimeNum != 0 && EventTimeManager.CheckRareMonsterBonusFlag() && Singleton<UnitMainV2Data>.Instance.EventType != GameDataManager.EventType.Raid) {
                // The fever info panel is created only when all four hold: the rare-monster event
                // time is active, the user's fever count is non-zero, the bonus flag is set, and
                // the event type is not Raid.
                Singleton<UnitMainV2Object>.Instance.FeverTimeInfo = Singleton<UnitMainV2Instance>.Instance.InstanceFeverTimeInfo();
                // Passing true includes inactive children, and the root itself, in the by-name
                // search below.
                Transform[] FeverTimeList = Singleton<UnitMainV2Object>.Instance.FeverTimeInfo.GetComponentsInChildren<Transform>(true);
                foreach(Transform TransformObj in FeverTimeList) {
                    if(TransformObj.name == "RemainingInfo") {
                        TransformObj.gameObject.SetActive(true);
                    } else if(TransformObj.name == "GameObject") {
                        TransformObj.FindChild("NumText").GetComponent<Text>().text = Singleton<GameDataManager>.Instance.userMultiFeverTimeNum.ToString();
                    } else if(TransformObj.name == "Num") {
                        // Below 100 the rate is written to "Num". At 100 or above, "Num" is hidden
                        // and "MaxNum" is shown instead.
                        if (EventTimeManager.GetFeverRate() < 100) {
                            TransformObj.FindChild("NumText").GetComponent<Text>().text = EventTimeManager.GetFeverRate().ToString();
                        } else {
                            TransformObj.gameObject.SetActive(false);
                        }
                    } else if(TransformObj.name == "MaxNum") {
                        if (EventTimeManager.GetFeverRate() >= 100) {
                            TransformObj.gameObject.SetActive(true);
                        }
                    }
                }
            }


            BattlStartButton.OnClickAsObservable().Where(_ => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2  && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
            _ => {
				StartCoroutine(Singleton<UnitMainV2Controller>.Instance.ChangeQuestAction());
			});
		}
		else if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2){
            // In the unit scene this button opens formation mode instead of starting a quest.
            // Unlike the others, this filter does not check isChanging.
            FormationBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2  && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
                _ => {
                    InitFormationMode();
                });
		}
        else if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GuildRaid)
        {
            BattlStartButton.OnClickAsObservable().Where(_ => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
                _ => {
                    StartCoroutine(Singleton<UnitMainV2Controller>.Instance.ChangeQuestAction());
                });
        }
		else
		{
			// Scenes not matched above hide the start button and subscribe nothing to it.
			BattlStartButton.gameObject.SetActive(false);
		}



		// プレイヤー変更ボタン
		if(PlayerChangeButton!=null){
			// Unlike the other buttons, PlayerChangeButton is null-checked, so it may be left
			// unassigned in a scene.
			PlayerChangeButton.OnClickAsObservable().Where(_ => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2  && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
			_ => {
				Singleton<UnitChangeV2Instance>.Instance.InstanceUnitPlayerChange().GetComponent<UnitPlayerChangeController>().Init();
			});
		}

		// パーティ変更(右)
		PartyRightButton.OnClickAsObservable().Where(_ => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2  && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
			_ => SetChangeParty(true));


		// パーティ変更(左)
		PartyLeftButton.OnClickAsObservable().Where(_ => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2  && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
			_ => SetChangeParty(false));

		// パーティ名変更
		// Party name edits go through InputPartyName's end-edit handler below; this click handler
		// does nothing.
		PartyNameChangeButton.OnClickAsObservable().Where(_ => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2  && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
			_ => {
			});

		InputPartyName.onEndEdit.AsObservable().Subscribe(
			a => {
				// Despite its name, this flag becomes true once any character other than an ASCII
				// space or an ideographic space (12288, U+3000) is found.
				bool isBlank = false;
				//全角スペースの対策
				for(int i = 0; i < a.Length; i++) {
					if(a[i] != ' ' && a[i] != 12288) {
						isBlank = true;
						break;
					}
				}
				// A name is stored only if it is non-empty, does not start with a newline, and
				// contains a non-space character. Otherwise the field reverts to the stored
				// partyName. For example, an entry of just a full-width space reverts.
				if(a.Length > 0 && (a[0] != '\n' && isBlank)) {
					Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetPartyName(InputPartyName.text);
				} else {
					InputPartyName.text = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].partyName;
				}
			});
	}




	private void InitFormationMode()
	{
		// The mode switches to UNIT_CHANGE while the formation UI is open. EndFormationMode sets
		// it back to UNIT_SELECT.
		Singleton<UnitChangeV2Data>.Instance.Mode = UnitChangeV2Data.UnitMode.UNIT_CHANGE;

		// 陣形変更UIを表示
		GameObject FormationInstance = Singleton<UnitChangeV2Instance>.Instance.InstanceUnitFormationChange();

		Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("FormationMode", true);

		Singleton<UnitMainV2Controller>.Instance.SetUnitFomationCamera();
		Singleton<UnitChangeV2Data>.Instance.isFormationChange = true;

		Button FixFormationButtom = FormationInstance.transform.FindChild("FixBtn").GetComponent<Button>();
		// The fix button and the back-button event both end in EndFormationMode. The fix path
		// first calls DeleteLastEvent, so the back event registered below does not stay queued.
		FixFormationButtom.OnClickAsObservable().Where(_ => Input.touchCount < 2  && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(
			__ => {
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				EndFormationMode();
			});

		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			EndFormationMode();
		}, null);
	}


	private void EndFormationMode()
	{
		// PartyUnitDicClone keeps the pre-reorder slot mapping before PartyUnitDic is rebuilt in
		// the new order.
		Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone.Clear();
		List<UnitModelV2> modelList = new List<UnitModelV2>();
		List<Camera> cameraList = new List<Camera>();
		// Models and cameras are snapshotted in their current order, because the loop at 297
		// overwrites the arrays in place.
		for(int i = 0; i < Singleton<UnitChangeV2Data>.Instance.UnitModels.Length; i++) {
			UnitModelV2 model = Singleton<UnitChangeV2Data>.Instance.UnitModels[i];
			Camera camera = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i];

			modelList.Add(model);
			cameraList.Add(camera);

			Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone.Add(i, Singleton<UnitMainV2Data>.Instance.PartyUnitDic[i]);
		}
		Singleton<UnitMainV2Data>.Instance.PartyUnitDic.Clear();
		PartyViewControllerV2 partyScript = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>();

		List<PartyUnitControllerV2> unitControllerV2List = new List<PartyUnitControllerV2>();
		for(int i = 0; i < 4; i++){
			// The last-focused unit is remapped to its new slot's UnitIndex. This must run before
			// UniqUnitIndex is reset further down.
			if(UnitMove[i].UniqUnitIndex == Singleton<UnitMainV2Data>.Instance.LastFocusUnitIndex){
				Singleton<UnitMainV2Data>.Instance.LastFocusUnitIndex = UnitMove[i].UnitIndex;//最後に見ていたindexを変更.index直接変更しない
				break;
			}
		}
		// The units are copied first for the same reason as the models: reading partyScript.Unit
		// during the swap would return entries already moved.
		for(int i = 0; i < 4; i++){
			// 変更前に一時的にUnitをクローン作成
			unitControllerV2List.Add(partyScript.Unit[i]);
		}

		// Unit入れ替え
		for (int i = 0; i < 4; i++) {
			// Slot i takes the unit, model and camera that were at UnitMove[i].UniqUnitIndex. For
			// example, if slot 0 holds UniqUnitIndex 2, the former slot-2 unit becomes slot 0.
			partyScript.Unit[i] = unitControllerV2List[UnitMove[i].UniqUnitIndex];

			Singleton<UnitChangeV2Data>.Instance.UnitModels[i] = modelList[UnitMove[i].UniqUnitIndex];
			Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i] = cameraList[UnitMove[i].UniqUnitIndex];

			// Resetting UniqUnitIndex to UnitIndex makes the next formation edit start from the
			// order just applied.
			UnitMove[i].UniqUnitIndex = UnitMove[i].UnitIndex;

			Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[i] = UnitMove[i].transform.position;

			// FormationIndex is 1-based: slot 0 gets 1.
			partyScript.Unit[i].FormationIndex = i + 1;

			Singleton<UnitMainV2Data>.Instance.PartyUnitDic.Add(i, partyScript.Unit[i].gameObject);
		}


		Singleton<UnitChangeV2Data>.Instance.Mode =  UnitChangeV2Data.UnitMode.UNIT_SELECT;

		Singleton<UnitChangeV2Instance>.Instance.DestroyUnitFormationChange();
		Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("FormationMode", false);

		// UnitSelectInit is given the remapped LastFocusUnitIndex, so focus follows the unit to
		// its new slot.
		Singleton<UnitMainV2Controller>.Instance.UnitSelectInit(Singleton<UnitMainV2Data>.Instance.LastFocusUnitIndex);

		unitControllerV2List = null;
	}




	/// <summary>
	/// ボタンの有効・無効を切り替える
	/// </summary>
	public void EnableButton(bool isEnable)
    {
		// Only the party controls are toggled. The battle and player-change buttons are left as
		// they are.
		PartyRightButton.interactable = isEnable;
		PartyLeftButton.interactable = isEnable;
		PartyNameChangeButton.interactable = isEnable;
		InputPartyName.enabled = isEnable;
	}

	/// <summary>
	/// パーティ毎の表示諸々
	/// </summary>
	private void SetPartyUI() {
		for (int i = 0; i < PartyToggle.Length; i++) {
			if (i == Singleton<UnitMainV2Data>.Instance.CurrentPartyNum) {
				PartyToggle[i].isOn = true;
				// The label is 1-based: party 0 shows "PARTY1".
				PartyNumText.text = "PARTY" + (i + 1);
				InputPartyName.text = Singleton<UnitMainV2Data>.Instance.CloneData[i].partyName;
			} else {
				PartyToggle[i].isOn = false;
			}
		}
	}

	/// <summary>
	/// パーティを変更
	/// </summary>
	/// <param name="isDir">右か左か</param>
	private void SetChangeParty(bool isDir)
	{

		// Cycles within 0..4. Right from 4 goes to 0, and left from 0 goes to 4; otherwise the
		// index steps by one.
		if (isDir && Singleton<UnitMainV2Data>.Instance.CurrentPartyNum == 4) {
			Singleton<UnitMainV2Data>.Instance.CurrentPartyNum = 0;
		} else if (!isDir && Singleton<UnitMainV2Data>.Instance.CurrentPartyNum == 0) {
			Singleton<UnitMainV2Data>.Instance.CurrentPartyNum = 4;
		} else {
			if(isDir){
				Singleton<UnitMainV2Data>.Instance.CurrentPartyNum++;
			}else{
				Singleton<UnitMainV2Data>.Instance.CurrentPartyNum--;
			}
		}


        if (Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT)
        {
            Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetTrigger("FadeOut");
            Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
        }

		// Back input is disabled and a collider is created for the slide. ChangePartyCoroutine
		// destroys the collider and re-enables back input when it finishes.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitChangeV2Instance>.Instance.InstanceUnitCollider();
		// The new view is built after the index update because Set reads
		// CloneData[CurrentPartyNum].
		Singleton<UnitChangeV2Instance>.Instance.InstanceChangeParty(isDir).GetComponent<PartyViewControllerV2>().Set(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum], Singleton<GameDataManager>.Instance.userUnitData.Data,Singleton<UnitMainV2Data>.Instance.QuestComprehensionData);
		// PartyUnitDic stays empty until ChangePartyCoroutine refills it from the promoted party
		// object.
		Singleton<UnitMainV2Data>.Instance.PartyUnitDic.Clear();

		SetPartyUI();

		Singleton<UnitChangeModelControllerV2>.Instance.DestroyAllModel();
		// Models are destroyed and rebuilt for the new party before the slide starts.
		Singleton<UnitChangeModelControllerV2>.Instance.Init();

		StartCoroutine(ChangePartyCoroutine(isDir));
	}

	/// <summary>
	/// Slides the two party views over 0.5 s with ease-in-out. The current view moves from its x to
	/// minus the next view's x, and the next view moves to the current view's old x. For example,
	/// with current 0 and next 1000, current ends at -1000 and next ends at 0.
	/// </summary>
	IEnumerator ChangePartyCoroutine(bool isDir){
		float time = 0;
		float end_time = 0.5f;

		RectTransform CurrentRt = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<RectTransform>();
		RectTransform NextRt = Singleton<UnitChangeV2Object>.Instance.NextPartyObject.GetComponent<RectTransform>();

		float CurrentPosX = CurrentRt.localPosition.x;
		float NextPosX = NextRt.localPosition.x;

		if(Singleton<UnitChangeV2Data>.Instance.Mode ==  UnitChangeV2Data.UnitMode.UNIT_SELECT ){
			Singleton<UnitMainV2Data>.Instance.UnitData = null; // Headerイベントを強制的に呼び出すためにnull
			Singleton<UnitChangeModelControllerV2>.Instance.InitUnitModelCamera();
			Singleton<UnitMainV2Controller>.Instance.StopUnitCameraCoroutine();
		}

		while(true){
			time += Time.deltaTime;

			// The loop can stop short of end_time, so positions are set exactly after it.
			if(time >= end_time)break;

			CurrentRt.localPosition = new Vector3(GetFloatInterpolation(time, end_time,CurrentPosX , -NextPosX, 3),
				CurrentRt.localPosition.y, CurrentRt.localPosition.z);

			NextRt.localPosition = new Vector3(GetFloatInterpolation(time, end_time, NextPosX, CurrentPosX, 3),
				CurrentRt.localPosition.y, CurrentRt.localPosition.z);
			yield return new WaitForFixedUpdate();
		}

		CurrentRt.localPosition = new Vector3(-NextPosX, CurrentRt.localPosition.y, CurrentRt.localPosition.z);
		NextRt.localPosition    = new Vector3( CurrentPosX, NextRt.localPosition.y, NextRt.localPosition.z);

		Singleton<UnitChangeV2Instance>.Instance.DestroyUnitCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(true);

		// The old view is destroyed and the next one becomes current. NextPartyObject is cleared
		// so a later change starts fresh.
		Destroy(Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject);
		Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject = Singleton<UnitChangeV2Object>.Instance.NextPartyObject;
		Singleton<UnitChangeV2Object>.Instance.NextPartyObject = null;


		for(int i = 0; i < Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>().Unit.Length; i++){
			Singleton<UnitMainV2Data>.Instance.PartyUnitDic.Add(i, Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>().Unit[i].gameObject) ;
		}

		if(Singleton<UnitChangeV2Data>.Instance.Mode ==  UnitChangeV2Data.UnitMode.UNIT_SELECT ){

			// In unit-select mode, focus resets to the first unit of the new party before the
			// camera is set.
			Singleton<UnitMainV2Data>.Instance.FocusUnitIndex = 0;
			Singleton<UnitMainV2Data>.Instance.LastFocusUnitIndex = 0;
			Singleton<UnitMainV2Data>.Instance.isUnitInit = false;

			Singleton<UnitMainV2Controller>.Instance.SetUnitCamera();
		}

        // Gimmick results are recomputed for the party now shown.
        SetGimmickBreak();
	}

	/// <summary>
	/// 二点間の中間値(ease)
	/// easeType : 0 linear
	/// easeType : 1 ease out
	/// easeType : 2 ease in
	/// easeType : 3 ease in out
	/// </summary>
	public float GetFloatInterpolation(float elapsedTime, float endTime, float A, float B, int easeType){
		// The progress ratio is clamped to 0..1. With endTime 0, a positive elapsedTime gives
		// infinity, which clamps to 1, while elapsedTime 0 gives NaN, which neither comparison
		// changes.
		float timeRate = elapsedTime / endTime;
		if(timeRate > 1f){timeRate = 1f;}else if(timeRate < 0f){timeRate = 0f;}

		float timePrm = 0.0f;
		if(easeType == 0){
			timePrm = timeRate;
		}
		else if(easeType == 1){
			timePrm = 2.0f * timeRate - timeRate * timeRate;
		}
		else if(easeType == 2){
			timePrm = timeRate * timeRate;
		}
		else{
			// Any easeType other than 0, 1 or 2 uses this smoothstep curve. For a ratio of 0.5:
			// 0.25 * (3 - 1) = 0.5, so the result is the midpoint. Ease out (type 1) gives 0.75 at
			// the same ratio.
			timePrm = timeRate * timeRate * (3.0f - 2.0f * timeRate);
		}
		// Linear blend from A at 0 to B at 1 using the eased parameter.
		float result = A * (1.0f - timePrm) + B * timePrm;
		return result;
	}

	/// <summary>
	/// 二点間の中間値(ease)
	/// easeType : 0 linear
	/// easeType : 1 ease out
	/// easeType : 2 ease in
	/// easeType : 3 ease in out
	/// </summary>
	public Vector3 GetVecInterpolation(float elapsedTime, float endTime, Vector3 A, Vector3 B, int easeType){
		// Same clamping and curves as GetFloatInterpolation, with the eased weight applied to all
		// three components.
		float timeRate = elapsedTime / endTime;
		if(timeRate > 1f){timeRate = 1f;}else if(timeRate < 0f){timeRate = 0f;}

		float timePrm = 0.0f;
		if(easeType == 0){
			timePrm = timeRate;
		}
		else if(easeType == 1){
			timePrm = 2.0f * timeRate - timeRate * timeRate;
		}
		else if(easeType == 2){
			timePrm = timeRate * timeRate;
		}
		else{
			timePrm = timeRate * timeRate * (3.0f - 2.0f * timeRate);
		}
		Vector3 result = A * (1.0f - timePrm) + B * timePrm;
		return result;
	}


	private void SetFocusPos(){
		float screenRate = (float)Screen.width / (float)Screen.height;
		float screenRateY = (float)Screen.height / (float)Screen.width;

		// Scales with the aspect ratio and with how far CameraSize is below 5. For 16:9 with
		// CameraSize 4: 1.778 * 0.26 * 1 ≈ 0.462 for X, and 0.5625 * -0.66 * 1 ≈ -0.371 for Y. At
		// CameraSize 5 both are 0.
		Singleton<UnitMainV2Data>.Instance.FocusPosX = screenRate * 0.26f * (5f-Singleton<UnitMainV2Data>.Instance.CameraSize);
		Singleton<UnitMainV2Data>.Instance.FocusPosY = screenRateY * -0.66f * (5f-Singleton<UnitMainV2Data>.Instance.CameraSize);

		// ユニット展示位置格納
		Singleton<UnitMainV2Data>.Instance.UnitMovePositionList.Clear();
		for (int i = 0; i < 4; i++) {
			// Stores the anchored positions of the four UnitMove slots, in slot order.
			Singleton<UnitMainV2Data>.Instance.UnitMovePositionList.Add(UnitMove[i].GetComponent<RectTransform>().anchoredPosition);
		}
	}

	private void SetInitUnitPosition(){
		// ユニット短冊展示位置格納
		Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList.Clear ();
		for (int i = 0; i < 4; i++) {
			if(i == 0){
				Vector3 v = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>().Unit[i].transform.localPosition;
				// The first slot's x is fixed at 508, keeping its y and z. The other slots keep
				// their current local positions.
				Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList.Add(new Vector3(508,v.y,v.z));
			}else{
				Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList.Add(Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>().Unit[i].transform.localPosition);
			}
		}
	}

	/// <summary>
	/// ギミック関連の更新
	/// </summary>
	public void SetGimmickBreak() {
		// The list is cleared before the early return, so an empty or missing icon list leaves it
		// empty.
		Singleton<UnitMainV2Data>.Instance.GimmickBreakList.Clear();

		if (Singleton<UnitMainV2Data>.Instance.GimmickIconList == null
                || Singleton<UnitMainV2Data>.Instance.GimmickIconList.Count == 0)
		{
			return;
		}

        //ギミックアイコンを初期化
        foreach (KeyValuePair<int, GimmickIconController> pair in Singleton<UnitMainV2Data>.Instance.GimmickIconList)
        {
            // Every icon is reset to not-broken before matching, so results from a previous party
            // do not carry over.
            pair.Value.GimmickNotBreak();
        }

        //編成しているキャラの確認
        for(int i = 0; i < 4; i++)
        {
            int charaID = 0;
            // Each slot's unit id is resolved to its master id. A charaID of 0 means the slot's
            // data was not found, and that slot is skipped.
            if (i == 0 && Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit01_id) != null) {
				charaID = Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit01_id).unitDM.id;
			} else if (i == 1 && Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit02_id) != null) {
				charaID = Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit02_id).unitDM.id;
			} else if (i == 2 && Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit03_id) != null) {
				charaID = Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit03_id).unitDM.id;
			} else if (i == 3 && Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit04_id) != null) {
				charaID = Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit04_id).unitDM.id;
			}

            if (charaID == 0)
            {
                continue;
            }

            //キャラのギミック破壊特性
            Dictionary<int, Dictionary<int, EnchantMasterDataModel>> traitMasterData = ComboExtensions.GetGimmickBreakTraits(charaID);

            foreach (KeyValuePair<int, Dictionary<int, EnchantMasterDataModel>> masterData in traitMasterData)
            {
                foreach (KeyValuePair<int, EnchantMasterDataModel> enchant in masterData.Value)
                {
                    foreach (QuestGimmickClass gimmick in Singleton<UnitMainV2Data>.Instance.QuestGimmickList)
                    {
                        // A gimmick counts as breakable when its category equals the trait key,
                        // its gimmick_value1 equals the enchant key, and enchant_value3 is at
                        // least the gimmick's level.
                        if (CacheManager.GimmickMasterData[gimmick.id.ToString()].gimmick_category_id == masterData.Key
                            && CacheManager.GimmickMasterData[gimmick.id.ToString()].gimmick_value1 == enchant.Key
                            && enchant.Value.enchant_value3 >= gimmick.level)
                        {
                            // This requires every quest gimmick id to have an entry in
                            // GimmickIconList. The id is added once per matching unit and enchant,
                            // with no duplicate check here.
                            Singleton<UnitMainV2Data>.Instance.GimmickIconList[gimmick.id].GimmickBreak();
                            Singleton<UnitMainV2Data>.Instance.GimmickBreakList.Add(gimmick.id);
                        }
                    }
                }
            }
        }
	}
}
