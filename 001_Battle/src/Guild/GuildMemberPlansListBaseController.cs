/*
 * Shows one guild member's icon, multi rank and name in a list row. Clicking the row opens that
 * member's profile through the chat manager's user detail view.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Guild
{
	public class GuildMemberPlansListBaseController : MonoBehaviourCustom
	{
		public RawImage UserIcon;
		public Text MRText;
		public Text UserNameText;
		public Button thisBtn;

		public void Init(GuildMemberData data)
		{
			thisBtn
				.OnClickAsObservable()
				.Where( _ => ( Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ) )
				.Subscribe( _ => {Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(data.user_id,PROFIEL_TYPE.GUILD_MEMBER,"");} )
				.AddTo( this );

			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(UserIcon.GetComponent<RawImage>(), 10, data.icon_id, false);
			MRText.text = data.multi_rank.ToString();
			UserNameText.text = data.user_name;
		}
	}
}
