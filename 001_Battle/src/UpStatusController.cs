/*
 * Builds a popup listing, per job, the summed status bonuses from every gift the player has
 * released on the job-craft boards, with the user's icon and a background image. Init gathers
 * released gift ids per board, looks each up in GiftMasterData and sums the values by job and
 * status type. It then starts one coroutine per job that adds a StatusTextBase row for each
 * non-zero total. The background is reused from the job-craft loader when present; otherwise it is
 * loaded from an asset bundle, with a retry popup on failure. After Init, Update reloads the icon
 * whenever the user's icon id changes, and Close destroys the popup after its closing animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UpStatusController : MonoBehaviourCustom
{
    [SerializeField]
    RawImage BGImage;
    [SerializeField]
    Object upStatusTextPre;
    [SerializeField]
    RawImage userIcon;
    /// <summary>
    /// Indexed directly by job number, so it needs an entry at every job index that occurs; for
    /// example, contentList[3] holds job 3's rows.
    /// </summary>
    [SerializeField]
    List<GameObject> contentList;
    /// <summary>
    /// Indexed by status type minus one, so status type 1 uses the first sprite.
    /// </summary>
    [SerializeField]
    List<Sprite> statusIconList;
    [SerializeField]
    Animator anim;

    /// <summary>
    /// Keeps Update from reloading the icon until Init has finished building the popup.
    /// </summary>
    bool isInitEnd = false;

    /// <summary>
    /// Icon id last loaded, as a string; Update compares the user's current id against it.
    /// </summary>
    string iconId = string.Empty;

    public void Init()
    {
        isInitEnd = false;

        SetUserIcon();
        MakeStatusText(GetReleaseGiftIndex());
        isInitEnd = true;

        // In the JobCraft scene, a background already held by JobcraftAssetLoader is reused
        // instead of being loaded again.
        if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.JobCraft)
        {
            if(SingletonMonoBehaviour<JobcraftAssetLoader>.Instance.BackgroundTex != null)
            {
                BGImage.texture = SingletonMonoBehaviour<JobcraftAssetLoader>.Instance.BackgroundTex;
            }
            else
            {
                LoadBackgroundImage();
            }
        }
        else
        {
            LoadBackgroundImage();
        }
    }

    void Update()
    {
        if (!isInitEnd)
        {
            return;
        }

        // Reloads the icon as soon as the user's icon id differs from the one last loaded.
        if(iconId != Singleton<UserDataController>.Instance.IconId.ToString())
        {
            SetUserIcon();
        }
    }

    /// <summary>
    /// 背景画像の読み込み
    /// </summary>
    void LoadBackgroundImage()
    {
        // Stopping by name first leaves at most one name-started background load running.
        StopCoroutine("LoadBGCoroutine");
        StartCoroutine("LoadBGCoroutine");
    }
    /// <summary>
    /// 背景画像の読み込みコルーチン
    /// </summary>
    /// <returns>IEnumerator</returns>
    public IEnumerator LoadBGCoroutine()
    {
        bool isFailed = false;
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(
        "/Image/Ui_bg/bu0010_tex",
        cache: true,
        crash: false,
        timeOut: 0,
        cacheKey: string.Empty
        ))
        {
            // Polls once per frame until the request finishes.
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null)
            {
                BGImage.texture = (Texture2D)nr.AssetBundle;
                yield return 0;
            }
            else
            {
                // On failure the response is released first, and the load runs again only when
                // the retry popup is accepted.
                isFailed = true;
            }
        }

        if (isFailed)
        {
            // The first popup callback means retry and the second means give up; both end the wait
            // below.
            var isRetry = false;
            var isEnd = false;
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
            {
                isRetry = true;
                isEnd = true;
            }, () =>
            {
                isEnd = true;
            });

            while (!isEnd)
            {
                yield return 0;
            }

            if (isRetry)
            {
                // A retry runs a fresh load nested inside this one and waits for it, so each
                // further failure brings one more popup.
                yield return StartCoroutine(LoadBGCoroutine());
            }
        }
    }

    /// <summary>
    /// ユーザーのアイコンをセット
    /// </summary>
    void SetUserIcon()
    {
        // Cached before loading, so Update sees a match and does not start the same load again.
        iconId = Singleton<UserDataController>.Instance.IconId.ToString();

        if (userIcon != null)
        {
            userIcon.material = null;
        }

        // For example, icon id 7 is padded by PadLeft to "0007", giving
        // "/Image/icon/User2/pe0007_tex".
        string cUrl = string.Format("/Image/icon/User2/pe{0:D4}_tex", iconId.PadLeft(4, '0'));

        var LoadController = userIcon.gameObject.GetComponent<UIAssetLoadController>();
        // Reuses the loader component already on the icon, or adds one the first time.
        if (LoadController == null) LoadController = userIcon.gameObject.AddComponent<UIAssetLoadController>();
        LoadController.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
        LoadController.DestroyAssetLoadParentObj();
        LoadController.Load(cUrl, false, true);
    }

    /// <summary>
    /// 開放済みギフト一覧
    /// </summary>
    Dictionary<int, List<int>> GetReleaseGiftIndex()
    {
        Dictionary<int, List<int>> DataList = new Dictionary<int, List<int>>();

        // Keys are board types; each maps to the ids of its released gifts in stored order.
        foreach (int key in Singleton<GameDataManager>.Instance.jobcraftData.Data.Keys)
        {
            List<int> giftIds = new List<int>();
            for (int i = 0; i < Singleton<GameDataManager>.Instance.jobcraftData.Data[key].Count; i++)
            {                
                giftIds.Add(Singleton<GameDataManager>.Instance.jobcraftData.Data[key][i].id);
            }

            DataList.Add(key, giftIds);
        }
        
        return DataList;
    }

    /// <summary>
    /// ステータステキストの生成
    /// </summary>
    void MakeStatusText(Dictionary<int, List<int>> dataList)
    {
        Dictionary<int, Dictionary<int, int>> jobUpStatusDic = new Dictionary<int, Dictionary<int, int>>();

        foreach (int key in dataList.Keys)
        {
            for (int i = 0; i < dataList[key].Count; i++)
            {
                // Board key and gift id together select the master entry: type1 is the job, type2
                // the status type, and value the bonus.
                GiftDataModel targetData = CacheManager.GiftMasterData[key.ToString()][dataList[key][i].ToString()];

                //タイプ6は全ジョブに加算
                if (targetData.type1 == 6)
                {
                    // A type-6 gift is spread over jobs 1 to 5; for example, +4 on status 3 adds 4
                    // to that status for each of the five jobs.
                    for (int j = 1; j < 6; j++)
                    {
                        CheckJobUpStatus(j, targetData.type2, targetData.value, jobUpStatusDic);
                    }
                }
                else
                {
                    CheckJobUpStatus(targetData.type1, targetData.type2, targetData.value, jobUpStatusDic);
                }
            }
        }
        // Jobs are sorted ascending, so their row coroutines start in job order.
        var sortedDic = SortDic(jobUpStatusDic);

        foreach (int key in sortedDic.Keys)
        {
            StartCoroutine(MakeJobStatusText(key, sortedDic[key]));
        }
    }

    /// <summary>
    /// ジョブごとのステータスをチェック
    /// </summary>
    void CheckJobUpStatus(int type1, int type2, int value, Dictionary<int, Dictionary<int, int>> jobUpStatusDic)
    {
        // For example, two gifts for job 2 and status 3 worth 5 and 10 leave [2][3] at 15; a
        // type-6 gift of 4 on status 3 then makes it 19.
        if (!jobUpStatusDic.ContainsKey(type1))
        {
            jobUpStatusDic.Add(type1, new Dictionary<int, int> { { type2, value } });
        }
        else
        {
            if (!jobUpStatusDic[type1].ContainsKey(type2))
            {
                jobUpStatusDic[type1].Add(type2, value);
            }
            else
            {
                jobUpStatusDic[type1][type2] += value;
            }
        }
    }

    /// <summary>
    /// ステータス上昇値テキストを生成
    /// </summary>
    IEnumerator MakeJobStatusText(int jobType, Dictionary<int, int> dic)
    {
        // Waits one frame before creating rows.
        yield return 0;
        var sortData = SortDic2(dic);

        foreach (int key in sortData.Keys)
        {
            //ゼロ除外
            if (sortData[key] == 0)
            {
                continue;
            }

            GameObject sObj = (GameObject)Instantiate(upStatusTextPre);
            sObj.transform.SetParent(contentList[jobType].transform);
            // The transform is reset after parenting so the row sits at unit scale under the job's
            // content.
            Singleton<GameUIManager>.Instance.InitRectTransform(sObj, Vector3.one);
            StatusTextBase status = sObj.GetComponent<StatusTextBase>();
            // The status type names the row and, minus one, picks its icon.
            status.Init(key, sortData[key], statusIconList[key - 1]);
        }
    }

    Dictionary<int, Dictionary<int, int>> SortDic(Dictionary<int, Dictionary<int, int>> dic)
    {
        List<int> keyList = new List<int>();
        foreach (int key in dic.Keys)
        {
            keyList.Add(key);
        }

        // Keys are sorted ascending and added to a new dictionary in that order; callers enumerate
        // the result expecting that order.
        keyList.Sort();

        var sorted = new Dictionary<int, Dictionary<int, int>>();
        for (int i = 0; i < keyList.Count; i++)
        {
            // Finds the matching key in the source; each key occurs once, so each is added once.
            foreach (int key in dic.Keys)
            {
                if (keyList[i] == key)
                {
                    sorted.Add(key, dic[key]);
                    break;
                }
            }
        }

        return sorted;
    }

    /// <summary>
    /// Same rebuild as SortDic, applied to one job's status totals so rows appear in status-type
    /// order.
    /// </summary>
    Dictionary<int, int> SortDic2(Dictionary<int, int> dic)
    {
        List<int> keyList = new List<int>();
        foreach (int key in dic.Keys)
        {
            keyList.Add(key);
        }

        keyList.Sort();

        var sorted = new Dictionary<int, int>();
        for (int i = 0; i < keyList.Count; i++)
        {
            foreach (int key in dic.Keys)
            {
                if (keyList[i] == key)
                {
                    sorted.Add(key, dic[key]);
                    break;
                }
            }
        }

        return sorted;
    }

    /// <summary>
    /// 閉じる処理
    /// </summary>
    public void Close()
    {
        // The callback runs after the closing animation has played.
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
        {
            // Unity's overloaded null check skips Destroy when the object is already gone; swiping
            // is re-enabled in either case.
            if (this != null && gameObject != null)
            {
                Destroy(gameObject);
            }
            SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
        });
    }
}
