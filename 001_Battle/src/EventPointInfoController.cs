/*
 * Fills a small panel with the event item of the current room's quest. Init reads the quest id
 * from the Photon room properties and takes the request item of that quest's first
 * EventPointMasterData entry. It then loads that item's icon and shows how many of the item the
 * player owns.
 */
using UnityEngine.UI;
using UnityEngine;

public class EventPointInfoController : MonoBehaviour
{
    public GameObject EventPointIcon;
    public Text eventPointText;
    private LobbyString lobbyStr = new LobbyString();

    // Use this for initialization
    void Start ()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void Init()
    {
        int QuestID = System.Convert.ToInt32(lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties));
        int itemId = 1;
        // Only the first entry is read; if there are no entries, itemId stays 1.
        foreach (var dic in CacheManager.EventPointMasterData[QuestID.ToString()])
        {
            itemId = dic.Value.request_item_id;
            break;
        }

        //icon表示
        var EventPointIconAssetLoadController = EventPointIcon.GetComponent<UIAssetLoadController>();
        EventPointIconAssetLoadController.Load("/Image/icon/EventItem/ei" + CacheManager.EventItemMasterData[itemId.ToString()].id.Complete(4) + "_tex", false, true);

        long ownedNum = 0;
        int requestItemId = 0;
        foreach (var dic in CacheManager.EventPointMasterData[QuestID.ToString()])
        {
            requestItemId = dic.Value.request_item_id;
            break;
        }
        // A quest or item missing from the player's data leaves ownedNum at 0.
        if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey((long)QuestID))
        {
            if (Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)QuestID].ContainsKey((long)requestItemId))
            {
                ownedNum = Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)QuestID][(long)requestItemId].num;
            }
            else
            {
                ownedNum = 0;
            }
        }

        if (ownedNum != 0)
        {
            // "#,#" groups thousands, so 12345 becomes "12,345" in an English culture. It prints 0
            // as an empty string, which is why zero has its own branch.
            eventPointText.text = string.Format("{0:#,#}", ownedNum);
        }
        else
        {
            eventPointText.text = "0";
        }
    }
}
