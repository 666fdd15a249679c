/*
 * Builds a horizontal strip of board icons, one per opened board id, and lets the player step
 * between them with left and right arrows or close the view. MakeChangeCraftBoard must run first.
 * It fills boardIconObjDic and shares that dictionary with the swipe and scrollbar components,
 * then wires the close and arrow buttons. Only after that does Update start reading the edge
 * icons. An arrow click starts ClickMove, which slides the whole strip until the neighbouring icon
 * reaches world x 0, then SetButtonInteractable refreshes which arrows are enabled. CloseBoard
 * restores the job-craft scene and destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine.UI;

public class ChangeBoardUIController : MonoBehaviour {
  public GameObject JobCraftBoardPre;
  public GameObject scrollBar;
  public LimitingDistanceClick closeButton;
  public JCPopupController ctrlPopup;
  public Transform swipBoardRt;

  [SerializeField] Button rightButton;
  [SerializeField] Button leftButton;

  public GameObject rightObj, leftObj;
  /// <summary>
  /// Stays false until MakeChangeCraftBoard has filled the dictionary, so Update never reads First
  /// or Last of an empty or half-built dictionary.
  /// </summary>
  bool isMakeEnd;

  /// <summary>
  /// Keys are board ids and each icon is named with its id. The same instance is handed to
  /// ChangeBoardSwipeV2 and CBScrollbarController, so they see the same entries.
  /// </summary>
  public Dictionary<int, GameObject> boardIconObjDic = new Dictionary<int, GameObject>();

  public float targetBoardId;

  JCButtonController ctrlCraftUI;
  /// <summary>
  /// Id of the board currently at the centre; the arrows look for the id one above or one below it.
  /// </summary>
  public int nowCenterBoardType;

  public int debugCount = 10;

  /// <summary>
  /// Set while ClickMove runs; the arrow filters reject clicks during that time.
  /// </summary>
  bool isClickMoving;

  void CtrlCloseButton ()
  {
    // Creates the click event when none is assigned, so AsObservable has something to subscribe
    // to.
    if (closeButton.OnClick == null) {
      closeButton.OnClick = new LimitingDistanceClick.LimitClick ();
    }

    // First takes a single click, since CloseBoard destroys this object anyway.
    closeButton.OnClick.AsObservable ()
      .First ()
      .Subscribe (_ => {
      CloseBoard ();
    });
  }

  void CtrlRightButton ()
  {
    // Last with an always-true predicate takes the last entry the dictionary enumerates, treated
    // as the rightmost board; it throws if the dictionary is empty.
    KeyValuePair<int, GameObject> lastObj = boardIconObjDic.Last (x => true);
    rightButton.OnClickAsObservable ()
      .Where (_ => {
      if (GameUIManager.Instance.IsButtonPushOk ()) {
        if (swipBoardRt != null) {
          ChangeBoardSwipeV2 swipe = swipBoardRt.GetComponent<ChangeBoardSwipeV2> ();
          if (swipe != null && !swipe.isDrag && !swipe.isSlip && !isClickMoving) {
            return true;
          }

          ChangeBoardIconSwipe iconSwipe = swipBoardRt.GetComponent<ChangeBoardIconSwipe> ();
          if (iconSwipe != null && !iconSwipe.isDrag && !iconSwipe.isSlip && !isClickMoving) {
            return true;
          }

          return false;
        }

        return true;
      }

      return false;
    })
    .Subscribe (_ => {
      // Null when there is no id exactly one above the centre. For example, with ids {1, 3} and
      // centre 1 there is no key 2, so the click does nothing.
      GameObject obj = GetPlusNearObj ();
      if (obj == null) {
        return;
      }

      StartCoroutine (ClickMove (false, obj));
    })
    .AddTo (this);

    if (nowCenterBoardType == lastObj.Value.name.ToInt32 ()) {
      rightButton.interactable = false;
    }
  }

  void CtrlLeftButton ()
  {
    // Mirror of CtrlRightButton: it uses the first entry, steps to id − 1 and moves with isLeft
    // true.
    KeyValuePair<int, GameObject> firstObj = boardIconObjDic.First (x => true);
    leftButton.OnClickAsObservable ()
      .Where (_ => {
      if (GameUIManager.Instance.IsButtonPushOk ()) {
        if (swipBoardRt != null) {
          ChangeBoardSwipeV2 swipe = swipBoardRt.GetComponent<ChangeBoardSwipeV2> ();
          if (swipe != null && !swipe.isDrag && !swipe.isSlip && !isClickMoving) {
            return true;
          }

          ChangeBoardIconSwipe iconSwipe = swipBoardRt.GetComponent<ChangeBoardIconSwipe> ();
          if (iconSwipe != null && !iconSwipe.isDrag && !iconSwipe.isSlip && !isClickMoving) {
            return true;
          }

          return false;
        }

        return true;
      }

      return false;
    })
    .Subscribe (_ => {
      GameObject obj = GetMinusNearObj ();
      if (obj == null) {
        return;
      }

      StartCoroutine (ClickMove (true, obj));
    })
    .AddTo (this);

    if (nowCenterBoardType == firstObj.Value.name.ToInt32 ()) {
      leftButton.interactable = false;
    }
  }

  /// <summary>
  /// Records the new centre, then disables the left arrow at the first icon and the right arrow at
  /// the last, comparing each by icon name.
  /// </summary>
  public void SetButtonInteractable (int centerType)
  {
    nowCenterBoardType = centerType;
    KeyValuePair<int, GameObject> firstObj = boardIconObjDic.First (x => true);
    KeyValuePair<int, GameObject> lastObj = boardIconObjDic.Last (x => true);

    if (nowCenterBoardType == firstObj.Value.name.ToInt32 ()) {
      leftButton.interactable = false;
    } else {
      leftButton.interactable = true;
    }

    if (nowCenterBoardType == lastObj.Value.name.ToInt32 ()) {
      rightButton.interactable = false;
    } else {
      rightButton.interactable = true;
    }
  }

  GameObject GetPlusNearObj ()
  {
    GameObject retObj = null;

    // Linear scan equivalent to a key lookup; keys are unique, so at most one match.
    foreach (int key in boardIconObjDic.Keys) {
      if (key == nowCenterBoardType + 1) {
        retObj = boardIconObjDic [key];
      }
    }

    return retObj;
  }

  GameObject GetMinusNearObj ()
  {
    GameObject retObj = null;

    foreach (int key in boardIconObjDic.Keys) {
      if (key == nowCenterBoardType - 1) {
        retObj = boardIconObjDic [key];
      }
    }

    return retObj;
  }

  IEnumerator ClickMove (bool isLeft, GameObject obj)
  {
    isClickMoving = true;
    // Moving left shifts the strip +20 local units per frame, bringing the lower-id neighbour
    // toward the centre.
    float dlt = isLeft ? 20.0f : -20.0f;

    while (true) {
      ChangeBoardSwipeV2 swipe = null;
      ChangeBoardIconSwipe iconSwipe = null;
      if (swipBoardRt != null) {
        swipe = swipBoardRt.GetComponent<ChangeBoardSwipeV2> ();
        iconSwipe = swipBoardRt.GetComponent<ChangeBoardIconSwipe> ();
      }
      // A user drag or slip cancels the click move; the arrows are then not refreshed.
      if (swipe != null && (swipe.isDrag || swipe.isSlip)) {
        break;
      }

      if (iconSwipe != null && (iconSwipe.isDrag || iconSwipe.isSlip)) {
        break;
      }

      if (isLeft) {
        // Steps are not clamped, so the strip can stop up to one step past centre.
        if (obj.transform.position.x >= 0.0f) {
          SetButtonInteractable (obj.name.ToInt32 ());
          break;
        }
      } else {
        if (obj.transform.position.x <= 0.0f) {
          SetButtonInteractable (obj.name.ToInt32 ());
          break;
        }
      }

      Vector3 pos = JobCraftBoardPre.transform.localPosition;
      pos.x += dlt;
      JobCraftBoardPre.transform.localPosition = pos;
      // Waits one frame between steps.
      yield return 0;
    }

    // Cleared both on arrival and on cancel, re-enabling the arrows.
    isClickMoving = false;
    yield break;
  }

  public void CloseBoard ()
  {
    // Fetched lazily, since only closing needs it.
    if (ctrlCraftUI == null) {
      ctrlCraftUI = SingletonMonoBehaviour<JobcraftObject>.Instance.SceneObjRoot.GetComponent<JCButtonController> ();
    }

    SingletonMonoBehaviour<JobcraftObject>.Instance.ChangeBoardSwitchActive (true);
    ctrlPopup.RootUI.SetActive (true);
    ctrlCraftUI.ChangeButtonAnim ();

    // Undoes the isCanSwipe = false set when the board was built.
    SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;

    Destroy (gameObject);
  }

  public void MakeChangeCraftBoard ()
  {
    debugCount = 10;
    isMakeEnd = false;
    SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = false;
    // Removes icons from an earlier build. Clearing is also required because Add throws on a
    // duplicate key.
    foreach (GameObject obj in boardIconObjDic.Values) {
      Destroy (obj);
    }

    boardIconObjDic.Clear ();
    nowCenterBoardType = SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectBoartType;

    Image craftImage = JobCraftBoardPre.GetComponent<Image> ();
    RectTransform craftRectTrans = craftImage.GetComponent<RectTransform> ();
    RectTransform canvasRectTrans = GameUIManager.Instance.Canvas.GetComponent<RectTransform> ();
    // Strip width is canvas width plus 1024 per entry in jobcraftData.Data; for example, 1080 + 3
    // × 1024 = 4152.
    float newWidth = canvasRectTrans.sizeDelta.x + 1024 * GameDataManager.Instance.jobcraftData.Data.Count;
    float newHeight = canvasRectTrans.sizeDelta.y;
    craftRectTrans.sizeDelta = new Vector2 (newWidth, newHeight);

    Vector3 makePos = Vector3.zero;
    foreach (int boardId in GameDataManager.Instance.jobcraftData.OpenBoardData) {
      GameObject iconObj = Instantiate (SingletonMonoBehaviour<JobcraftObject>.Instance.ChangeBoardIconPre);
      iconObj.transform.SetParent (JobCraftBoardPre.transform);
      // Places the selected board at local x 0 and the others 350 apart. With selected 2, board 4
      // goes to 700 and board 1 to −350.
      makePos = new Vector3 (350 * (boardId - SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectBoartType), 0.0f, 0.0f);
      iconObj.transform.localPosition = makePos;
      iconObj.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

      iconObj.name = boardId.ToString ();
      iconObj.GetComponent<CBIconController> ().Setup (boardId, this);

      boardIconObjDic.Add (boardId, iconObj);
    }

    ChangeBoardSwipeV2 swipeV2 =JobCraftBoardPre.GetComponent<ChangeBoardSwipeV2>();
    // Throws if OpenBoardData is empty.
    this.leftObj = boardIconObjDic.First (x => true).Value;
    this.rightObj = boardIconObjDic.Last (x => true).Value;
    swipeV2.leftObj = this.leftObj;
    swipeV2.rightObj = this.rightObj;
    swipeV2.boardIconObjDic = boardIconObjDic;

    CBScrollbarController scrCtrl = scrollBar.GetComponent<CBScrollbarController> ();
    scrCtrl.boardIconObjDic = boardIconObjDic;
    scrCtrl.Setup ();

    // The buttons are wired only now because they read First and Last of the filled dictionary.
    CtrlCloseButton ();
    CtrlRightButton ();
    CtrlLeftButton ();

    isMakeEnd = true;
  }

  void Update ()
  {
    if (!isMakeEnd) {
      return;
    }

    UpdateBoardIconPos ();
  }

  public Vector3 fPos, lPos;
  /// <summary>
  /// Copies the edge icons' world positions into fPos and lPos, clamping fPos.x to at most 0 and
  /// lPos.x to at least 0.
  /// </summary>
  void UpdateBoardIconPos ()
  {
    KeyValuePair<int, GameObject> fObj = boardIconObjDic.First (x => true);
    KeyValuePair<int, GameObject> lObj = boardIconObjDic.Last (x => true);

    fPos = fObj.Value.transform.position;
    lPos = lObj.Value.transform.position;

    if (fPos.x > 0.0f) {
      fPos = new Vector3 (0.0f, fPos.y, fPos.z);
    }

    if (lPos.x < 0.0f) {
      lPos = new Vector3 (0.0f, lPos.y, lPos.z);
    }
  }
}
