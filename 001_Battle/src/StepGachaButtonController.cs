/*
 * Sets up a step-gacha banner button. It loads the banner texture from a path built from the gacha
 * data, and on a permitted click it stores the gacha id and switches to the Gacha scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class StepGachaButtonController : MonoBehaviour {
    [SerializeField]
    RawImage img;

    [SerializeField]
    Button button;

    public void Init(MypageData.GachaData data) 
    {
        // Example: id 12 and stepCount 3 give "/Image/Banner/bc0012_0003_tex".
        string path = "/Image/Banner/bc" + data.id.ToString().PadLeft(4, '0') + "_" + data.stepCount.ToString().PadLeft(4, '0') + "_tex";

        // Copying the material keeps later edits from reaching other images that share the
        // original.
        img.material = new Material(img.material);

        var com = img.gameObject.AddComponent<UIAssetLoadController>();
        com.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
        com.Load(path);

        button.OnClickAsObservable().Where(_ => !Singleton<GameUIManager>.Instance.IsTutoProduct && Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ => {
            Singleton<GameDataManager>.Instance.prefsData.GachaPrefs.seletedGachaId = data.id;
            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Gacha);
        }).AddTo(this);

    }

    void Update () {
	}

}
