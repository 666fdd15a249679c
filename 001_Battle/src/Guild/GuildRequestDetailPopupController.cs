/*
 * Shows one guild's details in a popup and lets the player join it, apply to it, or withdraw an
 * application. Each of the three Init overloads fills the same name, master, introduction, member
 * count, level and coloured policy, activity and approval badges, then shows the container of at
 * most one action button. Every click goes through a filter that drops multi-touch and held-Escape
 * input. The first overload passes the confirmed choice back to the caller. The third runs the
 * join, apply or cancel request itself as a coroutine and redraws from the guild the server
 * returns through UpdateUI, sharing guild_data and RequestID with those coroutines.
 */
namespace Guild
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Used through one of its Init overloads right after the prefab is instantiated; the popup
    /// closes itself through closeAnim and destroys its own GameObject.
    /// </summary>
    public class GuildRequestDetailPopupController : MonoBehaviourCustom
    {
        /// <summary>
        /// Relative endpoint paths; each is appended to GameDataManager.GetServerProgramPath(). The
        /// join path serves both a direct join (approve "0") and an application (approve "1"), and
        /// the delete path withdraws a pending application.
        /// </summary>
        private const string guildRequestUrl = "api/guild/request/join";
        private const string guildSearchListUrl = "api/guild/search";
        private const string guildCancelRequestUrl = "api/guild/request/delete";
        /// <summary>
        /// Closes the popup through the same animate-then-destroy sequence that the back button
        /// uses.
        /// </summary>
        public Button CancelBtn;
        public Button GuildMemberBtn;
        public Button LaboLvBtn;
        /// <summary>
        /// Each Init and UpdateUI shows or hides this button's parent object rather than the button
        /// itself, so each action button sits in its own container.
        /// </summary>
        public Button SubscribeBtn;
        public Button RequestBtn;
        public Button CancelRequestBtn;
        /// <summary>
        /// Prefab instantiated by MakeMemberList onto the shared UI canvas each time the member
        /// button is clicked.
        /// </summary>
        public GameObject MemberPre;
        /// <summary>
        /// Prefab instantiated by MakeLaboLvList onto the shared UI canvas each time the level
        /// button is clicked.
        /// </summary>
        public GameObject LaboLvPre;
        public RawImage IconImage;
        public Text GuildNameText;
        public Text GuildMasterNameText;
        public Text GuildPolicyText;
        public Text RequestSettingText;
        public Text ActiveTimeText;
        public Text GuildIntroductionText;
        public Text GuildMemberText;
        public Text GuildLvText;
        /// <summary>
        /// Every close path waits on this animator until its "PopupFlag" boolean reaches false
        /// before destroying the popup.
        /// </summary>
        public OnEventWaitAnimator closeAnim;
        /// <summary>
        /// The guild currently on screen; GuildRequest, GuildRequestApply and CancelRequest replace
        /// it with the guild the server returns, so later clicks use the refreshed data.
        /// </summary>
        private GuildData guild_data;
        /// <summary>
        /// Only set by the first Init overload; its guild_data is what the CancelRequest layout
        /// shows and acts on.
        /// </summary>
        private GuildRequestData request_data;
        /// <summary>
        /// Id of the player's pending application to the shown guild, with 0 meaning none; filled
        /// from "request_flg" in responses and sent as "request_id" by CancelRequest.
        /// </summary>
        private long RequestID;
        /// <summary>
        /// The three badge backgrounds are tinted from master data (policy, activity) or from one
        /// of two fixed colours (approval setting), always fully opaque.
        /// </summary>
        public Image GuildPolicyBaseImage;
        public Image RequestSettingBaseImage;
        public Image ActiveTimeBaseImage;

        /// <summary>
        /// Caller-driven variant: fills the view and, once the player confirms in a two-button
        /// dialog, invokes action with this popup's GameObject and leaves the network call to the
        /// caller. The type argument picks both the source of the data and the single action button
        /// shown.
        /// </summary>
        public void Init(GuildType type, GuildData data, GuildRequestData rData, Action<GameObject> action = null)
        {
            this.guild_data = data;
            this.request_data = rData;
            // Subscribe and Request read the data argument, while CancelRequest reads
            // rData.guild_data, so the argument that must be filled depends on type.
            switch (type)
            {
                case GuildType.Subscribe:
                    // Loads the guild icon into IconImage through the shared icon loader, keyed by
                    // the guild's icon_id.
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.IconImage, 13, data.icon_id, false);
                    this.GuildNameText.text = this.guild_data.name;
                    this.GuildMasterNameText.text = this.guild_data.master_user_name;
                    this.GuildIntroductionText.text = this.guild_data.introduction;
                    // Member count as "current/max"; for example user_num 12 and user_max 30 give
                    // "12/30".
                    this.GuildMemberText.text = this.guild_data.user_num.ToString() + "/" + this.guild_data.user_max.ToString();
                    // The level shown is the level of the facility entry indexed by guild_base_id,
                    // so that entry must exist in facility.
                    this.GuildLvText.text = this.guild_data.facility[this.guild_data.guild_base_id].level.ToString();
                    var activeBaseColor = new Color32();
                    // Master tables are keyed by the string form of the number, so active_time 2
                    // looks up the entry "2". The same entry supplies both the badge tint and,
                    // further down, its label.
                    activeBaseColor.r = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].r;
                    activeBaseColor.g = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].g;
                    activeBaseColor.b = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].b;
                    // Alpha is forced to 255 because the master records supply only r, g and b,
                    // and a new Color32 starts with alpha 0.
                    activeBaseColor.a = 255;
                    this.ActiveTimeBaseImage.color = activeBaseColor;

                    var policyBaseColor = new Color32();
                    policyBaseColor.r = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].r;
                    policyBaseColor.g = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].g;
                    policyBaseColor.b = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].b;
                    policyBaseColor.a = 255;
                    this.GuildPolicyBaseImage.color = policyBaseColor;

                    this.ActiveTimeText.text = CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].name;
                    this.GuildPolicyText.text = CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].name;
                    // approve 0 gets the automatic-join label on the fixed tint (0,193,73); any
                    // other value gets the approval-required label on (236,171,0).
                    if (this.guild_data.approve == 0)
                    {
                        var reqaccColor = new Color32();
                        reqaccColor.r = 0;
                        reqaccColor.g = 193;
                        reqaccColor.b = 73;
                        reqaccColor.a = 255;

                        this.RequestSettingBaseImage.color = reqaccColor;
                        this.RequestSettingText.text = "自動加入";
                    }
                    else
                    {
                        var apprColor = new Color32();
                        apprColor.r = 236;
                        apprColor.g = 171;
                        apprColor.b = 0;
                        apprColor.a = 255;
                        this.RequestSettingBaseImage.color = apprColor;
                        this.RequestSettingText.text = "承認制";
                    }
                    // Exactly one action container is visible per type: Subscribe shows the join
                    // button, Request shows the apply button and CancelRequest shows the withdraw
                    // button.
                    this.SubscribeBtn.transform.parent.gameObject.SetActive(true);
                    this.RequestBtn.transform.parent.gameObject.SetActive(false);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(false);
                    // The Where filter drops clicks made while two or more fingers touch the
                    // screen or Escape is held. AddTo(this) ties the subscription's lifetime to
                    // this component.
                    this.SubscribeBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            // The dialog title is the server-configured guild_exchange_name plus a
                            // fixed suffix. Only the positive button runs the callback, and it
                            // hands this popup's GameObject to the caller's action.
                            this.Make02MidPopup(GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "加入確認", data.name + "に加入しますか？", delegate {
                                action.Invoke(base.gameObject);
                            });
                        }).AddTo(this);
                    this.LaboLvBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            // Opens the level popup for the guild passed in, not the player's own
                            // guild.
                            this.MakeLaboLvList(data);
                        }).AddTo(this);
                    this.GuildMemberBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            this.MakeMemberList(this.guild_data);
                        }).AddTo(this);
                    break;

                // Same fill as Subscribe, but the confirmation wording is for sending an
                // application to an approval-based guild.
                case GuildType.Request:
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.IconImage, 13, data.icon_id, false);
                    this.GuildNameText.text = this.guild_data.name;
                    this.GuildMasterNameText.text = this.guild_data.master_user_name;
                    this.GuildIntroductionText.text = this.guild_data.introduction;
                    this.GuildMemberText.text = this.guild_data.user_num.ToString() + "/" + this.guild_data.user_max.ToString();
                    this.GuildLvText.text = this.guild_data.facility[this.guild_data.guild_base_id].level.ToString();
                    this.ActiveTimeText.text = CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].name;
                    this.GuildPolicyText.text = CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].name;

                    activeBaseColor = new Color32();
                    activeBaseColor.r = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].r;
                    activeBaseColor.g = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].g;
                    activeBaseColor.b = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].b;
                    activeBaseColor.a = 255;
                    this.ActiveTimeBaseImage.color = activeBaseColor;

                    policyBaseColor = new Color32();
                    policyBaseColor.r = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].r;
                    policyBaseColor.g = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].g;
                    policyBaseColor.b = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].b;
                    policyBaseColor.a = 255;
                    this.GuildPolicyBaseImage.color = policyBaseColor;

                    if (this.guild_data.approve == 0)
                    {
                        var reqaccColor = new Color32();
                        reqaccColor.r = 0;
                        reqaccColor.g = 193;
                        reqaccColor.b = 73;
                        reqaccColor.a = 255;

                        this.RequestSettingBaseImage.color = reqaccColor;
                        this.RequestSettingText.text = "自動加入";
                    }
                    else
                    {
                        var apprColor = new Color32();
                        apprColor.r = 236;
                        apprColor.g = 171;
                        apprColor.b = 0;
                        apprColor.a = 255;
                        this.RequestSettingBaseImage.color = apprColor;
                        this.RequestSettingText.text = "承認制";
                    }
                    this.SubscribeBtn.transform.parent.gameObject.SetActive(false);
                    this.RequestBtn.transform.parent.gameObject.SetActive(true);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(false);
                    // Only RequestBtn is wired in this case; the hidden SubscribeBtn and
                    // CancelRequestBtn get no handlers here.
                    this.RequestBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            this.Make02MidPopup(GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "加入申請確認", data.name + "へ加入申請を行いますか？", delegate {
                                action.Invoke(base.gameObject);
                            });
                        }).AddTo(this);
                    this.LaboLvBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            this.MakeLaboLvList(data);
                        }).AddTo(this);
                    this.GuildMemberBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            this.MakeMemberList(this.guild_data);
                        }).AddTo(this);
                    break;

                // Here every field comes from request_data.guild_data, the guild named in the
                // pending application, and the data argument is not read.
                case GuildType.CancelRequest:
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.IconImage, 13, this.request_data.guild_data.icon_id, false);
                    this.GuildNameText.text = this.request_data.guild_data.name;
                    this.GuildMasterNameText.text = this.request_data.guild_data.master_user_name;
                    this.GuildIntroductionText.text = this.request_data.guild_data.introduction;
                    this.GuildMemberText.text = this.request_data.guild_data.user_num.ToString() + "/" + this.request_data.guild_data.user_max.ToString();
                    this.GuildLvText.text = this.request_data.guild_data.facility[this.request_data.guild_data.guild_base_id].level.ToString();
                    this.ActiveTimeText.text = CacheManager.GuildActivityMasterData[this.request_data.guild_data.active_time.ToString()].name;
                    this.GuildPolicyText.text = CacheManager.GuildPolicyMasterData[this.request_data.guild_data.policy.ToString()].name;

                    activeBaseColor = new Color32();
                    activeBaseColor.r = (byte)CacheManager.GuildActivityMasterData[this.request_data.guild_data.active_time.ToString()].r;
                    activeBaseColor.g = (byte)CacheManager.GuildActivityMasterData[this.request_data.guild_data.active_time.ToString()].g;
                    activeBaseColor.b = (byte)CacheManager.GuildActivityMasterData[this.request_data.guild_data.active_time.ToString()].b;
                    activeBaseColor.a = 255;
                    this.ActiveTimeBaseImage.color = activeBaseColor;

                    policyBaseColor = new Color32();
                    policyBaseColor.r = (byte)CacheManager.GuildPolicyMasterData[this.request_data.guild_data.policy.ToString()].r;
                    policyBaseColor.g = (byte)CacheManager.GuildPolicyMasterData[this.request_data.guild_data.policy.ToString()].g;
                    policyBaseColor.b = (byte)CacheManager.GuildPolicyMasterData[this.request_data.guild_data.policy.ToString()].b;
                    policyBaseColor.a = 255;
                    this.GuildPolicyBaseImage.color = policyBaseColor;
                    if (this.request_data.guild_data.approve == 0)
                    {
                        var reqaccColor = new Color32();
                        reqaccColor.r = 0;
                        reqaccColor.g = 193;
                        reqaccColor.b = 73;
                        reqaccColor.a = 255;

                        this.RequestSettingBaseImage.color = reqaccColor;
                        this.RequestSettingText.text = "自動加入";
                    }
                    else
                    {
                        var apprColor = new Color32();
                        apprColor.r = 236;
                        apprColor.g = 171;
                        apprColor.b = 0;
                        apprColor.a = 255;
                        this.RequestSettingBaseImage.color = apprColor;
                        this.RequestSettingText.text = "承認制";
                    }
                    this.SubscribeBtn.transform.parent.gameObject.SetActive(false);
                    this.RequestBtn.transform.parent.gameObject.SetActive(false);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(true);
                    this.CancelRequestBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            // The title and message name the application's guild; confirming
                            // passes this popup to the caller, which does the withdrawal.
                            this.Make02MidPopup("申請取消確認", this.request_data.guild_data.name + "への申請を取り消しますか？", delegate {
                                action.Invoke(base.gameObject);
                            });
                        }).AddTo(this);
                    this.LaboLvBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            this.MakeLaboLvList(this.request_data.guild_data);
                        }).AddTo(this);
                    this.GuildMemberBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            this.MakeMemberList(this.request_data.guild_data);
                        }).AddTo(this);
                    break;

                // For any other type this case hides the buttons themselves, not their containers,
                // and the popup still shows whatever text the prefab holds.
                default:
                    this.SubscribeBtn.gameObject.SetActive(false);
                    this.RequestBtn.gameObject.SetActive(false);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(false);
                    break;
            }

            // Wired for every type. It disables the back button, pops the back-button event
            // registered below, and destroys the popup once the close animation ends, re-enabling
            // the back button last.
            this.CancelBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    // Removes the back-button handler registered at the end of this Init, so a
                    // back press after closing does not reach this destroyed popup.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                        MonoBehaviourCustom.Destroy(base.gameObject);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                }).AddTo(this);
            // Registers a back-button handler that plays the same close animation and destroy
            // sequence as CancelBtn. It does not call DeleteLastEvent itself.
            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                    MonoBehaviourCustom.Destroy(base.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }, null);
        }

        /// <summary>
        /// Read-only view of the player's own guild, taken from GameDataManager.userGuildData.Data.
        /// No action button is shown and action is never invoked; only the level, member and close
        /// buttons are wired.
        /// </summary>
        public void Init(Action<GameObject> action = null)
        {
            // Hides the join and apply buttons themselves and the withdraw button's container,
            // matching the default case of the first overload.
            this.SubscribeBtn.gameObject.SetActive(false);
            this.RequestBtn.gameObject.SetActive(false);
            this.CancelRequestBtn.transform.parent.gameObject.SetActive(false);
            // Every field below reads the player's current guild record, so that record must be
            // loaded before this overload is called.
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.IconImage, 13, Singleton<GameDataManager>.Instance.userGuildData.Data.icon_id, false);
            this.GuildNameText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.name;
            this.GuildMasterNameText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.master_user_name;
            this.GuildIntroductionText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.introduction;
            this.GuildMemberText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.user_num.ToString() + "/" + Singleton<GameDataManager>.Instance.userGuildData.Data.user_max.ToString();
            this.GuildLvText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].level.ToString();
            this.ActiveTimeText.text = CacheManager.GuildActivityMasterData[Singleton<GameDataManager>.Instance.userGuildData.Data.active_time.ToString()].name;
            this.GuildPolicyText.text = CacheManager.GuildPolicyMasterData[Singleton<GameDataManager>.Instance.userGuildData.Data.policy.ToString()].name;

            var activeBaseColor = new Color32();
            activeBaseColor.r = (byte)CacheManager.GuildActivityMasterData[Singleton<GameDataManager>.Instance.userGuildData.Data.active_time.ToString()].r;
            activeBaseColor.g = (byte)CacheManager.GuildActivityMasterData[Singleton<GameDataManager>.Instance.userGuildData.Data.active_time.ToString()].g;
            activeBaseColor.b = (byte)CacheManager.GuildActivityMasterData[Singleton<GameDataManager>.Instance.userGuildData.Data.active_time.ToString()].b;
            activeBaseColor.a = 255;
            this.ActiveTimeBaseImage.color = activeBaseColor;

            var policyBaseColor = new Color32();
            policyBaseColor.r = (byte)CacheManager.GuildPolicyMasterData[Singleton<GameDataManager>.Instance.userGuildData.Data.policy.ToString()].r;
            policyBaseColor.g = (byte)CacheManager.GuildPolicyMasterData[Singleton<GameDataManager>.Instance.userGuildData.Data.policy.ToString()].g;
            policyBaseColor.b = (byte)CacheManager.GuildPolicyMasterData[Singleton<GameDataManager>.Instance.userGuildData.Data.policy.ToString()].b;
            policyBaseColor.a = 255;
            this.GuildPolicyBaseImage.color = policyBaseColor;

            if (Singleton<GameDataManager>.Instance.userGuildData.Data.approve == 0)
            {
                var reqaccColor = new Color32();
                reqaccColor.r = 0;
                reqaccColor.g = 193;
                reqaccColor.b = 73;
                reqaccColor.a = 255;

                this.RequestSettingBaseImage.color = reqaccColor;
                this.RequestSettingText.text = "自動加入";
            }
            else
            {
                var apprColor = new Color32();
                apprColor.r = 236;
                apprColor.g = 171;
                apprColor.b = 0;
                apprColor.a = 255;
                this.RequestSettingBaseImage.color = apprColor;
                this.RequestSettingText.text = "承認制";
            }
            // Uses the no-argument level popup, which is initialised with no guild passed in,
            // unlike the other overloads that pass a GuildData.
            this.LaboLvBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    this.MakeLaboLvList();
                }).AddTo(this);
            this.GuildMemberBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    // Uses the UserGuildData overload of MakeMemberList rather than the GuildData
                    // one.
                    this.MakeMemberList(Singleton<GameDataManager>.Instance.userGuildData.Data);
                }).AddTo(this);

            this.CancelBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                        MonoBehaviourCustom.Destroy(base.gameObject);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                }).AddTo(this);
            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                    MonoBehaviourCustom.Destroy(base.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }, null);
        }
        
        /// <summary>
        /// Self-contained variant: fills the view once, shows one action container by type, and
        /// wires all three action buttons to coroutines that talk to the server and redraw the
        /// popup in place. request_id should be the pending application's id when type is
        /// CancelRequest, because CancelRequest sends it.
        /// </summary>
        public void Init(GuildType type, GuildData data, long request_id = 0, UnityAction action = null)
        {
            this.guild_data = data;
            // Stored so CancelRequest can send it; the join coroutines overwrite it from the
            // response's "request_flg".
            this.RequestID = request_id;
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.IconImage, 13, data.icon_id, false);
            this.GuildNameText.text = this.guild_data.name;
            this.GuildMasterNameText.text = this.guild_data.master_user_name;
            this.GuildIntroductionText.text = this.guild_data.introduction;
            this.GuildMemberText.text = this.guild_data.user_num.ToString() + "/" + this.guild_data.user_max.ToString();
            this.GuildLvText.text = this.guild_data.facility[this.guild_data.guild_base_id].level.ToString();
            this.ActiveTimeText.text = CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].name;
            this.GuildPolicyText.text = CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].name;

            var activeBaseColor = new Color32();
            activeBaseColor.r = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].r;
            activeBaseColor.g = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].g;
            activeBaseColor.b = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].b;
            activeBaseColor.a = 255;
            this.ActiveTimeBaseImage.color = activeBaseColor;

            var policyBaseColor = new Color32();
            policyBaseColor.r = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].r;
            policyBaseColor.g = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].g;
            policyBaseColor.b = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].b;
            policyBaseColor.a = 255;
            this.GuildPolicyBaseImage.color = policyBaseColor;

            if (this.guild_data.approve == 0)
            {
                var reqaccColor = new Color32();
                reqaccColor.r = 0;
                reqaccColor.g = 193;
                reqaccColor.b = 73;
                reqaccColor.a = 255;

                this.RequestSettingBaseImage.color = reqaccColor;
                this.RequestSettingText.text = "自動加入";
            }
            else
            {
                var apprColor = new Color32();
                apprColor.r = 236;
                apprColor.g = 171;
                apprColor.b = 0;
                apprColor.a = 255;
                this.RequestSettingBaseImage.color = apprColor;
                this.RequestSettingText.text = "承認制";
            }
            // Only visibility depends on type here; the click handlers below are wired for all
            // three buttons so that UpdateUI can switch layouts later without rewiring.
            switch (type)
            {
                case GuildType.Subscribe:
                    this.SubscribeBtn.transform.parent.gameObject.SetActive(true);
                    this.RequestBtn.transform.parent.gameObject.SetActive(false);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(false);
                    break;
                case GuildType.Request:
                    this.SubscribeBtn.transform.parent.gameObject.SetActive(false);
                    this.RequestBtn.transform.parent.gameObject.SetActive(true);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(false);
                    break;
                case GuildType.CancelRequest:
                    this.SubscribeBtn.transform.parent.gameObject.SetActive(false);
                    this.RequestBtn.transform.parent.gameObject.SetActive(false);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(true);
                    break;
                default:
                    this.SubscribeBtn.gameObject.SetActive(false);
                    this.RequestBtn.gameObject.SetActive(false);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(false);
                    break;
            }
            // Confirming starts GuildRequest, which joins directly with approve "0". The action is
            // passed through and is run only when the server answers "Not Guild".
            this.SubscribeBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    this.Make02MidPopup(GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "加入確認", this.guild_data.name + "に加入しますか？", delegate {
                        // Started on this component, so the coroutine stops if the popup is
                        // destroyed mid-request.
                        base.StartCoroutine(this.GuildRequest(action));
                    });
                }).AddTo(this);
            // Confirming starts GuildRequestApply, which sends an application with approve "1".
            this.RequestBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    this.Make02MidPopup(GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "加入申請確認", this.guild_data.name + "へ加入申請を行いますか？", delegate {
                        base.StartCoroutine(this.GuildRequestApply(action));
                    });
                }).AddTo(this);
            // Confirming starts CancelRequest, which deletes the application identified by
            // RequestID.
            this.CancelRequestBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    this.Make02MidPopup("申請取消確認", this.guild_data.name + "への申請を取り消しますか？", delegate {
                        base.StartCoroutine(this.CancelRequest(action));
                    });
                }).AddTo(this);
            // Reads guild_data at click time, so after a coroutine refresh it shows the updated
            // guild.
            this.LaboLvBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    this.MakeLaboLvList(this.guild_data);
                }).AddTo(this);
            this.GuildMemberBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    this.MakeMemberList(this.guild_data);
                }).AddTo(this);
            // Same close sequence as in the other overloads; also the way out when no action
            // button is shown.
            this.CancelBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                        MonoBehaviourCustom.Destroy(base.gameObject);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                }).AddTo(this);
            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                    MonoBehaviourCustom.Destroy(base.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }, null);
        }

        /// <summary>
        /// Redraws every field from data after a server response and stores data as guild_data. It
        /// then re-enables and shows only the container type selects, and turns off all three
        /// action buttons when data is the player's own guild. Unlike Init, it does not reload the
        /// icon.
        /// </summary>
        private void UpdateUI(GuildData data, GuildType type)
        {
            // Replacing guild_data here keeps later clicks and coroutine messages on the refreshed
            // guild.
            this.guild_data = data;
            this.GuildNameText.text = this.guild_data.name;
            this.GuildMasterNameText.text = this.guild_data.master_user_name;
            this.GuildIntroductionText.text = this.guild_data.introduction;
            this.GuildMemberText.text = this.guild_data.user_num.ToString() + "/" + this.guild_data.user_max.ToString();
            this.GuildLvText.text = this.guild_data.facility[this.guild_data.guild_base_id].level.ToString();
            this.ActiveTimeText.text = CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].name;
            this.GuildPolicyText.text = CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].name;

            var activeBaseColor = new Color32();
            activeBaseColor.r = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].r;
            activeBaseColor.g = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].g;
            activeBaseColor.b = (byte)CacheManager.GuildActivityMasterData[this.guild_data.active_time.ToString()].b;
            activeBaseColor.a = 255;
            this.ActiveTimeBaseImage.color = activeBaseColor;

            var policyBaseColor = new Color32();
            policyBaseColor.r = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].r;
            policyBaseColor.g = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].g;
            policyBaseColor.b = (byte)CacheManager.GuildPolicyMasterData[this.guild_data.policy.ToString()].b;
            policyBaseColor.a = 255;
            this.GuildPolicyBaseImage.color = policyBaseColor;

            if (this.guild_data.approve == 0)
            {
                var reqaccColor = new Color32();
                reqaccColor.r = 0;
                reqaccColor.g = 193;
                reqaccColor.b = 73;
                reqaccColor.a = 255;

                this.RequestSettingBaseImage.color = reqaccColor;
                this.RequestSettingText.text = "自動加入";
            }
            else
            {
                var apprColor = new Color32();
                apprColor.r = 236;
                apprColor.g = 171;
                apprColor.b = 0;
                apprColor.a = 255;
                this.RequestSettingBaseImage.color = apprColor;
                this.RequestSettingText.text = "承認制";
            }
            // Only the button chosen for type is set back to interactable; the other two keep
            // their previous interactable state but are hidden along with their containers.
            switch (type)
            {
                case GuildType.Subscribe:
                    // Re-enables the button in case an earlier UpdateUI disabled it for the
                    // player's own guild.
                    this.SubscribeBtn.interactable = true;
                    this.SubscribeBtn.transform.parent.gameObject.SetActive(true);
                    this.RequestBtn.transform.parent.gameObject.SetActive(false);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(false);
                    break;
                case GuildType.Request:
                    this.RequestBtn.interactable = true;
                    this.SubscribeBtn.transform.parent.gameObject.SetActive(false);
                    this.RequestBtn.transform.parent.gameObject.SetActive(true);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(false);
                    break;
                case GuildType.CancelRequest:
                    this.CancelRequestBtn.interactable = true;
                    this.SubscribeBtn.transform.parent.gameObject.SetActive(false);
                    this.RequestBtn.transform.parent.gameObject.SetActive(false);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(true);
                    break;
                // Unlike Init's default case, this hides all three containers, which is the layout
                // used when the returned guild is the player's own.
                default:
                    this.SubscribeBtn.transform.parent.gameObject.SetActive(false);
                    this.RequestBtn.transform.parent.gameObject.SetActive(false);
                    this.CancelRequestBtn.transform.parent.gameObject.SetActive(false);
                    break;
            }
            // Applied after the switch so it overrides the interactable value set there; for
            // example, after a successful direct join the returned guild is the player's own, and
            // no action can be taken on it.
            if (guild_data.id == Singleton<GameDataManager>.Instance.userGuildData.Data.id)
            {
                this.SubscribeBtn.interactable = false;
                this.RequestBtn.interactable = false;
                this.CancelRequestBtn.interactable = false;
            }
        }

        /// <summary>
        /// Direct join. It blocks input with isConnect, the back button and a loading window, sends
        /// guild_id with approve "0" and polls until the request finishes. On success it refreshes
        /// from "request_guild" and either reloads the Guild scene or shows a one-button notice. On
        /// error it runs the caller's action for "Not Guild", otherwise it reloads or refreshes the
        /// view.
        /// </summary>
        private IEnumerator GuildRequest(UnityAction action)
        {
            // The flag stays set until a success notice is dismissed, the scene reloads or the
            // view is refreshed after an error.
            Singleton<GameDataManager>.Instance.isConnect = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            QueryParams.Add("guild_id", this.guild_data.id.ToString());
            // "0" selects the direct-join form of the shared join endpoint; GuildRequestApply
            // sends "1" to the same path.
            QueryParams.Add("approve", "0");
            // EndAction is handed to the download call as a callback; EndAction closes and
            // destroys this popup. The using block disposes the request when the coroutine
            // finishes.
            using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/guild/request/join", QueryParams, true, true, new UnityAction(this.EndAction), true))
            {
                // Yields once per frame until the download completes; nothing below runs before
                // that.
                while (!nr.IsDone)
                {
                    yield return 0;
                }
                if (nr.Error == null)
                {
                    // "request_flg" is read into RequestID as an integer; for example 57 marks
                    // application 57 as pending, and 0 marks none.
                    if (nr.JsonData["data"].KeyExists("request_flg"))
                    {
                        this.RequestID = nr.JsonData["data"]["request_flg"].ToInt32();
                    }
                    // The popup is redrawn only when the response carries a non-null
                    // "request_guild"; otherwise guild_data stays as it was.
                    if (nr.JsonData["data"].KeyExists("request_guild") && (nr.JsonData["data"]["request_guild"] != null))
                    {
                        GuildData gData = new GuildData();
                        gData.Set(nr.JsonData["data"]["request_guild"]);
                        this.guild_data = gData;
                        // If the player now belongs to the returned guild, UpdateUI hides every
                        // action container and disables the buttons.
                        if (gData.id == Singleton<GameDataManager>.Instance.userGuildData.Data.id)
                        {
                            this.UpdateUI(gData, GuildType.None);
                        }
                        else if ((guild_data.approve == 1) && (this.RequestID != 0L))
                        {
                            this.UpdateUI(gData, GuildType.CancelRequest);
                        }
                        else
                        {
                            // Otherwise approve is cast straight to GuildType, so the layout is
                            // whichever GuildType member has the same numeric value as approve.
                            this.UpdateUI(gData, (GuildType)this.guild_data.approve);
                        }
                    }
                    // In the Guild scene, success reloads that scene; isConnect is cleared first.
                    if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Guild)
                    {
                        Singleton<GameDataManager>.Instance.isConnect = false;
                        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild);
                    }
                    else
                    {
                        // Outside the Guild scene a one-button notice reports the join, and
                        // isConnect is cleared only when that notice closes.
                        this.Make01MidPopup("確認", this.guild_data.name + "に加入しました。", delegate {
                            Singleton<GameDataManager>.Instance.isConnect = false;
                        });
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                    }
                }
                else
                {
                    // On the "Not Guild" error the caller's action runs, if one was given, and the
                    // loading window and back button are released without redrawing.
                    if (nr.Error == "Not Guild")
                    {
                        if (action != null)
                        {
                            action.Invoke();
                        }
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                    }
                    else
                    {
                        // For any other error in the Guild scene, the scene is reloaded rather
                        // than the popup redrawn.
                        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Guild)
                        {
                            Singleton<GameDataManager>.Instance.isConnect = false;
                            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild);
                        }
                        else
                        {
                            // Outside the Guild scene the error response's "data" is still read
                            // for a fresh RequestID and guild, so the popup reflects the server's
                            // current state.
                            if (nr.JsonData["data"].KeyExists("request_flg"))
                            {
                                this.RequestID = nr.JsonData["data"]["request_flg"].ToInt32();
                            }
                            if (nr.JsonData["data"].KeyExists("request_guild") && (nr.JsonData["data"]["request_guild"] != null))
                            {
                                GuildData gData = new GuildData();
                                gData.Set(nr.JsonData["data"]["request_guild"]);
                                this.guild_data = gData;
                                // No own-guild check on this path, so the layout comes from
                                // approve and RequestID alone.
                                if ((guild_data.approve == 1) && (this.RequestID != 0L))
                                {
                                    this.UpdateUI(gData, GuildType.CancelRequest);
                                }
                                else
                                {
                                    this.UpdateUI(gData, (GuildType)this.guild_data.approve);
                                }
                            }

                            // Releases all three blocks raised at the start of the coroutine; no
                            // notice is shown on this path.
                            Singleton<GameDataManager>.Instance.isConnect = false;
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callback handed to every download call: disables the back button, pops its latest event,
        /// and after the close animation clears isConnect and destroys the popup.
        /// </summary>
        private void EndAction()
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                // isConnect is cleared here as well, so a popup closed this way does not leave the
                // connection flag raised.
                Singleton<GameDataManager>.Instance.isConnect = false;
                MonoBehaviourCustom.Destroy(base.gameObject);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        }

        /// <summary>
        /// Application to an approval guild. It follows the same input blocking, polling and
        /// refresh as GuildRequest but sends approve "1". On success it always shows a notice
        /// instead of reloading the scene, and it does not check whether the returned guild is the
        /// player's own.
        /// </summary>
        private IEnumerator GuildRequestApply(UnityAction action)
        {
            Singleton<GameDataManager>.Instance.isConnect = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            QueryParams.Add("guild_id", this.guild_data.id.ToString());
            // "1" selects the application form of the join endpoint.
            QueryParams.Add("approve", "1");
            using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/guild/request/join", QueryParams, true, true, new UnityAction(this.EndAction), true))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }
                if (nr.Error == null)
                {
                    if (nr.JsonData["data"].KeyExists("request_flg"))
                    {
                        this.RequestID = nr.JsonData["data"]["request_flg"].ToInt32();
                    }
                    if (nr.JsonData["data"].KeyExists("request_guild") && (nr.JsonData["data"]["request_guild"] != null))
                    {
                        GuildData gData = new GuildData();
                        gData.Set(nr.JsonData["data"]["request_guild"]);
                        this.guild_data = gData;
                        // With a non-zero request_flg the popup switches to the withdraw layout,
                        // so the player can cancel the application just sent.
                        if ((guild_data.approve == 1) && (this.RequestID != 0L))
                        {
                            this.UpdateUI(gData, GuildType.CancelRequest);
                        }
                        else
                        {
                            this.UpdateUI(gData, (GuildType)this.guild_data.approve);
                        }
                    }
                    // Reports that the application was sent; isConnect is cleared when this notice
                    // closes, while the back button and loading window are released right away.
                    this.Make01MidPopup("確認", this.guild_data.name + "に加入申請を行いました。", delegate {
                        Singleton<GameDataManager>.Instance.isConnect = false;
                    });
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                }
                else
                {
                    // As in GuildRequest, "Not Guild" hands control to the caller's action and
                    // skips any redraw.
                    if (nr.Error == "Not Guild")
                    {
                        if (action != null)
                        {
                            action.Invoke();
                        }
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                    }
                    else
                    {
                        // Other errors redraw from the response before deciding between a scene
                        // reload and a plain release of the input blocks.
                        if (nr.JsonData["data"].KeyExists("request_flg"))
                        {
                            this.RequestID = nr.JsonData["data"]["request_flg"].ToInt32();
                        }
                        if (nr.JsonData["data"].KeyExists("request_guild") && (nr.JsonData["data"]["request_guild"] != null))
                        {
                            GuildData gData = new GuildData();
                            gData.Set(nr.JsonData["data"]["request_guild"]);
                            this.guild_data = gData;
                            if ((guild_data.approve == 1) && (this.RequestID != 0L))
                            {
                                this.UpdateUI(gData, GuildType.CancelRequest);
                            }
                            else
                            {
                                this.UpdateUI(gData, (GuildType)this.guild_data.approve);
                            }
                        }
                        // In the Guild scene the scene is reloaded after the redraw; elsewhere the
                        // blocks are simply released.
                        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Guild)
                        {
                            Singleton<GameDataManager>.Instance.isConnect = false;
                            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild);
                        }
                        else
                        {
                            Singleton<GameDataManager>.Instance.isConnect = false;
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Withdraws the pending application identified by RequestID for the shown guild. It clears
        /// RequestID once the call returns, then redraws from any returned guild and reports the
        /// result. "Not Guild" is handed to the caller's action as in the join coroutines.
        /// </summary>
        private IEnumerator CancelRequest(UnityAction action)
        {
            Singleton<GameDataManager>.Instance.isConnect = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            // request_id comes from the third Init's argument or from a previous join response's
            // "request_flg"; with none recorded it is sent as "0".
            QueryParams.Add("request_id", this.RequestID.ToString());
            QueryParams.Add("guild_id", this.guild_data.id.ToString());
            using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/guild/request/delete", QueryParams, true, true, new UnityAction(this.EndAction), true))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }
                // Cleared whatever the outcome, before any response handling, so later clicks and
                // layout checks in this method see no pending request.
                this.RequestID = 0L;
                if (nr.Error == null)
                {
                    // With RequestID already 0, the layout chosen below comes from the returned
                    // guild's approve value.
                    if (nr.JsonData["data"].KeyExists("request_guild") && (nr.JsonData["data"]["request_guild"] != null))
                    {
                        GuildData gData = new GuildData();
                        gData.Set(nr.JsonData["data"]["request_guild"]);
                        this.guild_data = gData;
                        if ((guild_data.approve == 1) && (this.RequestID != 0L))
                        {
                            this.UpdateUI(gData, GuildType.CancelRequest);
                        }
                        else
                        {
                            this.UpdateUI(gData, (GuildType)this.guild_data.approve);
                        }
                    }
                    // The message names guild_data, which is the refreshed guild when the response
                    // carried one.
                    this.Make01MidPopup("確認", this.guild_data.name + "への申請を取り消しました。", delegate {
                        Singleton<GameDataManager>.Instance.isConnect = false;
                    });
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                }
                else
                {
                    // Same "Not Guild" handling as the join coroutines: run the caller's action
                    // and release the input blocks.
                    if (nr.Error == "Not Guild")
                    {
                        if (action != null)
                        {
                            action.Invoke();
                        }
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                    }
                    else
                    {
                        // Unlike the other coroutines, the redraw below runs even when no
                        // "request_guild" came back, using the guild already on screen.
                        if (nr.JsonData["data"].KeyExists("request_guild") && (nr.JsonData["data"]["request_guild"] != null))
                        {
                            GuildData gData = new GuildData();
                            gData.Set(nr.JsonData["data"]["request_guild"]);
                            this.guild_data = gData;
                        }

                        if ((guild_data.approve == 1) && (this.RequestID != 0L))
                        {
                            this.UpdateUI(guild_data, GuildType.CancelRequest);
                        }
                        else
                        {
                            this.UpdateUI(guild_data, (GuildType)this.guild_data.approve);
                        }
                        // No scene reload on this path; all input blocks are released and the
                        // popup stays open.
                        Singleton<GameDataManager>.Instance.isConnect = false;
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                    }
                }
            }
        }

        /// <summary>
        /// One-button notice built from the "Popup01Medium" resource on the shared canvas. Both the
        /// positive button and the back button wait for the close animation, then run action, then
        /// destroy the notice. This is why the coroutines clear isConnect inside the action.
        /// </summary>
        public void Make01MidPopup(string titleText, string detailText, Action action)
        {
            // Resources.Load returns an Object, so the result of Instantiate is cast to GameObject
            // before its components are read.
            GameObject pop = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Popup01Medium"));
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = titleText;
            com.detailText.text = detailText;
            // Here action runs after the animation finishes, the reverse of Make02MidPopup, so
            // anything in it happens only once the notice has visibly closed.
            com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                        if (action != null)
                        {
                            action.Invoke();
                        }
                        MonoBehaviourCustom.Destroy(pop);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                }).AddTo(this);
            // Registers the notice's own back-button handler with this component as the owner; the
            // positive button pops it through DeleteLastEvent.
            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                    if (action != null)
                    {
                        action.Invoke();
                    }
                    MonoBehaviourCustom.Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }, null);
        }

        /// <summary>
        /// Two-button confirmation built from "Popup02Medium". The positive button runs action and
        /// then closes, while the negative and back buttons only close. All three disable the back
        /// button until the destroy is done.
        /// </summary>
        public void Make02MidPopup(string titleText, string detailText, Action action)
        {
            GameObject pop = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Popup02Medium"));
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = titleText;
            com.detailText.text = detailText;
            com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    // action runs before the close animation starts, so a coroutine started here
                    // is already under way while the dialog fades out.
                    if (action != null)
                    {
                        action.Invoke();
                    }
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                        MonoBehaviourCustom.Destroy(pop);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                }).AddTo(this);
            // Declining only closes the dialog; no state of this popup changes.
            com.negativeBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                        MonoBehaviourCustom.Destroy(pop);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                }).AddTo(this);
            // A back press behaves like the negative button, but without DeleteLastEvent.
            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                    MonoBehaviourCustom.Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }, null);
        }

        /// <summary>
        /// Opens the member list popup for a guild in GuildData form, parented to the shared
        /// canvas, and initialises it with that guild.
        /// </summary>
        private void MakeMemberList(GuildData data)
        {
            GameObject memberPopup = (GameObject)UnityEngine.Object.Instantiate(this.MemberPre);
            memberPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(memberPopup, Vector3.one);
            memberPopup.GetComponent<GuildMemberDetailPopupController>().Init(data);
        }

        /// <summary>
        /// Same as above for the player's own guild record; GuildMemberDetailPopupController.Init
        /// is chosen by the argument type.
        /// </summary>
        private void MakeMemberList(UserGuildData data)
        {
            GameObject memberPopup = (GameObject)UnityEngine.Object.Instantiate(this.MemberPre);
            memberPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(memberPopup, Vector3.one);
            memberPopup.GetComponent<GuildMemberDetailPopupController>().Init(data);
        }
        
        /// <summary>
        /// Opens the level popup with no guild argument, used only by the own-guild Init.
        /// </summary>
        private void MakeLaboLvList()
        {
            GameObject laboPopup = (GameObject)UnityEngine.Object.Instantiate(this.LaboLvPre);
            laboPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(laboPopup, Vector3.one);
            laboPopup.GetComponent<GuildLaboDetailPopupController>().Init();
        }

        /// <summary>
        /// Opens the level popup for a specific guild; used by both the first and the third Init,
        /// with whichever guild is on screen.
        /// </summary>
        private void MakeLaboLvList(GuildData data)
        {
            GameObject laboPopup = (GameObject)UnityEngine.Object.Instantiate(this.LaboLvPre);
            laboPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(laboPopup, Vector3.one);
            laboPopup.GetComponent<GuildLaboDetailPopupController>().Init(data);
        }
    }
}
