/*
 * Builds and refreshes a job-craft gift board. It turns the cached gift and gift-map master data,
 * plus the ids the user has opened, into CraftJobData entries in
 * JobcraftDataManager.craftJobDataDic, then instantiates the board prefab, icons, rings and
 * buttons from them. Init creates the shared board root once, settles the selection and runs
 * MakeBoardCoroutine behind a loading window. Statuses are derived in MakeInitGiftData,
 * CheckCanOpenJobType spreads reachability per start type, and GiftButtonOnOff and
 * UnreleaseEffectOnOff recolour buttons and toggle effects from that result;
 * ChangeReleaseIconCorutine replays the same rules after a single gift is opened.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class JobcraftBoardMaker : MonoBehaviourCustom
{
	private BoardController ctrlBoard;
	private CraftBoardLineMaker lineMaker;
	private GiftButtonController ctrlGiftButton;
	public JobcraftPostEffect ctrlPosEffect;
	public GameObject majicSquareParent;
	public RectTransform swipBoardRt;
	/// <summary>  MagicSquare  </summary>
	private GameObject MagicSquare;
	/// <summary>  プレゼントボタン  </summary>
	private List<GiftButtonData> giftButtonList = new List<GiftButtonData>();
	/// <summary>  プレゼント解放済みデータ  </summary>
	public List<int> userOpenData = new List<int>();

	/// <summary>
	/// Must run before MakeBoard, because it fetches the sibling BoardController,
	/// CraftBoardLineMaker and GiftButtonController that the build coroutine uses. endAction runs
	/// only after the board is built and the loading window is destroyed.
	/// </summary>
	public void Init(Action endAction)
	{
		ctrlBoard = gameObject.GetComponent<BoardController>();
		lineMaker = gameObject.GetComponent<CraftBoardLineMaker>();
		ctrlGiftButton = gameObject.GetComponent<GiftButtonController>();
		// With no job type selected, GiftButtonOnOff takes the branch that gives every button
		// normal colours and makes it interactible.
		JobcraftDataManager.Instance.isSelectJobType = false;
		// The board root is created only on the first call and reused by later rebuilds; effectBg
		// is reparented under it.
		if(JobcraftObject.Instance.BoardObjRoot == null)
		{
			GameObject obj = Instantiate(JobcraftObject.Instance.BoardPre);
			obj.transform.SetParent(JobcraftObject.Instance.BoardParent.transform); 
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
			obj.AddComponent<DestroySceneObject>();
			JobcraftObject.Instance.BoardObjRoot = obj;
			JobcraftObject.Instance.LineObjRoot = (obj.GetComponent<BoardRootController>()).LineRootObj;
			JobcraftObject.Instance.effectBg.transform.SetParent(obj.transform);
			JobcraftObject.Instance.effectBg.transform.localPosition = new Vector3(650f, 650f, 0f);
			JobcraftObject.Instance.effectBg.transform.localScale = new Vector3(5f, 5f, 5f);
		}
		// Runs before MakeBoard, because MakeBoard reads selectBoartType and selectJobType after
		// this method has normalised them.
		CheckJobPointPriority();
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		MakeBoard(JobcraftDataManager.Instance.selectBoartType, JobcraftDataManager.Instance.selectJobType, () => {
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			endAction();
		});
	}

	/// <summary>
	/// Falls back to board type 1 when the selected board is not in OpenBoardData, re-applies the
	/// current board through SetSelectBoardType, and always resets the selected job type to 0.
	/// </summary>
	private void CheckJobPointPriority()
	{
		int jobType = 0;
		if(!Singleton<GameDataManager>.Instance.jobcraftData.OpenBoardData.Contains(JobcraftDataManager.Instance.selectBoartType))
		{
			JobcraftDataManager.Instance.SetSelectBoardType(1);
		}
		JobcraftDataManager.Instance.SetSelectBoardType(JobcraftDataManager.Instance.selectBoartType);
		JobcraftDataManager.Instance.SetSelectJobType(jobType);
	}

	/// <summary>
	/// Scans job categories 1 to 5 and returns the first whose data exists with a nonzero point.
	/// Example: category 1 null, category 2 point 0, category 3 point 5 returns 3. If none
	/// qualifies, lastJob is returned.
	/// </summary>
	private int GetSelectJobType(int lastJob, UserJobCategoryDataController jobCategoryData)
	{
		for(int i=1; i<=5; ++i)
		{
			UserJobCategoryData jobData = jobCategoryData.GetData(i);
			if(jobData == null) continue;
			if(jobData.point == 0) continue;
			return i;
		}
		return lastJob;
	}

	public void MakeBoard(int boardType, int lastSelectJob, Action endAction)
	{
		StartCoroutine(MakeBoardCoroutine(boardType, lastSelectJob, endAction));
	}

	/// <summary>
	/// isBoardMaking stays true for the whole rebuild and is cleared only after endAction has run.
	/// The old background and gift effects are destroyed and the button list is emptied before the
	/// board objects are deleted.
	/// </summary>
	private IEnumerator MakeBoardCoroutine(int boardType, int lastSelectJob, Action endAction)
	{
		JobcraftDataManager.Instance.isBoardMaking = true;
        ctrlGiftButton.StopButton();

		if(MagicSquare != null) Destroy(MagicSquare);
		MagicSquare = null;
		for(int i=0; i<giftButtonList.Count; ++i)
		{
			if(giftButtonList[i].effectObj != null) Destroy(giftButtonList[i].effectObj);
			giftButtonList[i].effectObj = null;
		}
		giftButtonList.Clear();

		yield return StartCoroutine(JobcraftObject.Instance.DeleteBoardObj());
		JobcraftObject.Instance.BoardObjRoot.transform.localScale = Vector3.one;
		// Waits one frame, because Unity defers Destroy to the end of the frame and the old
		// objects must be gone before new ones are built.
		yield return 0;

		// Gift data is built before the asset load, because MakeBoardObj, the line maker and
		// SetSwipeImage all read craftJobDataDic.
		MakeGiftData(boardType);
		// The board asset must be loaded before MakeBoardObj indexes posObjDic[boardType].
		yield return StartCoroutine(JobcraftAssetLoader.Instance.GetCraftBoardAsset(boardType));
		MakeBoardObj(boardType);
		lineMaker.MakeLine();
		JobcraftObject.Instance.CheckPosition();
		// In the tutorial the board focuses on release icon 6 instead of moving to the start
		// position of the last selected job.
		if(JobcraftDataManager.Instance.tutoData.isTutorial)
		{
		    StartCoroutine(ctrlBoard.FocusReleaseIcon(6));
		}
		else
		{
			ctrlBoard.MoveStartJobPos(lastSelectJob);
		}
		// Needs iconObj and the icon parents set by MakePoint, so it must follow MakeBoardObj.
		SetSwipeImage();

		endAction();
		JobcraftDataManager.Instance.isBoardMaking = false;
	}

	/// <summary>
	/// Builds the background, the position prefab and the icons, then adds rings and enables the
	/// gift buttons once every button exists.
	/// </summary>
	private void MakeBoardObj(int boardType)
	{
		MakeMagicSquare(boardType);
		GameObject prefab = (GameObject)Instantiate(JobcraftAssetLoader.Instance.posObjDic[boardType]);
		prefab.transform.SetParent(JobcraftObject.Instance.BoardObjRoot.transform);
        prefab.transform.localPosition = Vector3.zero;
        prefab.transform.localScale = Vector3.one;
		prefab.AddComponent<DestroySceneObject>();
		// GetComponentInChildren finds the prefab's own Transform first, so the foreach below
		// walks only its direct children.
		Transform tfArray = prefab.GetComponentInChildren<Transform>();
		// Icons are attached before rings are made.
		CheckAllPoint(boardType, prefab);
		foreach(Transform tf in tfArray)
		{
			tf.gameObject.layer = 10;
			// Children whose names satisfy HasString("d") receive a ring.
			if(tf.name.HasString("d"))
			{
				MakeRing(tf.gameObject);
			}
		}
		JobcraftObject.Instance.PosObj = prefab;
		GiftButtonOnOff(true);
	}

	/// <summary>
	/// Places points 1 to N, where N is the number of gift master entries for this board.
	/// </summary>
	private void CheckAllPoint(int boardType, GameObject obj)
	{
		int max = CacheManager.GiftMasterData[boardType.ToString()].Count;
		for(int i=1; i<=max; ++i)
		{
			FindPoint(i, obj);
		}
	}

	/// <summary>
	/// Searches every descendant, the root included, for the Transform named after the index padded
	/// to three digits; index 7 matches "007" and index 12 matches "012". Only the first match gets
	/// an icon. The layer is also set on each Transform visited before that match.
	/// </summary>
	private void FindPoint(int index, GameObject obj)
	{
		Transform[] sTfArray = obj.GetComponentsInChildren<Transform>();
		foreach(Transform tf in sTfArray)
		{
			tf.gameObject.layer = 10;
			if(tf.name == index.ToString().PadLeft(3, '0'))
			{
				MakePoint(tf.gameObject, JobcraftDataManager.Instance.craftJobDataDic[index]);
				break;
			}
		}
	}

	/// <summary>
	/// The background comes from the asset loader under majicSquareParent and is registered in both
	/// MagicSquare and JobcraftObject.MajicSquareObj.
	/// </summary>
	private void MakeMagicSquare(int boardId)
	{
		if(MagicSquare != null)
		{
			Destroy(MagicSquare);
			MagicSquare = null;
			JobcraftObject.Instance.MajicSquareObj = null;
		}
		GameObject obj = JobcraftAssetLoader.Instance.GetCraftBoardBg(boardId, majicSquareParent);
		JobcraftObject.Instance.MajicSquareObj = obj;
		obj.AddComponent<DestroySceneObject>();
		MagicSquare = obj;
	}

	/// <summary>
	/// The ring index comes from the parent's name with every "d" removed, so "d3" gives 3. The
	/// parent's x scale moves into the ring: the parent is reset to one, "outside" gets the old
	/// scale and "inside" gets it minus 0.5. A parent scale of 2 gives 2 and 1.5.
	/// </summary>
	private void MakeRing(GameObject parent)
	{
		int index = parent.name.Replace("d", string.Empty).ToInt32();
		float scale;
		GameObject obj;
		Transform tfArray;

		Vector3 localScale = parent.transform.localScale;
		scale = localScale.x;
		parent.transform.localScale = Vector3.one;

		obj = Instantiate(JobcraftObject.Instance.RingPre);
		obj.transform.SetParent(parent.transform);
		obj.transform.localPosition = new Vector3(0, 0, 1);
		obj.transform.localScale = Vector3.one;
		tfArray = obj.GetComponentInChildren<Transform>();
		foreach(Transform tf in tfArray)
		{
			if(tf.name == "outside")
			{
				tf.localScale = new Vector3(scale, scale, scale);
			}
			else if(tf.name == "inside")
			{
				tf.localScale = new Vector3(scale - 0.5f, scale - 0.5f, scale - 0.5f);
			}
		}

		// Rings listed in breakRingData get their object and Animator attached; a ring already
		// broken is hidden at once.
		if(JobcraftDataManager.Instance.breakRingData.ContainsKey(index))
		{
			JobcraftDataManager.Instance.breakRingData[index].obj = obj;
			JobcraftDataManager.Instance.breakRingData[index].anim = obj.GetComponent<Animator>();
			if(JobcraftDataManager.Instance.breakRingData[index].IsBreak) JobcraftDataManager.Instance.breakRingData[index].obj.SetActive(false);
		}
	}

	/// <summary>
	/// Sizes the board RectTransform from the extreme icons' parents. The width is twice the x span
	/// between the right and left icons, divided by the canvas scale. Right x 400, left x -400 and
	/// a canvas scale of 0.5 give 1600 / 0.5 = 3200; the height uses the high and low icons the
	/// same way.
	/// </summary>
	private void SetSwipeImage()
	{
		GameObject rightObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.rightObjKey].iconObj;
		GameObject leftObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.leftObjKey].iconObj;
		GameObject highObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.highObjKey].iconObj;
		GameObject lowObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.lowObjKey].iconObj;

		float width = ((rightObj.transform.parent.transform.localPosition.x) - (leftObj.transform.parent.transform.localPosition.x)) * 2.0f;
		float height = ((highObj.transform.parent.transform.localPosition.y) - (lowObj.transform.parent.transform.localPosition.y)) * 2.0f;
		float scale = Singleton<GameUIManager>.Instance.Canvas.transform.localScale.x;
		RectTransform rt = JobcraftObject.Instance.BoardObjRoot.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(width / scale, height / scale);
	}

	/// <summary>
	/// Only status 1 or 2 icons get a LimitingDistanceClick and a GiftButtonData entry. Status 2
	/// also gets a white disabled colour and the unreleased effect. Every icon records its parent's
	/// local position and iconObj, which SetSwipeImage and ChangeIcon read.
	/// </summary>
	private void MakePoint(GameObject parent, CraftJobData newJobData)
	{
		GameObject obj = JobcraftObject.Instance.GetIconPrefab(newJobData, newJobData.status, parent, 150);
		obj.AddComponent<DestroySceneObject>();
		LimitingDistanceClick btn = null;

		if(newJobData.status == 1 || newJobData.status == 2)
		{
			Vector3 pos = Vector3.one;
			pos.z = -1;
			obj.transform.localPosition = pos;
			obj.transform.localScale = Vector3.one;
			obj.layer = 10;

			btn = obj.AddComponent<LimitingDistanceClick>();
			if(newJobData.status == 2) btn.DisabledColor = Color.white;
		}

		if(btn != null)
		{
			GiftButtonData setButton = new GiftButtonData();
			setButton.status = newJobData.status;
			setButton.canOpenJob = newJobData.canOpenJobTypeList;
			setButton.button = btn;
			if(newJobData.status == 2) setButton.effectObj = MakeUnreleaseEffect(obj);
			ctrlGiftButton.CtrlGiftButton(btn, newJobData);
			giftButtonList.Add(setButton);
		}

		newJobData.parentLocalPos = parent.transform.localPosition;
		newJobData.iconObj = obj;
	}

	/// <summary>  エフェクト生成  </summary>
	private GameObject MakeUnreleaseEffect(GameObject parent)
	{
		GameObject returnObj = Instantiate(JobcraftObject.Instance.iconEffect);
		returnObj.transform.SetParent(parent.transform);
		returnObj.transform.localPosition = new Vector3(0f, 0f, 1f);
		returnObj.transform.localScale = Vector3.one;
		return returnObj;
	}

	/// <summary>  プレゼントの操作可否  </summary>
	public void GiftButtonOnOff(bool isOn, bool isRelease = false)
	{
		// With a job type selected and isOn true, a button keeps the normal colours if it is
		// status 2 or its canOpenJob holds the selected job type, and takes the NoSelect colours
		// otherwise; isOn false only disables interaction. With no selection, every button gets
		// normal colours and is made interactible whatever isOn is.
		if(JobcraftDataManager.Instance.isSelectJobType)
		{
			for(int i=0; i<giftButtonList.Count; ++i)
			{
				// Entries whose button was destroyed are removed, and i is decremented so the
				// entry that shifts into slot i is not skipped.
				if(giftButtonList[i].button == null)
				{
					giftButtonList.RemoveAt(i);
					--i;
					continue;
				}
				
				if(isOn) //「押すとき、受け取れるかによってボタンの画像（色）を変更する」
				{
					if(giftButtonList[i].status == 2 || giftButtonList[i].canOpenJob.Contains(JobcraftDataManager.Instance.selectJobType))
					{
						giftButtonList[i].button.NormalColor = JobCraftColors.NormalColor;
						giftButtonList[i].button.PressColor = JobCraftColors.PressColor;
					}
					else
					{
						giftButtonList[i].button.NormalColor = JobCraftColors.NoSelectNormalColor;
						giftButtonList[i].button.PressColor = JobCraftColors.NoSelectPressColor;
					}
				}
				else if(!isOn)
				{
					giftButtonList[i].button.Interactible = isOn;
				}
			}
		}
		else
		{
			for(int i=0; i<giftButtonList.Count; ++i)
			{
				if(giftButtonList[i].button == null)
				{
					giftButtonList.RemoveAt(i);
					--i;
					continue;
				}
				giftButtonList[i].button.NormalColor = JobCraftColors.NormalColor;
				giftButtonList[i].button.PressColor = JobCraftColors.PressColor;
				giftButtonList[i].button.Interactible = true;
			}
		}
		// Passing isRelease true leaves the effects as they are.
		if(!isRelease) UnreleaseEffectOnOff(isOn);
	}

	/// <summary>  プレゼントの操作可否(エフェクト)  </summary>
	private void UnreleaseEffectOnOff(bool isOn)
	{
		// Every effect is switched off first. When isOn is true, an effect is shown again only if
		// its canOpenJob contains the selected job type; when isOn is false, all effects stay off.
		// With no selection, every effect is switched off and then on.
		if(JobcraftDataManager.Instance.isSelectJobType)
		{
			for(int i=0; i<giftButtonList.Count; ++i)
			{
				if(giftButtonList[i].button == null)
				{
					giftButtonList.RemoveAt(i);
					--i;
					continue;
				}
				giftButtonList[i].EffectOnOff(false);
			}
			for(int i=0; i<giftButtonList.Count; ++i)
			{
				if(giftButtonList[i].button == null)
				{
					giftButtonList.RemoveAt(i);
					--i;
					continue;
				}

				if(isOn) //「押すとき、受け取れるかによってボタンの画像（色）を変更する」
				{
					if(giftButtonList[i].canOpenJob.Contains(JobcraftDataManager.Instance.selectJobType))
					{
						giftButtonList[i].EffectOnOff(isOn);
					}
					else
					{
						giftButtonList[i].EffectOnOff(!isOn);
					}
				}
				else if(!isOn)
				{
					giftButtonList[i].EffectOnOff(isOn);
				}
			}
		}
		else
		{
			for(int i=0; i<giftButtonList.Count; ++i)
			{
				if(giftButtonList[i].button == null)
				{
					giftButtonList.RemoveAt(i);
					--i;
					continue;
				}
				giftButtonList[i].EffectOnOff(false);
			}
			for(int i=0; i<giftButtonList.Count; ++i)
			{
				giftButtonList[i].EffectOnOff(true);
			}
		}
	}/// <summary>  プレゼント情報の生成  </summary>
	/// <summary>
	/// Fills userOpenData with the ids saved for the currently selected board type. In the tutorial
	/// it stays empty, so no gift counts as opened.
	/// </summary>
	private void MakeGiftData(int boardType)
	{
		userOpenData.Clear();
		if(JobcraftDataManager.Instance.tutoData.isTutorial == false)
		{
			if(Singleton<GameDataManager>.Instance.jobcraftData.Data.ContainsKey(JobcraftDataManager.Instance.selectBoartType))
			{
				int userDataCount = Singleton<GameDataManager>.Instance.jobcraftData.Data[JobcraftDataManager.Instance.selectBoartType].Count;
				for(int i=0; i<userDataCount; ++i)
				{
					userOpenData.Add(Singleton<GameDataManager>.Instance.jobcraftData.Data[JobcraftDataManager.Instance.selectBoartType][i].id);
				}
			}
		}
		MakeInitGiftData(boardType, userOpenData);
	}

	/// <summary>
	/// craftJobDataDic is keyed by 1-based position i, matching the string keys of the gift master.
	/// Any nonzero startType gives status 0; otherwise the status is 1 if userOpenData holds i and
	/// 3 if not. Gifts with a keyGift are grouped by key for ring handling.
	/// </summary>
	private void MakeInitGiftData(int boardType, List<int> userOpenData)
	{
		Dictionary<int, List<int>> ringListDic = new Dictionary<int, List<int>>();
		int giftCount = CacheManager.GiftMasterData[boardType.ToString()].Count;
		for(int i=1; i<=giftCount; ++i)
		{
			int id = CacheManager.GiftMasterData[boardType.ToString()][i.ToString()].id;
			CraftJobData newData = new CraftJobData();
			newData.boardType = boardType;
			newData.startType = CacheManager.GiftMapMasterData[id.ToString()].start;
			newData.index = i;
			newData.division = CacheManager.GiftMapMasterData[id.ToString()].division;
			newData.keyGift = CacheManager.GiftMapMasterData[id.ToString()].keygift;
			
			if(newData.keyGift != 0)
			{
			    if(ringListDic.ContainsKey(newData.keyGift) == false)
			    {
			    	List<int> setRingList = new List<int>();
			    	setRingList.Add(newData.index);
			    	ringListDic.Add(newData.keyGift, setRingList);
			    }
				else
				{
					ringListDic[newData.keyGift].Add(newData.index);
				}
			}
			
			// There are six connection slots; 0 marks an empty slot and is skipped everywhere.
			newData.connectIdList.Add(CacheManager.GiftMapMasterData[id.ToString()].connect_id1);
			newData.connectIdList.Add(CacheManager.GiftMapMasterData[id.ToString()].connect_id2);
			newData.connectIdList.Add(CacheManager.GiftMapMasterData[id.ToString()].connect_id3);
			newData.connectIdList.Add(CacheManager.GiftMapMasterData[id.ToString()].connect_id4);
			newData.connectIdList.Add(CacheManager.GiftMapMasterData[id.ToString()].connect_id5);
			newData.connectIdList.Add(CacheManager.GiftMapMasterData[id.ToString()].connect_id6);
			
			if(newData.startType != 0)
			{
		    	newData.status = 0;
			}
			else
			{
				newData.status = userOpenData.Contains(i) ? 1 : 3;
			}
			
			// Add throws on a duplicate key, so craftJobDataDic and breakRingData must be empty
			// when this runs.
			JobcraftDataManager.Instance.craftJobDataDic.Add(i, newData);
		}

		Dictionary<int, CraftJobData> jobDataDic = JobcraftDataManager.Instance.craftJobDataDic;
		// A ring counts as broken only if every index in its group is opened. Group {4,5,9} with
		// userOpenData {4,5} stays unbroken; adding 9 breaks it.
		foreach(int index in ringListDic.Keys)
		{
			RimitRingData setRingData = new RimitRingData();
			setRingData.IsBreak = true;
			JobcraftDataManager.Instance.breakRingData.Add(index, setRingData);
			for(int i=0; i<ringListDic[index].Count; ++i)
			{
				if(userOpenData.Contains(ringListDic[index][i]) == false)
				{
					JobcraftDataManager.Instance.breakRingData[index].IsBreak = false;
					break;
				}
			}
		}

		// Promotes status 3 to 2 when a neighbour has status 0 or 1 and the ring rules allow it.
		// If neither is keyed, promotion is direct. If only this gift is keyed, it needs a higher
		// division than the neighbour. If the neighbour is keyed and this gift has a lower
		// division, this gift must be unkeyed or its own ring broken. In every other case the
		// neighbour's ring must be broken.
		foreach(CraftJobData data in jobDataDic.Values)
		{
			if(data.status != 3) continue;
			for(int i=0; i<data.connectIdList.Count; ++i)
			{
				if(data.connectIdList[i] == 0) continue;
                if(jobDataDic[data.connectIdList[i]].status == 0 || jobDataDic[data.connectIdList[i]].status == 1)
                {
					if(jobDataDic[data.connectIdList[i]].keyGift == 0)
					{
						if(data.keyGift == 0) 
			            {
							data.status = 2;
						}
						else
						{
							if(data.division > jobDataDic[data.connectIdList[i]].division)
							{
								data.status = 2;
							}
						}
					}
					else
					{
						if(data.division < jobDataDic[data.connectIdList[i]].division)
						{
							if(data.keyGift == 0) 
			                {
								data.status = 2;
							}
							else
							{
								if(JobcraftDataManager.Instance.breakRingData[data.keyGift].IsBreak)
								{
									data.status = 2;
								}
							}
						}
						else
						{
							if(JobcraftDataManager.Instance.breakRingData[jobDataDic[data.connectIdList[i]].keyGift].IsBreak)
							{
								data.status = 2;
							}
						}
					}
				}
			}
		}
		CheckJobConnect();
	}

	/// <summary>
	/// Takes the first index found for each nonzero start type and floods reachability for that
	/// start type from it.
	/// </summary>
	private void CheckJobConnect()
	{
		Dictionary<int, CraftJobData> jobDataDic = JobcraftDataManager.Instance.craftJobDataDic;
		Dictionary<int, int> startTypeDic = new Dictionary<int, int>();
		foreach(CraftJobData jData in JobcraftDataManager.Instance.craftJobDataDic.Values)
		{
			if(jData.startType != 0 && startTypeDic.ContainsKey(jData.startType) == false)
				startTypeDic.Add(jData.startType, jData.index);
		}
		foreach(int startType in startTypeDic.Keys)
		{
			CheckCanOpenJobType(startType, startTypeDic[startType], startTypeDic[startType], jobDataDic);
		}
	}

	/// <summary>
	/// Adds startType to the node's canOpenJobTypeList; returning when it is already present stops
	/// cycles. Nodes with status 2 or 3 are marked but pass nothing on. fromIndex only blocks
	/// stepping straight back.
	/// </summary>
	private void CheckCanOpenJobType(int startType, int index, int fromIndex, Dictionary<int, CraftJobData> dataDic)
	{
		if(dataDic[index].canOpenJobTypeList.Contains(startType)) return;
		if(dataDic[index].startType != 0) dataDic[index].canOpenJobTypeList.Add(startType);
		else dataDic[index].canOpenJobTypeList.Add(startType);

        if(dataDic[index].status == 2 || dataDic[index].status == 3) return;

		for(int i=0; i<dataDic[index].connectIdList.Count; ++i)
		{
			int connectIndex = dataDic[index].connectIdList[i];
			if(connectIndex == 0) continue;
			if(dataDic[connectIndex].index == fromIndex) continue;
			// Open neighbours are entered freely unless a key ring is in the way. Moving from a
			// higher division into a keyed neighbour needs that neighbour's ring broken, and
			// moving from a keyed node into a higher division needs its own ring broken.
			if(dataDic[connectIndex].status == 0 || dataDic[connectIndex].status == 1)
			{
				if(dataDic[connectIndex].keyGift != 0)
				{
					if(dataDic[index].division > dataDic[connectIndex].division)
					{
						if(JobcraftDataManager.Instance.breakRingData[dataDic[connectIndex].keyGift].IsBreak)
						{
							CheckCanOpenJobType(startType, dataDic[connectIndex].index, index, dataDic);
						}
					}
					else
					{
						CheckCanOpenJobType(startType, dataDic[connectIndex].index, index, dataDic);
					}
				}
				else if(dataDic[index].keyGift != 0)
				{
					if(dataDic[index].division < dataDic[connectIndex].division)
					{
						if(JobcraftDataManager.Instance.breakRingData[dataDic[index].keyGift].IsBreak)
						{
							CheckCanOpenJobType(startType, dataDic[connectIndex].index, index, dataDic);
						}
					}
					else
					{
						CheckCanOpenJobType(startType, dataDic[connectIndex].index, index, dataDic);
					}
				}
				else
				{
					CheckCanOpenJobType(startType, dataDic[connectIndex].index, index, dataDic);
				}
			}
			else if(dataDic[index].status == 0 || dataDic[index].status == 1)
			{
				// Status 2 neighbours are also marked under the same ring rules, so reachable
				// unreleased gifts learn which start types can open them.
				if(dataDic[connectIndex].status == 2)
				{
					if(dataDic[index].keyGift != 0)
					{
						if(dataDic[index].division < dataDic[connectIndex].division)
						{
							if(JobcraftDataManager.Instance.breakRingData[dataDic[index].keyGift].IsBreak)
							{
								CheckCanOpenJobType(startType, dataDic[connectIndex].index, index, dataDic);
							}
						}
						else
						{
							CheckCanOpenJobType(startType, dataDic[connectIndex].index, index, dataDic);
						}
					}
					else if(dataDic[connectIndex].keyGift != 0)
					{
						if(dataDic[index].division > dataDic[connectIndex].division)
						{
							if(JobcraftDataManager.Instance.breakRingData[dataDic[connectIndex].keyGift].IsBreak)
							{
								CheckCanOpenJobType(startType, dataDic[connectIndex].index, index, dataDic);
							}
						}
						else
						{
							CheckCanOpenJobType(startType, dataDic[connectIndex].index, index, dataDic);
						}
					}
					else
					{
						CheckCanOpenJobType(startType, dataDic[connectIndex].index, index, dataDic);
					}
				}
			}
		}
	}

    public void ChangeReleaseIcon(int index)
    {
        StartCoroutine(ChangeReleaseIconCorutine(index));
    }

	/// <summary>
	/// Records the opened index, swaps its icon to status 1 and checks its ring, waiting one second
	/// if the ring breaks. It then promotes newly adjacent status 3 gifts, rebuilds reachability
	/// and refreshes the buttons.
	/// </summary>
	public IEnumerator ChangeReleaseIconCorutine(int index)
	{
		Dictionary<int, CraftJobData> dataDic = JobcraftDataManager.Instance.craftJobDataDic;
		Dictionary<string, GiftDataModel> masterData = CacheManager.GiftMasterData[dataDic[index].boardType.ToString()];
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobStatusUnlock);
	    userOpenData.Add(index);
		ChangeIcon(index, 1);
		/// CHECK Ring Unlock
		if(dataDic[index].keyGift != 0)
		{
			bool isBreakRing = true;
			// The ring breaks when no gift with the same keyGift is still status 2 or 3.
			foreach(string idx in masterData.Keys)
			{
				int id = masterData[idx].id;
				int mIndex = masterData[idx].index;
				GiftMapDataModel model = CacheManager.GiftMapMasterData[id.ToString()];
				if(model.keygift == dataDic[index].keyGift)
				{
					if(dataDic.ContainsKey(mIndex))
					{
						if(dataDic[mIndex].status == 2 || dataDic[mIndex].status == 3)
						{
							isBreakRing = false;
							break;
						}
					}
				}
			}
			if(isBreakRing)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobMapUnlock);
				JobcraftDataManager.Instance.breakRingData[dataDic[index].keyGift].IsBreak = true;
				// anim is the Animator that MakeRing stored for this ring.
				JobcraftDataManager.Instance.breakRingData[dataDic[index].keyGift].anim.SetBool("Break", true);
				yield return new WaitForSeconds(1f);
			}
		}

		/// CHECK Job Connect
		foreach(CraftJobData data in dataDic.Values)
		{
			// Uses the same promotion rules as MakeInitGiftData, but applies them through
			// ChangeIcon so the icon is rebuilt along with the status.
			if(data.status != 3) continue;
			for(int i=0; i<data.connectIdList.Count; ++i)
			{
				if(data.connectIdList[i] == 0) continue;
                if(dataDic[data.connectIdList[i]].status == 0 || dataDic[data.connectIdList[i]].status == 1)
                {
					if(dataDic[data.connectIdList[i]].keyGift == 0)
					{
						if(data.keyGift == 0) 
			            {
							ChangeIcon(data.index, 2);
						}
						else
						{
							if(data.division > dataDic[data.connectIdList[i]].division)
							{
								ChangeIcon(data.index, 2);
							}
						}
					}
					else
					{
						if(data.division < dataDic[data.connectIdList[i]].division)
						{
							if(data.keyGift == 0) 
			                {
								ChangeIcon(data.index, 2);
							}
							else
							{
								if(JobcraftDataManager.Instance.breakRingData[data.keyGift].IsBreak)
								{
									ChangeIcon(data.index, 2);
								}
							}
						}
						else
						{
							if(JobcraftDataManager.Instance.breakRingData[dataDic[data.connectIdList[i]].keyGift].IsBreak)
							{
								ChangeIcon(data.index, 2);
							}
						}
					}
				}
			}
		}
		// The lists must be cleared, because CheckCanOpenJobType returns as soon as a start type
		// is already present and would otherwise spread nothing new.
		foreach(CraftJobData data in dataDic.Values)
		{
			data.canOpenJobTypeList.Clear();
		}
		CheckJobConnect();
		GiftButtonOnOff(true);
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Replaces a gift's icon under the same parent for the new status, creating a button for
	/// status 1 or 2 and the effect for status 2. The new icon is hidden and effects are off while
	/// the open effect plays; afterwards the icon is shown and the effects are re-evaluated.
	/// </summary>
	private void ChangeIcon(int index, int status)
	{
		CraftJobData jobData = JobcraftDataManager.Instance.craftJobDataDic[index];
		Transform parent = jobData.iconObj.transform.parent;
		Destroy(jobData.iconObj);
		jobData.iconObj = null;
		GameObject obj = JobcraftObject.Instance.GetIconPrefab(jobData, status, parent.gameObject, 150);
		LimitingDistanceClick btn = null;

		if(status == 1 || status == 2)
		{
			obj.transform.localPosition = new Vector3(0, 0, -1);
			obj.transform.localScale = Vector3.one;
			obj.layer = 10;
			
			btn = obj.AddComponent<LimitingDistanceClick>();
		}

		jobData.status = status;
		jobData.iconObj = obj;

		if(btn != null)
		{
			GiftButtonData setButton = new GiftButtonData();
			setButton.status = jobData.status;
			setButton.canOpenJob = jobData.canOpenJobTypeList;
			setButton.button = btn;
			if(status == 2) setButton.effectObj = MakeUnreleaseEffect(obj);
			ctrlGiftButton.CtrlGiftButton(btn, jobData);
			giftButtonList.Add(setButton);
		}
		
		UnreleaseEffectOnOff(false);
		jobData.iconObj.SetActive(false);
		StartCoroutine(MakeGiftOpenEffect(parent, ()=> {
			jobData.iconObj.SetActive(true);
			UnreleaseEffectOnOff(true);
		}));
	}

	/// <summary>
	/// The open effect lives for 0.5 seconds under the icon's parent and is destroyed before
	/// endAction runs.
	/// </summary>
	private IEnumerator MakeGiftOpenEffect(Transform parent, Action endAction)
	{
		GameObject obj = Instantiate(JobcraftObject.Instance.giftOpenEffect);
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		yield return new WaitForSeconds(0.5f);
		Destroy(obj);
		endAction();
	}
}
