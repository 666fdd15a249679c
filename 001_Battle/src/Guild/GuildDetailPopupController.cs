/*
 * Fills a guild detail popup from either of two guild data types and wires up two ways to close
 * it. Each Init overload loads the guild profile icon and writes the name, introduction, member
 * count and join setting. It then subscribes the cancel button and registers a back-button event.
 * Both close paths destroy the popup between disabling and re-enabling BackButtonManager. Only the
 * cancel path also removes the newest back event. Each call to Init adds another subscription and
 * another back event.
 */
namespace Guild
{
    using System;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using UniRx;

    /// <summary>
    /// ギルドの詳細情報ポップアップ
    /// </summary>
    public class GuildDetailPopupController : MonoBehaviourCustom
    {
        //-------------------------------------------------------------------------
        // リソース
        //-------------------------------------------------------------------------

        public Button CancelBtn;
        public RawImage IconImage;
        public Text GuildNameText;

        public Text GuildPolicyText;

        public Text RequestSettingText;
        public Text ActiveTimeText;
        public Text GuildIntroductionText;
        public Text GuildMemberText;


        public void Init( GuildData data )
        {
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage( IconImage, (int)AssetIconLoader.ASSET_TYPE.GUILD_PROFILE_ICON, data.icon_id, false );
            GuildNameText.text = data.name;
            GuildIntroductionText.text = data.introduction;
            // Member count is shown as current over maximum, so 12 members of 30 gives "12/30".
            GuildMemberText.text = data.user_num.ToString() + "/" + data.user_max.ToString();
            // Only approve 0 shows the automatic-join text; any other value, such as 1 or 2, shows
            // the approval-required text.
            if( data.approve == 0 ) {
                RequestSettingText.text = "自動加入";
            } else {
                RequestSettingText.text = "承認制";
            }
            // Clicks are ignored while two or more touches are down or Escape is held, so a
            // multi-touch tap or the Escape key cannot fire this close path.
            CancelBtn.OnClickAsObservable().Where( _ => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ).Subscribe( _ =>
            {
                BackButtonManager.Instance.SetEneble( false );
                // DeleteLastEvent drops the newest back-button event, which is the one registered
                // below unless another was added since; skipping it would leave a stale event
                // pointing at this destroyed popup.
                BackButtonManager.Instance.DeleteLastEvent();
                Destroy( gameObject );
                BackButtonManager.Instance.SetEneble( true );
            } ).AddTo( this );

            // The back-button path destroys the popup without calling DeleteLastEvent, unlike the
            // cancel button above.
            BackButtonManager.Instance.SetEvent( this, () =>
            {
                BackButtonManager.Instance.SetEneble( false );
                Destroy( gameObject );
                BackButtonManager.Instance.SetEneble( true );
            }, null );
        }

        /// <summary>
        /// Same steps as the GuildData overload, fed from UserGuildData fields of the same names.
        /// </summary>
        public void Init( UserGuildData data )
        {
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage( IconImage, (int)AssetIconLoader.ASSET_TYPE.GUILD_PROFILE_ICON, data.icon_id, false );
            GuildNameText.text = data.name;
            GuildIntroductionText.text = data.introduction;
            GuildMemberText.text = data.user_num.ToString() + "/" + data.user_max.ToString();
            if( data.approve == 0 ) {
                RequestSettingText.text = "自動加入";
            } else {
                RequestSettingText.text = "承認制";
            }
            CancelBtn.OnClickAsObservable().Where( _ => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ).Subscribe( _ =>
            {
                BackButtonManager.Instance.SetEneble( false );
                BackButtonManager.Instance.DeleteLastEvent();
                Destroy( gameObject );
                BackButtonManager.Instance.SetEneble( true );
            } ).AddTo( this );

            BackButtonManager.Instance.SetEvent( this, () =>
            {
                BackButtonManager.Instance.SetEneble( false );
                Destroy( gameObject );
                BackButtonManager.Instance.SetEneble( true );
            }, null );
        }
    }
}
