/*
 * Drives one entry button in the past-story lists, in one of two modes. ChapterButton makes a
 * chapter or event entry. On its first accepted click it blocks input, waits for the chapter list
 * to close, stores the choice, opens the story list and destroys the chapter list. StoryButton
 * makes a story entry that records what to play and where the list was scrolled, then changes to
 * the adventure scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;


public class PastStoryButtonController : MonoBehaviourCustom
{
	//タッチ判定用コンポーネント
	public LimitingDistanceClick LimitingButton;
	// 登場ボタンのサイズ設定に使うオブジェクト
	public GameObject EventObj;
	// メインボタンのサイズ設定に使うオブジェクト
	public GameObject StoryObj;
	/// <summary>
	/// Overlay shown while the button is locked.
	/// </summary>
	public GameObject DisabledObj;

	//章ボタンのイベント処理
	public void ChapterButton(int chapter, GameObject obj, int raidFlag = 0)
	{
		// obj is the chapter list. Its animator is waited on, and the list is destroyed after the
		// story list opens.
		OnEventWaitAnimator waitanima = obj.GetComponent< OnEventWaitAnimator>();

		//　章でタッチが離されたら
		LimitingButton.OnClick.AsObservable().Where(_ => !(UnityEngine.Input.touchCount >= 2 || Input.GetKey(KeyCode.Escape))).First().Subscribe(__=> {
			// クリック判定用の透明パネルを生成する関数
			GameObject protectobj = Singleton<OtherPastStoryController>.Instance.InstanceOtherProtectImage();

			// Only the first accepted click is handled, because there is no Repeat. The panel and
			// the disabled back button keep other input out during the animation.
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			waitanima.WaitBooleanEndEvent("ListFlag", false, () => {

				if (( int )Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType == ( int )OtherManager.StoryType.MAIN_STORY) {
					Singleton<OtherPastStoryController>.Instance.CurrentChapter = chapter;
					Singleton<GameDataManager>.Instance.PastStoryData.CurrentChapter = Singleton<OtherPastStoryController>.Instance.CurrentChapter;
					Singleton<OtherPastStoryController>.Instance.InstanceScenarioList().GetComponent< AllStoryListController>().Init();
				} else {
					Singleton<OtherPastStoryController>.Instance.CurrentEvent = chapter;
					Singleton<OtherPastStoryController>.Instance.raidFlag = raidFlag;
					// For events, the event id is saved in PastStoryData.CurrentChapter.
					// OtherPastStoryController.Init reads it back into CurrentEvent.
					Singleton<GameDataManager>.Instance.PastStoryData.CurrentChapter = Singleton<OtherPastStoryController>.Instance.CurrentEvent;
					Singleton<GameDataManager>.Instance.PastStoryData.RaidFlag = Singleton<OtherPastStoryController>.Instance.raidFlag;
					Singleton<OtherPastStoryController>.Instance.InstanceScenarioList().GetComponent< AllStoryListController>().Init();				
				}

				Destroy(protectobj);

				Singleton<BackButtonManager>.Instance.SetEneble(true);

				Destroy(obj);
			});			

		});

		// ボタン大きさ設定
		if (( int )Singleton< OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType == ( int )OtherManager.StoryType.MAIN_STORY) {
			EventObj.SetActive( false );
			StoryObj.SetActive( true );
		} else {
			EventObj.SetActive( true );
			StoryObj.SetActive( false );
		}
	}
	
	//開放時のボタンイベント処理
	public void StoryButton( int story, Transform parent, GameObject obj )
	{
		//　挿絵でタッチが離されたら
		LimitingButton.OnClick.AsObservable().Where(_ => !(UnityEngine.Input.touchCount >= 2 || Input.GetKey(KeyCode.Escape))).First().Repeat().Subscribe(__=> {
			
			// Every accepted click is handled, because of Repeat. On return, isPastStory makes
			// OtherPastStoryController reopen the story list, and AllStoryListController then
			// restores the position.
			Singleton<BackButtonManager>.Instance.ButtonListClear();
			
			Singleton<GameDataManager>.Instance.PastStoryData.isPastStory = true;
			
			if (( int )Singleton<OtherPastStoryController>.Instance.CtrlOther.CurrentStoryType == ( int )OtherManager.StoryType.MAIN_STORY) {
				Singleton<GameDataManager>.Instance.PastStoryType = 0;
				// Main stories play the adventure ids that SetStoryData collected for this past
				// entry. An event story plays only its own id.
				Singleton<GameDataManager>.Instance.PastStoryData.IdsList = Singleton< OtherPastStoryController>.Instance.MainStoryData[Singleton< OtherPastStoryController>.Instance.CurrentChapter][story];
			} else {
				var idlist = new List< int>();
				idlist.Add( story );
				Singleton<GameDataManager>.Instance.PastStoryData.IdsList = idlist;
				Singleton<GameDataManager>.Instance.PastStoryType = 1;
			}
			
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			// parent is the list's Content, so this saves the scroll offset that the main-story
			// list restores.
			Singleton<GameDataManager>.Instance.PastStoryData.PrevScenarioPosY = parent.position.y;	
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Adventure);
		});
	}
	// ボタン押下可不可の設定
	public void SetButtonInteractible(bool flag)
	{
		LimitingButton.Interactible = flag;
		DisabledObj.SetActive(!flag);
	}
}
