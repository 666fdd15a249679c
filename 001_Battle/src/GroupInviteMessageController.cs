/*
 * Shows one battle-invite chat message. Init parses the message text into a BattleInviteData,
 * picks the icon, title and rank or level text from the cached master tables and decides whether
 * the message can still be acted on. A tap opens a QuestInvitePopup, and its callback marks the
 * message as used through the group or guild chat controller and ChatDataBase. Update keeps
 * showing the limit-over overlay for any message whose type is an ended invite. ParseString and
 * EatWhitespace are a small string reader used only for the part of the room field after '/'.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using System.Text;
using System.Globalization;

public class GroupInviteMessageController : MonoBehaviourCustom
{
    [SerializeField]
    private Sprite multiTypeSprite;
    [SerializeField]
    private Sprite eventTypeSprite;
    [SerializeField]
    private Sprite raidTypeSprite;
    [SerializeField]
    private Sprite guildRaidTypeSprite;

    [SerializeField]
    private Image eventTypeImg;
    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text mrText;
    [SerializeField]
    private GameObject MrObj;
    [SerializeField]
    private GameObject LvObj;

    [SerializeField]
    private Text RequiredLevelText;

    [SerializeField]
    private LimitingDistanceClick checkButton;

    [SerializeField]
    private GameObject limitOverObj;

    [SerializeField]
    private GameObject BattleInvitePre;

    /// <summary>
    /// Kept from Init for the popup callback and for the per-frame check in Update.
    /// </summary>
    private MessageData messData;
    private FriendData userData;

    public void Init(MessageData data, FriendData _userData)
    {
        messData = data;
        userData = _userData;

        // A null result (empty text or fewer than eight comma parts) stops Init, so no sprite or
        // text is set and no click handler is added.
        BattleInviteData battleData = UpdateBattleEventValue(data.message);
        if (battleData == null)
        {
            return;
        }

		// When questType is 4 and eventType is 2000, the level object is shown in place of the MR
		// object.
		Boolean eventIsPvp = battleData.questType.ToInt32() == 4 && battleData.eventType.ToInt32() == 2000;
		MrObj.SetActive(!eventIsPvp);
		LvObj.SetActive(eventIsPvp);

        switch ((GameDataManager.QuestType)battleData.questType.ToInt32())
        {
            case GameDataManager.QuestType.MULTIQUEST:
                eventTypeImg.sprite = multiTypeSprite;
                titleText.text = CacheManager.MultiQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].name;
                mrText.text = CacheManager.MultiQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_lv.ToString();
                break;
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                switch ((GameDataManager.EventType)battleData.eventType.ToInt32())
                {
                    case GameDataManager.EventType.GuildRaid:
                        eventTypeImg.sprite = guildRaidTypeSprite;
                        // This table is indexed questId first, then nId, the reverse of the other
                        // master tables used here. This case writes RequiredLevelText, not mrText.
                        titleText.text = CacheManager.DimensionQuestMasterData[battleData.questId.ToString()][battleData.nId.ToString()].name;
                        this.RequiredLevelText.text = CacheManager.DimensionQuestMasterData[battleData.questId.ToString()][battleData.nId.ToString()].required_lv.ToString();

                        break;
                    case GameDataManager.EventType.Raid:
                        eventTypeImg.sprite = raidTypeSprite;
                        titleText.text = CacheManager.RaidQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].name;
                        string mr = string.Empty;
                        // Builds the rank text from the min and max ranks. Both zero gives "0". A
                        // zero minimum gives the max plus a suffix. A zero maximum gives the min
                        // plus a suffix. Otherwise it gives a range: min 2 and max 5 become "2～5".
                        if(CacheManager.RaidQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_maxrank == 0)
                        {
                            mr = "0";
                        }else if(CacheManager.RaidQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_minrank == 0)
                        {
                            mr = CacheManager.RaidQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_maxrank.ToString() + "以下";
                        }
                        else if(CacheManager.RaidQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_maxrank == 0)
                        {
                            mr = CacheManager.RaidQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_minrank.ToString() + "以上";
                        }
                        else
                        {
							mr = CacheManager.RaidQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_maxrank.ToString();
                        }
                        mrText.text = mr;
                        break;
                    case GameDataManager.EventType.SmallRaid:
                        eventTypeImg.sprite = raidTypeSprite;
                        titleText.text = CacheManager.EventMultiQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].name;
                        mrText.text = CacheManager.EventMultiQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_lv.ToString();
                        break;
                    case GameDataManager.EventType.Challenge:
                    default:
                        eventTypeImg.sprite = eventTypeSprite;
                        titleText.text = CacheManager.EventMultiQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].name;
                        mrText.text = CacheManager.EventMultiQuestMasterData[battleData.nId.ToString()][battleData.questId.ToString()].required_lv.ToString();
                        break;
                }
                break;
            // Other quest types keep the prefab's sprite and text.
            default:
                break;
        }


        // Invites that have already ended show the overlay and never get a click handler.
        if(data.type == CHAT_TYPE.GROUP_END_BATTLE_INVITE || data.type == CHAT_TYPE.GUILD_END_BATTLE_INVITE)
        {
            limitOverObj.SetActive(true);
        }
        else
        {
            CtrlButton(battleData);
        }
    }
    /// <summary>
    /// ボタンにイベントを追加
    /// </summary>
    private void CtrlButton(BattleInviteData data)
    {
        // Taps pass only when GameUIManager.IsButtonPushOk allows them; then no popup opens while
        // LobbyString.CheckPlayerReady returns true.
        checkButton.OnClick.AsObservable()
            .Where(_ => { return Singleton<GameUIManager>.Instance.IsButtonPushOk(); })
            .Subscribe(_ =>
            {
                LobbyString ls = new LobbyString();
                if(ls.CheckPlayerReady())
                {
                    return;
                }

                MakePopup(data);
            })
            .AddTo(this);
    }

    /// <summary>
    /// 招待ポップアップ生成
    /// </summary>
    private void MakePopup(BattleInviteData data)
    {
        GameObject o = GameObject.Instantiate(BattleInvitePre);
        // The popup is parented to the shared UI canvas rather than to this message, so it is not
        // clipped by the chat list.
        o.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(o, Vector3.one);

        QuestInvitePopup eventInvite = o.GetComponent<QuestInvitePopup>();
        eventInvite.InitMess(messData, data, messData.updatedTime,userData.iconId,() =>
        {
            // The callback handles only the group and guild battle-invite types. It shows the
            // overlay and updates the message through the chat controller and in ChatDataBase,
            // identified by id and num.
            if (messData.type == CHAT_TYPE.GROUP_BATTLE_INVITE)
            {
                limitOverObj.SetActive(true);
                Singleton<GameChatManager>.Instance.ctrlGroup.ChangeMessType(messData.id, messData.num);
                Singleton<ChatDataBase>.Instance.UpdateGroupInviteMesaage(messData.id, messData.num);
            }
            else if (messData.type == CHAT_TYPE.GUILD_BATTLE_INVITE)
            {
                limitOverObj.SetActive(true);
                Singleton<GameChatManager>.Instance.ctrlGuild.ChangeMessType(messData.id, messData.num);
                Singleton<ChatDataBase>.Instance.UpdateGuildInviteMesaage(messData.id, messData.num);
            }
        });
    }

    //テキスト更新
    private BattleInviteData UpdateBattleEventValue(string mess)
    {
        if (string.IsNullOrEmpty(mess)) return null; ;
        BattleInviteData data = new BattleInviteData();
        // Strips the braces, then splits on commas, so fields are read by position rather than by
        // key. Each part is split on ':' and its second piece is used with quotes removed; a part
        // like "a":"3" gives 3. A comma inside a value would shift every later position.
        mess = mess.Replace("{", string.Empty);
        mess = mess.Replace("}", string.Empty);
        string[] part = mess.Split(',');

        if (part.Length < 8) { return null; }

        var parts = part[0].Split(':');
        if (parts.Length > 1)
        {
            // The room value may hold two names joined by '/'. The piece before it, with quotes
            // removed, becomes roomName. The piece after it is read by ParseString from index 0,
            // and the success flag is not checked.
            var roomNameParts = parts[1].ToString().Split('/');
            data.roomName = roomNameParts[0].ToString().Replace("\"", string.Empty);

            if (roomNameParts.Length > 1)
            {
                int index = 0;
                bool success = true;
                string supportStr = ParseString(roomNameParts[1].ToCharArray(), ref index, ref success);
                data.publicRoomName = supportStr;
            }
        }

        var creater = part[1].Split(':');               // 作成者ID
        // The creator's id in part 1 is split out but not used; the creator is the FriendData
        // passed to Init.
        data.creater =userData;

        var _mrLimit = part[2].Split(':');               // 参加条件
        if (_mrLimit.Length > 1)
        {
            var mrL = _mrLimit[1].Replace("\"", string.Empty);
            mrL = mrL.Replace("\"", string.Empty);
            data.mrLimit = mrL;
        }

        var isPass = part[3].Split(':');                      // パスの有無
        if (isPass.Length > 1)
        {
            // Any value other than exactly "0" counts as true.
            data.isPass = isPass[1].ToString() == "0" ? false : true;
        }
        var qТype = part[4].Split(':');        // マルチorイベントクエスト
        if (qТype.Length > 1)
        {
            var _type = qТype[1].Replace("\"", string.Empty);
            _type = _type.Replace("\"", string.Empty);
            data.questType = _type.ToString();
        }

        var _eventType = part[5].Split(':');        // イベント種別
        if (_eventType.Length > 1)
        {
            var _type = _eventType[1].Replace("\"", string.Empty);
            _type = _type.Replace("\"", string.Empty);
            data.eventType = _type.ToString();
        }


        var nid = part[6].Split(':');          // ランクなしNo
        if (nid.Length > 1)
        {
            var _type = nid[1].Replace("\"", string.Empty);
            _type = _type.Replace("\"", string.Empty);

            data.nId = _type.ToString();
        }

        var questId = part[7].Split(':');       // ランク別NO
        if (questId.Length > 1)
        {
            var _type = questId[1].Replace("\"", string.Empty);
            _type = _type.Replace("\"", string.Empty);

            data.questId = _type.ToString();
        }

        return data;
    }
    /// <summary>
    /// 空白文字を飛ばす
    /// </summary>
    /// <param name="json"></param>
    /// <param name="index">インデックス</param>
    protected static void EatWhitespace(char[] json, ref int index)
    {
        while (index < json.Length)
        {
            // Stops at the first character that is not a space, tab, newline or carriage return,
            // leaving index on it.
            if (" \t\n\r".IndexOf(json[index]) == -1)
                break;
            index++;
        }
    }

    /// <summary>
    /// String型をパースして取得
    /// </summary>
    /// <param name="json"></param>
    /// <param name="index">インデックス</param>
    /// <param name="success">取得成功フラグ</param>
    /// <returns>取得した文字列</returns>
    protected static string ParseString(char[] json, ref int index, ref bool success)
    {
        // Reads characters from index and stops at the first unescaped '"', which is not included
        // in the result. For abc" it returns abc. Reading the last character of the array also
        // ends the read without appending it, so abc with no quote gives ab.
        StringBuilder s = new StringBuilder(2000);
        EatWhitespace(json, ref index);
        char c = json[index];
        bool complete = false;
        while (!complete)
        {
            if (index == json.Length)
                break;
            c = json[index++];
            if (c == '"' || json.Length <= index)
            {
                complete = true;
                break;
            }
            else if (c == '\\')
            {
                // A backslash as the final character leaves complete false, so the method returns
                // null.
                if (index == json.Length)
                    break;
                c = json[index++];
                if (c == '"')
                    s.Append('"');
                else if (c == '\\')
                    s.Append('\\');
                else if (c == '/')
                    s.Append('/');
                else if (c == 'b')
                    s.Append('\b');
                else if (c == 'f')
                    s.Append('\f');
                else if (c == 'n')
                    s.Append('\n');
                else if (c == 'r')
                    s.Append('\r');
                else if (c == 't')
                    s.Append('\t');
                else if (c == 'u')
                {
                    int remainingLength = json.Length - index;
                    if (remainingLength >= 4)
                    {
                        uint codePoint;
                        if (!(success = UInt32.TryParse(new string(json, index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out codePoint)))
                            return "";
                        s.Append((char)codePoint);
                        index += 4;
                    }
                    else
                        break;
                }
            }
            else
                s.Append(c);
        }
        if (!complete)
        {
            success = false;
            return null;
        }
        return s.ToString();
    }

    void Update()
    {
        // Nothing is done until Init has stored a message.
        if (messData == null)
        {
            return;
        }

        // Checked every frame, so a message whose type becomes an ended invite after Init also
        // shows the overlay.
        if (messData.type == CHAT_TYPE.GROUP_END_BATTLE_INVITE || messData.type == CHAT_TYPE.GUILD_END_BATTLE_INVITE)
        {
            if(this.limitOverObj != null)
            {
                limitOverObj.SetActive(true);
            }
        }
    }
}
