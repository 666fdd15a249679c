/*
 * Drives one party slot card: it shows a unit's status or an empty slot, opens the unit detail
 * screen on tap, and runs a timed transition into the unit list when the slot's unit is to be
 * swapped. Set fills the card and pushes its data into the sibling UnitStatusController, and every
 * refresh path here goes through that controller. UnitDetail and UnitChange are tap handlers that
 * share guards against multi-touch, a held Escape key and the artifact tutorial, then either open
 * the detail screen or start the SetUnitChange coroutine. Much of the state lives in scene
 * singletons, so these methods read and write the current party, the selected unit and the
 * tutorial objects there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PartyUnitControllerV2 : MonoBehaviour
{
  //ユニットデータ
  public UserUnitData Data;

  //ユニットステータス
  public GameObject Status;


  //ジョブアイコン
  public GameObject JobIcon;

  //プレイヤーアイコン
  public GameObject PlayerIcon;

  //フォーメーション番号（1~4）
  public int FormationIndex;

  /// <summary>
  /// Total length of the swap transition; SetUnitChange waits half of it (0.15 s at the default)
  /// before building the unit list and the other half before tearing down the change screen.
  /// </summary>
  private float AnimationTime = 0.3f;

  #region Touch_Update_変数

  /// <summary>
  /// Set when this card starts the swap coroutine; GetTapFlag reports a tap if any card in the
  /// current party has this or isLongTap set.
  /// </summary>
  public bool isTap;
  public bool isLongTap;

  #endregion

  /// <summary>
  /// Fills the card for slot formationIndex (1 to 4). The status controller is flagged with
  /// isUnitChange before UpdateUnitStatus so its figures are recalculated for the new unit;
  /// comprehension may be null.
  /// </summary>
  public void Set(int formationIndex, UserUnitData data = null, QuestComprehensionClass comprehension = null)
  {
    //Dataがnullの時は何もない時のクラスを入れる
    if (data == null)
    {
      this.Data = new UserUnitData();
      // The fresh instance only serves to call SetNoUnit, and its return value becomes the card's
      // data, which has id 0 and so hides the status box and job icon below.
      this.Data = Data.SetNoUnit();
    }
    //Dataがnull以外の時は渡されたクラスを入れる
    else
    {
      Data = data;
    }
    //ユニットがいるかどうか
    if (Data.id == 0)
    {
      //HP、ジョブアイコン、攻撃力、防御力の有効化
      SetStatusActive(false);
    }
    else
    {
      SetStatusActive(true);
    }

    //数値BOX更新
    UnitStatusController unitStatus = GetComponent<UnitStatusController>();
    //ユニットデータを設定
    unitStatus.SetData(Data);
    //ユニット切り替え時のフレンド効果等を再計算
    unitStatus.isUnitChange = true;
    //クエスト済みデータセット
    unitStatus.QuestComprehensionData = comprehension;

    //数値BOX更新
    unitStatus.UpdateUnitStatus();

    //フォーメーションのインデックスを配列
    this.FormationIndex = formationIndex;
  }

  /// <summary>
  /// 数値BOXを更新
  /// </summary>
  public void UpdateUnit()
  {
    // Empty slots are skipped; for a filled one, Data is replaced by the current entry for the
    // same id in the user unit dictionary, so changes made elsewhere show on the card.
    if (Data.id != 0)
    {
      Data = Singleton<GameDataManager>.Instance.userUnitData.Data[Data.id];
      this.GetComponent<UnitStatusController>().SetData(Data);
      this.GetComponent<UnitStatusController>().UpdateUnitStatus();
    }
  }

  /// <summary>
  /// ユニット詳細を開く処理
  /// </summary>
  public void UnitDetail()
  {
    // While tutoArtifact is 2, only the leader card (its player icon shown) may open the detail
    // screen.
    if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2 && !PlayerIcon.activeSelf) return;
    // Taps during a multi-touch gesture or while Escape is held are ignored.
    if (Input.touchCount >= 2) return;
    if (Input.GetKey(KeyCode.Escape)) return;

    // In unit select mode a tap opens the unit list instead of the detail screen, even on an empty
    // slot, unless this card already holds the unit currently selected.
    if (Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT)
    {
      if (Data.id != 0 && Singleton<UnitMainV2Data>.Instance.UnitData.id == Data.id) return;
      StartCoroutine("SetUnitChange");
      return;
    }

    // Outside unit select mode an empty slot has nothing to show.
    if (Data == null || Data.id == 0) return;

    // The fever time panel is hidden only when all five conditions hold: solo/multi mode, a rare
    // monster event in time with its bonus flag, a nonzero multi fever count, and an event other
    // than Raid.
    if (
      Singleton<UnitMainV2Data>.Instance.isSoloMulti
      && EventTimeManager.CheckRareMonsterEventTime()
      && Singleton<GameDataManager>.Instance.userMultiFeverTimeNum != 0
      && EventTimeManager.CheckRareMonsterBonusFlag()
      && Singleton<UnitMainV2Data>.Instance.EventType != GameDataManager.EventType.Raid
    )
    {
      Singleton<UnitMainV2Instance>.Instance.SetActiveFeverTimeInfo(false);
    }

    if (Singleton<UnitMainV2Object>.Instance.TelopBaseSolo != null)
    {
      Singleton<UnitMainV2Object>.Instance.TelopBaseSolo.SetActive(false);
    }

    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
    //詳細を開く
    Singleton<UnitMainV2Instance>.Instance.CreateUnitDetail();

    // Registers the current scene's cameras with the detail screen: the four unit model cameras
    // plus the scene's UI or preparation camera; other scenes add none.
    switch (Singleton<GameSceneManager>.Instance.nowSceneName)
    {
      case SCENE_NAME.UnitV2:
        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);
        for (int i = 0; i < 4; i++)
          Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
        break;
      case SCENE_NAME.Solo:
        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<Solo.SoloData>.Instance.SoloUICamera);
        for (int i = 0; i < 4; i++)
          Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
        break;
      case SCENE_NAME.MultiLoby:
        for (int i = 0; i < 4; i++)
          Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<LobbyObject>.Instance.PreparationCamera);
        break;
      case SCENE_NAME.Mypage:
        for (int i = 0; i < 4; i++)
          Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
        Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(SingletonMonoBehaviour<MypageObject>.Instance.PreparationCamera);
        break;
    }
    // Both branches pass the detail screen this unit's entry from GameDataManager and a close
    // callback that refreshes this card from the detail data and resets each slot's unit model
    // that exists; only the normal path also copies the quest comprehension data and calls
    // SetGimmickBreak.
    if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2)
    {
      Singleton<UnitDetailControllerV2>.Instance.InitArtifactTutorial(Singleton<GameDataManager>.Instance.userUnitData.GetData(Data.id), delegate
      {
        UpdateUnitStatus();
        for (int i_ = 0; i_ < 4; i_++)
        {
          if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i_].UnitModel == null) continue;
          Singleton<UnitChangeControllerV2>.Instance.UnitMove[i_].UnitModel.GetComponent<UnitModelV2>().ResetUnitModel();
        }
      });

    }
    else
    {
      Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData = new QuestComprehensionClass();
      Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData = Singleton<UnitMainV2Data>.Instance.QuestComprehensionData;
      Singleton<UnitDetailControllerV2>.Instance.Init(Singleton<GameDataManager>.Instance.userUnitData.GetData(Data.id), delegate
      {
        UpdateUnitStatus();
        for (int i_ = 0; i_ < 4; i_++)
        {
          if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i_].UnitModel == null) continue;
          Singleton<UnitChangeControllerV2>.Instance.UnitMove[i_].UnitModel.GetComponent<UnitModelV2>().ResetUnitModel();
        }
        Singleton<UnitChangeControllerV2>.Instance.SetGimmickBreak();
      });
    }
    Singleton<UnitDetailDataV2>.Instance.isSoloMulti = Singleton<UnitMainV2Data>.Instance.isSoloMulti;
    // isUnitTop makes UpdateUnitStatus, run by the close callback, write the detail screen's unit
    // back into UnitMainV2Data.UnitData.
    Singleton<UnitDetailDataV2>.Instance.isUnitTop = true;
  }

  /// <summary>
  /// ユニット切り替え
  /// </summary>
  public void UnitChange()
  {
    // Swapping is blocked entirely while tutoArtifact is 2.
    if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2) return;
    if (Input.touchCount >= 2) return;
    if (Input.GetKey(KeyCode.Escape)) return;
    // In unit select mode a filled slot is selected directly; FormationIndex is 1-based, so slot 1
    // selects index 0. An empty slot, or any slot outside that mode, opens the unit list.
    if (Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT && Data != null && Data.id != 0)
      Singleton<UnitMainV2Controller>.Instance.UnitSelect(FormationIndex - 1);
    else
      StartCoroutine("SetUnitChange");
  }

  /// <summary>
  /// ユニット切り替えフック
  /// </summary>
  IEnumerator SetUnitChange()
  {
    // First half of the transition: the back button is disabled, a unit collider and a cover
    // background are created, and the unit models fade out before the first wait.
    isTap = true;

    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
    // In tutorial 26, all children of both tutorial party cards, including the tutorial cursor
    // attached to them, are destroyed.
    if (Singleton<GameDataManager>.Instance.userData.Tutorial == 26)
    {
      if (Singleton<SoloObject>.Instance.TutorialParty01 != null)
      {
        foreach (Transform n in Singleton<SoloObject>.Instance.TutorialParty01.transform)
        {
          GameObject.Destroy(n.gameObject);
        }
      }
      if (Singleton<SoloObject>.Instance.TutorialParty02 != null)
      {
        foreach (Transform n in Singleton<SoloObject>.Instance.TutorialParty02.transform)
        {
          GameObject.Destroy(n.gameObject);
        }
      }
    }
    // The back button stays disabled until the transition finishes, and in tutorial 26 it is not
    // re-enabled here at all.
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    Singleton<UnitChangeV2Instance>.Instance.InstanceUnitCollider();
    GameObject CoverBg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
    CoverBg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = Singleton<UnitMainV2Data>.Instance.BgSprite;
    CoverBg.GetComponent<Animator>().SetBool("UnitBgFlag", true);
    Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();

    if (Singleton<UnitMainV2Data>.Instance.isSoloMulti)
    {
      Singleton<UnitMainV2Instance>.Instance.DestroyFeverTimeInfo();
    }

    if (Singleton<UnitMainV2Object>.Instance.TelopBaseSolo != null)
    {
      Singleton<UnitMainV2Object>.Instance.TelopBaseSolo.SetActive(false);
    }
    // Waits half of AnimationTime so the cover animation runs before the unit list is built.
    yield return new WaitForSeconds(AnimationTime / 2);

    Singleton<UnitMainV2Instance>.Instance.CreateUnitList();

    // The request pairs every user unit with a copy of the party being edited; both the change and
    // remove callbacks just end the list.
    UnitListControllerV2.Request Request = new UnitListControllerV2.Request(Singleton<GameDataManager>.Instance.userUnitData.Data, Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum]);

    Request.ChangeCallback += delegate (UnitListControllerV2.Response response)
    {
      Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
    };
    Request.RemoveCallback += delegate (UnitListControllerV2.Response response)
    {
      Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
    };

    // The list takes the quest comprehension and gimmick data from the main unit screen.
    Singleton<UnitListDataV2>.Instance.QuestComprehensionData = null;
    Singleton<UnitListDataV2>.Instance.QuestComprehensionData = new QuestComprehensionClass();
    Singleton<UnitListDataV2>.Instance.QuestComprehensionData = Singleton<UnitMainV2Data>.Instance.QuestComprehensionData;
    Singleton<UnitListDataV2>.Instance.QuestGimmickList = Singleton<UnitMainV2Data>.Instance.QuestGimmickList;

    Singleton<UnitListControllerV2>.Instance.SetUserUnitData(Request);
    Singleton<UnitListControllerV2>.Instance.SetUnitList(Data);
    Singleton<UnitListControllerV2>.Instance.EndAction = Singleton<UnitListControllerV2>.Instance.UnitListEndAction;

    // Maps this card's slot to the list's formation index: the UnitMove whose UniqUnitIndex+1
    // equals FormationIndex supplies UnitIndex+1. For example, FormationIndex 3 matching
    // UnitMove[1] with UniqUnitIndex 2 and UnitIndex 0 gives 1; with no match idx stays 0.
    int idx = 0;
    for (int i = 0; i < 4; i++)
    {
      if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UniqUnitIndex + 1 == FormationIndex)
        idx = Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitIndex + 1;
    }
    Singleton<UnitListDataV2>.Instance.FormationIndex = idx;
    Singleton<UnitListDataV2>.Instance.CurrentPartyData = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum];
    Singleton<UnitListDataV2>.Instance.CurrentUnitData = Data;
    Singleton<UnitListControllerV2>.Instance.SetPrivUnit();
    Singleton<UnitMainV2Object>.Instance.UnitListV2.GetComponent<Animator>().SetBool("SceneAnimFlag", true);

    // In unit select mode the selected unit is cleared and the front and focus panels animate out.
    if (Singleton<UnitChangeV2Data>.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT)
    {
      Singleton<UnitMainV2Data>.Instance.UnitData = null;
      Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
      Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", false);
    }

    // Second half of the wait, so the change screen is removed after the full AnimationTime.
    yield return new WaitForSeconds(AnimationTime / 2);

    Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
    Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();

    if (Singleton<UnitMainV2Data>.Instance.CloseSoloAction != null)
    {
      Singleton<UnitMainV2Data>.Instance.CloseSoloAction();
    }

    // Tutorial cleanup runs before the back button decision; in tutorial 26 it clears the tutorial
    // party references and hides the tutorial root.
    CheckWorld2Tutorial();
    if (Singleton<GameDataManager>.Instance.userData.Tutorial != 26)
    {
      Singleton<BackButtonManager>.Instance.SetEneble(true);
    }
    else
    {
      Destroy(Singleton<SoloObject>.Instance.TutorialParty01);
      Destroy(Singleton<SoloObject>.Instance.TutorialParty02);
    }
    // The collider made at the start is removed last, after the list is in place.
    Singleton<UnitChangeV2Instance>.Instance.DestroyUnitCollider();
  }

  /// <summary>
  /// Acts only in tutorial 26: destroys both tutorial party cards, nulls their references so later
  /// checks see them gone, and hides the solo tutorial root.
  /// </summary>
  void CheckWorld2Tutorial()
  {
    if (Singleton<GameDataManager>.Instance.userData.Tutorial != 26) return;
    if (Singleton<SoloObject>.Instance.TutorialParty01 != null)
    {
      GameObject.Destroy(Singleton<SoloObject>.Instance.TutorialParty01);
      Singleton<SoloObject>.Instance.TutorialParty01 = null;
    }
    if (Singleton<SoloObject>.Instance.TutorialParty02 != null)
    {
      GameObject.Destroy(Singleton<SoloObject>.Instance.TutorialParty02);
      Singleton<SoloObject>.Instance.TutorialParty02 = null;
    }
    Singleton<SoloTutorialController>.Instance.Root.SetActive(false);
  }
  /// <summary>
  /// ステータスの表示切り替え
  /// </summary>
  public void SetStatusActive(bool flag)
  {
    Status.SetActive(flag);
    JobIcon.SetActive(flag);
  }

  /// <summary>
  /// リーダーのフレーム表示切り替え
  /// </summary>
  public void SetPlayserIcon(bool flag)
  {
    PlayerIcon.SetActive(flag);
  }

  /// <summary>
  /// ユニットステータスを更新
  /// </summary>
  public void UpdateUnitStatus()
  {
    // Refreshes this card from the detail screen's unit; when the detail screen was opened from
    // the unit top, that unit also becomes the main screen's selected unit.
    if (Singleton<UnitDetailDataV2>.Instance.isUnitTop)
    {
      Singleton<UnitMainV2Data>.Instance.UnitData = Singleton<UnitDetailDataV2>.Instance.Data;
    }
    UnitStatusController unitStatus = GetComponent<UnitStatusController>();
    unitStatus.SetData(Singleton<UnitDetailDataV2>.Instance.Data);
    unitStatus.UpdateUnitStatus();
  }

  /// <summary>
  /// ユニットステータスを更新
  /// </summary>
  public void UpdateUnitStatus(UserUnitData data)
  {
    // Unlike the overload above, the unit comes from the caller rather than from the detail
    // screen, and UnitMainV2Data is left unchanged.
    UnitStatusController unitStatus = GetComponent<UnitStatusController>();
    unitStatus.SetData(data);
    unitStatus.UpdateUnitStatus();
  }

  public void SkipArtifactTutorialUnitDetail()
  {
    // Only the leader card acts; it makes the main screen's selected unit the current record for
    // this card's unit id.
    if (!PlayerIcon.activeSelf) return;
    Singleton<UnitMainV2Data>.Instance.UnitData = Singleton<GameDataManager>.Instance.userUnitData.GetData(Data.id);
  }
  bool GetTapFlag()
  {
    // Reads the cards of the party view shown in the change screen, not only this one; returns
    // true if any is marked tapped or long-tapped.
    PartyUnitControllerV2[] p = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>().Unit;
    for (int i = 0; i < p.Length; i++)
    {
      if (p[i].isTap) return true;
      if (p[i].isLongTap) return true;
    }
    return false;
  }
}
