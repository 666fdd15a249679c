/*
 * Turns a chat message into a clickable link to a BBS quest. Init stores the message and an
 * optional callback, then pulls a BBS key from the message and looks up the quest data. The title
 * shows the quest's label, or the not-found name, in which case the button is disabled. Otherwise
 * a click runs the callback and opens the BBS from that key.
 */
using System;
using BBS;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BBSLinkBase : MonoBehaviourCustom
{
	[SerializeField]
	private Text titleText;

	[SerializeField]
	private LimitingDistanceClick button;

	//ボタンを押したら呼び出して欲しい関数
	private Action closeActionButton;

	/// <summary>
	/// Holds the raw chat message, because the BBS key is taken from it again both when the label
	/// is set and when the link is clicked.
	/// </summary>
	private string message = string.Empty;

	public void Init(string _message, MessageData _data, Action _closeActionButton = null)
	{
		message = _message;

		closeActionButton = _closeActionButton;

		SettingBBSMessageText();
	}

	private void SettingBBSMessageText()
	{
		var key = ChatString.GetBBSUrl(message);

		if (!string.IsNullOrEmpty(key))
		{
			//URLからクエストのデータを取ってくる
			var data = Singleton<BBSInstance>.Instance.GetBBSQuestData(key);

			//依頼の名前と内容で表示情報を作る
			var labelName = BBSLinkQuestInfo.GetBBSLinkLabelName(data);

			titleText.text = labelName;

			// The check is on the label text, so a lookup whose label equals NotFoundName is
			// treated the same as a missing key.
			if (titleText.text == BBSLinkQuestInfo.NotFoundName)
			{
				//データが存在しない場合操作不能に
				button.Interactible = false;
			}
			else
			{
				//クリックイベントが無ければ生成
				if (button.OnClick == null)
				{
					button.OnClick = new LimitingDistanceClick.LimitClick();
				}

				// The subscription is bound to this component's lifetime through AddTo.
				button.OnClick.AsObservable().Subscribe(_ =>
				{
					OpenBBS();
				}).AddTo(this);
			}
		}
		else
		{
			titleText.text = BBSLinkQuestInfo.NotFoundName;
			button.Interactible = false;
		}
	}

	/// <summary>
	/// BBSを開く
	/// </summary>
	private void OpenBBS()
	{
		if (closeActionButton != null)
		{
			closeActionButton.Invoke();
		}

		// The callback has already run by this point, even when the key turns out to be empty and
		// nothing opens.
		var key = ChatString.GetBBSUrl(message);

		if (string.IsNullOrEmpty(key))
		{
			return;
		}

		Singleton<BBSInstance>.Instance.CreateBBSMainFromLink(key);
	}
}
