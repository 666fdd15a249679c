/*
 * Displays one guild member row. Init stores the FriendData, sets the icon, trims the name and
 * wires the icon button. It also hides all three status markers when the member is neither in
 * FriendDic nor the local user. After that, Update re-reads the stored data every frame: it picks
 * the online, in-battle or offline marker, tints the icon, and re-checks the icon id and name, so
 * later changes to the same FriendData show without another Init. Update does nothing until Init
 * has set data.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// ギルドメンバーの共通管理
/// </summary>
public class GroupMenberBase : ChatUIBase
{
	FriendData data = null;
	#region SettingField

	[SerializeField]
	RawImage icon;

	[SerializeField]
	GameObject onlineObj;

	[SerializeField]
	GameObject inBattleObj;

	[SerializeField]
	GameObject offlineObj;

	[SerializeField]
	GameObject popupPre;

	[SerializeField]
	Text nameText;

	#endregion


	//フレンド情報を入れて
	public void Init (FriendData _data)
	{
		data = _data;

		//Icon
		SetUserIconImage (icon, data.iconId);

		//ログイン状態

		if (!Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey (data.id.ToString ())) {
			// Ids are compared as strings here, against UserDataController's Id, while Update and
			// CtrlButton compare against ChatDataBase.MyData.id.
			if (Singleton<UserDataController>.Instance.Id.ToString () != data.id.ToString ()) {
				onlineObj.SetActive (false);
				inBattleObj.SetActive (false);
				offlineObj.SetActive (false);
			}
		}

		CheckGroupMemberName ();

		//ボタン
		var button = icon.gameObject.GetComponent<Button> ();
		CtrlButton (button);
	}

	// ギルドメンバーの名前表示をここで管理
	void CheckGroupMemberName ()
	{
		string str = data.userName;

		// 絵文字の数
		int emNum = ChatString.GetEmNum (str);
		// 1行の最大表示バイト数
		int lineMaxByte = 16;

		str = ChatString.SafeSubstringInByte (str, lineMaxByte);

		// The limit is 10 characters, or 7 when the byte-trimmed name ends in an emoji, minus the
		// emoji count. Example: with no emoji the limit is 10, so a 12-character result becomes
		// its first 9 characters plus "…".
		int chaNum = 
			(ChatString.IsLastIsEm (str)) ? 
		    7 - emNum : 10 - emNum;

		// The floor of 6 keeps emoji-heavy names readable. For example, 5 emoji with an emoji at
		// the end gives 7 - 5 = 2, which is raised to 6.
		chaNum = Mathf.Max (6, chaNum);

		if (chaNum < str.Length) {
			// Keeping chaNum - 1 characters and adding the ellipsis makes the shown length exactly
			// chaNum.
			str = str.Substring (0, chaNum - 1) + "…";
		}

		nameText.text = str;
	}

	void CtrlButton (Button button)
	{
		//自分はボタン押下不可
		if (data.id == Singleton<ChatDataBase>.Instance.MyData.id) {
			// The player's own row can't open a profile for itself.
			button.interactable = false;
		} else {
			button.OnClickAsObservable ().Subscribe (_ => {
				var ctrlLobbyString = new LobbyString();
				// The ready check runs on every click, so clicks are ignored only while
				// CheckPlayerReady is true.
				if(ctrlLobbyString.CheckPlayerReady())
				{
					return;
				}
				Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(data.id, PROFIEL_TYPE.GROUP, string.Empty);
			});
		}
	}

	/// <summary>
	/// データが設定されてから、ログイン状態のオブジェクトを表示させる
	/// </summary>
	void Update ()
	{
		// This guard covers frames before Init and prefabs with an unassigned marker.
		if (onlineObj == null || offlineObj == null || inBattleObj == null || data == null) {
			return;
		}

		if (Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey (data.id.ToString ())
		   || data.id == Singleton<ChatDataBase>.Instance.MyData.id) {
			// NonOnline shows the offline marker with a gray icon. InBattle and Training show the
			// in-battle marker. Any other status counts as online.
			if (data.status == FRIEND_STATUS.NonOnline) {
				onlineObj.SetActive (false);
                inBattleObj.SetActive (false);
				offlineObj.SetActive (true);

				if (icon != null) {
					icon.color = Color.gray;
				}
			} else {
				if (data.status == FRIEND_STATUS.InBattle || data.status == FRIEND_STATUS.Training) {
					onlineObj.SetActive (false);
					inBattleObj.SetActive (true);
					offlineObj.SetActive (false);

					if (icon != null) {
						icon.color = Color.white;
					}
				} else {
					onlineObj.SetActive (true);
					inBattleObj.SetActive (false);
					offlineObj.SetActive (false);

					if (icon != null) {
						icon.color = Color.white;
					}
				}
			}
		} else {
			offlineObj.SetActive (false);
			onlineObj.SetActive (false);
			inBattleObj.SetActive (false);
		}

		// These checks re-run every frame, so an icon or name change made to data after Init still
		// appears.
		CheckNowIconId (data.iconId);
		CheckGroupMemberName ();
	}
}
