/*
 * Fills one guild member row and wires its buttons. It shows avatar, job icon, MR, name,
 * contribution points, a relative last-login label and a role badge. It also builds raid progress
 * icons: for each dimension key in guildRaidData.dimensionData, one icon per quest in the
 * dimension master data, placed under a normal or hard parent by hard_flag and lit as cleared or
 * completed from the member's own status. The two Init overloads do identical work except for
 * which popup controller they store. The GuildMemberListType decides whether the expulsion or
 * appointment button is shown; either one opens a confirmation popup from CheckPopupPre, passing
 * actionPopCtrl and the member.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
    public class GuildMemberListBaseController : MonoBehaviourCustom
    {
        // ユーザーアイコン
        public RawImage UserIcon;
        // ユーザー名
        public Text UserNameText;
        // MR
        public Text MRText;
        // 貢献ポイント
        public Text ServicesPointText;
        // 最終ログイン
        public Text LoginText;
        // 職業のアイコン
        public RawImage JobIcon;
        // 詳細確認ボタン
        public LimitingDistanceClick DetailBtn;
        // 任命ボタン
        public LimitingDistanceClick AppointmentBtn;
        // 除名ボタン
        public LimitingDistanceClick ExplusionBtn;
        // 確認ポップアップのプレハブ
        public GameObject CheckPopupPre;
        // メンバーポップアップのコントローラー
        public GuildMemberPopupController PopCtrl;
        // メンバーアクションポップアップのコントローラー
        public GuildMemberActionPopupController actionPopCtrl;
        //役職アイコンのオブジェクト
        public GameObject MasterObj;
        /// <summary>
        /// Init activates exactly one of MasterObj, SubMasterObj or MemberObj, for role 1, role 2
        /// or any other role.
        /// </summary>
        public GameObject SubMasterObj;
        public GameObject MemberObj;

        /// <summary>
        /// The icon prefab must carry a GuildMenberDimensionStatusIconController, because its
        /// ClearIcon and CompleteIcon are switched on by member status.
        /// </summary>
        public GameObject GuildRaidIconPre;
        /// <summary>
        /// Quests with hard_flag 0 get their icon under the normal parent; every other value goes
        /// under the hard parent.
        /// </summary>
        public GameObject GuildRaidNormalParent;
        public GameObject GuildRaidHardParent;

        // メンバーポップアップのコントローラー
        public void Init(GuildMemberPopupController popCtrl, GuildMemberData data, GuildMemberListType type)
        {
            // Only this overload sets PopCtrl.
            PopCtrl = popCtrl;

            // ユーザーアイコン
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(UserIcon.GetComponent<RawImage>(), 10, data.icon_id, false);
            // 職業アイコン
            JobIcon.GetComponent<UIAssetLoadController>().Load("/Image/icon/job_mini/jo" + string.Format("{0:D4}", data.favorite_type) + "_mini_tex", false, true);
            // MR
            MRText.text = data.multi_rank.ToString();
            // ユーザー名
            UserNameText.text = data.user_name;

            // nomalData and hardData map each dimension key to a map of quest id to status. obj
            // maps quest id to its spawned icon so the status passes below can find it.
            Dictionary<int, Dictionary<int, int>> nomalData = new Dictionary<int, Dictionary<int, int>>();
            Dictionary<int, Dictionary<int, int>> hardData = new Dictionary<int, Dictionary<int, int>>();
            Dictionary<int, GameObject> obj = new Dictionary<int, GameObject>();
            // With null or empty dimension data, no raid icons are created and both maps stay
            // empty, so the status passes do nothing.
            if (Singleton<GameDataManager>.Instance.guildRaidData.dimensionData != null &&
                Singleton<GameDataManager>.Instance.guildRaidData.dimensionData.Count > 0)
            {
                foreach (int key in Singleton<GameDataManager>.Instance.guildRaidData.dimensionData.Keys)
                {
                    Dictionary<int, int> nomal = new Dictionary<int, int>();
                    Dictionary<int, int> hard = new Dictionary<int, int>();
                    // The master data is looked up with the dimension key as a string, so key 3
                    // reads DimensionQuestMasterData["3"].
                    foreach (KeyValuePair<string, DimensionQuestDataModel> dimension in CacheManager.DimensionQuestMasterData[key.ToString()])
                    {
                        if (dimension.Value.hard_flag == 0)
                        {
                            // An icon is created for every quest before its status is read, so
                            // undiscovered quests still get an empty slot.
                            GameObject icon = Instantiate(GuildRaidIconPre);
                            icon.transform.SetParent(GuildRaidNormalParent.transform);
                            Singleton<GameUIManager>.Instance.InitRectTransform(icon, Vector3.one);
                            // obj is keyed by quest id across all dimensions, and Dictionary.Add
                            // throws on a repeated key, so quest ids must be unique over every
                            // dimension in the loop.
                            obj.Add(dimension.Value.id, icon);
                            
                            // Status comes from the member's dimension_quest_data[dimension
                            // key][quest id]; if either level is missing, 0 is recorded. For
                            // example, a member with data only for dimension 3 gets 0 for every
                            // quest of dimension 4.
                            if (data.dimension_quest_data.ContainsKey(key) && data.dimension_quest_data[key].ContainsKey(dimension.Value.id))
                            {
                                nomal.Add(dimension.Value.id, data.dimension_quest_data[key][dimension.Value.id].status);
                            }
                            else
                            {
                                nomal.Add(dimension.Value.id, 0);
                            }
                        }
                        else
                        {
                            // Same as the normal branch, but the icon goes under the hard parent
                            // and the status into the hard map.
                            GameObject icon = Instantiate(GuildRaidIconPre);
                            icon.transform.SetParent(GuildRaidHardParent.transform);
                            Singleton<GameUIManager>.Instance.InitRectTransform(icon, Vector3.one);
                            obj.Add(dimension.Value.id, icon);

                            if (data.dimension_quest_data.ContainsKey(key) && data.dimension_quest_data[key].ContainsKey(dimension.Value.id))
                            {
                                hard.Add(dimension.Value.id, data.dimension_quest_data[key][dimension.Value.id].status);
                            }
                            else
                            {
                                hard.Add(dimension.Value.id, 0);
                            }
                        }
                    }
                    // Each dimension key is added once, since the keys come from a dictionary's
                    // Keys.
                    nomalData.Add(key, nomal);
                    hardData.Add(key, hard);
                }
            }

            foreach (KeyValuePair<int, Dictionary<int, int>> dim in nomalData)
            {
                //"dim"取ったやつ"dims"便宜上nomalDatasにする
                foreach (KeyValuePair<int, int> dims in dim.Value)
                {
                    // Status 1 turns on ClearIcon and 2 turns on CompleteIcon. Status 0, and any
                    // value not listed, leaves both off; at most one of the two is switched on per
                    // icon.
                    switch (dims.Value)
                    {
                        case 0:
                            //未発見なら何もない
                            break;
                        case 1:
                            obj[dims.Key].GetComponent<GuildMenberDimensionStatusIconController>().ClearIcon.SetActive(true);
                            break;
                        case 2:
                            obj[dims.Key].GetComponent<GuildMenberDimensionStatusIconController>().CompleteIcon.SetActive(true);
                            break;
                    }
                }
            }
            // Hard quests use the same status-to-icon mapping as normal quests.
            foreach (KeyValuePair<int, Dictionary<int, int>> dim in hardData)
            {
                //"dim"取ったやつ"dims"便宜上nomalDatasにする
                foreach (KeyValuePair<int, int> dims in dim.Value)
                {
                    switch (dims.Value)
                    {
                        case 0:
                            //未発見なら何もない
                            break;
                        case 1:
                            obj[dims.Key].GetComponent<GuildMenberDimensionStatusIconController>().ClearIcon.SetActive(true);
                            break;
                        case 2:
                            obj[dims.Key].GetComponent<GuildMenberDimensionStatusIconController>().CompleteIcon.SetActive(true);
                            break;
                    }
                }
            }

            // 最終ログイン
            if (data.user_id == Singleton<GameDataManager>.Instance.userData.Id)
            {
                // The viewing user's own row always shows the zero-minute label instead of a
                // computed time.
                LoginText.text = "0分前";
            }
            else
            {
                // Seconds since login are current game time minus the parsed last_login_time;
                // CheckElapsedTime turns them into the label.
                CheckElapsedTime(LoginText, Singleton<GameDataManager>.Instance.GetCurrentDateTime().Subtract(DateTimeConvert.FromString(data.last_login_time)).TotalSeconds);
            }
            // 貢献ポイント
            ServicesPointText.text = data.contribute_point.ToString();
            //役職
            if (data.role == 1)
            {
                // Role 1 shows the master badge, role 2 the sub-master badge, and everything else
                // the member badge.
                MasterObj.SetActive(true);
            }
            else if (data.role == 2)
            {
                SubMasterObj.SetActive(true);
            }
            else
            {
                MemberObj.SetActive(true);
            }

            //詳細ボタン
            DetailBtn.OnClick.AsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    // Clicks with two or more touches or with Escape held are ignored. Otherwise
                    // the member's profile is requested by user_id as a guild-member profile, and
                    // AddTo binds the subscription to this component.
                    Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(data.user_id, PROFIEL_TYPE.GUILD_MEMBER, string.Empty);
                })
                .AddTo(this);
            // None and any unlisted value hide both action buttons. Expulsion and Appointment each
            // show only their own button and subscribe only that one, so a hidden button never
            // gets a handler.
            switch (type)
            {
                case GuildMemberListType.None:
                    AppointmentBtn.gameObject.SetActive(false);
                    ExplusionBtn.gameObject.SetActive(false);
                    break;
                case GuildMemberListType.Expulsion:
                    AppointmentBtn.gameObject.SetActive(false);
                    ExplusionBtn.gameObject.SetActive(true);
                    //除名ボタン
                    ExplusionBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ =>
                        {
                            // Opens the expulsion confirmation for this row's member.
                            ExplusionPopup(data);
                        })
                        .AddTo(this);
                    break;
                case GuildMemberListType.Appointment:
                    AppointmentBtn.gameObject.SetActive(true);
                    ExplusionBtn.gameObject.SetActive(false);
                    //任命ボタン
                    AppointmentBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ =>
                        {
                            // Opens the appointment confirmation for this row's member.
                            AppointmentPopup(data);
                        })
                        .AddTo(this);
                    break;
                default:
                    AppointmentBtn.gameObject.SetActive(false);
                    ExplusionBtn.gameObject.SetActive(false);
                    break;
            }
        }

        // メンバーアクションポップアップのコントローラー
        public void Init(GuildMemberActionPopupController popActionCtrl, GuildMemberData data, GuildMemberListType type)
        {
            // Only this overload sets actionPopCtrl, the controller that ExplusionPopup and
            // AppointmentPopup pass to the confirmation popup; everything after this line matches
            // the other overload.
            actionPopCtrl = popActionCtrl;

            // ユーザーアイコン
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(UserIcon.GetComponent<RawImage>(), 10, data.icon_id, false);
            // 職業アイコン
            JobIcon.GetComponent<UIAssetLoadController>().Load("/Image/icon/job_mini/jo" + string.Format("{0:D4}", data.favorite_type) + "_mini_tex", false, true);
            // MR
            MRText.text = data.multi_rank.ToString();
            // ユーザー名
            UserNameText.text = data.user_name;

            Dictionary<int, Dictionary<int, int>> nomalData = new Dictionary<int, Dictionary<int, int>>();
            Dictionary<int, Dictionary<int, int>> hardData = new Dictionary<int, Dictionary<int, int>>();
            Dictionary<int, GameObject> obj = new Dictionary<int, GameObject>();

            // As in the other overload, no dimension data means no raid icons and no status
            // changes.
            if (Singleton<GameDataManager>.Instance.guildRaidData.dimensionData != null &&
                Singleton<GameDataManager>.Instance.guildRaidData.dimensionData.Count > 0)
            {
                foreach (int key in Singleton<GameDataManager>.Instance.guildRaidData.dimensionData.Keys)
                {
                    Dictionary<int, int> nomal = new Dictionary<int, int>();
                    Dictionary<int, int> hard = new Dictionary<int, int>();
                    // Quest master data for a dimension is keyed by the dimension number as text,
                    // e.g. "3" for key 3.
                    foreach (KeyValuePair<string, DimensionQuestDataModel> dimension in CacheManager.DimensionQuestMasterData[key.ToString()])
                    {
                        if (dimension.Value.hard_flag == 0)
                        {
                            GameObject icon = Instantiate(GuildRaidIconPre);
                            icon.transform.SetParent(GuildRaidNormalParent.transform);
                            Singleton<GameUIManager>.Instance.InitRectTransform(icon, Vector3.one);
                            // Quest ids must be unique across all dimensions here, because
                            // Dictionary.Add throws on a second entry with the same id.
                            obj.Add(dimension.Value.id, icon);

                            // A missing dimension or quest entry in the member's data counts as
                            // status 0, leaving the icon empty.
                            if (data.dimension_quest_data.ContainsKey(key) && data.dimension_quest_data[key].ContainsKey(dimension.Value.id))
                            {
                                nomal.Add(dimension.Value.id, data.dimension_quest_data[key][dimension.Value.id].status);
                            }
                            else
                            {
                                nomal.Add(dimension.Value.id, 0);
                            }
                        }
                        else
                        {
                            GameObject icon = Instantiate(GuildRaidIconPre);
                            icon.transform.SetParent(GuildRaidHardParent.transform);
                            Singleton<GameUIManager>.Instance.InitRectTransform(icon, Vector3.one);
                            obj.Add(dimension.Value.id, icon);

                            if (data.dimension_quest_data.ContainsKey(key) && data.dimension_quest_data[key].ContainsKey(dimension.Value.id))
                            {
                                hard.Add(dimension.Value.id, data.dimension_quest_data[key][dimension.Value.id].status);
                            }
                            else
                            {
                                hard.Add(dimension.Value.id, 0);
                            }
                        }
                    }
                    nomalData.Add(key, nomal);
                    hardData.Add(key, hard);
                }
            }

            foreach (KeyValuePair<int, Dictionary<int, int>> dim in nomalData)
            {
                //"dim"取ったやつ"dims"便宜上nomalDatasにする
                foreach (KeyValuePair<int, int> dims in dim.Value)
                {
                    // Status 1 shows ClearIcon, 2 shows CompleteIcon; 0 and other values show
                    // neither.
                    switch (dims.Value)
                    {
                        case 0:
                            //未発見なら何もない
                            break;
                        case 1:
                            obj[dims.Key].GetComponent<GuildMenberDimensionStatusIconController>().ClearIcon.SetActive(true);
                            break;
                        case 2:
                            obj[dims.Key].GetComponent<GuildMenberDimensionStatusIconController>().CompleteIcon.SetActive(true);
                            break;
                    }
                }
            }
            foreach (KeyValuePair<int, Dictionary<int, int>> dim in hardData)
            {
                //"dim"取ったやつ"dims"便宜上nomalDatasにする
                foreach (KeyValuePair<int, int> dims in dim.Value)
                {
                    switch (dims.Value)
                    {
                        case 0:
                            //未発見なら何もない
                            break;
                        case 1:
                            obj[dims.Key].GetComponent<GuildMenberDimensionStatusIconController>().ClearIcon.SetActive(true);
                            break;
                        case 2:
                            obj[dims.Key].GetComponent<GuildMenberDimensionStatusIconController>().CompleteIcon.SetActive(true);
                            break;
                    }
                }
            }

            // 最終ログイン
            if (data.user_id == Singleton<GameDataManager>.Instance.userData.Id)
            {
                LoginText.text = "0分前";
            }
            else
            {
                // A last_login_time later than current game time yields negative seconds, shown as
                // the zero-minute label.
                CheckElapsedTime(LoginText, Singleton<GameDataManager>.Instance.GetCurrentDateTime().Subtract(DateTimeConvert.FromString(data.last_login_time)).TotalSeconds);
            }
            // 貢献ポイント
            ServicesPointText.text = data.contribute_point.ToString();
            //役職
            if (data.role == 1)
            {
                MasterObj.SetActive(true);
            }
            else if (data.role == 2)
            {
                SubMasterObj.SetActive(true);
            }
            else
            {
                MemberObj.SetActive(true);
            }

            //詳細ボタン
            DetailBtn.OnClick.AsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(data.user_id, PROFIEL_TYPE.GUILD_MEMBER, string.Empty);
                })
                .AddTo(this);

            // The list type alone decides which action button appears; only the visible one is
            // subscribed.
            switch (type)
            {
                case GuildMemberListType.None:
                    AppointmentBtn.gameObject.SetActive(false);
                    ExplusionBtn.gameObject.SetActive(false);
                    break;
                case GuildMemberListType.Expulsion:
                    AppointmentBtn.gameObject.SetActive(false);
                    ExplusionBtn.gameObject.SetActive(true);
                    //除名ボタン
                    ExplusionBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ =>
                        {
                            // The member data captured here is what the confirmation popup
                            // receives.
                            ExplusionPopup(data);
                        })
                        .AddTo(this);
                    break;
                case GuildMemberListType.Appointment:
                    AppointmentBtn.gameObject.SetActive(true);
                    ExplusionBtn.gameObject.SetActive(false);
                    //任命ボタン
                    AppointmentBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ =>
                        {
                            // Opens the appointment confirmation for this row's member.
                            AppointmentPopup(data);
                        })
                        .AddTo(this);
                    break;
                default:
                    AppointmentBtn.gameObject.SetActive(false);
                    ExplusionBtn.gameObject.SetActive(false);
                    break;
            }
        }

        //最終ログインチェック
        private void CheckElapsedTime(Text text, double subTime)
        {
            // The label is chosen by thresholds in seconds, each truncated by integer division.
            // For example, 59 gives 0 minutes, 3599 gives 59 minutes, 3600 gives 1 hour, 86399
            // gives 23 hours, 518400 gives 6 days, and 604800 or more gives the over-a-week label.
            string time = string.Empty;
            if(text==null)
            {
                return;
            }

            // Zero or negative elapsed time, such as a login stamp ahead of the current time, is
            // shown as the zero-minute label.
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

                // Day 7 and above fall into the over-a-week label, so the day count shown is at
                // most 6.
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

        //除名の確認ポップアップ
        private void ExplusionPopup(GuildMemberData data)
        {
            // 確認ポップアップのプレハブを読み込む
            GameObject popup = Instantiate(CheckPopupPre);
            // The confirmation popup is parented to the main canvas, not to this row, so it is not
            // destroyed along with the list.
            popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

            // The confirmation gets actionPopCtrl, the member and Expulsion, which selects what it
            // confirms.
            popup.GetComponent<GuildMemberCheckPopupController>().Init(actionPopCtrl, data, GuildMemberListType.Expulsion);
        }

        //任命の確認ポップアップ
        private void AppointmentPopup(GuildMemberData data)
        {
            // 確認ポップアップのプレハブを読み込む
            GameObject popup = Instantiate(CheckPopupPre);
            popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

            // Same as the expulsion popup, but the confirmation is told to handle Appointment.
            popup.GetComponent<GuildMemberCheckPopupController>().Init(actionPopCtrl, data, GuildMemberListType.Appointment);
        }
    }
}
