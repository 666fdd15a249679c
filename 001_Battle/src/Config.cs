/*
 * Holds build and debug switches in a singleton component, with values coming from the field
 * defaults or the inspector. Awake gives it a new ServerConfig, keeps its GameObject across scene
 * loads, and forces a subset of debug flags off when ProductionEnvironment is set. MyDestroy is
 * the way to remove the object.
 */
using UnityEngine;


/// <summary>
/// <see cref="Config"/>のコンポーネントのクラスです。
/// 設定値です。
/// </summary>
public class Config : Singleton<Config>
{
	//接続先切り替え
	public bool ProductionEnvironment = false;

	//体験版フラグ
	public bool IsTrialROM;

	// OPENREC用画面表示フラグ
	public bool DisplayUserID = false;

	// デバッグ仕様
	// プロダクション環境の場合に無効化

	// デバッグユーザー仕様
	public bool DebugUser = false;
	//デバッグ時に常にリトライしたい
	public bool isRetryFlg = false;
	//デバッグ通信ログ表示
	public bool NoticeNetworkLog = true;

	// デバッグログ
	public string DebugLoginID = string.Empty;

	//グループチャットを有効化
	public bool IsChatOn = false;
	//OpenRECを有効化
	public bool UseOPENREC = false;
	//NOAHを有効化
	public bool UseNoah = false;
	//FOXを有効化
	public bool isUseFox = false;


	// ダウンロードデバッグ
	public bool isSkipDownloadBGM = false;
	public bool isSkipDownloadVoice = false;
	public bool isSkipTutorial = false;

    //ノア移動
    public bool isAdvMode = false;

	//アイテム課金サーバーを使用
	public bool UseGoogleIAB = false;
	public bool debugPurchase = false;
	public bool IsAppleAPP = false;

    public bool isOpMovie = false;

	/// <summary>iTween Hashのため、イベントがインスタンス時に定義されている必要あり</summary>
	public TutorialController.TutorialType TutoType = TutorialController.TutorialType.NONE;

	// ソロバトルのオート処理で撃破演出をスキップするか
	public bool isSkipSoloBattle = false;

	// ロビーBGMを強制的に変更する
	public bool IsChangeTitleBGM = false;

	//ガチャの新武器、召喚石獲得の演出を常に有効化
	public bool isGachaNewGetDebug = false;

    public bool isFristLoadTimeout = false;

	/// <summary>アプリバージョン</summary>
	public bool IsAppVerDebug = false;
    public int debugAppVer;
    public bool isNoahTest = false;

    public bool isLoadLocalServer = false;
	public bool isChatDebugFlg = false;

    public bool isRootOpenFlag;

    public ServerConfig serverConfig;

    //新汎用シリアルコード機能のデバッグ用フラグ
    public bool isPnoteDev=true;

    /// 踏破レイドのサーバとの受け渡しをチェックする為に追加
    public bool isRaidDebug=true;

	private void Awake()
    {
        // A fresh ServerConfig replaces any earlier instance, so all its fields start at their
        // defaults until server values are written in.
        serverConfig = new ServerConfig();
        
		// Keeps this object, and therefore every flag, alive across scene changes until MyDestroy
		// is called.
		DontDestroyOnLoad(gameObject);

		// Only the flags inside this block are forced off. Others, such as isRetryFlg,
		// isSkipTutorial, isPnoteDev and UseGoogleIAB, keep their configured values even in
		// production.
		if(ProductionEnvironment) {
			IsTrialROM = false;

			isSkipDownloadVoice = false;
			isSkipDownloadBGM = false;

            /// 踏破レイドのサーバとの受け渡しをチェックする為に追加
            isRaidDebug = false;

            DisplayUserID = false;
			NoticeNetworkLog = false;
			DebugUser = false;
			DebugLoginID = string.Empty;
			debugPurchase = false;
		}

	}

	/// <summary>
	/// Needed because DontDestroyOnLoad keeps the object alive; destroying the GameObject removes
	/// this component with it.
	/// </summary>
	public void MyDestroy()
    {
        Destroy(gameObject);
	}
}
