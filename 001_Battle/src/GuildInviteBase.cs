/*
 * Shows a guild invite message and opens that guild's invite popup. Subscribe copies the friend
 * and message into the local model and binds the message text to the friend's name. Start wires
 * the detail button, which acts only after a friend is set, when GameUIManager allows a press and
 * CheckPlayerReady is false.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class GuildInviteBase : MonoBehaviour
{
	[Serializable]
	public class Model
	{
		public FriendData friend;
		public MessageData message;
	}

	[SerializeField]
	private LimitingDistanceClick detailButton;

	[SerializeField]
	private GameObject guildDetailPre;

	[SerializeField]
	private Text messageText;

	private Model model = new Model ();

	public void Start ()
	{
        detailButton.OnClick.
			AsObservable ().
			Where (x => Singleton<GameUIManager>.Instance.IsButtonPushOk () && model.friend != null
			       && new LobbyString ().CheckPlayerReady () == false).
			Select (x => new GuildChat.GuildDetailPopup (guildDetailPre)).
			SelectMany (x => x.CreateInviteRequestPopupAsObservable (model.friend.id)).
			OnErrorRetry ((Exception e) => GuildChat.GuildDetailPopup.DestroyLoading ()).
			Subscribe (guild => {
				GuildChat.GuildDetailPopup.DestroyLoading ();
		},
		e => {
			GuildChat.GuildDetailPopup.DestroyLoading ();
		});
	}

	public void Subscribe (Model model)
	{
		if (model == null) {
			return;
		}
		this.model.friend = model.friend;
		this.model.message = model.message;

		// ObserveEveryValueChanged polls userName each frame, so the text fills in when the name
		// arrives; null names are skipped.
		this.model.friend.ObserveEveryValueChanged (x => x.userName).
			Where (x => x != null).
			Select (x => string.Format ("{0}さんが\n所属ユニオンへの勧誘リンクを送りました。", x)).
            SubscribeToText(messageText).
            AddTo(this);
	}
}
