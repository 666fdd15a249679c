/*
 * Shows level and experience for job categories 1–5, plus two buttons. One opens the job release
 * panel and hides this one; the other spawns the change-board view. Init must run first: it caches
 * the board controllers, fills the display and subscribes both buttons. UpdateParametor can be
 * called again to refresh the texts, the sliders and whether board change is enabled.
 */
using UnityEngine;

using UnityEngine.UI;
using UniRx;

public class JobExpUIController : MonoBehaviourCustom {

  public Text lightWarriorLv;
  public Text heavyWarriorLv;
  public Text sealderLv;
  public Text archerLv;
  public Text magicianLv;

  public Slider lightWarriorExpSlider;
  public Slider heavyWarriorExpSlider;
  public Slider sealderExpSlider;
  public Slider archerExpSlider;
  public Slider magicianExpSlider;

  public Button jobPointButton;
  public Button boardChangeButton;
  public Text boardChangeButtonText;

  public GameObject JobReleaseObj;
  public GameObject ChangeBoardObj;

  JobReleaseUIController ctrlJobRelease;

  JobcraftBoardMaker boardMaker;

  BoardController ctrlBoard;

  public void Init ()
  {
    if (ctrlJobRelease == null) {
      ctrlJobRelease = JobReleaseObj.GetComponent<JobReleaseUIController> ();
    }

    // Both come from the shared JobcraftObject controller; the job-point click handler uses them.
    boardMaker = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<JobcraftBoardMaker> ();
    ctrlBoard = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<BoardController> ();

    UpdateParametor ();
    CtrlJobPointButton ();
    CtrlBoardChangeButton ();
  }

  public void UpdateParametor ()
  {
    UserJobCategoryDataController ctrlJobcategory = GameDataManager.Instance.jobCategoryData;
    UpdateText (ctrlJobcategory);
    UpdateSlider (ctrlJobcategory);

    BoardChangeButtonOnOff ();
  }

  void UpdateText (UserJobCategoryDataController ctrlJobcategory)
  {
    UpdateLvText (ctrlJobcategory.GetData (1), lightWarriorLv);
    UpdateLvText (ctrlJobcategory.GetData (2), heavyWarriorLv);
    UpdateLvText (ctrlJobcategory.GetData (3), sealderLv);
    UpdateLvText (ctrlJobcategory.GetData (4), archerLv);
    UpdateLvText (ctrlJobcategory.GetData (5), magicianLv);
  }

  void UpdateSlider (UserJobCategoryDataController ctrlJobcategory)
  {
    UpdateExpSlider (ctrlJobcategory.GetData (1), lightWarriorExpSlider);
    UpdateExpSlider (ctrlJobcategory.GetData (2), heavyWarriorExpSlider);
    UpdateExpSlider (ctrlJobcategory.GetData (3), sealderExpSlider);
    UpdateExpSlider (ctrlJobcategory.GetData (4), archerExpSlider);
    UpdateExpSlider (ctrlJobcategory.GetData (5), magicianExpSlider);
  }

  /// <summary>
  /// Pads the level to three digits, for example 7 becomes "007"; missing data shows "001".
  /// </summary>
  void UpdateLvText (UserJobCategoryData data, Text text)
  {
    if (data == null) {
      text.text = "001";
      return;
    }

    text.text = data.level.ToString ().PadLeft (3, '0');
  }

  void UpdateExpSlider (UserJobCategoryData data, Slider slider)
  {
    if (data == null) {
      slider.value = 0.0f;
      return;
    }

    // The fill is current exp divided by the exp of the master row keyed by the level as a string.
    // For example, 30 / 120 gives 0.25.
    int exp = CacheManager.JobLvMasterData [data.level.ToString ()].exp;
    slider.value = data.exp / (float)exp;
  }

  void CtrlJobPointButton ()
  {
    // Accepts a click only with fewer than two touches and Escape not held. First followed by
    // Repeat resubscribes after each click.
    jobPointButton.OnClickAsObservable ()
      .Where (_=> UnityEngine.Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
      .First ()
      .Repeat ()
      .Subscribe (_ => {
      // The release panel is activated and initialised before this panel hides itself.
      JobReleaseObj.SetActive (true);
      ctrlJobRelease.Init ();

      gameObject.SetActive (false);

      boardMaker.GiftButtonOnOff (true);

      // Highlights the allocation line and moves the board to the job already selected.
      SingletonMonoBehaviour<JobcraftObject>.Instance.AllocationLineSelectOn (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType);

      ctrlBoard.MoveStartJobPos (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType);
    })
      .AddTo (this);
  }

  void BoardChangeButtonOnOff ()
  {
    // With fewer than two opened boards there is nothing to switch to, so the button is disabled
    // and its text greyed.
    if (GameDataManager.Instance.jobcraftData.OpenBoardData.Count <= 1) {
      boardChangeButton.interactable = false;
      boardChangeButtonText.color = new Color32 (64, 64, 64, 255);
    } else {
      boardChangeButton.interactable = true;
      boardChangeButtonText.color = new Color (1.0f, 1.0f, 1.0f);
    }
  }

  void CtrlBoardChangeButton ()
  {
    BoardChangeButtonOnOff ();
    boardChangeButton.OnClickAsObservable ()
      .Where (_=> UnityEngine.Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
      .First ()
      .Repeat ()
      .Subscribe (_ => {
      MakeChangeBoardBase ();
    })
      .AddTo (this);
  }

  void MakeChangeBoardBase ()
  {
    // Each click spawns a new change-board instance under the canvas. It registers CloseBoard as
    // the back action, then builds the board.
    GameObject boardObj = Instantiate (SingletonMonoBehaviour<JobcraftObject>.Instance.changeBoardPre);
    boardObj.transform.SetParent (GameUIManager.Instance.Canvas.transform);
    GameUIManager.Instance.InitRectTransform (boardObj, Vector3.one);

    ChangeBoardUIController ctrlBoard = boardObj.GetComponent<ChangeBoardUIController>();
    BackButtonManager.Instance.SetEvent(ctrlBoard, ctrlBoard.CloseBoard, null);
    ctrlBoard.MakeChangeCraftBoard ();
  }
}
