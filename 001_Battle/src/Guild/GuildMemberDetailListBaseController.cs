/*
 * Fills one read-only guild member row from a GuildMemberData: it loads the avatar and job icons,
 * sets MR and name, shows a relative last-login label and a master or sub-master badge, then wires
 * the detail button to open that member's profile. Init does all of this in one pass and relies on
 * CheckElapsedTime to turn the seconds since last login into text.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
    public class GuildMemberDetailListBaseController : MonoBehaviourCustom
    {
        /// <summary>ユーザーアイコン</summary>
        public RawImage UserIcon;
        /// <summary>職業アイコン</summary>
        public RawImage JobIcon;
        /// <summary>MR</summary>
        public Text MRText;
        /// <summary>ユーザー名</summary>
        public Text UserNameText;
        /// <summary>最終ログイン</summary>
        public Text LoginText;

        //役職アイコンのオブジェクト
        public GameObject MasterObj;
        public GameObject SubMasterObj;
        public LimitingDistanceClick DetailBtn;

        public void Init(GuildMemberData data)
        {
            // ユーザーアイコン
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(
                UserIcon.GetComponent<RawImage>(),
                10, data.icon_id, false);
            // 職業アイコン
            JobIcon.GetComponent<UIAssetLoadController>().Load("/Image/icon/job_mini/jo" + string.Format("{0:D4}", data.favorite_type) + "_mini_tex", false, true);
            // MR
            MRText.text = data.multi_rank.ToString();
            // ユーザー名
            UserNameText.text = data.user_name;
            // 最終ログイン
            if (data.user_id == Singleton<GameDataManager>.Instance.userData.Id)
            {
                // The viewing user's own row skips the time calculation and always shows the
                // zero-minute label.
                LoginText.text = "0分前";
            }
            else
            {
                // Seconds since last login are the game's current time minus the parsed
                // last_login_time. A stamp later than the current time gives a negative value,
                // which CheckElapsedTime also shows as the zero-minute label.
                CheckElapsedTime(LoginText, Singleton<GameDataManager>.Instance.GetCurrentDateTime().Subtract(DateTimeConvert.FromString(data.last_login_time)).TotalSeconds);
            }
            //役職
            if (data.role == 1)
            {
                // Role 1 shows the master badge and role 2 the sub-master badge; any other role
                // shows neither.
                MasterObj.SetActive(true);
            }
            else if (data.role == 2)
            {
                SubMasterObj.SetActive(true);
            }

            //詳細ボタン
            DetailBtn.OnClick.AsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    // Clicks made with two or more touches down, or while Escape is held, are
                    // filtered out. Otherwise the member's profile is requested by user_id as a
                    // guild-member profile, and AddTo ties the subscription to this component.
                    Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(data.user_id,
                                                                                                    PROFIEL_TYPE.GUILD_MEMBER, string.Empty);
                })
                .AddTo(this);
        }

        //最終ログインチェック
        private void CheckElapsedTime(Text text, double subTime)
        {
            string time = String.Empty;
            if (text == null)
            {
                return;
            }
            // Seconds are truncated by integer division at each threshold: 59 gives 0 minutes, 150
            // gives 2 minutes, 7200 gives 2 hours and 259200 gives 3 days. From 604800 (day 7) on,
            // the over-a-week label is shown.
            if (subTime <= 0)
            {
                // 0秒以下ならログインしていない
                time = "0分前";
            }
            else if (subTime < 3600)
            {
                // 60分以下なら何分
                int min = (int)(subTime / 60);
                time = min.ToString() + "分前";
            }
            else if (3600 <= subTime && subTime < 86400)
            {
                // 60分以上なら何時間
                int hour = (int)(subTime / 3600);
                time = hour.ToString() + "時間前";
            }
            else if (86400 <= subTime)
            {
                // 24時間以上なら何日
                int day = (int)(subTime / 86400);

                if (day < 7)
                {
                    // 7日以下なら何日
                    time = day.ToString() + "日前";
                }
                else
                {
                    // それ以上なら１週間以上
                    time = "一週間以上前";
                }
            }

            if (text != null)
            {
                text.text = time;
            }
        }
    }
}
