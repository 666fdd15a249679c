/*
 * Fills a mission-all-clear reward popup from the current battle result and removes it when its
 * close button is pressed. Init plays a sound, then reads the quest name and mission bonus (type,
 * id, value) from whichever master record matches the quest type held by BattleResultDataManager,
 * and wires the button. Closing runs one of two coroutines. Both lower the animator's
 * ResultPopupFlag, wait 0.27 seconds and destroy the parent object; in between, either the mission
 * item controller or a caller-supplied callback takes over. GetRewardItemName is a separate lookup
 * that formats a reward label from a type, id and amount.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;

namespace Battle
{
    public class BattleResultAchievementController : MonoBehaviour {
        public Button CloseBtn;
        public Text QuestNameText;
        public Text ItemText;
        public RawImage ItemIcon;
        public Animator animator;
        /// <summary>
        /// Call once per popup. controller is used only when isSkip is false and action only when
        /// it is true. The sound plays before any data is read, so it is heard even for quest types
        /// the switch below does not handle.
        /// </summary>
        public void Init(BattleResultMissionItemController controller,bool isSkip =false, System.Action action = null)
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MissionAllClear);
            // Each quest type keeps its bonus on a different master record. Types with no case
            // here, such as BATTLESTEP, leave both labels and the icon unchanged.
            switch (Singleton<BattleResultDataManager>.Instance.GetQuestType ()) {
            case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    this.QuestNameText.text = Singleton<BattleResultDataManager>.Instance.QuestData.questName;
                    // The label is the item name, "×", then the bonus amount, so a bonus value of
                    // 3 ends in "×3".
                    this.ItemText.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData().mission_bonus_type, Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData().mission_bonus_id) + "×" + Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData().mission_bonus_value;
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage (this.ItemIcon, Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData ().mission_bonus_type, Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData ().mission_bonus_id);
                    break;

                case GameDataManager.QuestType.QUEST:
                    this.QuestNameText.text = Singleton<BattleResultDataManager>.Instance.QuestData.questName;
                    this.ItemText.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(Singleton<BattleResultDataManager>.Instance.GetZoneMasterData().mission_bonus_type, Singleton<BattleResultDataManager>.Instance.GetZoneMasterData().mission_bonus_id) + "×" + Singleton<BattleResultDataManager>.Instance.GetZoneMasterData().mission_bonus_value;
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage (this.ItemIcon, Singleton<BattleResultDataManager>.Instance.GetZoneMasterData ().mission_bonus_type, Singleton<BattleResultDataManager>.Instance.GetZoneMasterData ().mission_bonus_id);
                    break;

                case GameDataManager.QuestType.MULTIQUEST:
                    this.QuestNameText.text = Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().name;
                    this.ItemText.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().mission_bonus_type, Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().mission_bonus_id) + "×" + Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().mission_bonus_value;
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage (this.ItemIcon, Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData ().mission_bonus_type, Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData ().mission_bonus_id);
                    break;

                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    // eventType is stored as an int and cast to the enum. Raid events take the
                    // quest name from the raid master record and set nothing else. Every other
                    // event kind uses the event multi-quest record for both the name and the
                    // bonus.
                    switch ((GameDataManager.EventType)Singleton<BattleResultDataManager>.Instance.QuestData.eventType)
                    {
                        case GameDataManager.EventType.Raid:
                            this.QuestNameText.text = Singleton<BattleResultDataManager>.Instance.GetRaidMultiQuestMasterData().name;
                            break;
                        default:
                            this.QuestNameText.text = Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().name;
                            this.ItemText.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().mission_bonus_type, Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().mission_bonus_id) + "×" + Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().mission_bonus_value;
                            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage (this.ItemIcon, Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData ().mission_bonus_type, Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData ().mission_bonus_id);
                            break;
                    }
                    break;
            }
            // First() lets only one click through, so repeated taps during the 0.27 second wait
            // cannot start a second coroutine. TakeUntilDestroy and AddTo end the subscription
            // together with this object.
            this.CloseBtn.OnClickAsObservable().First().TakeUntilDestroy(this.gameObject).Subscribe(_ =>
            {
                if(!isSkip)
                    StartCoroutine(NextCoroutine(controller));
                else
                    StartCoroutine(NextCoroutineSkip(controller,action));
            }).AddTo(this.gameObject);
        }
        IEnumerator NextCoroutine(BattleResultMissionItemController controller)
        {
            // The flag is cleared before the wait, so the animator gets its new state 0.27 seconds
            // before the handoff and removal.
            animator.SetBool("ResultPopupFlag", false);
            yield return new WaitForSeconds(0.27f);
            // The mission item controller continues the result flow before the popup goes.
            // Destroying the parent rather than this object removes the whole popup, including
            // this component.
            controller.SoulCrystalStart();
            Destroy(this.transform.parent.gameObject);
        }

        IEnumerator NextCoroutineSkip(BattleResultMissionItemController controller,System.Action action)
        {
            animator.SetBool("ResultPopupFlag", false);
            yield return new WaitForSeconds(0.27f);
            // A null action is allowed; the popup is still destroyed.
            if(action != null)
                action();
            Destroy(this.transform.parent.gameObject);
        }

        /// <summary>
        /// The name source depends on type. Some types use a fixed label and ignore id, most look
        /// id up as a string key in a CacheManager table, and three defer to
        /// IconLoader.GetItemName. An unknown type returns an empty string. Example: ITEM with id
        /// 12 and value 3 gives itemData[12].name followed by "×3".
        /// </summary>
        public string GetRewardItemName(int type, int id , int value)
        {
            switch(type)
            {
                case (int)Chest.ItemType.GEM:
                    return "ジェム×" + value.ToString();
                case (int)Chest.ItemType.ITEM:
                    return Singleton<GameDataManager>.Instance.itemData.itemData[id].name + "×" + value.ToString();
                case (int)Chest.ItemType.RUNE:
                    return CacheManager.RuneMasterData[id.ToString()].name + "×" + value.ToString();
                case (int)Chest.ItemType.ACCESSORY:
                    // Accessory names come from the upgrade table under key "1", indexed by the id
                    // stored on the accessory's own master record.
                    return CacheManager.AccessoryUpgradeMasterData["1"][CacheManager.AccessoryMasterData[id.ToString()].id.ToString()].name + "×" + value.ToString();
                case (int)Chest.ItemType.CORE:
                    return "ソウルクリスタル×" + value.ToString();
                case (int)Chest.ItemType.EXP:
                    return "妖精の涙×" + value.ToString();
                case (int)Chest.ItemType.UNIT:
                    return CacheManager.UnitMasterData[id.ToString()].name + "×" + value.ToString();
                case (int)Chest.ItemType.JOB:
                    return CacheManager.JobCategoryMasterData[id.ToString()].name + "×" + value.ToString();
                case (int)Chest.ItemType.EVENT:
                    return CacheManager.EventItemMasterData[id.ToString()].name + "×" + value.ToString();
                case (int)Chest.ItemType.ICON:
                    return CacheManager.IconsMasterData[id.ToString()].name + "×" + value.ToString();
                case (int)Chest.ItemType.RAID_POINT:
                    return "討伐ポイント×" + value.ToString();
                case (int)Chest.ItemType.WEAPON:
                    return CacheManager.WeaponMasterData[id.ToString()].name + "×" + value.ToString();
                case (int)Chest.ItemType.GUILD_ICON:
                    return CacheManager.GuildIconsMasterData[id.ToString()].name + "×" + value.ToString();
                case (int)Chest.ItemType.EventExpItem:
                    return GMSingleton<GameManager>.Instance.IconLoader.GetItemName(type, id) + "×" + value.ToString();
                case (int)Chest.ItemType.BATTLE_POINT:
                    return GMSingleton<GameManager>.Instance.IconLoader.GetItemName(type, id) + "×" + value.ToString();
                case (int)Chest.ItemType.GUILDCONTRIBUTION:
                    return GMSingleton<GameManager>.Instance.IconLoader.GetItemName(type, id) + "×" + value.ToString();
                default:
                    return string.Empty;
            }
        }
    }
}
