/*
 * A list entry for an event story. Init or Init_2 stores the scenario id, name, event id and event
 * type, and hooks the button to open a confirmation popup. Confirming writes the scenario data and
 * the list's scroll position to PlayerPrefs under user-id-prefixed keys, then switches to the
 * Adventure scene. Cancelling or pressing the back button plays the close animation and destroys
 * the popup. The _2 methods repeat the same flow for LobbySelectQuestController instead of
 * LobbySelectQuestControllerV2.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// イベントストーリー選択用プレハブコントローラー
/// </summary>
public class LobbyEventAdvController : MonoBehaviourCustom
{
	/// <summary>
	/// TEXT
	/// </summary>
	public Text AdvNameText;

	/// <summary>
	/// Button
	/// </summary>
	public Button ThisBtn;

	/// <summary>
	/// These defaults stay in effect until Init or Init_2 sets them.
	/// </summary>
	int MyID = 1;

	int MyEventID = 1;

	GameDataManager.EventType MyEventType = GameDataManager.EventType.None;

	/// <summary>
	/// Call this once per instance, because each call adds another click subscription.
	/// </summary>
	public void Init(int id, string name, int eventId, GameDataManager.EventType type, LobbySelectQuestControllerV2 controller)
	{
		MyID = id;
		AdvNameText.text = name;
		MyEventID = eventId;
		MyEventType = type;

		// The subscription ends when this object is destroyed.
		ThisBtn.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_=>
			{
				MakePopup(controller);
			})
			.AddTo(this);
	}

	/// <summary>
	/// 確認用ポップアップ表示
	/// </summary>
	private void MakePopup(LobbySelectQuestControllerV2 controller)
	{
		// The popup comes from the shared Popup02Mid prefab and is parented to the UI canvas.
		GameObject pop = (GameObject)Instantiate(Singleton<LobbyObject>.Instance.Popup02Mid);

		RectTransform rect = pop.GetComponent<RectTransform>();
		rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		// With stretched anchors, a zero sizeDelta makes the popup fill its parent.
		rect.sizeDelta = Vector2.zero;

		PopupObjects po = pop.GetComponent<PopupObjects>();
		po.titleText.text = "ストーリー再生確認";
		po.detailText.text = "イベントストーリーを再生しますか？";

		// Each button takes a single click and stops listening once the other button is clicked,
		// so only one choice takes effect. Both subscriptions also end when the popup is
		// destroyed.
		po.positiveBtn.OnClickAsObservable().First().TakeUntil(po.negativeBtn.OnClickAsObservable()).TakeUntilDestroy(po).Subscribe(_ =>
				{
					// Setting isDown blocks the buttons wired through LobbyButtonManager. It is
					// not cleared here, because the scene changes.
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					GoAdv(controller);
				});
		po.negativeBtn.OnClickAsObservable().First().TakeUntil(po.positiveBtn.OnClickAsObservable()).TakeUntilDestroy(po).Subscribe(_ =>
				{
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					// The back button stays disabled and isDown stays set until the close
					// animation completes; both are restored in the completion callback.
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					// Removes the back-button event registered below, which would otherwise stay
					// active after the popup closes.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					po.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						Destroy(pop);
					});
				});

		// The back-button path closes the popup the same way as cancelling, but without
		// DeleteLastEvent. The second callback is empty.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<LobbyButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			po.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
				Destroy(pop);
			});
		}, () =>
			{
			});
	}

	/// <summary>
	/// ADVに行くように変わる
	/// </summary>
	private void GoAdv(LobbySelectQuestControllerV2 controller)
	{
		// ADVポップアップ後に再生しているADV情報をゲットし、再生する
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioId", MyID);
		// Each key is prefixed with the user id, so a user with id 123 gets "123ScenarioType".
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioType", (int)AdventureTypeController.AdventureType.EventAdventure);
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "EventID", MyEventID);
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "EventType", (int)MyEventType);
		// Saves the vertical scroll offset of the list content.
		PlayerPrefs.SetFloat(Singleton<UserDataController>.Instance.Id.ToString() + "EventPosY", controller.Content.GetComponent<RectTransform>().anchoredPosition.y);
		// The scene change comes after every PlayerPrefs write.
		Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Adventure);
	}

	/// <summary>
	/// Init_2
	/// </summary>
	public void Init_2(int id, string name, int eventId, GameDataManager.EventType type, LobbySelectQuestController controller)
	{
		// Same setup as Init, but for LobbySelectQuestController.
		MyID = id;
		AdvNameText.text = name;
		MyEventID = eventId;
		MyEventType = type;

		ThisBtn.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_=>
			{
				MakePopup_2(controller);
			})
			.AddTo(this);
	}

	/// <summary>
	/// ポップアップ表示_2
	/// </summary>
	private void MakePopup_2(LobbySelectQuestController controller)
	{
		// Same popup flow as MakePopup, except that confirming calls GoAdv_2.
		GameObject pop = (GameObject)Instantiate(Singleton<LobbyObject>.Instance.Popup02Mid);

		RectTransform rect = pop.GetComponent<RectTransform>();
		rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		PopupObjects po = pop.GetComponent<PopupObjects>();
		po.titleText.text = "ストーリー再生確認";
		po.detailText.text = "イベントストーリーを再生しますか？";

		po.positiveBtn.OnClickAsObservable().First().TakeUntil(po.negativeBtn.OnClickAsObservable()).TakeUntilDestroy(po).Subscribe(_ =>
				{
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					GoAdv_2(controller);
				});
		po.negativeBtn.OnClickAsObservable().First().TakeUntil(po.positiveBtn.OnClickAsObservable()).TakeUntilDestroy(po).Subscribe(_ =>
				{
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					po.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						Destroy(pop);
					});
				});

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<LobbyButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			po.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
				Destroy(pop);
			});
		}, () =>
			{
			});
	}

	/// <summary>
	/// Go_2にアドベンチャーに行く
	/// </summary>
	private void GoAdv_2(LobbySelectQuestController controller)
	{
		// ADVポップアップ後に再生しているADV情報をゲットし、再生する
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioId", MyID);
		// Writes the same user-prefixed keys as GoAdv.
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioType", (int)AdventureTypeController.AdventureType.EventAdventure);
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "EventID", MyEventID);
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "EventType", (int)MyEventType);
		// The scroll offset is taken from this controller's Content.
		PlayerPrefs.SetFloat(Singleton<UserDataController>.Instance.Id.ToString() + "EventPosY", controller.Content.GetComponent<RectTransform>().anchoredPosition.y);
		// Switches to the Adventure scene only once all the values are stored.
		Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Adventure);
	}
}
