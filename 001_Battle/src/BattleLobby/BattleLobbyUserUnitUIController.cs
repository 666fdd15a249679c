/*
 * Drives one floating lobby name tag for a single actor, with four slots (icon, name text, ready
 * icon) of which the slot indexed by MyNum is the one turned on. SetUI or UpdateUI binds the actor
 * and slot. After that a per-frame UniRx subscription, gated by updateFlag, refreshes the slot,
 * icon and ready state from the owner's Photon custom properties. FixedUpdate keeps the tag over
 * the actor's model and, for NPC parties, recomputes the slot from the party value and room size.
 * Visuals start hidden in Awake and are shown one fixed step after the first positioning; chat
 * appears either as a spawned balloon (MakeChatUI) or by fading the Chat object itself
 * (ActiveChatUI).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using BattleLobby;

namespace BattleLobby
{
public class BattleLobbyUserUnitUIController : MonoBehaviour
{
    // ユーザーアイコンのPrefab
    public GameObject[] PlayerTag = new GameObject[4];
    // ユーザーアイコンのプレハブ
    GameObject[] UserIcon = new GameObject[4];
    // ユーザーアイコンの画像生成用
    RawImage[] RawImage = new RawImage[4];
    // ユーザー名表示用テキストのプレハブ
    Text[] NameText01 = new Text[4];

    // プレーヤー名を表示するUI
    public GameObject PlayerName;
    // アイコン画像の読み込み管理
    private UIAssetLoadController AssetLoadController;

    /// <summary>
    /// ユーザーチャットのUIPrefab
    /// </summary>
    public GameObject Chat;

    /// <summary>
    /// ユーザーチャットのデフォルトの位置
    /// </summary>
    public Vector3[] defPos = { new Vector3(0, 0, -5), new Vector3(0, 40, -5) };
    /// <summary>
    /// Set by OnApplicationQuit so that OnDestroy skips touching singletons during shutdown.
    /// </summary>
    private bool isQuiting;

    /// <summary>
    /// True until the first FixedUpdate that positions the tag; it makes WaitView start only once.
    /// </summary>
    private bool firstFlag = true;

    /// <summary>
    /// UIを更新するか
    /// </summary>
    public bool updateFlag = true;

    /// <summary>
    /// このUIを管理するユーザー
    /// </summary>
    public Actor MyActor;
    /// <summary>
    /// プレイヤー番号の指定に使う
    /// </summary>
    int MyNum;
    /// <summary>
    /// Slot index from before the subscription recomputes MyNum; a difference triggers hiding all
    /// tags and reloading the icon and name.
    /// </summary>
    int prevNum;

    /// <summary>
    /// Icon ID captured in SetUI/UpdateUI; the subscription reloads the icon when the owner's
    /// current icon ID differs from it.
    /// </summary>
    int NowUserIconID;

    /// <summary>
    /// 更新済みフラグ
    /// </summary>
    public bool IsSet;

    // 現在表示しているふきだしの位置
    public List<GameObject> NowChatList = new List<GameObject>();

    // レディ用のアイコン
    public GameObject[] ReadyIcons = new GameObject[4];

    public GameObject ChatContent;

    /// <summary>
    /// Balloon spawned by the last MakeChatUI call; it is destroyed before a new one is made, so
    /// each controller keeps at most one.
    /// </summary>
    private GameObject NowChatUI;

    /// <summary>
    /// Reads the icon ID and the ready flag out of a player's custom properties.
    /// </summary>
    private LobbyString lobbyStr;

    /// <summary>
    /// Assigned in Awake; OnDestroy treats null as Awake never having run and does nothing.
    /// </summary>
    private GameManager manager;
    /// ロビーにいるユーザーごとにこれをつけているとして、
    /// targetにワールド座標を格納、
    /// PlayerNameでUI座標を指定する
    protected GameObject target;
    protected GameObject targetHead;

    #region LifeCycle

    void Awake()
    {
        firstFlag = true;
        updateFlag = true;
        // Hides every Image, RawImage and Text until WaitView turns them back on, so the tag
        // doesn't show at its prefab position before being placed.
        SetViewEnable(false);
        lobbyStr = new LobbyString();
        manager = GMSingleton<GameManager>.Instance;

        for (int i = 0; i < PlayerTag.Length; i++)
        {
            UserIcon[i] = PlayerTag[i].transform.FindChild("UserIcon").gameObject;
            RawImage[i] = PlayerTag[i].transform.FindChild("UserIcon").GetComponent<RawImage>();
            NameText01[i] = PlayerTag[i].transform.FindChild("NameText01").GetComponent<Text>();
            // The loader comes from the first slot whose UserIcon has one, and every slot's
            // DestroyAssetLoadObj call goes through it.
            if(this.AssetLoadController == null)
            {
                this.AssetLoadController = UserIcon[i].GetComponent<UIAssetLoadController>();
            }

        }
        // Runs every frame while an actor is bound but does work only when updateFlag is true. It
        // clears the flag, so there is one refresh each time other code sets updateFlag back to
        // true. TakeUntilDestroy and AddTo end the subscription together with this component.
        this.UpdateAsObservable()
            .Where(x => this.MyActor != null)
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {                
                // ロビーとか戦闘開始してたらほげ
                if (
                        PhotonSingleton<BattleLobbyManager>.Instance.IsBattleStart ||
                        PhotonSingleton<BattleLobbyManager>.Instance.IsLeave ||
                        !PhotonSingleton<BattleLobbyManager>.Instance.InRoom ||
                        MyActor == null
                    ) return;

                // Both the view and its owner are dereferenced below for the slot and the custom
                // properties.
                if(MyActor.photonView == null || MyActor.photonView.owner == null)
                {
                    return;
                }

                if (!updateFlag) return;
                updateFlag = false;

                // Reorders this tag among its siblings by the value GetReveaceMyPosZ returns for
                // the current slot, which decides which tag draws on top.
                this.GetComponent<RectTransform>().SetSiblingIndex(Singleton<BattleLobbyDataManager>.Instance.GetReveaceMyPosZ(MyNum));

                // Saved before MyNum is recomputed so that a slot change can be detected below.
                prevNum = MyNum;
                // 直下にあるUnitの情報をそれぞれのUserIconに詰めてるところ
                if (MyActor.Status.PartyType == PartyType.Ours)
                {                    

                    // The slot is derived from the owner's Photon player ID by
                    // BattleLobbyDataManager.
                    MyNum = Singleton<BattleLobbyDataManager>.Instance.GetMyPlayerNum(MyActor.photonView.owner.ID);

                    if (NowUserIconID != lobbyStr.GetPlayerIconID(MyActor.photonView.owner.customProperties))
                    {
                        PlayerTag[MyNum].SetActive(true);
                        UserIcon[MyNum].gameObject.SetActive(true);
                        this.AssetLoadController.DestroyAssetLoadObj();
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(RawImage[MyNum], (int)AssetIconLoader.ASSET_TYPE.EVENT_PROFILE_ICON, lobbyStr.GetPlayerIconID(MyActor.photonView.owner.customProperties));
                    }

                    // On a slot change every tag is hidden first so the old slot doesn't stay
                    // visible. The new slot then gets the icon reloaded and the owner's name.
                    if (prevNum != MyNum)
                    {
                        for (int i = 0; i < PlayerTag.Length; i++)
                        {
                            PlayerTag[i].SetActive(false);
                        }
                        PlayerTag[MyNum].SetActive(true);
                        UserIcon[MyNum].gameObject.SetActive(true);
                        this.AssetLoadController.DestroyAssetLoadObj();
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(RawImage[MyNum], (int)AssetIconLoader.ASSET_TYPE.EVENT_PROFILE_ICON, lobbyStr.GetPlayerIconID(MyActor.photonView.owner.customProperties));
                        NameText01[MyNum].text = MyActor.photonView.owner.name;
                    }

                    // Ready is stored as the string "1", and the master client never shows a ready
                    // icon. The coroutine is stopped and restarted so only one copy waits on
                    // IsSet.
                    if (lobbyStr.GetPlayerReady(MyActor.photonView.owner.customProperties) == "1" && !MyActor.photonView.owner.isMasterClient)
                    {
                        StopCoroutine("ActiveReady");
                        StartCoroutine("ActiveReady");
                    }
                    else
                    {
                        ReadyIcons[MyNum].SetActive(false);
                    }
                }
                else
                {
                    // Actors not in the Ours party show an "NPC" label with no icon image in their
                    // slot.
                    for (int i = 0; i < PlayerTag.Length; i++)
                    {
                        PlayerTag[i].SetActive(false);
                    }
                    
                    this.AssetLoadController.DestroyAssetLoadObj();
                    RawImage[MyNum].enabled = false;
                    NameText01[MyNum].text = "NPC";
                    PlayerTag[MyNum].SetActive(true);
                }
            }).AddTo(this);
    }
    #endregion
    #region SetUI
    /// <summary>
    /// Binds the actor and slot without hiding the other slots. Ours actors get the owner's icon
    /// and the player's name. Others are labelled NPC, moved in sibling order, and start
    /// ActiveReady.
    /// </summary>
    public void SetUI(Actor actor, int num, PhotonPlayer player, PhotonView photonView)
    {
        MyActor = actor;
        MyNum = num;
        // MyActor.photonView.owner must be non-null here, since its custom properties are read
        // unconditionally.
        NowUserIconID = lobbyStr.GetPlayerIconID(MyActor.photonView.owner.customProperties);
        PlayerTag[num].SetActive(true);
        if (actor.Status.PartyType == PartyType.Ours)
        {
            UserIcon[MyNum].gameObject.SetActive(true);
            this.AssetLoadController.DestroyAssetLoadObj();
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(RawImage[MyNum], (int)AssetIconLoader.ASSET_TYPE.EVENT_PROFILE_ICON, lobbyStr.GetPlayerIconID(MyActor.photonView.owner.customProperties));
            NameText01[MyNum].text = player.name;
        }
        else
        {
            this.GetComponent<RectTransform>().SetSiblingIndex(Singleton<BattleLobbyDataManager>.Instance.GetReveaceMyPosZ(num));
            this.AssetLoadController.DestroyAssetLoadObj();
            RawImage[MyNum].enabled = false;
            NameText01[MyNum].text = "NPC";

            StopCoroutine("ActiveReady");
            StartCoroutine("ActiveReady");
        }
    }
    #endregion
    #region UpdateUI
    /// <summary>
    /// Like SetUI, but it hides all four tags first, so a slot change leaves only the new slot
    /// visible. FixedUpdate calls it for NPC actors whose computed slot differs from MyNum.
    /// </summary>
    public void UpdateUI(Actor actor, int num, PhotonPlayer player, PhotonView photonView)
    {
        MyActor = actor;
        MyNum = num;
        NowUserIconID = lobbyStr.GetPlayerIconID(MyActor.photonView.owner.customProperties);
        for (int i = 0; i < PlayerTag.Length; i++)
        {
            PlayerTag[i].SetActive(false);
        }

        // For the master client's Ours actor the slot's ready icon is hidden, matching the
        // subscription, which never shows ready for the master client.
        if (actor.Status.PartyType == PartyType.Ours && player.isMasterClient)
        {
            for (int i = 0; i < ReadyIcons.Length; i++)
            {
                ReadyIcons[MyNum].SetActive(false);
            }
        }

        PlayerTag[num].SetActive(true);
        if (actor.Status.PartyType == PartyType.Ours)
        {
            UserIcon[MyNum].SetActive(true);
            this.AssetLoadController.DestroyAssetLoadObj();
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(RawImage[MyNum], (int)AssetIconLoader.ASSET_TYPE.EVENT_PROFILE_ICON, lobbyStr.GetPlayerIconID(MyActor.photonView.owner.customProperties));
            NameText01[MyNum].text = player.name;
        }
        else
        {
            this.GetComponent<RectTransform>().SetSiblingIndex(Singleton<BattleLobbyDataManager>.Instance.GetReveaceMyPosZ(num));
            NameText01[MyNum].text = "NPC";
            this.AssetLoadController.DestroyAssetLoadObj();
            RawImage[MyNum].enabled = false;
            StopCoroutine("ActiveReady");
            StartCoroutine("ActiveReady");
        }
    }
    #endregion

    #region SetPlayerTagPos（UI座標の指定だと思われるが。。）
    /// <summary>
    /// Scales a vertical offset by 1.775 divided by the screen's width/height ratio. At 1136×640
    /// (ratio 1.775) y is unchanged; at ratio 2.0 an offset of 200 becomes 177.5, so wider screens
    /// get a smaller lift.
    /// </summary>
    private float getYposition(float y)
    {
        float nAspect = (float)Screen.width / (float)Screen.height;
        float fRate = 1.775f;
        return y * (fRate / nAspect);
    }
    /// <summary>
    /// Projects the target's world position through UnitCamera to viewport coordinates and scales
    /// them to pixels; viewport (0.5, 0.5) on 1136×640 gives (568, 320). It then converts that to
    /// PlayerName's local position under its parent via UnitUICamera, and lifts the tag by 200 ×
    /// the target's AllyActor UnitSize, aspect-adjusted. The target must carry a Battle.AllyActor.
    /// </summary>
    public void SetPlayerTagPos(GameObject target, GameObject target2)
    {
        this.target = target;

        Vector3 characterScrPosision = new Vector3();

        characterScrPosision = Singleton<BattleLobbyObject>.Instance.UnitCamera.WorldToViewportPoint(target.transform.position);
        characterScrPosision = new Vector2(characterScrPosision.x * Screen.width, characterScrPosision.y * Screen.height);
        PlayerName.transform.localPosition = Singleton<BattleLobbyDataManager>.Instance.GetObjectlocalPosition(PlayerName.transform.parent.GetComponent<RectTransform>(), characterScrPosision, Singleton<BattleLobbyObject>.Instance.UnitUICamera);
        PlayerName.transform.localPosition += new Vector3(0, getYposition(200 * target.GetComponent<Battle.AllyActor>().UnitSize), 0);
    }
    #endregion

    #region ActiveReady

    /// <summary>
    /// Waits frame by frame until IsSet becomes true, then turns on the ready icon for MyNum and
    /// turns off every other slot's icon. It is started by name so that
    /// StopCoroutine("ActiveReady") can cancel a pending wait.
    /// </summary>
    IEnumerator ActiveReady()
    {
        while (!IsSet)
        {
            yield return 0;
        }
        for (int i = 0; i < ReadyIcons.Length; i++)
        {

            if (i == MyNum)
            {
                ReadyIcons[i].SetActive(true);
            }
            else
            {
                ReadyIcons[i].SetActive(false);
            }
        }
    }
    #endregion

    #region MakeChatUI
    /// <summary>
    /// Replaces this tag's chat balloon with a new one. The old balloon is destroyed even when no
    /// actor is bound. The new one is parented under the shared ChatUIObj, coloured by the sender's
    /// Photon ID, and handed to ChatMove to follow this tag and the actor, offset by UnitSize.
    /// </summary>
    public void MakeChatUI(string mes, PhotonMessageInfo mi)
    {
        if (NowChatUI != null)
        {
            Destroy(NowChatUI);
        }

        if(this.MyActor == null)
        {
            return;
        }
        var chatUI = Instantiate(Chat);
        chatUI.transform.parent = Singleton<BattleLobbyObject>.Instance.ChatUIObj.transform;
        chatUI.transform.localScale = Vector3.one;
        // The z is 10 less than the actor's local z, e.g. 5 gives -5; x and y come from the first
        // default position.
        chatUI.transform.localPosition = new Vector3(defPos[0].x, defPos[0].y, this.MyActor.gameObject.transform.localPosition.z + -10.0f);

        // プレーヤーによってチャットの色変更
        ChatBalloonController cBallon = chatUI.GetComponent<ChatBalloonController>();
        var color = Singleton<BattleLobbyDataManager>.Instance.GetChatLogColor(mi.sender.ID);
        cBallon.SetMessage(mes, color, MyNum);

        // 追従元のUIを指定する
        chatUI.GetComponent<ChatMove>().LobbyUI = gameObject;

        // 吹き出しの位置にカメラを設定
        chatUI.GetComponent<ChatMove>().SetCamera(Singleton<BattleLobbyObject>.Instance.UnitUICamera);
        chatUI.GetComponent<ChatMove>().Init(this.MyActor.gameObject, new Vector2(0, this.MyActor.UnitSize));
        NowChatUI = chatUI;
    }
    #endregion

    #region ActiveChatUI

    /// <summary>
    /// Restarting the coroutine means a new message resets the 10-second display instead of running
    /// two fades on the same object.
    /// </summary>
    public void ActiveChatUI(string mes)
    {
        StopCoroutine("ActiveChatUICoroutine");
        StartCoroutine("ActiveChatUICoroutine", mes);
    }

    // ロビーに移動した時にチャット内容表示したいけど・・文字数少！
    IEnumerator ActiveChatUICoroutine(string mes)
    {
        // Works on the Chat object itself, not an instance, showing a one-line preview. Messages
        // over 12 characters keep their first 12 plus "...", so a 20-character message shows 15
        // characters.
        var image = Chat.GetComponent<Image>();
        var text = Chat.transform.FindChild("Text").GetComponent<Text>();
        string str = mes;
        if (mes.Length > 12)
        {
            str = mes.Substring(0, 12) + "...";
        }
        Chat.transform.FindChild("Text").GetComponent<Text>().text = str;

        image.color = new Color(
                image.color.r,
                image.color.g,
                image.color.b,
                1.0f);
        text.color = new Color(
                text.color.r,
                text.color.g,
                text.color.b,
                1.0f);
        Chat.SetActive(true);

        // 少し表示したら薄くして消す
        yield return new WaitForSeconds(10f);
        // After the 10-second hold, alpha drops by 0.2 per frame, so from 1.0 it reaches zero in
        // about five or six frames. The loop ends only when both image and text are transparent.
        float speed = 0.2f;
        while (true)
        {
            if (image.color.a <= 0 && text.color.a <= 0)
                break;
            image.color = new Color(
                image.color.r,
                image.color.g,
                image.color.b,
                image.color.a - speed);
            text.color = new Color(
                text.color.r,
                text.color.g,
                text.color.b,
                text.color.a - speed);
            yield return 0;
        }
        Chat.SetActive(false);
    }
    #endregion
    #region OnDestroy
    /// <summary>
    /// Destroys the shared ring object held by BattleLobbyObject when this tag is destroyed during
    /// normal play. It skips this if Awake never ran, during application quit, or while the game
    /// scene is changing.
    /// </summary>
    void OnDestroy()
    {
        if (manager == null)
        {
            return;
        }

        if (isQuiting || GMSingleton<GameManager>.Instance.GameScene.isChanging)
        {
            return;
        }
        if (Singleton<BattleLobbyObject>.Instance.nowRingObj != null)
        {
            Destroy(Singleton<BattleLobbyObject>.Instance.nowRingObj);
        }

    }
    #endregion
    #region OnAppliicationQuit
    void OnApplicationQuit()
    {
        this.isQuiting = true;
    }
    #endregion
    #region FixedUpdate
    /// <summary>
    /// Repositions the tag every fixed step while the actor has a model. For NPC parties the slot
    /// is the party value plus the player count minus one, clamped to the last tag. For example, a
    /// party value of 2 with 3 players gives 4, clamped to 3 with four tags. UpdateUI runs only
    /// when the result differs from MyNum.
    /// </summary>
    void FixedUpdate()
    {
        if (this.MyActor != null && this.MyActor.ModelTransform != null)
        {
            SetPlayerTagPos(this.MyActor.gameObject, this.MyActor.ModelTransform.gameObject);

		    // The first positioning starts WaitView once, so visuals turn on only after the tag
		    // has a real position.
		    if(firstFlag)
		    {
                StartCoroutine(WaitView());
		        firstFlag = false;
		    }
        }

        if (this.MyActor != null && this.MyActor.ModelTransform != null && this.MyActor.photonView != null && this.MyActor.photonView.owner != null)
        {
            if (MyActor.Status.PartyType == PartyType.NPC_A || MyActor.Status.PartyType == PartyType.NPC_B || MyActor.Status.PartyType == PartyType.NPC_C)
            {
                if (MyNum != (int)MyActor.Status.PartyType + (PhotonNetwork.playerList.Length - 1))
                {
                    int num = (int)MyActor.Status.PartyType + (PhotonNetwork.playerList.Length - 1);
                    if ((int)MyActor.Status.PartyType + (PhotonNetwork.playerList.Length - 1) >= PlayerTag.Length)
                    {
                        num = PlayerTag.Length - 1;
                    }
                    UpdateUI(this.MyActor, num, this.MyActor.photonView.owner, this.MyActor.photonView);
                }
            }
        }
    }
    #endregion
    #region Utility

    /// <summary>
    /// 表示機能をオンオフします。
    /// </summary>
    /// <param name="flag"></param>
    private void SetViewEnable(bool flag)
    {
        // Passing true includes inactive children, so slots hidden right now also get the setting.
        var images = this.gameObject.GetComponentsInChildren<Image>(true);
        foreach (var image in images)
        {
            image.enabled = flag;
        }
        var rawImages = this.gameObject.GetComponentsInChildren<RawImage>(true);
        foreach (var rawIamge in rawImages)
        {
            rawIamge.enabled = flag;
        }
        var sprites = this.gameObject.GetComponentsInChildren<Text>(true);
        foreach (var sprite in sprites)
        {
            sprite.enabled = flag;
        }
    }

    /// <summary>
    /// フレーム分待ってViewの表示オンにします。
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitView()
    {
        // Waits one fixed step after the first SetPlayerTagPos before showing anything.
        yield return new WaitForFixedUpdate();
        SetViewEnable(true);
    }
    #endregion
}
}
