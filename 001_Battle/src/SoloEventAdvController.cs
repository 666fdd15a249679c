/*
 * Drives the button for one event story entry. Init stores the id and label and makes a click open
 * a confirmation popup. Confirming records the solo map state in GameDataManager and PlayerPrefs,
 * then changes to the Adventure scene. Cancelling or pressing back plays the close animation, then
 * destroys the popup.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine.UI;
using UniRx;

public class SoloEventAdvController : MonoBehaviour {

	public Text AdvNameText;
	public Button ThisBtn;

	private int MyID = 1;


	public void Init(int id , string name)
	{
		MyID = id;
		AdvNameText.text = name;
		// Each call adds one more click subscription, kept until this object is destroyed, so
		// calling Init twice would open two popups per click.
		ThisBtn.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			MakePopup();
		}).AddTo(this);
	}

	private void MakePopup()
	{
		GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
		RectTransform rect = pop.GetComponent<RectTransform>();
		rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		var pc = pop.GetComponent<PopupObjects>();
		pc.titleText.text = "ストーリー再生確認";
		pc.detailText.text = "イベントストーリーを再生しますか？";

		// First together with TakeUntil on the other button lets each button act at most once and
		// only while the other one is unclicked, and TakeUntilDestroy(pc) ends both subscriptions
		// when the popup goes.
		pc.positiveBtn.OnClickAsObservable().First().TakeUntil(pc.negativeBtn.OnClickAsObservable()).TakeUntilDestroy(pc).Subscribe(_ =>
		{
			GoAdv();
		});
		pc.negativeBtn.OnClickAsObservable().First().TakeUntil(pc.positiveBtn.OnClickAsObservable()).TakeUntilDestroy(pc).Subscribe(_ =>
		{
			// Turns the back button off during the close animation and on again afterwards, and it
			// removes the handler set below so that back no longer targets this popup.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		});
		
		// Back closes the popup like the No button but does not call DeleteLastEvent, and the
		// second callback does nothing.
		Singleton<BackButtonManager>.Instance.SetEvent(this,
		() =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			pc.closeAnim.WaitBooleanEndEvent("PopupFlag", false , ()=>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});

		},
		() =>
		{
		});


	}


	private void GoAdv()
	{
		Singleton<GameDataManager>.Instance.SoloEventData.isSoloEventAdv = true;
		Singleton<GameDataManager>.Instance.SoloEventData.currentDifficulty = (int)Singleton<Solo.SoloData>.Instance.QuestDifficulty;
		Singleton<GameDataManager>.Instance.SoloEventData.currentAreaId = Singleton<Solo.SoloData>.Instance.CurrentAreaId;
		Singleton<GameDataManager>.Instance.SoloEventData.currentEventId = Singleton<Solo.SoloData>.Instance.CurrentStoryId;
		// Needs a parent that has a RectTransform, or GetComponent returns null and this line
		// throws.
		Singleton<GameDataManager>.Instance.SoloEventData.currentEventPosY = transform.parent.GetComponent<RectTransform>().anchoredPosition.y;
		// Both PlayerPrefs keys start with the user id, so each user keeps their own values.
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioId", MyID);
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioType", 2);

		Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Adventure);

	}

}
