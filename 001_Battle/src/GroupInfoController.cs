/*
 * Fetches one group's detail info over the socket, shows a loading window while waiting and opens
 * an info popup from the reply. TimeoutFlgDic tracks each pending id: false while waiting, removed
 * by a reply or by the 10-second timeout. A reply whose id has no entry, or that arrives after the
 * timeout, is dropped.
 */
using BestHTTP.SocketIO;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GroupInfoController : MonoBehaviourCustom
{
	private Socket socket;
	private bool isPushBackButton = false;

	private Dictionary<string , bool> TimeoutFlgDic = new Dictionary<string, bool>();

	//ソケット設定
	public void CtrlSocket(Socket _socket)
	{
		socket = _socket;
	}
		
	public void GetGroupInfo(string id)
	{
		// A new request for the same id replaces any earlier entry with a fresh false flag.
		if (TimeoutFlgDic.ContainsKey (id)) {
			TimeoutFlgDic.Remove (id);
		}
		TimeoutFlgDic.Add (id, false);
		if (Singleton<GameChatManager>.Instance.isConnecting || !Singleton<GameChatManager>.Instance.IsConnecting ()) {
			if (!Singleton<GameSceneManager>.Instance.isChanging) {
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup ("確認", "グループ情報を取得できません。\nチャットの接続状況を確認してから\nもう一度お試しください。", null, true, null);
				Singleton<GameChatManager>.Instance.PowerConnect();
			}
			return;
		}
		isPushBackButton = false;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);
		// Once binds the handler for the next "group_info_received" only.
		socket.Once("group_info_received", OnGroupInfo);
		socket.Emit("get_group_info",id);
		StartCoroutine (CheckTimeout (id));
	}

	private IEnumerator CheckTimeout(string id)
	{
		yield return new WaitForSeconds (10.0f);
		if (TimeoutFlgDic.ContainsKey (id)) {
			TimeoutFlgDic [id] = true;
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
		if (TimeoutFlgDic.ContainsKey (id)) {
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup ("確認", "タイムアウトしました。\n通信環境の良い所でもう一度お試しください。", null, true, null);
			Singleton<GameChatManager>.Instance.PowerConnect();
			TimeoutFlgDic.Remove (id);
		}
	}

	private void OnGroupInfo(Socket _socket, Packet packet, params object[] args)
	{
		// isPushBackButton is reset to false on each request; while it is true the reply is
		// ignored.
		if (isPushBackButton) {
			return;
		}
		var detailData = MakeGroupDetailData (args [0] as Dictionary<string, object>);
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
		if (detailData == null) {
			return;
		}
		// The reply is matched by the id inside its data, so a reply for an id with no pending
		// request shows nothing.
		if (TimeoutFlgDic.ContainsKey (detailData.id)) {
			if (TimeoutFlgDic [detailData.id]) {
				TimeoutFlgDic.Remove (detailData.id);
				return;
			} else {
				TimeoutFlgDic.Remove (detailData.id);
			}
		} else {
			return;
		}
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeGroupInfoPopup (detailData);
	}

	private GroupDetailInfoData MakeGroupDetailData(Dictionary<string, object> dic)
	{
		var detailData = new GroupDetailInfoData ();
		detailData.Set (dic);
		return detailData;
	}
}
