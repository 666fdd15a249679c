/*
 * Fills one ranking row that shows a multiplayer room. After the base class runs, Observe reads a
 * Data that holds one RoomUser per member slot. It writes each member's name and colour into
 * UserNameTexts and starts a job-icon load for each slot. Both scrolling texts are initialised in
 * Start and refreshed at the end of Observe. Each RoomUser is built from a MultiJoinUser, whose
 * derived user type decides the name that is shown.
 */
using LitJson;
using RankingDatabase;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランキングユーザーをまとめたビュー
/// </summary>
public class MultiRankingUserView : BaseRankingView
{
    public TextHorizonalScroll TextScroll;
    public TextHorizonalScroll RoomNameScroll;
    public List<Text> UserNameTexts;
    public List<CommonAssetLoader> JobIconLoaders;    
    public List<RawImage> JobIcons;


    public class Data : BaseData
    {
        public List<RoomUser> roomUsers;
    }

    public class RoomUser
    {
        public int userId;    
        public string userName;
        public int userIconId;
        public int unitId;
        public UserType userType;

        public RoomUser()
        {
        }
        /// <summary>
        /// Slots whose type is not User get a fixed label instead of the server name: one label for
        /// None, another for any other non-User type.
        /// </summary>
        public RoomUser(MultiJoinUser user)
        {
            userId = user.user_id;
            userName = user.user_name;
            userIconId = user.user_icon_id;
            unitId = user.unit_id;
            userType = user.user_type;
            if(userType != UserType.User)
            {
                userName = (userType==UserType.None) ? "(なし)": "(NPC)";
            }
        }
    }

    private void Start()
    {
        TextScroll.Init();
        if (RoomNameScroll != null)
        {
            RoomNameScroll.Init();
        }
    }

    public override void Observe()
    {
        base.Observe();
        var _data = data as MultiRankingUserView.Data;
        // Nothing is redrawn when data is of another type or marks an empty record, so texts and
        // icons from an earlier Observe stay as they were.
        if (_data == null)
        {
            return;
        }
        if (_data.isEmptyRecord == true)
            return;
        setUserNames(_data);
        setJobIcons(_data);
        TextScroll.Observe();
        if(RoomNameScroll != null)
        {
            RoomNameScroll.Observe();
        }
    }

    private void setUserNames(MultiRankingUserView.Data _data)
    {
        for (int i = 0; i < _data.roomUsers.Count; ++i)
        {
            // Room users beyond the available Text slots are skipped rather than indexed out of
            // range.
            if (UserNameTexts.Count <= i) continue;

            UserNameTexts[i].text = _data.roomUsers[i].userName;
            // Only non-User slots take the per-index colour from GetColor; real users are always
            // white.
            if (_data.roomUsers[i].userType != UserType.User)
                UserNameTexts[i].color = GetColor(i);
            else
                UserNameTexts[i].color = Color.white;
        }
    }

    /// <summary>
    /// Indices 0 to 3 each return their own fixed colour; any other index falls back to white.
    /// </summary>
    public Color GetColor(int index)
    {
        switch (index)
        {
            case 0:
                return new Color(1, 0.145f, 0.145f);
            case 1:
                return new Color(0.156f, 0.7f, 1);
            case 2:
                return new Color(0.113f, 0.8f, 0);
            case 3:
                return new Color(1, 1, 0);
            default:
                return Color.white;
        }
    }

    private void setJobIcons(MultiRankingUserView.Data _data)
    {
        for (int i = 0; i < _data.roomUsers.Count; ++i)
        {
            if (JobIconLoaders.Count <= i) continue;
            if (JobIcons.Count <= i) continue;

            // The icon is hidden for a unit id of 0 or below, and no load is started for that
            // slot.
            JobIcons[i].enabled = _data.roomUsers[i].unitId > 0;
            if (_data.roomUsers[i].unitId <= 0) continue;

            int jobId = CacheManager.UnitMasterData[_data.roomUsers[i].unitId.ToString()].job_id;
            // The job id is zero-padded to four digits, so job 7 gives
            // Image/icon/job_mini/jo0007_mini_tex.
            string path = string.Format("Image/icon/job_mini/jo{0:D4}_mini_tex", jobId);
            StartCoroutine(JobIconLoaders[i].LoadImage(path, JobIcons[i]));
        }
    }
}
