/*
 * Owns the single socket.io SocketManager and socket for chat, finds the chat controllers on
 * ChatObj and hands each new socket to them. Start waits for the game to start and for a user id,
 * checks the server chat flag, then connects. Connect goes through ConnectCoroutine to
 * PowerConnectCoroutine, which builds the manager once, gets the namespaced socket, binds the
 * handlers and opens it. The library's own reconnection is turned off, so Update reconnects when
 * the network comes back and OnApplicationPause closes on pause and reconnects on resume.
 * OnDestroy marks the user offline and closes the manager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;

using UniRx;
using GuildChat;

public class GameChatManager : Singleton<GameChatManager> {

    #region InstaceValue
    public FriendController ctrlFriend { get; private set; }
    public GroupController ctrlGroup { get; private set; }
    public GuildApiController ctrlGuild { get; private set; }
    public LogfeedController ctrlLogfeed { get; private set; }
    public ChatPhotonContorller ctrlChatPhoton { get; private set; }
    public UserDetailController ctrlUserDetail { get; private set; }
    public GroupInfoController ctrlGroupInfo { get; private set; }
    #endregion

    public bool IsBattleJoinFromChat;
    SocketManager Manager;
    Socket socket;

    [SerializeField]
    private GameObject ChatObj;

    #region ChatReceiveValue
    public CHAT_TYPE chatType;
    public bool isChatPopupOpen;
    #endregion

    #region WatchValue
    /// <summary>
    /// Set while PowerConnectCoroutine runs; Update does not start a reconnect while it is true.
    /// </summary>
    public bool isConnecting;
    bool isSettingEnd;
    /// <summary>
    /// Gates Update until Start has finished its first connect.
    /// </summary>
    bool isStarted;
    Config config;
    /// <summary>
    /// Set by OnDisconnect, after which Close skips Manager.Close; nothing in this class sets it
    /// back to false.
    /// </summary>
    public bool isDisconnect;
    private bool isBack;
    /// <summary>
    /// Starts as a reachable value, so the first frames cannot look like a return from
    /// NotReachable.
    /// </summary>
    private NetworkReachability networkStatus = NetworkReachability.ReachableViaLocalAreaNetwork;
    #endregion

    #region MonoBehavior
    /// <summary>
    /// Controllers are looked up first, so they exist even when chat turns out to be disabled; a
    /// null config skips the flag check and still connects.
    /// </summary>
    IEnumerator Start()
    {
        config = Config.Instance;
        isStarted = false;

        SetController();

        while (!GameManager.Instance.IsStarted)
        {
            yield return 0;
        }

        while (GameDataManager.Instance.userData.Id == 0)
        {
            yield return 0;
        }

        if (config != null)
        {
            if (!config.serverConfig.chatFlg)
            {
                yield break;
            }
        }


        UpdateMyData();
        Connect();
        isStarted = true;
    }

    private void Update()
    {
        if (!isStarted)
        {
            return;
        }

        // Skips all work when the config, the server config or the chat flag is missing or off.
        if (config == null || (config != null && config.serverConfig == null) || (config != null && config.serverConfig != null && !config.serverConfig.chatFlg))
        {
            return;
        }

        // Returns before networkStatus is recorded, so reachability changes are not tracked during
        // battle.
        if (GameSceneManager.Instance.nowSceneName == SCENE_NAME.Battle)
        {
            return;
        }

        // Reconnects only on a change from NotReachable last frame to reachable now; for example,
        // NotReachable followed by Wi-Fi with Manager Closed calls Connect, while Open, Opening or
        // Initial states are left alone.
        if (!isConnecting && this.networkStatus == NetworkReachability.NotReachable && Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Manager == null || (Manager != null && Manager.State != SocketManager.States.Open && Manager.State != SocketManager.States.Opening && Manager.State != SocketManager.States.Initial))
            {
                Connect();
            }
        }

        this.networkStatus = Application.internetReachability;
    }
    #endregion

    /// <summary>
    /// Copies the current user into the shared MyData and marks it offline locally, so a later
    /// SetUserStatus with any other status gets emitted.
    /// </summary>
    public void UpdateMyData()
    {
        FriendData myData = ChatDataBase.Instance.MyData;
        myData.id = GameDataManager.Instance.userData.Id;
        myData.userName = GameDataManager.Instance.userData.UserName;
        myData.comment = GameDataManager.Instance.userData.Comment;
        myData.iconId = GameDataManager.Instance.userData.IconId.ToString();
        myData.multiRank = GameDataManager.Instance.userData.MultiRankId.ToString();
        myData.status = FRIEND_STATUS.OffLine;
    }
    #region ConnectSocket
    public void Connect()
    {
        // Returns unless Tutorial equals 99.
        if (GameDataManager.Instance.userData.Tutorial != 99) {
            return;
        }
        if (!isSettingEnd)
        {
            SetController();
        }

        // Restarts by name, so two connect attempts never run side by side; the string form is
        // what lets StopCoroutine find it.
        StopCoroutine("ConnectCoroutine");
        StartCoroutine("ConnectCoroutine");
    }

    /// <summary>
    /// Reloads stored message timestamps and runs PowerConnectCoroutine directly, without the
    /// manager-state check that Connect makes.
    /// </summary>
    public void PowerConnect()
    {
        if (GameDataManager.Instance.userData.Tutorial != 99)
        {
            return;
        }
        if (GameSceneManager.Instance.nowSceneName == SCENE_NAME.Battle)
        {
            return;
        }

        ChatDataBase.Instance.LoadFriendMessageTsData();
        ChatDataBase.Instance.LoadGroupMessageTsData();

        if (!isSettingEnd)
        {
            SetController();
        }

        StopCoroutine("PowerConnectCoroutine");
        StartCoroutine("PowerConnectCoroutine");
    }

    private IEnumerator ConnectCoroutine()
    {
        if (config != null)
        {
            if (!config.serverConfig.chatFlg)
            {
                yield break;
            }
        }

        // Opens only when no manager exists or it is Closed or Initial, and leaves an Open or
        // Opening manager untouched.
        if (Manager == null)
        {
            StopCoroutine("PowerConnectCoroutine");
            StartCoroutine("PowerConnectCoroutine");
            yield break;
        }

        if (Manager.State == SocketManager.States.Closed || Manager.State == SocketManager.States.Initial)
        {
            StopCoroutine("PowerConnectCoroutine");
            StartCoroutine("PowerConnectCoroutine");
        }
    }

    private IEnumerator PowerConnectCoroutine()
    {
        isConnecting = true;
        // Waits one frame with isConnecting already set, so Update cannot start a second attempt
        // meanwhile.
        yield return 0;

        if (Manager == null)
        {
            SocketOptions options = SetOption();
            // The manager is built once and reused on later connects.
            Manager = new SocketManager(new Uri(GameDataManager.Instance.GetChatURL() + "/socket.io/"), options);
        }

        // The namespace is "/" + product id + "/network/1", matching the pid and nid query values
        // in SetOption.
        socket = Manager.GetSocket("/" + GameDataManager.Instance.GetChatProductID() + "/" + "network" + "/" + 1);
        CtrlSocket();
        Manager.Open();
        // Cleared as soon as Open returns, not when the connection is actually established.
        isConnecting = false;
    }

    private void SetController()
    {
        ctrlFriend = ChatObj.GetComponent<FriendController>();
        ctrlGroup = ChatObj.GetComponent<GroupController>();
        ctrlGuild = ChatObj.GetComponent<GuildApiController>();
        ctrlLogfeed = ChatObj.GetComponent<LogfeedController>();
        ctrlChatPhoton = ChatObj.GetComponent<ChatPhotonContorller>();
        ctrlUserDetail = ChatObj.GetComponent<UserDetailController>();
        ctrlGroupInfo = ChatObj.GetComponent<GroupInfoController>();
        isSettingEnd = true;
    }

    /// <summary>
    /// AutoConnect is off, so Manager.Open is the only point where a connection starts.
    /// Reconnection is disabled both in the query and in the options, which leaves Update and
    /// OnApplicationPause to reconnect.
    /// </summary>
    private SocketOptions SetOption()
    {
        SocketOptions opt = new SocketOptions();
        opt.AutoConnect = false;
        opt.AdditionalQueryParams = new Dictionary<string, string>();
        opt.AdditionalQueryParams.Add("pid", GameDataManager.Instance.GetChatProductID());
        opt.AdditionalQueryParams.Add("nid", "1");
        opt.AdditionalQueryParams.Add("uid", GameDataManager.Instance.userData.Id.ToString());
        opt.AdditionalQueryParams.Add("token", "token");
        opt.AdditionalQueryParams.Add("reconnect", "false");
        opt.AdditionalQueryParams.Add("reconnectiondelay", "0");
        opt.AdditionalQueryParams.Add("maxreconnectionattempts", "0");

        opt.Reconnection = false;
        opt.ReconnectionAttempts = 0;
        opt.ReconnectionDelay = TimeSpan.FromMilliseconds(0);

        return opt;
    }

    private void CtrlSocket()
    {
        ctrlFriend.CtrlSocket(socket);
        ctrlGroup.CtrlSocket(socket);
        ctrlLogfeed.CtrlSocket(socket);
        ctrlUserDetail.CtrlSocket(socket);
        ctrlGroupInfo.CtrlSocket(socket);
        // Only the guild controller is treated as optional.
        if(ctrlGuild != null) {
            ctrlGuild.CtrlSocket(socket);
        }

        // Disconnect only sets flags, and any reconnect comes from Update or a resume.
        socket.On(SocketIOEventTypes.Disconnect, OnDisconnect);
        socket.On("user_info_changed", OnUserInfoChange);
    }
    #endregion

    #region ChatReceive
    /// <summary>
    /// Emits only on a change of status. With no socket, the local status is left as it is too.
    /// </summary>
    public void SetUserStatus(FRIEND_STATUS type)
    {
        if (socket != null)
        {
            if (ChatDataBase.Instance.MyData.status == type)
            {
                return;
            }

            ChatDataBase.Instance.MyData.status = type;

            socket.Emit("set_login_status", (int)type);
        }
    }

    private void OnUserInfoChange(Socket socket, Packet packet, params object[] args)
    {
        ChatDataBase.Instance.UpdateUserInfo(args[0] as Dictionary<string, object>);
    }

    public void Close()
    {
        // Closes only a fully open connection and ignores exceptions; isConnecting is cleared
        // either way.
        if (Manager != null && Manager.State == SocketManager.States.Open && socket != null && socket.IsOpen)
        {
            try
            {
                if (!isDisconnect)
                {
                    Manager.Close();
                }
            }
            catch (Exception)
            {

            }
        }

        isConnecting = false;
    }

    private void OnDisconnect(Socket socket, Packet packet, params object[] args)
    {
        isDisconnect = true;
        isConnecting = false;
    }

    protected override void OnDestroy()
    {
        // Sends the offline status while the socket is still usable, then removes all handlers and
        // closes the manager.
        SetUserStatus(FRIEND_STATUS.OffLine);
        if (socket != null)
        {
            socket.Off();
        }

        if (Manager != null)
        {
            try
            {
                Manager.Close();
            }
            catch (Exception)
            {

            }
        }

        base.OnDestroy();
    }

    /// <summary>
    /// True only when both the socket and the manager report open.
    /// </summary>
    public bool IsConnecting()
    {
        if (socket == null || Manager == null)
        {
            return false;
        }

        return socket.IsOpen && Manager.State == SocketManager.States.Open;
    }

    #endregion



    #region DeviceBackButton

    private void OnApplicationPause(bool pauseStatus)
    {

        // On pause, the user is marked offline and the connection is closed, and isBack remembers
        // this for resume.
        if (pauseStatus)
        {
            isBack = true;
            isConnecting = false;
            SetUserStatus(FRIEND_STATUS.OffLine);
            Close();
        }
        else
        {
            // Resuming in these scenes returns without clearing isBack, so a later resume outside
            // them still reconnects.
            if (GameSceneManager.Instance.nowSceneName == SCENE_NAME.Unknown || GameSceneManager.Instance.nowSceneName == SCENE_NAME.Title || GameSceneManager.Instance.nowSceneName == SCENE_NAME.Loading)
            {
                return;
            }

            if (isBack && GameSceneManager.Instance.nowSceneName != SCENE_NAME.Battle)
            {
                Connect();
            }
            isBack = false;
        }
    }

    #endregion

    private void OnGUI()
    {
        if (GameManager.Instance.Config == null)
            return;

        // Shows two debug text fields only when the config's chat debug flag is set.
        if (GameManager.Instance.Config.isChatDebugFlg == true)
        {
            GUI.TextField(new Rect(15, 50, 750, 50), EncGetCode.str1.ToString());
            GUI.TextField(new Rect(15, 100, 750, 50), EncGetCode.str2.ToString());
        }
    }
}
