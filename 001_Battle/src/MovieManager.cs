/*
 * Plays the next queued gacha movie each time the movie scene loads. Start takes the first id off
 * the user's queue, reports it to the server, downloads the movie archive, binds it, then spawns a
 * player, loads it and plays it. The install and bind steps retry through each other: a failed
 * bind downloads the archive and binds again, and only a successful bind sets isBindEnd, which
 * Start waits on. When the movie ends, EndMovie reloads this scene while ids remain, or otherwise
 * goes to Mypage, so one id is used per scene load.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

/// <summary>
/// ムービー周りの制御
/// </summary>
public class MovieManager : MonoBehaviour
{

    bool isBindMiss = false;
    bool isBindEnd = false;
    int id = 0;
    /// <summary>
    /// Latest download fraction, written by the response callback and shown by the InstallCheck
    /// loop.
    /// </summary>
    float progress = 0;

    CriFsBinder CriBinder;
    /// <summary>
    /// Ids of successful binds, released by UnbindCpk before each new bind and on destroy.
    /// </summary>
    private List<uint> bindId = new List<uint>();
    IEnumerator Start()
    {
        // Expects at least one queued id; an empty list throws at this index.
        id = Singleton<GameDataManager>.Instance.userMovieData.GachaMovieIds[0];
        Singleton<GameDataManager>.Instance.userMovieData.GachaMovieIds.RemoveAt(0);

        yield return StartCoroutine(SetGachaMovieDataCoroutine(id));

        StartCoroutine(InstallCheck("dg" + id.Complete(4) + "_cpk.cpk", () =>
        {
            StartCoroutine("BindCpk", id);
        }));

        while (!isBindEnd)
        {
            yield return 0;
        }

        yield return 0;

        //再生イベント
        GameObject movieObj = MovieInstance.Instance.InstanceMovieMain();
        MoviePlayerController ctrlMovie = movieObj.GetComponent<MoviePlayerController>();
        CriManaPlayer criPlayer = movieObj.GetComponent<CriManaPlayer>();
        RawImage movieTexture = ctrlMovie.TargetTexture;

        movieObj.GetComponent<RectTransform>().localScale = new Vector3(1, -1, 1);

        ctrlMovie.id = id;
        movieTexture.enabled = false;

        // Set before Load, which closes the player on a prepare error.
        ctrlMovie.EndCallback = EndMovie;
        yield return StartCoroutine(ctrlMovie.Load(null));

        ctrlMovie.SkipTapArea.onClick.AddListener(() =>
        {
            ctrlMovie.SkipAnimator.SetTrigger("TapFlag");
        });

        StartCoroutine(ctrlMovie.Play());

        // The loading window and the hidden texture stay as they are until the player reports
        // Playing.
        while (ctrlMovie.status != CriManaPlayer.Status.Playing)
        {
            yield return 0;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        movieTexture.enabled = true;
        // The texture scale can be negative, so its absolute value sets the visible part, e.g. a
        // scale of (0.9, -0.75) gives a uvRect from 0,0 to 0.9,0.75.
        Vector2 size = new Vector2(Mathf.Abs(criPlayer.movieMaterial.mainTextureScale.x), Mathf.Abs(criPlayer.movieMaterial.mainTextureScale.y));
        movieTexture.uvRect = new Rect(Vector2.zero, size);
    }

    IEnumerator InstallCheck(string fileName, UnityAction callback)
    {
        bool isLoad = true;
        bool isError = false;
        string errorMessage = string.Empty;
        progress = 0f;

        //CriFsBinderクラスのインスタンスを作る
        //解放時にCriFsBinderが保持するバインダーID群を破棄する
        if (CriBinder == null)
        {
            CriBinder = new CriFsBinder();
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.MakeMidlleLoadingWindow();

        //ダウンロード開始
        StartCoroutine(Singleton<CriInstallManager>.Instance.DownloadFile(fileName, CriInstallManager.InstallType.Movie, (error) =>
        {
            // Any non-null, non-empty error string marks a failure; in both cases the download
            // counts as finished.
            if (error != string.Empty && error != null)
            {
                isError = true;
                errorMessage = error;
            }

            isLoad = false;
        },
        response =>
        {
            // Progress is copied only while below 1; after the download ends, the loop shows 1.
            if (response != null && response.request.Progress < 1f)
            {
                progress = response.request.Progress;
            }
        }));

        while (isLoad)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.SetLoadingMediumPopupView(progress);

            yield return 0;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.SetLoadingMediumPopupView(1f);

        //エラーならここで戻る
        if (isError)
        {
            // On error, a timeout popup offers either a retry, which reruns this check with the
            // same callback, or a return to the logo scene; the callback is not called.
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
            {
                StartCoroutine(InstallCheck(fileName, callback));
            }, () =>
            {
                StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
            });
            yield break;
        }

        callback();
    }

    IEnumerator BindCpk(int id)
    {
        isBindMiss = false;
        // Pads the id to four digits, e.g. 7 gives dg0007_cpk.cpk, under the Movie folder of the
        // persistent data path.
        string CpkFilename = "dg" + id.ToString().PadLeft(4, '0') + "_cpk.cpk";
        string localCpkPath = Path.Combine(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie/", CpkFilename);

        // Earlier binds are released first, so bindId holds at most this bind.
        UnbindCpk();

        CriFsBindRequest request;
        request = CriFsUtility.BindCpk(CriBinder, localCpkPath);

        // Unity's equality reads a destroyed component as null, so the coroutine stops if this
        // object is gone.
        if (this == null)
        {
            yield break;
        }

        yield return request.WaitForDone(this);

        if (request.error == null)
        {
            bindId.Add(request.bindId);
        }
        else
        {
            // isBindEnd stays false here, so Start keeps waiting through the retry.
            request.Dispose();
            isBindMiss = true;
            StartCoroutine(InstallCheck("dg" + id.Complete(4) + "_cpk.cpk", () =>
            {
                StartCoroutine("BindCpk", id);
            }));
            yield break;
        }
        request.Dispose();
        isBindEnd = true;
    }

    public void UnbindCpk()
    {
        for (int i = 0; i < bindId.Count; i++)
        {
            if (bindId[i] > 0)
            {
                CriFsBinder.Unbind(bindId[i]);
            }
        }
        bindId.Clear();
    }

    /// <summary>
    /// Releases the binds before disposing the binder they came from.
    /// </summary>
    void OnDestroy()
    {
        UnbindCpk();
        if (CriBinder != null)
        {
            CriBinder.Dispose();
            CriBinder = null;
        }
    }

    void EndMovie()
    {

        // While queued ids remain, this scene loads again and its Start plays the next one.
        if (Singleton<GameDataManager>.Instance.userMovieData.GachaMovieIds.Count == 0)
        {
            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
        }
        else
        {
            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Movie);
        }
    }


    IEnumerator SetGachaMovieDataCoroutine(int id)
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        bool isLoad = false;

        string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/gacha/movie/status/set";
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("gid", id.ToString());
        // Reports this gacha id with status 1 before the movie plays.
        param.Add("status", "1");
        using (var response = Singleton<NetworkManager>.Instance.Download(url, param, true, true))
        {
            while (!response.IsDone) { yield return null; }

            // On a response error it returns here without removing the loading window; Start
            // carries on either way.
            if (response.Error != null)
            {
                yield break;
            }
             isLoad = true;
        }
        while (!isLoad)
        {
            yield return 0;
        }
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }
}
