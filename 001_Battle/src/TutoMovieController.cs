/*
 * Plays a tutorial movie through the CriManaPlayer on the same object. Init stops any current
 * playback, then sets the file either from the persistent data path plus FilePath or from
 * CpkFileName through Binder. PlayMovie gives the RawImage a fresh copy of ProMat and prepares the
 * player. CheckStatus then starts play when the player is ready and fits the UV rectangle to the
 * movie texture. IsPlayEnd lets callers poll for the end.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutoMovieController : MonoBehaviourCustom {

	public Material ProMat;	//!< プロシージャルで使うマテリアル
	public CriFsBinder Binder; //!< CPKファイルを使用するとき使うバインダ
	public bool isCPK;		//!< CPKを使うかどうかのフラグ
	public GameObject loadingPre;	//!< ロード中に表示するプレハブ
	private CriManaPlayer player;	//!< プレイヤー

	public string CpkFileName;	//!< CpkFileの名前
	public string FilePath;	//!< PersistentDataから見たファイルのフルパス

	private GameObject LoadingObj;	//!< ロード中に生成するプレハブ

	public void Init(int id = 0)
	{
		if (player == null)
		{
			// The first call only caches the player; later calls stop coroutines and playback
			// before the next file is set.
			player = gameObject.GetComponent<CriManaPlayer>();
		}
		else
		{
			base.StopAllCoroutines();
			player.Stop();
		}

		if (isCPK == false)
		{
			//本体のファイルから取得してくるものだったりすると思われる・・・
			string movieFilePath = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + FilePath;
			this.init_NoCPK(movieFilePath);	//!< CPKを利用しない場合
			return;
		}
		else
		{
			this.init_CPK();	//!< CPKを利用する場合
			return;
		}
	}

   //　無印版の基本（CPKファイル使わない）
    public void init_NoCPK(string filePath)
	{
       this.SetMovieFileName( filePath );
     }

	// CPK版だよおおおおおおお　無印のinitは使わない
    public void init_CPK()
	{
		this.SetMovieFileName(CpkFileName, Binder);
	}

	public void SetMovieFileName(string filePath)
	{
		 // Plays only when SetFile reports success.
		 if (this.player.SetFile(null, filePath, CriManaPlayer.SetMode.New))
            this.PlayMovie();
	}
	public void SetMovieFileName(string filePath , CriFsBinder binder)
	{
        //cpk版の外部呼び出し用
        this.player.SetFile(binder, filePath, CriManaPlayer.SetMode.New);
        // WaitStatus keeps the RawImage disabled until the player reports Playing.
        this.PlayMovie();
        StartCoroutine("WaitStatus");
	}

    private IEnumerator WaitStatus()
    {
		RawImage image = GetComponent<RawImage>();
		if(image == null)
		{
			yield break;
		};
        image.enabled = false;
        while (this.player.status != CriManaPlayer.Status.Playing)
        {
            yield return 0;
        }
        image.enabled = true;
    }

    public void PlayMovie()
    {
		player.movieMaterial = new Material(ProMat);
		player.gameObject.GetComponent<RawImage>().material = player.movieMaterial;
        this.player.Prepare();
        StartCoroutine(this.CheckStatus());
    }

	/// <summary>
	/// Waits for Stop or Dechead, then for Ready, leaving early if playback has already begun,
	/// before calling Play.
	/// </summary>
	private IEnumerator CheckStatus()
	{
		//Loading中
		while (this.player.GetStatus() != CriManaPlayer.Status.Stop && this.player.GetStatus() != CriManaPlayer.Status.Dechead)
		{
			yield return 0;
		}
		//cpk準備中
		while (this.player.GetStatus() != CriManaPlayer.Status.Ready)
		{
			yield return 0;
			if (this.player.GetStatus() == CriManaPlayer.Status.Playing)
			{
                break;
			}
		}

        RawImage rImg = player.gameObject.GetComponent<RawImage>();
        // Collapses the sampled UV region to zero size until the movie is playing and its texture
        // scale is known.
        rImg.uvRect = new Rect(Vector2.zero, Vector2.zero);

        this.player.Play();

	    // Waits for Playing or PlayEnd, and stops waiting if the player reference becomes null.
	    while (this.player != null && (this.player.status != CriManaPlayer.Status.Playing && this.player.status != CriManaPlayer.Status.PlayEnd)) {
			yield return 0;
		}
		yield return 0;   // なんとなく一コマ待ち

        // Uses absolute values, so a texture scale of (0.75, -0.5) becomes a UV size of (0.75,
        // 0.5).
        Vector2 size = new Vector2(Mathf.Abs(player.movieMaterial.mainTextureScale.x), Mathf.Abs(player.movieMaterial.mainTextureScale.y));

        rImg.uvRect = new Rect(Vector2.zero, size);
    }

	public bool IsPlayEnd()
	{
		// Returns false until Init has found a player.
		if (player == null)
		{
			return false;
		}
		if (this.player.GetStatus() == CriManaPlayer.Status.PlayEnd)
		{
			return true;
		}
		return false;
	}

	void OnDestroy() {
		if (player != null)
			player.DestroyTexture();
	    StopAllCoroutines();
	}

    void OnApplicationQuit()
    {
        StopAllCoroutines();
    }

	private void MakeLoadingObj()
	{
		// Creates the loading prefab at most once under this object; DestroyLoadingObj clears the
		// reference so it can be made again.
		if (LoadingObj != null)
		{
			return;
		}
		GameObject LoadingObjPre = GameObject.Instantiate(loadingPre) as GameObject;
		LoadingObjPre.transform.SetParent(this.transform);
		LoadingObjPre.transform.localPosition = Vector3.zero;
		LoadingObjPre.transform.localScale = Vector3.one;

		LoadingObj = LoadingObjPre;
	}

	private void DestroyLoadingObj()
	{
		if (LoadingObj != null)
		{
			MonoBehaviourCustom.Destroy(LoadingObj);
		}
		LoadingObj = null;
	}

}
