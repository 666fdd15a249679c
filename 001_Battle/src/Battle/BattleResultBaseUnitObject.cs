/*
 * Shows one unit slot on the battle result screen for entry i of
 * BattleResultDataController.ubDataList. Init reveals the slot and starts loading the unit's
 * upper-body portrait with its alpha image. It then, by quest type, turns on a player or NPC tag,
 * fills the unit and player names and loads the job icon. In solo-style quests the player tag
 * marks the party leader. In ordinary multiplayer quests it marks the slot whose user id, read
 * from BattleResultDataManager, matches the local user.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Battle
{
    public class BattleResultBaseUnitObject : MonoBehaviour
    {

        public RawImage UnitImage;
        public Material[] UnitMat;
        public Text PlayerNameText;
        public Text UnitNameText;
        public GameObject PlayerTag;
        public GameObject NPCTag;
        public GameObject UserNameTag;
        public GameObject EmptyUnit;
        public GameObject UnitNameObj;
        public Image JobIcon;
        /// <summary>
        /// i must be a valid index into ubDataList, and for ordinary multiplayer quests also for
        /// GetUserID and GetMultiUserName. Tags are only switched on here, never off, so the slot
        /// relies on them starting inactive.
        /// </summary>
        public void Init(int i)
        {
            EmptyUnit.SetActive(false);
            UnitImage.gameObject.SetActive(true);
            UnitNameObj.gameObject.SetActive(true);
            LoadCoroutine(i);
            UIAssetLoadController assetController = JobIcon.GetComponent<UIAssetLoadController>();

            // Quest types with no case here get the visible slot and portrait but no tag, names or
            // job icon.
            switch (Singleton<BattleResultDataManager>.Instance.GetQuestType())
            {
                case GameDataManager.QuestType.QUEST:
                case GameDataManager.QuestType.BATTLESTEP:
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    // Compares this entry's id with the leader unit id of the current party: a
                    // match shows the player tag, any other unit the NPC tag. The player name
                    // shown is always the local user's.
                    if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).GetleaderId(Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex) == Singleton<BattleResultDataController>.Instance.ubDataList[i].id)
                    {
                        PlayerTag.SetActive(true);
                    }
                    else
                    {
                        NPCTag.SetActive(true);
                    }
                    UnitNameText.text = CacheManager.UnitMasterData[Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id.ToString()].name;
                    // The icon path joins a fixed prefix, the unit's job id passed through
                    // ConvertID, and a fixed suffix.
                    assetController.Load("/Image/icon/job_medium/jo" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.UnitMasterData[Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id.ToString()].job_id) + "_medium_tex",false,true);
                    PlayerNameText.text = Singleton<GameDataManager>.Instance.userData.UserName;
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    // Raid events and quests with single_multi equal to 1 are treated like solo
                    // quests and use the local party leader. Only other multiplayer quests read
                    // per-slot user data.
                    if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.eventType == (int)GameDataManager.EventType.Raid || PhotonSingleton<BattleManager>.Instance.CurrentQuestData.single_multi == 1)
                    {
                        if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).GetleaderId(Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex) == Singleton<BattleResultDataController>.Instance.ubDataList[i].id)
                        {
                            PlayerTag.SetActive(true);
                        }
                        else
                        {
                            NPCTag.SetActive(true);
                        }
                        UnitNameText.text = CacheManager.UnitMasterData[Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id.ToString()].name;
                        assetController.Load("/Image/icon/job_medium/jo" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.UnitMasterData[Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id.ToString()].job_id) + "_medium_tex",false,true);
                        PlayerNameText.text = Singleton<GameDataManager>.Instance.userData.UserName;
                    }
                    else
                    {
                        // A user id of 0 means no user and shows the NPC tag. Any other id shows
                        // the user name tag, plus the player tag when it equals the local user's
                        // id.
                        if (Singleton<BattleResultDataManager>.Instance.GetUserID(i) != 0)
                        {
                            if (Singleton<BattleResultDataManager>.Instance.GetUserID(i) == Singleton<GameDataManager>.Instance.userData.Id)
                            {
                                PlayerTag.SetActive(true);
                            }
                            UserNameTag.SetActive(true);
                        }
                        else
                        {
                            NPCTag.SetActive(true);
                        }
                        UnitNameText.text = CacheManager.UnitMasterData[Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id.ToString()].name;
                        PlayerNameText.text = Singleton<BattleResultDataManager>.Instance.GetMultiUserName(i);
                        assetController.Load("/Image/icon/job_medium/jo" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.UnitMasterData[Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id.ToString()].job_id) + "_medium_tex",false,true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns at once after handing off the load. It builds the asset path from the entry's
        /// unit and skin ids and passes the portrait path and its alpha path to the
        /// UIAssetLoadController on UnitImage.
        /// </summary>
        void LoadCoroutine(int i)
        {
            UnitAssetPath UAssetPath = new UnitAssetPath((int)Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id, (int)Singleton<BattleResultDataController>.Instance.ubDataList[i].skin_id);
            UIAssetLoadController assetController = UnitImage.GetComponent<UIAssetLoadController>();
            assetController.LoadWithAlpha(GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(UAssetPath), GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(UAssetPath));
        }
    }
}
