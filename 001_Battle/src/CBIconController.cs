/*
 * Sets up one board icon in the board-change carousel. It places the loaded icon asset under
 * iconParent, shows the board's name from master data, and turns on the selected and completed
 * markers only when they apply. One frame later it attaches a swipe handler wired to the shared
 * ChangeBoardUIController. Every frame it shrinks the item by how far its world x is from zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class CBIconController : MonoBehaviourCustom
{
	//iconオブジェクトの親
	private int boardId;
	public GameObject iconParent;
	public GameObject compObj;
	public GameObject selectObj;
	public Text boardNameText;
	public float posX;
	public float scale = 1;


	//squareの生成
	public void Setup(int _boardId,ChangeBoardUIController ctrlChangeBoardUI)
	{
		boardId = _boardId;
		var instance = JobcraftAssetLoader.Instance.GetBoardIcon(_boardId, iconParent, ctrlChangeBoardUI);
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localScale = Vector3.one;


		boardNameText.text = CacheManager.CraftBoardMasterData[boardId.ToString()].name;

		//指定ボードが選択されているボードか判定
		selectObj.SetActive(false);
		if (JobcraftDataManager.Instance.selectBoartType == boardId)
		{
			selectObj.SetActive(true);
		}

		//指定ボードが完成しているボードか判定
		compObj.SetActive(false);
		if (Singleton<GameDataManager>.Instance.jobcraftData.CompBoardData.Contains(boardId))
		{
			compObj.SetActive(true);
		}

		// The swipe handler is added one frame later, so the controller's rightObj, leftObj and
		// boardIconObjDic are read at that point rather than during Setup.
		StartCoroutine(SetSwipe(instance, ctrlChangeBoardUI));
	}

	//swipeを取れるようにする
	private IEnumerator SetSwipe(GameObject obj, ChangeBoardUIController ctrlChangeBoardUI)
	{
		yield return 0;
		var boardSwipe = obj.AddComponent<ChangeBoardIconSwipe>();
		// Drags on this icon move the parent row, not the icon alone.
		boardSwipe.swipeObj = transform.parent.gameObject;
		boardSwipe.ctrlChangeBoardUI = ctrlChangeBoardUI;
		boardSwipe.boardId = boardId;
		boardSwipe.rightObj = ctrlChangeBoardUI.rightObj;
		boardSwipe.leftObj = ctrlChangeBoardUI.leftObj;
		boardSwipe.boardIconObjDic = ctrlChangeBoardUI.boardIconObjDic;
	}

	//中心より離れたら小さくする
	private void CheckScale()
	{
		posX = transform.position.x;
		var range = 100.0f;
		// Scale falls with the square of world x: x = 5 gives 1 - 25/100 = 0.75, and any |x| of 10
		// or more clamps to 0.
		scale = -posX * posX / range + 1;
		if (scale <= 0)
		{
			scale = 0;
		}

		transform.localScale = new Vector3(scale, scale, scale);
	}

	private void Update()
	{
		CheckScale();
	}
}
