/*
 * Shows the stories of the chapter or event selected in OtherPastStoryController. Unlocked entries
 * open the adventure scene and locked entries cannot be pressed. Init reads and clears
 * PastStoryData.isPastStory, fills Content for the current story type and sets the header. It also
 * registers a back action that waits for this list's closing animation, reopens the chapter list
 * and destroys this object. On a return from an adventure, the main-story path restores the scroll
 * position that StoryButton saved before leaving.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Events;

public class AllStoryListController : MonoBehaviourCustom
{
	public GameObject Content;
	public GameObject StoryListPre;
	public GameObject StoryChapterObj;
	public GameObject EventListPre;
	public GameObject EventChapterObj;
	public Text ChapterText;

	// 過去シナリオから帰還するか
	private bool isPrevAdv = false;
	public void Init()
	{
		// The flag is consumed here, so only the first list built after a return from an adventure
		// restores the old scroll position.
		if (Singleton<GameDataManager>.Instance.PastStoryData.isPastStory) {
			isPrevAdv = true;
			Singleton<GameDataManager>.Instance.PastStoryData.isPastStory = false;
		}
		// Main stories are built in a coroutine because the position restore waits one frame.
		// Event stories are built at once and never restore the position.
		if (( int )Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType == ( int )OtherManager.StoryType.MAIN_STORY) {
			StartCoroutine(SetMainStory());
		} else {
			SetEventStory();
		}
		SetChapterObj();

		// The back button stays disabled while ListFlag animates to false. It is then re-enabled,
		// a new chapter list is built and initialised, and this list is destroyed.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			OnEventWaitAnimator waitanima = gameObject.GetComponent< OnEventWaitAnimator>();
			waitanima.WaitBooleanEndEvent("ListFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton< OtherPastStoryController>.Instance.InstanceChapterList().GetComponent< AllChapterListController>().Init();
				Destroy(gameObject);
			});
		}, null);
	}

	/// <summary>
	/// Reads CurrentChapter's unlocked stories from MainStoryData, then its locked story from
	/// LastMainStoryData. Each key is a past-story id, and it is also the key into
	/// AdventurePastMasterData["1"] for the displayed name.
	/// </summary>
	private IEnumerator SetMainStory()
	{
		// 開放されたストーリーの挿絵リストを生成
		if ( Singleton< OtherPastStoryController>.Instance.MainStoryData.ContainsKey(Singleton< OtherPastStoryController>.Instance.CurrentChapter)) {
			foreach(KeyValuePair<int, List<int>> data in Singleton< OtherPastStoryController>.Instance.MainStoryData[Singleton< OtherPastStoryController>.Instance.CurrentChapter]) {
				// プレファブクローン
				GameObject obj = Instantiate(StoryListPre);
				Transform[] tr = obj.GetComponentsInChildren< Transform>(true);
				// 挿絵ボタンをリストに入れる
				obj.transform.SetParent(Content.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform( obj, Vector3.one );
				// 挿絵ボタン初期化
				obj.GetComponent< PastStoryButtonController>().StoryButton( data.Key, Content.transform, gameObject );
				obj.GetComponent< PastStoryButtonController>().SetButtonInteractible( true );
				// 挿絵ボタンのテキスト初期化
				foreach (Transform child in tr) {
					if (child.name == "StoryNameText") {
						child.GetComponent< Text>().text = CacheManager.AdventurePastMasterData["1"][data.Key.ToString()].story_name;
					}
				}
			}
		}
		// ロックされた時のストーリーの挿絵リストの生成
		if ( Singleton< OtherPastStoryController>.Instance.LastMainStoryData.ContainsKey(Singleton< OtherPastStoryController>.Instance.CurrentChapter)) {
			foreach(KeyValuePair<int, int> data in Singleton< OtherPastStoryController>.Instance.LastMainStoryData[Singleton< OtherPastStoryController>.Instance.CurrentChapter]) {
				// プレファブクローン
				GameObject obj = Instantiate(StoryListPre);
				Transform[] tr = obj.GetComponentsInChildren< Transform>(true);
				// 挿絵ボタンをリストに入れる
				obj.transform.SetParent(Content.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform( obj, Vector3.one );
				// 挿絵ボタンをロック状態に設定
				obj.GetComponent< PastStoryButtonController>().SetButtonInteractible( false );
				// 挿絵ボタンのテキスト設定
				foreach (Transform child in tr) {
					if (child.name == "StoryNameText") {
						child.GetComponent< Text>().text = CacheManager.AdventurePastMasterData["1"][data.Key.ToString()].story_name;
					}
				}
			}
		}	
		//　前回の過去一覧から帰って来た場合に中央に表示しているストーリーAの位置に戻す処理
		yield return 0;
		// After the one-frame wait, Content's y is set back to the world position that StoryButton
		// stored in PrevScenarioPosY. The x and z positions are kept.
		if (isPrevAdv) {
			Content.transform.position = new Vector3(Content.transform.position.x, Singleton<GameDataManager>.Instance.PastStoryData.PrevScenarioPosY, Content.transform.position.z);
		} 
	}
	/// <summary>
	/// Requires CurrentEvent to be a key of EventStoryData. Stories are sorted by ascending base
	/// story id. Locked ones are disabled without a click handler, and unlocked ones get
	/// StoryButton with their id.
	/// </summary>
	private void SetEventStory()
	{
		// 開放されたストーリーの挿絵リストを生成
		// ストーリーの挿絵リストをソート
		var sortStorys = new List<KeyValuePair< int, OtherPastStoryController.EventStoryInfo>>( Singleton<OtherPastStoryController>.Instance.EventStoryData[Singleton<OtherPastStoryController>.Instance.CurrentEvent].story);
		sortStorys.Sort(delegate(KeyValuePair<int, OtherPastStoryController.EventStoryInfo> x, KeyValuePair<int, OtherPastStoryController.EventStoryInfo> y) {
			return x.Key - y.Key;
		});
		foreach(KeyValuePair< int, OtherPastStoryController.EventStoryInfo> data in sortStorys) {
			// プレファブクローン
			GameObject obj = Instantiate(EventListPre);
			PastStoryButtonController ctrlBtn = obj.GetComponent< PastStoryButtonController>();
			if (data.Value.isLock) {
				// 挿絵ボタンをロック状態に設定
				ctrlBtn.SetButtonInteractible( false );
			} else {
				// 挿絵ボタン初期化
				ctrlBtn.StoryButton( data.Key, Content.transform, gameObject );
				ctrlBtn.SetButtonInteractible( true );
			}
			// 挿絵テキスト
			Transform[] tr = obj.GetComponentsInChildren< Transform>(true);
			// 挿絵ボタンをリストに入れる
			obj.transform.SetParent(Content.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform( obj, Vector3.one );
			// 挿絵名テキスト設定
			foreach (Transform child in tr) {
				if (child.name == "StoryNameText") {
					child.GetComponent< Text>().text = data.Value.name;
				}
			}
		}
	}

	/// <summary>
	/// The header shows 第N章 for a main chapter, for example 第2章 when CurrentChapter is 2, or the
	/// event's name for an event. The two chapter objects are toggled to match.
	/// </summary>
	private void SetChapterObj()
	{
		if (( int )Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType == ( int )OtherManager.StoryType.MAIN_STORY) {
			StoryChapterObj.SetActive( true );
			EventChapterObj.SetActive( false );
			ChapterText.text = "第" + Singleton< OtherPastStoryController>.Instance.CurrentChapter + "章";
		} else {
			StoryChapterObj.SetActive( false );
			EventChapterObj.SetActive( true );
			ChapterText.text = Singleton< OtherPastStoryController>.Instance.EventStoryData[Singleton< OtherPastStoryController>.Instance.CurrentEvent].name;
		}
	}
}
