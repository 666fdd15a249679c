/*
 * Fills one mission banner, used here for the guild special mission, and handles claiming its
 * reward. Setup shows the reward count, progress and icon. It first puts the reward button into
 * its disabled animation state, then enables it only when the mission status is REWARD. A click
 * runs GetReward, which sends the claim through GetRewardConnect and, on success, opens the
 * receive popup through MakeReceiveMissionReward. The three GetMissionAsset methods read the
 * reward's type, count and id from the data store that matches the mission type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Guild
{
public class GuildTotalMissionBaseUIController : MonoBehaviourCustom
{
    public Text titleText;
    public Text valueText;
    public Slider valueSlider;
    public Button getRewardButton;
    public Animator rewardButtonAnim;
    public GameObject BlackRewardButton;
    public Text itemName;
    public Text numText;
    public GameObject iconImage;
    public GameObject ComplateObj;

    /// <summary>
    /// Passed on to the receive popup. Only the three-argument Setup sets it.
    /// </summary>
    private GuildMissionUIController ctrlMissionUI;

    public void Init( MissionUIData data )
    {
        
    }

    /// <summary>
    /// Caps the displayed count: 99999 shows as is, and 100000 or more shows as 99999+.
    /// </summary>
    string GetNumString( int num )
    {
        if ( num >= 100000 ) return "99999+";
        return num.ToString();
    }

    /// <summary>
    /// The button is reset to disabled before SetupRewardButton runs. This way a banner reused for
    /// a mission that is no longer claimable does not keep an active button.
    /// </summary>
    public void Setup( GuildMissionUIController ctrlUI, MissionUIData data, bool isNew = false )
    {
        if ( data == null )
        {
            NullSetup();
            return;
        }

        int num = GetMissionAssetNum( data );
        // OFFER_GP rewards hide the count.
        if ( GetMissionAssetType( data ) != (int)ASSET_TYPE.OFFER_GP )
        {
            numText.gameObject.SetActive( true );
            numText.text = GetNumString( num ).ToString();
        }
        else
        {
            numText.gameObject.SetActive( false );
        }

        //	報酬ボタンをアニメーションで非活性に変更
        rewardButtonAnim.SetTrigger( "Disabled" );
        rewardButtonAnim.Play( "Disabled" );
        getRewardButton.interactable = false;

        ctrlMissionUI = ctrlUI;

        //  数値を代入します
        SetupValue( data );

        //	アイコンを設定
        SetIcon( data );

        ComplateObj.SetActive( false );

        SetupRewardButton( data );
    }

    /// <summary>
    /// Works like the other overload but leaves ctrlMissionUI unchanged. The popup then receives
    /// the earlier value, or null if none was set.
    /// </summary>
    public void Setup( MissionUIData data, bool isNew = false )
    {
        if ( data == null )
        {
            NullSetup();
            return;
        }

        int num = GetMissionAssetNum( data );
        if ( GetMissionAssetType( data ) != (int)ASSET_TYPE.OFFER_GP )
        {
            numText.gameObject.SetActive( true );
            numText.text = GetNumString( num ).ToString();
        }
        else
        {
            numText.gameObject.SetActive( false );
        }

        //	報酬ボタンをアニメーションで非活性に変更
        rewardButtonAnim.SetTrigger( "Disabled" );
        rewardButtonAnim.Play( "Disabled" );
        getRewardButton.interactable = false;

        //  数値を代入します
        SetupValue( data );

        //	アイコンを設定
        SetIcon( data );

        ComplateObj.SetActive( false );

        SetupRewardButton( data );
    }

    /// <summary>
    /// Clears the texts only. The icon, the button and the completion marker keep their previous
    /// state.
    /// </summary>
    private void NullSetup()
    {
        titleText.text = string.Empty;
        itemName.text = string.Empty;
        numText.text = "0";
        valueText.text = "0%";
        valueSlider.value = 0f;
    }

    public void SetIcon( MissionUIData data )
    {
        // Skipped when the banner is inactive in the hierarchy, so no icon is loaded then.
        if ( !gameObject.activeInHierarchy ) return;

        // The old texture is cleared first, so the previous icon does not show while the new one
        // downloads.
        iconImage.GetComponent<RawImage>().texture = null;
        AssetIconLoader loader = iconImage.GetComponent<AssetIconLoader>();
        loader.DownLoadRawImage( iconImage.GetComponent<RawImage>(), GetMissionAssetType( data ), GetMissionAssetID( data ) );
    }

    private void SetupValue( MissionUIData data )
    {
        titleText.text = data.missionName;
        itemName.text = AssetString.GetAssetName( (ASSET_TYPE)GetMissionAssetType( data ), GetMissionAssetID( data ) );

        // Progress is shown only when a target exists and the achievement type is not 43, 44, 35
        // or 32.
        if ( !string.IsNullOrEmpty( data.maxNum ) && data.AchievementType != (int)MISSION_ACHIEVEMENT_TYPE.MISSION_ACHIEVEMENT_NO43 && data.AchievementType != (int)MISSION_ACHIEVEMENT_TYPE.MISSION_ACHIEVEMENT_NO44 && data.AchievementType != (int)MISSION_ACHIEVEMENT_TYPE.MISSION_ACHIEVEMENT_NO35 && data.AchievementType != (int)MISSION_ACHIEVEMENT_TYPE.MISSION_ACHIEVEMENT_NO32 )
        {
            valueText.gameObject.SetActive( true );
            valueSlider.gameObject.SetActive( true );
            if ( data.maxNum.ToInt32() != 0 )
            {
                // Example: num 3 and maxNum 8 give 0.375, which shows as 38% (37.5 rounded) with
                // the slider at 0.375. A zero target shows 0% instead of dividing.
                float value = (float)data.num.ToInt32() / (float)data.maxNum.ToInt32();
                valueText.text = Mathf.RoundToInt( value * 100 ).ToString() + "%";
                valueSlider.value = value;
            }
            else
            {
                valueText.text = "0%";
                valueSlider.value = 0f;
            }
        }
        else
        {
            valueText.gameObject.SetActive( false );
            valueSlider.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// NONE keeps the button disabled, REWARD enables it, and CLEAR shows the completion marker.
    /// Any other status leaves the disabled state set in Setup.
    /// </summary>
    private void SetupRewardButton( MissionUIData data )
    {
        if ( data.status == (int)QUEST_STATE.NONE )
        {
            getRewardButton.interactable = false;
        }
        else if ( data.status == (int)QUEST_STATE.REWARD )
        {
            RewardButton( getRewardButton, data );
        }
        else if ( data.status == (int)QUEST_STATE.CLEAR )
        {
            ComplateObj.SetActive( true );
        }
    }
    
    /// <summary>
    /// Click subscription for the current mission; each RewardButton call replaces it.
    /// </summary>
    IDisposable rewardDis;

    private void RewardButton( UnityEngine.UI.Button button, MissionUIData data )
    {
        // Disposing the previous subscription stops a reused banner from also firing GetReward for
        // an older mission.
        if ( rewardDis != null ) rewardDis.Dispose();
        rewardDis = null;

        if ( button == null )
        {
            return;
        }
        //	報酬ボタンをアニメーションで活性に変更
        rewardButtonAnim.SetTrigger( "Normal" );
        rewardButtonAnim.Play( "Normal" );
        getRewardButton.interactable = true;

        //	ボタンをアクティブに変更
        button.gameObject.SetActive( true );

        // First().Repeat() subscribes again after every accepted click, so each click that passes
        // IsButtonPushOk triggers at most one GetReward. AddTo(this) disposes the subscription
        // when this object is destroyed.
        rewardDis = button.onClick.AsObservable()
            .Where( _ => Singleton<GameUIManager>.Instance.IsButtonPushOk() ).First().Repeat()
            .Subscribe( _ =>
            {
                //  受け取れない場合処理を行わない
                if ( !getRewardButton.interactable ) return;

                GetReward( data );

            } ).AddTo( this );

    }
    
    /// <summary>
    /// The loading window opened here is closed by the callback on success, or by GetRewardConnect
    /// itself on error.
    /// </summary>
    private void GetReward( MissionUIData data )
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Connect );

        //	報酬を受け取る
        StartCoroutine(
            GetRewardConnect( data.id, data.MissionType,
            ( int bonusFlg, bool isOver, string message ) =>
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                string receiveString = data.missionName + "の達成報酬\n";
                receiveString += message;

                MakeReceiveMissionReward( (MISSION_TYPE)data.MissionType, receiveString, ctrlMissionUI, data );

            } ) );
    }
    

    public void MakeReceiveMissionReward( MISSION_TYPE type, string receiveText, GuildMissionUIController ctrlMissionUI, MissionUIData data )
    {
        // Uses the guild scene's popup prefab, or the Mypage one when the guild prefab is null.
        // The popup is placed last under the canvas so it draws above the other UI.
        GameObject obj = Instantiate( ( GuildObjects.Instance.MissionReceivePopup == null ) ? MypageObject.Instance.MissionReceivePopup : GuildObjects.Instance.MissionReceivePopup) as GameObject;
        obj.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
        Singleton<GameUIManager>.Instance.InitRectTransform( obj, Vector3.one );
        obj.transform.SetAsLastSibling();
        GuildMissionGetPopupController ctrlMissionGet = obj.GetComponent<GuildMissionGetPopupController>();
        ctrlMissionGet.InitGuild( ctrlMissionUI, data, receiveText );
    }

    /// <summary>
    /// Sends the claim and passes rate_flag, over_flag and receive_message to endAction. The back
    /// button stays disabled for the whole request and is enabled again after endAction returns.
    /// </summary>
    public IEnumerator GetRewardConnect( long id, int type, Action<int, bool, string> endAction )
    {
        Singleton<BackButtonManager>.Instance.SetEneble( false );

        // REWARD missions notify AchievementManager before the request is sent, even if the
        // request later fails.
        if ( type == (int)MISSION_TYPE.REWARD )
        {
            AchievementManager.GetAchievement( (int)id );
        }

        // The server expects a different mtype: DAILY_SP is sent as DAILY, WEEKLY_SP as WEEKLY,
        // and both guild types as WEEKLY_SP.
        if ( type == (int)MISSION_TYPE.DAILY_SP )
        {
            type = (int)MISSION_TYPE.DAILY;
        }
        else if ( type == (int)MISSION_TYPE.WEEKLY_SP )
        {
            type = (int)MISSION_TYPE.WEEKLY;
        }
        else if ( type == (int)MISSION_TYPE.GUILD || type == (int)MISSION_TYPE.GUILD_SP )
        {
            type = (int)MISSION_TYPE.WEEKLY_SP;
        }

        //	サーバーへ送る際にmtypeを調整する
        Dictionary<string, string> queryParams = new Dictionary<string, string>();
        queryParams.Add( "mtype", type.ToString() );
        queryParams.Add( "mid", id.ToString() );

        using ( var data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/mission/receive", queryParams ) )
        {
            // Polled once per frame. The using block disposes the download once the response has
            // been handled.
            while ( !data.IsDone )
            {
                yield return 0;
            }

            // If there is an error, endAction never runs. The loading window is then closed and the
            // back button is enabled again.
            if ( data.Error == null )
            {
                Singleton<BackButtonManager>.Instance.SetEneble( false );

                int rateFlg = 0;
                // rate_flag and receive_message are optional and default to 0 and an empty string.
                // over_flag is read without a check and counts as true for any value other than
                // "0".
                if ( data.JsonData["data"].KeyExists( "rate_flag" ) )
                {
                    rateFlg = data.JsonData["data"]["rate_flag"].ToInt32();
                }

                bool isOver = data.JsonData["data"]["over_flag"].ToString() == "0" ? false : true;

                string message = string.Empty;
                if ( data.JsonData["data"].KeyExists( "receive_message" ) )
                {
                    message = data.JsonData["data"]["receive_message"].ToString();
                }

                endAction( rateFlg, isOver, message );

                Singleton<BackButtonManager>.Instance.SetEneble( true );
            }
            else
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                Singleton<BackButtonManager>.Instance.SetEneble( true );
            }
        }
    }

    /// <summary>
    /// Returns the label for a mission type. Guild types use the name from the server config, and
    /// types not listed give an empty string.
    /// </summary>
    public string GetMissionType( MISSION_TYPE type )
    {
        string typeText = string.Empty;

        switch ( type )
        {
            case MISSION_TYPE.DAILY:
            case MISSION_TYPE.DAILY_SP:
                typeText = "デイリー";
                break;

            case MISSION_TYPE.WEEKLY:
            case MISSION_TYPE.WEEKLY_SP:
                typeText = "ウィークリー";
                break;

            case MISSION_TYPE.REWARD:
                typeText = "リワード";
                break;

            case MISSION_TYPE.GUILD:
            case MISSION_TYPE.GUILD_SP:
                typeText = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name;
                break;
        }

        return typeText;
    }

    /// <summary>
    /// List types index their dictionary by the id as text, which throws KeyNotFoundException for
    /// an unknown id. Special types read their single record, and an unknown type returns 0. All
    /// three GetMissionAsset methods share these branches and must be kept aligned when a type is
    /// added.
    /// </summary>
    public int GetMissionAssetType( MissionUIData data )
    {
        //	デイリーの場合
        if ( data.MissionType == (int)MISSION_TYPE.DAILY )
        {
            return Singleton<GameDataManager>.Instance.missionData.DailyData[data.id.ToString()].assetType;
        }

        //	ウィークリーの場合
        else if ( data.MissionType == (int)MISSION_TYPE.WEEKLY )
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklyData[data.id.ToString()].assetType;
        }

        //	リワードの場合
        else if ( data.MissionType == (int)MISSION_TYPE.REWARD )
        {
            return CacheManager.MissionMasterData[data.id.ToString()].asset_type;
        }
        //	特別デイリーの場合
        else if ( data.MissionType == (int)MISSION_TYPE.DAILY_SP )
        {
            return Singleton<GameDataManager>.Instance.missionData.DailySpData.assetType;
        }
        //	特別ウィークリーの場合
        else if ( data.MissionType == (int)MISSION_TYPE.WEEKLY_SP )
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklySpData.assetType;
        }
        else if ( data.MissionType == (int)MISSION_TYPE.GUILD )
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildMissionData[data.id.ToString()].assetType;
        }
        else if ( data.MissionType == (int)MISSION_TYPE.GUILD_SP )
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildSpData.assetType;
        }
        return 0;
    }

    /// <summary>
    /// Same branches as GetMissionAssetType, returning the reward count that Setup shows.
    /// </summary>
    public int GetMissionAssetNum( MissionUIData data )
    {
        //	デイリーの場合
        if ( data.MissionType == (int)MISSION_TYPE.DAILY )
        {
            return Singleton<GameDataManager>.Instance.missionData.DailyData[data.id.ToString()].assetCount;
        }

        //	ウィークリーの場合
        else if ( data.MissionType == (int)MISSION_TYPE.WEEKLY )
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklyData[data.id.ToString()].assetCount;
        }

        //	リワードの場合
        else if ( data.MissionType == (int)MISSION_TYPE.REWARD )
        {
            return CacheManager.MissionMasterData[data.id.ToString()].asset_value;
        }
        //	特別デイリーの場合
        else if ( data.MissionType == (int)MISSION_TYPE.DAILY_SP )
        {
            return Singleton<GameDataManager>.Instance.missionData.DailySpData.assetCount;
        }
        //	特別ウィークリーの場合
        else if ( data.MissionType == (int)MISSION_TYPE.WEEKLY_SP )
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklySpData.assetCount;
        }
        else if ( data.MissionType == (int)MISSION_TYPE.GUILD )
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildMissionData[data.id.ToString()].assetCount;
        }
        else if ( data.MissionType == (int)MISSION_TYPE.GUILD_SP )
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildSpData.assetCount;
        }
        return 0;
    }

    /// <summary>
    /// Same branches again, returning the reward asset id used for the icon and the item name.
    /// </summary>
    public int GetMissionAssetID( MissionUIData data )
    {
        //	デイリーの場合
        if ( data.MissionType == (int)MISSION_TYPE.DAILY )
        {
            return Singleton<GameDataManager>.Instance.missionData.DailyData[data.id.ToString()].assetId;
        }

        //	ウィークリーの場合
        else if ( data.MissionType == (int)MISSION_TYPE.WEEKLY )
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklyData[data.id.ToString()].assetId;
        }

        //	リワードの場合
        else if ( data.MissionType == (int)MISSION_TYPE.REWARD )
        {
            return CacheManager.MissionMasterData[data.id.ToString()].asset_id;
        }
        //	特別デイリーの場合
        else if ( data.MissionType == (int)MISSION_TYPE.DAILY_SP )
        {
            return Singleton<GameDataManager>.Instance.missionData.DailySpData.assetId;
        }
        //	特別ウィークリーの場合
        else if ( data.MissionType == (int)MISSION_TYPE.WEEKLY_SP )
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklySpData.assetId;
        }

        else if ( data.MissionType == (int)MISSION_TYPE.GUILD )
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildMissionData[data.id.ToString()].assetId;
        }
        else if ( data.MissionType == (int)MISSION_TYPE.GUILD_SP )
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildSpData.assetId;
        }
        return 0;
    }
}
}
