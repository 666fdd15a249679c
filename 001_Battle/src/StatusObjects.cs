/*
 * Shows a friend's name, rank and status on optional UI elements and skips any element that is
 * null.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusObjects{
	public Text userNameText;
	public Text MRText;
	public Text statusText;
	public GameObject onlineImage;
	public GameObject inBattleImage;
	public GameObject offlineImage;
	public GameObject trainingImage;

	public void Update(FriendData data){
		if(this.userNameText != null){
			userNameText.text = data.userName;
		}
		if(this.MRText != null){
			MRText.text = data.multiRank;
		}
		if(statusText != null){
			statusText.text = data.status.ToString();
			// colors has three entries, so a status whose integer value falls outside 0 to 2
			// throws here.
			statusText.color = ChatStatusColor.colors[(int)data.status];
		}
		// The images switch only when all three are assigned, and Training shows the in-battle
		// image.
		if(onlineImage != null && offlineImage != null && inBattleImage != null){
			if(data.status == FRIEND_STATUS.OnLine){
				onlineImage.SetActive(true);
				inBattleImage.SetActive(false);
				offlineImage.SetActive(false);
			}
			else if(data.status == FRIEND_STATUS.InBattle || data.status == FRIEND_STATUS.Training){
				onlineImage.SetActive(false);
				inBattleImage.SetActive(true);
				offlineImage.SetActive(false);
			}
			else if(data.status == FRIEND_STATUS.Offline){
				onlineImage.SetActive(false);
				inBattleImage.SetActive(false);
				offlineImage.SetActive(true);
			}
		}
	}
}
