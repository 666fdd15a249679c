/*
 * Handles edits on the player's own profile. Name and comment changes are checked, then saved
 * through UserDataController with Observe as the completion callback, which redraws the view.
 * Rejected input only redraws, putting the stored values back on screen. It also copies a friend
 * code to the clipboard, opens the icon list and opens the player's own profile detail.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using UniRx;

public class UserEditController : MonoBehaviourCustom {

	public UserView View;

	#region 外部参照関数

	public void Observe () {
		if (View != null) {
			View.SetMyData ();
		}
	}

	/// <summary>
	/// Redraws on each enable so the view shows the latest data.
	/// </summary>
	void OnEnable () {
		Observe ();
	}
	#endregion

	#region プレイヤー名

	/// <summary>
	/// プレイヤー名の変更
	/// </summary>
	public void SaveUserName (string inputText) {

		// Rejected input redraws the view instead of saving.
		if (isProblemName (inputText)) {
			Observe ();
			return;
		}

		UserDataController.Instance.SaveUserName (inputText, Observe);
	}

	/// <summary>
	/// 名前に問題が無いかのチェック
	/// </summary>
	bool isProblemName (string name) {
		// Rejected when empty, unchanged from the current name, or only whitespace; three spaces
		// trim to length 0.
		if (name == string.Empty) return true;
		if (name == UserDataController.Instance.UserName) return true;
		string checkName = name.Trim ();
		if (checkName.Length == 0) return true;

		return false;
	}
	#endregion

	#region プレイヤーコメント

	/// <summary>
	/// プレイヤーコメントの変更
	/// </summary>
	public void SaveUserComment (string inputText) {
		if (isProblemComment (inputText)) {
			Observe ();
			return;
		}

		UserDataController.Instance.SaveUserComment (inputText, Observe);
	}

	/// <summary>
	/// コメントに問題が無いかのチェック
	/// </summary>
	bool isProblemComment (string comment) {
		// Same rule as for names: empty, unchanged or only whitespace is rejected.
		if (comment == string.Empty) return true;
		if (comment == UserDataController.Instance.Comment) return true;
		string checkComment = comment.Trim ();
		if (checkComment.Length == 0) return true;

		return false;
	}
	#endregion


	#region フレンドコード

	/// <summary>
	/// フレンドコードのコピー
	/// </summary>
	public void ClipBoardID (string text) {
		ClipBoard.ExportString (text);
	}
	public void ClipBoardID (Text text) {
		ClipBoard.ExportString (text.text);
	}

	#endregion


	#region プレイヤーアイコン

	public void SavePlayerIcon(int icon_id)
    {
		HeaderController.Instance.OpenPlayerIconList (Observe);
	}
	#endregion

	#region ユーザプロフィール

	public void OpenUserProfile()
	{
		// Ignored during multi-touch or while Escape is held.
		if (Input.touchCount > 1 || Input.GetKey(KeyCode.Escape)) {
			return;
		}
		GameChatManager.Instance.ctrlUserDetail.GetMyUserDetail (GameDataManager.Instance.userData.Id, PROFIEL_TYPE.NORMAL, string.Empty);
	}
	#endregion
}
