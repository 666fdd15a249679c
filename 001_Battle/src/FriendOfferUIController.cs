using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FriendOfferUIController : ChatListUIControllerBase
{
	[SerializeField]
	private InputField_Fix serchInput;
	[SerializeField]
	private Button serchButton;

	public override void Init()
	{
		base.Init();
		Singleton<GameChatManager>.Instance.ctrlFriend.makeSerchUSerList = MakeSerchUserList;
		// Blank or whitespace-only input never starts a search, and the trimmed text is what gets
		// sent.
		DisposableList.Add(serchButton.OnClickAsObservable().Where(_ => serchInput.text.Trim().Length > 0)
			.Subscribe(_ => Singleton<GameChatManager>.Instance.ctrlFriend.SerchUser(serchInput.text.Trim())));
		MakeSerchUserList();
	}

	public override void Close()
	{
		Singleton<GameChatManager>.Instance.ctrlFriend.makeSerchUSerList = null;
		ClearList();
	}

	private void MakeSerchUserList()
	{
		DestroyList();
		foreach (FriendData data in Singleton<ChatDataBase>.Instance.SerchUserDic.Values)
		{
			// An id already in ListObjDic gets no second row.
			if (ListObjDic.ContainsKey(data.id.ToString())) continue;
			GameObject listObj = MakeListObj();
			listObj.GetComponent<SerchUserBase>().Init(data);
			ListObjDic.Add(data.id.ToString(), listObj);
		}
	}
}
