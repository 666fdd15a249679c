/*
 * Creates the mission popup for a given mission type. Each call destroys the previous popup first,
 * places the new one on top of the canvas and lets MissionUIController set it up for that type.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

//ミッションポップアップ表示用データ
public class MissionPopupController : MonoBehaviourCustom {

    GameObject missionObj;       //ポップアップ

    public IEnumerator MakeMissionPopupCoroutine(MISSION_TYPE type = MISSION_TYPE.DAILY)
    {
        //ポップアップが空でないなら消滅
        if (missionObj != null)
        {
            Destroy(missionObj);
            missionObj = null;
        }
        // Destroy takes effect at the end of the frame, so waiting one frame lets the old popup
        // disappear before its replacement is built.
        yield return 0;
        missionObj = MakeInitMissionPopup(type);
    }


    /// <summary>
    /// ミッションポップアップの作成(ミッション情報は通信で取得せずに作成だけの場合こちらを使用)
    /// </summary>
    /// <param name="type">DAILY/MAIN</param>
    /// <returns></returns>
    public GameObject MakeInitMissionPopup(MISSION_TYPE type) {

        if (missionObj != null)
        {
            Destroy(missionObj);
            missionObj = null;
        }

        //ミッションポップアップの作成
        GameObject tmp = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.MissionPopup) as GameObject;
        tmp.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(tmp, Vector3.one);

        //ミッションポップアップを最前面に表示
        tmp.transform.SetAsLastSibling();

        MissionUIController ctrlMission = tmp.GetComponent<MissionUIController>();

        //ミッションボタンのセットアップ
        ctrlMission.Setup(type);

        // Stored so that the next call can find and replace it.
        missionObj = tmp;

        return tmp;
    }
}
