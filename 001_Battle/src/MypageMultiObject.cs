/*
 * Holds prefab and object references for the multiplayer page as public fields, read through the
 * singleton; MypageMultiDataManager builds its popups from these.
 */
using UnityEngine;

public class MypageMultiObject : Singleton<MypageMultiObject>
{
	public GameObject MypageMultiTop;
	public GameObject SelectQuest;
	public GameObject QuestDetail;
	public GameObject RoomSettingPop;
	public GameObject RoomSelect;
	public GameObject StaminaEmptyPop;
	public GameObject RunePopup;
	public GameObject AccePopup;
	public GameObject EventItemPopup;
	/// <summary>
	/// One-button popup prefab shared by the room, password and event-end messages.
	/// </summary>
	public GameObject Popup01Mid;
	public GameObject Popup02Mid;
	public CriAtomExPlayback Playback;
	public GameObject InputPassPop;
	public GameObject RaidEventPointPopup;
	public GameObject EventQuestRewardPopup;
	public GameObject EventQuestExchangePopup;
	public GameObject EventQuestChallengePopup;
	public GameObject AdvListObj;
	public GameObject SelectQuestObj;
	public GameObject EventMission;
	public GameObject EventRankingPopup;
}
