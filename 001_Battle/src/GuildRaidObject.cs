/*
 * Holds the inspector-assigned references the guild raid screen shares through
 * GuildRaidController.CtrlObj. The fields ending in Pre are prefab references, several of which
 * GuildRaidInstance instantiates. UIRoot and BGRoot are the parents it places the unit list and
 * the raid view under.
 */
using UnityEngine;

public class GuildRaidObject : MonoBehaviour
{
    public GameObject ColliderPre;
    public GameObject UnityMainV2Pre;
    public GameObject UnitPreparationCanvasPre;
    public GameObject MultiQuestDetailPre;
    public GameObject RunePopupPre;
    public GameObject AcceDetailPopupPre;
    public GameObject EventItemDetailPopupPre;
    public GameObject TreasureBattleItemPopupPre;
    public GameObject TreasureBattlePlayerIconPopupPre;
    public GameObject UnitDetailCanvasPre;
    public GameObject WeaponDetailPre;
    public GameObject PointGaugeIconPre;
    public GameObject GuildRaidPointRewardPopupPre;
    public GameObject NextLevelPre;
    public GameObject GuildRaidInfoBalloonPre;
    public GameObject GuildRaidLockIconPre;
    public GameObject LevelReleaseConditionsPopupPre;
    public GameObject UnitListPre;

    public GameObject GuildRaidPre;
    public GameObject ResultPopupPre;
    public GameObject AwakePopupPre;

    /// <summary>
    /// Collider, QuestDetail, NextLevel, UnitList, GuildRaid, ResultPopup and RoomSelect are the
    /// slots that GuildRaidInstance's Instance and Destroy pairs write and clear, each keeping a
    /// single live object.
    /// </summary>
    public GameObject Collider;
    public GameObject QuestDetail;
    public GameObject GuildRaidMap;
    public GameObject NextLevel;
    public GameObject UIRoot;
    public GameObject UnitList;
    public GameObject BGRoot;
    public GameObject GuildRaid;
    public GameObject ResultPopup;
    public GameObject MissionReward;

    public GameObject RoomSelectPre;
    public GameObject InputPassPop;

    public GameObject RoomSelect;
    public CriAtomExPlayback Playback;
}
