/*
 * Turns a floor button into the way into that floor's quest detail. Every accepted tap checks the
 * raid's event times first. If the raid period has ended, it shows the end popup and returns to
 * the guild scene. If only the event time check fails, it shows the popup without leaving.
 * Otherwise it records the floor as the selected quest and opens its detail panel. The tap sound
 * plays in each of the three cases.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GuildRaidFloorController : MonoBehaviour {

    private Button FloorButton;
    private int floor_id;

	public void Init(int _floor_id)
	{
        floor_id = _floor_id;
        FloorButton = GetComponent<Button>();
        var CtrlGuild = Singleton<GuildRaidController>.Instance;
        var data = CacheManager.DimensionQuestMasterData[CtrlGuild.CtrlData.GuildRaidId.ToString()][_floor_id.ToString()];
		// Without First, every tap that passes the multi-touch and Escape filter is handled, for
		// as long as the button exists.
		FloorButton
			.OnClickAsObservable()
			.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				if (!EventTimeManager.CheckRaidEventTime (CtrlGuild.CtrlData.GuildRaidId, GameDataManager.EventType.GuildRaid)) {
					CtrlGuild.CtrlInstance.InstanceEventEndPopup (() => {
						Singleton<GameSceneManager>.Instance.ChangeScene (SCENE_NAME.Guild);
					});
				} else if (!EventTimeManager.CheckEventTime (CtrlGuild.CtrlData.GuildRaidId, GameDataManager.EventType.GuildRaid)) {
					// A null callback leaves the player on this screen after the popup.
					CtrlGuild.CtrlInstance.InstanceEventEndPopup (null);
				} else {
                    GuildRaidQuestDetailController detail = CtrlGuild.CtrlInstance.InstanceGuildQuestDetail(CtrlGuild.CtrlObj.UIRoot.transform).GetComponent<GuildRaidQuestDetailController>();
                    // The selected quest id must be stored before the detail panel's Init, because
                    // later steps such as the unit selection read it from CtrlData.
                    CtrlGuild.CtrlData.GuildRaidQuestId = _floor_id;
					detail.Init(CtrlGuild.CtrlData.GuildRaidId,CtrlGuild.CtrlData.GuildRaidQuestId);
				}

				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			});
	}


}
