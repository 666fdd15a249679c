/*
 * Starts the gacha preview movie for a gacha entry once the tutorial value is 99, and decides
 * whether the step-up presentation is used. Init starts a setup coroutine only when the gacha id
 * changes. IsStep picks the presentation mode from the step and ceiling flags and the user's
 * challenge count. The coroutine hands off to the installer singleton and then removes the loading
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GachaMovieController : MonoBehaviourCustom
{
    public Material ProMat;

    public bool isCPK = false;
    public GameObject loadingPre;

    /// <summary>
    /// Last entry passed to Init; it is compared by id so that repeated calls for the same gacha do
    /// not restart setup.
    /// </summary>
    private GachaDataModel data;

    private GameObject LoadingObj;

    public void Init(GachaDataModel _data)
    {
        if (GameDataManager.Instance.userData.Tutorial != 99)
            return;

        // The first call, or a change of id, triggers setup; data is stored either way.
        if (null == data || data.id != _data.id)
        {
            StartCoroutine(InitCoroutine(_data.id, IsStep(_data)));
        }
        data = _data;
    }

    /// <summary>
    /// Step-up is off when stepFlg is false. When stepFlg is true and endFlg is 0 it is on.
    /// Otherwise it is on only while the challenge count is under 3, so a count of 2 gives true and
    /// 3 gives false.
    /// </summary>
    private bool IsStep(GachaDataModel data)
    {
        if (data.stepFlg == false)
            return false;

        if (data.endFlg == 0)
            return true;     //天井フラグが無ければ問答無用でステップアップ演出をする

        //残り回数チェック
        int type = data.GetStepupDrawType();
        UserGachaData userData = GameDataManager.Instance.userGachaData.GetGachaData(data.id, type);
        // A missing user record counts as zero challenges.
        int challengeCount = (userData == null) ? 0 : userData.challengeCount;
        if (challengeCount >= 3)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// SetUp yields one frame and then starts CtrlMovie as its own coroutine, so the loading object
    /// is removed after that frame, not when the movie is ready.
    /// </summary>
    private IEnumerator InitCoroutine(int id, bool isStep)
    {
        if (SingletonMonoBehaviour<GachaMovieInstoller>.Instance != null)
        {
            yield return StartCoroutine(SingletonMonoBehaviour<GachaMovieInstoller>.Instance.SetUp(id, isStep));
        }

        DestroyLoadingObj();
    }

    private IEnumerator Play(int id)
    {
        yield return 0;
    }



    private void OnApplicationQuit()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Keeps at most one loading object, parented here at the local origin with unit scale.
    /// </summary>
    private void MakeLoadingObj()
    {
        if (LoadingObj != null)
            return;

        GameObject obj = Instantiate(loadingPre);
        obj.transform.SetParent(this.transform);

        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        LoadingObj = obj;
    }

    /// <summary>
    /// The reference is cleared even when the object is already gone, so MakeLoadingObj can build a
    /// new one.
    /// </summary>
    private void DestroyLoadingObj()
    {
        if(LoadingObj != null)
            Destroy(LoadingObj);

        LoadingObj = null;
    }
}
