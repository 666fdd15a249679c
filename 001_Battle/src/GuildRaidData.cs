/*
 * Holds the guild raid screen's shared state on one component. This covers the selected raid and
 * quest ids, the guild's points and member count, the reward bar size, production flags and the
 * loaded background sprite. GuildRaidController writes most of these fields during setup, and the
 * floor buttons set GuildRaidQuestId. Nested types describe reward rows, floor icon objects and
 * the raid mode, which is also part of the background bundle path.
 */
using System.Collections.Generic;
using UnityEngine;
using CriWare;
using System;
using UniRx;
using UniRx.Triggers;

public class GuildRaidData : MonoBehaviour {
    public Sprite UnitBGSprite;
    public Camera UICamera;
    public Camera BgCamera;
    /// <summary>
    /// Set from the category master's reward_bar_range.
    /// </summary>
    public int MaxSize;
    public int MaxPoint;
    public long CurrentPoint;
    public int Page;
    public int Range;
	public bool isFloorProduct;
    /// <summary>
    /// The first hard-mode floor-1 quest id, chosen when checking whether the hard production
    /// should play.
    /// </summary>
    public int HardProdId;
	public List<int> FloorProductIds = new List<int>();
    public int GuildRaidId;
    public int GuildMemberNum;
    public int GuildRaidQuestId;
    public GuildRaidMode Mode;
    public GameDataManager.QuestType QuestType;
    public GameDataManager.EventType EventType;

    public class GuildRaidRewardData {
        public int id;
        public int point;
        public int item_type;
        public int item_id;
        public int item_value;
        public bool isFloor;
        public int un_lock_member;
        public string quest_name;
    }

    public class FloorIconData {
        public int id;
        public GameObject LocationObj;
        public GameObject LockObj;
        public GameObject InfoObj;
        public Animator LocationAnim;
        public UserGuildRaidQuestDataController.UnLockType UnlockType;
    }

    /// <summary>
    /// The numeric value is used in the background bundle name, NORMAL being 0 and HARD 1.
    /// </summary>
    public enum GuildRaidMode {
        NORMAL,
        HARD
    }
}
