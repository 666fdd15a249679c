/*
 * Brings the client's master tables, resource lists, sound and movie packages and shaders up to
 * date with the server, and keeps the loading gauge in step with that work. A version check
 * returns the server's version numbers and a hash per table. These are compared with the five
 * versions saved through Storage and with MD5 hashes of the encrypted JSON files under the
 * persistent Json folder, and each table is then either downloaded or read back from disk. Every
 * response is AES-decrypted with keys from GameDataManager, parsed by ConvertDictionary into a
 * typed CacheManager table, and reported through OnNext or OnError, which advance the shared
 * counters that the coroutines poll before warming shaders and saving the new versions. Package
 * installs run through CriInstallManager with weighted progress, and failures open popups whose
 * retry actions rerun only the items not yet marked done. Init must run first, because it sets GM
 * and clears the counters and the error flag.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using LitJson;
using UniRx;
using System;

/// <summary>
/// Used as a single instance through Singleton. Its coroutines are started with StartCoroutine on
/// this object, and gameObject must also carry a FirstAssetLoadController for the install, gauge
/// and first-asset steps.
/// </summary>
public class GameMasterManager : Singleton<GameMasterManager>
{
    /// <summary>
    /// Set by Init from GMSingleton. Every network call and persistent-path lookup below goes
    /// through it, so any method that touches the network or files needs Init to have run first.
    /// </summary>
    private GameManager GM { get; set; }

    /// <summary>
    /// In-memory copy of the five versions the client holds. SetLocalVersionData fills it from
    /// storage and SetVersion fills it from a server reply. The update coroutines compare it
    /// against the reply to decide which lists and tables to refetch.
    /// </summary>
    private class Versions
    {
        public int MasterVer;
        public int AssetVer;
        public int ShaderVer;
        public int SoundVer;
        public int MovieVer;
    }

    /// <summary>
    /// バージョン別取得データ
    /// </summary>
    public sealed class VersionData : IStorageBaseClass
    {
        /// <summary>
        /// Persisted form of the same five versions, written and read by Storage under the key
        /// "VersionData". The five values are stored as 32-bit ints in one fixed order.
        /// </summary>
        public int masterVer;
        public int assetVer;
        public int shaderVer;
        public int soundVer;
        public int movieVer;

        /// <summary>
        /// Parameterless, so SetLocalVersionData can hand Storage.Load an empty instance for load
        /// to fill. Until filled, every field is 0.
        /// </summary>
        public VersionData() { }

        /// <summary>
        /// 指定されたBinaryWriterを使ってデータを保存する
        /// </summary>
        public void save(BinaryWriter writer)
        {
            // The write order (master, asset, shader, sound, movie) must match the read order in
            // load, because the stream carries no field names.
            writer.Write(masterVer);
            writer.Write(assetVer);
            writer.Write(shaderVer);
            writer.Write(soundVer);
            writer.Write(movieVer);
        }

        public void load(BinaryReader reader)
        {
            // Reads five ints back in the order save wrote them. Reordering one method without the
            // other would silently swap versions, for example assigning the shader number to
            // sound.
            masterVer = reader.ReadInt32();
            assetVer = reader.ReadInt32();
            shaderVer = reader.ReadInt32();
            soundVer = reader.ReadInt32();
            movieVer = reader.ReadInt32();
        }
    }
    /// <summary>
    /// Endpoint path appended to GetServerProgramPath. CheckVersion and DebugMasterImport both call
    /// it and differ only in the cmv query value they send.
    /// </summary>
    private const string checkMasterUrl = "api/check/version";
    private const string baseUrl = "master/";
    /// <summary>
    /// Endpoints for the four resource lists. MasterLoad maps the names assetHash, shaderHash,
    /// soundVersion and movieVersion onto these same paths, so a missing local list can be
    /// refetched through the general table loader.
    /// </summary>
    private const string checkAssetHashUrl = "api/resource/asset_list";
    private const string shaderUrl = "api/resource/shader_list";
    private const string soundUrl = "api/resource/sound_list";
    private const string movieUrl = "api/resource/movie_list";

    /// <summary>
    /// Gauge units per item: each movie counts 150, each sound file 10 and each first-load asset 1,
    /// so larger downloads move the bar further. With three movie keys, IncrementMovieFileCount
    /// adds 450.
    /// </summary>
    public const float MovieGaugeWeight = 150f;
    public const float SoundGaugeWeight = 10f;
    public const float AssetGaugeWeight = 1f;

    /// <summary>
    /// Target total of the loading gauge. Callers add the expected work through addLoadingCount
    /// before starting it, and the polling loops finish once the completed total reaches this
    /// value.
    /// </summary>
    private float _loadingCount = 0f;
    /// <summary>
    /// Completed units of the gauge. IncrementLoadingCountComp advances it for tables, and
    /// installCpk sets it from weighted package progress.
    /// </summary>
    public float loadingCompCount { get { return _loadingCompCount; } }
    private float _loadingCompCount { get; set; }
    public float loadingCount { get { return _loadingCount; } }

    public float assetLoadingCompCount { get { return _assetLoadingCompCount; } }
    private float _assetLoadingCompCount { get; set; }

    /// <summary>
    /// Package progress. InstallCpk sets it to the number of installed keys when it finishes, and
    /// IncrementCPKLoadingCountComp adds to it.
    /// </summary>
    public float cpkLoadingCompCount { get { return _cpkLoadingCompCount; } }
    private float _cpkLoadingCompCount { get; set; }

    /// <summary>
    /// Set by the first failing table download or asset bundle load. While it is set, later loads
    /// skip their work and no second popup appears. Init clears it, and so does the retry action of
    /// the master popup.
    /// </summary>
    private bool isError = false;
    /// <summary>
    /// Lets only the first of several shader bundles that time out together stop the warm-up and
    /// open the popup. The others end quietly while it is set.
    /// </summary>
    private bool isWarmupError = false;
    private Versions versions = new Versions();

    /// <summary>
    /// Reply of the last version check. retryMasterDownload reads its table hashes, so it has to
    /// stay set until the import that owns it clears it at the end.
    /// </summary>
    public JsonData masterData { get; set; }

    /// <summary>
    /// Polled by WarmupShader. retryWarmupShader sets it once every shader bundle has reported
    /// back.
    /// </summary>
    private bool isShaderLoadEnd = false;

    /// <summary>
    /// Count of finished items in the current batch, shared by FirstDownLoading, UpdateLocalData
    /// and InstallCpk. Each of them resets it at start and waits for it to reach its own item
    /// count. OnNext and successful installs raise it, so two of these batches must not run at the
    /// same time.
    /// </summary>
    private int currentTaskLoadingCompCount;

    /// <summary>
    /// Sum of the progress weights of package installs that have finished. installCpk adds each
    /// completed file's weight, and the retry actions set the gauge back to this sum, which drops
    /// the partial progress of files that were still downloading.
    /// </summary>
    private float tempCpkLoadingComp = 0f;

    /// <summary>
    /// Adds to the completed gauge under its own lock so concurrent callbacks do not lose
    /// increments. The default of 1 stands for one table.
    /// </summary>
    public void IncrementLoadingCountComp(float count = 1f)
    {
        lock (guardLoadingCountComp)
        {
            _loadingCompCount += count;
        }
    }

    /// <summary>
    /// Stores count as the new asset progress under its lock rather than adding to it, so callers
    /// pass a running total.
    /// </summary>
    public void IncrementAssetLoadingCountComp(float count = 1f)
    {
        lock (guardAssetLoadingCountComp)
        {
            _assetLoadingCompCount = count;
        }
    }

    /// <summary>
    /// Adds count to the package progress under a lock of its own.
    /// </summary>
    public void IncrementCPKLoadingCountComp(float count = 1f)
    {
        lock (guardCPKLoadingCountComp)
        {
            _cpkLoadingCompCount += count;
        }
    }
    /// <summary>
    /// Subscriptions held for the current load. DisposeEventResources disposes all of them when a
    /// load completes or fails, and again when the application quits.
    /// </summary>
    CompositeDisposable eventResources = new CompositeDisposable();

    /// <summary>
    /// Each counter has a separate lock object, so an increment of one counter never waits on
    /// another.
    /// </summary>
    private object guardLoadingCount = new object();
    public void addLoadingCount(float count)
    {
        lock (guardLoadingCount)
        {
            _loadingCount += count;
        }
    }
    private object guardLoadingCountComp = new object();
    private object guardAssetLoadingCountComp = new object();
    private object guardCPKLoadingCountComp = new object();
    /// <summary>
    /// Zeroes only the gauge target and progress. Asset and package progress and the error flag are
    /// left as they are; Init does the full reset.
    /// </summary>
    public void ResetLoadingCount()
    {
        _loadingCompCount = 0f;
        _loadingCount = 0f;
    }

    /// <summary>
    /// Maps each table name started in the current batch to whether it has loaded. MasterLoad and
    /// MasterLocalLoad set entries to true, retryMasterDownload reruns only the false ones, and the
    /// batch clears the map when it completes. Dictionary.Add throws on a repeated name, so the map
    /// must be empty when a batch begins.
    /// </summary>
    private Dictionary<string, bool> LoadFileList = new Dictionary<string, bool>();
    /// <summary>
    /// Same role for package installs. Keys are file names without ".cpk", set to true on success
    /// so that retryFile skips them.
    /// </summary>
    private Dictionary<string, bool> LoadCpkList = new Dictionary<string, bool>();

    /// <summary>
    /// Restores the in-memory versions from storage. VersionData starts at zeros, so any field
    /// Storage.Load does not fill stays 0, and a master version of 0 sends DebugMasterImport and
    /// UpdateMaster down their first-launch branch.
    /// </summary>
    public void SetLocalVersionData()
    {
        VersionData data = new VersionData();
        Storage.Load(data, "VersionData");
        versions.MasterVer = data.masterVer;
        versions.AssetVer = data.assetVer;
        versions.ShaderVer = data.shaderVer;
        versions.SoundVer = data.soundVer;
        versions.MovieVer = data.movieVer;
    }

    /// <summary>
    /// 変数初期値設定用メソッド
    /// </summary>
    public void Init()
    {
        GM = GMSingleton<GameManager>.Instance;
        isError = false;
        // Marks the master cache as not ready. The import coroutines set it back to true only
        // after the versions are saved.
        CacheManager.IsDone = false;
        _loadingCount = 0;
        _loadingCompCount = 0;
        _assetLoadingCompCount = 0;
        _cpkLoadingCompCount = 0;

        // Disposes subscriptions left over from an earlier load so they cannot fire into the
        // freshly zeroed counters.
        if (eventResources.Count > 0)
        {
            DisposeEventResources();
        }
    }

    public void DisposeEventResources()
    {
        eventResources.Dispose();
    }

    /// <summary>
    /// 指定したバージョン情報をセットする
    /// </summary>
    public void SetVersion(int masterVer, int assetVer, int shaderVer, int soundVer, int movieVer)
    {
        // Persists the versions first and then updates memory, so both agree once the call
        // returns. The import coroutines call this only after all loading and shader warm-up has
        // finished, so a run that stops earlier keeps the old versions and the next start checks
        // everything again.
        Storage.Save(new VersionData() { masterVer = masterVer, assetVer = assetVer, shaderVer = shaderVer, soundVer = soundVer, movieVer = movieVer }, "VersionData");
        versions.MasterVer = masterVer;
        versions.AssetVer = assetVer;
        versions.ShaderVer = shaderVer;
        versions.SoundVer = soundVer;
        versions.MovieVer = movieVer;
    }

    /// <summary>
    /// These getters return the in-memory versions. They reflect storage only after
    /// SetLocalVersionData or SetVersion has run.
    /// </summary>
    public int GetAssetVersion()
    {
        return versions.AssetVer;
    }

    public int GetMasterVersion()
    {
        return versions.MasterVer;
    }

    public int GetShaderVersion()
    {
        return versions.ShaderVer;
    }

    public int GetSoundVersion()
    {
        return versions.SoundVer;
    }

    public int GetMovieVersion()
    {
        return versions.MovieVer;
    }

    /// <summary>
    /// 終了時処理
    /// </summary>
    void OnApplicationQuit()
    {
        DisposeEventResources();
    }

    /// <summary>
    /// Removes the saved VersionData entry from Storage. The in-memory versions keep their values
    /// until SetLocalVersionData or SetVersion runs.
    /// </summary>
    public void StorageClear()
    {
        Storage.delete("VersionData");
    }

    /// <summary>
    /// バージョン確認処理開始
    /// </summary>
    public IEnumerator CheckVersion()
    {
        // Waits one frame before sending the request.
        yield return 0;
        Dictionary<string, string> QueryParams = new Dictionary<string, string>();
        // Sends cmv as -1, while DebugMasterImport sends the local master version. UpdateMaster
        // then compares the reply's table hashes against the local files itself.
        QueryParams.Add("cmv", "-1");
        using (NetworkManager.NetworkResponse nr = GM.Network.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + checkMasterUrl, QueryParams, true, true, null, true))
        {
            // Polls once per frame until the download completes.
            while (!nr.IsDone)
            {
                yield return 0;
            }
            masterData = nr.JsonData;

            // Started without waiting, so CheckVersion ends right away while UpdateMaster
            // continues. masterData is taken from the response before the using block disposes it.
            StartCoroutine(UpdateMaster(masterData));
        }
    }

    private IEnumerator CheckAssetHash()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        // Adds the saved graphics half-quality setting as the "half" parameter, using 0 when it
        // was never set, so the request reflects the player's quality choice.
        param.Add("half", PlayerPrefs.GetInt("GraphicsHalfQuality", 0).ToString());

        string url = GM.Network.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + checkAssetHashUrl, null, true);

        // The body arrives in nr.Text as Base64 ciphertext, and it stays encrypted until
        // decryptResponse runs.
        using (NetworkManager.NetworkResponse nr = GM.Network.DownLoadJsonText(url, param, true, false))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            string decrypt = string.Empty;
            // Decrypts with the shared key and IV from GameDataManager. SaveFile later writes the
            // encrypted text, not the plain JSON, so files on disk stay encrypted and every later
            // read decrypts again.
            decrypt = decryptResponse(Singleton<GameDataManager>.Instance.GetCompositeKey(), Singleton<GameDataManager>.Instance.GetCompositeMasterIV(), nr.Text);

            // Empties the existing dictionary before the new one replaces it, so any code still
            // holding the old reference sees it empty.
            if (CacheManager.AssetHashData != null) CacheManager.AssetHashData.Clear();
            CacheManager.AssetHashData = JsonMapper.ToObject<Dictionary<string, string>>(decrypt);
            // Records the list as Loaded in CacheManager's per-name load state.
            CacheManager.SetLoadState("assetHash", CacheManager.LoadState.Loaded);

            // Saves the reply as Json/assetHash.json, so MasterLocalLoad("assetHash") can refill
            // the cache later without the network.
            SaveFile("assetHash", nr.Text);
        }
    }


    /// <summary>
    /// シェーダーリストデータをダウンロードする
    /// </summary>
    public IEnumerator CheckShader()
    {
        // Same flow as CheckAssetHash, but with no query parameters. The reply is saved as
        // shaderHash.json.
        string url = GM.Network.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + shaderUrl, null, true);

        using (NetworkManager.NetworkResponse nr = GM.Network.DownLoadJsonText(url, null, true, false))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            string decrypt = string.Empty;
            decrypt = decryptResponse(Singleton<GameDataManager>.Instance.GetCompositeKey(), Singleton<GameDataManager>.Instance.GetCompositeMasterIV(), nr.Text);

            if (CacheManager.ShaderList != null) CacheManager.ShaderList.Clear();
            // The reply is a JSON array, so it parses to a List<string> of bundle names.
            // WarmupShader later loads one asset bundle per entry.
            CacheManager.ShaderList = JsonMapper.ToObject<List<string>>(decrypt);
            CacheManager.SetLoadState("shaderHash", CacheManager.LoadState.Loaded);

            SaveFile("shaderHash", nr.Text);
        }
    }

    /// <summary>
    /// サウンドデータをダウンロードする
    /// </summary>
    public IEnumerator CheckSound()
    {
        // Same flow again for the sound list, saved as soundVersion.json.
        string url = GM.Network.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + soundUrl, null, true);

        using (NetworkManager.NetworkResponse nr = GM.Network.DownLoadJsonText(url, null, true, false))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            string decrypt = string.Empty;
            decrypt = decryptResponse(Singleton<GameDataManager>.Instance.GetCompositeKey(), Singleton<GameDataManager>.Instance.GetCompositeMasterIV(), nr.Text);

            if (CacheManager.SoundVersionData != null) CacheManager.SoundVersionData.Clear();
            // The sound list is an object mapping each name to an unsigned version number.
            CacheManager.SoundVersionData = JsonMapper.ToObject<Dictionary<string, uint>>(decrypt);
            CacheManager.SetLoadState("soundVersion", CacheManager.LoadState.Loaded);

            SaveFile("soundVersion", nr.Text);
        }
    }

    public IEnumerator CheckMovie()
    {
        // Same flow for the movie list, saved as movieVersion.json.
        string url = GM.Network.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + movieUrl, null, true);

        using (NetworkManager.NetworkResponse nr = GM.Network.DownLoadJsonText(url, null, true, false))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            string decrypt = decryptResponse(Singleton<GameDataManager>.Instance.GetCompositeKey(), Singleton<GameDataManager>.Instance.GetCompositeMasterIV(), nr.Text);

            if (CacheManager.MovieVersionData != null) CacheManager.MovieVersionData.Clear();
            // Like the sound list, it maps each name to an unsigned version.
            CacheManager.MovieVersionData = JsonMapper.ToObject<Dictionary<string, uint>>(decrypt);
            CacheManager.SetLoadState("movieVersion", CacheManager.LoadState.Loaded);

            SaveFile("movieVersion", nr.Text);
        }
    }

    /// <summary>
    /// シェーダーのウォームアップ処理を開始する
    /// </summary>
    public IEnumerator WarmupShader()
    {
        // Fetches the shader list first only when it is empty. Otherwise the list already in
        // CacheManager is used as it is.
        if (CacheManager.ShaderList.Count == 0)
        {
            yield return StartCoroutine(CheckShader());
        }
        // Cleared before the start so the wait below cannot see a true left over from an earlier
        // warm-up.
        isShaderLoadEnd = false;
        // Started by name because ShaderLoad stops it with StopCoroutine using the same string,
        // and in Unity that call only matches coroutines that were started by name.
        StartCoroutine("retryWarmupShader");

        // Waits one frame at a time. After a timeout the flag stays false until the popup's retry
        // restarts retryWarmupShader and that run completes, so WarmupShader blocks through the
        // whole retry.
        while (!isShaderLoadEnd)
        {
            yield return null;
        }
    }

    private IEnumerator retryWarmupShader()
    {
        // Cleared so that a run restarted from the popup can react to a new timeout.
        isWarmupError = false;
        // Each run has its own pair of counts captured by the callbacks, so a restarted run starts
        // again from zero, and callbacks from an earlier stopped run bump only that run's counter.
        int loadCount = CacheManager.ShaderList.Count;
        int loadCompCount = 0;
        for (int i = 0; i < CacheManager.ShaderList.Count; i++)
        {
            // Every bundle load is started at once. Each one that completes without a timeout
            // invokes the lambda, which increments this run's counter.
            StartCoroutine(ShaderLoad(CacheManager.ShaderList[i], () => {
                loadCompCount++;
            }));
        }

        // Waits until every bundle has reported. A bundle that timed out never calls back, so in
        // that case this run ends only through StopCoroutine in ShaderLoad.
        while (loadCount > loadCompCount)
        {
            yield return null;
        }

        // Set before WarmupAllShaders, which runs synchronously within this same frame.
        // WarmupShader checks the flag on a later frame, so it resumes only after warm-up has run.
        isShaderLoadEnd = true;

        // Compiles every shader now loaded so that its first use does not stall, which is why all
        // the bundles must be loaded first.
        Shader.WarmupAllShaders();
    }

    private IEnumerator ShaderLoad(string shaderName, UnityAction callback)
    {
        // Loads one shader bundle through NetworkManager. Only completion and timeout are checked
        // here.
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(shaderName, false))
        {
            while (!nr.IsDone)
            {
                yield return null;
            }

            // Only a timeout counts as a failure. Any other outcome falls through to the callback
            // and counts as loaded.
            if (nr.isTimeout)
            {
                // A later timeout while the popup is already up ends this load without calling
                // back.
                if (isWarmupError)
                {
                    yield break;
                }
                isWarmupError = true;
                // Stops the waiting run so it cannot finish with a bundle missing. Then queued
                // bundle loads are cancelled and the shader check list is cleared, so a retry
                // loads every bundle again.
                StopCoroutine("retryWarmupShader");
                Singleton<AssetBundleManager>.Instance.CancelLoad();
                Singleton<AssetBundleManager>.Instance.ShaderAssetBundlesListCheck.Clear();
                // The first action retries the warm-up from the start; the second returns to the
                // logo scene.
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", () =>
                {
                    StartCoroutine("retryWarmupShader");
                    // retryWarmupShader also clears this flag at its start, and that part runs
                    // synchronously inside StartCoroutine, so the flag is already false by this
                    // line.
                    isWarmupError = false;
                }, () =>
                {
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                });
                yield break;
            }
        }

        // Reached only when no timeout occurred.
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// マスターデータインポート開始
    /// JSONファイルとマスターのバージョンを比較し、異なった場合は更新をかける
    /// </summary>
    public IEnumerator DebugMasterImport()
    {
        // Sends the local master version as cmv, where CheckVersion sends -1.
        Dictionary<string, string> QueryParams = new Dictionary<string, string>();
        QueryParams.Add("cmv", GetMasterVersion().ToString());
        using (NetworkManager.NetworkResponse nr = GM.Network.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + checkMasterUrl, QueryParams, true, true, null, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
            masterData = nr.JsonData;
            // A master version of 0 takes the full path: all player prefs and title caches are
            // wiped, then every table is checked against disk.
            if (GetMasterVersion() == 0)
            {
                //初回起動時の場合の処理
                PlayerPrefs.DeleteAll();
                // Clears the title caches and waits for Unity's Caching system before any list is
                // fetched.
                yield return StartCoroutine(GM.TitleCacheClear());

                while (!Caching.ready)
                {
                    yield return 0;
                }

                // The asset hash list is fetched before the tables. FirstDownLoading then decides
                // for each table between a download and a local read.
                yield return StartCoroutine(CheckAssetHash());
                yield return StartCoroutine(FirstDownLoading(masterData));
            }
            else if ((masterData["data"]["tables"].IsObject && masterData["data"]["tables"].Count != 0) || masterData["data"]["masterVer"].ToInt32() > GetMasterVersion() || masterData["data"]["assetVer"].ToInt32() > GetAssetVersion())
            {
                // This branch runs when the reply lists tables or when the master or asset version
                // is newer. shaderVer is compared only within this branch, and the asset hash list
                // is refetched only when assetVer rose.
                if (masterData["data"]["assetVer"].ToInt32() > GetAssetVersion())
                {
                    yield return StartCoroutine(CheckAssetHash());
                    if (masterData["data"]["shaderVer"].ToInt32() > GetShaderVersion())
                    {
                        yield return StartCoroutine(CheckShader());
                    }
                    // Both sub-branches end in UpdateLocalData, which checks every listed table
                    // against disk.
                    yield return StartCoroutine(UpdateLocalData(masterData));
                }
                else
                {
                    if (masterData["data"]["shaderVer"].ToInt32() > GetShaderVersion())
                    {
                        yield return StartCoroutine(CheckShader());
                    }
                    yield return StartCoroutine(UpdateLocalData(masterData));
                }
            }
            else
            {
                //マスターまで更新が必要ない場合の処理
                LoadLocalMaster();
            }

            // Waits at fixed-update steps until the completed total reaches the target.
            // StartCoroutine runs a coroutine up to its first yield at once, so every branch above
            // has already added its expected count before the first comparison.
            while (true)
            {
                yield return new WaitForFixedUpdate();
                if (loadingCompCount >= loadingCount)
                {
                    break;
                }
            }
            // Warm-up runs after the tables are in place and before the versions are saved, so a
            // stop before SetVersion leaves the old versions and the next start repeats the check.
            yield return StartCoroutine(WarmupShader());
            // Saves all five versions from the reply, including sound and movie, which this method
            // never compares.
            SetVersion(
                masterData["data"]["masterVer"].ToInt32(),
                masterData["data"]["assetVer"].ToInt32(),
                masterData["data"]["shaderVer"].ToInt32(),
                masterData["data"]["soundVer"].ToInt32(),
                masterData["data"]["movieVer"].ToInt32());
            // Clears the reply and drops the reference. From here on retryMasterDownload has no
            // table hashes to read.
            masterData.Clear();
            masterData = null;
            DisposeEventResources();

            // Signals to the rest of the game that the master import is complete.
            CacheManager.IsDone = true;
            /*ここまでで必要なMasterデータがすべてインポートされる*/
        }
    }

    /// <summary>
    /// マスターファイルのみ更新する（引き継ぎ確認時）
    /// </summary>
    /// <param name="tempJsonData">マスター情報</param>
    private IEnumerator UpdateMaster(JsonData tempJsonData)
    {
        // Waits one frame before doing anything.
        yield return 0;

        // Raises the frame rate while loading so the per-frame polling loops run more often. The
        // normal path sets it back to 30 at the end.
        Application.targetFrameRate = 90;

        // First launch: only the four resource lists are fetched here, then the Loading scene
        // takes over. Versions are not saved on this path.
        if (GetMasterVersion() == 0)
        {
            while (!Caching.ready)
            {
                yield return 0;
            }
            yield return StartCoroutine(CheckAssetHash());
            yield return StartCoroutine(CheckShader());
            yield return StartCoroutine(CheckSound());
            yield return StartCoroutine(CheckMovie());

            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Loading);
            yield break;
        }

        // True if any listed table is missing locally or its file hash differs from the hash in
        // the reply.
        bool isUpdate = isMasterUpdate(tempJsonData["data"]["tables"].GetDictionary());

        // Any table change, or a newer asset, shader, sound or movie version, refetches just the
        // lists whose versions rose and then changes to the Loading scene. The tables themselves
        // are not reloaded here.
        if (isUpdate ||
            tempJsonData["data"]["assetVer"].ToInt32() > GetAssetVersion() ||
            tempJsonData["data"]["shaderVer"].ToInt32() > GetShaderVersion() ||
            tempJsonData["data"]["soundVer"].ToInt32() > GetSoundVersion() ||
            tempJsonData["data"]["movieVer"].ToInt32() > GetMovieVersion())
        {
            if (tempJsonData["data"]["assetVer"].ToInt32() > GetAssetVersion())
            {
                yield return StartCoroutine(CheckAssetHash());
            }
            if (tempJsonData["data"]["shaderVer"].ToInt32() > GetShaderVersion())
            {
                yield return StartCoroutine(CheckShader());
            }
            if (tempJsonData["data"]["soundVer"].ToInt32() > GetSoundVersion())
            {
                yield return StartCoroutine(CheckSound());
            }
            if (tempJsonData["data"]["movieVer"].ToInt32() > GetMovieVersion())
            {
                yield return StartCoroutine(CheckMovie());
            }
            // Like the first-launch branch, this path leaves without calling SetVersion.
            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Loading);
            yield break;
        }
        else
        {
            // Nothing changed, so only the tables the my-page needs are read from disk. The
            // coroutine is not awaited, but its addLoadingCount runs before StartCoroutine
            // returns.
            StartCoroutine(LoadLocalMasterForMypage());
        }

        // Swaps the full loading window for the small one while the local reads run.
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

        // Same gauge wait as in DebugMasterImport. Here it covers the my-page tables counted
        // above.
        while (true)
        {
            yield return new WaitForFixedUpdate();
            if (loadingCompCount >= loadingCount)
            {
                break;
            }
        }

        // Warms up shaders before the versions are saved and the frame rate is restored.
        yield return StartCoroutine(WarmupShader());

        // 設定を戻す
        Application.targetFrameRate = 30;

        // On this path every compared version already matches, because any rise made the method
        // leave above. masterVer is not compared, so it is the one value that can still differ
        // from the stored one.
        SetVersion(
                tempJsonData["data"]["masterVer"].ToInt32(),
                tempJsonData["data"]["assetVer"].ToInt32(),
                tempJsonData["data"]["shaderVer"].ToInt32(),
                tempJsonData["data"]["soundVer"].ToInt32(),
                tempJsonData["data"]["movieVer"].ToInt32());
        // tempJsonData is the same object CheckVersion stored in masterData, so clearing it
        // empties masterData too.
        tempJsonData.Clear();
        tempJsonData = null;
        DisposeEventResources();

        CacheManager.IsDone = true;
        // Hands control to GameManager's flag check once the cache is marked ready.
        StartCoroutine(GM.CheckFlg());
    }

    /// <summary>
    /// Goes through each table in the reply, which maps a name to its hash. A table with no local
    /// file, or with a different hash, is downloaded, and a matching hash reads the local file. The
    /// method then waits until OnNext has counted every table and clears LoadFileList.
    /// </summary>
    public IEnumerator FirstDownLoading(JsonData tempJsonData)
    {
        currentTaskLoadingCompCount = 0;
        // Adds one gauge unit per table before any load starts, so progress is measured against
        // the full count; 80 tables add 80.
        addLoadingCount(Convert.ToSingle(tempJsonData["data"]["tables"].Count));
        foreach (KeyValuePair<string, JsonData> buf in tempJsonData["data"]["tables"].GetDictionary())
        {
            // Registered as not loaded so retryMasterDownload can restart it after a failure.
            LoadFileList.Add(buf.Key, false);
            if (!CheckFile(buf.Key.ToString()))
            {
                StartCoroutine(MasterLoad(buf.Key.ToString()));
            }
            else if (isHashEqual(buf.Key, buf.Value.ToString()))
            {
                StartCoroutine(MasterLocalLoad(buf.Key.ToString()));
            }
            else
            {
                StartCoroutine(MasterLoad(buf.Key.ToString()));
            }
        }
        // Records in PlayerPrefs the master version of this first download.
        PlayerPrefs.SetInt("FirstDownLoadMasterVer", tempJsonData["data"]["masterVer"].ToInt32());

        int masterCount = tempJsonData["data"]["tables"].GetDictionary().Count;
        // Only OnNext raises this counter, so a table reported through OnError is not counted
        // here.
        while (currentTaskLoadingCompCount < masterCount)
        {
            yield return null;
        }
        LoadFileList.Clear();
    }

    /// <summary>
    /// Called from the retry popup after a failed download. For every table still marked false it
    /// repeats the same file-or-hash choice, taking the expected hash from masterData.
    /// </summary>
    private void retryMasterDownload()
    {
        IDictionary<string, JsonData> restMasterDic = masterData["data"]["tables"].GetDictionary();
        foreach (KeyValuePair<string, bool> buf in LoadFileList)
        {
            // Tables that already loaded are skipped, so only the failed or cancelled ones run
            // again.
            if (buf.Value)
            {
                continue;
            }

            if (!CheckFile(buf.Key.ToString()))
            {
                StartCoroutine(MasterLoad(buf.Key.ToString()));
            }
            else if (isHashEqual(buf.Key, restMasterDic[buf.Key].ToString()))
            {
                StartCoroutine(MasterLocalLoad(buf.Key.ToString()));
            }
            else
            {
                StartCoroutine(MasterLoad(buf.Key.ToString()));
            }
        }
    }

    /// <summary>
    /// Always downloads ng_words from the server, never from disk. ConvertDictionary sorts the word
    /// list longest first.
    /// </summary>
    public IEnumerator LoadNGWordMaster()
    {
        yield return StartCoroutine(MasterLoad("ng_words"));
    }

    /// <summary>
    /// マスタを更新する
    /// </summary>
    /// <param name="tempJsonData">マスター情報</param>
    public IEnumerator UpdateLocalData(JsonData tempJsonData)
    {
        // Uses the same per-table choice as FirstDownLoading with the hash test inverted. Unlike
        // FirstDownLoading, it does not record FirstDownLoadMasterVer.
        currentTaskLoadingCompCount = 0;
        IDictionary<string, JsonData> restMasterDic = tempJsonData["data"]["tables"].GetDictionary();
        // One gauge unit per listed table, added before any load is started.
        addLoadingCount(Convert.ToSingle(restMasterDic.Count));
        foreach (KeyValuePair<string, JsonData> buf in tempJsonData["data"]["tables"].GetDictionary())
        {
            // Dictionary.Add throws on a name that is already present, so the previous batch must
            // have cleared LoadFileList.
            LoadFileList.Add(buf.Key, false);
            if (!CheckFile(buf.Key.ToString()))
            {
                StartCoroutine(MasterLoad(buf.Key.ToString()));
            }
            else if (!isHashEqual(buf.Key, buf.Value.ToString()))
            {
                StartCoroutine(MasterLoad(buf.Key.ToString()));
            }
            else
            {
                StartCoroutine(MasterLocalLoad(buf.Key));
            }
        }

        // Waits for OnNext to have counted every listed table, polling once per frame.
        int masterCount = tempJsonData["data"]["tables"].GetDictionary().Count;
        while (currentTaskLoadingCompCount < masterCount)
        {
            yield return null;
        }
        LoadFileList.Clear();
    }

    /// <summary>
    /// Lists the files in a folder and maps each bare name to itself. For the path
    /// "…/Json/unit.json" with fileName "…/Json/", Replace strips the folder and then ".json",
    /// giving "unit". Replace removes every occurrence, so a name containing ".json" elsewhere
    /// loses that part too.
    /// </summary>
    private Dictionary<string, string> GetRestMasterDic(string fileName)
    {
        string[] files = GetFileName(fileName);
        Dictionary<string, string> restMasterDic = new Dictionary<string, string>();
        for (int i = 0; i < files.Length; i++)
        {
            string name = files[i].Replace(fileName, string.Empty);
            string masterName1 = name.Replace(".json", string.Empty);
            restMasterDic.Add(masterName1, masterName1);
        }

        return restMasterDic;
    }

    /// <summary>
    /// ローカルに格納されているマスターを全て読み込む
    /// </summary>
    public void LoadLocalMaster()
    {
        // Starts the coroutine without waiting. The gauge target and the first file's load are set
        // up before this returns.
        StartCoroutine(LoadLocalMasterCoroutine());
    }

    private IEnumerator LoadLocalMasterCoroutine()
    {
        // Every file in the Json folder counts, including resource lists such as assetHash.json,
        // which ConvertDictionary handles as well. A file whose name has no case goes to the
        // default branch, which deletes it. GetFiles throws if the folder does not exist.
        string[] masterNameList = GetFileName(GM.GameData.GetPersistentDataPath() + "/Json/");
        addLoadingCount(Convert.ToSingle(masterNameList.Length));
        for (int i = 0; i < masterNameList.Length; i++)
        {
            string name = masterNameList[i].Replace(GM.GameData.GetPersistentDataPath() + "/Json/", string.Empty);
            string masterName = name.Replace(".json", string.Empty);
            StartCoroutine(MasterLocalLoad(masterName));

            // Starts one file per frame.
            yield return 0;
        }
    }

    /// <summary>
    /// マイページ遷移に必要なマスタを読み込む
    /// </summary>
    private IEnumerator LoadLocalMasterForMypage()
    {
        // Takes the my-page table list from CacheManager and adds one gauge unit per name before
        // the first read starts.
        List<string> mypageMasters = CacheManager.GetMypageMasterList();
        addLoadingCount(Convert.ToSingle(mypageMasters.Count));

        //同時に複数の起動を実行する場合は、マスターデータが正しく格納されないので、少し起動のタイミングをずらして実行をするように変更
        for (int i = 0; i < mypageMasters.Count; i++)
        {
            // Marked Loading before the read so the wait below sees a defined state for each name.
            CacheManager.SetLoadState(mypageMasters[i], CacheManager.LoadState.Loading);
            StartCoroutine(MasterLocalLoad(mypageMasters[i]));
            // Yields after indices 0, 3, 6 and so on. With seven names, name 0 starts alone, then
            // 1 to 3 start together, then 4 to 6, one group per frame.
            if(i % 3 == 0) yield return 0;
        }
        // Waits until CacheManager reports every listed name loaded. A read that fails falls back
        // to MasterLoad, so this wait also covers any resulting server download.
        while (!CacheManager.IsAllMasterLoaded(mypageMasters))
        {
            yield return 0;
        }

        // The remaining tables are left to CacheManager's background read.
        CacheManager.LoadLocalMasterBackground();
    }

    /// <summary>
    /// サウンド/アセット/シェーダチェックリストを読み込む
    /// </summary>
    public IEnumerator LoadLocalCheckList()
    {
        // Reads each of the four lists from disk only when it is empty, one after another, waiting
        // for each.
        if (CacheManager.SoundVersionData.Count == 0)
        {
            yield return StartCoroutine(MasterLocalLoad("soundVersion"));
        }
        if (CacheManager.MovieVersionData.Count == 0)
        {
            yield return StartCoroutine(MasterLocalLoad("movieVersion"));
        }

        if (CacheManager.AssetHashData.Count == 0)
        {
            yield return StartCoroutine(MasterLocalLoad("assetHash"));
        }
        if (CacheManager.ShaderList.Count == 0)
        {
            yield return StartCoroutine(MasterLocalLoad("shaderHash"));
        }
    }

    /// <summary>
    /// サウンド/アセット/シェーダーチェックリストの読み込みカウント数を加算する
    /// </summary>
    public void IncrementLocalCheckListCount()
    {
        // Uses the same four emptiness tests as LoadLocalCheckList, so calling it just before adds
        // one gauge unit per file that will be read. With only the sound and shader lists empty,
        // it adds 2.
        int count = 0;
        if (CacheManager.SoundVersionData.Count == 0) count++;
        if (CacheManager.MovieVersionData.Count == 0) count++;
        if (CacheManager.AssetHashData.Count == 0) count++;
        if (CacheManager.ShaderList.Count == 0) count++;
        addLoadingCount(count);
    }

    /// <summary>
    /// アセットバンドルを読み込む
    /// </summary>
    /// <param name="url">アセットURL</param>
    /// <param name="version">カレントバージョン</param>
    /// <param name="hash">ハッシュ値</param>
    private IEnumerator AssetBundleLoad(string url, int version, uint hash)
    {
        // Waits a frame, then skips the load altogether once another load has failed.
        yield return 0;

        if (isError)
        {
            yield break;
        }

        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            // A successful load adds one gauge unit.
            if (nr.Error == null)
            {
                IncrementLoadingCountComp();
            }
            else
            {
                // Only the first failure opens the forced return-to-title popup, but every failure
                // disposes pending subscriptions.
                if (!isError)
                {
                    isError = true;
                    GM.GameUI.ctrlPopup.MakeForcedBackTitle();
                }
                DisposeEventResources();
                yield break;
            }
        }
    }

    /// <summary>
    /// ロード件数を事前に必要サウンドファイル数を追加する
    /// </summary>
    public void IncrementSoundFileCount()
    {
        // Ten gauge units per first-download sound file, so four files add 40.
        List<string> sounds = CriSoundModel.GetFirstDownloadFileNames();
        addLoadingCount(Convert.ToSingle(sounds.Count) * SoundGaugeWeight);
    }

    /// <summary>
    /// バインド処理
    /// サウンドファイル バトル生成時に実行する(UtilityManagerにある）
    /// </summary>
    public IEnumerator BindSound()
    {
        // Starts the battle BGM and waits one second, so the loader reset below happens with that
        // BGM already playing.
        Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[(int)CriSoundModel.BGM.Battle]);
        yield return new WaitForSeconds(1f);

        // Removes the default and title cue sheets and all registrations, then reinitialises the
        // bind manager and the loader registry, so binding starts from an empty state.
        Singleton<CriSoundLoader>.Instance.RemoveDefaultCueSheet();
        Singleton<CriSoundLoader>.Instance.RemoveTitleCueSheet();
        Singleton<CriSoundLoader>.Instance.ClearAllRegister();
        Singleton<BindManager>.Instance.AllClear();
        Singleton<BindManager>.Instance.Init();
        Singleton<CriSoundLoader>.Instance.InitRegister();

        List<string> sound = new List<string>();

        // When the config skips BGM downloads, only the three fixed packages below are bound.
        if (!Singleton<Config>.Instance.isSkipDownloadBGM)
        {
            foreach (var item in CriSoundModel.BGMName)
            {
                // 固定BGM(Mypage)は除外
                if (item == CriSoundModel.BGMName[(int)CriSoundModel.BGM.MyPage] ||
                    item == CriSoundModel.BGMName[(int)CriSoundModel.BGM.Battle])
                {
                    continue;
                }
                sound.Add(item);
            }
        }
        // These three are always attempted. BattleSystemSE and TestACF are bound but get no cue
        // sheet of their own in the last loop.
        sound.Add("SystemSE");
        sound.Add("BattleSystemSE");
        sound.Add("TestACF");

        // loadCount covers every name. Names with no local .cpk file count as done at once.
        int loadCount = sound.Count;
        int loadCompCount = 0;

        for (int i = 0; i < sound.Count; i++)
        {
            if (!Singleton<CriSoundInstaller>.Instance.FileExists(sound[i] + ".cpk"))
            {
                loadCompCount++;
                continue;
            }
            // Binds one package at a time and waits for each. The callback counts errors and
            // successes alike, and only successful responses are kept in BindSoundList.
            yield return StartCoroutine(Singleton<BindManager>.Instance.Bind(new BindManager.BindRequest(
                GM.GameData.GetPersistentDataPath() + "/Sound/" + sound[i] + ".cpk",
                (BindManager.BindResponse response) =>
                {
                    if (response.IsError)
                    {
                        loadCompCount++;
                        return;
                    }
                    Singleton<CriSoundInstaller>.Instance.BindSoundList.Add(response);
                    loadCompCount++;
                })));
        }
        // The ACF is registered and the sound manager initialised after the binds, then the
        // default cue sheet is added back.
        Singleton<CriSoundLoader>.Instance.RegisterAcf("ProjectCombo_150917.acf");
        Singleton<CriSoundManager>.Instance.Init();
        Singleton<CriSoundLoader>.Instance.AddDefaultCueSheet();
        // Waits in case a bind callback has not yet fired.
        while (loadCount > loadCompCount)
        {
            yield return null;
        }

        // Adds an .acb/.awb cue sheet named after each existing package. Contains matches
        // substrings, so any name containing BattleSystemSE or TestACF is skipped.
        for (int i = 0; i < sound.Count; i++)
        {
            if (!Singleton<CriSoundInstaller>.Instance.FileExists(sound[i] + ".cpk") || sound[i].Contains("BattleSystemSE") || sound[i].Contains("TestACF"))
            {
                continue;
            }
            Singleton<CriSoundLoader>.Instance.AddCueSheet(sound[i], sound[i] + ".acb", sound[i] + ".awb");
        }
    }


    /// <summary>
    /// ダウンロードしてきたcpkファイルが本当に存在しているかどうか
    /// </summary>
    private bool checkFile()
    {
        // True only when both TestACF.cpk and BGM.cpk exist in the Sound folder.
        string[] files = new string[] { "TestACF", "BGM" };
        int count = 0;
        for (int i = 0; i < files.Length; i++)
        {
            if (File.Exists(GM.GameData.GetPersistentDataPath() + "/Sound/" + files[i] + ".cpk"))
            {
                count++;
            }
        }
        return count >= files.Length ? true : false;
    }

    /// <summary>
    /// Downloads one table from the server, decrypts it and passes it to ConvertDictionary with
    /// isSave true, so the encrypted text replaces the local file.
    /// </summary>
    private IEnumerator MasterLoad(string masterName)
    {
        // Marked Loading at once. After a one-frame wait the load is marked Error and abandoned if
        // any other load has already failed.
        CacheManager.SetLoadState(masterName, CacheManager.LoadState.Loading);
        yield return 0;

        if (isError)
        {
            CacheManager.SetLoadState(masterName, CacheManager.LoadState.Error);
            yield break;
        }

        string url = string.Empty;

        // The four resource-list names map to their API endpoints, so MasterLoad can refetch them
        // like any table.
        switch (masterName)
        {
            case "assetHash":
                url = GM.Network.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + checkAssetHashUrl, null, true);
                break;
            case "shaderHash":
                url = GM.Network.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + shaderUrl, null, true);
                break;
            case "movieVersion":
                url = GM.Network.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + movieUrl, null, true);
                break;
            case "soundVersion":
                url = GM.Network.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + soundUrl, null, true);
                break;
            default:
                // Any other name is a plain file under the master path; "unit", for example,
                // becomes the master path followed by "unit.json".
                url = Singleton<GameDataManager>.Instance.GetMasterPath() + masterName + ".json";
                break;
        }

        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.DownLoadJsonText(url, null, false, false))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            // On failure only the first error opens the retry popup, but the JSON queue is
            // cancelled every time.
            if (nr.Error != null)
            {
                if (!isError)
                {
                    isError = true;
                    // The retry action clears the flag and reruns every table still false in
                    // LoadFileList, including those cancelled below.
                    GM.GameUI.ctrlPopup.MakeGetRetryPopup(null, (request) =>
                    {
                        isError = false;
                        retryMasterDownload();
                    });
                }
                Singleton<UniJsonQueue>.Instance.CancelAll();
            }
            else
            {
                string decrypt = string.Empty;
                decrypt = decryptResponse(
                    Singleton<GameDataManager>.Instance.GetCompositeKey(),
                    Singleton<GameDataManager>.Instance.GetCompositeMasterIV(),
                    nr.Text);

                // Checks free space against the byte count of the encrypted text about to be
                // saved. When storage is full the load is abandoned, and the popup is shown only
                // if no other popup is open.
                if (DiskSpace.isMaxStorage(ChatString.GetByteCount(nr.Text)))
                {
                    isError = true;
                    Singleton<UniJsonQueue>.Instance.CancelAll();
                    if (Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup == null)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeStorageMax();
                    }

                    DisposeEventResources();
                    yield break;
                }
                // Passes the encrypted text for saving and the decrypted text for parsing.
                ConvertDictionary(masterName, nr.Text, decrypt, true);
                // Marked done only after ConvertDictionary returns. Names outside the current
                // batch are left alone.
                if (LoadFileList.ContainsKey(masterName)) { LoadFileList[masterName] = true; }
            }
        }
    }

    /// <summary>
    /// Returns a new list on each call. InstallCpk extends one copy with sound and asset names
    /// while keeping a second copy as the plain movie list.
    /// </summary>
    private List<string> GetMovieKeys()
    {
        return new List<string>()
        {
            "dt0001_and_cpk",
            "dt0002_and_cpk",
            "op0001_cpk"
        };
    }

    /// <summary>
    /// 初回起動時cpkファイルのインストール
    /// </summary>
    public IEnumerator InstallCpk()
    {
        // Resets the shared batch counter and the install map before building the new batch.
        currentTaskLoadingCompCount = 0;

        LoadCpkList.Clear();

        // Waits until both version lists have been filled, either by CheckSound and CheckMovie or
        // by local reads.
        while (CacheManager.MovieVersionData.Count == 0 || CacheManager.SoundVersionData.Count == 0)
        {
            yield return null;
        }

        List<string> keys = GetMovieKeys();
        List<string> soundList = CriSoundModel.GetFirstDownloadFileNames();
        List<string> movieList = GetMovieKeys();
        FirstAssetLoadController ctrlFirstAssetLoad = gameObject.GetComponent<FirstAssetLoadController>();
        // The first-load asset paths come from the FirstAssetLoadController on this object.
        List<string> assetList = ctrlFirstAssetLoad.FirstLoadPath;

        keys.AddRange(soundList);
        // Asset bundles join the batch only when the local asset version is 0.
        if (GetAssetVersion() == 0)
        {
            keys.AddRange(assetList);
        }

        // Dictionary.Add throws if a name appears twice, so movie, sound and asset names must all
        // differ.
        foreach (string buf in keys)
        {
            LoadCpkList.Add(buf, false);
        }

        // The first call starts every key; retries later call retryFile again for the keys still
        // false.
        retryFile(LoadCpkList, soundList, movieList, assetList);

        // Only successful installs raise this counter; 3 movies plus 5 sounds give 8 keys to wait
        // for.
        while (currentTaskLoadingCompCount < keys.Count)
        {
            yield return 0;
        }

        // Records package progress as the number of installed keys.
        _cpkLoadingCompCount = keys.Count;
        LoadCpkList.Clear();
        // Sets the install queue's row count back to 8, undoing any reductions made by retries.
        Singleton<CriInstallQueue>.Instance.RowCount = 8;
    }

    /// <summary>
    /// Starts an install for every key still false, classifying each by the list that contains it.
    /// A key that is in neither the sound list nor the movie list is installed as an asset bundle.
    /// </summary>
    private void retryFile(Dictionary<string, bool> checkList, List<string> soundList, List<string> movieList, List<string> assetList)
    {
        // Clears the install manager's in-progress record so files cut off by a failure can be
        // requested again.
        Singleton<CriInstallManager>.Instance.ClearDownloadingDic();
        // Copies the keys so the loop does not enumerate the dictionary itself, whose values the
        // install callbacks set to true.
        List<string> keys = new List<string>(checkList.Keys);

        for (int i = 0; i < keys.Count; i++)
        {
            if (checkList[keys[i]])
            {
                continue;
            }

            if (soundList.Contains(keys[i]))
            {
                installCpk(keys[i], soundList, movieList, assetList, CriInstallManager.InstallType.Sound);
            }
            else if (movieList.Contains(keys[i]))
            {
                installCpk(keys[i], soundList, movieList, assetList, CriInstallManager.InstallType.Movie);
            }
            else
            {
                installCpk(keys[i], soundList, movieList, assetList, CriInstallManager.InstallType.AssetBundle);
            }
        }
    }

    void installCpk(string fileName, List<string> soundList, List<string> movieList, List<string> assetList, CriInstallManager.InstallType type)
    {
        // Last progress value that updated the gauge for this file. Each file gets its own copy
        // through the closures below.
        float currentProgress = 0;
        StartCoroutine(Singleton<CriInstallManager>.Instance.FirstDownloadFile(fileName + ".cpk", type, (CriInstallQueue.Response response) => {
            // Any error cancels and clears the whole install queue, so every in-flight file stops,
            // not just this one.
            if (response.ErrorMessage != null)
            {
                Singleton<CriInstallQueue>.Instance.CancelAll();
                Singleton<CriInstallQueue>.Instance.ClearAll();
                // A timeout offers a retry that runs with one fewer parallel row.
                if (response.ErrorMessage == "timeout")
                {
                    GM.GameUI.ctrlPopup.MakeAssetRetryPopup(null, (request) =>
                    {
                        // RowCount drops by one only while the result stays above 4: 8 becomes 7,
                        // then 6, then 5, and stays 5 on later retries.
                        int rowCount = Singleton<CriInstallQueue>.Instance.RowCount;
                        Singleton<CriInstallQueue>.Instance.RowCount = rowCount - 1 > 4 ? rowCount - 1 : rowCount;
                        // Rolls the gauge back to the weight of finished files, discarding partial
                        // progress of files that will restart.
                        _loadingCompCount = tempCpkLoadingComp;
                        retryFile(LoadCpkList, soundList, movieList, assetList);
                    });
                    
                }
                else
                {
                    // Full storage shows its popup if none is open and offers no retry.
                    if (response.ErrorMessage == "storage max")
                    {
                        if (Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup == null)
                        {
                            Singleton<GameUIManager>.Instance.ctrlPopup.MakeStorageMax();
                        }
                    }
                    else
                    {
                        // Any other error gets the same retry action behind a different popup.
                        GM.GameUI.ctrlPopup.MakePostRetryPopup(null, null, (request, param) =>
                        {
                            int rowCount = Singleton<CriInstallQueue>.Instance.RowCount;
                            Singleton<CriInstallQueue>.Instance.RowCount = rowCount - 1 > 4 ? rowCount - 1 : rowCount;
                            _loadingCompCount = tempCpkLoadingComp;
                            retryFile(LoadCpkList, soundList, movieList, assetList);
                        });
                    }
                }
                
                return;
            }

            // Success counts one item for InstallCpk's wait and banks this file's full weight.
            currentTaskLoadingCompCount++;
            tempCpkLoadingComp += response.request.progressWeight;
            float buffProgress = 0;
            // Adds the weighted partial progress of files still downloading. With 160 banked and
            // one movie of weight 150 at progress 0.4, the estimate is 220.
            foreach (CriInstallQueue.Request wReq in Singleton<CriInstallQueue>.Instance.GetWorkingRequests())
            {
                buffProgress += wReq.Progress * wReq.progressWeight;
            }
            float recentLoadingCompCount = tempCpkLoadingComp + buffProgress;
            
            // The gauge only moves forward here; a lower estimate is ignored.
            _loadingCompCount = _loadingCompCount < recentLoadingCompCount ? recentLoadingCompCount : _loadingCompCount;

            // ループを抜けるために必要
            if (LoadCpkList.ContainsKey(fileName))
            {
                LoadCpkList[fileName] = true;
            }
        },
        (CriInstallQueue.Response response) => {
            // Progress is floored to two decimals. A file weighing under 100 updates the gauge
            // only after gaining at least 0.05: from 0.30, a reading of 0.349 floors to 0.34 and
            // is skipped. Files weighing 100 or more update on every report.
            float recentProgress = Mathf.Floor(response.request.Progress * 100f) / 100f;
            if (recentProgress - currentProgress < 0.05f && response.request.progressWeight < 100)
            {
                return;
            }
            float buffProgress = 0;
            foreach (CriInstallQueue.Request wReq in Singleton<CriInstallQueue>.Instance.GetWorkingRequests())
            {
                buffProgress += wReq.Progress * wReq.progressWeight; 
            }
            float recentLoadingCompCount = tempCpkLoadingComp + buffProgress;
            _loadingCompCount = _loadingCompCount < recentLoadingCompCount ? recentLoadingCompCount : _loadingCompCount;
            // Recorded only when the gauge was recomputed, so the 0.05 step is measured from the
            // last applied value.
            currentProgress = recentProgress;
        }));
    }

    /// <summary>
    /// 初回ダウンロード動画にプログレスサイズを加算する
    /// </summary>
    public void IncrementMovieFileCount()
    {
        // Three movie keys at 150 each add 450 units.
        addLoadingCount(GetMovieKeys().Count * MovieGaugeWeight);
    }

    /// <summary>
    ///　初回アセット読み込みにプログレス
    /// </summary>
    public void IncrementAssetCount()
    {
        // Adds one unit per first-load asset path.
        FirstAssetLoadController ctrlFirstAssetLoad = gameObject.GetComponent<FirstAssetLoadController>();
        addLoadingCount(ctrlFirstAssetLoad.FirstLoadPath.Count * AssetGaugeWeight);
    }

    /// <summary>
    /// サーバーから帰ってきたハッシュ値が揃っていたら、初回アセットをダウンロードする
    /// </summary>
    public IEnumerator LoadAsset()
    {
        // Waits for the asset hash list, filled by CheckAssetHash or a local read. Then it starts
        // the controller's first-asset load without waiting for it.
        while (CacheManager.AssetHashData.Count == 0)
        {
            yield return null;
        }

        FirstAssetLoadController ctrlFirstAssetLoad = gameObject.GetComponent<FirstAssetLoadController>();
        StartCoroutine(ctrlFirstAssetLoad.LoadAsset());
    }



    #region private methods
    private IEnumerator MasterLocalLoad(string masterName)
    {
        var url = "file://" + GM.GameData.GetPersistentDataPath() + "/Json/" + masterName + ".json";
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.DownloadLocal(url, false))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            // A missing or unreadable file is marked Error and falls back to a server download of
            // the same name.
            if (nr.Error != null)
            {
                CacheManager.SetLoadState(masterName, CacheManager.LoadState.Error);
                StartCoroutine(MasterLoad(masterName));
            }
            else
            {
                string decrypt = string.Empty;
                decrypt = decryptResponse(Singleton<GameDataManager>.Instance.GetCompositeKey(), Singleton<GameDataManager>.Instance.GetCompositeMasterIV(), nr.Text);
                // isSave is false because the text came from this very file.
                ConvertDictionary(masterName, nr.Text, decrypt, false);
                if (LoadFileList.ContainsKey(masterName)) { LoadFileList[masterName] = true; }
            }
        }
    }

    /// <summary>
    /// Called after a table parses. It adds one gauge unit and one to the batch counter that the
    /// batch coroutines wait on.
    /// </summary>
    public void OnNext()
    {
        IncrementLoadingCountComp();
        currentTaskLoadingCompCount++;
    }

    /// <summary>
    /// Handles the two markers ConvertDictionary sends.
    /// </summary>
    public void OnError(System.Exception ex, string masterName)
    {
        // "Delete" means a name with no parse case. Its local file is removed and the gauge
        // advances by one, but the batch counter does not.
        if (ex.Message == "Delete")
        {
            DeleteFile(masterName);
            IncrementLoadingCountComp();
        }
        else if (ex.Message == "Update")
        {
            // "Update" means a parse failure. The first one cancels queued JSON work, has
            // GameManager delete its JSON data and forces a return to title; the gauge does not
            // advance.
            if (!isError)
            {
                isError = true;
                Singleton<UniJsonQueue>.Instance.CancelAll();
                GM.DeleteJsonData();
                GM.GameUI.ctrlPopup.MakeForcedBackTitle();
            }
            DisposeEventResources();
        }
    }

    public void OnComplete()
    {
    }

    /// <summary>
    /// Returns the full paths of the files directly inside the folder. Directory.GetFiles throws if
    /// the folder does not exist.
    /// </summary>
    private string[] GetFileName(string fileName)
    {
        return Directory.GetFiles(fileName);
    }

    /// <summary>
    /// Creates the Json folder on first use and overwrites any existing file of the same name.
    /// </summary>
    private void SaveFile(string masterName, string text)
    {
        if (!Directory.Exists(GM.GameData.GetPersistentDataPath() + "/Json"))
        {
            Directory.CreateDirectory(GM.GameData.GetPersistentDataPath() + "/Json");
        }
        File.WriteAllText(GM.GameData.GetPersistentDataPath() + "/Json/" + masterName + ".json", text);
    }

    /// <summary>
    /// Returns false when the Json folder is missing, without checking the file.
    /// </summary>
    private bool CheckFile(string masterName)
    {
        if (Directory.Exists(GM.GameData.GetPersistentDataPath() + "/Json"))
        {
            return File.Exists(GM.GameData.GetPersistentDataPath() + "/Json/" + masterName + ".json");
        }
        return false;
    }

    /// <summary>
    /// Compares by exact string equality, so the hash text from HashUtility and the server's must
    /// use the same case and format.
    /// </summary>
    private bool isHashEqual(string masterName, string masterHash)
    {
        string fileHash = HashUtility.MD5(GM.GameData.GetPersistentDataPath() + "/Json/" + masterName + ".json");

        return fileHash == masterHash ? true : false;
    }

    /// <summary>
    /// Stops at the first table that is missing or has a different hash. An empty table set returns
    /// false.
    /// </summary>
    private bool isMasterUpdate(IDictionary<string, JsonData> masterTables)
    {
        foreach (KeyValuePair<string, JsonData> buf in masterTables)
        {
            if (!CheckFile(buf.Key))
            {
                return true;
            }

            if (!isHashEqual(buf.Key, buf.Value.ToString()))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the decrypted text, or null on any failure such as a missing file, invalid Base64 or
    /// bad padding.
    /// </summary>
    public string LoadFile(string masterName)
    {
        try
        {
            string loadText = File.ReadAllText(GM.GameData.GetPersistentDataPath() + "/Json/" + masterName + ".json");
            return decryptResponse(Singleton<GameDataManager>.Instance.GetCompositeKey(), Singleton<GameDataManager>.Instance.GetCompositeMasterIV(), loadText);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Errors during deletion are ignored.
    /// </summary>
    private void DeleteFile(string masterName)
    {
        try
        {
            File.Delete(GM.GameData.GetPersistentDataPath() + "/Json/" + masterName + ".json");
        }
        catch
        {
        }
    }

    /// <summary>
    /// 試用版用JSONファイル読み込みをカウントし、ゲージに反映させる
    /// </summary>
    public void IncrementTrialRomJsonFileCount()
    {
        // Adds five gauge units for the trial JSON files.
        addLoadingCount( 5 * 1f);
    }

    /// <summary>
    /// 最初のapi通信で帰ってきたファイルとの照合
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    private bool CheckTrialRomFile(string filePath)
    {
        // Returns false when the TrialRomJson folder is missing.
        if (Directory.Exists(GM.GameData.GetPersistentDataPath() + "/TrialRomJson"))
        {
            return File.Exists(GM.GameData.GetPersistentDataPath() + "/TrialRomJson/" + filePath + ".json");
        }
        return false;
    }

    /// <summary>
    /// Jsonデータ保存処理
    /// </summary>
    /// <param name="filePath">ファイル名</param>
    /// <param name="text">Jsonの中身</param>
    private void SaveTrialRomJsonFile(string filePath, string text)
    {
        // Creates TrialRomJson when needed and overwrites the file.
        if (!Directory.Exists(GM.GameData.GetPersistentDataPath() + "/TrialRomJson"))
        {
            Directory.CreateDirectory(GM.GameData.GetPersistentDataPath() + "/TrialRomJson");
        }

        File.WriteAllText(GM.GameData.GetPersistentDataPath() + "/TrialRomJson/" + filePath + ".json", text);
    }
    #endregion

    /// <summary>
    /// レスポンスを復号する
    /// </summary>
    /// <param name="key">復号キー</param>
    /// <param name="salt">ソルト</param>
    /// <param name="data">データ</param>
    /// <returns>復号データ</returns>
    public static string decryptResponse(string key, string salt, string data)
    {
        // AES-128 in CBC mode with PKCS7 padding; Rijndael with a 128-bit block is AES.
        RijndaelManaged rinJndael = new RijndaelManaged()
        {
            BlockSize = 128,
            KeySize = 128,
            Padding = PaddingMode.PKCS7,
            Mode = CipherMode.CBC
        };
        // The key and IV strings are first reordered by decryptKey, then Base64-decoded. Each must
        // come to 16 bytes to fit the 128-bit sizes, or the assignment throws.
        rinJndael.Key = Convert.FromBase64String(decryptKey(key));
        rinJndael.IV = Convert.FromBase64String(decryptKey(salt));

        ICryptoTransform decryptor = rinJndael.CreateDecryptor();

        // The reply is Base64 ciphertext. The output buffer is sized to the ciphertext because the
        // plaintext is never longer.
        byte[] base64 = Convert.FromBase64String(data);
        byte[] decrypt = new byte[base64.Length];

        MemoryStream ms = new MemoryStream(base64);
        CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
        // Decrypts and strips the padding into the buffer. Any bytes not filled stay zero.
        cs.Read(decrypt, 0, decrypt.Length);

        // Trailing NULs from the unfilled tail are trimmed. A 32-byte ciphertext holding 20 bytes
        // of text leaves 12 zero bytes for TrimEnd to drop.
        return Encoding.UTF8.GetString(decrypt).TrimEnd((char)0x00);
    }

    /// <summary>
    /// 復号キーを復号する
    /// </summary>
    /// <param name="val">復号キー</param>
    /// <returns></returns>
    private static string decryptKey(string val)
    {
        StringBuilder builderkey = new StringBuilder();
        int num;

        // Even positions keep their own character, and odd positions take characters counting down
        // from the end. num starts at the length (even length) or the length minus 1 (odd length)
        // and falls by one every step. "abcdef" becomes "afcdeb"; "abcde" starts num at 4 and
        // becomes "adcbe".
        if (val.Length % 2 == 0)
        {
            num = val.Length;
        }
        else
        {
            num = val.Length - 1;
        }

        for (int i = 0; i < val.Length; i++)
        {
            if (i % 2 == 0)
            {
                builderkey.Append(val[i]);
            }
            else
            {
                builderkey.Append(val[num]);
            }
            num--;
        }

        return builderkey.ToString();
    }

    /// <summary>
    /// 16進数文字列を2値化する
    /// </summary>
    /// <param name="str">16進数文字列</param>
    /// <returns>2値文字列</returns>
    private static byte[] hex2bin(string str)
    {
        // Two hex digits make one byte, and an odd last digit is dropped. "0aff" gives {0x0A,
        // 0xFF}; a non-hex pair throws FormatException.
        int len = str.Length / 2;
        byte[] bin = new byte[len];

        int b = 0;
        for (int n = 0; n < len; n++)
        {
            bin[n] = Convert.ToByte(str.Substring(b, 2), 16);
            b += 2;
        }

        return bin;
    }

    /// <summary>
    /// JSONテキストの変換
    /// </summary>
    /// <param name="_masterName">マスター名</param>
    public void ConvertDictionary(string _masterName, string _jsonText, string decrypt, bool isSave, System.IObserver<string> observer = null)
    {
        // flash collects a parse error message. If it is still empty after the switch, the table
        // counts as loaded.
        string flash = string.Empty;
        // Each case empties the current table, then parses the decrypted JSON into its typed
        // dictionary. On JsonException the emptied table is kept and the message goes into flash.
        switch (_masterName)
        {
            case "accessory":
                // Clear empties the existing object in place before the new one is assigned.
                // Holders of the old reference see it empty, and if parsing fails the table stays
                // empty.
                if (CacheManager.AccessoryMasterData != null) { CacheManager.AccessoryMasterData.Clear(); }
                try
                {
                    // Top-level JSON keys become dictionary keys, and each value is mapped onto
                    // one model.
                    CacheManager.AccessoryMasterData = JsonMapper.ToObject<Dictionary<string, AccessoryDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    // The message is prefixed with the table name so the error identifies its
                    // source.
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "area":
                if (CacheManager.AreaMasterData != null) { CacheManager.AreaMasterData.Clear(); }
                try
                {
                    CacheManager.AreaMasterData = JsonMapper.ToObject<Dictionary<string, AreaDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "job":
                if (CacheManager.JobMasterData != null) { CacheManager.JobMasterData.Clear(); }
                try
                {
                    CacheManager.JobMasterData = JsonMapper.ToObject<Dictionary<string, JobDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "job_category":
                if (CacheManager.JobCategoryMasterData != null) { CacheManager.JobCategoryMasterData.Clear(); }
                try
                {
                    CacheManager.JobCategoryMasterData = JsonMapper.ToObject<Dictionary<string, JobCategoryDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "mission":
                if (CacheManager.MissionMasterData != null) { CacheManager.MissionMasterData.Clear(); }
                try
                {
                    CacheManager.MissionMasterData = JsonMapper.ToObject<Dictionary<string, MissionDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "monster":
                if (CacheManager.MonsterMasterData != null) { CacheManager.MonsterMasterData.Clear(); }
                try
                {
                    CacheManager.MonsterMasterData = JsonMapper.ToObject<Dictionary<string, MonsterDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "monster_ai":
                if (CacheManager.MonsterAIMasterData != null) { CacheManager.MonsterAIMasterData.Clear(); }
                try
                {
                    CacheManager.MonsterAIMasterData = JsonMapper.ToObject<Dictionary<string, MonsterAIDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "monster_category":
                if (CacheManager.MonsterCategoryMasterData != null) { CacheManager.MonsterCategoryMasterData.Clear(); }
                try
                {
                    CacheManager.MonsterCategoryMasterData = JsonMapper.ToObject<Dictionary<string, MonsterCategryDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "monster_command":
                if (CacheManager.MonsterCommandMasterData != null) { CacheManager.MonsterCommandMasterData.Clear(); }
                try
                {
                    // Two-level shape: an outer key leads to an inner dictionary, and each inner
                    // key maps to one model.
                    CacheManager.MonsterCommandMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, MonsterCommandDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "monster_parts":
                if (CacheManager.MonsterPartsMasterData != null) { CacheManager.MonsterPartsMasterData.Clear(); }
                try
                {
                    CacheManager.MonsterPartsMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, MonsterPartsDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "monster_skill":
                if (CacheManager.MonsterSkillMasterData != null) { CacheManager.MonsterSkillMasterData.Clear(); }
                try
                {
                    CacheManager.MonsterSkillMasterData = JsonMapper.ToObject<Dictionary<string, MonsterSkillDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "monster_skill_atk":
                if (CacheManager.MonsterSkillAtkMasterData != null) { CacheManager.MonsterSkillAtkMasterData.Clear(); }
                try
                {
                    CacheManager.MonsterSkillAtkMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, MonsterSkillAtkDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "multi_quest":
                if (CacheManager.MultiQuestMasterData != null) { CacheManager.MultiQuestMasterData.Clear(); }
                try
                {
                    // Another two-level table. The JSON must nest objects twice, or the mapper
                    // throws JsonException.
                    CacheManager.MultiQuestMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, MultiQuestDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "ougi":
                if (CacheManager.OugiMasterData != null) { CacheManager.OugiMasterData.Clear(); }
                try
                {
                    CacheManager.OugiMasterData = JsonMapper.ToObject<Dictionary<string, OugiDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "ougi_atk":
                if (CacheManager.OugiAtkMasterData != null) { CacheManager.OugiAtkMasterData.Clear(); }
                try
                {
                    CacheManager.OugiAtkMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, OugiAtkDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "quest":
                if (CacheManager.QuestMasterData != null) { CacheManager.QuestMasterData.Clear(); }
                try
                {
                    CacheManager.QuestMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, QuestDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "skill":
                if (CacheManager.SkillMasterData != null) { CacheManager.SkillMasterData.Clear(); }
                try
                {
                    CacheManager.SkillMasterData = JsonMapper.ToObject<Dictionary<string, SkillDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "skill_atk":
                if (CacheManager.SkillAtkMasterData != null) { CacheManager.SkillAtkMasterData.Clear(); }
                try
                {
                    CacheManager.SkillAtkMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, SkillAtkDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "story":
                if (CacheManager.StoryMasterData != null) { CacheManager.StoryMasterData.Clear(); }
                try
                {
                    CacheManager.StoryMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, StoryDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "unit":
                if (CacheManager.UnitMasterData != null) { CacheManager.UnitMasterData.Clear(); }
                try
                {
                    CacheManager.UnitMasterData = JsonMapper.ToObject<Dictionary<string, UnitDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "unit_command":
                if (CacheManager.UnitCommandMasterData != null) { CacheManager.UnitCommandMasterData.Clear(); }
                try
                {
                    CacheManager.UnitCommandMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, UnitCommandDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "login_bonus":
                if (CacheManager.LoginBonusMasterData != null) { CacheManager.LoginBonusMasterData.Clear(); }
                try
                {
                    CacheManager.LoginBonusMasterData = JsonMapper.ToObject<Dictionary<string, LoginBonusDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "ability":
                if (CacheManager.AbilityMasterData != null) { CacheManager.AbilityMasterData.Clear(); }
                try
                {
                    CacheManager.AbilityMasterData = JsonMapper.ToObject<Dictionary<string, AbilityDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "multi_quest_mission":
                if (CacheManager.MultiQuestMissionMasterData != null) { CacheManager.MultiQuestMissionMasterData.Clear(); }
                try
                {
                    CacheManager.MultiQuestMissionMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, MultiQuestMissionDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event":
                if (CacheManager.EventMasterData != null) { CacheManager.EventMasterData.Clear(); }
                try
                {
                    CacheManager.EventMasterData = JsonMapper.ToObject<Dictionary<string, EventDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_multi_quest":
                if (CacheManager.EventMultiQuestMasterData != null) { CacheManager.EventMultiQuestMasterData.Clear(); }
                try
                {
                    CacheManager.EventMultiQuestMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, EventMultiQuestDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "battle_step_drop":
                if (CacheManager.BattleStepDropMasterData != null) { CacheManager.BattleStepDropMasterData.Clear(); }
                try
                {
                    CacheManager.BattleStepDropMasterData = JsonMapper.ToObject<Dictionary<string, BattleStepDropDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "battle_step_wave":
                if (CacheManager.BattleStepWaveMasterData != null) { CacheManager.BattleStepWaveMasterData.Clear(); }
                try
                {
                    CacheManager.BattleStepWaveMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, BattleStepWaveDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "map":
                if (CacheManager.MapMasterData != null) { CacheManager.MapMasterData.Clear(); }
                try
                {
                    CacheManager.MapMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, MapDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_quest_drop":
                if (CacheManager.EventQuestDropMasterData != null) { CacheManager.EventQuestDropMasterData.Clear(); }
                try
                {
                    CacheManager.EventQuestDropMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, EventQuestDropDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_quest_wave":
                if (CacheManager.EventQuestWaveMasterData != null) { CacheManager.EventQuestWaveMasterData.Clear(); }
                try
                {
                    CacheManager.EventQuestWaveMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, EventQuestWaveDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_quest_mission":
                if (CacheManager.EventQuestMissionMasterData != null) { CacheManager.EventQuestMissionMasterData.Clear(); }
                try
                {
                    CacheManager.EventQuestMissionMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, EventQuestMissionDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "multi_quest_wave":
                if (CacheManager.MultiQuestWaveMasterData != null) { CacheManager.MultiQuestWaveMasterData.Clear(); }
                try
                {
                    CacheManager.MultiQuestWaveMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, MultiQuestWaveDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "multi_quest_drop":
                if (CacheManager.MultiQuestDropMasterData != null) { CacheManager.MultiQuestDropMasterData.Clear(); }
                try
                {
                    // Single-level table: one model per top-level key.
                    CacheManager.MultiQuestDropMasterData = JsonMapper.ToObject<Dictionary<string, MultiQuestDropDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "multi_rank":
                if (CacheManager.MultiRankMasterData != null) { CacheManager.MultiRankMasterData.Clear(); }
                try
                {
                    CacheManager.MultiRankMasterData = JsonMapper.ToObject<Dictionary<string, MultiRankDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "multi_rankcategory":
                if (CacheManager.MultiRankCateoryMasterData != null) { CacheManager.MultiRankCateoryMasterData.Clear(); }
                try
                {
                    CacheManager.MultiRankCateoryMasterData = JsonMapper.ToObject<Dictionary<string, MultiRankCategoryDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            // The resource lists are parsed here too, so MasterLoad and MasterLocalLoad of these
            // names refill the same caches as the Check methods.
            case "assetHash":
                if (CacheManager.AssetHashData != null) { CacheManager.AssetHashData.Clear(); }
                try
                {
                    CacheManager.AssetHashData = JsonMapper.ToObject<Dictionary<string, string>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "unit_story":
                if (CacheManager.UnitStoryMasterData != null) { CacheManager.UnitStoryMasterData.Clear(); }
                try
                {
                    CacheManager.UnitStoryMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, UnitStoryDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "unit_resist":
                if (CacheManager.UnitRegistMasterData != null) { CacheManager.UnitRegistMasterData.Clear(); }
                try
                {
                    CacheManager.UnitRegistMasterData = JsonMapper.ToObject<Dictionary<string, UnitRegistDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "unit_comment":
                if (CacheManager.UnitCommentMasterData != null) { CacheManager.UnitCommentMasterData.Clear(); }
                try
                {
                    CacheManager.UnitCommentMasterData = JsonMapper.ToObject<Dictionary<string, UnitCommentDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "unit_unlock":
                if (CacheManager.UnitUnlockMasterData != null) { CacheManager.UnitUnlockMasterData.Clear(); }
                try
                {
                    CacheManager.UnitUnlockMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, UnitUnlockDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "skill_base":
                if (CacheManager.SkillBaseMasterData != null) { CacheManager.SkillBaseMasterData.Clear(); }
                try
                {
                    CacheManager.SkillBaseMasterData = JsonMapper.ToObject<Dictionary<string, SkillBaseDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "skill_upgrade":
                if (CacheManager.SkillUpgradeMasterData != null) { CacheManager.SkillUpgradeMasterData.Clear(); }
                try
                {
                    CacheManager.SkillUpgradeMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, SkillUpgradeDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "monster_base":
                if (CacheManager.MonsterBaseMasterData != null) { CacheManager.MonsterBaseMasterData.Clear(); }
                try
                {
                    CacheManager.MonsterBaseMasterData = JsonMapper.ToObject<Dictionary<string, MonsterBaseDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "monster_resist":
                if (CacheManager.MonsterResistMasterData != null) { CacheManager.MonsterResistMasterData.Clear(); }
                try
                {
                    CacheManager.MonsterResistMasterData = JsonMapper.ToObject<Dictionary<string, MonsterResistDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "facility":
                if (CacheManager.FacilityMasterData != null) { CacheManager.FacilityMasterData.Clear(); }
                try
                {
                    CacheManager.FacilityMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, FacilityDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "zone":
                if (CacheManager.ZoneMasterData != null) { CacheManager.ZoneMasterData.Clear(); }
                try
                {
                    CacheManager.ZoneMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, ZoneDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "zone_drop":
                if (CacheManager.ZoneDropMasterData != null) { CacheManager.ZoneDropMasterData.Clear(); }
                try
                {
                    CacheManager.ZoneDropMasterData = JsonMapper.ToObject<Dictionary<string, ZoneDropDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "zone_wave":
                if (CacheManager.ZoneWaveMasterData != null) { CacheManager.ZoneWaveMasterData.Clear(); }
                try
                {
                    CacheManager.ZoneWaveMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, ZoneWaveDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "zone_mission":
                if (CacheManager.ZoneMissionMasterData != null) { CacheManager.ZoneMissionMasterData.Clear(); }
                try
                {
                    CacheManager.ZoneMissionMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, ZoneMissionDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "battle_step_difficulty":
                if (CacheManager.BattleStepDifficultyMasterData != null) { CacheManager.BattleStepDifficultyMasterData.Clear(); }
                try
                {
                    CacheManager.BattleStepDifficultyMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, BattleStepDifficultyDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "treasure_step_difficulty":
                if (CacheManager.TreasureStepDifficultyMasterData != null) { CacheManager.TreasureStepDifficultyMasterData.Clear(); }
                try
                {
                    CacheManager.TreasureStepDifficultyMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, TreasureStepDifficultyDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "craft_board":
                if (CacheManager.CraftBoardMasterData != null) { CacheManager.CraftBoardMasterData.Clear(); }
                try
                {
                    CacheManager.CraftBoardMasterData = JsonMapper.ToObject<Dictionary<string, CraftBoardDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "gift":
                if (CacheManager.GiftMasterData != null) { CacheManager.GiftMasterData.Clear(); }
                try
                {
                    CacheManager.GiftMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, GiftDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "gift_map":
                if (CacheManager.GiftMapMasterData != null) { CacheManager.GiftMapMasterData.Clear(); }
                try
                {
                    CacheManager.GiftMapMasterData = JsonMapper.ToObject<Dictionary<string, GiftMapDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "rune":
                if (CacheManager.RuneMasterData != null) { CacheManager.RuneMasterData.Clear(); }
                try
                {
                    CacheManager.RuneMasterData = JsonMapper.ToObject<Dictionary<string, RuneDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "rune_category":
                if (CacheManager.RuneCategoryMasterData != null) { CacheManager.RuneCategoryMasterData.Clear(); }
                try
                {
                    CacheManager.RuneCategoryMasterData = JsonMapper.ToObject<Dictionary<string, RuneCategoryDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "adventure":
                if (CacheManager.AdventureMasterData != null) { CacheManager.AdventureMasterData.Clear(); }
                try
                {
                    CacheManager.AdventureMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, AdventureDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "accessory_upgrade":
                if (CacheManager.AccessoryUpgradeMasterData != null) { CacheManager.AccessoryUpgradeMasterData.Clear(); }
                try
                {
                    CacheManager.AccessoryUpgradeMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, AccessoryUpgradeDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "monster_ai_base":
                if (CacheManager.MonsterAiBaseMasterData != null) { CacheManager.MonsterAiBaseMasterData.Clear(); }
                try
                {
                    CacheManager.MonsterAiBaseMasterData = JsonMapper.ToObject<Dictionary<string, MonsterAiBaseDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "rarity":
                if (CacheManager.RarityMasterData != null) { CacheManager.RarityMasterData.Clear(); }
                try
                {
                    CacheManager.RarityMasterData = JsonMapper.ToObject<Dictionary<string, RarityDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "enchant_master":
                if (CacheManager.EnchantMasterData != null) { CacheManager.EnchantMasterData.Clear(); }
                try
                {
                    CacheManager.EnchantMasterData = JsonMapper.ToObject<Dictionary<string, EnchantMasterDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "unit_exp":
                if (CacheManager.UnitExpMasterData != null) { CacheManager.UnitExpMasterData.Clear(); }
                try
                {
                    CacheManager.UnitExpMasterData = JsonMapper.ToObject<Dictionary<string, UnitExpDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "grow_stage":
                if (CacheManager.GrowStageMasterData != null) { CacheManager.GrowStageMasterData.Clear(); }
                try
                {
                    CacheManager.GrowStageMasterData = JsonMapper.ToObject<Dictionary<string, GrowStageDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "bg_location":
                if (CacheManager.BgLocationMasterData != null) { CacheManager.BgLocationMasterData.Clear(); }
                try
                {
                    CacheManager.BgLocationMasterData = JsonMapper.ToObject<Dictionary<string, BgLocationDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "icons":
                if (CacheManager.IconsMasterData != null) { CacheManager.IconsMasterData.Clear(); }
                try
                {
                    CacheManager.IconsMasterData = JsonMapper.ToObject<Dictionary<string, IconsDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "limitbreak":
                if (CacheManager.LimitBreakMasterData != null) { CacheManager.LimitBreakMasterData.Clear(); }
                try
                {
                    CacheManager.LimitBreakMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, LimitBreakDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "gettears":
                if (CacheManager.GetTearsMasterData != null) { CacheManager.GetTearsMasterData.Clear(); }
                try
                {
                    CacheManager.GetTearsMasterData = JsonMapper.ToObject<Dictionary<string, GetTearsDataModel>>(decrypt);
                }
                catch (JsonException)
                {
                }
                break;
            case "adventure_past":
                if (CacheManager.AdventurePastMasterData != null) { CacheManager.AdventurePastMasterData.Clear(); }
                try
                {
                    CacheManager.AdventurePastMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, AdventurePastDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "raid_quest":
                if (CacheManager.RaidQuestMasterData != null) { CacheManager.RaidQuestMasterData.Clear(); }
                try
                {
                    CacheManager.RaidQuestMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, RaidQuestDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "raid_drop":
                if (CacheManager.RaidDropMasterData != null) { CacheManager.RaidDropMasterData.Clear(); }
                try
                {
                    CacheManager.RaidDropMasterData = JsonMapper.ToObject<Dictionary<string, RaidDropDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_point":
                if (CacheManager.EventPointMasterData != null) { CacheManager.EventPointMasterData.Clear(); }
                try
                {
                    CacheManager.EventPointMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, EventPointDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_item":
                if (CacheManager.EventItemMasterData != null) { CacheManager.EventItemMasterData.Clear(); }
                try
                {
                    CacheManager.EventItemMasterData = JsonMapper.ToObject<Dictionary<string, EventItemDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "raid_event_point":
                if (CacheManager.RaidEventPointMasterData != null) { CacheManager.RaidEventPointMasterData.Clear(); }
                try
                {
                    CacheManager.RaidEventPointMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, RaidEventPointDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_adventure":
                if (CacheManager.EventAdventureMasterData != null) { CacheManager.EventAdventureMasterData.Clear(); }
                try
                {
                    CacheManager.EventAdventureMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, EventAdventureDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_adventure_past":
                if (CacheManager.EventAdventurePastMasterData != null) { CacheManager.EventAdventurePastMasterData.Clear(); }
                try
                {
                    CacheManager.EventAdventurePastMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, EventAdventurePastDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_level":
                if (CacheManager.EventLevelMasterData != null) { CacheManager.EventLevelMasterData.Clear(); }
                try
                {
                    CacheManager.EventLevelMasterData = JsonMapper.ToObject<Dictionary<string, EventLevelDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "comeback_bonus":
                if (CacheManager.ComebackBonusMasterData != null) { CacheManager.ComebackBonusMasterData.Clear(); }
                try
                {
                    CacheManager.ComebackBonusMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, ComebackBonusDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "tears_exchange":
                if (CacheManager.TearsExchangeMasterData != null) { CacheManager.TearsExchangeMasterData.Clear(); }
                try
                {
                    CacheManager.TearsExchangeMasterData = JsonMapper.ToObject<Dictionary<string, TearsExchangeDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "job_lv":
                if (CacheManager.JobLvMasterData != null) { CacheManager.JobLvMasterData.Clear(); }
                try
                {
                    CacheManager.JobLvMasterData = JsonMapper.ToObject<Dictionary<string, JobLvDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "tutorial_zone":
                if (CacheManager.TutorialZoneMasterData != null) { CacheManager.TutorialZoneMasterData.Clear(); }
                try
                {
                    CacheManager.TutorialZoneMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, TutorialZoneDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "tutorial_zone_wave":
                if (CacheManager.TutorialZoneWaveMasterData != null) { CacheManager.TutorialZoneWaveMasterData.Clear(); }
                try
                {
                    CacheManager.TutorialZoneWaveMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, TutorialZoneWaveDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "unit_voicelist":
                if (CacheManager.UnitVoiceListMasterData != null) { CacheManager.UnitVoiceListMasterData.Clear(); }
                try
                {
                    CacheManager.UnitVoiceListMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, UnitVoiceListDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "element_info":
                if (CacheManager.ElementInfoMasterData != null) { CacheManager.ElementInfoMasterData.Clear(); }
                try
                {
                    CacheManager.ElementInfoMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, ElementInfoDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "training_zone":
                if (CacheManager.TrainingZoneMasterData != null) { CacheManager.TrainingZoneMasterData.Clear(); }
                try
                {
                    CacheManager.TrainingZoneMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, TrainingZoneDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "training_zone_wave":
                if (CacheManager.TrainingZoneWaveMasterData != null) { CacheManager.TrainingZoneWaveMasterData.Clear(); }
                try
                {
                    CacheManager.TrainingZoneWaveMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, TrainingZoneWaveDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "training_zone_drop":
                if (CacheManager.TrainingZoneDropMasterData != null) { CacheManager.TrainingZoneDropMasterData.Clear(); }
                try
                {
                    CacheManager.TrainingZoneDropMasterData = JsonMapper.ToObject<Dictionary<string, TrainingZoneDropDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "tips_master":
                if (CacheManager.TipsMasterData != null) { CacheManager.TipsMasterData.Clear(); }
                try
                {
                    CacheManager.TipsMasterData = JsonMapper.ToObject<Dictionary<string, TipsMasterDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "shaderHash":
                if (CacheManager.ShaderList != null) { CacheManager.ShaderList.Clear(); }
                try
                {
                    // Parsed as a plain list of shader bundle names.
                    CacheManager.ShaderList = JsonMapper.ToObject<List<string>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "soundVersion":
                if (CacheManager.SoundVersionData != null) { CacheManager.SoundVersionData.Clear(); }
                try
                {
                    // Values are unsigned version numbers keyed by name.
                    CacheManager.SoundVersionData = JsonMapper.ToObject<Dictionary<string, uint>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "movieVersion":
                if (CacheManager.MovieVersionData != null) { CacheManager.MovieVersionData.Clear(); }
                try
                {
                    CacheManager.MovieVersionData = JsonMapper.ToObject<Dictionary<string, uint>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "ng_words":
                if (CacheManager.NgWordMaster != null) { CacheManager.NgWordMaster.Clear(); }
                try
                {
                    // Only the values are kept; the keys are dropped.
                    Dictionary<string, string> dummy = JsonMapper.ToObject<Dictionary<string, string>>(decrypt);
                    CacheManager.NgWordMaster = new List<string>(dummy.Values);
                    // Sorted longest first, so ["ab", "abcd", "abc"] becomes ["abcd", "abc",
                    // "ab"].
                    CacheManager.NgWordMaster.Sort((x, y) =>
                    {
                        return y.Length - x.Length;
                    });
                }
                catch (JsonException e)
                {
                    flash = _masterName + "  :" + e.Message;
                }
                break;
            case "fail_master":
                if (CacheManager.FailMasterData != null) { CacheManager.FailMasterData.Clear(); }
                try
                {
                    CacheManager.FailMasterData = JsonMapper.ToObject<Dictionary<string, FailMasterDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "raid_event":
                if (CacheManager.RaidEventMasterData != null) { CacheManager.RaidEventMasterData.Clear(); }
                try
                {
                    CacheManager.RaidEventMasterData = JsonMapper.ToObject<Dictionary<string, RaidEventDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_mission":
                if (CacheManager.EventMissionMasterData != null) { CacheManager.EventMissionMasterData.Clear(); }
                try
                {
                    CacheManager.EventMissionMasterData = JsonMapper.ToObject<Dictionary<string, EventMissionDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "multi_filter":
                if (CacheManager.MultiFilterMasterData != null) { CacheManager.MultiFilterMasterData.Clear(); }
                try
                {
                    CacheManager.MultiFilterMasterData = JsonMapper.ToObject<Dictionary<string, MultiFilterDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "experience_zone":
                if (CacheManager.ExperienceZoneMasterData != null) { CacheManager.ExperienceZoneMasterData.Clear(); }
                try
                {
                    CacheManager.ExperienceZoneMasterData = JsonMapper.ToObject<Dictionary<string, ExperienceZoneDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "experience_zone_drop":
                if (CacheManager.ExperienceZoneDropMasterData != null) { CacheManager.ExperienceZoneDropMasterData.Clear(); }
                try
                {
                    CacheManager.ExperienceZoneDropMasterData = JsonMapper.ToObject<Dictionary<string, ExperienceZoneDropDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "experience_zone_mission":
                if (CacheManager.ExperienceZoneMissionMasterData != null) { CacheManager.ExperienceZoneMissionMasterData.Clear(); }
                try
                {
                    CacheManager.ExperienceZoneMissionMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, ExperienceZoneMissionDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "experience_zone_wave":
                if (CacheManager.ExperienceZoneWaveMasterData != null) { CacheManager.ExperienceZoneWaveMasterData.Clear(); }
                try
                {
                    CacheManager.ExperienceZoneWaveMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, ExperienceZoneWaveDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "weapon":
                if (CacheManager.WeaponMasterData != null) { CacheManager.WeaponMasterData.Clear(); }
                try
                {
                    CacheManager.WeaponMasterData = JsonMapper.ToObject<Dictionary<string, WeaponDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "weapon_mainskillbase":
                if (CacheManager.WeaponMainSkillBaseMasterData != null) { CacheManager.WeaponMainSkillBaseMasterData.Clear(); }
                try
                {
                    CacheManager.WeaponMainSkillBaseMasterData = JsonMapper.ToObject<Dictionary<string, WeaponMainSkillBaseDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "weapon_mainskill_upgrade":
                if (CacheManager.WeaponMainSkillUpgradeMasterData != null) { CacheManager.WeaponMainSkillUpgradeMasterData.Clear(); }
                try
                {
                    CacheManager.WeaponMainSkillUpgradeMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, WeaponMainSkillUpgradeDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "weapon_mainskill_atk":
                if (CacheManager.WeaponMainSkillAtkMasterData != null) { CacheManager.WeaponMainSkillAtkMasterData.Clear(); }
                try
                {
                    CacheManager.WeaponMainSkillAtkMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, WeaponMainSkillAtkDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "weapon_subskill":
                if (CacheManager.WeaponSubSkillMasterData != null) { CacheManager.WeaponSubSkillMasterData.Clear(); }
                try
                {
                    CacheManager.WeaponSubSkillMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, WeaponSubSkillDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "weapon_rarity":
                if (CacheManager.WeaponRarityMasterData != null) { CacheManager.WeaponRarityMasterData.Clear(); }
                try
                {
                    CacheManager.WeaponRarityMasterData = JsonMapper.ToObject<Dictionary<string, WeaponRarityDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "trap_skill":
                if (CacheManager.TrapSkillMasterData != null) { CacheManager.TrapSkillMasterData.Clear(); }
                try
                {
                    CacheManager.TrapSkillMasterData = JsonMapper.ToObject<Dictionary<string, TrapSkillDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "trap_skill_atk":
                if (CacheManager.TrapSkillAtkMasterData != null) { CacheManager.TrapSkillAtkMasterData.Clear(); }
                try
                {
                    CacheManager.TrapSkillAtkMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, TrapSkillAtkDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "unit_base":
                if (CacheManager.UnitBaseMasterData != null) { CacheManager.UnitBaseMasterData.Clear(); }
                try
                {
                    CacheManager.UnitBaseMasterData = JsonMapper.ToObject<Dictionary<string, UnitBaseDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "guild_active_time":
                if (CacheManager.GuildActivityMasterData != null) { CacheManager.GuildActivityMasterData.Clear(); }
                try
                {
                    CacheManager.GuildActivityMasterData = JsonMapper.ToObject<Dictionary<string, GuildActivityDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "guild_policy":
                if (CacheManager.GuildPolicyMasterData != null) { CacheManager.GuildPolicyMasterData.Clear(); }
                try
                {
                    CacheManager.GuildPolicyMasterData = JsonMapper.ToObject<Dictionary<string, GuildPolicyDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "guild_icon":
                if (CacheManager.GuildIconsMasterData != null) { CacheManager.GuildIconsMasterData.Clear(); }
                try
                {
                    CacheManager.GuildIconsMasterData = JsonMapper.ToObject<Dictionary<string, GuildIconsDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "dimension_category":
                if (CacheManager.DimensionCategoryMasterData != null) { CacheManager.DimensionCategoryMasterData.Clear(); }
                try
                {
                    CacheManager.DimensionCategoryMasterData = JsonMapper.ToObject<Dictionary<string, DimensionCategoryDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "dimension_reward":
                if (CacheManager.DimensionRewardMasterData != null) { CacheManager.DimensionRewardMasterData.Clear(); }
                try
                {
                    CacheManager.DimensionRewardMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, DimensionRewardDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "dimension_quest":
                if (CacheManager.DimensionQuestMasterData != null) { CacheManager.DimensionQuestMasterData.Clear(); }
                try
                {
                    CacheManager.DimensionQuestMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, DimensionQuestDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "dimension_treasure":
                if (CacheManager.DimensionTreasureMasterData != null) { CacheManager.DimensionTreasureMasterData.Clear(); }
                try
                {
                    // Three levels of keys lead to each model.
                    CacheManager.DimensionTreasureMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, Dictionary<string, DimensionTreasureDataModel>>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "dimension_burst":
                if (CacheManager.DimensionBurstMasterData != null) { CacheManager.DimensionBurstMasterData.Clear(); }
                try
                {
                    CacheManager.DimensionBurstMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, DimensionBurstDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "dimension_gimmick":
                if (CacheManager.DimensionGimmickMasterData != null) { CacheManager.DimensionGimmickMasterData.Clear(); }
                try
                {
                    CacheManager.DimensionGimmickMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, DimensionGimmickDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "dimension_key":
                if (CacheManager.DimensionKeyMasterData != null) { CacheManager.DimensionKeyMasterData.Clear(); }
                try
                {
                    CacheManager.DimensionKeyMasterData = JsonMapper.ToObject<Dictionary<string, DimensionKeyDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "awakening_item":
                if (CacheManager.AwakeningItemMasterData != null) { CacheManager.AwakeningItemMasterData.Clear(); }
                try
                {
                    CacheManager.AwakeningItemMasterData = JsonMapper.ToObject<Dictionary<string, AwakeningItemDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "dimension_wave":
                if (CacheManager.DimensionWaveMasterData != null) { CacheManager.DimensionWaveMasterData.Clear(); }
                try
                {
                    CacheManager.DimensionWaveMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, DimensionWaveDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "dimension_mission":
                if (CacheManager.DimensionMissionMasterData != null) { CacheManager.DimensionMissionMasterData.Clear(); }
                try
                {
                    CacheManager.DimensionMissionMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, DimensionMissionDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "gimmick":
                if (CacheManager.GimmickMasterData != null) { CacheManager.GimmickMasterData.Clear(); }
                try
                {
                    CacheManager.GimmickMasterData = JsonMapper.ToObject<Dictionary<string, GimmickDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "unit_awakening":
                if (CacheManager.UnitAwakeningMasterData != null) { CacheManager.UnitAwakeningMasterData.Clear(); }
                try
                {
                    CacheManager.UnitAwakeningMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, UnitAwakeningDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "stack":
                if (CacheManager.StackMasterData != null) { CacheManager.StackMasterData.Clear(); }
                try
                {
                    CacheManager.StackMasterData = JsonMapper.ToObject<Dictionary<string, StackDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "stack_ability":
                if (CacheManager.StackAbilityMasterData != null) { CacheManager.StackAbilityMasterData.Clear(); }
                try
                {
                    CacheManager.StackAbilityMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, StackAbilityDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "weapn_light_lv":
                if (CacheManager.WeapnLightLvMasterData != null) { CacheManager.WeapnLightLvMasterData.Clear(); }
                try
                {
                    // Four levels of keys lead to each model.
                    CacheManager.WeapnLightLvMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, WeapnLightLvDataModel>>>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "battle_step_gimmick":
                if (CacheManager.BattleStepGimmickMasterData != null) { CacheManager.BattleStepGimmickMasterData.Clear(); }
                try
                {
                    CacheManager.BattleStepGimmickMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, BattleStepGimmickDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "event_quest_gimmick":
                if (CacheManager.EventQuestGimmickMasterData != null) { CacheManager.EventQuestGimmickMasterData.Clear(); }
                try
                {
                    CacheManager.EventQuestGimmickMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, EventQuestGimmickDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "zone_gimmick":
                if (CacheManager.ZoneGimmickMasterData != null) { CacheManager.ZoneGimmickMasterData.Clear(); }
                try
                {
                    CacheManager.ZoneGimmickMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, ZoneGimmickDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "multi_quest_gimmick":
                if (CacheManager.MultiQuestGimmickMasterData != null) { CacheManager.MultiQuestGimmickMasterData.Clear(); }
                try
                {
                    CacheManager.MultiQuestGimmickMasterData = JsonMapper.ToObject<Dictionary<string, Dictionary<string, MultiQuestGimmickDataModel>>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            case "skin":
                if (CacheManager.SkinMasterData != null) { CacheManager.SkinMasterData.Clear(); }
                try
                {
                    CacheManager.SkinMasterData = JsonMapper.ToObject<Dictionary<string, SkinDataModel>>(decrypt);
                }
                catch (JsonException e)
                {
                    flash = _masterName + " : " + e.Message;
                }
                break;
            default:
                // An unknown name reports "Delete". With an observer it goes to the observer's
                // OnError; otherwise this class's OnError removes the local file.
                if (observer != null)
                {
                    observer.OnError(new Exception("Delete"));
                }
                else
                {
                    OnError(new Exception("Delete"), _masterName);
                }
                break;
        }

        // Saves the encrypted text whatever the parse result. MasterLoad passes true, and local
        // reads pass false.
        if (isSave)
        {
            SaveFile(_masterName, _jsonText);
        }

        // On success the table is marked Loaded and OnNext is reported, either to the given
        // observer or to this class, which advances the gauge and the batch counter.
        if (flash == string.Empty)
        {
            CacheManager.SetLoadState(_masterName, CacheManager.LoadState.Loaded);
            if (observer != null)
            {
                observer.OnNext(string.Empty);
            }
            else
            {
                OnNext();
            }
        }
        else
        {
            // On failure the table is marked Error and "Update" is reported, which this class's
            // OnError turns into a forced return to title.
            CacheManager.SetLoadState(_masterName, CacheManager.LoadState.Error);
            if (observer != null)
            {
                observer.OnError(new Exception("Update"));
            }
            else
            {
                OnError(new Exception("Update"), _masterName);
            }
        }

        _masterName = null;
        _jsonText = null;
        decrypt = null;
    }
}
