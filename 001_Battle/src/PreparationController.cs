/*
 * Sets up a quest preparation canvas: it creates its own camera from a prefab, renders the canvas
 * through it, and registers it with the current scene. The quest id, difficulty, types and
 * callback are passed to the preparation controller, along with the scene cameras it should know
 * about. The created camera is destroyed with this object.
 */
using UnityEngine;
using System;

public class PreparationController : MonoBehaviour {

  public GameObject PreparationCameraPre;
  public SoloPreparationQuestController CtrlPreparation;
  GameObject Cam;

  public void Init(int questId, int questDifficulty, GameDataManager.QuestType qType, GameDataManager.EventType eType, Action action)
  {
    Canvas canvas = GetComponent<Canvas>();
    // The field keeps the camera object for OnDestroy; the local Camera of the same name is the
    // component used below.
    this.Cam = Instantiate(PreparationCameraPre);
    Camera Cam = this.Cam.GetComponent<Camera>();
    canvas.GetComponent<Canvas>().worldCamera = Cam;
    canvas.GetComponent<Canvas>().planeDistance = 10;
    // Mypage draws this camera at depth 20; in the multi lobby the depth changes to 9 only for
    // trial tower events; other scenes keep the prefab's depth.
    if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage)
    {
      Cam.depth = 20;
      SingletonMonoBehaviour<MypageObject>.Instance.PreparationCamera = Cam;
    }
    else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.MultiLoby)
    {
      Singleton<LobbyObject>.Instance.PreparationCamera = Cam;
      if (eType == GameDataManager.EventType.TrialTower)
      {
        Cam.depth = 9;
      }
    }

    CtrlPreparation.questId = questId;
    CtrlPreparation.questDifficulty = questDifficulty;
    CtrlPreparation.qType = qType;
    CtrlPreparation.eType = eType;
    CtrlPreparation.QuestAction = action;
    CtrlPreparation.PreparationCanvas = this.gameObject;

    // The multi lobby passes its UI camera, or the tower camera for trial tower events; Mypage
    // passes its UI camera; other scenes add none.
    if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.MultiLoby) 
    {
      if (eType != GameDataManager.EventType.TrialTower){
        CtrlPreparation.CameraList.Add(Singleton<LobbyObject>.Instance.UICamera);
      }
      else
      {
        CtrlPreparation.CameraList.Add(Singleton<LobbyObject>.Instance.TowerCameraObj.GetComponent<Camera>());
      }
    }
    else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage)
    {
      CtrlPreparation.CameraList.Add(SingletonMonoBehaviour<MypageObject>.Instance.UICamera);
    }
  }

  private void OnDestroy()
  {
    if (Cam != null)
    {
      Destroy(Cam);
      Cam = null;
    }
  }
}
