using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FriendListUIController : UIControllerBase
{
	[SerializeField]
	private GameObject ListContent;
	[SerializeField]
	private GameObject ListPre;

	public override void Init()
	{
		base.Init();
		Singleton<GameChatManager>.Instance.ctrlFriend.updateUI = UpdateUI;
		Singleton<GameChatManager>.Instance.ctrlFriend.addFriendList = MakeFriendBase;
		foreach (FriendData data in Singleton<ChatDataBase>.Instance.FriendDic.Values)
		{
			MakeFriendBase(data);
		}
	}

	public override void Close()
	{
		Singleton<GameChatManager>.Instance.ctrlFriend.updateUI = null;
		Singleton<GameChatManager>.Instance.ctrlFriend.addFriendList = null;
		DisposableList.ForEach(x => x.Dispose());
		DisposableList.Clear();
		foreach (GameObject obj in new List<GameObject>(ListObjDic.Values))
		{
			MonoBehaviourCustom.Destroy(obj);
		}
		ListObjDic.Clear();
	}

	public void UpdateUI()
	{
		StartCoroutine(UpdateUICoroutine());
	}

	private IEnumerator UpdateUICoroutine()
	{
		Close();
		yield return 0;
		Init();
	}

	private void MakeFriendBase(FriendData data)
	{
		if (ListObjDic.ContainsKey(data.id.ToString())) return;
		GameObject listObj = Instantiate(ListPre);
		listObj.transform.SetParent(ListContent.transform);
		listObj.transform.localPosition = Vector3.zero;
		listObj.transform.localScale = Vector3.one;
		foreach (Transform t in listObj.GetComponentsInChildren<Transform>())
		{
			if (t.name == "UserName")
			{
				t.GetComponent<Text>().text = data.userName;
			}
			else if (t.name == "ChatButton")
			{
				DisposableList.Add(t.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => OpenChat(data)));
			}
		}
		ListObjDic.Add(data.id.ToString(), listObj);
	}

	private void OpenChat(FriendData data)
	{
		FriendChatUIController ctrlFriendChat = GetComponent<FriendChatUIController>();
		if (!ctrlFriendChat.isChatOpenOk) return;
		ctrlFriendChat.isChatOpenOk = false;
		Singleton<ChatDataBase>.Instance.LoadMessageData(CHAT_TYPE.FRIEND, data.id, 50);
		Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.FRIEND, false);
		Singleton<GameChatManager>.Instance.chatType = CHAT_TYPE.FRIEND;
		Singleton<GameChatManager>.Instance.ctrlFriend.GetMessage(data.id, (MessageReceiveData res) =>
		{
			ctrlFriendChat.Init(data, () =>
			{
				ctrlFriendChat.isChatOpenOk = true;
				if (!res.isMessageEnd)
				{
					ctrlFriendChat.LoopMakeMessage();
				}
				else
				{
					ctrlFriendChat.SetMakeMessageEvent();
					ctrlFriendChat.ResetUnreadMessageId();
				}
			});
		});
	}
}
