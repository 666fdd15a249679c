/*
 * Lets a player press, long-press or drag one of four party units, each shown as a UI rect with a
 * separate model object kept on top of it. A drag moves the rect with the pointer, and crossing a
 * ChangePositionX border swaps this unit with its neighbour in the shared party arrays, the cloned
 * party data and the controller list, then animates the moved pieces. Releasing a press early
 * counts as a tap: it selects a unit, opens the unit list, or picks a leader while isPlayerChange
 * is set. In the default mode, holding a press for more than eight frames in Update opens the unit
 * detail screen. Each instance checks the flags of the other controllers in
 * UnitChangeControllerV2.UnitMove before it starts a press or drag, and Update copies the rect
 * position to the model every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Solo;

public class UnitModelMoveController : MonoBehaviour, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IEndDragHandler, UnityEngine.EventSystems.IBeginDragHandler
{
   
	/// <summary>
	/// Null until it is assigned elsewhere. Start waits for it, and every input handler and Update
	/// do nothing while it is null.
	/// </summary>
	public GameObject UnitModel;
	public GameObject UnitModelCamera;
	public Camera ModelCamera;
	/// <summary>
	/// Current slot (0 to 3) in the formation. The swap coroutines change it as the unit is dragged
	/// past a neighbour, and it selects the party data id, the PartyUnitDic entry and the UnitMove
	/// entry.
	/// </summary>
	public int UnitIndex;
	/// <summary>
	/// Slot this controller was created for. No code here changes it, so after swaps it still
	/// indexes the same UnitCamera, party view Unit and UnitModels entry; FormationIndex is stored
	/// as this value plus one.
	/// </summary>
	public int UniqUnitIndex;
	/// <summary>
	/// Compared with the party leader id, and passed to SetleaderIndex when this unit is picked as
	/// leader.
	/// </summary>
	public long UnitId;

	private RectTransform MyRect;
	/// <summary>
	/// World position of the rect at drag start; every drag move is applied relative to it.
	/// </summary>
	private Vector3 InitMyRectPos;
	/// <summary>
	/// Where the rect lands when the drag ends. It starts equal to InitMyRectPos, so a drop without
	/// a swap snaps back, and each swap moves its x to the new slot.
	/// </summary>
	private Vector3 EndMyRectPos;
	/// <summary>
	/// World point under the pointer at drag start; OnDrag subtracts it from later pointer points
	/// to get the drag delta.
	/// </summary>
	private Vector3 Offset;
	/// <summary>
	/// Camera depth to restore after a drag outside UNIT_CHANGE mode. Start takes it first, and
	/// each such OnBeginDrag takes it again.
	/// </summary>
	private float prevZ;

	/// <summary>
	/// Total cover transition time in seconds; SetUnitList waits half of it (0.15 s) twice.
	/// </summary>
	private float AnimationTime = 0.3f;
	public bool isDrag = false;
	public bool isDetail = false;
	public bool isDown = false;
	/// <summary>
	/// Set while the detail screen opened from Update is shown. It blocks dragging and Update until
	/// the UpdateUnitStatus callback clears it.
	/// </summary>
	public bool isOpenDetail = false;
	/// <summary>
	/// Frames counted by Update since the press while isDetail holds. Above 8 the press becomes a
	/// long press, and OnPointerUp treats 8 or fewer as a tap.
	/// </summary>
	private int DownCount;

	/// <summary>
	/// Enumerator of the running swap animation, kept so SetChangeUnit can stop it by reference.
	/// Each swap coroutine sets it back to null when it finishes.
	/// </summary>
	private IEnumerator oldCoroutine = null;
	/// <summary>
	/// Objects and end positions of the current swap animation. Obj1/Vec1 and Obj2/Vec2 are the two
	/// party objects, and Obj3/Vec3 is the neighbouring controller's object. MoveStopCoroutine uses
	/// them to snap everything to its end point when a swap is interrupted; in UNIT_CHANGE mode
	/// only Obj3 and Vec3 are set.
	/// </summary>
	private GameObject Obj1; 
	private GameObject Obj2;
	private GameObject Obj3;
	private Vector3 Vec1;
	private Vector3 Vec2;
	private Vector3 Vec3;

	#region Default Unity

	/// <summary>
	/// If the app is paused mid-drag, this runs the same cleanup as OnEndDrag: the rect snaps, the
	/// back button comes back, the collider is removed and the camera depths are restored. A later
	/// OnEndDrag then returns early at its isDrag check.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			if(Singleton<UnitChangeV2Data>.Instance.isPlayerChange) return;
			if(UnitModel == null) return;
			if(!isDrag) return;
			if(isOpenDetail) return;

			isDrag = false;

			MyRect.position = EndMyRectPos;

			Singleton<BackButtonManager>.Instance.SetEneble(true);
			SetUnitModelPosition();
			Singleton<UnitChangeV2Instance>.Instance.DestroyUnitCollider();

			if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_CHANGE)
			{
				for(int i = 0; i < Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera.Count; i++)
				{
					// Same depth reset as at the end of a drag: with cameraDepth 10, cameras 0 to
					// 3 get depths 13, 12, 11 and 10.
					Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + (3-i);
				}
			}
			else
			{
				// Outside UNIT_CHANGE only this unit's camera was raised, so only it gets its
				// saved depth back.
				Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[UniqUnitIndex].depth = prevZ;
			}
		}
	}

	private void Awake()
	{
		
		if(MyRect == null)
		{
			// Cached once here. Later code uses MyRect without a null check, except
			// GetRectTransformPosition.
			MyRect = gameObject.GetComponent<RectTransform>();
		}

		// Outside the default mode the rect is shifted vertically by UnitDiffY once, at creation.
		if(Singleton<UnitChangeV2Data>.Instance.Mode != default(UnitChangeV2Data.UnitMode))
		{
			MyRect.anchoredPosition = new Vector2(MyRect.anchoredPosition.x , MyRect.anchoredPosition.y + Singleton<UnitChangeV2Data>.Instance.UnitDiffY);
		}
	}

	/// <summary>
	/// Runs as a coroutine: it yields one frame at a time until UnitModel is assigned, then records
	/// this unit's camera depth as the first prevZ.
	/// </summary>
	private IEnumerator Start()
	{ 
		while(UnitModel == null)
		{
			yield return 0;
		}
		prevZ = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[UniqUnitIndex].depth;
	}

	//ドラッグ開始
	public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// No drag while a leader is being picked, before the model exists, while the detail screen
		// is open, while tutoArtifact is 2, with two or more touches, or while Escape is held.
		if(Singleton<UnitChangeV2Data>.Instance.isPlayerChange) return;
		if(UnitModel == null) return;
		if(isOpenDetail) return;
		if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2) return;
		if(Input.touchCount >= 2) return;
		if(Input.GetKey(KeyCode.Escape)) return;

		// In UNIT_SELECT mode a drag only cancels the pending tap or long press. The rect never
		// moves, because OnDrag returns in this mode and OnEndDrag only clears isDrag.
		if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT)
		{
			isDrag = true;
			isDetail = false;
			isDown = false;
			return;
		}
		
		//UnitModelのZ軸変更
		if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_CHANGE)
		{
			Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[UniqUnitIndex].depth = 55;
		}
		else
		{
			prevZ = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[UniqUnitIndex].depth;
			Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[UniqUnitIndex].depth = 100;
		}

		//他ユニットがドラッグ中はドラッグを行わない
		for(int i = 0; i < 4; i++)
		{
			// UnitMove holds the four controllers by current slot. If another controller is
			// dragging or has its detail open, this drag is refused and isDrag stays false, so
			// OnDrag and OnEndDrag ignore it.
			if(Singleton<UnitChangeControllerV2>.Instance.UnitMove[i] == this) continue;
			if(Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].isDrag)
			{
				return;
			}
			if(Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].isOpenDetail)
			{
				return;
			}
		}
		// ButtonState leaves DOWN, which the leader-pick branch of OnPointerUp requires.
		Singleton<UnitChangeV2Data>.Instance.ButtonState = UnitChangeV2Data.ButtonStateData.DRAG;
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		
		isDrag = true;
		// Clearing isDetail and isDown stops the long-press count in Update and the tap in
		// OnPointerUp.
		isDetail = false;
		isDown = false;
		InitMyRectPos = MyRect.position;
		EndMyRectPos = InitMyRectPos;
		// Offset is the pointer's world point on the rect's plane at this moment.
		RectTransformUtility.ScreenPointToWorldPointInRectangle(this.MyRect, eventData.position, eventData.pressEventCamera, out Offset);
		
		Singleton<UnitChangeV2Instance>.Instance.InstanceUnitCollider();
	}

	//ドラッグ中
	public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT) return;
		if(Singleton<UnitChangeV2Data>.Instance.isPlayerChange) return;
		if(UnitModel == null) return;
		if(!isDrag) return;
		if(isOpenDetail) return;

		Vector3 globalMousePosition;
		// The rect follows the pointer by the delta since drag start. With InitMyRectPos
		// (100,0,0), Offset (105,2,0) and the pointer at (125,2,0), the rect goes to (120,0,0). If
		// the screen point cannot be mapped, the rect stays put but the swap check still runs.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(this.MyRect, eventData.position, eventData.pressEventCamera, out globalMousePosition))
		{
			MyRect.position = InitMyRectPos + (globalMousePosition - Offset);
		}
		// Checked on every drag event, so a single drag can swap the unit across several slots in
		// a row.
		CheckChangeUnit();
	}

	//ドラッグ終了
	public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if(Singleton<UnitChangeV2Data>.Instance.isPlayerChange) return;
		if(UnitModel == null) return;
		if(!isDrag) return;
		if(isOpenDetail) return;

		if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT)
		{
			isDrag = false;
			return;
		}

		//UnitModelのZ軸変更
		if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_CHANGE)
		{
			// All four depths are recomputed rather than restored from one saved value, because
			// OnBeginDrag never saves prevZ in this mode; this also drops this unit's camera back
			// from 55.
			for(int i = 0; i < Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera.Count; i++)
			{
				Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + (3-i);
			}
		}
		else
		{
			Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[UniqUnitIndex].depth = prevZ;
		}

		isDrag = false;

		// Snaps to the drag-start position, or to the last swapped slot's x if CheckChangeUnit
		// swapped during the drag.
		MyRect.position = EndMyRectPos;
		
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		// Moves the model at once so it matches the snapped rect before the next Update.
		SetUnitModelPosition();
		Singleton<UnitChangeV2Instance>.Instance.DestroyUnitCollider();
	}
#endregion

	//ポインターが外れた時
	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if(UnitModel == null) return;
		// Leaving the rect drops ButtonState to NONE, so a release outside the unit is not taken
		// as a leader pick.
		Singleton<UnitChangeV2Data>.Instance.ButtonState = UnitChangeV2Data.ButtonStateData.NONE;
	}

	//ユニット詳細画面表示のポインターダウン
	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if(UnitModel == null) return;
		if(Input.touchCount >= 2) return;
		if(Input.GetKey(KeyCode.Escape)) return;

		// Only one unit may be pressed at a time: a press is ignored while another controller
		// still has isDown.
		for(int i = 0; i < 4; i++)
		{
			if(Singleton<UnitChangeControllerV2>.Instance.UnitMove[i] == this) continue;
			if(Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].isDown)
			{
				return;
			}
		}

		// isDetail starts the frame count in Update, and ButtonState DOWN marks a press that
		// OnPointerUp may take as a leader pick.
		isDown = true;
		isDetail = true;
		DownCount = 0;
		Singleton<UnitChangeV2Data>.Instance.ButtonState = UnitChangeV2Data.ButtonStateData.DOWN;
	}

	//ユニット詳細画面表示のポインターアップ
	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if(UnitModel == null) return;
		// A drag release belongs to OnEndDrag, so nothing here runs while isDrag is set.
		if(isDrag)return;

		if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_CHANGE)
		{
			// 一緒に戦うユニット変更
		}
		else
		{
			// While isPlayerChange is set, a release that is still DOWN picks this unit as leader.
			// Picking the current leader only clears the press flags.
			if(Singleton<UnitChangeV2Data>.Instance.ButtonState == UnitChangeV2Data.ButtonStateData.DOWN && Singleton<UnitChangeV2Data>.Instance.isPlayerChange)
			{
				if(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].GetleaderId(
					Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].leaderIndex) == UnitId)
				{
					isDetail = false;
					isDown = false;
					return;
				}
            	Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);	
				// SetChangeLeader clears isPlayerChange one frame after it starts.
				StartCoroutine(SetChangeLeader());
			}
			else if(DownCount <= 8 && isDetail == true && Singleton<UnitChangeV2Data>.Instance.isPlayerChange == false && isDown == true
				&& Singleton<GameDataManager>.Instance.userData.tutoArtifact != 2)
			{
				// Reached on a tap: the unit is still pressed, within 8 counted frames, with no
				// leader pick in progress and no artifact tutorial. Update never counts frames
				// outside the default mode, so in other modes a press of any length passes the
				// DownCount check.
				if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT)
				{
					Singleton<UnitMainV2Controller>.Instance.UnitSelect(UnitIndex);
				}
				else
				{
					// Started by name; it runs the transition from this screen to the unit list.
					StartCoroutine("SetUnitList");
				}
			
			}
		}

		// Press state is cleared on every release that reaches here, which also ends any
		// long-press count.
		isDetail = false;
		isDown = false;
		Singleton<UnitChangeV2Data>.Instance.ButtonState = UnitChangeV2Data.ButtonStateData.NONE;
	}
	
	/// <summary>
	/// Plays the tap sound, blocks the back button and covers the screen, then waits 0.15 s
	/// (AnimationTime/2). It then builds the unit list for this unit's current data and starts the
	/// list animation. After another 0.15 s it destroys the model root and the unit change screen,
	/// then re-enables the back button.
	/// </summary>
	private IEnumerator SetUnitList()
	{
		Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitChangeV2Instance>.Instance.InstanceUnitCollider();

		GameObject cover = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
		cover.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = Singleton<UnitMainV2Data>.Instance.BgSprite;

		Animator CoverAnim = cover.GetComponent<Animator>();
		CoverAnim.SetBool("UnitBgFlag", true);
		Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();

		if(Singleton<UnitMainV2Data>.Instance.isSoloMulti)
		{
			Singleton<UnitMainV2Instance>.Instance.DestroyFeverTimeInfo();
		}
		if(Singleton<UnitMainV2Object>.Instance.TelopBaseSolo != null)
		{	
			Singleton<UnitMainV2Object>.Instance.TelopBaseSolo.SetActive(false);
		}

		yield return new WaitForSeconds(AnimationTime/2);
		Singleton<UnitMainV2Instance>.Instance.CreateUnitList();

		// The change and remove callbacks both end the list the same way.
		UnitListControllerV2.Request request = new UnitListControllerV2.Request(Singleton<GameDataManager>.Instance.userUnitData.Data, 
			Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum]);
		request.ChangeCallback += (UnitListControllerV2.Response response) => 
		{
			Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
		};
		request.RemoveCallback += (UnitListControllerV2.Response response) => 
		{
			Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
		};
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData = null;
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData = new QuestComprehensionClass();
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData = Singleton<UnitMainV2Data>.Instance.QuestComprehensionData;

		Singleton<UnitListDataV2>.Instance.QuestGimmickList = Singleton<UnitMainV2Data>.Instance.QuestGimmickList;

		Singleton<UnitListControllerV2>.Instance.SetUserUnitData(request);

		// The list is built around the party view entry at UniqUnitIndex, the slot this unit was
		// created for.
		Singleton<UnitListControllerV2>.Instance.SetUnitList(Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>()
			.Unit[UniqUnitIndex].Data);

		Singleton<UnitListControllerV2>.Instance.EndAction = Singleton<UnitListControllerV2>.Instance.UnitListEndAction;

		// FormationIndex is 1-based: UniqUnitIndex 0 gives 1.
		Singleton<UnitListDataV2>.Instance.FormationIndex = UniqUnitIndex + 1;
		Singleton<UnitListDataV2>.Instance.CurrentPartyData = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum];
		Singleton<UnitListDataV2>.Instance.CurrentUnitData = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>()
			.Unit[UniqUnitIndex].Data;

		Singleton<UnitListControllerV2>.Instance.SetPrivUnit();

		GameObject unitListObj = Singleton<UnitMainV2Object>.Instance.UnitListV2;

		Animator unitListAnime = unitListObj.GetComponent<Animator>();
		unitListAnime.SetBool("SceneAnimFlag", true);

		yield return new WaitForSeconds(AnimationTime/2);

		// Teardown happens only after the list animation has run for half the transition time.
		Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);

		Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();

		if(Singleton<UnitMainV2Data>.Instance.CloseSoloAction != null)
		{
			Singleton<UnitMainV2Data>.Instance.CloseSoloAction();
		}

		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitChangeV2Instance>.Instance.DestroyUnitCollider();
	}

	/// <summary>
	/// Each frame outside drags and the detail screen, keeps the model on the rect. In the default
	/// mode it also counts a held press, and after more than 8 frames it opens the detail screen
	/// for the unit in this slot.
	/// </summary>
	private void Update()
	{
		if(UnitModel == null) return;
		if(Singleton<UnitChangeV2Data>.Instance.isPlayerChange) return;
		if(isOpenDetail) return;

		// While tutoArtifact is 2, only the leader continues past here; the other units only
		// follow their rect.
		if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2
			&& !IsMyLeader())// リーダーのみアーティファクト使用可能です
		{
			SetUnitModelPosition();
			return;
		}

		if(Singleton<UnitChangeV2Data>.Instance.Mode != default(UnitChangeV2Data.UnitMode))
		{
			SetUnitModelPosition();
			return;
		}

		if(!isDrag)
		{
			if(isDetail)
			{
				// Counted in frames, not time: at 60 frames per second the ninth frame, about 0.15
				// s after the press, triggers the long press.
				DownCount++;
				if(DownCount > 8)
				{
					isDetail = false;
					// The long press is consumed either way because isDetail is cleared, but the
					// detail screen opens only with fewer than two touches and Escape not held.
					if(Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
					{
            			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);	
						// isOpenDetail stays set until the detail screen calls UpdateUnitStatus,
						// and it blocks drags and this method in the meantime.
						isOpenDetail = true;
						if(Singleton<UnitMainV2Data>.Instance.isSoloMulti && EventTimeManager.CheckRareMonsterEventTime()
							&& Singleton<GameDataManager>.Instance.userMultiFeverTimeNum != 0 
							&& EventTimeManager.CheckRareMonsterBonusFlag()
							&& Singleton<UnitMainV2Data>.Instance.EventType != GameDataManager.EventType.Raid)
						{
							Singleton<UnitMainV2Instance>.Instance.SetActiveFeverTimeInfo( false );
						}
						if(Singleton<UnitMainV2Object>.Instance.TelopBaseSolo != null)
						{	
							Singleton<UnitMainV2Object>.Instance.TelopBaseSolo.SetActive(false);
						}
						Singleton<UnitMainV2Instance>.Instance.CreateUnitDetail();
						// The id comes from the cloned party by the current slot UnitIndex, so it
						// follows swaps; a slot outside 0 to 3 leaves it at 0.
						long unitId = 0;
						if(UnitIndex == 0) unitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit01_id;
						if(UnitIndex == 1) unitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit02_id;
						if(UnitIndex == 2) unitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit03_id;
						if(UnitIndex == 3) unitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit04_id;


						// Collects cameras into OtherCameraList for the detail screen, depending
						// on the scene: the four unit cameras plus the scene's UI or preparation
						// camera. Other scenes add none.
						switch(Singleton<GameSceneManager>.Instance.nowSceneName)
						{
							case(SCENE_NAME.UnitV2):
							Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);
							for(int i = 0; i < 4 ; i ++)
							{
								Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
							}
							break;

							case(SCENE_NAME.Solo):
							Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<SoloData>.Instance.SoloUICamera);
							for(int i = 0; i < 4 ; i ++)
							{
								Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
							}
							break;

							case(SCENE_NAME.MultiLoby):
							for(int i = 0; i < 4 ; i ++)
							{
								Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
							}
							Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<LobbyObject>.Instance.PreparationCamera);
							break;

							case(SCENE_NAME.Mypage):
							for(int i = 0; i < 4 ; i ++)
							{
								Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
							}
							Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(MypageObject.Instance.PreparationCamera);
							break;
						}

						// The artifact tutorial uses its own init. Both paths pass
						// UpdateUnitStatus as the callback.
						if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2)
						{
							Singleton<UnitDetailControllerV2>.Instance.InitArtifactTutorial(Singleton<GameDataManager>.Instance.userUnitData.GetData(unitId), UpdateUnitStatus);
						}
						else
						{
							Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData = new QuestComprehensionClass();
							Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData = Singleton<UnitMainV2Data>.Instance.QuestComprehensionData;

							Singleton<UnitDetailControllerV2>.Instance.Init(Singleton<GameDataManager>.Instance.userUnitData.GetData(unitId), UpdateUnitStatus);
						}
						
						Singleton<UnitDetailDataV2>.Instance.isUnitTop = true;
						Singleton<UnitDetailDataV2>.Instance.isSoloMulti = Singleton<UnitMainV2Data>.Instance.isSoloMulti;
					}
				}
			}
		}

		// Runs every frame that passes the top guards, so the model trails the rect during drags
		// and during swap animations driven by another controller.
		SetUnitModelPosition();
	}

	///<summary> UnitModelをユニットの位置に移動する </summary>
	private void SetUnitModelPosition()
	{
		// ModelCamera is fetched from UnitModelCamera once, the first time it is unset.
		if(ModelCamera == null) ModelCamera = UnitModelCamera.GetComponent<Camera>();

		// Copies the rect's world x and y onto the model, then forces the model's local z to 10 so
		// its depth does not follow the rect.
		UnitModel.transform.position = new Vector2(this.MyRect.position.x, this.MyRect.position.y);
		UnitModel.transform.localPosition = new Vector3(UnitModel.transform.localPosition.x , UnitModel.transform.localPosition.y, 10);
	}

	///<summary> ユニット編成チェック </summary>
	private void CheckChangeUnit()
	{
		// ChangePositionX holds the three borders between neighbouring slots: border k separates
		// slots k and k+1. Moving to a higher slot needs x below the border, so higher slots lie
		// at smaller x. For example, slot 1 dragged below ChangePositionX[1] swaps with slot 2
		// (buf +1), and above ChangePositionX[0] it swaps with slot 0 (buf -1). Slots 0 and 3 test
		// only one border, so the index never leaves 0 to 3.
		if(UnitIndex == 0)
		{
			if(this.MyRect.position.x < Singleton<UnitChangeV2Data>.Instance.ChangePositionX[0])
			{
				SetChangeUnit(1);
			}
		}
		else if(UnitIndex == 1)
		{
			if(this.MyRect.position.x > Singleton<UnitChangeV2Data>.Instance.ChangePositionX[0])
			{
				SetChangeUnit(-1);
			}
			else if(this.MyRect.position.x < Singleton<UnitChangeV2Data>.Instance.ChangePositionX[1])
			{
				SetChangeUnit(1);
			}
		}
		else if(UnitIndex == 2)
		{
			if(this.MyRect.position.x > Singleton<UnitChangeV2Data>.Instance.ChangePositionX[1])
			{
				SetChangeUnit(-1);
			}
			else if(this.MyRect.position.x < Singleton<UnitChangeV2Data>.Instance.ChangePositionX[2])
			{
				SetChangeUnit(1);
			}
		}
		else if(UnitIndex == 3)
		{
			if(this.MyRect.position.x > Singleton<UnitChangeV2Data>.Instance.ChangePositionX[2])
			{
				SetChangeUnit(-1);
			}
		}
	}

	///<summary> ユニットモードによってのユニット編成変更の開始 </summary>
	//移動を入れている
	private void SetChangeUnit(int buf)
	{
		// A swap started while the previous one is still animating first stops it and snaps its
		// objects to their end points, so each swap starts from settled positions.
		if(oldCoroutine != null)
		{
			MoveStopCoroutine();
		}

		if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_CHANGE)
		{
			oldCoroutine = MoveChangeUnitFomation(buf);	
		}
		else
		{
			oldCoroutine = MoveChangeUnit(buf);	
		}

		// Started by reference so MoveStopCoroutine can stop this exact run.
		StartCoroutine(oldCoroutine);
	}

	///<summary> ユニット編成変更 </summary>
	private IEnumerator MoveChangeUnit(int buf)
	{
		// All bookkeeping happens before the first yield. The PartyUnitDic objects trade slots,
		// the neighbour gets this unit's old UnitIndex, and both party view entries get
		// FormationIndex from their UniqUnitIndex. The clone party ids are then swapped and the
		// two UnitMove entries trade places. Example: with UnitIndex 1 and buf -1, the neighbour
		// becomes slot 1, this unit becomes slot 0, and UnitMove[0] is now this controller.
		PartyViewControllerV2 CtrlView = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>();

		GameObject NextObject = Singleton<UnitMainV2Data>.Instance.PartyUnitDic[UnitIndex + buf];
		Singleton<UnitMainV2Data>.Instance.PartyUnitDic[UnitIndex + buf] = Singleton<UnitMainV2Data>.Instance.PartyUnitDic[UnitIndex];
		Singleton<UnitMainV2Data>.Instance.PartyUnitDic[UnitIndex] = NextObject;

		// buf is +1 or -1 from CheckChangeUnit, so UnitIndex + buf is the neighbour's slot.
		Singleton<UnitChangeControllerV2>.Instance.UnitMove[UnitIndex + buf].UnitIndex = UnitIndex;
		CtrlView.Unit[Singleton<UnitChangeControllerV2>.Instance.UnitMove[UnitIndex + buf].UniqUnitIndex].FormationIndex
			= Singleton<UnitChangeControllerV2>.Instance.UnitMove[UnitIndex + buf].UniqUnitIndex + 1;

		int currentIndex = UnitIndex;

		UnitIndex = UnitIndex + buf;
		CtrlView.Unit[UniqUnitIndex].FormationIndex = UniqUnitIndex + 1;

		// Gets the old and new slot so the clone party ids and the leader index follow the moved
		// unit.
		SetChangeUnitId(currentIndex, UnitIndex);

		UnitModelMoveController NextData = Singleton<UnitChangeControllerV2>.Instance.UnitMove[currentIndex + buf];
		Singleton<UnitChangeControllerV2>.Instance.UnitMove[currentIndex + buf] = Singleton<UnitChangeControllerV2>.Instance.UnitMove[currentIndex];
		Singleton<UnitChangeControllerV2>.Instance.UnitMove[currentIndex] = NextData;

		// Read after the PartyUnitDic swap: CurrentPos1 is this unit's party object, now filed
		// under the new slot but still at its old place, and CurrentPos2 is the neighbour's object
		// at its old place.
		Vector3 CurrentPos1 = Singleton<UnitMainV2Data>.Instance.PartyUnitDic[currentIndex + buf].transform.position;
		Vector3 CurrentPos2 = Singleton<UnitMainV2Data>.Instance.PartyUnitDic[currentIndex].transform.position;
		// CurrentPos3 to NextPos is the path of the neighbouring controller, from the slot this
		// unit moves into to the slot it left.
		Vector3 CurrentPos3 = Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[currentIndex + buf] ;
		Vector3 NextPos = Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[currentIndex];

		// Only x changes, so the drop snaps horizontally to the new slot and keeps the drag-start
		// y.
		EndMyRectPos = new Vector3( Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[currentIndex + buf].x, EndMyRectPos.y, EndMyRectPos.z);

		float time = 0;
		float end_time = 0.2f;

		Obj1 = Singleton<UnitMainV2Data>.Instance.PartyUnitDic[currentIndex + buf];
		Obj2 = Singleton<UnitMainV2Data>.Instance.PartyUnitDic[currentIndex];
		// After the swap UnitMove[currentIndex] is the neighbour, so Obj3 is the neighbour's rect
		// object; this unit's rect stays under the pointer.
		Obj3 = Singleton<UnitChangeControllerV2>.Instance.UnitMove[currentIndex].gameObject;

		Vec1 = CurrentPos2 ;
		Vec2 = CurrentPos1 ;
		Vec3 = NextPos ;

		// UNIT_CHANGE moves only the neighbour's rect; the other modes also move the two party
		// objects across each other.
		if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_CHANGE)
		{
			while(true)
			{
				time += Time.deltaTime;
				// Checked before moving, so the final step is the explicit snap to the stored end
				// positions below rather than an interpolated value.
				if(time >= end_time)
				{
					break;
				}
				Obj3.transform.position = 
					Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(time, end_time, CurrentPos3, NextPos, 3);
				yield return 0;
			}
			Obj3.transform.position = Vec3 ;
		}
		else
		{
			while(true)
			{
				time += Time.deltaTime;
				if(time >= end_time)
				{
					break;
				}
				Obj1.transform.position = Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(time, end_time, CurrentPos1, CurrentPos2, 3);
				Obj2.transform.position = Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(time, end_time, CurrentPos2, CurrentPos1, 3);
				Obj3.transform.position = 
					Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(time, end_time, CurrentPos3, NextPos, 3);
				yield return 0;
			}
			
			Obj1.transform.position = Vec1 ;
			Obj2.transform.position = Vec2 ;
			Obj3.transform.position = Vec3 ;
		}
		// Cleared on normal completion so the next SetChangeUnit does not try to stop a finished
		// run.
		oldCoroutine = null;
	}

	///<summary> ユニット編成変更（編成モード） </summary>
	private IEnumerator MoveChangeUnitFomation(int buf)
	{
		// Same bookkeeping as MoveChangeUnit, but only the neighbour's rect animates, and Obj1,
		// Obj2, Vec1 and Vec2 are left as they were.
		PartyViewControllerV2 CtrlView = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>();

		GameObject NextObject = Singleton<UnitMainV2Data>.Instance.PartyUnitDic[UnitIndex + buf];
		Singleton<UnitMainV2Data>.Instance.PartyUnitDic[UnitIndex + buf] = Singleton<UnitMainV2Data>.Instance.PartyUnitDic[UnitIndex];
		Singleton<UnitMainV2Data>.Instance.PartyUnitDic[UnitIndex] = NextObject;

		Singleton<UnitChangeControllerV2>.Instance.UnitMove[UnitIndex + buf].UnitIndex = UnitIndex;
		CtrlView.Unit[Singleton<UnitChangeControllerV2>.Instance.UnitMove[UnitIndex + buf].UniqUnitIndex].FormationIndex
			= Singleton<UnitChangeControllerV2>.Instance.UnitMove[UnitIndex + buf].UniqUnitIndex + 1;

		int currentIndex = UnitIndex;

		UnitIndex = UnitIndex + buf;
		CtrlView.Unit[UniqUnitIndex].FormationIndex = UniqUnitIndex + 1;

		SetChangeUnitId(currentIndex, UnitIndex);

		UnitModelMoveController NextData = Singleton<UnitChangeControllerV2>.Instance.UnitMove[currentIndex + buf];
		Singleton<UnitChangeControllerV2>.Instance.UnitMove[currentIndex + buf] = Singleton<UnitChangeControllerV2>.Instance.UnitMove[currentIndex];
		Singleton<UnitChangeControllerV2>.Instance.UnitMove[currentIndex] = NextData;

		Vector3 CurrentPos3 = Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[currentIndex + buf] ;
		Vector3 NextPos = Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[currentIndex];

		EndMyRectPos = new Vector3(Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[currentIndex + buf].x, EndMyRectPos.y, EndMyRectPos.z);

		float time = 0;
		float end_time = 0.2f;

		Obj3 = Singleton<UnitChangeControllerV2>.Instance.UnitMove[currentIndex].gameObject;

		Vec3 = NextPos ;

		while(true)
		{
			time += Time.deltaTime;
			if(time >= end_time)
			{
				break;
			}
			Obj3.transform.position = 
				Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(time, end_time, CurrentPos3, NextPos, 3);
			yield return 0;
		}
		Obj3.transform.position = Vec3 ;

		oldCoroutine = null;
	}

	///<summary> 中断時処理 </summary>
	private void MoveStopCoroutine()
	{
		// The slot bookkeeping of the stopped run is already done, since it ran before its first
		// yield; only the positions still need to be finished here. Obj3 goes to Vec3, and outside
		// UNIT_CHANGE the two party objects go to Vec1 and Vec2.
		StopCoroutine(oldCoroutine);
		oldCoroutine = null;

		Obj3.transform.position = Vec3 ;
		if(Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_CHANGE)
		{
			return;
		}

		Obj1.transform.position = Vec1 ;
		Obj2.transform.position = Vec2 ;
	}
	
	///<summary> The set change unit identifier. </summary>
	///<param name="oldIndex"> Old index. </param>
	///<param name="currentIndex"> Current index. </param>
	private void SetChangeUnitId(int oldIndex, int currentIndex)
	{
		// Leader status is read before any id moves. Each branch swaps the ids of 1-based slots
		// oldIndex+1 and currentIndex+1 through SetUnitID, then checks the id now in slot
		// currentIndex+1 against the leader. Only neighbouring pairs are handled, and oldIndex 0
		// and 3 assume a move to 1 and 2. Example: oldIndex 1, currentIndex 2, with this unit as
		// leader: unit02 and unit03 trade ids and the leader index becomes 3.
		bool CurrentIsLeader = IsMyLeader();
		bool OtherIsLeader = false;

		long OldUnitId = 0;
		long NewUnitId = 0;

		if(oldIndex == 0)
		{
			OldUnitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit01_id;

			Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(1 , 
				Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit02_id);
			Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(2 , OldUnitId);

			NewUnitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit02_id;
			OtherIsLeader = IsMyLeader(NewUnitId);
		}
		else if(oldIndex == 1)
		{
			OldUnitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit02_id;

			if(currentIndex == 0)
			{
				Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(2 , 
					Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit01_id);
				Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(1 , OldUnitId);

				NewUnitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit01_id;
				OtherIsLeader = IsMyLeader(NewUnitId);
			}
			else
			{
				Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(2 , 
					Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit03_id);
				Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(3 , OldUnitId);

				NewUnitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit03_id;
				OtherIsLeader = IsMyLeader(NewUnitId);
			}
		}
		else if(oldIndex == 2)
		{
			OldUnitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit03_id;

			if(currentIndex == 1)
			{
				Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(3 , 
					Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit02_id);
				Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(2 , OldUnitId);

				NewUnitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit02_id;
				OtherIsLeader = IsMyLeader(NewUnitId);
			}
			else
			{
				Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(3 ,
					Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit04_id);
				Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(4 , OldUnitId);

				NewUnitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit04_id;
				OtherIsLeader = IsMyLeader(NewUnitId);
			}
		}
		else if(oldIndex == 3)
		{
			OldUnitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit04_id;

			Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(4 , 
				Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit03_id);
			Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetUnitID(3 , OldUnitId);

			NewUnitId = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit03_id;
			OtherIsLeader = IsMyLeader(NewUnitId);
		}
		
		// If this unit was the leader, the leader index follows it to currentIndex+1. Otherwise,
		// if OtherIsLeader held, it is set to oldIndex+1; in any other case it is left alone.
		if(CurrentIsLeader)
		{
			Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetLeaderIndex(currentIndex + 1);
		}
		else if(OtherIsLeader)
		{
			Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetLeaderIndex(oldIndex + 1);
		}
	}

	private IEnumerator SetChangeLeader()
	{
		// Sets the leader by UnitId, then updates the icons. The chosen slot's circle is destroyed
		// and its model and party entry are marked leader; the other slots are cleared, skipping
		// null models.
		Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].SetleaderIndex(UnitId);
		PartyViewControllerV2 view = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>();
		for(int i = 0; i < 4; i++)
		{
			if(i == UniqUnitIndex)
			{
				//サークル削除
				Singleton<UnitChangeV2Instance>.Instance.DestroyLeaderCircle();

				//リーダーアイコン設定
				Singleton<UnitChangeV2Data>.Instance.UnitModels[i].isLeader = true;
				Singleton<UnitChangeV2Data>.Instance.UnitModels[i].SetLeaderIcon();
				view.Unit[i].GetComponent<PartyUnitControllerV2>().SetPlayserIcon(true);
			}
			else 
			{
				if(Singleton<UnitChangeV2Data>.Instance.UnitModels[i] == null) continue;
				Singleton<UnitChangeV2Data>.Instance.UnitModels[i].isLeader = false;
				view.Unit[i].GetComponent<PartyUnitControllerV2>().SetPlayserIcon(false);
			}
		}

		//バックボタン削除
		Singleton<BackButtonManager>.Instance.DeleteLastEvent();
		Singleton<UnitChangeV2Instance>.Instance.DestroyUnitPlayerChange();

		if(Singleton<UnitMainV2Data>.Instance.isSoloMulti && EventTimeManager.CheckRareMonsterEventTime()
			&& Singleton<GameDataManager>.Instance.userMultiFeverTimeNum != 0 
			&& EventTimeManager.CheckRareMonsterBonusFlag()
			&& Singleton<UnitMainV2Data>.Instance.EventType != GameDataManager.EventType.Raid)
		{
			Singleton<UnitMainV2Instance>.Instance.SetActiveFeverTimeInfo( true );
		}

		// isPlayerChange is cleared one frame later, so handlers still running in this frame still
		// see leader-pick mode.
		yield return 0;

		Singleton<UnitChangeV2Data>.Instance.isPlayerChange = false;
	}

	private bool IsMyLeader(long unitId = 0)
	{
		// An omitted or zero id is replaced by UnitId, so id 0 itself cannot be checked. The
		// result compares against the id GetleaderId returns for the current leaderIndex.
		if(unitId == 0) unitId = UnitId;
		return (Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].GetleaderId
		(Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].leaderIndex) == unitId);
	}

	private void UpdateUnitStatus()
	{
		// Callback from the detail screen. It refreshes the party view entry at UniqUnitIndex,
		// resets every existing unit model and calls SetGimmickBreak, then clears isOpenDetail so
		// input and Update resume.
		PartyViewControllerV2 view = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>();
		for(int i = 0; i < 4; i++)
		{
			if(i == UniqUnitIndex)
			{
				view.Unit[i].GetComponent<PartyUnitControllerV2>().UpdateUnitStatus();
			}
		}
		for(int i = 0;i < 4;i ++)
		{
			if(Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel == null) continue;
			Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().ResetUnitModel();
		}
		Singleton<UnitChangeControllerV2>.Instance.SetGimmickBreak();
		isOpenDetail = false;
	}

	public Vector3 GetRectTransformPosition()
	{
		// Returns the anchored position, not the world position used during drags; returns zero
		// before Awake has cached MyRect.
		if(MyRect == null) return Vector3.zero;
		return MyRect.anchoredPosition;
	}

	public void SetRectTransformPosition(Vector3 vec)
	{
		// Relies on Awake having run, since MyRect is not checked here.
		MyRect.anchoredPosition = vec;
	}
}
