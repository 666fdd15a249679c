/*
 * Creates and destroys the board's main UI object. Both create paths run as coroutines that wait
 * one frame, place the prefab under the game UI canvas, and then initialise the board manager. A
 * normal open passes the quest details and reuses an existing object unless asked to recreate it.
 * A link open always destroys the object, rebuilds it and then focuses the linked content.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;


public class BBSInstance : Singleton<BBSInstance> {
	public GameObject BBSMainPrefab;

	public GameObject BBSMain { get; private set; }

	public void CreateBBSMain( int quest_id, GameDataManager.QuestType quest_type, int difficultyID, GameDataManager.EventType eventType, int story_id = 0, bool isReCreate = false ) {
		StartCoroutine( CreateBBSMainCoroutine( quest_id, quest_type, difficultyID, eventType, story_id, isReCreate ) );
	}

	private IEnumerator CreateBBSMainCoroutine( int quest_id, GameDataManager.QuestType quest_type, int difficultyID, GameDataManager.EventType eventType, int story_id, bool isReCreate ) {

		// reCreate時は既存のものを破棄
		if( isReCreate ) {
			DestoryBBSMain();
		}
		
		// Unity applies Destroy at the end of the frame, so this wait lets the old object go away
		// before a new one is created.
		yield return 0;
		
		if ( BBSMain == null ) {
			BBSMain = (GameObject)Instantiate(BBSMainPrefab);
			BBSMain.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(BBSMain, Vector3.one);
		}

		Singleton<BBS.BBSManager>.Instance.Init( quest_id, quest_type, difficultyID, eventType, story_id );
	}
	
	public void CreateBBSMainFromLink( string url ) {
		StartCoroutine( CreateBBSMainFromLinkCoroutine( url ) );
	}
	
	private IEnumerator CreateBBSMainFromLinkCoroutine( string url ) {
		DestoryBBSMain();
		
		yield return 0;
		
		BBSMain = (GameObject)Instantiate(BBSMainPrefab);
		BBSMain.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(BBSMain, Vector3.one);
		
		Singleton<BBS.BBSManager>.Instance.InitAndFocusFromLink( url );
	}

	public void DestoryBBSMain() {
		if( BBSMain != null ) {
			Destroy( BBSMain );
		}
		BBSMain = null;
	}

	public BBSQuestData GetBBSQuestData( string url ) {
		return BBSLinkQuestInfo.GetBBSQuestData( url );
	}
}
