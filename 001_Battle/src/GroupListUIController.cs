using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GroupListUIController : UIControllerBase
{
	[SerializeField]
	private GameObject ListContent;
	[SerializeField]
	private GameObject ListPre;

	public override void Init()
	{
		base.Init();
		Singleton<GameChatManager>.Instance.ctrlGroup.updateListUI = UpdateUI;
		Singleton<GameChatManager>.Instance.ctrlGroup.openGroupChatUI = OpenChat;
		foreach (GroupData data in Singleton<ChatDataBase>.Instance.GroupDic.Values)
		{
			MakeGroupBase(data);
		}
	}

	public override void Close()
	{
		Singleton<GameChatManager>.Instance.ctrlGroup.updateListUI = null;
		Singleton<GameChatManager>.Instance.ctrlGroup.openGroupChatUI = null;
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

	private void MakeGroupBase(GroupData data)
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
				t.GetComponent<Text>().text = data.groupName;
			}
			else if (t.name == "ChatButton")
			{
				DisposableList.Add(t.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => OpenChat(data)));
			}
		}
		ListObjDic.Add(data.id.ToString(), listObj);
	}

	private void OpenChat(GroupData data)
	{
		GroupChatUIController ctrlGroupChat = GetComponent<GroupChatUIController>();
		if (!ctrlGroupChat.isChatOpenOk) return;
		ctrlGroupChat.isChatOpenOk = false;
		Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.GROUP, false);
		Singleton<GameChatManager>.Instance.chatType = CHAT_TYPE.GROUP;
		Singleton<GameChatManager>.Instance.ctrlGroup.GetMessage(data.id, (MessageReceiveData res) =>
		{
			ctrlGroupChat.Init(data, () =>
			{
				ctrlGroupChat.isChatOpenOk = true;
				if (!res.isMessageEnd)
				{
					ctrlGroupChat.LoopMakeMessage();
				}
				else
				{
					ctrlGroupChat.SetMakeMessageEvent();
					ctrlGroupChat.ResetUnreadMessageId();
				}
			});
		});
	}
}
