/*
 * Saves which multiplayer room the player last fought in, and what kind of battle it was, to
 * PlayerPrefs at battle end. Later it uses those values to rejoin that Photon room as a guest and
 * restart the battle. ExistsLastRoom checks the saved values, and ReturnLastRoom starts a
 * coroutine that connects, waits for the lobby and room list, publishes the player's unit ids and
 * joins the room if its status and quest count still match. Photon's OnJoinedRoom callback then
 * runs ReturnBattle, which calls the guest-start API chosen by the saved flags and switches to the
 * battle scene. Timeouts and connection failures open a popup that either retries or clears the
 * saved data and returns to Mypage. The static fields carry the values read from PlayerPrefs
 * between these steps.
 */
using Battle;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

using UniRx;
/// <summary>
/// 再戦フラグで使用するマネージャ
/// </summary>
public class ReturnMultiBattleManager : PhotonSingleton<ReturnMultiBattleManager>
{
    #region 定数

    /// <summary>
    /// PlayerPrefで使用するルーム名
    /// </summary>
    const string lastRoomNameKey = "rnfr";

    /// <summary>
    /// PlayerPrefsで使用するイベントクエストかどうかのキー
    /// </summary>
    const string isEventBattleKey = "ieb";

    /// <summary>
    /// PlayerPrefsで使用するレイドクエストかどうかのキー
    /// </summary>
    const string isRaidBattleKey = "irb";

    /// <summary>
    /// PlayerPrefsで使用するユニットユニークIDのキー
    /// </summary>
    const string isUnitUniqueIDKey = "uid";

    /// <summary>
    /// マルチバトルゲスト側開始URL
    /// </summary>
    const string startMultiGuestUrl = "api/quest/multi/guest/start";

    /// <summary>
    /// マルチイベントバトルゲスト側開始URL
    /// </summary>
    const string startEventMultiGuestUrl = "api/quest/event/multi/guest/start";

    /// <summary>
    /// レイドバトルゲスト側開始URL
    /// </summary>
    const string startRaidGuestUrl = "api/quest/event/raid/guest/start";

    /// <summary>
    /// ギルドレイドバトルゲスト側開始URL
    /// </summary>
    const string startGuildRaid = "api/guild/dimension/quest/guest/start";

    #endregion

    /// <summary>
    /// 再戦するルーム名
    /// </summary>
    static string lastRoomName = null;

    /// <summary>
    /// イベントクエストかどうか
    /// </summary>
    static string isEventBattle;

    /// <summary>
    /// レイドクエストかどうか
    /// </summary>
    static string isRaidBattle;

    /// <summary>
    /// クエストカウント
    /// </summary>
    static string questCount;

    /// <summary>
    /// ユニットデータ
    /// </summary>
    private List<long> playerunitdata = new List<long>();

    /// <summary>
    /// バトル再戦中のポップ
    /// </summary>
    private GameObject reloadBattlePop = null;

    /// <summary>
    /// フラグをプロパティで定義
    /// </summary>
    public bool IsReturnBattle { get; private set; }

    /// <summary>
    /// 接続状態
    /// </summary>
    private bool isConnect;

    /// <summary>
    /// ルームリストを受け取ったかどうか
    /// </summary>
    private bool isReceivedRoomList;

    /// <summary>
    /// 再戦するルーム名が存在しているか判定
    /// </summary>
    /// <returns></returns>
    public bool ExistsLastRoom()
    {
        // Resets both flags so nothing left over from an earlier attempt survives. It also reloads
        // the static fields that ReturnBattle reads later.
        IsReturnBattle = false;
        isConnect = false;

        lastRoomName = PlayerPrefs.GetString(lastRoomNameKey);
        isEventBattle = PlayerPrefs.GetString(isEventBattleKey);
        isRaidBattle = PlayerPrefs.GetString(isRaidBattleKey);
        // The quest count is stored under a key made of the login id followed by "QC".
        // ReturnLastRoomCoroutine compares it with the room's quest count property.
        questCount = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "QC");

        // All four values must be present. PlayerPrefs.GetString returns an empty string for a
        // missing key, so any missing value means there is no room to return to.
        if (string.IsNullOrEmpty(lastRoomName) ||
            string.IsNullOrEmpty(isEventBattle) ||
            string.IsNullOrEmpty(isRaidBattle) ||
            string.IsNullOrEmpty(questCount))
        {
            return false;
        }

        // A saved name of "OfflineRoom" is treated the same as having no room to rejoin.
        if (lastRoomName == "OfflineRoom")
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 再戦するルームへの入室を開始する
    /// </summary>
    public void ReturnLastRoom()
    {
        // The coroutine is started by its string name so that
        // StopCoroutine("ReturnLastRoomCoroutine") in the popup and the failure callbacks can
        // cancel it.
        StartCoroutine("ReturnLastRoomCoroutine");
    }

    /// <summary>
    /// ユニットデータの準備をする
    /// </summary>
    public void GetUnitdata()
    {
        // Builds the four-slot unit id list that ReturnLastRoomCoroutine publishes as player
        // properties.
        GameDataManager.QuestData qd = Singleton<GameDataManager>.Instance.GetQuestData();
        long[] playerList = { qd.player1, qd.player2, qd.player3, qd.player4 };
        long[] userList = { qd.userId1, qd.userId2, qd.userId3, qd.userId4 };
        int[] unitList = { qd.unitId1, qd.unitId2, qd.unitId3, qd.unitId4 };
        playerunitdata.Clear();

        //ローカルのリストからユニットリストを作成
        for (int i = 0; i < 4; i++)
        {
            // A slot is kept only if its player is 0 or the current user. For example, if player1
            // holds another user's id, slot 1 is skipped.
            if (!(playerList[i] == 0 || playerList[i] == Singleton<GameDataManager>.Instance.userData.Id))
            {
                continue;
            }
            // The slot's owner must also be the current user, even when the player slot is 0.
            if (userList[i] != Singleton<GameDataManager>.Instance.userData.Id)
            {
                continue;
            }
            // Stores the id of the user's unit data looked up by the slot's unit id, not the unit
            // id itself.
            playerunitdata.Add(Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitList[i]).id);
        }

        //足りない分は0追加
        int subNumber = 4 - playerunitdata.Count;
        // Pads the list to exactly four entries. For example, if one unit was found, three zeros
        // are appended.
        for (int i = subNumber; i > 0; i--)
        {
            playerunitdata.Add(0);
        }

        // Reads the comma-separated ids written by SetUnitUniqueID. When the key is missing, the
        // default text "null" fails to parse, so the padded list stays as built above.
        string unitUniqueString = PlayerPrefs.GetString(isUnitUniqueIDKey, "null");
        if (unitUniqueString == null)
        {
            return;
        }
        string[] unitUniqueArray = unitUniqueString.Split(',');
        long number = 0;
        for (int i = 0; i < unitUniqueArray.Length; i++)
        {
            // Parsed values overwrite slots by position. For example, "123,0,0,0" sets slot 0 to
            // 123 and the other slots to 0, and an entry that doesn't parse leaves its slot
            // unchanged.
            if (long.TryParse(unitUniqueArray[i], out number))
            {
                playerunitdata[i] = number;
            }
        }

    }

    /// <summary>
    /// PlayerPrefsにユニットを保存する
    /// </summary>
    /// <param name="player"></param>
    public void SetUnitUniqueID(PhotonPlayer player)
    {
        // Builds a string in the form "unit,npcA,npcB,npcC" from the player's custom properties. A
        // property that exists but doesn't parse as a long is written as 0.
        LobbyString lb = new LobbyString();
        string uu = string.Empty;
        long a = 0;
        //ユニットユニークID
        if (player.customProperties.ContainsKey(lb.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)))
        {
            if (!long.TryParse(player.customProperties[lb.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)].ToString(), out a))
            {
                a = 0;
            }
        }
        uu = a.ToString();

        //NPCユニットA
        if (player.customProperties.ContainsKey(lb.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)))
        {
            if (!long.TryParse(player.customProperties[lb.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)].ToString(), out a))
            {
                a = 0;
            }
        }
        uu += "," + a.ToString();

        //NPCユニットB
        if (player.customProperties.ContainsKey(lb.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)))
        {
            if (!long.TryParse(player.customProperties[lb.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)].ToString(), out a))
            {
                a = 0;
            }
        }
        uu += "," + a.ToString();

        //NPCユニットC
        if (player.customProperties.ContainsKey(lb.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)))
        {
            if (!long.TryParse(player.customProperties[lb.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)].ToString(), out a))
            {
                a = 0;
            }
        }
        uu += "," + a.ToString();

        // Save writes to disk right away, so the ids survive even if the app stops before a normal
        // save.
        PlayerPrefs.SetString(isUnitUniqueIDKey, uu);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// ルームリストを受け取ったとき
    /// </summary>
    private void OnReceivedRoomListUpdate()
    {
        // Photon callback. ReturnLastRoomCoroutine waits on this flag so that it reads GetRoomList
        // only after at least one room list update has arrived.
        isReceivedRoomList = true;
    }

    /// <summary>
    /// 再戦するルームへの入室を行うCoroutine
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReturnLastRoomCoroutine()
    {
        // Reloads the saved values, because this coroutine can also be restarted from the reload
        // popup without going through ExistsLastRoom.
        IsReturnBattle = false;

        lastRoomName = PlayerPrefs.GetString(lastRoomNameKey);
        isEventBattle = PlayerPrefs.GetString(isEventBattleKey);
        isRaidBattle = PlayerPrefs.GetString(isRaidBattleKey);
        questCount = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "QC");
        // Cleared before connecting so that an update received during an earlier attempt isn't
        // counted.
        isReceivedRoomList = false;

        PhotonSingleton<PhotonManager>.Instance.Connect();
        
        int timeCount = 0;
        // While isConnect is true, OnConnectionFail and OnFailedToConnectToPhoton react by
        // disconnecting and showing the reload popup.
        isConnect = true;
        while (!PhotonNetwork.insideLobby)
        {
            // Each yield return 0 waits one frame, so the limit is about 600 frames, which is
            // roughly ten seconds at 60 fps. After that the attempt is abandoned and the reload
            // popup opens.
            if (600 < timeCount++)
            {
                PhotonNetwork.Disconnect();
                IsReturnBattle = false;
                MakeReloadPopup();
                yield break;
            }
            yield return 0;
        }

        // This wait has no timeout; it ends only when OnReceivedRoomListUpdate sets the flag.
        while (!isReceivedRoomList)
        { yield return 0; }

        yield return 0;
        GetUnitdata();
        // The unit ids are set as player properties before JoinRoom, so they are already in place
        // when the player enters the room.
        PhotonNetwork.player.SetCustomProperties(
                        Singleton<MultiPropertyManager>.Instance.ReturnBattleSetPlayerHash(playerunitdata.ToArray()));

        RoomInfo[] list = PhotonNetwork.GetRoomList();

        lastRoomName = PlayerPrefs.GetString(lastRoomNameKey);
        questCount = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "QC");
        // Only a room whose name matches the saved name is considered. Each break leaves the loop
        // and falls through to the disconnect and error popup below.
        foreach (RoomInfo item in list)
        {
            if (item.name == lastRoomName)
            {
                LobbyString lobbyString = new LobbyString();
                object roomStatus = item.customProperties[lobbyString.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)];
                object roomQuestCount = item.customProperties[lobbyString.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_COUNT)];
                // A room missing either property can't be checked and is rejected.
                if (roomQuestCount == null || roomStatus == null) break;
                //受注済み
                if ((int)roomStatus >= 3) break;
                //クエストカウントが変わっていたら拒否(ボス戦終了後報酬前or挑戦回数が復活してる)
                if (questCount != roomQuestCount.ToString()) break;
                //ステージクリア(戦闘開始前)でpublicに変わってたらそもそも再戦できない
                if ((int)roomStatus == 0 || questCount != roomQuestCount.ToString()) break;

                // The flag is set before the join starts. The timeout and failure paths reset it.
                IsReturnBattle = true;
                PhotonNetwork.JoinRoom(lastRoomName);
                timeCount = 0;
                // Uses the same 600-frame limit as the lobby wait, this time waiting for
                // PhotonNetwork.inRoom.
                while (!PhotonNetwork.inRoom)
                {
                    if (600 < timeCount++)
                    {
                        PhotonNetwork.Disconnect();
                        IsReturnBattle = false;
                        MakeReloadPopup();
                        yield break;
                    }
                    yield return 0;
                }
                // Success. The battle continues in OnJoinedRoom, which Photon calls after the
                // join.
                yield break;
            }
        }

        // Reached when no room matched or when one of the checks above rejected the room.
        PhotonNetwork.Disconnect();
        IsReturnBattle = false;
        isConnect = false;
        //ルームが見つからなかったとき
        Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
    }

    /// <summary>
    /// ルームへの入室完了時のコールバック
    /// </summary>
    void OnJoinedRoom()
    {
        //コロシアムチュートリアルなら飛ばす
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 4 || Singleton<GameDataManager>.Instance.userData.Tutorial == 20 || Singleton<GameDataManager>.Instance.userData.Tutorial == 29)
        {
            return;
        }
        // Continues only when the current scene is 0, Loading, Title or ReloadBattle; joins made
        // from any other scene are ignored here. isConnect is cleared so that later disconnects
        // don't open the reload popup.
        if ((int)GMSingleton<GameManager>.Instance.GameScene.nowSceneName == 0 ||
            GMSingleton<GameManager>.Instance.GameScene.nowSceneName == SCENE_NAME.Loading ||
            GMSingleton<GameManager>.Instance.GameScene.nowSceneName == SCENE_NAME.Title ||
            GMSingleton<GameManager>.Instance.GameScene.nowSceneName == SCENE_NAME.ReloadBattle)//読み込み場面からの再戦
        {
            isConnect = false;
            StartCoroutine(ReturnBattle());
        }
    }

    /// <summary>
    /// ルーム情報の取得とバトル開始APIを叩く
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReturnBattle()
    {
        // Pauses Photon message processing while the API call runs. Both error paths turn it back
        // on, and on success it stays paused through the scene change.
        PhotonNetwork.isMessageQueueRunning = false;
        Dictionary<string, string> QueryParams = new Dictionary<string, string>();
        GameDataManager.QuestData qd = Singleton<GameDataManager>.Instance.GetQuestData();

        //バトル開始時の効果音
        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0014");

        //イベントバトルだった場合
        if (isEventBattle == "1")
        {
            //GvGバトルだった場合
            if (isRaidBattle == "2")
            {
                QueryParams.Add("qid", qd.questId.ToString());
                QueryParams.Add("eid", qd.difficulty.ToString());
            }
            else if (isRaidBattle == "1")//レイドバトルだった場合
            {
                QueryParams.Add("qid", qd.difficulty.ToString());
                QueryParams.Add("eid", qd.questId.ToString());
            }
            else//通常イベントバトルだった場合
            {
                QueryParams.Add("qid", qd.difficulty.ToString());
                QueryParams.Add("eid", qd.questId.ToString());
            }
        }
        // Every battle type sends the shard index and room id.
        QueryParams.Add("sid", qd.shardIndex.ToString());
        QueryParams.Add("rid", qd.roomId.ToString());

        //効果の3つは再戦の場合は必ず0(default値)
        QueryParams.Add("effect1", "0");
        QueryParams.Add("effect2", "0");
        QueryParams.Add("effect3", "0");

        bool isError = false;
        bool isRaidEnd = false;

        // Chooses the endpoint from the saved flags. For example, event "1" with raid "1" uses the
        // raid guest URL, and event "0" uses the plain multi guest URL.
        string url = startMultiGuestUrl;
        if (isEventBattle == "1")
        {
            //GvGバトルだった場合
            if (isRaidBattle == "2")
            {
                url = startGuildRaid;
            }
            else//イベントバトルだった場合
            {
                url = isRaidBattle == "1" ? startRaidGuestUrl : startEventMultiGuestUrl;
            }
        }

        yield return StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer(url, QueryParams, false, (NetworkManager.NetworkResponse res) =>
        {
            // "RaidEnd" sets isRaidEnd, and any other error sets isError. A response with no error
            // leaves both false.
            if (res.Error != null)
            {
                //レイドバトルが終了していたら
                if (res.Error != "RaidEnd")
                {
                    isError = true;
                    return;
                }
                isRaidEnd = true;
            }
        }));

        // The two failure outcomes are handled the same way: resume the message queue, disconnect,
        // clear the flag and show the return error popup.
        if (isError)
        {
            PhotonNetwork.isMessageQueueRunning = true;
            PhotonNetwork.Disconnect();
            IsReturnBattle = false;
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
            yield break;
        }

        if (isRaidEnd)
        {
            PhotonNetwork.isMessageQueueRunning = true;
            PhotonNetwork.Disconnect();
            IsReturnBattle = false;
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
            yield break;
        }

        //バトルシーンを呼ぶ
        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Battle);
    }

    /// <summary>
    /// 再戦に入ったときフラグを解除する
    /// </summary>
    public void ReturnedBattle()
    {
        // Clears only the in-memory state. The room name stays in PlayerPrefs until RemoveRoomName
        // overwrites it.
        IsReturnBattle = false;
        lastRoomName = null;
    }

    /// <summary>
    /// バトル終了時にルーム名を返す
    /// </summary>
    /// <returns></returns>
    public string GetLastRoomName()
    {
        // Returns null after ReturnedBattle, or if no saved room name has been loaded yet.
        return lastRoomName;
    }

    /// <summary>
    /// バトル終了時にルーム名・通常イベントかレイドかどうかの値をPlayerPrefsに保存する
    /// </summary>
    public void RegisterRoomName()
    {
        GameDataManager.QuestData qd = Singleton<GameDataManager>.Instance.GetQuestData();
        // Saves only when other players are in the room. questType 4 picks the event type by
        // eventType 2000 or 1000, questType 3 saves a plain quest, and any other type saves
        // nothing.
        if (0 < PhotonNetwork.otherPlayers.Length)
        {
            if (qd.questType == 4)//イベントだったら
            {
                if (qd.eventType == 2000)//GvGバトル
                {
                    ReturnMultiBattleManager.Instance.RegisterRoomName(true, false, true);
                }
                else if (qd.eventType == 1000)//レイドバトル
                {
                    ReturnMultiBattleManager.Instance.RegisterRoomName(true, true, false);
                }
                else//通常イベント
                {
                    ReturnMultiBattleManager.Instance.RegisterRoomName(true, false, false);
                }
            }
            else if (qd.questType == 3)//クエストだったら
            {
                ReturnMultiBattleManager.Instance.RegisterRoomName(false, false, false);
            }
        }
    }
    /// <summary>
    /// （通常イベントかイベント系かどうか）バトル終了時にルーム名を保存する
    /// </summary>
    /// <param name="isEventBattle">通常イベントかどうか</param>
    private void RegisterRoomName(bool isEventBattle, bool isRaidBattle, bool isGuildRaid)
    {
        // Reads PhotonNetwork.room, so the player must still be in the room when this runs.
        PlayerPrefs.SetString(lastRoomNameKey, PhotonNetwork.room.name);
        LobbyString ls = new LobbyString();

        // Encoding used by ReturnBattle: the event key holds "1" or "0", and the raid key holds
        // "2" for guild raid, "1" for raid and "0" otherwise. Guild raid takes precedence over
        // raid.
        if (isEventBattle)
        {
            PlayerPrefs.SetString(isEventBattleKey, "1");
        }
        else
        {
            PlayerPrefs.SetString(isEventBattleKey, "0");
        }
        if (isGuildRaid)
        {
            PlayerPrefs.SetString(isRaidBattleKey, "2");
        }
        else if (isRaidBattle)
        {
            PlayerPrefs.SetString(isRaidBattleKey, "1");
        }
        else//カルティア以外の通常バトル
        {
            PlayerPrefs.SetString(isRaidBattleKey, "0");
        }
    }

    /// <summary>
    /// 再戦フラグ終了時にルーム名を消去する
    /// </summary>
    public void RemoveRoomName()
    {
        // Overwrites the room name, the raid flag, the unit id list and the "rrnk" key, then
        // flushes them to disk. The event flag and the quest count key are not among them.
        PlayerPrefs.SetString(lastRoomNameKey, null);
        PlayerPrefs.SetString(isRaidBattleKey, null);
        PlayerPrefs.SetString(isUnitUniqueIDKey, null);
        PlayerPrefs.SetString("rrnk", null);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 再接続用ポップの起動
    /// </summary>
    public void MakeReloadPopup()
    {
        // Allows only one popup at a time. Unity's == treats a destroyed object as null, so a new
        // popup can open after the old one is destroyed.
        if (reloadBattlePop != null)
        {
            return;
        }
        // Loads the popup prefab from Resources and places it under the UI canvas.
        GameObject obj = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
        reloadBattlePop = obj;
        RectTransform rectTransform = obj.GetComponent <RectTransform>();
        rectTransform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rectTransform.localPosition = Vector3.zero;
        rectTransform.localScale = Vector3.one;
        rectTransform.sizeDelta = Vector2.zero;

        PopupObjects objects = obj.GetComponent<PopupObjects>();
        objects.titleText.text = "確認";
        objects.detailText.text = "接続に失敗しました。\n再接続しますか？\nキャンセルすると進行中のデータは失われ\n報酬を受け取ることができません。";
        objects.positiveText.text = "再接続";
        objects.negativeText.text = "キャンセル";

        // buttonDown is shared by the retry, cancel and back-button handlers, so only the first of
        // them acts. The Where filter ignores clicks made with two or more touches or while Escape
        // is held, and First takes a single click.
        bool buttonDown = false;
        objects.positiveBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
        {
            if (buttonDown)
            {
                return;
            }
            buttonDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            objects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                // Stops any running attempt before starting a new one, so two connection
                // coroutines never run at the same time.
                StopCoroutine("ReturnLastRoomCoroutine");
                StartCoroutine("ReturnLastRoomCoroutine");
                Destroy(obj);

            });
        });

        objects.negativeBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
        {
            if (buttonDown)
            {
                return;
            }
            buttonDown = true;

            // Cancel clears both the solo and multi return data, then goes to Mypage after the
            // close animation finishes.
            Singleton<ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
            ReturnMultiBattleManager.Instance.RemoveRoomName();

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            objects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                Singleton<GameUIManager>.Instance.Canvas.SetActive(true);
                GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Mypage);
                Destroy(obj);
            });
        });

        // The back button does the same as cancel. The second, empty delegate passed to SetEvent
        // does nothing.
        Singleton<BackButtonManager>.Instance.SetEvent(this,
           () =>
           {
               if (buttonDown)
               {
                   return;
               }
               buttonDown = true;
               Singleton<ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
               ReturnMultiBattleManager.Instance.RemoveRoomName();
               objects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
               {
                   Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas();
                   Singleton<BackButtonManager>.Instance.SetEneble(false);
                   Singleton<BackButtonManager>.Instance.ButtonListClear();
                   Singleton<BackButtonManager>.Instance.SetEneble(true);
                   Singleton<GameUIManager>.Instance.Canvas.SetActive(true);
                   GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Mypage);
                   Destroy(obj);
               });
           }
            , () =>
            {
            }
        );
        // Reset so the failure callbacks stop reacting until the next attempt sets isConnect
        // again.
        isConnect = false;
    }

    /// <summary>
    /// マスターサーバー接続失敗
    /// </summary>
    /// <param name="cause"></param>
    void OnConnectionFail(DisconnectCause cause)
    {
        // Reacts only while a return attempt has set isConnect. Stopping the coroutine keeps its
        // own timeout from opening a second error path.
        if (isConnect)
        {
            PhotonNetwork.Disconnect();
            IsReturnBattle = false;
            MakeReloadPopup();
            StopCoroutine("ReturnLastRoomCoroutine");
        }
    }

    /// <summary>
    /// サーバー接続失敗
    /// </summary>
    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        // Same handling as OnConnectionFail, for a failure to reach the Photon server at all.
        if (isConnect)
        {
            PhotonNetwork.Disconnect();
            IsReturnBattle = false;
            MakeReloadPopup();
            StopCoroutine("ReturnLastRoomCoroutine");
        }
    }
}
