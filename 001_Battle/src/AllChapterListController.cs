/*
 * Builds the list of past-story chapters, or of events, under Content, and lets two tab buttons
 * switch between the two lists. Init must run first. It subscribes the tabs, copies the story type
 * from OtherPastStoryController into PastStoryData, and builds the list for that type. Each tab
 * click writes the new type to both places, clears the entries and rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Events;

public class AllChapterListController : MonoBehaviourCustom
{
	public Button MainButton;
	public Button EventButton;

	public GameObject Main;
	public GameObject Event;
	public GameObject Content;
	public GameObject StoryChapterPre;
	public Animator Anima;

	public void Init()
	{
		SetButton();
		Singleton< GameDataManager>.Instance.PastStoryData.CurrentStoryType = ( int )Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType;
		if (( int )Singleton<OtherPastStoryController> .Instance.CtrlOther.CurrentStoryType == ( int )OtherManager.StoryType.MAIN_STORY ) {
			SetMainChapter();
		} else {
			SetEventChapter();
		}
	}
	/// <summary>
	/// Clicks are ignored while two or more touches are down or Escape is held. First().Repeat()
	/// resubscribes after each accepted click, so the tab keeps working. The final if/else only
	/// sets the initial tab state, because Init builds the list itself.
	/// </summary>
	private void SetButton()
	{
		// メインストーリーボタンが押された場合
		MainButton.OnClickAsObservable().Where(_ => !(UnityEngine.Input.touchCount >= 2 || Input.GetKey(KeyCode.Escape))).First().Repeat().Subscribe(_=>
		{
			// メインと登場ボタンの表示切替
			Main.SetActive(true);
			Event.SetActive(false);
			Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType = OtherManager.StoryType.MAIN_STORY;
			Singleton<GameDataManager>.Instance.PastStoryData.CurrentStoryType = ( int )Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType;
			// The old entries must be removed before the rebuild, or both lists would stack under
			// Content.
			DestroyCurrentChapter();
			SetMainChapter();
		});
		// 登場人物ボタンが押された場合
		EventButton.OnClickAsObservable().Where(_ => !(UnityEngine.Input.touchCount >= 2 || Input.GetKey(KeyCode.Escape))).First().Repeat().Subscribe(_=>
		{
			// メインと登場ボタンの表示切替
			Main.SetActive(false);
			Event.SetActive(true);
			Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType = OtherManager.StoryType.EVENT_STORY;
			Singleton<GameDataManager>.Instance.PastStoryData.CurrentStoryType = ( int )Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType;
			DestroyCurrentChapter();
			SetEventChapter();
		});
		// ボタン初期化
		if (( int )Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType == ( int )OtherManager.StoryType.MAIN_STORY) {
			Main.SetActive(true);
			Event.SetActive(false);
		}
		else {
			Main.SetActive(false);
			Event.SetActive(true);			
		}
	}

	/// <summary>
	/// Creates one entry for each chapter from 1 to MaxMainChapterNum. With a value of 3, the
	/// entries carry chapter numbers 1 to 3 and the labels 第1章 to 第3章. A value of 0 leaves the list
	/// empty.
	/// </summary>
	private void SetMainChapter()
	{
		// メインストーリー
		for (int i = 0; i < Singleton< OtherPastStoryController>.Instance.MaxMainChapterNum; i++) {
			// プレファブクローン
			GameObject obj = InstanceStoryChapter();
			Transform[] tr = obj.GetComponentsInChildren< Transform>(true);
			// 第〇章ボタン初期化
			obj.GetComponent< PastStoryButtonController>().ChapterButton(i+1, gameObject );
			// 第〇章テキスト設定
			foreach (Transform child in tr) {
				// The label is found by child name among all children, inactive ones included,
				// because GetComponentsInChildren is called with true.
				if (child.name == "ChapterNameText") {
					child.GetComponent< Text>().text = "第" + (i + 1).ToString () + "章";
				}
			}
		}
	}

	/// <summary>
	/// Copies EventStoryData and sorts the copy by ascending event key, so keys 7, 2 and 5 appear
	/// as 2, 5, 7. Each key is passed as the chapter number, which ChapterButton stores as
	/// CurrentEvent.
	/// </summary>
	private void SetEventChapter()
	{
		// 登場人物リスト
		var sortEvents = new List<KeyValuePair< int, OtherPastStoryController.EventInfo>>( Singleton<OtherPastStoryController>.Instance.EventStoryData);
		// キーでソート
		sortEvents.Sort(delegate(KeyValuePair<int, OtherPastStoryController.EventInfo> x, KeyValuePair<int, OtherPastStoryController.EventInfo> y) {
			return x.Key - y.Key;
		});
		// 挿絵リスト生成
		foreach(KeyValuePair< int, OtherPastStoryController.EventInfo> data in sortEvents ) {
			// プレファブクローン
			GameObject obj = InstanceStoryChapter();
			Transform[] tr = obj.GetComponentsInChildren< Transform>(true);
			// 挿絵ボタン初期化
			obj.GetComponent< PastStoryButtonController>().ChapterButton(data.Key, gameObject );
			// 挿絵名テキスト設定
			foreach (Transform child in tr) {
				if (child.name == "ChapterNameText") {
					child.GetComponent< Text>().text = data.Value.name;
				}
			}
		}
	}
	private GameObject InstanceStoryChapter()
	{
		GameObject obj = Instantiate(StoryChapterPre) as GameObject;
		obj.transform.SetParent(Content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform( obj, Vector3.one );
		return obj;
	}
	private void DestroyCurrentChapter()
	{
		foreach (Transform n in this.Content.transform) {
			GameObject.Destroy(n.gameObject);
		}
	}
}
