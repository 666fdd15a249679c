/*
 * Highlights either the guild button or the add-guild button while the player is in no chat group,
 * so at most one highlight is active. Each method first hides both, then shows one only when
 * GroupDic is empty. Init changes nothing when IsConnecting() is false, and picks the add-guild
 * highlight when the GROUP list is already shown.
 */
using UnityEngine;

public class GuildFocusController : SingletonMonoBehaviour<GuildFocusController> {
	[SerializeField]private GameObject guildButtonFocus;
	[SerializeField]private GameObject addGuildButtonFocus;

	public void Init()
	{
		// チャット接続が終わっていないときはつかない.
		if(GameChatManager.Instance.IsConnecting() == false)
			return;

		guildButtonFocus.SetActive(false);
		addGuildButtonFocus.SetActive(false);

		if(ChatDataBase.Instance.GroupDic.Count <= 0)
		{
			if(ChatUIObject.Instance.NowList != CHAT_TYPE.GROUP)
			{
				guildButtonFocus.SetActive(true);
			}
			else
			{
				addGuildButtonFocus.SetActive(true);
			}
		}
	}

	public void FocusGroupButton()
	{
		guildButtonFocus.SetActive(false);
		addGuildButtonFocus.SetActive(false);
		if(ChatDataBase.Instance.GroupDic.Count <= 0)
		{
			guildButtonFocus.SetActive(true);
		}
	}

	public void FocusAddGroupButton()
	{
		guildButtonFocus.SetActive(false);
		addGuildButtonFocus.SetActive(false);
		if(ChatDataBase.Instance.GroupDic.Count <= 0)
		{
			addGuildButtonFocus.SetActive(true);
		}
	}
}
