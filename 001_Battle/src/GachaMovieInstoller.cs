/*
 * Downloads, binds and loops a gacha preview movie packed in a CPK archive for one id, with a
 * banner or step image shown between plays. SetUp records the id and mode, stops earlier loops,
 * resets the player material and starts CtrlMovie. CtrlMovie starts Install, which either binds
 * the local archive through BindCpk or downloads it first while CtrlProgress drives the slider.
 * CtrlMovie then shows the banner, waits for isBindEnd, plays the USM from the binder for its
 * length and repeats. OnDisable sets isDestroy and tears down the player, the downloads, the
 * bindings and the binder, and every coroutine checks isDestroy after it waits.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class GachaMovieInstoller : SingletonMonoBehaviour<GachaMovieInstoller>
{
    private enum InstallMode { Install, Binding, Playing, Download, Local };

    private CriFsBinder binder = null;

    public RawImage MovieBannerImage;
    public RawImage MovieStepImage;
    public Slider MovieBannerSlider;
    public Animator MovieBannerAnim;

    public CriManaPlayer moviePlayer;
    public Material ProMat;

    public Text installProcessText;

    /// <summary>
    /// Bind ids from successful BindCpk calls. UnbindCpk clears them before each new bind and
    /// during teardown.
    /// </summary>
    private List<uint> bindId = new List<uint>();
    /// <summary>
    /// Downloads in progress, keyed by CPK file name. A second Install for the same file only
    /// reattaches the progress display.
    /// </summary>
    private Dictionary<string, CriFsInstallRequest> installRequest = new Dictionary<string, CriFsInstallRequest>();

    private bool isDestroy = false;

    /// <summary>
    /// Id from the latest SetUp. A download that finishes for an older id is not bound.
    /// </summary>
    private int nowId = 0;

    private bool isStep = false;

    /// <summary>
    /// Set by BindCpk after a successful bind. CtrlMovie will not play until it is true, and it
    /// stays true for later loop passes.
    /// </summary>
    private bool isBindEnd = false;
    /// <summary>
    /// Set when a bind fails. The next Install then skips the version check and downloads the
    /// archive again.
    /// </summary>
    private bool isBindMiss = false;
    /// <summary>
    /// True only while this instance has turned off the global button flag, so ReleaseButtonLock
    /// never re-enables buttons that something else disabled.
    /// </summary>
    private bool isButtonLocked = false;

    private void ReleaseButtonLock()
    {
        if (isButtonLocked)
        {
            isButtonLocked = false;
            GameUIManager.Instance.IsButtonOn = true;
        }
    }

    /// <summary>
    /// The field is set to null so that later checks skip all player work.
    /// </summary>
    public void DestroyPlayer()
    {
        moviePlayer.Stop();
        Destroy(moviePlayer);
        moviePlayer = null;
    }

    /// <summary>
    /// Restarts the whole pipeline for an id. BindCpk also calls it after a failed bind to force a
    /// fresh download.
    /// </summary>
    public IEnumerator SetUp(int id, bool _isStep)
    {
        nowId = id;
        isStep = _isStep;

        if (null == binder)
        {
            binder = new CriFsBinder();
        }
        // These string stops reach only coroutines started by name, which is how CtrlMovie and
        // BindCpk are started here.
        StopCoroutine("CtrlMovie");
        StopCoroutine("BindCpk");
        ReleaseButtonLock();

        SetMaterial();

        // The current movie is muted and stopped before CtrlMovie replaces it.
        if (moviePlayer != null && !isDestroy)
        {
            moviePlayer.volume = 0f;
            moviePlayer.Stop();
        }

        yield return 0;

        StartCoroutine("CtrlMovie", id);
    }

    /// <summary>
    /// Hides the banner, step image and slider and stops the loops, but leaves the player and the
    /// bindings in place.
    /// </summary>
    public void InitMovieAnimFlg()
    {
        MovieBannerImage.gameObject.SetActive(false);
        MovieStepImage.gameObject.SetActive(false);
        MovieBannerSlider.gameObject.SetActive(false);
        MovieBannerAnim.SetBool("LoadMovieFlag", false);
        StopCoroutine("CtrlMovie");
        StopCoroutine("BindCpk");
        ReleaseButtonLock();
    }


    private IEnumerator CtrlMovie(int id)
    {
        isBindEnd = false;
        bool isFirst = true;

        // Install runs alongside the banner, so the download or bind overlaps the banner wait.
        StartCoroutine("Install", id);

        while (true)
        {
            MovieBannerAnim.SetBool("LoadMovieFlag", false);

            // The banner wait runs on every pass. Then the loop holds until BindCpk sets
            // isBindEnd, which happens once.
            yield return StartCoroutine("CtrlBanner", id);

            while (!isBindEnd) yield return 0;

            MovieBannerAnim.SetBool("LoadMovieFlag", true);

            // This calls the class's own Play, which sets the file from the binder, prepares the
            // player and starts it.
            Play(id);

            // Waits until the player reports Playing or PlayEnd, or until the player is gone or
            // teardown has begun.
            while (moviePlayer != null && !isDestroy && moviePlayer.status != CriManaPlayer.Status.Playing && moviePlayer.status != CriManaPlayer.Status.PlayEnd)
                yield return 0;

            yield return 0;

            if (moviePlayer != null && !isDestroy)
            {
                // On the first play only, the RawImage UV rect is sized from the absolute texture
                // scale of the movie material.
                if (isFirst)
                {
                    //再生終了するまでが最初の挙動なので設定する
                    Vector2 size = new Vector2(Mathf.Abs(moviePlayer.movieMaterial.mainTextureScale.x), Mathf.Abs(moviePlayer.movieMaterial.mainTextureScale.y));
                    RawImage rImg = moviePlayer.gameObject.GetComponent<RawImage>();
                    rImg.uvRect = new Rect(Vector2.zero, size);
                }

                uint totalFrame = moviePlayer.movieInfo.total_frames;
                // The movie length is taken as frames over the target frame rate; for example, 300
                // frames at 30 gives 10 seconds.
                float totalTime = (float)totalFrame / (float)Application.targetFrameRate;
                yield return new WaitForSeconds(totalTime);

                if (moviePlayer != null && !isDestroy)
                    moviePlayer.Stop();
            }

            isFirst = false;
        }
    }

    private IEnumerator CtrlBanner(int id)
    {
        if (!isStep)
        {
            MovieBannerImage.gameObject.SetActive(true);
            MovieStepImage.gameObject.SetActive(false);

            // The id is padded to four digits, so id 12 gives "/Image/Banner/bg0012_big_tex". The
            // normal banner stays for 3 seconds.
            string path = "/Image/Banner/bg" + id.ToString().PadLeft(4, '0') + "_big_tex";

            var loader = MovieBannerImage.GetComponent<UIAssetLoadController>();
            if (!loader)
            {
                loader = MovieBannerImage.gameObject.AddComponent<UIAssetLoadController>();
            }
            loader.Load(path, false, true);

            yield return new WaitForSeconds(3.0f);
        }
        else
        {
            MovieBannerImage.gameObject.SetActive(false);
            MovieStepImage.gameObject.SetActive(true);

            
            // The step-up image uses the same padding, for example "/Gacha/Image/gt0012_tex", and
            // stays for 5 seconds.
            string path = "/Gacha/Image/gt" + id.ToString().PadLeft(4, '0') + "_tex";

            var loader = MovieStepImage.GetComponent<UIAssetLoadController>();
            if (!loader)
            {
                loader = MovieStepImage.gameObject.AddComponent<UIAssetLoadController>();
            }
            loader.Load(path, false, true);

            

            yield return new WaitForSeconds(5.0f);

        }
    }

    /// <summary>
    /// Copies the download progress into the slider each frame until it reaches 1, then lets
    /// ProgressOff hide the slider.
    /// </summary>
    private IEnumerator CtrlProgress(CriFsInstallRequest request)
    {
        MovieBannerSlider.gameObject.SetActive(true);

        while (request != null && request.progress < 1f)
        {
            MovieBannerSlider.value = request.progress;
            yield return 0;
        }
        ProgressOff(request);
    }

    /// <summary>
    /// The slider is hidden when the request is null or complete; otherwise it stays visible.
    /// </summary>
    private void ProgressOff(CriFsInstallRequest request)
    {
        MovieBannerSlider.gameObject.SetActive(true);
        if (null == request || request.progress >= 1f)
        {
            MovieBannerSlider.gameObject.SetActive(false);
        }
    }

    private IEnumerator Install(int id)
    {
        if (isDestroy) yield break;

        yield return 0;

        // For id 12 the archive name is "dg0012_cpk.cpk", saved under the persistent data path in
        // "/Movie/".
        string filePath = "dg" + id.ToString().PadLeft(4, '0') + "_cpk.cpk";

        string serverPath = GameDataManager.Instance.GetMovieAssetPath();
        string folder = "/Movie/";
        string saveDirectory = GameDataManager.Instance.GetPersistentDataPath() + folder;

        if (installRequest.ContainsKey(filePath))
        {
            StopCoroutine("CtrlProgress");
            StartCoroutine("CtrlProgress", installRequest[filePath]);
            yield break;
        }

        //DLしていない場合はDLを行う
        if (!isBindMiss && !CriInstallManager.Instance.checkUpdateVersion(filePath, CriInstallManager.InstallType.Movie))
        {
            if ((null == this) || (true == isDestroy))
                yield break;

            // This is the path where no download is done: the slider is hidden and the existing
            // local archive is bound.
            ProgressOff(null);

            StartCoroutine("BindCpk", id);
            yield break;
        }

        // Downloads from the movie asset path to the local save path, with the progress slider
        // attached.
        installRequest.Add(filePath, CriFsUtility.Install(serverPath + filePath, saveDirectory + filePath));
        StopCoroutine("CtrlProgress");
        StartCoroutine("CtrlProgress", installRequest[filePath]);
        yield return installRequest[filePath].WaitForDone(this);

        if (installRequest[filePath].error == null)
        {
            // The version is saved only when this id is still the current one, together with the
            // bind.
            if (id == nowId)
            {
                StartCoroutine("BindCpk", id);
                CriInstallManager.Instance.saveFileVersion(filePath, CriInstallManager.InstallType.Movie);
            }
        }
        else
        {
            // On error the download restarts. The new Install yields a frame before it checks the
            // dictionary, and by then this one has removed the entry, so it downloads again.
            installRequest[filePath].Dispose();
            StartCoroutine("Install", id);
        }
        // The entry is disposed and removed in both branches.
        installRequest[filePath].Dispose();
        installRequest[filePath] = null;
        installRequest.Remove(filePath);
    }

    private IEnumerator BindCpk(int id)
    {
        // Cleared first so that only this attempt's failure can set it.
        isBindMiss = false;

        if (isDestroy)
            yield break;

		// Buttons stay locked while binding.
		GameUIManager.Instance.IsButtonOn = false;
		// Paired with ReleaseButtonLock on success. On failure, the SetUp that restarts the
		// process releases the lock.
		isButtonLocked = true;

        string CpkFilename = "dg" + id.ToString().PadLeft(4, '0') + "_cpk.cpk";

        string folder = "/Movie/";
        string localCpkPath = System.IO.Path.Combine(GameDataManager.Instance.GetPersistentDataPath() + folder, CpkFilename);

        //以前のバインド情報を消す
        UnbindCpk();

        // Binds the local archive file into the shared binder; earlier bindings were removed just
        // before.
        CriFsBindRequest request = CriFsUtility.BindCpk(binder, localCpkPath);

        if (null == this || true == isDestroy)
            yield break;

        yield return request.WaitForDone(this);

        if (isDestroy)
            yield break;

        // 終了チェック
        if (request.error == null)
        {
            // バインド成功した場合、リストに保持
            bindId.Add(request.bindId);
        }
        else
        {
            // A failed bind marks isBindMiss and restarts SetUp, so the next Install downloads the
            // archive again.
            request.Dispose();
            isBindMiss = true;
            StartCoroutine(SetUp(id, isStep));
            yield break;
        }

        // バインドリクエストを破棄
        request.Dispose();

		// Buttons come back only after a successful bind. isBindEnd is then set, which lets
		// CtrlMovie start playback.
		ReleaseButtonLock();

        //ヌルのチェックはロードの完了前に呼んでいるとエラーとなるためここでやる
        isBindEnd = true;
    }

    private void Play(int id)
    {
        if (moviePlayer == null || isDestroy)
            return;

        // The movie file inside the bound archive, for example "dg0012_usm.usm" for id 12.
        string CpkItemFileName = "dg" + id.ToString().PadLeft(4, '0') + "_usm.usm";

        if (binder != null)
        {
            //再生先をセット
            moviePlayer.SetFile(binder, CpkItemFileName);

            // A fresh material is made before Prepare and Play for each playback.
            SetMaterial();

            //再生準備開始
            moviePlayer.Prepare();

            moviePlayer.Play();
        }


    }

    /// <summary>
    /// Destroys the previous movie material at once and gives the player and its RawImage the same
    /// new copy of ProMat.
    /// </summary>
    private void SetMaterial()
    {
        if (moviePlayer == null || isDestroy)
            return;

        //古いのを破棄
        DestroyImmediate(moviePlayer.movieMaterial);
        moviePlayer.movieMaterial = null;

        moviePlayer.movieMaterial = new Material(ProMat);
        moviePlayer.gameObject.GetComponent<RawImage>().material = moviePlayer.movieMaterial;

    }

    /// <summary>
    /// CPKファイルをアンバインド
    /// </summary>
    public void UnbindCpk()
    {
        // 保持しているリストの分アンバインド
        for (int i = 0; i < bindId.Count; ++i)
        {
            // Only ids above zero are unbound, but the list is cleared in every case.
            if (bindId[i] > 0)
            {
                CriFsBinder.Unbind(bindId[i]);
            }
        }

        bindId.Clear();
    }

    /// <summary>
    /// Stops and destroys the player component, disposes the downloads still in progress and
    /// removes all bindings. The binder itself is left to OnDisable.
    /// </summary>
    private void reset()
    {
        if (moviePlayer != null)
        {
            // 読み込み途中でシーン遷移した場合にリリースでも止まることがあるため停止…
            moviePlayer.Stop();
            Destroy(moviePlayer);
        }
        disposeDownloadingRequest();
        UnbindCpk();
    }

    ///
    /// アンバインド処理  reset後のバインダーのUnloadは例外が発生することがある。
    void OnDisable()
    {
        // This is set first, so running coroutines leave at their next isDestroy check and do not
        // touch the player or the binder.
        isDestroy = true;
        ReleaseButtonLock();
        // シーン遷移した場合、バインダ等をDisposeする
        if (this != null)
        {
            reset();
            if (null != binder)
            {
                binder.Dispose();
            }
            binder = null;
        }
    }

    /// <summary>
    /// Requests that are already disposed are skipped. The entries stay in the dictionary.
    /// </summary>
    private void disposeDownloadingRequest()
    {
        foreach (KeyValuePair<string, CriFsInstallRequest> keyValue in installRequest)
        {
            if (false == keyValue.Value.isDisposed)
            {
                keyValue.Value.Dispose();
            }
        }

    }

}
