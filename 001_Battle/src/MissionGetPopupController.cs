/*
 * Shows a popup for one mission and, when it is dismissed, reopens a mission list before closing
 * itself. One of three Init methods runs first. It stores the data and only its caller's
 * controller, then wires the tap and back-key handlers. Both handlers branch on the mission type
 * code, but they cover different codes and controllers, so each must be edited on its own. Closing
 * blocks the back key until the close animation ends and the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using Object = UnityEngine.Object;
using Guild;

public class MissionGetPopupController : MonoBehaviour {
	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text detailText;

	[SerializeField]
	private Text resultText;

	[SerializeField]
	private Button button;

	[SerializeField]
	private Animator anim;

	private MissionUIData data;

	private MissionUIController ctrlUI;

	private EventMissionUIController ctrlEventUI;

	private GuildMissionUIController ctrlGuildUI;

	/// <summary>
	/// Main-screen variant; the event and guild controller fields stay null, so the branches that
	/// use them only close the popup.
	/// </summary>
	public void Init(MissionUIController _ctrlUI, MissionUIData _data, string receiveText)
	{
		data = _data;
		ctrlUI = _ctrlUI;
		titleText.text = data.missionName;
		detailText.text = data.missionDescription;
		resultText.text = receiveText;
		CtrlButton();
		Singleton<BackButtonManager>.Instance.SetEvent(this, DataUpdate);
	}

	public void InitEvent(EventMissionUIController _ctrlUI, MissionUIData _data, string receiveText)
	{
		data = _data;
		ctrlEventUI = _ctrlUI;
		titleText.text = data.missionName;
		detailText.text = data.missionDescription;
		resultText.text = receiveText;
		CtrlButton();
		Singleton<BackButtonManager>.Instance.SetEvent(this, DataUpdate);
	}

	/// <summary>
	/// Only the back key's type 6 branch uses ctrlGuildUI; a tap on a type 6 or 7 mission calls
	/// ctrlUI instead, which is null here, so it only closes.
	/// </summary>
	public void InitGuild(GuildMissionUIController _ctrlUI, MissionUIData _data, string receiveText)
	{
		data = _data;
		ctrlGuildUI = _ctrlUI;
		titleText.text = data.missionName;
		detailText.text = data.missionDescription;
		resultText.text = receiveText;
		CtrlButton();
		Singleton<BackButtonManager>.Instance.SetEvent(this, DataUpdate);
	}

	private void CtrlButton()
	{
		// First() means only one click is handled; taps during a scene change, with two or more
		// fingers, or while Escape is held are dropped.
		button.OnClickAsObservable().Where((UniRx.Unit _) => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Subscribe(delegate
			{
				if (data.MissionType == 0)
				{
					StartCoroutine(SetReward());
				}
				else if (data.MissionType == 1 || data.MissionType == 3)
				{
					if (ctrlUI != null)
					{
						ctrlUI.OpenDaily();
					}
					Close();
				}
				else if (data.MissionType == 2 || data.MissionType == 4)
				{
					if (ctrlUI != null)
					{
						ctrlUI.OpenWeekly();
					}
					Close();
				}
				else if (data.MissionType == 5)
				{
					if (ctrlEventUI != null)
					{
						ctrlEventUI.InitList();
					}
					Close();
				}
				else if (data.MissionType == 6 || data.MissionType == 7)
				{
					if (ctrlUI != null)
					{
						ctrlUI.OpenGuild();
					}
					Close();
				}
			})
			.AddTo(this);
	}

	/// <summary>
	/// Opens the reward tab, waits one frame, then starts the close.
	/// </summary>
	private IEnumerator SetReward()
	{
		if (ctrlUI != null)
		{
			ctrlUI.OpenReward();
		}
		yield return 0;
		Close();
	}

	/// <summary>
	/// Types 3, 4 and 7 match no branch here, so the back key leaves those popups open.
	/// </summary>
	private void DataUpdate()
	{
		if (data.MissionType == 0)
		{
			StartCoroutine(SetReward());
		}
		else if (data.MissionType == 1)
		{
			if (ctrlUI != null)
			{
				ctrlUI.OpenDaily();
			}
			Close();
		}
		else if (data.MissionType == 2)
		{
			if (ctrlUI != null)
			{
				ctrlUI.OpenWeekly();
			}
			Close();
		}
		else if (data.MissionType == 5)
		{
			if (ctrlEventUI != null)
			{
				ctrlEventUI.InitList();
			}
			Close();
		}
		else if (data.MissionType == 6)
		{
			if (ctrlGuildUI != null)
			{
				ctrlGuildUI.InitList();
			}
			Close();
		}
	}

	private void Close()
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Object.Destroy(base.gameObject);
		});
	}
}
