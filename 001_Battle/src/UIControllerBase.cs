/*
 * Base class for chat UI controllers. It creates chat message objects from MessageData, stores
 * them in the ChatUIObject's messageObjDic nested by chat type, then id, then num, and decides
 * which of them are visible. Init fetches the ChatUIObject once and then calls
 * MakeChatMessageList, which subclasses override, so chatObjects is set before any message method
 * runs. A message is shown only when its type matches GameChatManager's current chatType and its
 * id equals targetName. MessageView applies that rule again for one type when the shown id
 * changes, and DeleteMessage destroys all messages stored under one id.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

// 共通で使っている関数を管理しています
public class UIControllerBase : MonoBehaviourCustom
{
	/// <summary>
	/// ファイル先にターゲットIDセット
	/// </summary>
	protected string targetName { get; set; }
	protected ChatUIObject chatObjects; // チャットUI

	public Text ChatTargetNameText; // チャットターゲット名前
	public GameObject MessagePre; // チャットメッセージプレハブ
	public GameObject ChatMessageContent; // チャット一覧表示オブジェクト

	protected List<System.IDisposable> DisposableList = new List<System.IDisposable>();    // 追加したUniRxの処理を管理しておくリスト

	protected Dictionary<string, GameObject> ListObjDic = new Dictionary<string, GameObject>(); // 生成したものをいれていく、一応管理 

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Init()
	{
		// 使う予定のオブジェクトとってくる
		this.chatObjects = this.chatObjects ?? GetComponent<ChatUIObject>();

		// チャットリスト生成
		MakeChatMessageList();
	}

	/// <summary>
	/// UIを閉じる前の処理
	/// </summary>
	public virtual void Close()
	{
	}

	/// <summary>
	/// チャット部分に、取ってきたチャットのオブジェクト
	/// を入れていく処理
	/// </summary>
	protected virtual void MakeChatMessageList()
	{ 
		// 継承先で作っていく
	}

	/// <summary>
	/// メッセージ削除
	/// </summary>
	protected void DeleteMessage(CHAT_TYPE type, string id)
	{
		// If the type or the id is missing there is nothing to delete, so the method returns
		// without calling OpenField.
		if (!chatObjects.messageObjDic.ContainsKey(type))
		{
			return;
		}
		if (!chatObjects.messageObjDic[type].ContainsKey(id))
		{
			return;
		}

		// The message objects of the matching id are first copied into this list and then
		// destroyed.
		List<GameObject> deleteObjList = new List<GameObject>();
		foreach (string key1 in chatObjects.messageObjDic[type].Keys)
		{
			if (key1 == id)
			{ 
				foreach (GameObject obj in chatObjects.messageObjDic[type][key1].Values)
				{
					deleteObjList.Add(obj);
				}
				break;
			}
		}

		for ( int i = 0; i < deleteObjList.Count; i++)
		{
			Destroy(deleteObjList[i]);
			deleteObjList[i] = null;
		}

		// Only the inner dictionary is emptied. The id key stays in messageObjDic with no entries,
		// so IsAlredy returns false for its old nums and those messages can be created again.
		chatObjects.messageObjDic[type][id].Clear();
		Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.TIMELINE, false, true);
	}

	/// <summary>
	/// Returns true only when the type, the id and the num all exist in messageObjDic.
	/// </summary>
	private bool IsAlredy(MessageData data)
	{
		if (!chatObjects.messageObjDic.ContainsKey(data.type))
		{
			return false;
		}

		if (!chatObjects.messageObjDic[data.type].ContainsKey(data.id))
		{
			return false;
		}

		if (!chatObjects.messageObjDic[data.type][data.id].ContainsKey(data.num))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// チャットメッセージ要素作成
	/// </summary>
	public void MakeChatMessage(MessageData data)
	{
		// A message already stored under the same type, id and num is not created twice.
		if (IsAlredy(data))
		{
			return;
		}

		GameObject msgobj = Instantiate(MessagePre);

		Transform parent = ChatMessageContent.transform;
		msgobj.transform.SetParent(parent);
		msgobj.transform.localPosition = Vector3.zero;
		msgobj.transform.localScale = Vector3.one;

		// Passing true includes inactive children. The texts are found by the child names "Name"
		// and "Message".
		Transform[] children = msgobj.GetComponentsInChildren<Transform>(true);
			
		foreach (Transform obj in children)
		{
			if (obj.name == "Name")
			{
				// The name line joins id and senderId with a space, so id "room1" and senderId
				// "42" give "room1 42".
				obj.GetComponent<Text>().text = data.id + " " + data.senderId;
			}
			else if (obj.name == "Message")
			{
				obj.GetComponent<Text>().text = data.message;
			}
		}
			
		// 内部に持っておく 
		if (!chatObjects.messageObjDic.ContainsKey(data.type))
		{
			// The three branches create whichever nesting levels are missing, so the message
			// always ends up at messageObjDic[type][id][num].
			Dictionary<string, Dictionary<string, GameObject>> workPool = new Dictionary<string, Dictionary<string, GameObject>>();
			Dictionary<string, GameObject> workpool2 = new Dictionary<string, GameObject>();
			workpool2.Add(data.num, msgobj);
			workPool.Add(data.id, workpool2);
			chatObjects.messageObjDic.Add(data.type, workPool);
		}
		else if (!chatObjects.messageObjDic[data.type].ContainsKey(data.id))
		{
			Dictionary<string, GameObject> workpool2 = new Dictionary<string, GameObject>();
			workpool2.Add(data.num, msgobj);
			chatObjects.messageObjDic[data.type].Add(data.id, workpool2);
		}
		else
		{
			chatObjects.messageObjDic[data.type][data.id].Add(data.num, msgobj);
		}

		// 表示中の対象以外は非表示
		if (data.type == Singleton<GameChatManager>.Instance.chatType)
		{
			// 違う場合非表示
			if (data.id != targetName)
			{
				// A message of the current chat type but for another target id is kept, but
				// hidden.
				msgobj.SetActive(false);
			}
		}
		else
		{
			// Messages whose type differs from the current chatType are hidden as well.
			msgobj.SetActive(false);
		}
	}

	/// <summary>
	/// 対象のID以外非表示に
	/// </summary>
	protected void MessageView(CHAT_TYPE type, string id)
	{
		// Only messages of the given type change; messages of other types keep their active state.
		if (!chatObjects.messageObjDic.ContainsKey(type))
		{
			return;
		}

		foreach (string key1 in chatObjects.messageObjDic[type].Keys)
			foreach (GameObject obj in chatObjects.messageObjDic[type][key1].Values)
			{
				// For example, with ids "a" and "b" stored, MessageView(type, "b") hides every
				// message of "a" and shows every message of "b".
				if (key1 != id)
				{
					obj.SetActive(false);
				}
				else
				{
					obj.SetActive(true);
				}
			}
	}
}
