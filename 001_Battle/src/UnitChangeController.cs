/*
 * Drives the party editing screen. It keeps a working copy of the player's parties and shows the
 * centered party with its unit models. It sends the whole set to the server's party save endpoint
 * on saving, or before a footer scene change when the copy differs. Awake builds a sub camera,
 * instantiates the model under it and wires the buttons through Set. Start waits for GameManager
 * before wiring the footer, and Update polls the banner's centered index to redraw and recomputes
 * whether the copy differs from GameDataManager's party data. Edits from the unit list, leader
 * selection and model drags all write into the copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnitDetail;
using UnityEngine.SceneManagement;

using UniRx;

public class UnitChangeController : MonoBehaviourCustom
{
    
    /// <summary>
    /// Id of the party marked current in the user data; Set reads it and GetPartyNum turns it into
    /// a banner index.
    /// </summary>
    private long currentPartyId;

    public GameObject UnitListPrefab;
    public UnitListController UnitList = null;
    public UnitPartyController UnitParty;
    public ScrollCenterController PartyScrollCenter;
    public PartyChangePop ChangePop = null;
    public Button SaveButton;

    public GameObject UnitModelPrefab;
    public UnitChangeModelController UnitModelController;
    public UnitFocusIconController FocusIconController;

    GameObject CameraObj;//Camera用のゲームオブジェクト
    Camera SubCamera;//サブカメラカメラ

    public Button PlayerUnitChange;
    public Button PlayerUnitCancel;

    /// <summary>
    /// Optional hook; when set, SaveParty calls it instead of posting to the server.
    /// </summary>
    public UnityEngine.Events.UnityAction SaveAction;
    public UnityEngine.Events.UnityAction CloseList;
    public UnityEngine.Events.UnityAction OpenList;

    /// <summary>
    /// Transparent full-screen blocker shown while a model drag is in progress.
    /// </summary>
    public GameObject Touchinvalid;

    /// <summary>
    /// True in the normal view and false while the player is choosing a leader; the model
    /// controller receives it as its drag flag.
    /// </summary>
    private bool Playerunit = true;//プレイヤーユニットが動くかどうか

    public Button PartyLeftArrow;
    public Button PartyRightArrow;

    /// <summary>
    /// Cached result of ChangeFlagCompare, refreshed by Update; the save paths send nothing while
    /// it is false.
    /// </summary>
    private bool changeFlag = true;


    /// <summary>
    /// Working copy of all parties; every edit on this screen goes here, and ChangeFlagCompare
    /// measures it against GameDataManager's party data.
    /// </summary>
    List<PartyData> CloneParty = null;
    List<UserUnitData> CloneUserunit = null;

    /// <summary>
    /// Centered banner index that was last drawn; Update redraws when the scroller's ObjNum moves
    /// away from it.
    /// </summary>
    int Num;
    /// <summary>
    /// Index centered before the last arrow move, kept so the party object it showed can be hidden
    /// once scrolling finishes.
    /// </summary>
    int OldCenterNum;

    public UnitMoveUIController UnitMove;

    // Use this for initialization
    void Awake()
    {
        Num = GetPartyNum(currentPartyId);
        // SetSubCamera must run before Set, because InitModel parents the model under SubCamera.
        SetSubCamera();
        Set();
    }

    void SetSubCamera()
    {
        //コンポーネント「Camera」をゲームオブジェクトにアタッチする
        CameraObj = new GameObject("SubCamera");
        CameraObj.transform.position = new Vector3(0, -100, -50);
        CameraObj.transform.localScale = Vector3.one;
        CameraObj.transform.localRotation = Quaternion.identity;
        SubCamera = CameraObj.AddComponent<Camera>();
        // Clears only depth, so it draws its models over whatever earlier cameras left in the
        // colour buffer; Unity renders cameras in ascending depth, and SetSubCameraDepth can move
        // it from -5.
        SubCamera.clearFlags = CameraClearFlags.Depth;
        SubCamera.orthographic = true;
        SubCamera.depth = -5f;
    }
    public void SetUnitModel(Camera UICamera)
    {
        Canvas ParentCanvas = transform.root.GetComponent<Canvas>();
        UnitModelController.Init(ParentCanvas, UnitMove.unitmove);
        // leaderIndex is one-based while the circle takes a slot index, so leaderIndex 1 marks
        // slot 0.
        UnitModelController.SetLeaderCircle(CloneParty[PartyScrollCenter.ObjNum].leaderIndex-1);
    }

    public void SetSubCameraDepth(float depth)
    {
        SubCamera.depth = depth;
    }

    //--
    public void Set()
    {
        InitModel();
        
        //初期部隊番号の取得
        currentPartyId = Singleton<GameDataManager>.Instance.userData.CurrentPartyId;
        // Centers the banner on the current party; an id that is not found falls back to index 0.
        PartyScrollCenter.CenterObjNum = GetPartyNum(currentPartyId);

        //クローンの作成
        SetClone();

        PartyScrollCenter.initBanner();
        // Num and OldCenterNum start equal to the centered index, so Update does not redraw on the
        // first frame.
        Num = PartyScrollCenter.ObjNum;
        OldCenterNum = Num;

        UnitParty.Init();
        UnitParty.SetParty(PartyScrollCenter.ObjNum, CloneParty[PartyScrollCenter.ObjNum], Singleton<GameDataManager>.Instance.userUnitData.Data);
        UnitParty.SetPartyName();

        // Both handlers flip Playerunit; the change button enters leader selection and the cancel
        // button leaves it.
        UnitParty.PlayerUnitChange.OnClickAsObservable()
            .Subscribe(_ =>
            {
                PlayerUnitChangeButton();
            });
        UnitParty.PlayerUnitCancel.OnClickAsObservable()
        .Subscribe(_ =>
           {
               PlayerUnitChangeCancel();
           });


        FocusIconController.Set(CloneParty[Num]);

        //セーブ関数登録
        SaveButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                StartCoroutine(SaveParty());
            });

        // Where drops clicks during multi-touch or while Escape is held, and First().Repeat()
        // resubscribes after each accepted click so the handler runs once per click.
        PartyLeftArrow.OnClickAsObservable().Where(x => Input.touchCount < 2
                                                && !Input.GetKey(KeyCode.Escape))
                                                .First()
                                                .Repeat()
                                                .Subscribe(x =>
        {
            OldCenterNum = PartyScrollCenter.ObjNum;
            // The left arrow calls MoveRight; the leader circle and party view are then read from
            // the clone at ObjNum, and Update redraws the rest when it sees Num differ.
            PartyScrollCenter.MoveRight();

            UnitModelController.SetLeaderCircle(CloneParty[PartyScrollCenter.ObjNum].leaderIndex - 1);
            
            UnitParty.SetParty(PartyScrollCenter.ObjNum, CloneParty[PartyScrollCenter.ObjNum], Singleton<GameDataManager>.Instance.userUnitData.Data);
        });

        PartyRightArrow.OnClickAsObservable().Where(x => Input.touchCount < 2
                                                && !Input.GetKey(KeyCode.Escape))
                                                .First()
                                                .Repeat()
                                                .Subscribe(x =>
        {
            OldCenterNum = PartyScrollCenter.ObjNum;
            // Mirror of the left arrow handler, using MoveLeft.
            PartyScrollCenter.MoveLeft();

            UnitModelController.SetLeaderCircle(CloneParty[PartyScrollCenter.ObjNum].leaderIndex - 1);
            
            UnitParty.SetParty(PartyScrollCenter.ObjNum, CloneParty[PartyScrollCenter.ObjNum], Singleton<GameDataManager>.Instance.userUnitData.Data);
        });

        // After the scroll ends, the party object centered before the move is hidden unless the
        // move landed back on it.
        PartyScrollCenter.OnFinished.AddListener(() =>
        {
            if (OldCenterNum != PartyScrollCenter.ObjNum)
            {
                UnitParty.PartyObj[OldCenterNum].gameObject.SetActive(false);
            }
        });

        //セーブボタンのテキストの変更
        Text SaveText = SaveButton.GetComponentInChildren<Text>();
        // In the scene named Unit the button is hidden and Update enables it only when there are
        // unsaved changes; in other scenes it gets the second label and stays enabled.
        if (SceneManager.GetActiveScene().name == "Unit")
        {
            SaveText.text = "保存";
            SaveButton.gameObject.SetActive(false);
        }
        else
        {
            SaveText.text = "出撃";
        }
    }

    void OnDestroy()
    {
        // ChangePop, Touchinvalid and CameraObj are either root objects or parented under the
        // footer's parent, so they are not destroyed with this object and are removed here; the
        // footer is reset because SetChangeSceneEvent stored subscriptions on it that start
        // coroutines here.
        FooderController ResultFooder = FooderController.Instance;
        if (ResultFooder != null)
        {
            ResultFooder.Clear();
            ResultFooder.Init();
        }
        if (ChangePop != null)
        {
            Destroy(ChangePop.gameObject);
        }

        if (Touchinvalid != null)
        {
            Destroy(Touchinvalid);
        }

        if (CameraObj != null)
        {
            Destroy(CameraObj);
        }
    }

    void InitTouchinvalid()
    {
        // An Image with alpha 0 stays invisible but, with raycastTarget at its default, still
        // takes pointer hits, so while active it swallows touches.
        Touchinvalid = new GameObject("Touchinvalid");
        RectTransform ChildRect = Touchinvalid.AddComponent<RectTransform>();
        Image ChildImage = Touchinvalid.AddComponent<Image>();
        ChildImage.color = new Color(0, 0, 0, 0);
        ChildRect.SetParent(FooderController.Instance.transform.parent);
        ChildRect.localPosition = Vector3.zero;
        ChildRect.localScale = Vector3.one;
        // Anchors from 0 to 1 with sizeDelta zero stretch it to exactly the parent's rectangle.
        ChildRect.anchorMax = Vector2.one;
        ChildRect.anchorMin = Vector2.zero;
        ChildRect.pivot = new Vector2(0.5f, 0.5f);
        ChildRect.sizeDelta = Vector2.zero;
        // Starts hidden; UnitModelMove shows it and UnitModelStop hides it.
        Touchinvalid.SetActive(false);
    }

    public UnitDetailManager DetailInstance()
    {
        // Creates the unit list on first use.
        return UnitListInstance().DetailInstance();
    }

    void InitModel()
    {
        GameObject obj = (GameObject)Instantiate(UnitModelPrefab, Vector3.zero, Quaternion.identity);
        obj.transform.SetParent(SubCamera.gameObject.transform);
        // With identity rotation the camera looks along +z, so local z 10 places the model 10
        // units in front of it.
        obj.transform.localPosition = new Vector3(0, 0, 10);
        obj.transform.localScale = Vector3.one;
        UnitModelController = obj.GetComponent<UnitChangeModelController>();
        // Back reference the model controller uses to reach this controller.
        UnitModelController.Controller = this;
    }

    void InitChangePop()
    {
        // Reparented out of this hierarchy, which is why OnDestroy destroys it separately.
        ChangePop.gameObject.transform.SetParent(FooderController.Instance.transform.parent);
        RectTransform ChildRect = ChangePop.GetComponent<RectTransform>();
        ChildRect.localPosition = Vector3.zero;
        ChildRect.localScale = Vector3.one;
        ChildRect.sizeDelta = Vector2.zero;
    }

    void initUnitList()
    {
        GameObject obj = Instantiate(UnitListPrefab);
        RectTransform ChildRect = obj.GetComponent<RectTransform>();
        ChildRect.SetParent(this.gameObject.transform);
        ChildRect.localPosition = Vector3.zero;
        ChildRect.localScale = Vector3.one;
        ChildRect.sizeDelta = Vector2.zero;
        // Activating once lets the prefab's Awake run; the list then stays hidden until
        // UnitListOpen shows it.
        obj.SetActive(true);
        obj.SetActive(false);
        UnitList = obj.GetComponent<UnitListController>();

        // The request is built from the party centered when the list is first created; SetPrivUnit
        // later passes the current centered party explicitly.
        UnitListController.Request request = new UnitListController.Request(Singleton<GameDataManager>.Instance.userUnitData.Data, CloneParty[PartyScrollCenter.CenterObjNum]);
        request.ChangeCallback += (UnitListController.Response response) =>
        {
            UnitListClose();
        };
        request.RemoveCallback += (UnitListController.Response response) =>
        {   
            BackButtonManager.Instance.PushBackButton();
        };
        request.sceneType = UnitListController.SceneType.Solo;
        UnitList.SetUserUnitData(request);
    }

    public UnitListController UnitListInstance()
    {
        // Lazy creation: any caller, including DetailInstance and PartyAndUnitListUpdate, builds
        // the list if it does not exist yet.
        if (UnitList == null)
        {
            initUnitList();
        }
        return UnitList;
    }

    IEnumerator Start()
    {
        // Footer wiring waits until GameManager reports IsStarted, polling once per frame.
        GMSingleton<GameManager>.Instantiate();
        while (!GMSingleton<GameManager>.Instance.IsStarted)
        {
            yield return null;
        }
        SetChangeSceneEvent();
    }

    public void UnitModelMove(float[] lenge,float targetlenge,int targetIndex)
    {
        // The drag values from the model are forwarded to both the party view and the focus icons,
        // and the touch blocker stays up until UnitModelStop.
        UnitParty.Move(lenge,PartyScrollCenter.ObjNum);
        FocusIconController.PanelMove(lenge, targetIndex, targetlenge);
        Touchinvalid.SetActive(true);
    }

    public void UnitModelStop(int targetIndex,float targetlenge)
    {
        UnitParty.Stop(PartyScrollCenter.ObjNum);
        FocusIconController.Stop(targetIndex,targetlenge);
        Touchinvalid.SetActive(false);
    }

    int GetPartyNum(long ID)
    {
        // Linear search by id: with ids 10, 20, 30, id 20 gives index 1, and an unknown id such as
        // 99 gives 0, the first party.
        int i = 0;
        foreach (PartyData party in Singleton<GameDataManager>.Instance.partyData.Data)
        {
            if (party.id == ID)
            {
                return i;
            }
            i++;
        }
        return 0;
    }

    private void SetChangeSceneEvent()
    {
        FooderController footer = FooderController.Instance;
        footer.Clear();
        // Each subscription is stored in the footer's dispose fields so the footer can end it
        // later.
        footer.homeDispose = setFooterButton(footer.homeButton, SCENE_NAME.Mypage);
        footer.storyDispose = setFooterButton(footer.storyButton, SCENE_NAME.Solo);
        footer.multiDispose = setFooterButton(footer.multiButton, SCENE_NAME.MultiLoby);
        footer.unitDispose = setFooterButton(footer.unitButton, SCENE_NAME.Unit);
        footer.gachaDispose = setFooterButton(footer.gachaButton, SCENE_NAME.Gacha);
        footer.otherDispose = setFooterButton(footer.otherButton, SCENE_NAME.Other);
        footer.guildDispose = setFooterButton(footer.guildButton, SCENE_NAME.Guild);
    }

    private IDisposable setFooterButton(Button button, SCENE_NAME sceneName)
    {
        // Clicks pass only when the UI accepts a press and the target differs from the current
        // scene; First().Repeat() re-arms the button after each click.
        return button.OnClickAsObservable().Where(_ => {
            return GameUIManager.Instance.IsButtonPushOk() && !(GameSceneManager.Instance.nowSceneName == sceneName);
        })
        .First().Repeat().Subscribe(_ =>
        {
            StartCoroutine(ChangeSceneAction(button, sceneName));
        });
    }


    /// <summary> パーティを保存する </summary>
    public IEnumerator SaveParty()
    {
        // Unit.unitoyaSaveで保存が必要なので、Colbackに設定させる
        if (SaveAction != null)
        {
            // With a hook set, the server post is skipped entirely and the hook does the saving.
            SaveAction();
            yield break;
        }


        // Nothing is sent when the clone matches the stored data.
        if (changeFlag == true)
        {
            GameObject dialog = null;//ダウンロードダイアログのインスタンス
            GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            // Posts the full clone set built by SetPartyChange and polls once per frame until the
            // request is done.
            string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/party/save", null, true);
            using (var response = Singleton<NetworkManager>.Instance.Download(Url, SetPartyChange(), true, true, null, true))
            {
                while (!response.IsDone)
                {
                    yield return null;
                }
                // Every party banner is redrawn from the clone once the request finishes.
                UnitParty.SetParty(CloneParty, Singleton<GameDataManager>.Instance.userUnitData.Data);
                Destroy(dialog);
            }
            // The loading window is removed after the using block has disposed the response.
            GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
        }
    }

    /// <summary>
    /// footer.ChangeScene() は変更したクラスも破壊する
    /// </summary>
    public IEnumerator ChangeSceneAction(Button button, SCENE_NAME sceneName)
    {
        FooderController footer = FooderController.Instance;
        // With changes, the parties are saved first and the scene changes only after the request
        // finishes; without changes it goes straight to ChangeScene.
        if (changeFlag == true)
        {
            GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/party/save", null, true);
            using (var response = Singleton<NetworkManager>.Instance.Download(Url, SetPartyChange(), true, true, null, true))
            {
                while (!response.IsDone)
                {
                    yield return null;
                }
                footer.Clear();
                footer.Init();
                // Back button events registered by this screen are dropped before leaving.
                BackButtonManager.Instance.ButtonListClear();
                footer.ChangeScene(button, sceneName);
                GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }
        else
        {
            footer.Clear();
            footer.Init();
            footer.ChangeScene(button, sceneName);
        }
    }

    /// <summary>
    /// The footer is reset before saving; after the request the clone is re-copied from
    /// GameDataManager's party data and the centered party redrawn.
    /// </summary>
    public IEnumerator StorySaveParty()
    {
        FooderController footer = FooderController.Instance;
        footer.Clear();
        footer.Init();
        if (changeFlag == true)
        {

            GameObject dialog = null;//ダウンロードダイアログのインスタンス

            GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/party/save", null, true);
            using (var response = Singleton<NetworkManager>.Instance.Download(Url, SetPartyChange(), true, true, null, true))
            {
                while (!response.IsDone)
                {
                    yield return null;
                }
                SetClone();
                UnitParty.SetParty(PartyScrollCenter.ObjNum, CloneParty[PartyScrollCenter.ObjNum], Singleton<GameDataManager>.Instance.userUnitData.Data);
                Destroy(dialog);


                
            }
            GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();

            // Update recomputes changeFlag from ChangeFlagCompare, so this false holds only while
            // the comparison also finds no change.
            changeFlag = false;
        }
    }

    public bool GetChangeFlag()
    {
        // Recomputed on each call rather than read from the cached changeFlag, so it is current
        // even before Update runs.
        return ChangeFlagCompare();
    }

    void SetClone()
    {
        CloneParty = Singleton<GameDataManager>.Instance.partyData.PartyDataClone();
    }

    public void SetPrivUnit(int formationIndex, UserUnitData data)
    {
        // Works on the clone of the centered party, then opens the list and passes data on to it.
        UnitListInstance().SetPrivUnit(formationIndex, CloneParty[PartyScrollCenter.ObjNum], data);
        UnitListOpen(data);
    }

    public PartyData GetPartyData()
    {
        return CloneParty[PartyScrollCenter.ObjNum];
    }

    public void SetPlayerUnit(long id)
    {
        // The leader is set by unit id on the clone, and leaderIndex is read back for the
        // one-based circle slot.
        CloneParty[PartyScrollCenter.ObjNum].SetleaderIndex(id);
        UnitParty.SetLeader(PartyScrollCenter.ObjNum);
        UnitModelController.SetLeaderCircle(CloneParty[PartyScrollCenter.ObjNum].leaderIndex-1);
    }

    //プレイヤーユニット変更ボタン
    void PlayerUnitChangeButton()
    {
        // Playerunit becoming false enters leader selection; leaving it is done by
        // PlayerUnitChangeCancel.
        Playerunit = !Playerunit;
        if (!Playerunit)
        {
            
            SetLastSibling();
            PlayerUnitChange.gameObject.SetActive(false);
            UnitParty.PartyName.interactable = false;
            PlayerUnitCancel.transform.parent.gameObject.SetActive(true);
            FocusIconController.ActiveFocusIcon(CloneParty[PartyScrollCenter.ObjNum].GetleaderId(CloneParty[PartyScrollCenter.ObjNum].leaderIndex), true);
            // During selection the back button runs the cancel.
            BackButtonManager.Instance.SetEvent(this, PlayerUnitChangeCancel);
        }
        // The new flag goes to the model controller, so dragging is switched together with the
        // mode.
        UnitModelController.SetModelDragFlag(Playerunit);
    }

    public void PlayerUnitChangeCancel()
    {
        Playerunit = !Playerunit;
        // Later SetAsLastSibling calls draw on top, so the blocker goes first, then the move UI,
        // then the party view's own reorder.
        Touchinvalid.transform.SetAsLastSibling();
        UnitMove.transform.SetAsLastSibling();

        UnitParty.SetLastSibling();
        PlayerUnitChange.gameObject.SetActive(true);
        UnitParty.PartyName.interactable = true;
        PlayerUnitCancel.transform.parent.gameObject.SetActive(false);
        FocusIconController.ActiveFocusIcon(CloneParty[PartyScrollCenter.ObjNum].GetleaderId(CloneParty[PartyScrollCenter.ObjNum].leaderIndex), false);
        UnitModelController.SetModelDragFlag(Playerunit);
    }


    /// <summary>
    /// Hides the models and party view, shows the list, routes the back button to UnitListClose and
    /// fires the OpenList hook.
    /// </summary>
    public void UnitListOpen()
    {
        UnitModelController.gameObject.SetActive(false);
        UnitListSetActive(true);
        UnitPartySetActive(false);
        UnitListInstance().SetUnitList();
        BackButtonManager.Instance.SetEvent(this, UnitListClose);
        if(OpenList != null)
        {
            OpenList();
        }
    }

    /// <summary>
    /// Same as the parameterless UnitListOpen, but data is passed to the list's SetUnitList.
    /// </summary>
    public void UnitListOpen(UserUnitData data)
    {
        UnitModelController.gameObject.SetActive(false);
        UnitListSetActive(true);
        UnitPartySetActive(false);
        UnitListInstance().SetUnitList(data);
        BackButtonManager.Instance.SetEvent(this, UnitListClose);
        if (OpenList != null)
        {
            OpenList();
        }
    }

    public void UnitListClose()
    {
        UnitModelController.gameObject.SetActive(true);
        UnitListSetActive(false);
        UnitPartySetActive(true);
        // List edits land in the clone, so the party view, models and focus icons are redrawn from
        // it on close.
        UnitParty.SetParty( PartyScrollCenter.ObjNum, CloneParty[PartyScrollCenter.ObjNum],Singleton<GameDataManager>.Instance.userUnitData.Data);
        UnitModelController.ModelUpdate();
        FocusIconController.Set(CloneParty[PartyScrollCenter.ObjNum]);
        if (CloseList != null)
        {
            CloseList();
        }
    }

    public void UnitChenge(UserUnitData data)
    {
        ChangePop.SetChange(data);
    }

    public void UnitRemove()
    {
        // The list closes only when the popup reports that the removal went through; the last back
        // event is removed in both cases.
        if (ChangePop.UnitRemove())
        {
            UnitListClose();
        }
        BackButtonManager.Instance.DeleteLastEvent();
    }

    void UnitListSetActive(bool flag)
    {
        UnitListInstance().gameObject.SetActive(flag);
    }
    void UnitPartySetActive(bool flag)
    {
        UnitParty.gameObject.SetActive(flag);
    }

    public void PartyAndUnitListUpdate()
    {
        // Only the views that are currently active are refreshed; calling UnitListInstance creates
        // the list if it is missing.
        if (UnitListInstance().gameObject.GetActive())
        {
            UnitListInstance().UpdateItem();
        }
        if (UnitParty.gameObject.GetActive())
        {
            UpdateParty();
            UnitModelController.gameObject.SetActive(true);
            UnitModelController.Play();
        }
    }

    void UpdateParty()
    {
        UnitParty.UpdataParty();
    }

    void Update()
    {
        // Polls the scroller every frame, so swipes are caught as well as arrow clicks.
        if (Num != PartyScrollCenter.ObjNum)
        {
            updateParty();
        }
        // In the Unit scene the save button is enabled only when there are unsaved changes;
        // elsewhere it stays enabled.
        if(changeFlag != ChangeFlagCompare())
        {
            changeFlag = ChangeFlagCompare();
            if (SceneManager.GetActiveScene().name == "Unit")
            {
                SaveButton.interactable = changeFlag;
            }
            else
            {
                SaveButton.interactable = true;
            }
        }
    }

    void updateParty()
    {
        UnitModelController.ModelUpdate();
        
        FocusIconController.Set(CloneParty[PartyScrollCenter.ObjNum]);
        UnitParty.SetParty(PartyScrollCenter.ObjNum, CloneParty[PartyScrollCenter.ObjNum], Singleton<GameDataManager>.Instance.userUnitData.Data);
        UnitParty.SetPartyName();
        // Num is updated last, so the redraw happens once per change of the centered party.
        Num = PartyScrollCenter.ObjNum;
    }

    bool ChangeFlagCompare()
    {
        // A different centered party counts as a change even with no edits: if the current id is
        // 20 and the centered party's id is 10, this returns true.
        if (Singleton<GameDataManager>.Instance.partyData.Data[PartyScrollCenter.ObjNum].id != Singleton<GameDataManager>.Instance.userData.CurrentPartyId)
        {
            return true;
        }


        // Loops over the stored list's count and indexes CloneParty with the same i, so the clone
        // must have at least as many entries; the first difference in leader, name or any of the
        // four unit ids returns true.
        for (int i = 0; i < Singleton<GameDataManager>.Instance.partyData.Data.Count; i++)
        {
            if (CloneParty[i].leaderIndex != Singleton<GameDataManager>.Instance.partyData.Data[i].leaderIndex)
            {
                return true;
            }
            if (CloneParty[i].partyName != Singleton<GameDataManager>.Instance.partyData.Data[i].partyName)
            {
                return true;
            }
            if (CloneParty[i].unit01_id != Singleton<GameDataManager>.Instance.partyData.Data[i].unit01_id)
            {
                return true;
            }
            if (CloneParty[i].unit02_id != Singleton<GameDataManager>.Instance.partyData.Data[i].unit02_id)
            {
                return true;
            }
            if (CloneParty[i].unit03_id != Singleton<GameDataManager>.Instance.partyData.Data[i].unit03_id)
            {
                return true;
            }
            if (CloneParty[i].unit04_id != Singleton<GameDataManager>.Instance.partyData.Data[i].unit04_id)
            {
                return true;
            }
        }
        return false;
    }

    private Dictionary<string, string> SetPartyChange()
    {
        Dictionary<string, string> Post = new Dictionary<string, string>();

        // current_id is the centered party's id, so a save also switches the current party to the
        // one on screen.
        Post.Add("current_id", Singleton<GameDataManager>.Instance.partyData.Data[PartyScrollCenter.ObjNum].id.ToString());

        int i = 0;
        foreach(var item in CloneParty)
        {
            // Keys use the list index, so the first party gives parties[0][id] through
            // parties[0][unit04_id]; each party adds seven keys.
            Post.Add("parties[" + i + "][id]", item.id.ToString());
            Post.Add("parties[" + i + "][name]", item.partyName);
            Post.Add("parties[" + i + "][leader_index]", item.leaderIndex.ToString());
            Post.Add("parties[" + i + "][unit01_id]", item.unit01_id.ToString());
            Post.Add("parties[" + i + "][unit02_id]", item.unit02_id.ToString());
            Post.Add("parties[" + i + "][unit03_id]", item.unit03_id.ToString());
            Post.Add("parties[" + i + "][unit04_id]", item.unit04_id.ToString());
            i++;
        }
        return Post;
    }

    /// <summary>
    /// Writes the same fields as SetPartyChange into the caller's dictionary; Dictionary.Add throws
    /// ArgumentException if it already holds current_id or any of these parties keys.
    /// </summary>
    public Dictionary<string, string> SetQuestPartyChange(Dictionary<string, string> Post)
    {
        Post.Add("current_id", Singleton<GameDataManager>.Instance.partyData.Data[PartyScrollCenter.ObjNum].id.ToString());

        int i = 0;
        foreach (var item in CloneParty)
        {
            Post.Add("parties[" + i + "][id]", item.id.ToString());
            Post.Add("parties[" + i + "][name]", item.partyName);
            Post.Add("parties[" + i + "][leader_index]", item.leaderIndex.ToString());
            Post.Add("parties[" + i + "][unit01_id]", item.unit01_id.ToString());
            Post.Add("parties[" + i + "][unit02_id]", item.unit02_id.ToString());
            Post.Add("parties[" + i + "][unit03_id]", item.unit03_id.ToString());
            Post.Add("parties[" + i + "][unit04_id]", item.unit04_id.ToString());
            i++;
        }
        return Post;
    }

    public void SetUnitPartyData()
    {
        // Redraws every party from the clone.
        UnitParty.SetParty(CloneParty, Singleton<GameDataManager>.Instance.userUnitData.Data);
    }


    void SetLastSibling()
    {
        // Later calls end up on top, so the order is the cancel panel, then the focus icons, then
        // the move UI.
        PlayerUnitCancel.transform.parent.SetAsLastSibling();
        FocusIconController.transform.SetAsLastSibling();
        UnitMove.transform.SetAsLastSibling();
    }
}
