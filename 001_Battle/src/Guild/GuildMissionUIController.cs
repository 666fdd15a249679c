/*
 * Drives the guild mission panel, which has three parts: a special banner filled from the guild
 * special mission, a list of guild mission rows, and a countdown to the special mission's end.
 * Init passes the special data to the banner, starts SetupCoroutine, which builds the rows through
 * SetReward, and reads the end time. InitList and SetReward both convert the GuildMissionData
 * dictionary through GetMissionInstanceData and order it with SortList. InitList keeps its rows
 * under content in objDic, and SetReward keeps its rows under rewardContent in baseObjDic. Update
 * runs the countdown each frame. When time runs out, it disables every reward button and
 * reconnects so the owning panel can refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
    public class GuildMissionUIController : MonoBehaviourCustom
    {
        //	☆SerializeField GameObject
        [SerializeField]
        private GameObject content;
        /// <summary>
        /// Row prefab for both lists. Its root must carry a GuildMissionUIBase, because
        /// MakeMissionBase and SetReward fetch that component without a null check.
        /// </summary>
        [SerializeField]
        private GameObject missionBasePref;   //	現Bannerサイズ

        //	☆SerializeField Button
        [SerializeField]
        private Button CloseButton;

        //	☆SerializeField Animator
        [SerializeField] private Animator anim;

        //	☆ private List
        List<GameObject> objDic = new List<GameObject>();

        //	☆ private Dictionary
        Dictionary<long, GameObject> baseObjDic = new Dictionary<long, GameObject>();

        //	☆ private bool
        bool isSetUpEnd = false;
        /// <summary>
        /// isSetRewarded turns false when SetReward starts and true after its last row. isSetUpEnd
        /// turns true once SetupCoroutine has finished.
        /// </summary>
        bool isSetRewarded = false;

        //	☆ public
        public Text LimitText;
        /// <summary>
        /// Special mission banner. It must carry a GuildTotalMissionBaseUIController, which
        /// SetSpMissionBase and Update look up.
        /// </summary>
        public GameObject SpMissionBase;
        /// <summary>
        /// Parent for the rows SetReward builds. If it is null, SetReward stops before creating any
        /// row and isSetRewarded stays false.
        /// </summary>
        public GameObject rewardContent;

        /// <summary>
        /// Owning panel, refreshed through UpdateUI after the time-out reconnect. It stays null
        /// until Init runs, and the reconnect callbacks check for that.
        /// </summary>
        GuildMissionUI ctrlGuildMissionUI = null;

        /// <summary>
        /// Reused buffer of converted mission data. Both InitList and SetReward clear and refill it
        /// before sorting.
        /// </summary>
        List<MissionUIData> rewardDataList = new List<MissionUIData>();

        /// <summary>
        /// The banner is filled synchronously, but the row list is built over later frames by
        /// SetupCoroutine, so no rows exist yet when Init returns.
        /// </summary>
        public void Init( GuildMissionUI _ctrlMissionUI )
        {
            ctrlGuildMissionUI = _ctrlMissionUI;
            SetSpMissionBase( GetMissionInstanceData( Singleton<GameDataManager>.Instance.missionData.GuildSpData ) );

            StartCoroutine( SetupCoroutine() );


            SetEndTime();
        }

        /// <summary>
        /// Rebuilds the list under content. It destroys the rows in both collections, then creates
        /// one row per converted and sorted mission through MakeMissionBase, so afterwards only
        /// objDic holds rows.
        /// </summary>
        public void InitList()
        {
            foreach ( var obj in baseObjDic.Values )
            {
                Destroy( obj );
            }
            baseObjDic.Clear();

            ClearObjList();

            rewardDataList.Clear();

            Dictionary<string, MissionData> dailyDic = Singleton<GameDataManager>.Instance.missionData.GuildMissionData;
            foreach ( var dd in dailyDic.Values )
            {
                // Null entries are skipped here. Entries with a negative status become null in
                // GetMissionInstanceData and are dropped later by SortList.
                if ( dd == null ) continue;
                rewardDataList.Add( GetMissionInstanceData( dd ) );
            }

            List<MissionUIData> drawList = SortList( rewardDataList );
            for ( int i = 0 ; i < drawList.Count ; i++ )
            {
                MakeMissionBase( drawList[i] );
            }
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame, so the objects still exist briefly.
        /// Nulling each slot and clearing the list drops the references at once.
        /// </summary>
        void ClearObjList()
        {
            for ( int i = 0 ; i < objDic.Count ; i++ )
            {
                Destroy( objDic[i] );
                objDic[i] = null;
            }

            objDic.Clear();
        }

        /// <summary>
        /// Removes only the rows tracked in baseObjDic; rows in objDic are untouched.
        /// </summary>
        public void DestroyList()
        {
            foreach ( var obj in baseObjDic.Values )
            {
                Destroy( obj );
            }
            baseObjDic.Clear();
        }

        /// <summary>
        /// Gate for Update: while this is false the countdown does nothing.
        /// </summary>
        bool isTimeSetEnd = false;
        /// <summary>
        /// Resetting isOverTime lets the time-out block in Update run again for a new end time.
        /// With no special mission, the limit text is blanked and the countdown stays off.
        /// </summary>
        public void SetEndTime()
        {
            isTimeSetEnd = false;

            if ( Singleton<GameDataManager>.Instance.missionData.GuildSpData != null )
            {
                endTime = DateTimeConvert.FromString( Singleton<GameDataManager>.Instance.missionData.GuildSpData.endTime );
                isTimeSetEnd = true;
                isOverTime = false;
            }
            else
            {
                LimitText.text = string.Empty;
            }
        }

        private void MakeMissionBase( MissionUIData data )
        {
            // Row for the content list. It is named by mission id and tracked in objDic, while
            // SetReward rows are named by count and tracked in baseObjDic.
            GameObject obj = Instantiate( missionBasePref ) as GameObject;
            obj.transform.SetParent( content.transform );
            Singleton<GameUIManager>.Instance.InitRectTransform( obj, Vector3.one );
            obj.name = data.id.ToString();
            GuildMissionUIBase ctrlBase = obj.GetComponent<GuildMissionUIBase>();
            ctrlBase.Setup( this, data );
            objDic.Add( obj );
        }

        /// <summary>
        /// data may be null; the banner then clears its texts.
        /// </summary>
        private void SetSpMissionBase( MissionUIData data )
        {
            GuildTotalMissionBaseUIController ctrlBase = SpMissionBase.GetComponent<GuildTotalMissionBaseUIController>();
            ctrlBase.Setup( this, data );
        }

        private IEnumerator SetupCoroutine()
        {
            // The back button is disabled while rows are built and enabled again only after
            // SetReward finishes, so the panel cannot be left halfway through setup.
            Singleton<BackButtonManager>.Instance.SetEneble( false );
            yield return new WaitForSeconds( 0.2f );

            // Waiting on the nested coroutine holds isSetUpEnd back until every row exists.
            yield return StartCoroutine( SetReward() );
            isSetUpEnd = true;
            Singleton<BackButtonManager>.Instance.SetEneble( true );
        }

        /// <summary>
        /// Refreshes a row's icon by mission id. The dictionary indexer throws KeyNotFoundException
        /// if no row with that id is in baseObjDic.
        /// </summary>
        private void CheckIconImage( MissionUIData data )
        {
            GuildMissionUIBase ctrlBase = baseObjDic[data.id].GetComponent<GuildMissionUIBase>();
            ctrlBase.SetIcon( data );
        }

        /// <summary>
        /// Builds the rewardContent rows over several frames, yielding after rows 0, 5, 10 and so
        /// on. For example, twelve missions give three yields inside the loop plus the final one.
        /// </summary>
        public IEnumerator SetReward()
        {
            isSetRewarded = false;

            foreach ( var obj in baseObjDic.Values )
            {
                Destroy( obj );
            }
            baseObjDic.Clear();

            rewardDataList.Clear();

            Dictionary<string, MissionData> dailyDic = Singleton<GameDataManager>.Instance.missionData.GuildMissionData;
            foreach ( var dd in dailyDic.Values )
            {
                if ( dd == null ) continue;
                rewardDataList.Add( GetMissionInstanceData( dd ) );
            }

            List<MissionUIData> drawList = SortList( rewardDataList );

            List<MissionUIData> allList = drawList;            


            List<MissionUIData> list = allList;
            for ( int i = 0 ; i < list.Count ; i++ )
            {
                // Checked on every pass because the UI can be torn down between yields. Stopping
                // here leaves isSetRewarded false.
                if ( rewardContent == null ) yield break;
                GameObject obj = Instantiate( missionBasePref ) as GameObject;
                // The name is the number of rows already tracked. A mission whose id is already a
                // key is still shown but not added, so the next row reuses the same name, and
                // DestroyList, later rebuilds and the time-out loop don't reach that row.
                obj.name = baseObjDic.Count.ToString();
                obj.transform.SetParent( rewardContent.transform );
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                if ( !baseObjDic.ContainsKey( list[i].id ) ) baseObjDic.Add( list[i].id, obj );
                GuildMissionUIBase ctrlBase = obj.GetComponent<GuildMissionUIBase>();
                ctrlBase.Setup( this, list[i] );

                if ( i % 5 == 0 ) yield return 0;
            }

            yield return 0;

            isSetRewarded = true;
        }

        /// <summary>
        /// Drops nulls and id 0, sorts the rest by id, then by a descending progress score;
        /// OrderByDescending is stable, so equal scores keep id order. The result is then split
        /// into buckets and joined in this order: reward-ready, displayOrder -1, in progress with
        /// displayOrder not 0, in progress with 0, not started with displayOrder not 0, not started
        /// with 0, and already received last.
        /// </summary>
        private List<MissionUIData> SortList( List<MissionUIData> list )
        {
            //  表示IDを0以上と0以下(取得不可の物)に分け、IDでソートする
            List<MissionUIData> firstList = list.Where( x => x != null && x.id != 0 )
                                                .Select( d => ( d ) )
                                                .OrderBy( x => x.id )
                                                .Select( x => x )
                                                .ToList();

            //  達成率でソートする
            List<MissionUIData> secondList = firstList
                                                .Select( d => ( d ) )
                                                .OrderByDescending( x =>
                                                {
                                                    // Score examples: num "3" with maxNum "10" gives
                                                    // 0.3, and num "10" with maxNum "10" gives 1 and
                                                    // sorts first. Missions with no target, or with
                                                    // achievement type 43, 44 or 35, score by their raw
                                                    // count, so a count of 25 outranks any ratio.
                                                    // Received missions score -1 and sink to the bottom.
                                                    if ( string.IsNullOrEmpty( x.maxNum ) || x.maxNum == "0" || x.AchievementType == 43 || x.AchievementType == 44 || x.AchievementType == 35 )
                                                    {
                                                        return Convert.ToSingle( x.num );
                                                    }
                                                    else if ( x.status == (int)QUEST_STATE.CLEAR )
                                                    {
                                                        return -1f;
                                                    }
                                                    else if ( x.maxNum != "0" )
                                                    {
                                                        return Convert.ToSingle( x.num ) / Convert.ToSingle( x.maxNum );
                                                    }
                                                    else
                                                    {
                                                        return 1f;
                                                    }
                                                } )
                                                .Select( x => x )
                                                .ToList();

            List<MissionUIData> completeList = new List<MissionUIData>();
            List<MissionUIData> silverList = new List<MissionUIData>();
            List<MissionUIData> goldList = new List<MissionUIData>();
            List<MissionUIData> defaultList = new List<MissionUIData>();
            List<MissionUIData> addList = new List<MissionUIData>();
            foreach ( MissionUIData data in secondList )
            {
                //  受け取り済み
                if ( data.status == (int)QUEST_STATE.CLEAR )
                {
                    completeList.Add( data );
                    continue;
                }

                //  追加
                if ( data.status == (int)QUEST_STATE.REWARD )
                {
                    addList.Add( data );
                    continue;
                }

                if ( data.displayOrder == -1 )
                {
                    silverList.Add( data );
                    continue;
                }

                // A count of zero means not started, except for achievement type NO32, which goes
                // to the in-progress bucket even at zero.
                if ( string.IsNullOrEmpty( data.num ) || data.num == "0" )
                {
                    if ( data.AchievementType != (int)MISSION_ACHIEVEMENT_TYPE.MISSION_ACHIEVEMENT_NO32 )
                    {
                        defaultList.Add( data );
                        continue;
                    }
                }

                goldList.Add( data );
            }


            List<MissionUIData> earthList = new List<MissionUIData>();
            List<MissionUIData> moonList = new List<MissionUIData>();
            foreach ( MissionUIData data in goldList )
            {
                // Within each bucket, displayOrder 0 is placed after the nonzero values.
                if ( data.displayOrder == 0 )
                {
                    earthList.Add( data );
                }
                else
                {
                    moonList.Add( data );
                }
            }

            List<MissionUIData> restEarthList = new List<MissionUIData>();
            List<MissionUIData> restMoonList = new List<MissionUIData>();
            foreach ( MissionUIData data in defaultList )
            {
                if ( data.displayOrder == 0 )
                {
                    restEarthList.Add( data );
                }
                else
                {
                    restMoonList.Add( data );
                }
            }

            List<MissionUIData> resultList = new List<MissionUIData>();
            for ( int i = 0 ; i < addList.Count ; i++ )
            {
                resultList.Add( addList[i] );
            }

            for ( int i = 0 ; i < silverList.Count ; i++ )
            {
                resultList.Add( silverList[i] );
            }

            for ( int i = 0 ; i < moonList.Count ; i++ )
            {
                resultList.Add( moonList[i] );
            }

            for ( int i = 0 ; i < earthList.Count ; i++ )
            {
                resultList.Add( earthList[i] );
            }

            for ( int i = 0 ; i < restMoonList.Count ; i++ )
            {
                resultList.Add( restMoonList[i] );
            }

            for ( int i = 0 ; i < restEarthList.Count ; i++ )
            {
                resultList.Add( restEarthList[i] );
            }

            for ( int i = 0 ; i < completeList.Count ; i++ )
            {
                resultList.Add( completeList[i] );
            }

            return resultList;
        }

        /// <summary>
        /// This returns null for missing data or a negative status. InitList and SetReward pass
        /// the null to SortList, which drops it. Init passes it to the special banner, which falls
        /// back to NullSetup.
        /// </summary>
        MissionUIData GetMissionInstanceData( MissionData data )
        {
            if ( data == null ) return null;
            if ( data.status < 0 ) return null;

            // num and maxNum are kept as text. SortList compares them to "0" and parses them back
            // with Convert.ToSingle.
            MissionUIData missionData = new MissionUIData()
            {
                id = data.id,
                MissionType = data.type,
                missionName = data.missionName,
                missionDescription = data.missionComment,
                dairyRate = data.dairyRate,
                status = data.status,
                AchievementType = data.AchievementType,
                num = data.num.ToString(),
                maxNum = data.maxNum.ToString()
            };
            return missionData;
        }

        /// <summary>
        /// Parsed in SetEndTime; it only matters while isTimeSetEnd is true.
        /// </summary>
        DateTime endTime;

        /// <summary>
        /// Set once the countdown reaches zero, so the disable-and-reconnect block runs a single
        /// time per end time.
        /// </summary>
        bool isOverTime = false;
        int balloonNum = 0;

        void Update()
        {
            if ( !isTimeSetEnd )
            {
                return;
            }

            if ( isOverTime )
            {
                return;
            }

            // Only the largest nonzero unit is shown. For example, 1 day 5 hours shows the day
            // count 1, 0 days 3 hours 20 minutes shows the hour count 3, and 45 seconds shows
            // seconds. After the end time all TimeSpan parts are zero or negative, so every branch
            // fails and the else runs.
            TimeSpan dif = endTime.Subtract( Singleton<GameDataManager>.Instance.GetCurrentDateTime() );

            string limitText = string.Empty;
            if ( dif.Days > 0 )
            {
                limitText = "あと" + dif.Days + "日";
            }
            else if ( dif.Hours > 0 )
            {
                limitText = "あと" + dif.Hours + "時間";
            }
            else if ( dif.Minutes > 0 )
            {
                limitText = "あと" + dif.Minutes + "分";
            }
            else if ( dif.Seconds > 0 )
            {
                limitText = "あと" + dif.Seconds + "秒";
            }
            else
            {
                limitText = "あと0秒";


                // Time is up, so the banner and every row in both collections have their reward
                // buttons disabled before the refresh.
                GuildTotalMissionBaseUIController ctrlTotalbase = SpMissionBase.GetComponent<GuildTotalMissionBaseUIController>();

                if ( ctrlTotalbase != null )
                {
                    ctrlTotalbase.getRewardButton.interactable = false;
                }

                foreach ( var item in baseObjDic )
                {
                    GuildMissionUIBase ctrlBase = item.Value.GetComponent<GuildMissionUIBase>();
                    if ( ctrlBase != null )
                    {
                        ctrlBase.getRewardButton.Interactible = false;
                    }
                }

                int nowMissionNum = objDic.Count;
                for ( int i = 0 ; i < nowMissionNum ; i++ )
                {
                    GuildMissionUIBase ctrlBase = objDic[i].GetComponent<GuildMissionUIBase>();
                    if ( ctrlBase != null )
                    {
                        ctrlBase.getRewardButton.Interactible = false;
                    }
                }

                // The reconnect goes through the manager of the current scene. Only the Mypage
                // call passes the extra false argument, and both callbacks refresh the owning
                // panel.
                if ( SCENE_NAME.Mypage == Singleton<GameSceneManager>.Instance.nowSceneName )
                {
                    MypageManager ctrlManager = MypageObject.Instance.gameObject.GetComponent<MypageManager>();
                    ctrlManager.StartConnect( () =>
                    {
                        if ( ctrlGuildMissionUI != null )
                        {
                            ctrlGuildMissionUI.UpdateUI();
                        }
                    }, false );
                }
                else
                {
                    GuildManager ctrlManager = GuildObjects.Instance.gameObject.GetComponent<GuildManager>();
                    ctrlManager.StartConnect( () =>
                    {
                        if ( ctrlGuildMissionUI != null )
                        {
                            ctrlGuildMissionUI.UpdateUI();
                        }
                    } );
                }
                // Set after the connection starts, so later frames return early and only one
                // request is made.
                isOverTime = true;
            }

            LimitText.text = limitText;
        }
    }
}
