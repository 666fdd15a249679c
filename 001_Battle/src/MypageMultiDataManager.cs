/*
 * Builds the popups and scene objects of the multiplayer page and publishes the player's network
 * identity. Each popup method instantiates a prefab from MypageMultiObject, parents it to the
 * GameUIManager canvas, resets its RectTransform and fills in its content. The password and
 * event-end popups also close themselves. Either their positive button or a back-button event
 * registered with BackButtonManager sets MypageMultiButtonManager.isDown, disables the back button
 * and waits for the close animation. It then restores both and destroys the popup. The other
 * methods hand the object back to the caller.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using System;
using UniRx;

public class MypageMultiDataManager : Singleton<MypageMultiDataManager>
{
	private static Action hmm;

	/// <summary>
	/// Registers a back-button event that asks whether to quit. Confirming calls Application.Quit,
	/// while declining calls this method again, so a fresh quit prompt is bound to the back button.
	/// </summary>
	public void CheckEndApplication()
	{

		Singleton<BackButtonManager>.Instance.SetEvent(this, 
            () => Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup(
                "確認",
                "アプリケーションを終了しますか？",
                "はい",
                "いいえ",
                () => Application.Quit(),
                () => CheckEndApplication()
            ));
	}

	/// <summary>
	/// Nothing here wires this popup's button or a back event; the caller gets the object to do so.
	/// MakeMaxRoomPopup and MakeDisRoomPopup follow the same steps with other messages.
	/// </summary>
	public GameObject MakeNotRoomPopup()
	{
		var obj = GameObject.Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);
		// InitRectTransform runs after SetParent, so its reset applies to the popup under its
		// canvas parent.
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		var pop = obj.GetComponent<PopupObjects>();
		pop.titleText.text = "確認";
		pop.detailText.text = "条件に該当するルームを\n見つけることができませんでした。";
		return obj;
	}

	public GameObject MakeMaxRoomPopup()
	{
		var obj = GameObject.Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		var pop = obj.GetComponent<PopupObjects>();
		pop.titleText.text = "確認";
		pop.detailText.text = "選択したルームは満員で\n入ることができませんでした。";
		return obj;
	}

	public GameObject MakeDisRoomPopup()
	{
		var obj = GameObject.Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		var pop = obj.GetComponent<PopupObjects>();
		pop.titleText.text = "確認";
		pop.detailText.text = "選択したルームは解散されているため\n入ることができませんでした。";
		return obj;
	}

	/// <summary>
	/// Uses the two-button prefab and relabels the positive button's child named Text as re-search.
	/// The negative button keeps its prefab label.
	/// </summary>
	public GameObject MakeRetrySearchPopup()
	{
		var obj = GameObject.Instantiate(Singleton<MypageMultiObject>.Instance.Popup02Mid);
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		var pop = obj.GetComponent<PopupObjects>();
		pop.titleText.text = "確認";
		pop.detailText.text = "選択したルームに入ることができませんでした。\n同じ条件で再検索しルームに入りますか？";
		pop.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "再検索";
		return obj;
	}

	/// <summary>
	/// Uses StaminaEmptyPop instead of a text popup and passes the follow-up action and stamina
	/// value to its QuestStaminaPopupManager, which decides what to do with them.
	/// </summary>
	public GameObject MakePoorStaminaPopup(Action action, int stamina)
	{
		var obj = GameObject.Instantiate(Singleton<MypageMultiObject>.Instance.StaminaEmptyPop);
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		var pop = obj.GetComponent<QuestStaminaPopupManager>();
		pop.NextAction = action;
		pop.Stamina = stamina;
		return obj;
	}

	/// <summary>
	/// Both close paths below end the same way. Only the positive-button path calls
	/// DeleteLastEvent, dropping the back-button event registered at the end of this method, which
	/// would otherwise outlive the popup.
	/// </summary>
	public GameObject MakePasswardErrorPopup()
	{
		var pop = GameObject.Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);
		var rect = pop.GetComponent<RectTransform>();
		pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

		var com = pop.GetComponent<PopupObjects>();
		com.titleText.text = "確認";
		com.detailText.text = "４桁の数字を入力してください。";

		// First() lets one click through, and AddTo(pop) disposes the subscription when the popup
		// is destroyed.
		com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
			{
				// Setting isDown blocks the buttons gated by MypageMultiButtonManager, and
				// disabling BackButtonManager blocks back presses, until the close animation
				// reports PopupFlag false.
				Singleton<MypageMultiButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
				{
					// Clearing isDown and re-enabling the back button happen only after the
					// animation, just before the popup is destroyed.
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<MypageMultiButtonManager>.Instance.isDown = false;
					GameObject.Destroy(pop);
				});
			}).AddTo(pop);

		// The back-button path passes SE_NAME.OK_SMALL along and otherwise repeats the positive
		// button's close sequence without DeleteLastEvent.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>{
			Singleton<MypageMultiButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<MypageMultiButtonManager>.Instance.isDown = false;
				GameObject.Destroy(pop);
			});

		}, SE_NAME.OK_SMALL);
		return pop;
	}

	/// <summary>
	/// Same close sequence as the password popup, but it returns nothing and runs the optional
	/// action after the close animation, just before destroying the popup; a null action is
	/// skipped.
	/// </summary>
	public void MakeEventEndPopup(Action action = null)
	{
		var pop = GameObject.Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);
		pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

		var com = pop.GetComponent<PopupObjects>();
		com.titleText.text = "確認";
		com.detailText.text = "イベントが終了しました。";

		com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
			{
				Singleton<MypageMultiButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<MypageMultiButtonManager>.Instance.isDown = false;
					if(action != null) action();
					GameObject.Destroy(pop);
				});
			}).AddTo(pop);

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>{
			Singleton<MypageMultiButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<MypageMultiButtonManager>.Instance.isDown = false;
					if(action != null) action();
					GameObject.Destroy(pop);
				});
		}, SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Same as MakeEventEndPopup, with the raid boss message.
	/// </summary>
	public void MakeRaidEventEndPopup(Action action = null)
	{
		var pop = GameObject.Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);
		pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

		var com = pop.GetComponent<PopupObjects>();
		com.titleText.text = "確認";
		com.detailText.text = "現在レイドボスは出現しておりません。";

		com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
			{
				Singleton<MypageMultiButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<MypageMultiButtonManager>.Instance.isDown = false;
					if(action != null) action();
					GameObject.Destroy(pop);
				});
			}).AddTo(pop);

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>{
			Singleton<MypageMultiButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<MypageMultiButtonManager>.Instance.isDown = false;
					if(action != null) action();
					GameObject.Destroy(pop);
				});
		}, SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Same again, with a general raid message.
	/// </summary>
	public void MakeSmallRaidEventEndPopup(Action action = null)
	{
		var pop = GameObject.Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);
		pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

		var com = pop.GetComponent<PopupObjects>();
		com.titleText.text = "確認";
		com.detailText.text = "現在レイドは出現しておりません。";

		com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
			{
				Singleton<MypageMultiButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<MypageMultiButtonManager>.Instance.isDown = false;
					if(action != null) action();
					GameObject.Destroy(pop);
				});
			}).AddTo(pop);

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>{
			Singleton<MypageMultiButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<MypageMultiButtonManager>.Instance.isDown = false;
					if(action != null) action();
					GameObject.Destroy(pop);
				});
		}, SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Parents under MypageObject's CanvasUIRoot, whereas MakeSceneObjectInCanvas uses the
	/// GameUIManager canvas shared by the popups.
	/// </summary>
	public GameObject MakeSceneObject(GameObject SceneObject)
	{
		var scene = GameObject.Instantiate(SceneObject);
		scene.transform.SetParent(SingletonMonoBehaviour<MypageObject>.Instance.CanvasUIRoot.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(scene, Vector3.one);
		return scene;
	}

	public GameObject MakeSceneObjectInCanvas(GameObject SceneObject)
	{
		var scene = GameObject.Instantiate(SceneObject);
		scene.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(scene, Vector3.one);
		return scene;
	}

	/// <summary>
	/// Sets the Photon player name on every call. For a nonzero id it then publishes custom
	/// properties built from that unit in userUnitData: a dimension hash for GuildRaid and a
	/// selected-leader-unit hash for any other event type.
	/// </summary>
	public void InitPlayer(long id,GameDataManager.EventType eventType)
	{
		PhotonNetwork.playerName = Singleton<UserDataController>.Instance.UserName;
		// An id of 0 keeps the name but publishes no unit properties.
		if(id == 0) return;

		if(eventType == GameDataManager.EventType.GuildRaid)
		{
			PhotonNetwork.SetPlayerCustomProperties(Singleton<MultiPropertyManager>.Instance.SetDimensionPlayerHash(Singleton<GameDataManager>.Instance.userUnitData.Data[id]));
		}else{
			PhotonNetwork.SetPlayerCustomProperties(Singleton<MultiPropertyManager>.Instance.SetSelectLeaderUnitPlayerHash(Singleton<GameDataManager>.Instance.userUnitData.Data[id]));
		}
	}

}
