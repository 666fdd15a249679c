/*
 * Fetches a user's detail over a Socket.IO connection and shows it in a profile popup. CtrlSocket
 * must supply the socket before any request. A request first checks the chat connection, shows a
 * loading window, and emits "get_user_detail". It then registers a one-shot "receive_user_detail"
 * handler and starts a 10-second timeout. The reply handler and the timeout coroutine meet through
 * TimeoutFlgDic: whichever runs first removes the user's entry, and the other then does nothing
 * for it. MakeUserDetailData turns the reply's nested dictionaries and lists into a
 * UserDetailData, filling only the keys that are present.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using LitJson;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;

public partial class UserDetailController : MonoBehaviourCustom
{
    /// <summary>
    /// Carries the approve and disapprove callbacks that are handed to the profile popup when a
    /// request is made for a guild invite.
    /// </summary>
    public class GuildInviteEvent
    {
        public UnityEngine.Events.UnityAction<UserProfielPopupController> approve;
        public UnityEngine.Events.UnityAction<UserProfielPopupController> disApprove;

        public GuildInviteEvent(UnityEngine.Events.UnityAction<UserProfielPopupController> approve, UnityEngine.Events.UnityAction<UserProfielPopupController> disApprove)
        {
            this.approve = approve;
            this.disApprove = disApprove;
        }
    }
}

public partial class UserDetailController : MonoBehaviourCustom
{
    GuildInviteEvent guildEvent;

    /// <summary>
    /// Passed to the profile popup when no guild event is set; each GetUserDetail or
    /// GetMyUserDetail call replaces it.
    /// </summary>
    string eventId = string.Empty;

    /// <summary>ソケット</summary>
    Socket socket;

    /// <summary>プロフィールタイプ</summary>
    PROFIEL_TYPE type;

    /// <summary>一定時間処理が来なかった場合フラグを立てるDic</summary>
    Dictionary<long, bool> TimeoutFlgDic = new Dictionary<long, bool>();

    /// <summary>
    /// Reset to false at the start of each request; while it is true, OnUserDetail drops the reply
    /// before parsing it or closing the loading window.
    /// </summary>
    bool isPushBackButton;

    /// <summary>
    /// ソケットをセットする
    /// </summary>
    /// <param name="_socket"></param>
    public void CtrlSocket(Socket _socket)
    {
        socket = _socket;
    }
    
    /// <summary>
    /// ユーザーの詳細情報を取得する
    /// </summary>
    /// <param name="id"></param>
    public void GetUserDetail(long id, PROFIEL_TYPE _type, string _eventId = "")
    {
        // The entry is removed and added again so a repeated request for the same id starts with
        // the flag false instead of throwing on a duplicate key.
        if(TimeoutFlgDic.ContainsKey(id))
        {
            TimeoutFlgDic.Remove(id);
        }
        TimeoutFlgDic.Add(id, false);
        // Refuses the request when the isConnecting field is true or IsConnecting() returns false;
        // the popup and PowerConnect only happen when no scene change is in progress.
        if ((Singleton<GameChatManager>.Instance.isConnecting) || !Singleton<GameChatManager>.Instance.IsConnecting())
        {
            if (Singleton<GameSceneManager>.Instance.isChanging == false)
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "ユーザー情報を取得できません。\nチャットの接続状況を確認してからもう一度\nお試しください。", null, true);
                Singleton<GameChatManager>.Instance.PowerConnect();
            }
            return;
        }
        isPushBackButton = false;
        type = _type;
        this.eventId = _eventId;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        socket.Emit("get_user_detail", id); // 処理依頼を送信
        // Once handles a single reply, so each request registers its own handler.
        socket.Once("receive_user_detail", OnUserDetail); // 返り値が帰ってきた時
        // Cleared here so a plain request never reuses a guild event from an earlier call; the
        // guild overload sets it again afterwards.
        guildEvent = null;

        StartCoroutine(CheckTimeout(id));
    }

    /// <summary>
    /// ギルド招待用
    /// </summary>
    /// <param name="id"></param>
    /// <param name="_type"></param>
    /// <param name="guild"></param>
    public void GetUserDetail(long id, PROFIEL_TYPE _type, GuildInviteEvent guild)
    {
        // The guild event is set after the plain request, which clears it, so it applies only to
        // this request.
        GetUserDetail(id, _type, string.Empty);
        if (guild != null)
            this.guildEvent = guild;
    }

    /// <summary>
    /// ユーザーの詳細情報を取得する
    /// </summary>
    /// <param name="id"></param>
    public void GetMyUserDetail(long id, PROFIEL_TYPE _type, string _eventId = "")
    {
        if (TimeoutFlgDic.ContainsKey(id))
        {
            TimeoutFlgDic.Remove(id);
        }
        TimeoutFlgDic.Add(id, false);
        // Unlike GetUserDetail, this only refuses when IsConnecting() returns false, and it shows
        // a different message; the rest of the request is the same.
        if (!Singleton<GameChatManager>.Instance.IsConnecting())
        {
            if (Singleton<GameSceneManager>.Instance.isChanging == false)
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "ユーザー情報を取得できません。\n通信環境が良い場所でもう一度お試しください。", null, true);
                Singleton<GameChatManager>.Instance.PowerConnect();
            }
            return;
        }
        isPushBackButton = false;
        type = _type;
        this.eventId = _eventId;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        socket.Emit("get_user_detail", id); // 処理依頼を送信
        socket.Once("receive_user_detail", OnUserDetail); // 返り値が帰ってきた時
        guildEvent = null;

        StartCoroutine(CheckTimeout(id));
    }

    /// <summary>
    /// After 10 seconds it always closes the loading window; if the id still has an entry, no reply
    /// has claimed it, so a timeout popup is shown, a reconnect is started and the entry is
    /// removed.
    /// </summary>
    IEnumerator CheckTimeout(long id)
    {
        yield return new WaitForSeconds(10.0f);
        if(TimeoutFlgDic.ContainsKey(id))
        {
            TimeoutFlgDic[id] = true;
        }
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        if (TimeoutFlgDic.ContainsKey(id))
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "タイムアウトしました。\n通信環境の良い所でもう一度お試しください。",null, true);
            Singleton<GameChatManager>.Instance.PowerConnect();
            TimeoutFlgDic.Remove(id);
        }
    }

    /// <summary>
    /// Matches the reply by the id inside the parsed data, not by the id that was requested, so a
    /// reply whose id has no entry is dropped.
    /// </summary>
    void OnUserDetail(Socket _socket, Packet packet, params object[] args)
    {
        if (isPushBackButton) return;

        UserDetailData data = MakeUserDetailData(args[0] as List<object>);

        // The loading window is closed before the null and timeout checks, so it closes even when
        // the reply is empty or arrives late.
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        if (data == null)
        {
            return;
        }
        // A reply whose entry is marked true is dropped; a pending entry is removed so the timeout
        // coroutine will find nothing and skip its popup.
        if (TimeoutFlgDic.ContainsKey(data.id))
        {
            if(TimeoutFlgDic[data.id])
            {
                TimeoutFlgDic.Remove(data.id);
                return;
            }
            TimeoutFlgDic.Remove(data.id);
        }
        else
        {
            return;
        }
        // The guild invite callbacks take precedence over eventId when choosing which popup
        // overload to use.
        if (guildEvent != null)
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeUserProfielPopup(data, type, guildEvent);
        else
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeUserProfielPopup(data, type, eventId);

    }

    /// <summary>
    /// Returns null for an empty list and reads only the first element; each field is set only if
    /// its key is present, otherwise it keeps the UserDetailData default.
    /// </summary>
    UserDetailData MakeUserDetailData(List<object> list)
    {
        if (list.Count <= 0)
        {
            return null;
        }
        UserDetailData ret = new UserDetailData();
        Dictionary<string, object> userData = list[0] as Dictionary<string, object>;

        // Values go through ToString before Convert, so a number sent either as a number or as
        // numeric text parses the same.
        if (userData.ContainsKey("id")) { ret.id = Convert.ToInt64(userData["id"].ToString()); }

        if (userData.ContainsKey("name")) { ret.userName = userData["name"].ToString(); }

        if (userData.ContainsKey("comment")) { ret.comment = userData["comment"].ToString(); }

        if (userData.ContainsKey("icon_id")) { ret.iconId = userData["icon_id"].ToString(); }

        if (userData.ContainsKey("multi_rank")) { ret.multiRank = userData["multi_rank"].ToString(); }

        if (userData.ContainsKey("online")) { ret.status = (FRIEND_STATUS)Convert.ToInt32(userData["online"].ToString()); }

        // Any push value other than "0" counts as on, and favorite_unit follows the same rule.
        if (userData.ContainsKey("push")) { ret.isPushOn = userData["push"].ToString() == "0" ? false : true; }

        if (userData.ContainsKey("created_time")) { ret.createTime = userData["created_time"].ToString().FromString(); }

        if (userData.ContainsKey("updated_time")) { ret.updatedTime = userData["updated_time"].ToString().FromString(); }

        if (userData.ContainsKey("favorite_unit")) { ret.isFavorite = userData["favorite_unit"].ToString() == "0" ? false : true; }

        if (userData.ContainsKey("favorite_type")) { ret.favoriteType = Convert.ToInt32(userData["favorite_type"].ToString()); }

        if (userData.ContainsKey("stamina")) { ret.stamina = Convert.ToInt32(userData["stamina"].ToString()); }

        if (userData.ContainsKey("stamina_max")) { ret.maxStamina = Convert.ToInt32(userData["stamina_max"].ToString()); }

        // Unlike push, this flag is true only for the exact text "1".
        if(userData.ContainsKey("guild_join_flag")) { ret.isGuildJoin = userData["guild_join_flag"].ToString() == "1"; }

        if (userData.ContainsKey("leader_unit"))
        {
            Dictionary<string, object> leaderUnit = userData["leader_unit"] as Dictionary<string, object>;

            if (leaderUnit.ContainsKey("unit_id"))
            {
                ret.unit.unitId = Convert.ToInt32(leaderUnit["unit_id"].ToString());
            }
            if (leaderUnit.ContainsKey("level"))
            {
                ret.unit.level = Convert.ToInt32(leaderUnit["level"].ToString());
            }
            if (leaderUnit.ContainsKey("exp"))
            {
                ret.unit.exp = Convert.ToInt32(leaderUnit["exp"].ToString());
            }
            if (leaderUnit.ContainsKey("break_limit"))
            {
                ret.unit.breakLimit = Convert.ToInt32(leaderUnit["break_limit"].ToString());
            }
            if (leaderUnit.ContainsKey("awakening"))
            {
                ret.unit.awake = Convert.ToInt32(leaderUnit["awakening"].ToString());
            }

            if (leaderUnit.ContainsKey("skin_id"))
            {
                ret.unit.skin_id = Convert.ToInt32(leaderUnit["skin_id"].ToString());
            }

            if (leaderUnit.ContainsKey("exp_light_lv"))
            {
                ret.unit.exp_light_lv = Convert.ToInt32(leaderUnit["exp_light_lv"].ToString());
            }

            // Builds keys command01 to command07 and select_command01 to select_command07, e.g. i
            // = 3 gives "command03"; missing keys are skipped, so the lists can be shorter than
            // seven and later entries move to lower indexes.
            for (int i = 1; i <= 7; i++)
            {
                string key = string.Format("command{0:D2}", i);
                if (leaderUnit.ContainsKey(key))
                {
                    ret.unit.commandRanks.Add(leaderUnit[key].ToString());
                }
                key = string.Format("select_command{0:D2}", i);
                if (leaderUnit.ContainsKey(key))
                {
                    ret.unit.commandIndexList.Add(Convert.ToInt32(leaderUnit[key].ToString()));
                }
            }

            if (leaderUnit.ContainsKey("accessory"))
            {
                List<object> accList = leaderUnit["accessory"] as List<object>;

                for (int acc = 0; acc < accList.Count; ++acc)
                {
                    Dictionary<string, object> acc_dic = accList[acc] as Dictionary<string, object>;

                    DetailUnitAccessoryData data = new DetailUnitAccessoryData();
                    // An accessory entry without accessory_id is skipped; rank is optional and
                    // keeps its default when absent.
                    if (acc_dic.ContainsKey("accessory_id"))
                    {
                        data.id = Convert.ToInt32(acc_dic["accessory_id"].ToString());
                    }
                    else
                    {
                        continue;
                    }
                    if (acc_dic.ContainsKey("rank"))
                    {
                        data.rank = Convert.ToInt32(acc_dic["rank"].ToString());
                    }
                    ret.unit.accessorys.Add(data);
                }
            }
            if (leaderUnit.ContainsKey("weapon"))
            {
                Dictionary<string, object> weapon_dic = leaderUnit["weapon"] as Dictionary<string, object>;
                if (weapon_dic.ContainsKey("main_weapon"))
                {
                    List<object> main_list = weapon_dic["main_weapon"] as List<object>;

                    for (int main_index = 0; main_index < main_list.Count; ++main_index)
                    {
                        // Main and sub weapons are parsed the same way, and an entry is added even
                        // when all three keys are missing.
                        DetailUnitWeaponData data = new DetailUnitWeaponData();
                        Dictionary<string, object> main_dic = main_list[main_index] as Dictionary<string, object>;
                        if (main_dic.ContainsKey("weapon_id"))
                        {
                            data.weapon_id = Convert.ToInt32(main_dic["weapon_id"].ToString());
                        }
                        if (main_dic.ContainsKey("level"))
                        {
                            data.level = Convert.ToInt32(main_dic["level"].ToString());
                        }
                        if (main_dic.ContainsKey("awakening"))
                        {
                            data.awakening = Convert.ToInt32(main_dic["awakening"].ToString());
                        }
                        ret.unit.mainWeapons.Add(data);
                    }
                }
                if (weapon_dic.ContainsKey("sub_weapon"))
                {
                    List<object> sub_list = weapon_dic["sub_weapon"] as List<object>;

                    for (int sub_index = 0; sub_index < sub_list.Count; ++sub_index)
                    {
                        DetailUnitWeaponData data = new DetailUnitWeaponData();
                        Dictionary<string, object> sub_dic = sub_list[sub_index] as Dictionary<string, object>;
                        if (sub_dic.ContainsKey("weapon_id"))
                        {
                            data.weapon_id = Convert.ToInt32(sub_dic["weapon_id"].ToString());
                        }
                        if (sub_dic.ContainsKey("level"))
                        {
                            data.level = Convert.ToInt32(sub_dic["level"].ToString());
                        }
                        if (sub_dic.ContainsKey("awakening"))
                        {
                            data.awakening = Convert.ToInt32(sub_dic["awakening"].ToString());
                        }
                        ret.unit.subWeapons.Add(data);
                    }
                }
            }

            if (leaderUnit.ContainsKey("skin"))
            {
                List<object> skins = leaderUnit["skin"] as List<object>;
                // Elements that are not dictionaries are filtered out, and a missing unit_id or
                // skin_id becomes -1; here Convert is applied to the value directly, without
                // ToString.
                ret.unit.skins = skins.Select(x=> x as Dictionary<string,object>).Where(x=> x !=null).Select( x=>
                    new DetailLeaderSkinData(){
                        unit_id = x.ContainsKey("unit_id")
                            ? Convert.ToInt32(x["unit_id"])
                            : -1,
                        skin_id = x.ContainsKey("skin_id")
                            ? Convert.ToInt32(x["skin_id"])
                            : -1
                    }
                )
                .ToList();
            }
        }

        // Each ranking element is stored as its string form, in the order the server sent it.
        if (userData.ContainsKey("ranking"))
        {
            List<object> ranking = userData["ranking"] as List<object>;
            for (int ra = 0; ra < ranking.Count; ++ra)
			{
				ret.history.Add(ranking[ra].ToString());
			}
        }

        return ret;
    }
}
