using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// Timeline feed. It shows at most timeLineDataMax entries from ChatDataBase.timeLineData, keyed by
/// the entry id. Admin notices are hidden once expired and are removed from the data when
/// updatedTime passes.
/// </summary>
public class TimelineUIController : MonoBehaviourCustom
{
	[SerializeField] GameObject content;
	[SerializeField] GameObject logPre;
	[SerializeField] GameObject balloonObj; // ふきだしお知らせオブジェクト
	[SerializeField] Text balloonText; // お知らせテキスト
	[SerializeField] GameObject emptyTextObj; // 空の場合に表示テキスト

	FriendChatUIController ctrlFriendChatUI;
	GroupChatUIController ctrlGroupChatUI;
	ChatUIController ctrlChatUI;
	GuildChatUIController ctrlGuildChatUI;
	Dictionary<string, GameObject> objList = new Dictionary<string, GameObject>();

	private int timeLineDataMax = 20; // タイムラインに表示するデータ数最大

	/// <summary>
	/// コンテンツ取得
	/// </summary>
	public GameObject GetContent()
	{
		return content;
	}

	#region 初期化
	/// <summary>
	/// Init registers MakeLog as the timeline callback on the friend, group and logfeed
	/// controllers. Close must clear those, or they keep calling into this object after it closes.
	/// </summary>
	public void Init()
	{
		// 一旦クリア
		Singleton<ChatDataBase>.Instance.ClearTimelineBalloonCount();
		balloonObj.SetActive(false);

		// UIを各別でもってくる
		this.ctrlFriendChatUI = this.gameObject.GetComponent<FriendChatUIController>();
		this.ctrlGroupChatUI = this.gameObject.GetComponent<GroupChatUIController>();
		this.ctrlChatUI = this.gameObject.GetComponent<ChatUIController>();
		this.ctrlGuildChatUI = this.gameObject.GetComponent<GuildChatUIController>();

		// ログ生成デリゲートインスタンス作成
		Singleton<GameChatManager>.Instance.ctrlFriend.makeTimeline = new ChatControllerBase.MakeLogfeed(MakeLog);
		Singleton<GameChatManager>.Instance.ctrlGroup.makeTimeline = new ChatControllerBase.MakeLogfeed(MakeLog);
		Singleton<GameChatManager>.Instance.ctrlLogfeed.makeTimeline = new ChatControllerBase.MakeLogfeed(MakeLog);

		// システムメッセージをとる
		if (!Singleton<ChatDataBase>.Instance.isSystemMessFlg)
		{
			// The system message is fetched only once per ChatDataBase lifetime, guarded by
			// isSystemMessFlg.
			Singleton<GameChatManager>.Instance.ctrlLogfeed.GetSystemMessage();
			Singleton<ChatDataBase>.Instance.isSystemMessFlg = true;
		}

		CheckAdminMessageTime();

		// ログを出す
		MakeLogList();
	}
	public void Close()
	{
		Singleton<GameChatManager>.Instance.ctrlFriend.makeTimeline = null;
		Singleton<GameChatManager>.Instance.ctrlGroup.makeTimeline = null;
		Singleton<GameChatManager>.Instance.ctrlLogfeed.makeTimeline = null;
	}
	public void MakeLogList()
	{
		StartCoroutine(MakeLogListCorouotine());
	}
	#endregion


	#region ログ生成
	/// <summary>
	/// ログ一覧表示
	/// </summary>
	private IEnumerator MakeLogListCorouotine()
	{
		// 表示オブジェクトを全て消す
		DeleteAllObjList();

		// 20件になるまで削除
		while (Singleton<ChatDataBase>.Instance.timeLineData.Count > timeLineDataMax)
		{
			DeleteLastObjList();
		}

		// ログに表示
		List<KeyValuePair<int, LogfeedData >> sortList = new List<KeyValuePair<string, LogfeedData>>(Singleton<ChatDataBase>.Instance.timeLineData).ConvertAll
					(x => new KeyValuePair<int, LogfeedData>(Convert.ToInt32(x.Key), x.Value));
		// Keys are parsed as ints so that "10" sorts after "9". Because each MakeLog inserts at
		// sibling index 0, the highest number ends up on top.
		sortList.Sort((x, y) => x.Key - y.Key); // ナンバー順にソート

		lock (sortList)
		{
			foreach (KeyValuePair<int, LogfeedData> data in sortList)
			{
				if (data.Value.isAdmin && IsTimeOver(data.Value))
				{
					continue;
				}

				MakeLog(data.Value);

				// Each new row is hidden until the loop ends, then all rows are shown together.
				// This relies on MakeLog having added data.id to objList, which it skips when
				// content is null.
				objList[data.Value.id].SetActive(false);
			}
		}

		// 表示アクティブ
		foreach (string key in objList.Keys)
		{
			if ( objList[key] != null)
				objList[key].SetActive(true);
		}

		// 空白フラグOnOff
		if (objList.Count == 0)
			emptyTextObj.SetActive(true);
		else
			emptyTextObj.SetActive(false);

		yield return 0;
	}

	/// <summary>
	/// True when the notice has already ended (updatedTime is in the past) or has not started yet
	/// (createTime is in the future).
	/// </summary>
	private bool IsTimeOver(LogfeedData data)
	{
		DateTime now = Singleton<GameDataManager>.Instance.GetCurrentDateTime();

		double workUpdateTime = data.updatedTime.Subtract(now).TotalSeconds;
		if (workUpdateTime < 0)
		{
			return true;
		}

		double workCreateTime = data.createTime.Subtract(now).TotalSeconds;
		if (workCreateTime > 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 内部リストに保存されてる分のオブジェクトを消す
	/// </summary>
	private void DeleteAllObjList()
	{
		List<GameObject> destroyList = new List<GameObject>();
		foreach (string key in objList.Keys)
		{
			destroyList.Add(objList[key]);
		}

		for (int i = 0; i < destroyList.Count; i++)
		{
			if (destroyList[i] != null)
				Destroy(destroyList[i]);
		}
		destroyList.Clear();

		objList.Clear();
	}

	/// <summary>
	/// リストの一番終わりにある物を消す
	/// 管理者メッセージ以外
	/// </summary>
	private void DeleteLastObjList()
	{
		// Finds the non-admin entry with the smallest numeric key, which is the oldest. Admin
		// notices are never trimmed here.
		int tmp = int.MaxValue;
		string key = string.Empty;
		foreach (string str in Singleton<ChatDataBase>.Instance.timeLineData.Keys)
		{
			if (!Singleton<ChatDataBase>.Instance.timeLineData.ContainsKey(str))
			{ 
				continue;
			}

			if (Singleton<ChatDataBase>.Instance.timeLineData[str].isAdmin)
			{
				continue;
			}
			if (str.ToInt32() < tmp)
			{
				key = str;
				tmp = str.ToInt32();
			}

		}

		// Every entry is an admin notice, so there is nothing to remove.
		if (string.IsNullOrEmpty(key))
		{
			return;
		}

		if (objList.ContainsKey(key))
		{
			Destroy(objList[key]);
			objList.Remove(key);
		}

		if (Singleton<ChatDataBase>.Instance.timeLineData.ContainsKey(key))
		{
			Singleton<ChatDataBase>.Instance.timeLineData.Remove(key);
		}
	}

	/// <summary>
	/// ログ作成
	/// </summary>
	public void MakeLog(LogfeedData data)
	{
		if (content == null)
			return;

		// A duplicate id is ignored, so the same entry arriving from more than one controller is
		// shown once.
		if (objList.ContainsKey(data.id))
		{
			return;
		}

		GameObject obj = Instantiate(logPre);
		obj.transform.SetParent(content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		// New logs go to the top of the list.
		obj.transform.SetSiblingIndex(0);

		TimelineBase ctrl = obj.GetComponent<TimelineBase>();
		ctrl.Init(
			data,
			ctrlFriendChatUI,
			ctrlGroupChatUI,
			ctrlChatUI,
			ctrlGuildChatUI
		  );
		objList.Add(data.id, obj);

		// ログ空白フラグOff
		emptyTextObj.SetActive(false);

		// With 21 rows the oldest non-admin row is dropped. Because admin rows are never dropped,
		// the count can stay above 20.
		if (objList.Count > timeLineDataMax)
		{
			DeleteLastObjList();
		}
	}
	#endregion


	/// <summary>
	/// 「お知らせ」ふきだし部分の制御
	/// </summary>
	private void CheckBalloon()
	{
		// While the timeline is open, the unread count is reset every frame, so only entries that
		// arrive while it is closed are counted.
		if (Singleton<ChatUIObject>.Instance.NowField == CHAT_TYPE.TIMELINE)
		{
			// タイムライン表示中はふきだしに表示する値をリセットして、ふきだしアイコンを非表示
			Singleton<ChatDataBase>.Instance.ClearTimelineBalloonCount();
		}
		int count = Singleton<ChatDataBase>.Instance.newTimelineCount;
		if (Singleton<ChatUIObject>.Instance.NowField == CHAT_TYPE.TIMELINE || count == 0)
		{
			balloonObj.SetActive(false);
		}
		else
		{
			balloonObj.SetActive(true);
			// Counts over 99 show as "99+", e.g. 150 becomes "99+".
			balloonText.text = (count > 99) ? "99+" : count.ToString();
		}

	}

	/// <summary>
	/// 「お知らせ」管理者メッセージの有効期限チェック
	/// </summary>
	private void CheckAdminMessageTime()
	{
		Dictionary<string ,LogfeedData> dic = Singleton<ChatDataBase>.Instance.timeLineData;
		string removeKey = string.Empty;
		foreach (string str in dic.Keys)
		{
			if (!dic[str].isAdmin)
				continue;
			// Only the first expired notice is removed per call. Any others are removed on later
			// frames, since Update calls this every frame.
			if ((dic[str].updatedTime - Singleton<GameDataManager>.Instance.GetCurrentDateTime()).TotalSeconds <= 0)
			{
				removeKey = str;
				break;
			}
		}

		if (!string.IsNullOrEmpty(removeKey))
		{
			Singleton<ChatDataBase>.Instance.timeLineData.Remove(removeKey);
			SingletonMonoBehaviour<GlobalMenuController>.Instance.ctrlChat.RemoveAdminMessage();
			MakeLogList();
		}
	}

	private void Update()
	{
		// ふきだし制御
		CheckBalloon();

		// 管理者メッセージチェック
		CheckAdminMessageTime();
	}
}
