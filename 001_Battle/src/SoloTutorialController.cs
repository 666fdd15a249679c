/*
 * A singleton that sets up the tutorial canvas: Init clones the camera prefab, makes the clone the
 * canvas's world camera and raises its depth at one tutorial step, while OnDestroy destroys the
 * clone before the base teardown.
 */
using UnityEngine;

public class SoloTutorialController : Singleton<SoloTutorialController>
{
    //  背景
    public GameObject           BackGroung;

    //  ルート
    public GameObject Root;

    //  カメラ
    public GameObject SoloTutorialCamera;

    //  ボタン
    public GameObject Button;

    //  ユニット
    public GameObject Unit;

    public GameObject SoloTutorialCameraPre;


    protected override void OnDestroy()
    {
        // The clone exists only after Init, and clearing the field leaves no reference to the
        // destroyed object.
        if (SoloTutorialCamera != null)
        {
            MonoBehaviourCustom.Destroy(SoloTutorialCamera);
            SoloTutorialCamera = null;
        }

        base.OnDestroy();
    }

    // チュートリアル初期化
    public void Init()
    {
        SoloTutorialCamera = GameObject.Instantiate(SoloTutorialCameraPre) as GameObject;
        Camera thisCamera = SoloTutorialCamera.GetComponent<Camera>();
        GetComponent<Canvas>().worldCamera = thisCamera;
        // チュートリアル用のカメラは表示遅くする
        if(Singleton<GameDataManager>.Instance.userData.Tutorial == (int)TutorialController.TutorialType.WORLD_2)
        {
            // A higher depth draws this camera after the lower-depth cameras at the WORLD_2
            // step.
            thisCamera.depth = 75;
        }
    }
}
