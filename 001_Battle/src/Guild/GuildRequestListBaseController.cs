/*
 * Fills one guild row in a guild list and wires its buttons, with the layout chosen by the
 * GuildType passed to Init. For Request and Subscribe the row reads a GuildData; for CancelRequest
 * it reads the GuildData nested in a GuildRequestData. Names and levels come from the data, while
 * the activity-time and policy labels and their tint colours come from CacheManager master tables,
 * keyed by the id's string form. The join, leave and cancel buttons hand the guild to
 * GuildRequestPopupController. The member-list and research-level buttons create popup prefabs
 * under the shared canvas.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Guild
{
    /// <summary>
    /// Inspector-wired list row. Init must run once, after the serialized references are assigned,
    /// because nothing is shown or clickable until it does.
    /// </summary>
    public class GuildRequestListBaseController : MonoBehaviourCustom
    {
        const string url = "";

        public RawImage IconImage;                              // ギルドの一覧画像
        public Text GuildNameText;                              // ギルドの名前
        public Text LeaderNameText;                             // マスターの名前
        public Text GuildLvText;                                // ギルドのギルドポイントLv
        public Text GuildPolicyText;                            // ギルドのポリシー
        public GameObject ApprovalSettingNonText;               // ギルド加入申請設定 のテキスト
        public GameObject ApprovalSettingText;                  // ギルド加入承認設定 のテキスト
        public Text ActiveTimeText;                             // ギルドの活動時間帯
        public Text NumberOfPeopleText;                         // ギルドの人数
        public Text GuildIntroductionText;                      // ギルドの紹介文

        public LimitingDistanceClick MemberListBtn;             // メンバリストを開くボタン
        public LimitingDistanceClick LaboLvListBtn;             // 研究Lv一覧を開くボタン

        /// <summary>
        /// Prefab cloned on each member-list click. Its root must carry a
        /// GuildMemberDetailPopupController.
        /// </summary>
        public GameObject MemberPre;
        /// <summary>
        /// Prefab cloned on each research-level click. Its root must carry a
        /// GuildLaboDetailPopupController.
        /// </summary>
        public GameObject LaboLvPre;

        public LimitingDistanceClick GuildRequestBtn;           // ギルド加入-申請する- ボタン
        public LimitingDistanceClick GuildCancelRequestBtn;     // ギルド加入-申請の取りやめ- ボタン
        public LimitingDistanceClick GuildSubscribeRequestBtn;  // ギルド脱退-申請する- ボタン

        /// <summary>
        /// The click handlers read this field when the click happens, not when Init runs, so
        /// reassigning it later changes which guild the join and leave popups receive.
        /// </summary>
        public GuildData guild_data;
        /// <summary>
        /// Only the CancelRequest branch reads this. Its handlers use request_data, or
        /// request_data.guild_data, at click time.
        /// </summary>
        public GuildRequestData request_data;
        public GuildRequestPopupController ctrlPopup;
        /// <summary>
        /// The type passed to Init, kept after the switch. Nothing in this class reads it again.
        /// </summary>
        public GuildType MyType;

        /// <summary>
        /// The tint behind the policy label, taken from the policy master row's r, g and b with
        /// alpha forced to 255.
        /// </summary>
        public Image GuildPolicyBaseImage;
        public Image ActiveTimeBaseImage;
        /// <summary>
        /// Tinted from guild.approve: 0 gives RGB (0,193,73), and any other value gives
        /// (236,171,0).
        /// </summary>
        public Image RequestSettingBaseImage;

        /// <summary>
        /// Stores its arguments, then fills the texts, icon and tints and wires the buttons for the
        /// given type. Every call adds new click subscriptions alongside any earlier ones, so it is
        /// expected to run once per instance. guild_data is assigned from data even for
        /// CancelRequest, where the branch ignores it.
        /// </summary>
        public void Init(GuildRequestPopupController ctrlPop, GuildData data, GuildRequestData rData, GuildType type)
        {
            guild_data = data;
            request_data = rData;
            this.MyType = type;
            this.ctrlPopup = ctrlPop;
            // Each case shows exactly one of the three action buttons. The default case sets no
            // text, shows or hides nothing and subscribes nothing, so the row keeps its prefab
            // state.
            switch (type)
            {
                case GuildType.Request:
                    GuildNameText.text = data.name;                                                     // ギルドの名前
                    LeaderNameText.text = data.master_user_name.ToString();                             // マスターの名前
                    GuildIntroductionText.text = data.introduction;          // ギルドの紹介文
                    // Shown as current/maximum, for example user_num 12 and user_max 30 give
                    // "12/30".
                    NumberOfPeopleText.text = data.user_num.ToString() + "/" + data.user_max.ToString();  // ギルドの人数
                    // The level comes from the facility entry selected by guild_base_id, so that
                    // entry must exist in facility for the row to build.
                    GuildLvText.text = data.facility[data.guild_base_id].level.ToString();              // ギルドのギルドポイントLv
                    // The master tables are keyed by strings. For example, active_time 3 looks up
                    // "3" and shows that row's name.
                    ActiveTimeText.text = CacheManager.GuildActivityMasterData[data.active_time.ToString()].name;  // ギルドの活動時間帯
                    GuildPolicyText.text = CacheManager.GuildPolicyMasterData[data.policy.ToString()].name;        // ギルドのポリシー
                    // The icon is loaded through the shared IconLoader with the same fixed
                    // arguments in every branch. Only icon_id changes.
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(IconImage, 13, data.icon_id, false);             // ギルドの一覧画像

                    Color32 activeTimeBaseColor1 = new Color32();
                    // Each channel is a separate lookup of the same master row. The explicit byte
                    // cast does not clamp, so if the field is an integer, a value such as 300
                    // would come out as 44 in the default unchecked context.
                    activeTimeBaseColor1.r = (byte)CacheManager.GuildActivityMasterData[guild_data.active_time.ToString()].r;
                    activeTimeBaseColor1.g = (byte)CacheManager.GuildActivityMasterData[guild_data.active_time.ToString()].g;
                    activeTimeBaseColor1.b = (byte)CacheManager.GuildActivityMasterData[guild_data.active_time.ToString()].b;
                    // Alpha is forced opaque whatever the master row holds.
                    activeTimeBaseColor1.a = 255;
                    ActiveTimeBaseImage.color = activeTimeBaseColor1;

                    Color32 policyBaseColor1 = new Color32();
                    policyBaseColor1.r = (byte)CacheManager.GuildPolicyMasterData[guild_data.policy.ToString()].r;
                    policyBaseColor1.g = (byte)CacheManager.GuildPolicyMasterData[guild_data.policy.ToString()].g;
                    policyBaseColor1.b = (byte)CacheManager.GuildPolicyMasterData[guild_data.policy.ToString()].b;
                    policyBaseColor1.a = 255;
                    GuildPolicyBaseImage.color = policyBaseColor1;

                    // Only approve == 0 selects the first colour. Any non-zero value, including a
                    // negative one, selects the second.
                    if (guild_data.approve == 0)
                    {
                        Color32 color = new Color32();
                        color.r = 0;
                        color.g = 193;
                        color.b = 73;
                        color.a = 255;
                        RequestSettingBaseImage.color = color;
                    }
                    else
                    {
                        Color32 color = new Color32();
                        color.r = 236;
                        color.g = 171;
                        color.b = 0;
                        color.a = 255;
                        RequestSettingBaseImage.color = color;
                    }
                    // Request and CancelRequest show ApprovalSettingText. Subscribe shows
                    // ApprovalSettingNonText instead.
                    ApprovalSettingNonText.SetActive(false);                                            // ギルド加入申請設定 のテキスト
                    ApprovalSettingText.SetActive(true);                                               // ギルド加入脱退設定  のテキスト

                    // Only the join button is visible here. The handlers below drop a click while
                    // two or more touches are down or while Escape is held. AddTo(this) ties each
                    // subscription's lifetime to this component's GameObject.
                    GuildRequestBtn.gameObject.SetActive(true);         // ギルド加入-申請する- ボタン
                    GuildCancelRequestBtn.gameObject.SetActive(false);  // ギルド加入-申請の取りやめ- ボタン
                    GuildSubscribeRequestBtn.gameObject.SetActive(false);   // ギルド脱退-申請する- ボタン

                    // ギルド加入-申請する- ボタンのイベント
                    this.GuildRequestBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ => { ctrlPopup.MakeRequestApplyPopup(guild_data); })
                        .AddTo(this);

                    // メンバリストを開くボタンのイベント
                    this.MemberListBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ => { MakeMemberList(guild_data); })
                        .AddTo(this);
                    
                    // 研究Lv一覧を開くボタンのイベント
                    this.LaboLvListBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ => { MakeLaboLvList(guild_data); })
                        .AddTo(this);
                    break;

                // Same display as Request, but the leave button is the only action shown. It opens
                // MakeSubscribeRequestPopup with guild_data.
                case GuildType.Subscribe:
                    GuildNameText.text = data.name;                                                     // ギルドの名前
                    LeaderNameText.text = data.master_user_name.ToString();                             // マスターの名前
                    GuildIntroductionText.text = data.introduction;          // ギルドの紹介文
                    NumberOfPeopleText.text = data.user_num.ToString() + "/" + data.user_max.ToString();  // ギルドの人数
                    // Same facility lookup rule as the Request branch: the guild_base_id entry
                    // must be present.
                    GuildLvText.text = data.facility[data.guild_base_id].level.ToString();              // ギルドのギルドポイントLv
                    ActiveTimeText.text = CacheManager.GuildActivityMasterData[data.active_time.ToString()].name;  // ギルドの活動時間帯
                    GuildPolicyText.text = CacheManager.GuildPolicyMasterData[data.policy.ToString()].name;        // ギルドのポリシー
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(IconImage, 13, data.icon_id, false);             // ギルドの一覧画像

                    Color32 activeTimeBaseColor2 = new Color32();
                    activeTimeBaseColor2.r = (byte)CacheManager.GuildActivityMasterData[guild_data.active_time.ToString()].r;
                    activeTimeBaseColor2.g = (byte)CacheManager.GuildActivityMasterData[guild_data.active_time.ToString()].g;
                    activeTimeBaseColor2.b = (byte)CacheManager.GuildActivityMasterData[guild_data.active_time.ToString()].b;
                    activeTimeBaseColor2.a = 255;
                    ActiveTimeBaseImage.color = activeTimeBaseColor2;

                    Color32 policyBaseColor2 = new Color32();
                    policyBaseColor2.r = (byte)CacheManager.GuildPolicyMasterData[guild_data.policy.ToString()].r;
                    policyBaseColor2.g = (byte)CacheManager.GuildPolicyMasterData[guild_data.policy.ToString()].g;
                    policyBaseColor2.b = (byte)CacheManager.GuildPolicyMasterData[guild_data.policy.ToString()].b;
                    policyBaseColor2.a = 255;
                    GuildPolicyBaseImage.color = policyBaseColor2;
                    // Same approve rule as the Request branch: 0 gives RGB (0,193,73), and
                    // anything else gives (236,171,0).
                    if (guild_data.approve == 0)
                    {
                        Color32 color = new Color32();
                        color.r = 0;
                        color.g = 193;
                        color.b = 73;
                        color.a = 255;
                        RequestSettingBaseImage.color = color;
                    }
                    else
                    {
                        Color32 color = new Color32();
                        color.r = 236;
                        color.g = 171;
                        color.b = 0;
                        color.a = 255;
                        RequestSettingBaseImage.color = color;
                    }
                    // The opposite pair to the other two branches, so exactly one approval-setting
                    // text is active in every handled case.
                    ApprovalSettingNonText.SetActive(true);                                            // ギルド加入申請設定 のテキスト
                    ApprovalSettingText.SetActive(false);                                               // ギルド加入脱退設定  のテキスト

                    GuildRequestBtn.gameObject.SetActive(false);            // ギルド加入-申請する- ボタン
                    GuildCancelRequestBtn.gameObject.SetActive(false);      // ギルド加入-申請の取りやめ- ボタン
                    // The leave button's handler, together with the member and research handlers
                    // that follow, reads the guild_data field at click time.
                    GuildSubscribeRequestBtn.gameObject.SetActive(true);    // ギルド脱退-申請する- ボタン

                    // ギルド脱退-申請する- ボタンのイベント
                    this.GuildSubscribeRequestBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ => { ctrlPopup.MakeSubscribeRequestPopup(guild_data); })
                        .AddTo(this);

                    // メンバリストを開くボタンのイベント
                    this.MemberListBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ => { MakeMemberList(guild_data); })
                        .AddTo(this);

                    // 研究Lv一覧を開くボタンのイベント
                    this.LaboLvListBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ => { MakeLaboLvList(guild_data); })
                        .AddTo(this);
                    break;
                // Reads every value from request_data.guild_data and ignores the data argument, so
                // request_data and its nested guild must be non-null for this type.
                case GuildType.CancelRequest:
                    GuildNameText.text = request_data.guild_data.name;                                                                                  // ギルドの名前
                    LeaderNameText.text = request_data.guild_data.master_user_name.ToString();                                                          // マスターの名前
                    GuildIntroductionText.text = request_data.guild_data.introduction;                                       // ギルドの紹介文
                    NumberOfPeopleText.text = request_data.guild_data.user_num.ToString() + "/" + request_data.guild_data.user_max.ToString();           // ギルドの人数
                    // The facility entry is looked up through the nested guild's own
                    // guild_base_id.
                    GuildLvText.text = request_data.guild_data.facility[request_data.guild_data.guild_base_id].level.ToString();                        // ギルドのギルドポイントLv
                    ActiveTimeText.text = CacheManager.GuildActivityMasterData[request_data.guild_data.active_time.ToString()].name;                    // ギルドの活動時間帯
                    GuildPolicyText.text = CacheManager.GuildPolicyMasterData[request_data.guild_data.policy.ToString()].name;                          // ギルドのポリシー
                    // The icon comes from the nested guild's icon_id.
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(IconImage, 13, request_data.guild_data.icon_id, false);               // ギルドの一覧画像
    
                    Color32 activeTimeBaseColor3 = new Color32();
                    // Same three-lookup tint as the other branches, but keyed by the nested
                    // guild's active_time.
                    activeTimeBaseColor3.r = (byte)CacheManager.GuildActivityMasterData[request_data.guild_data.active_time.ToString()].r;
                    activeTimeBaseColor3.g = (byte)CacheManager.GuildActivityMasterData[request_data.guild_data.active_time.ToString()].g;
                    activeTimeBaseColor3.b = (byte)CacheManager.GuildActivityMasterData[request_data.guild_data.active_time.ToString()].b;
                    activeTimeBaseColor3.a = 255;
                    ActiveTimeBaseImage.color = activeTimeBaseColor3;

                    Color32 policyBaseColor3 = new Color32();
                    policyBaseColor3.r = (byte)CacheManager.GuildPolicyMasterData[request_data.guild_data.policy.ToString()].r;
                    policyBaseColor3.g = (byte)CacheManager.GuildPolicyMasterData[request_data.guild_data.policy.ToString()].g;
                    policyBaseColor3.b = (byte)CacheManager.GuildPolicyMasterData[request_data.guild_data.policy.ToString()].b;
                    policyBaseColor3.a = 255;
                    GuildPolicyBaseImage.color = policyBaseColor3;
                    // The approve colour rule here reads the nested guild rather than guild_data.
                    if (request_data.guild_data.approve == 0)
                    {
                        Color32 color = new Color32();
                        color.r = 0;
                        color.g = 193;
                        color.b = 73;
                        color.a = 255;
                        RequestSettingBaseImage.color = color;
                    }
                    else
                    {
                        Color32 color = new Color32();
                        color.r = 236;
                        color.g = 171;
                        color.b = 0;
                        color.a = 255;
                        RequestSettingBaseImage.color = color;
                    }
                    ApprovalSettingNonText.SetActive(false);                                            // ギルド加入申請設定 のテキスト
                    ApprovalSettingText.SetActive(true);                                               // ギルド加入脱退設定  のテキスト
                    
                    GuildRequestBtn.gameObject.SetActive(false);            // ギルド加入-申請する- ボタン
                    // Only the cancel button is visible. Its handler passes the whole request_data
                    // to MakeCancelRequestPopup, while the member and research handlers pass
                    // request_data.guild_data.
                    GuildCancelRequestBtn.gameObject.SetActive(true);       // ギルド加入-申請の取りやめ- ボタン
                    GuildSubscribeRequestBtn.gameObject.SetActive(false);   // ギルド脱退-申請する- ボタン

                    // ギルド加入-申請の取りやめ- ボタンのイベント
                    this.GuildCancelRequestBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ => { ctrlPopup.MakeCancelRequestPopup(request_data); })
                        .AddTo(this);

                    // メンバリストを開くボタンのイベント
                    this.MemberListBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ => { MakeMemberList(request_data.guild_data); })
                        .AddTo(this);

                    // 研究Lv一覧を開くボタンのイベント
                    this.LaboLvListBtn.OnClick.AsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ => { MakeLaboLvList(request_data.guild_data); })
                        .AddTo(this);
                    break;

                // Types not handled above leave the row in its prefab state. The fields are still
                // assigned.
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Builds a fresh member popup on each click. Nothing here destroys or reuses earlier
        /// instances, so repeated clicks stack popups.
        /// </summary>
        void MakeMemberList(GuildData data)
        {
            // メンバー一覧のプレハブの生成
            var tmp = (GameObject)Instantiate(MemberPre);
            // Parenting to GameUIManager's canvas places the popup in the shared UI instead of
            // inside this row. The RectTransform setup that follows runs after this reparenting.
            tmp.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(tmp, Vector3.one);
            // GetComponent returns null when the prefab lacks the controller, and Init would then
            // throw a NullReferenceException.
            tmp.GetComponent<GuildMemberDetailPopupController>().Init(data);
        }

        void MakeMemberList(UserGuildData data)
        {
            var tmp = (GameObject)Instantiate(MemberPre);
            tmp.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(tmp, Vector3.one);
            tmp.GetComponent<GuildMemberDetailPopupController>().Init(data);
        }

        void MakeLaboLvList()
        {
            // 研究レベル一覧のプレハブの生成
            var tmp = (GameObject)Instantiate(LaboLvPre);
            tmp.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(tmp, Vector3.one);
            tmp.GetComponent<GuildLaboDetailPopupController>().Init();
        }

        /// <summary>
        /// Each click clones LaboLvPre, parents it under the shared canvas and lets GameUIManager
        /// set its RectTransform with a unit vector. The guild is then passed to the popup's
        /// data-taking Init.
        /// </summary>
        void MakeLaboLvList(GuildData data)
        {
            // 研究レベル一覧のプレハブの生成
            var tmp = (GameObject)Instantiate(LaboLvPre);
            tmp.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(tmp, Vector3.one);
            // The clone is not kept anywhere, so closing or destroying it is left to the popup
            // itself.
            tmp.GetComponent<GuildLaboDetailPopupController>().Init(data);
        }
    }
}
