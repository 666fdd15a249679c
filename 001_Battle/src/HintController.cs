/*
 * Shows a paged hint popup. Start copies one hint table chosen by GroupId and hint type, preloads
 * every page image and shows page 1. Each accepted tap or back press then calls SetHintPage, which
 * either advances a page with timed animator transitions or, past the last page, closes the popup.
 * Two image loaders take turns: one shows the current picture while the other loads the next
 * different one. Some groups report completion to the server before closing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using System;
using System.Collections.Generic;

public class HintController : MonoBehaviour {

	public Button TapButton;
	public Text MaxPageText;
	public Text CurrentPageText;
	public Text DetailText;
	public UIAssetLoadController OddImageLoad;
	public UIAssetLoadController EventImageLoad;
	public Animator Window1;
	public Animator Window2;
	public Animator Root;

	public int GroupId;
	public HintType CurrentHintType = HintType.NONE;

	private int CurrentPageNum;
	private int MaxPageNum;
	/// <summary>
	/// False while OddImageLoad holds the visible picture and true while EventImageLoad does; it
	/// flips on each picture change.
	/// </summary>
	private bool isChangeImage;

	/// <summary>
	/// Keyed by page number as a string, from "1" up to the page count, so pages must be numbered
	/// without gaps.
	/// </summary>
	private Dictionary<string, UserHintData> hintData;

	public enum HintType {
		NONE,
		EVENT_QUEST,
	}

	private bool isEventHint;

    /// <summary>
    /// ヒントのグループナンバー
    /// </summary>
    public enum HintUniqIds
    {
        MULTI_HINT = 0,			//!< マルチヒント
        HARD_HINT = 9999,       //!< エクストラヒント進歩
        GUILD_OPEN_HINT = 10000, //!< ギルド公開前のお知らせ（思想・初期化待ち）
        GUILD_TOP_HINT = 10001,  //!< ギルド新TOPチュートリアル
    }

	void Start()
	{
		if (GroupId == (int)HintUniqIds.MULTI_HINT)
		{
			// The fixed ids have their own tables; any other GroupId is used as a string key into
			// the quest or event tables.
			hintData = new Dictionary<string, UserHintData>(Singleton<GameDataManager>.Instance.userHintData.MultiData);
			this.isEventHint = false;
		}
		else if (GroupId == (int)HintUniqIds.HARD_HINT)
		{
			hintData = new Dictionary<string, UserHintData>(Singleton<GameDataManager>.Instance.userHintData.HardHintData);
			this.isEventHint = false;
		}
		else if (GroupId == (int)HintUniqIds.GUILD_TOP_HINT)
		{
			hintData = new Dictionary<string, UserHintData>(Singleton<GameDataManager>.Instance.userHintData.GuildTopHintData);
			this.isEventHint = false;
		}
		else if (GroupId == (int)HintUniqIds.GUILD_OPEN_HINT)
		{
			hintData = new Dictionary<string, UserHintData>(Singleton<GameDataManager>.Instance.userHintData.GuildReleaseHintData);
			this.isEventHint = false;
		}
		else if (CurrentHintType == HintType.EVENT_QUEST)
		{
			hintData = new Dictionary<string, UserHintData>(Singleton<GameDataManager>.Instance.userHintData.QuestHintData[GroupId.ToString()]);
			this.isEventHint = false;
		}
		else
		{
			hintData = new Dictionary<string, UserHintData>(Singleton<GameDataManager>.Instance.userHintData.EventData[GroupId.ToString()]);
			this.isEventHint = true;
		}
        if (hintData == null)
        {
            this.StartCoroutine("WaitClosePopup");
            return;
        }
        MaxPageNum = hintData.Count;
        MaxPageText.text = MaxPageNum.ToString();
        // Shows page 1, since CurrentPageNum starts at 0. The tap stream below skips multi-touch
        // and taps made while Escape is held, and First().Repeat() re-subscribes so each accepted
        // tap advances exactly once.
        this.SetHintPage();


        // ボタン（タップすると進む）
        TapButton.OnClickAsObservable().Where(_ => { return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape); }).First().Repeat().Subscribe(_ =>
		{
				// Removes the back event registered for the page being left before SetHintPage
				// registers a new one.
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				this.SetHintPage();
		});


        foreach (KeyValuePair<string, UserHintData> child in hintData)
        {
            this.StartCoroutine(DownLoadImage(child.Value.image));
        }
        Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	private void SetBackButton()
	{
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			this.SetHintPage();
		},SE_NAME.OK_SMALL, null);
	}

	private void SetHintPage()
	{
		// With 3 pages, the fourth call finds 3 == 3 and closes. Three cases first run
		// HintEndConnect, which closes from its callback: the multi hint while isMultiTuto is
		// true, the guild top hint while isTutorialGuildTop is false, and every group taken from
		// EventData.
		if (CurrentPageNum == MaxPageNum)
		{
			//マルチ画面なら通信
			if ( (this.GroupId == (int)HintUniqIds.MULTI_HINT && Singleton < GameDataManager >.Instance.userData.isMultiTuto == true) ||
                 (this.GroupId == (int)HintUniqIds.GUILD_TOP_HINT && Singleton<GameDataManager>.Instance.userData.isTutorialGuildTop == false ) ||
                 this.isEventHint
			   )
			{
			    //通信を行いhintを再表示しない
				this.StartCoroutine(this.HintEndConnect(delegate()
				{
					this.StartCoroutine("WaitClosePopup");
				}));
			}
			else
			{
				this.StartCoroutine("WaitClosePopup");
			}
		}
		else
		{
			CurrentPageNum++;
			CurrentPageText.text = CurrentPageNum.ToString();
			this.SetImage();
			this.SetBackButton();
		}
	}



	private void SetImage()
	{
		if (CurrentPageNum  == 1) {
			DetailText.text = hintData[CurrentPageNum.ToString()].commnet;
			this.GetOddImage(hintData[CurrentPageNum.ToString()].image);
			this.GetNextImageName();
			return;
		} else {
			//次の画像と今の画像が違えば画像を切り替える
			if (hintData[CurrentPageNum.ToString()].image != hintData[(CurrentPageNum - 1).ToString()].image)
			{
				this.StartCoroutine("WaitHintImage");
			}
			this.StartCoroutine("WaitHintPage");
		}
	}
	private IEnumerator WaitHintImage()
	{
		// Hintflag 2 follows a switch to EventImageLoad, and 1 follows a switch back to
		// OddImageLoad.
		isChangeImage = (isChangeImage == true) ? false: true;
		Window1.SetInteger("Hintflag", (isChangeImage == true) ? 2: 1);
		yield return new WaitForSeconds(0.334f);
		this.GetNextImageName();
	}

	private IEnumerator WaitHintPage()
	{
		// Input stays off while the text fades out and back in, 0.167 s each way, so a tap cannot
		// cut a transition short.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		TapButton.enabled = false;
		Window2.SetBool("HintTextFlag", false);
		yield return new WaitForSeconds(0.167f);
		DetailText.text = hintData[CurrentPageNum.ToString()].commnet;
		Window2.SetBool("HintTextFlag", true);
		yield return new WaitForSeconds(0.167f);
		TapButton.enabled = true;
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}


	/// <summary>
	/// ヒントを見た事をサーバーに送る
	/// </summary>
	/// <returns>The connect.</returns>
	private IEnumerator HintEndConnect(System.Action endAction)
	{
		// Multi and guild top hints set a tutorial flag; every other group sends its GroupId as
		// hint status.
		string url = Singleton<GameDataManager>.Instance.GetServerProgramPath();

		var param = new Dictionary<string, string>();

		if ( this.GroupId == (int)HintUniqIds.MULTI_HINT )
		{
		    url += "api/user/tutorial_multi/set";
		    param.Add("val", "1");
		}
		else if ( this.GroupId == (int)HintUniqIds.GUILD_TOP_HINT )
		{
		    url += "api/user/tutorial_guild_top/set";
		    param.Add("val", "1");
		}
		else
		{
		    url += "api/mypage/hint/set/status";
		    param.Add("gid", GroupId.ToString() );
		}

		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(url, param, true, true, null, true))
		{
			while (!nr.IsDone)
			{
				yield return null;
			}
		}

		if (this.GroupId == (int)HintUniqIds.MULTI_HINT)
		    FoxPlugin.sendLtvWithParameter(7650, 7645, string.Empty, string.Empty);

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		// Re-enables input only once an EventSystem exists, and calls endAction last.
		while (EventSystem.current == null)
		{
			yield return 0;
		}
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
		//イベントシステム起動して1フレームまってから
		yield return 0;

		if (endAction != null)
			endAction();
	}

	/// <summary>
	/// 最初の画像をダウンロードキャッシュする
	/// </summary>
	private IEnumerator DownLoadImage(string fileName)
	{
		// Loads only to warm the cache for the "/Image/HintTips/" paths that the loaders request
		// later.
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/HintTips/" + fileName, true, true, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
		}
	}


	private void GetNextImageName()
	{
		if (CurrentPageNum == MaxPageNum )
		{
			return;
		}

		string fileName = hintData[CurrentPageNum.ToString()].image;
		// Takes the first later page whose image differs; if none does, the current name is
		// reloaded. On page 1 of A, A, B, page 2 matches and page 3 gives B.
		for (int i = CurrentPageNum + 1; i < (hintData.Count + 1) ; i++) {
			if (fileName != hintData[i.ToString()].image) {
				fileName = hintData[i.ToString()].image;
				break;
			}
		}
		// The preload goes to whichever loader is not in front.
		if (isChangeImage == false) {
			this.GetEventImage(fileName);
		} else {
			this.GetOddImage(fileName);
		}
	}

	private void GetOddImage(string fileName)
	{
		var image = OddImageLoad.GetComponent<Image>();  
		if (image != null) {
			image.material = new Material(image.material);
		}
		// Clears the loader's previous content and coroutines before loading; GetEventImage does
		// the same for the other loader.
		OddImageLoad.DestroyAssetLoadParentObj();
		OddImageLoad.StopAllCoroutines();
		//一回ロード消す読み込み直す
		OddImageLoad.LoadUIsize =  LoadingController.LOAD_UI_SIZE.L64x64;
		OddImageLoad.Load("/Image/HintTips/" + fileName, false, true);
	}

	private void GetEventImage(string fileName)
	{
		var image = EventImageLoad.GetComponent<Image>();  
		if (image != null) {
			image.material = new Material(image.material);
		}
		EventImageLoad.DestroyAssetLoadParentObj();
		EventImageLoad.StopAllCoroutines();
		//一回ロード消す読み込み直す
		EventImageLoad.LoadUIsize =  LoadingController.LOAD_UI_SIZE.L64x64;
		EventImageLoad.Load("/Image/HintTips/" + fileName, false, true);
	}

	private IEnumerator WaitClosePopup()
	{
		// Plays the close animation with tap and back input blocked for 0.5 s, then restores the
		// back button and destroys the popup.
		Root.SetBool("PopupFlag", false);
		TapButton.enabled = false;
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		yield return new WaitForSeconds(0.5f);

        Singleton<BackButtonManager>.Instance.SetEneble(true);

        Destroy(this.gameObject);
	}
}
