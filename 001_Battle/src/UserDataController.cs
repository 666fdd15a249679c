/*
 * Holds the signed-in player's profile, currencies, tutorial steps and unlock flags as a
 * singleton, filled from a server JSON object by SetData. Stamina, rank, currency and soul crystal
 * values sit in ReactiveProperty fields, so header widgets passed to SetHeaderUI can bind to them;
 * each rebind disposes the earlier subscriptions first. Once SetData has finished, Update
 * recomputes stamina every frame from the server timestamp plus local elapsed time, moving the
 * recovery anchor forward and showing the countdown. Coroutines post profile, push and tutorial
 * changes to the server behind a loading window, and two helpers build quest data for training and
 * tutorial battles from the current party.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using UniRx;

/// <summary>
/// 
/// ユーザークラス
/// 
/// </summary>
public class UserDataController : Singleton<UserDataController> {

    [SerializeField]
    private long id;
    [SerializeField]
    private long publicId;
    [SerializeField]
    private string inviteUrl;
    [SerializeField]
    private string userName;
    [SerializeField]
    private string comment;
    [SerializeField]
    private int iconId;
    [SerializeField]
    private ReactiveProperty<int> total_lv = new ReactiveProperty<int>(0);
    /// <summary>
    /// Reactive so that UpdateStaminaUI can bind the header text and slider to it; StaminaUpdate
    /// raises it as points recover, and SetData overwrites it with the server value.
    /// </summary>
    [SerializeField]
    private ReactiveProperty<int> stamina = new ReactiveProperty<int>(0);
    [SerializeField]
    private long currentPartyId;
    /// <summary>
    /// The level label in UpdateUI shows this rank value, not total_lv.
    /// </summary>
    [SerializeField]
    private ReactiveProperty<int> multiRank = new ReactiveProperty<int>(0);
    [SerializeField]
    private int multiRankPoint;
    [SerializeField]
    private ReactiveProperty<int> breakLimitItem = new ReactiveProperty<int>(0);
    /// <summary>
    /// Paid and free amounts are plain fields. Their sum is kept in purchase for the money label,
    /// and SetData is the only place shown that refreshes that sum.
    /// </summary>
    [SerializeField]
    private long purchasePaid;
    [SerializeField]
    private long purchaseFree;
    /// <summary>
    /// Not serialized; it is derived entirely from purchasePaid + purchaseFree.
    /// </summary>
    private ReactiveProperty<long> purchase = new ReactiveProperty<long>(0);
    /// <summary>
    /// Filled from the exp_item key. The header label caps its display at maxSoulCristal, but the
    /// stored value is not clamped.
    /// </summary>
    [SerializeField]
    private ReactiveProperty<long> soulCristal = new ReactiveProperty<long>(0);
    [SerializeField]
    private int currentWorldId;
    [SerializeField]
    private int lastWorldId;

    //tutorial
    [SerializeField]
    private int tutorial;

    [SerializeField]
    private string tutorialEndTime;
    [SerializeField]
    private int comeback;

    //user data
    [SerializeField]
    private int appVer;
    [SerializeField]
    private string termsVer;
    [SerializeField]
    private string createdTime;
    [SerializeField]
    private string updatedTime;

    [SerializeField]
    private int currentDifficulty;
    [SerializeField]
    private int staminaMax;

    [SerializeField]
    private int pushStamina;
    [SerializeField]
    private int pushInfo;
    [SerializeField]
    private int pushChat;
    [SerializeField]
    private int pushExperience;
    [SerializeField]
    private int pushGuildMessage;
    [SerializeField]
    private int warning;

    //engage
    [SerializeField]
    private long contributePoint;

    /// <summary>
    /// Gates Update. SetData clears it first and sets it again only after every field and the
    /// stamina UI are in place, so stamina never recomputes from a half-filled state. If parsing
    /// throws, it stays false and recovery stops until a later SetData completes.
    /// </summary>
    bool isSetup = false;
    /// <summary>
    /// Server-clock moment from which the current partial stamina point is counted. It comes from
    /// recover_stamina_time and is moved forward in whole 180-second steps by StaminaUpdate.
    /// </summary>
    DateTime recoverAt;

    /// <summary>
    /// True only while StaminaUpdate is running; Update skips the call while it is set.
    /// </summary>
    bool sUpdate;
    /// <summary>
    /// serverTs is the server timestamp held by GameDataManager, and second is the local time
    /// elapsed since GameDataManager's start time. serverTs + second is used as the estimate of the
    /// current server time.
    /// </summary>
    DateTime serverTs;
    TimeSpan second;

    //storyスキップ
    Dictionary<int, bool> isReleaseHardmodeProduction = new Dictionary<int, bool>();
    Dictionary<int, bool> isReleaseHardmode = new Dictionary<int, bool>();

    /// <summary>
    /// Seconds needed to recover one stamina point; both the recovery count and the countdown
    /// divide by it.
    /// </summary>
    int StaminaMaxTime = 180;

    #region コンポーネント
    Text staminaText;
    Slider staminaSlider;
    Text staminaTimeText;
    Text lvText;
    Text moneyText;
    Text goldText;

    /// <summary>
    /// Stamina text and slider subscriptions. UpdateStaminaUI disposes and clears this list before
    /// binding again, so repeated calls never stack duplicate handlers.
    /// </summary>
    List<IDisposable> uiDisposable = new List<IDisposable>();
    /// <summary>
    /// Level, money and gold label subscriptions, rebuilt by UpdateUI in the same dispose-then-bind
    /// way.
    /// </summary>
    List<IDisposable> headerDis = new List<IDisposable>();


    #endregion
    #region プロパティ
    public long Id {
        get {
            return id;
        }
    }
    public long PublicId {
        get {
            return publicId;
        }
    }
    public string InviteUrl{
        get {
            return inviteUrl;
        }
    }
    public string UserName {
        get {
            return userName;
        }
    }
    public string Comment {
        get {
            return comment;
        }
    }
    public int IconId {
        get {
            return iconId;
        }
    }

    public int Total_lv {
        get {
            return total_lv.Value;
        }
    }

    public int Stamina {
        get {
            return stamina.Value;
        }
    }

    public long CurrentPartyId {
        get {
            return currentPartyId;
        }
    }
    public int MultiRankId {
        get {
            return multiRank.Value;
        }
    }
    public int Multi_rank_point {
        get {
            return multiRankPoint;
        }
    }
    public int BreakLimitItem {
        get {
            return breakLimitItem.Value;
        }
    }
    public long PurchasePaid {
        get {
            return purchasePaid;
        }
    }
    public long PurchaseFree {
        get {
            return purchaseFree;
        }
    }
    /// <summary>
    /// Display ceiling only: the gold label shows this number followed by "+" once SoulCristal
    /// exceeds it.
    /// </summary>
    public long maxSoulCristal {
        get {
            return 999999999;
        }
    }
    public long SoulCristal {
        get {
            return soulCristal.Value;
        }
    }
    public int CurrentWorldId {
        get {
            return currentWorldId;
        }
    }
    public int LastWorldId {
        get {
            return lastWorldId;
        }
    }
    public int Tutorial {
        get {
            return tutorial;
        }
    }
    public string TutorialEndTime {
        get {
            return tutorialEndTime;
        }
    }
    public int Comeback {
        get {
            return comeback;
        }
    }
    public int AppVer {
        get {
            return appVer;
        }
    }
    public string TermsVer {
        get {
            return termsVer;
        }
    }
    public string CreatedTime {
        get {
            return createdTime;
        }
    }
    public string UpdatedTime {
        get {
            return updatedTime;
        }
    }
    public int CurrentDifficulty {
        get {
            return currentDifficulty;
        }
    }
    public int StaminaMax {
        get {
            return staminaMax;
        }
    }

    public int PushStamina {
        get {
            return pushStamina;
        }
    }
    public int PushInfo {
        get {
            return pushInfo;
        }
    }
    public int PushChat {
        get {
            return pushChat;
        }
    }
    public int PushExperience {
        get {
            return pushExperience;
        }
    }
    public int PushGuildMessage {
        get {
            return pushGuildMessage;
        }
    }
    public int Warning {
        get {
            return warning;
        }
    }


    //engage
    public long ContributePoint {
        get {
            return contributePoint;
        }
    }

    /// <summary>
    /// True while no tutorial end time has been recorded. SetData stores string.Empty when
    /// tutorial_end_time comes back null.
    /// </summary>
    public bool isTutorial {
        get {
            return tutorialEndTime == string.Empty;
        }
    }
    /// <summary>
    /// SetData sets this and the following tutorial flags to true when the matching tutorial_ value
    /// is 0, and to false otherwise.
    /// </summary>
    public bool isChatTuto {
        get;
        private set;
    }

    public bool isJobcraftTuto {
        get;
        private set;
    }

    public bool isMultiTuto {
        get;
        private set;
    }

    public bool isUnitTuto {
        get;
        private set;
    }

    public bool isUnitDetailTuto {
        get;
        private set;
    }
    public bool isSkillUpGradeTuto {
        get;
        private set;
    }

    /// <summary>
    /// Release flags are true on any nonzero server value. Flags whose key is optional keep their
    /// previous value when the key is absent.
    /// </summary>
    public bool isReleaseEventQuest {
        get;
        private set;
    }
    public bool isReleaseSoloEvent {
        get;
        private set;
    }

    public bool isReleaseSoloEventProduction {
        get;
        private set;
    }

    public bool isReleaseExperience {
        get;
        private set;
    }

    public bool isReleaseExperienceProduction {
        get;
        private set;
    }

    public bool isJobcraftOpen {
        get;
        private set;
    }
    public bool isMultiOpening {
        get;
        private set;
    }

    /// <summary>
    /// Step numbers, not flags. Each is assigned only when its key exists; otherwise it keeps the
    /// last value, which starts at 0.
    /// </summary>
    public int tutoRoot {
        get;
        private set;
    }
    /// <summary>
    /// Unlike most properties here these have public setters, and SetData never fills them.
    /// </summary>
    public int FriendMaxNum {
        get;
        set;
    }
    public int GroupMaxNum {
        get;
        set;
    }
    public int ArtifactMax {
        get;
        private set;
    }
    public int tutoArtifact {
        get;
        private set;
    }

    public int tutoChangePlayer {
        get;
        private set;
    }
    public long FavoriteUnitId {
        get;
        set;
    }
    
    public int weapon_max {
        get;
        private set;
    }
    public int releaseAreaProduction {
        get;
        private set;
    }

    public bool isReleaseTower {
        get;
        private set;
    }

    //ギルド
    public bool isReleaseGuild {
        get;
        private set;
    }

    public bool isReleaseGuildEffect {
        get;
        private set;
    }

    /// <summary>
    /// Unlike tutorial_chat and the other tutorial_ flags, a nonzero tutorial_guild_top value makes
    /// this true.
    /// </summary>
    public bool isTutorialGuildTop {
        get;
        private set;
    }

    public bool release_guild_create {
        get;
        private set;
    }

    #endregion
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Runs every frame once SetData has completed, so the stamina count and countdown keep
        // moving without any server call.
        if (isSetup && !sUpdate) {
            StaminaUpdate();
        } 
    }

    private void StaminaUpdate () {
        sUpdate = true;

        // Local elapsed time since GameDataManager's start time, added to the server timestamp
        // below to estimate the current server time.
        second = System.DateTime.Now.Subtract(Singleton<GameDataManager>.Instance.GetStartDateTime());

        serverTs = DateTimeConvert.FromUnixTime(Singleton<GameDataManager>.Instance.GetServerTimeStamp());

        //現在のスタミナ
        if (staminaMax > stamina.Value) {
            // Whole points recovered = floor(elapsed / 180). Example: 400 s past recoverAt gives 2
            // points and a 40 s remainder; 170 s gives 0 and nothing is added.
            System.TimeSpan difference = (serverTs + second).Subtract(recoverAt);

            //スタミナ回復
            int resultStamina = (int)Math.Floor((float)difference.TotalSeconds / StaminaMaxTime);
            if (resultStamina > 0) {
                //加算
                if (stamina.Value + resultStamina > staminaMax) {
                    // Clamped so recovery never pushes stamina above staminaMax. Stamina already
                    // above the maximum, for instance from the server, skips this branch entirely.
                    stamina.Value = staminaMax;
                } else {
                    stamina.Value += resultStamina;
                }

                //計算した秒数分を、リカバー時間に合算
                System.TimeSpan recoverStaminaTimeMinusSecond = difference.Subtract(new System.TimeSpan(0, 0, StaminaMaxTime * resultStamina));
                // Moves recoverAt forward to the moment the last whole point was earned, keeping
                // the partial remainder. Continuing the example, 400 − 2×180 = 40 s, so recoverAt
                // becomes now − 40 s.
                System.TimeSpan nextRecoverStaminaTime = second.Subtract(recoverStaminaTimeMinusSecond);
                recoverAt = serverTs + nextRecoverStaminaTime;
            }

            //回復時間
            System.TimeSpan tmp = (serverTs + second).Subtract(recoverAt);
            // Seconds left until the next point: 180 − 40 = 140 in the example. If recoverAt lies
            // ahead of the estimated time, the difference is negative, and the clamp keeps the
            // result at 180.
            float tmpTime = (float)(StaminaMaxTime - tmp.TotalSeconds);
            tmpTime = tmpTime > StaminaMaxTime ? StaminaMaxTime : tmpTime;

            StaminaTimeUpdate(tmpTime);
        } else {
            // When stamina is at or above the maximum, the countdown shows 0:00 and recoverAt is
            // left alone.
            StaminaTimeUpdate(0);
        }

        sUpdate = false;
    }

    public void SetPublicId(string id) {
        // Throws FormatException or OverflowException on non-numeric or out-of-range text; a null
        // string gives 0.
        publicId = System.Convert.ToInt64(id);
    }

    public void SetInviteUrl(string url) {
        inviteUrl = url;
    }

    public void SetData (JsonData json) {
        if (json == null || !json.IsObject) {
            return;
        }
        // Stops Update from running StaminaUpdate while fields are being replaced.
        isSetup = false;

        // Keys read here without a KeyExists check are required. A missing key aborts the method
        // before isSetup is restored, leaving some fields updated and others not.
        id = System.Convert.ToInt64(json["id"].ToString());
        userName = json["name"].ToString();
        comment = json["comment"].ToString();
        iconId = System.Convert.ToInt32(json["icon_id"].ToString());

        total_lv.Value = System.Convert.ToInt32(json["total_lv"].ToString());
        stamina.Value = System.Convert.ToInt32(json["stamina"].ToString());
        staminaMax = System.Convert.ToInt32(json["stamina_max"].ToString());

        recoverAt = DateTimeConvert.FromString(json["recover_stamina_time"].ToString());
        currentPartyId = System.Convert.ToInt64(json["current_party_id"].ToString());
        multiRank.Value = System.Convert.ToInt32(json["multi_rank"].ToString());
        multiRankPoint = System.Convert.ToInt32(json["multi_rank_point"].ToString());
        breakLimitItem.Value = System.Convert.ToInt32(json["break_limit_item"].ToString());

        purchasePaid = System.Convert.ToInt64(json["purchase_paid"].ToString());
        purchaseFree = System.Convert.ToInt64(json["purchase_free"].ToString());
        // The only place the money total is recomputed, so the label stays in step with paid and
        // free amounts from the server.
        purchase.Value = purchasePaid + purchaseFree;
        soulCristal.Value = System.Convert.ToInt64(json["exp_item"].ToString());
        
        tutorial = System.Convert.ToInt32(json["tutorial"].ToString());
        // A JSON null is stored as string.Empty, which makes isTutorial true.
        tutorialEndTime = (object)json["tutorial_end_time"] == null ? string.Empty : json["tutorial_end_time"].ToString();
        // A value of 0 maps to true, any other value to false.
        isChatTuto = json["tutorial_chat"].ToInt32() == 0 ? true : false; // チュートリアルステップ終了フラグ
        isJobcraftTuto = json["tutorial_job_craft"].ToInt32() == 0 ? true : false;
        isMultiTuto = json["tutorial_multi"].ToInt32() == 0 ? true : false;
        isUnitTuto = json["tutorial_unit"].ToInt32() == 0 ? true : false;
        isUnitDetailTuto = json["tutorial_unit_detail"].ToInt32() == 0 ? true : false;
        if (json.KeyExists("tutorial_skill_upgrade")) {
            isSkillUpGradeTuto = json["tutorial_skill_upgrade"].ToInt32() == 0 ? true : false; // チュートリアルステップ終了フラグ
        }

        //各チュートリアルのsteop数値
        if (json.KeyExists("tutorial_root")) {
            tutoRoot = System.Convert.ToInt32(json["tutorial_root"].ToString());
        }
        if (json.KeyExists("tutorial_artifact")) {
            tutoArtifact = System.Convert.ToInt32(json["tutorial_artifact"].ToString());
        }
        if (json.KeyExists("tutorial_change_player")) {
            tutoChangePlayer = System.Convert.ToInt32(json["tutorial_change_player"].ToString());
        }
        // Release flags use the opposite mapping to the tutorial flags: 0 maps to false and any
        // other value to true.
        isJobcraftOpen = json["release_craft"].ToInt32() == 0 ? false : true;
        isMultiOpening = json["release_multi"].ToInt32() == 0 ? false : true;
        // This flag becomes true on non-zero, the same way as the other release_ flags.
        isReleaseEventQuest = json["release_event"].ToInt32() == 0 ? false : true;
        isReleaseSoloEvent = json["release_solo_event"].ToInt32() == 0 ? false : true;
        isReleaseSoloEventProduction = json["release_solo_event_production"].ToInt32() == 0 ? false : true;

        appVer = System.Convert.ToInt32(json["app_ver"].ToString());
        termsVer = json["terms_ver"].ToString();
        createdTime = json["created_time"].ToString();
        updatedTime = json["updated_time"].ToString();
        currentWorldId = System.Convert.ToInt32(json["current_area_id"].ToString());
        lastWorldId = System.Convert.ToInt32(json["last_area_id"].ToString());
        currentDifficulty = System.Convert.ToInt32(json["current_difficulty"].ToString());
        pushStamina = System.Convert.ToInt32(json["push_stamina"].ToString());
        pushInfo = System.Convert.ToInt32(json["push_info"].ToString());
        pushChat = System.Convert.ToInt32(json["push_chat"].ToString());
        pushExperience = System.Convert.ToInt32(json["push_experience"].ToString());
        pushGuildMessage = System.Convert.ToInt32(json["push_guild_message"].ToString());
        ArtifactMax = System.Convert.ToInt32(json["artifact_max"].ToString());

        if (json.KeyExists("favorite_unit")) {
            this.FavoriteUnitId = System.Convert.ToInt64(json["favorite_unit"].ToString());
        }

        //経験値ダンジョン開放フラグ
        if (json.KeyExists("release_experience")) {
            // Parsed through the string form with ToInt64, so text such as "1" is accepted as well
            // as a number. Non-numeric text throws.
            isReleaseExperience = System.Convert.ToInt64(json["release_experience"].ToString()) == 0 ? false : true;
        }
        //経験値ダンジョン協力Raid開放
        if (json.KeyExists("release_experience_production")) {
            isReleaseExperienceProduction = System.Convert.ToInt64(json["release_experience_production"].ToString()) == 0 ? false : true;
        }

        weapon_max = System.Convert.ToInt32(json["weapon_max"].ToString());

        //スキップ条件取得条件が、エリアId数分来るのでそこを
        if(json.KeyExists("release_hardmode_production")) {
            // Splits the string on commas into numbered entries starting at 1, and only an exact
            // "1" counts as released. Example: "1,0,1" gives {1:true, 2:false, 3:true}; "2" or "
            // 1" gives false.
            string release_hardmode_production = json["release_hardmode_production"].ToString();
            string getNum = string.Empty;
            int count = 1;
            bool isRelease = false;
            // Cleared first because Add throws on a duplicate key, and the same numbers are reused
            // on every SetData.
            isReleaseHardmodeProduction.Clear();

            // Characters between commas are gathered in getNum. A comma stores the gathered text
            // under count, then resets it and advances count.
            for (int i = 0; i < release_hardmode_production.Length; i++) {
                if(release_hardmode_production[i] == ',') {
                    isRelease = (getNum == "1" ? true : false);
                    isReleaseHardmodeProduction.Add(count,isRelease);
                    getNum = string.Empty;
                    count++;
                }else {
                    getNum += release_hardmode_production[i];
                }
            }
            // Stores the text after the last comma. An empty string therefore yields {1:false},
            // and a trailing comma adds one extra false entry.
            isRelease = (getNum == "1" ? true : false);
            isReleaseHardmodeProduction.Add(count, isRelease);
        }
        // Same parsing as above, for the non-production map that GetReleaseHard reads.
        if (json.KeyExists("release_hardmode")) {
            string release_hardmode = json["release_hardmode"].ToString();
            string getNum = string.Empty;
            int count = 1;
            bool isRelease = false;
            isReleaseHardmode.Clear();

            for (int i = 0; i < release_hardmode.Length; i++) {
                if (release_hardmode[i] == ',') {
                    isRelease = (getNum == "1" ? true : false);
                    isReleaseHardmode.Add(count, isRelease);
                    getNum = string.Empty;
                    count++;
                } else {
                    getNum += release_hardmode[i];
                }
            }
            isRelease = (getNum == "1" ? true : false);
            isReleaseHardmode.Add(count, isRelease);
        }
        //解放エリア
        if(json.KeyExists("release_area_production")) {
            releaseAreaProduction = System.Convert.ToInt32(json["release_area_production"].ToString());
        }

        //塔の開放フラグ
        if(json.KeyExists("release_ordeal")) {
            isReleaseTower = (json["release_ordeal"].ToInt32() == 0 ? false : true);
        }

        if (json.KeyExists("warning")) {
            warning = json["warning"].ToInt32();
        }

        //ギルド開放フラグ
        if (json.KeyExists("release_guild")) {
            isReleaseGuild = json["release_guild"].ToInt32() == 0 ? false : true;
        }

        //ギルド開放フラグ
        if (json.KeyExists("release_guild_effect")) {
            isReleaseGuildEffect = json["release_guild_effect"].ToInt32() == 0 ? false : true;
        }

        //ギルドfirst
        if (json.KeyExists("tutorial_guild_top")) {
            isTutorialGuildTop = json["tutorial_guild_top"].ToInt32() == 0 ? false : true;
        }

        //contribute
        if (json.KeyExists("contribute_point")) {
            contributePoint = json["contribute_point"].ToInt64();
        }

        //release contribute
        if (json.KeyExists("release_guild_create")) {
            release_guild_create = json["release_guild_create"].ToInt32() == 0 ? false : true;
        }
        // Rebinds stamina text and slider so they use the new staminaMax, because the maximum is
        // captured when the binding is made.
        UpdateStaminaUI();
        isSetup = true;
    }

    private void UpdateStaminaUI () {
        for (int i = 0; i < uiDisposable.Count; i++) {
            uiDisposable[i].Dispose();
        }

        uiDisposable.Clear();

        // A maximum of 0 is treated as 1 so that the slider division never divides by zero.
        int maxStamina = staminaMax == 0 ? 1 : staminaMax;

        if (staminaText != null) {

            // UniRx ReactiveProperty pushes its current value on subscribe, so the label fills at
            // once, for example "45/100". maxStamina is captured here, which means a later change
            // to staminaMax needs another call.
            var sText = stamina.DistinctUntilChanged().SubscribeToText(staminaText, x => x.ToString()+"/"+ maxStamina.ToString());

            uiDisposable.Add(sText);
        }

        if (staminaSlider != null) {
            // Slider fill is stamina / max. Example: 45 of 100 gives 0.45; stamina above the
            // maximum gives a value over 1, and the slider decides how to treat it.
            var sSlider = stamina.DistinctUntilChanged().Subscribe(x => {
                staminaSlider.value = (float)x / (float)maxStamina;
            });

            uiDisposable.Add(sSlider);
        }
    }
    private void UpdateUI() {
        for (int i = 0; i < headerDis.Count;i++) {
            headerDis[i].Dispose();
        }

        headerDis.Clear();

        // Stamina bindings live in their own list, so this call also rebuilds them alongside the
        // header labels.
        UpdateStaminaUI();
        if (lvText != null) {
            
            var lText = multiRank.DistinctUntilChanged().SubscribeToText(lvText);

            headerDis.Add(lText);
        }

        if (moneyText != null) {
            var mText = purchase.DistinctUntilChanged().SubscribeToText(moneyText);

            headerDis.Add(mText);
        }
        if (goldText != null) {
            // Values above 999999999 render as "999999999+"; smaller values are shown unchanged.
            var gText = soulCristal.DistinctUntilChanged().SubscribeToText(goldText, x => x > maxSoulCristal ? maxSoulCristal.ToString()+"+" : x.ToString());

            headerDis.Add(gText);
        }
        
    }

    private void StaminaTimeUpdate (float staminaTime) {
        if (staminaTimeText == null) {
            return;
        }

        // The cast applies to staminaTime before the division, so fractions are dropped. Example:
        // 140.0 gives 2 minutes and 20 seconds, shown as "2:20"; 65.7 gives "1:05".
        int minute = (int)staminaTime / 60;
        // This local shadows the second field, which holds the elapsed TimeSpan.
        int second = (int)staminaTime - (minute * 60);
        staminaTimeText.text = minute.ToString() + ":" + second.ToString().PadLeft(2, '0');

    }

    /// <summary>
    /// Any argument may be null, and bindings are skipped for null widgets. Calling the method
    /// again replaces the earlier widgets and disposes the old subscriptions.
    /// </summary>
    public void SetHeaderUI (Text lText,Text sText,Slider sSlider,Text stText,Text mText,Text gText) {
        lvText = lText;
        staminaText = sText;
        staminaSlider = sSlider;
        staminaTimeText = stText;
        moneyText = mText;
        goldText = gText;

        UpdateUI();
    }

    /// <summary>
    /// Returns the live property itself, so callers can subscribe to stamina changes or change the
    /// value directly.
    /// </summary>
    public ReactiveProperty<int> GetStamina() {
        return stamina;
    }

    void OnGUI () {
        // Debug overlay: when the config flag is on, the user id is drawn in a small field at the
        // top-left.
        if (GMSingleton<GameManager>.Instance.Config == null) {
            return;
        }
        if (GMSingleton<GameManager>.Instance.Config.DisplayUserID) {
            GUI.TextField(new Rect(15, 15, 100, 30), this.Id.ToString());
        }
    }

    /// <summary>
    /// Each of these three entry points sends only one field, because saveUserProfile leaves out
    /// default or empty arguments.
    /// </summary>
    public void SaveUserName(string name, UnityEngine.Events.UnityAction callback) {
        StartCoroutine(saveUserProfile(name:name, callback:callback));
    }
    public void SaveUserComment (string comment, UnityEngine.Events.UnityAction callback) {
        StartCoroutine(saveUserProfile(comment:comment, callback:callback));
    }
    public void SavePlayerIcon (int icon_id,UnityEngine.Events.UnityAction callback) {
        StartCoroutine(saveUserProfile(icon_id:icon_id,callback:callback));
    }

    /// <summary>
    /// ユーザー情報変更コルーチン
    /// </summary>
    /// <param name="name"> ユーザー名 </param>
    /// <param name="comment"> ユーザーコメント </param>
    /// <param name="icon_id"> アイコンID </param>
    /// <param name="callback"> コールバック関数 </param>
    /// <returns></returns>
    private IEnumerator saveUserProfile(string name = null, string comment = null, int icon_id = -1, UnityEngine.Events.UnityAction callback = null) {
        // A name or comment is added only when it is non-null and non-empty, and icon_id only when
        // it is positive. Icon 0 is therefore never sent, and a call with all defaults posts an
        // empty parameter set.
        string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/profile/set";
        Dictionary<string, string> param = new Dictionary<string, string>();
        if (name != null && name != string.Empty) {
            param.Add("name", name);
        }
        if (comment != null && comment != string.Empty) {
            param.Add("comment", comment);
        }
        if (icon_id > 0) {
            param.Add("icon_id", icon_id.ToString());
        }

        //ロード開始
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        // The request is awaited a frame at a time. No error check is made, so the loading window
        // closes and the callback runs whatever the response. The local profile fields are not
        // updated here.
        using (var response = Singleton<NetworkManager>.Instance.Download(url, param, true, true, null, true))
        {
            while (!response.IsDone) yield return null;
        }

        //ロード終了
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Returns the enumerator without starting it, so the caller has to run it with StartCoroutine.
    /// </summary>
    public IEnumerator SaveUserPushSetting(List<bool> checkList, UnityEngine.Events.UnityAction callback = null) {
        string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/profile/set";
        Dictionary<string, string> param = new Dictionary<string, string>();

        for (int i = 0; i < checkList.Count; i++)
        {
            string val;
            if (checkList[i]) val = "1";
            else              val = "0";

            // Indices 2, 3 and 4 map to push3, push4 and push5. When the stored chat, experience
            // or guild-message setting is -1, that -1 is sent regardless of the checkbox. Example:
            // [true, false, true] with pushChat == -1 posts push1=1, push2=0, push3=-1.
            if (i == 2 && pushChat == -1) {
                val = "-1";
            } else if (i == 3 && pushExperience == -1) {
                val = "-1";
            } else if (i == 4 && pushGuildMessage == -1) {
                val = "-1";
            }

            // Keys are 1-based: list index i is sent as "push" + (i + 1). The local push fields
            // are not changed by this coroutine.
            param.Add("push" + (i + 1).ToString(), val);
        }

        //ロード開始
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        using (var response = Singleton<NetworkManager>.Instance.Download(url, param, true, true, null, true))
        {
            while (!response.IsDone) yield return null;
        }

        //ロード終了
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        if (callback != null) {
            callback();
        }
    }

    #region チュートリアル
    public void SaveUserTutorialData (TutorialController.TutorialType type, UnityEngine.Events.UnityAction callback = null) {
        StartCoroutine(SaveUserTutorialDataCoroutine(type,callback));
    }

    private IEnumerator SaveUserTutorialDataCoroutine (TutorialController.TutorialType type, UnityEngine.Events.UnityAction callback) {
        string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/tutorial/set";
        Dictionary<string, string> param = new Dictionary<string, string>();
        // Sends the enum's integer value as the new tutorial step. The local tutorial field is not
        // updated here; SetTutorial does that separately.
        param.Add("val", ((int)type).ToString());
        
        //ロード開始
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        using (var response = Singleton<NetworkManager>.Instance.Download(url, param, true, true, null, true))
        {
            while (!response.IsDone) yield return null;
            // On an error the coroutine ends inside the using block. The response is disposed, but
            // the code below does not run, so DestroyLoadingWindow and the callback are skipped.
            if (response.Error != null) yield break;
        }

        //ロード終了
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        if(callback != null) {
            callback();
        }
    }

    public void SaveEachTutorial(TutorialController.EachTutorialType type, int num, UnityEngine.Events.UnityAction callback = null) {
        StartCoroutine(SaveEachTutorialDataCoroutine(type,num, callback));
    }

    private IEnumerator SaveEachTutorialDataCoroutine (TutorialController.EachTutorialType type, int num, UnityEngine.Events.UnityAction callback) {
        // Every type other than ROOT posts to the artifact endpoint. The chosen number is sent as
        // val, and tutoRoot and tutoArtifact are not updated locally.
        string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/tutorial_artifact/set";
        if (type == TutorialController.EachTutorialType.ROOT) {
            url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/tutorial_root/set";
        }
        
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("val", num.ToString());
        
        //ロード開始
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        // One frame passes after the loading window opens before the back-button state is copied
        // with SetCloneDate.
        yield return null;

        //バックキース再現用の、擬似的なクローンを作っておく
        Singleton<BackButtonManager>.Instance.SetCloneDate();

        using (var response = Singleton<NetworkManager>.Instance.Download(url, param, true, true, null, true))
        {
            while (!response.IsDone) yield return null;
            // On an error the coroutine exits here, so SetPrevData, DestroyLoadingWindow and the
            // callback all depend on a successful response. On success they run inside the using
            // block, one frame after the download completes.
            if (response.Error != null) yield break;

            yield return null;

            //クローン戻す
            Singleton<BackButtonManager>.Instance.SetPrevData();

            //ロード終了
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

            if (callback != null) {
                callback();
            }
        }
    }

    #endregion
    #region データアクセス部

    public void SetTrainingQuestData () {
        // Four slots mirror the party's four unit positions. Empty slots stay 0 in every array.
        long[] userIds = new long[4];
        int[] unitIds = new int[4];
        long[] userUnitIds = new long[4];
        long[] helperIds = new long[4];

        // パーティ情報取得
        long currentPartyId = Singleton<UserDataController>.Instance.CurrentPartyId;
        PartyData partyData = Singleton<GameDataManager>.Instance.partyData.GetData(currentPartyId);
        userUnitIds[0] = partyData.unit01_id;
        userUnitIds[1] = partyData.unit02_id;
        userUnitIds[2] = partyData.unit03_id;
        userUnitIds[3] = partyData.unit04_id;
        // leaderIndex is 1-based, so a leader index of 1 fills userIds[0]. Only the leader slot
        // receives a user id; the other slots stay 0.
        userIds[partyData.leaderIndex - 1] = Singleton<GameDataManager>.Instance.userData.Id;
        // A user unit id of 0 marks an empty slot, and the unit lookup is skipped for it. A
        // non-zero id must exist in userUnitData.Data, or the dictionary lookup throws.
        if (userUnitIds[0] != 0) unitIds[0] = Singleton<GameDataManager>.Instance.userUnitData.Data[userUnitIds[0]].unit_id.ToString().ToInt32();
        if (userUnitIds[1] != 0) unitIds[1] = Singleton<GameDataManager>.Instance.userUnitData.Data[userUnitIds[1]].unit_id.ToString().ToInt32();
        if (userUnitIds[2] != 0) unitIds[2] = Singleton<GameDataManager>.Instance.userUnitData.Data[userUnitIds[2]].unit_id.ToString().ToInt32();
        if (userUnitIds[3] != 0) unitIds[3] = Singleton<GameDataManager>.Instance.userUnitData.Data[userUnitIds[3]].unit_id.ToString().ToInt32();
        // Every filled slot lists the player's own id as its helper.
        for (int i = 0; i < helperIds.Length; i++) {
            if (unitIds[i] != 0) {
                helperIds[i] = Singleton<GameDataManager>.Instance.userData.Id;
            }
        }
        // ダミーデータ
        int[] clearGrade = new int[3];
        for (int i = 0; i < 3; i++) clearGrade[i] = 0;
        // Background and time limit come from training zone master entry "1"/"0". The remaining
        // arguments are fixed values passed straight to SetQuestData.
        Singleton<GameDataManager>.Instance.SetQuestData(9999, 0, 1, 99, CacheManager.TrainingZoneMasterData[1.ToString()][0.ToString()].bg_id, string.Empty, userIds, unitIds, userUnitIds, 0, 0, (int)partyData.leaderIndex, helperIds, (int)CacheManager.TrainingZoneMasterData[1.ToString()][0.ToString()].timelimit, GameDataManager.EventType.None, clearGrade, string.Empty, 0, 0, null, 0, 0, 0, 0, 0, 0, 0);
    }
    public void SetTutoQuestData() {
        long[] userIds = new long[4];
        int[] unitIds = new int[4];
        long[] userUnitIds = new long[4];
        long[] helperIds = new long[4];

        // パーティ情報取得
        long currentPartyId = Singleton<UserDataController>.Instance.CurrentPartyId;
        PartyData partyData = Singleton<GameDataManager>.Instance.partyData.GetData(currentPartyId);
        userUnitIds[0] = partyData.unit01_id;
        userUnitIds[1] = partyData.unit02_id;
        userUnitIds[2] = partyData.unit03_id;
        userUnitIds[3] = partyData.unit04_id;
        userIds[partyData.leaderIndex - 1] = Singleton<GameDataManager>.Instance.userData.Id;
        if (userUnitIds[0] != 0) unitIds[0] = Singleton<GameDataManager>.Instance.userUnitData.Data[userUnitIds[0]].unit_id.ToString().ToInt32();
        if (userUnitIds[1] != 0) unitIds[1] = Singleton<GameDataManager>.Instance.userUnitData.Data[userUnitIds[1]].unit_id.ToString().ToInt32();
        if (userUnitIds[2] != 0) unitIds[2] = Singleton<GameDataManager>.Instance.userUnitData.Data[userUnitIds[2]].unit_id.ToString().ToInt32();
        if (userUnitIds[3] != 0) unitIds[3] = Singleton<GameDataManager>.Instance.userUnitData.Data[userUnitIds[3]].unit_id.ToString().ToInt32();
        for (int i = 0; i < helperIds.Length; i++)
        {
            if (unitIds[i] != 0)
            {
                helperIds[i] = Singleton<GameDataManager>.Instance.userData.Id;
            }
        }

        // ダミーデータ
        int[] clearGrade = new int[3];
        for (int i = 0; i < 3; i++) clearGrade[i] = 0;

        // チュートリアルバトル１：偽クエスト
        if (this.tutorial == 4)
        {
            // Only tutorial steps 4, 20 and 29 set quest data. Any other value leaves
            // GameDataManager's quest data unchanged. Steps 20 and 29 read zone and quest master
            // entries "1"/"1" and "1"/"2".
            Singleton<GameDataManager>.Instance.SetQuestData(9999, 0, 1, 1, CacheManager.TutorialZoneMasterData[1.ToString()][0.ToString()].bg_id, string.Empty, userIds, unitIds, userUnitIds, 0, 0, (int)partyData.leaderIndex, helperIds, (int)CacheManager.TutorialZoneMasterData[1.ToString()][0.ToString()].timelimit, GameDataManager.EventType.None, clearGrade, string.Empty, 0, 0, null, 0, 0, 0, 0, 0, 0, 0);
        }
        // チュートリアルバトル２
        else if (tutorial == 20)
        {
            Singleton<GameDataManager>.Instance.SetQuestData(1, 1, 1, 1, CacheManager.ZoneMasterData[1.ToString()][1.ToString()].bg_id, CacheManager.QuestMasterData[1.ToString()][1.ToString()].name, userIds, unitIds, userUnitIds, 0, 0, (int)partyData.leaderIndex, helperIds, (int)CacheManager.ZoneMasterData[1.ToString()][1.ToString()].timelimit, GameDataManager.EventType.None, clearGrade, CacheManager.FacilityMasterData[1.ToString()][1.ToString()].name, 0, 0, null, 0, 0, 0, 0, 0, 0, 0);
        }
        // チュートリアルバトル３
        else if (tutorial == 29)
        {
            Singleton<GameDataManager>.Instance.SetQuestData(2, 2, 1, 1, CacheManager.ZoneMasterData[1.ToString()][2.ToString()].bg_id, CacheManager.QuestMasterData[1.ToString()][2.ToString()].name, userIds, unitIds, userUnitIds, 0, 0, (int)partyData.leaderIndex, helperIds, (int)CacheManager.ZoneMasterData[1.ToString()][2.ToString()].timelimit, GameDataManager.EventType.None, clearGrade, CacheManager.FacilityMasterData[1.ToString()][1.ToString()].name, 0, 0, null, 0, 0, 0, 0, 0, 0, 0);
        }
    }
    #endregion

    #region チュートリアル操作部
    public void SetTutorial(int tutorialNum) {
        // Changes only the local step; SaveUserTutorialData is what posts a step to the server.
        tutorial = tutorialNum;
    }

    public void SetTutorialGlobalButton (bool isInteractable) {
        // Enables or disables five global buttons together: stamina, charge, user icon, back and
        // friend. These singletons are expected to exist whenever this runs.
        SingletonMonoBehaviour<HeaderController>.Instance.staminaButton.interactable = isInteractable;
        SingletonMonoBehaviour<HeaderController>.Instance.chargeButton.interactable = isInteractable;
        SingletonMonoBehaviour<HeaderController>.Instance.userIconButton.interactable = isInteractable;
        SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton.interactable = isInteractable;
        SingletonMonoBehaviour<HeaderChatController>.Instance.GetFriendButton().interactable = isInteractable;
    }

    #endregion

    //ストーリースキップ条件
    public bool GetReleaseHard(int areaId) {
        // Area ids that have no parsed entry, including every id before release_hardmode has
        // arrived, count as not released.
        if(isReleaseHardmode.ContainsKey(areaId) == false) {
            return false;
        }
        return isReleaseHardmode[areaId];
    }
   
    public bool GetReleaseHardProduction(int areaId) {
        // Same lookup against the production map. A missing key gives false rather than throwing.
        if (isReleaseHardmodeProduction.ContainsKey(areaId) == false) {
            return false;
        }
        return isReleaseHardmodeProduction[areaId];
    }
}
