/*
 * Job selection panel with one button per job type, 1 to 5. Init registers the back action, hides
 * the telop and resubscribes each button. It then enlarges the currently selected job's button and
 * tints the allocation material with that job's colour. A click stores the new job in
 * JobcraftDataManager, updates the highlight, colour and telop, slides the board through
 * BoardController, and shows the gift button. BackButton hides the gift button and allocation
 * line, reactivates the experience panel and hides this one.
 */
using UnityEngine;
using System;
using System.Collections;

using UniRx;
using UnityEngine.UI;

public class JobReleaseUIController : MonoBehaviourCustom {

  public Button lightWarriorButton;
  public Button heavyWarriorButton;
  public Button sealderButton;
  public Button archerButton;
  public Button magicianButton;

  /// <summary>
  /// Kept so each Init can dispose the previous subscription before subscribing again, leaving one
  /// handler per button.
  /// </summary>
  IDisposable lightWarriorDisposable;
  IDisposable heavyWarriorDisposable;
  IDisposable sealderDisposable;
  IDisposable archerDisposable;
  IDisposable magicianDisposable;

  public GameObject jobExpUIObj;
  public GameObject telopObj;

  BoardController ctrlBoard;
  JobcraftBoardMaker boardMaker;

  void Start ()
  {
    // Cached in Start, so clicks rely on Start having run before they slide the board or toggle
    // the gift button.
    if (ctrlBoard == null) {
      ctrlBoard = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<BoardController> ();
    }

    boardMaker = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<JobcraftBoardMaker> ();
  }

  public void Init ()
  {
    // The same BackButton method is registered for both back handlers.
    BackButtonTarget target = gameObject.AddComponent<BackButtonTarget> ();
    BackButtonManager.Instance.UIBackButtonOnOff(true);
    BackButtonManager.Instance.SetEvent(target, BackButton, BackButton);

    TelopOff ();

    CtrlJobAllocationButton (ref lightWarriorDisposable, lightWarriorButton, 1);
    CtrlJobAllocationButton (ref heavyWarriorDisposable, heavyWarriorButton, 2);
    CtrlJobAllocationButton (ref sealderDisposable, sealderButton, 3);
    CtrlJobAllocationButton (ref archerDisposable, archerButton, 4);
    CtrlJobAllocationButton (ref magicianDisposable, magicianButton, 5);

    ResetScale ();
    // A selected type outside 1–5 leaves every button at normal scale and the material colour
    // unchanged.
    switch (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType) {
    case 1:
      lightWarriorButton.gameObject.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
      SingletonMonoBehaviour<JobcraftObject>.Instance.allocationMaterial.SetColor ("_Color", JobCraftColors.effectColor [0]);
      break;
    case 2:
      heavyWarriorButton.gameObject.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
      SingletonMonoBehaviour<JobcraftObject>.Instance.allocationMaterial.SetColor ("_Color", JobCraftColors.effectColor [1]);
      break;
    case 3:
      sealderButton.gameObject.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
      SingletonMonoBehaviour<JobcraftObject>.Instance.allocationMaterial.SetColor ("_Color", JobCraftColors.effectColor [2]);
      break;
    case 4:
      archerButton.gameObject.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
      SingletonMonoBehaviour<JobcraftObject>.Instance.allocationMaterial.SetColor ("_Color", JobCraftColors.effectColor [3]);
      break;
    case 5:
      magicianButton.gameObject.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
      SingletonMonoBehaviour<JobcraftObject>.Instance.allocationMaterial.SetColor ("_Color", JobCraftColors.effectColor [4]);
      break;
    }
  }

  void BackButton ()
  {
    boardMaker.GiftButtonOnOff (false);

    jobExpUIObj.SetActive (true);
    SingletonMonoBehaviour<JobcraftObject>.Instance.AllocationLineOff ();

    gameObject.SetActive (false);
  }

  void CtrlJobAllocationButton (ref IDisposable disposable, Button button, int type)
  {
    // Drops the old click subscription so repeated Init calls don't stack handlers.
    if (disposable != null) {
      disposable.Dispose ();
    }

    disposable = button.OnClickAsObservable ()
      .First ()
      .Repeat ()
      .Subscribe (_ => {
      // type − 1 maps job types 1–5 to colour indices 0–4.
      SingletonMonoBehaviour<JobcraftObject>.Instance.allocationMaterial.SetColor ("_Color", JobCraftColors.effectColor [type - 1]);
      ResetScale ();
      button.gameObject.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);

      CheckJobPointTelop (type);

      // Stops any running slide by name before starting a new one, so rapid clicks never run two
      // slides at once.
      StopCoroutine ("TargetSlide");
      StartCoroutine ("TargetSlide", type);
      // The selection is stored first, because the next call reads selectJobType back.
      SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType (type);
      SingletonMonoBehaviour<JobcraftObject>.Instance.AllocationLineSelectOn (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType);

      boardMaker.GiftButtonOnOff (true);
    });
  }

  void ResetScale ()
  {
    lightWarriorButton.gameObject.transform.localScale = Vector3.one;
    heavyWarriorButton.gameObject.transform.localScale = Vector3.one;
    sealderButton.gameObject.transform.localScale = Vector3.one;
    archerButton.gameObject.transform.localScale = Vector3.one;
    magicianButton.gameObject.transform.localScale = Vector3.one;
  }

  /// <summary>
  /// Wrapper so the slide can be started and stopped by coroutine name.
  /// </summary>
  IEnumerator TargetSlide (int type)
  {
    yield return StartCoroutine (ctrlBoard.TargetSlide (type));
  }

  /// <summary>
  /// Shows the telop when the type has no data or its point is 0, and hides it otherwise.
  /// </summary>
  void CheckJobPointTelop (int type)
  {
    UserJobCategoryDataController ctrlJobCategory = GameDataManager.Instance.jobCategoryData;
    UserJobCategoryData data = ctrlJobCategory.GetData(type);
    if (data == null) {
      telopObj.SetActive (true);
      return;
    }

    if (data.point != 0) {
      telopObj.SetActive (false);
      return;
    }

    telopObj.SetActive (true);
  }

  void TelopOff ()
  {
    telopObj.SetActive (false);
  }
}
