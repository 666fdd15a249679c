/*
 * Runs the player-change overlay. Init turns player-change mode on, wires the cancel and back
 * buttons, and puts a focus marker over each filled party slot except the leader's. It also hides
 * the fever-time info when all the rare-monster fever conditions hold. Cancel and back both leave
 * the mode by clearing the flag and destroying the overlay, and show the fever-time info again
 * under the same conditions.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;


public class UnitPlayerChangeController : MonoBehaviourCustom
{
	public GameObject FocusPre;

	public GameObject FocusPanel;

	public Button CancelButton;

	private Transform PrevTrans;

	public void Init()
	{
		Singleton<UnitChangeV2Data>.Instance.isPlayerChange = true;
		SetButton();
		// Uses the cloned party data of the current party number.
		PartyData data = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum];
		// leaderIndex counts slots from 1 and marker indexes from 0. For example, with leaderIndex
		// 2 and slots 1–3 filled, markers go to indexes 0 and 2.
		if (data.unit01_id != 0 && data.leaderIndex != 1)
		{
			InstanceFocus(0);
		}
		if (data.unit02_id != 0 && data.leaderIndex != 2)
		{
			InstanceFocus(1);
		}
		if (data.unit03_id != 0 && data.leaderIndex != 3)
		{
			InstanceFocus(2);
		}
		if (data.unit04_id != 0 && data.leaderIndex != 4)
		{
			InstanceFocus(3);
		}
		// Five conditions must all hold: solo-multi, rare-monster event time, a nonzero fever
		// count, the bonus flag, and an event type other than Raid.
		if (Singleton<UnitMainV2Data>.Instance.isSoloMulti && EventTimeManager.CheckRareMonsterEventTime() && Singleton<GameDataManager>.Instance.userMultiFeverTimeNum != 0 && EventTimeManager.CheckRareMonsterBonusFlag() && Singleton<UnitMainV2Data>.Instance.EventType != GameDataManager.EventType.Raid)
		{
			Singleton<UnitMainV2Instance>.Instance.SetActiveFeverTimeInfo(false);
		}
	}

	private void SetButton()
	{
		// Taps are ignored while the scene is changing, with two or more touches, or while Escape
		// is held. First().Repeat() handles one tap and then resubscribes.
		CancelButton.OnClickAsObservable().Where((Unit _) => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat()
			.Subscribe(delegate
			{
				Singleton<UnitChangeV2Data>.Instance.isPlayerChange = false;
				// The cancel path also removes the latest back-button event; the back handler
				// below does not.
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<UnitChangeV2Instance>.Instance.DestroyUnitPlayerChange();
				if (Singleton<UnitMainV2Data>.Instance.isSoloMulti && EventTimeManager.CheckRareMonsterEventTime() && Singleton<GameDataManager>.Instance.userMultiFeverTimeNum != 0 && EventTimeManager.CheckRareMonsterBonusFlag() && Singleton<UnitMainV2Data>.Instance.EventType != GameDataManager.EventType.Raid)
				{
					Singleton<UnitMainV2Instance>.Instance.SetActiveFeverTimeInfo(true);
				}
			});
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<UnitChangeV2Data>.Instance.isPlayerChange = false;
			Singleton<UnitChangeV2Instance>.Instance.DestroyUnitPlayerChange();
			if (Singleton<UnitMainV2Data>.Instance.isSoloMulti && EventTimeManager.CheckRareMonsterEventTime() && Singleton<GameDataManager>.Instance.userMultiFeverTimeNum != 0 && EventTimeManager.CheckRareMonsterBonusFlag() && Singleton<UnitMainV2Data>.Instance.EventType != GameDataManager.EventType.Raid)
			{
				Singleton<UnitMainV2Instance>.Instance.SetActiveFeverTimeInfo(true);
			}
		});
	}

	private void InstanceFocus(int idx)
	{
		GameObject gameObject = (GameObject)Object.Instantiate(FocusPre);
		gameObject.transform.SetParent(FocusPanel.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
		// The marker is first placed at the stored world position of that slot's model, then
		// raised 50 local units.
		rectTransform.position = Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[idx];
		rectTransform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 50f, gameObject.transform.localPosition.z);
		// Width 0, height 140.
		rectTransform.sizeDelta = new Vector2(0f, 140f);
	}
}
