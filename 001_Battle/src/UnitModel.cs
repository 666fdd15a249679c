/*
 * Shows one party slot's 3D unit model and turns drag, drop, click and long-press input from a
 * UnitMove into calls on its controller. Set(id) loads a model through the coroutine started by
 * the name "SetModel", so that a newer Set can stop a pending load; id 0 marks an empty slot and
 * turns off dragging and interaction. The load adds a model, a shadow scaled by the unit's size
 * and, once per instance, a leader circle under the focus icon at index num. InitPosition places
 * the model over a UI focus icon, and PositionChange slides it sideways.
 */
using UnityEngine;
using System.Collections;
using UniRx;

public class UnitModel : MonoBehaviourCustom {
    public UnitChangeModelController Controller;
    UIAssetLoadController load;
    public Camera Subcamera;
    public int num;
    long ID;

    public bool isLeader;
    public UnitMove move;

    GameObject unitModel;

    public float position;
    public float SetPosition;

    public GameObject Shadow;
    public GameObject Circle;

    public GameObject CircleInstance;
    public GameObject ShadowInstance;

    private void Awake() {
        load = gameObject.AddComponent<UIAssetLoadController>();
    }

    public void Init(UnitMove move) {
        this.move = move;
        this.move.Drag.AsObservable()
            .Subscribe(_ => {
            Move();
        });
        this.move.Drop.AsObservable()
            .Subscribe(_ => {
            Controller.SetUnit();
        });
        this.move.target = gameObject;
        this.move.Click.AsObservable()
            .Subscribe(_ => {
            UnitClick();
        });
        this.move.Press.AsObservable()
            .Subscribe(_ => {
            // A long press opens the detail window only when dragging is on, which Set turns off
            // for an empty slot; the controller view is hidden and PartyAndUnitListUpdate is
            // passed as the window's callback.
            if (!move.DragTriger) return;
            this.Controller.gameObject.SetActive(false);
            Controller.Controller.DetailInstance().CreateUnitDetailWindow(Singleton<GameDataManager>.Instance.userUnitData.Data[ID]
            , Controller.Controller.PartyAndUnitListUpdate
            );
            this.move.DefaultStatus();
        });
    }

    public void InitPosition(GameObject focus) {
        Canvas canvas = focus.transform.root.GetComponent<Canvas>();
        InitPosition(canvas, focus);
    }

    public void InitPosition(Canvas canvas, GameObject focus) {
        Camera cam = Subcamera;
        RectTransform rectTransform = canvas.GetComponent<RectTransform>();
        Transform tr = focus.GetComponent<UnitFocusIcon>().Shadow.transform;
        Vector3 pos = tr.position;
        // Adding half the canvas size moves the origin from the canvas centre to its bottom-left
        // corner, and the ratio then converts canvas units to pixels. For example, with a 640x1136
        // canvas on a 1280x2272 screen, (-100, 200) becomes (220, 768) and then (440, 1536).
        pos.x += rectTransform.sizeDelta.x / 2;
        pos.y += rectTransform.sizeDelta.y / 2;
        pos = new Vector2(pos.x * (Screen.width / rectTransform.sizeDelta.x), pos.y * (Screen.height / rectTransform.sizeDelta.y));
        pos = cam.ScreenToWorldPoint(pos);
        // The z comes from the model's own position, and the model is raised by 0.2 above the
        // converted point.
        transform.position = new Vector3(pos.x, pos.y + 0.2f, transform.position.z);

    }

    public void Set(long id) {
        move.Subcamera = Subcamera;
        move.DragTriger = true;

        if (id != 0) {
            gameObject.SetActive(true);
            
            // If the same unit is already shown, it only replays Idle; ID already equals id, so
            // returning early skips nothing.
            if (id == ID && unitModel != null) {
                unitModel.GetComponent<Animation>().Play(UnitAnimName.Idle.ToString());
                return;
            }
            else if (unitModel != null) {
                DestroyModel();
            }
            // Stopping by name cancels a load still running from an earlier Set, so two models
            // cannot be built into one slot.
            this.StopCoroutine("SetModel");

            move.DragTriger = true;
            move.Interactable = true;

            load.DestroyAssetLoadParentObj();
            this.StartCoroutine("SetModel", id);
        }
        else {
            if (unitModel != null) {
                DestroyModel();
            }

            load.DestroyAssetLoadParentObj();

            this.StopCoroutine("SetModel");
            move.DragTriger = false;
            move.Interactable = false;
        }
        ID = id;
    }

    public void SetLeaderCircle(bool active) {
        if (CircleInstance != null) {
            CircleInstance.SetActive(active);
        }
    }

    /// <summary>
    /// Runs as a coroutine and checks IsDone once per frame until the bundle has loaded.
    /// </summary>
    IEnumerator SetModel(long id) {

        load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
        // ローダー作成
        GameObject loadObj = load.MakeAssetLoadingObj(load.LoadUIsize, transform);

        // ローダーが重なるので、ずらす
        loadObj.transform.localPosition += new Vector3(0f, 1f, 0f);
        UnitAssetPath unitAsset = new UnitAssetPath((int)id,0);
        UnitBundle unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnim(unitAsset, null, true);

        while (!unit.IsDone) { yield return 0; }

        unitModel = unit.InstantiateModel(true);
        unitModel.transform.parent = transform;
        unitModel.transform.localPosition = Vector3.zero;
        // The model is turned 180 degrees about Y.
        unitModel.transform.localRotation = Quaternion.Euler(0, 180, 0);

        //影作成
        ShadowInstance = Instantiate(Shadow) as GameObject;
        ShadowInstance.transform.SetParent(unitModel.transform.FindChild("shadow"));
        ShadowInstance.transform.localPosition = new Vector3(0, 0, 0);

        double size = Singleton<GameDataManager>.Instance.userUnitData.Data[id].unitDM.size;
        // The shadow is scaled by the unit's size on x and y, with z set to 0.
        ShadowInstance.transform.localScale = new Vector3((float)size, (float)size, 0);

        // ローダー破棄
        load.DestroyAssetLoadParentObj();

        //サークル（リーダーかどうか）
        if (CircleInstance != null) yield break;
        CircleInstance = Instantiate(Circle) as GameObject;
        CircleInstance.transform.SetParent(Controller.Controller.FocusIconController.Icon[num].transform);
        CircleInstance.transform.localPosition = new Vector3(0, -50, 0);
        CircleInstance.transform.localScale = Vector3.one;
        Vector2 circleSize = CircleInstance.GetComponent<RectTransform>().sizeDelta;
        // The circle's rect is multiplied by the unit's size; for example, 100x40 at size 1.5
        // becomes 150x60.
        CircleInstance.GetComponent<RectTransform>().sizeDelta = new Vector2(circleSize.x * (float)size, circleSize.y * (float)size);

        SetLeaderCircle(isLeader);
    }

    void DestroyModel() {

        Animation anim = unitModel.GetComponent<Animation>();
        AnimationClip clip = anim.GetClip(UnitAnimName.Idle.ToString());
        // The Idle clip and the Animation component are destroyed at once, before the model
        // itself.
        if (clip != null) DestroyImmediate(clip);

        if (anim != null) DestroyImmediate(anim);

        DestroyImmediate(unitModel);
    }

    public void ModelPlay() {
        if (unitModel == null) {
            // If there is no model yet, it is loaded again from the stored ID; with ID 0 this only
            // clears the slot.
            Set(ID);
        }
        else {
            unitModel.GetComponent<Animation>().Play(UnitAnimName.Idle.ToString());
        }
        
    }

    public void Move() {
        Controller.Move(num);
    }

    public void SetDragFlag(bool flag) {
        PartyData party = Controller.Controller.GetPartyData();

        move.DragTriger = flag;
        // An empty slot can never be dragged, whatever flag is passed.
        if(ID==0)move.DragTriger = false;
        move.DefaultStatus();

        move.Interactable = true;

        // When dragging is off, the party leader's slot cannot be used, so the leader cannot be
        // picked as a replacement.
        if (!flag && party.GetleaderId(party.leaderIndex) == ID) {
            move.Interactable = false;
            return;
        }
    }

    public void UnitClick() {
        // The controller takes a 1-based slot number, so slot index 0 is sent as 1.
        int num = this.num + 1;

        if (move.DragTriger) {
            if (ID != 0) {
                Controller.Controller.SetPrivUnit(num, Singleton<GameDataManager>.Instance.userUnitData.Data[ID]);
            }
            else {
                UserUnitData data = new UserUnitData();
                // An empty slot sends a placeholder unit made by SetNoUnit instead of an entry
                // from the user data.
                Controller.Controller.SetPrivUnit(num, data.SetNoUnit());
            }
        }
        else {
            if (ID != 0) {
                PartyData party = Controller.Controller.GetPartyData();
                if(party.GetleaderId(party.leaderIndex)==ID) {
                    return;
                }
                Controller.Controller.SetPlayerUnit(ID);
                // Clicking the cancel button's onClick right after choosing closes the selection.
                Controller.Controller.PlayerUnitCancel.onClick.Invoke();
            }
        }
        
    }

    public void PositionChange(Vector3 posi,float move)
    {        
        SetPosition = posi.x;
        // The slide restarts only when the move value changes; SetPosition records the target x on
        // every call.
        if(move != position)
        {
            StopCoroutine("PositionChangeCoroutine");
            StartCoroutine(PositionChangeCoroutine(posi));
            position = move;
        }
    }

    IEnumerator PositionChangeCoroutine(Vector3 posi)
    {
        float x = posi.x - gameObject.transform.position.x;
        Vector3 vec = gameObject.transform.position;

        int time = 1;
        while(time < 4)
        {
            // The x moves in quarter steps, once per fixed update, at steps 1 to 3, and the last
            // line then snaps to the target. From 0 to 4 it goes 1, 2, 3, then 4.
            gameObject.transform.position = new Vector3(vec.x + ((x / 4) * time), vec.y , vec.z);
            yield return new WaitForFixedUpdate();
            ++time;
        }

        gameObject.transform.position = new Vector3(posi.x, posi.y, gameObject.transform.position.z);
    }
}
