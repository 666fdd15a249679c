/*
 * Runs the paged gift list popup. SetData either shows the empty text or wires the page buttons,
 * builds a fixed pool of PageMaxCount rows and wires receive-all, then updates the page text,
 * receive-all and close buttons. Rows are reused: UpdateGiftContent refills them from the first
 * PageMaxCount entries of MypageData.giftData and hides the unused ones. A page change calls
 * GiftConnect for nowPage and refills the rows when it finishes. isReceive and isChangingPage act
 * as gates that block buttons while a receive or page load runs, and gift rows also set and clear
 * isReceive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GiftUIController : MonoBehaviour {
    public Text emptyText;
    public Scrollbar scrollBarSlider;
    public Button rightButton;
    public Animator rightButtonAnim;
    public Button leftButton;
    public Animator leftButtonAnim;
    public Text pageText;
    public Button allGetButton;
    public Button closeButton;
    public GameObject content;
	public Animator anim;

	/// <summary>
	/// Set while a single-gift or receive-all request is in progress, either by this class or by a
	/// GiftBaseUIController row. The close, receive-all and row buttons check it.
	/// </summary>
	public bool isReceive;
	private IDisposable rightButtonDisposable;
	private IDisposable leftButtonDisposable;

	public float waitAnimTime = 0.3f;
    /// <summary>
    /// The current page, starting at 1. It is sent with receive and page requests and clamped to
    /// the page count in PageTextUpdate.
    /// </summary>
    public int nowPage = 1;
    /// <summary>
    /// ギフトのオブジェクトリスト
    /// </summary>
    private List<GameObject> giftObjList = new List<GameObject>();

    /// <summary>
    /// ページあたりの表示数
    /// </summary>
    private int PageMaxCount = 10;
    /// <summary>
    /// ページの切り替え処理途中かどうか
    /// 途中ならボタンが動かないように
    /// </summary>
    private bool isChangingPage;

	void Start() {
		emptyText.gameObject.SetActive(false);
    }

    public void SetData() {
        // With no gifts, the scrollbar and page buttons are hidden and no row pool is built.
        if (SingletonMonoBehaviour<MypageData>.Instance.GiftNum == 0) {
			this.emptyText.gameObject.SetActive(true);
			this.scrollBarSlider.gameObject.SetActive(false);
			rightButton.gameObject.SetActive(false);
			leftButton.gameObject.SetActive(false);
		} else {
			this.scrollBarSlider.gameObject.SetActive(true);
			ChangeRightPageButton();
			ChangeLeftPageButton();
			StartCoroutine(MakeGiftContent());
			AllReceiveButtonEvent();
		}

		PageTextUpdate();
		UpdateAllGetButton();
		// First followed by Repeat resubscribes after each accepted click, so every click that
		// passes the filter closes the popup, but none do while receiving or changing page.
		closeButton.OnClickAsObservable()
			.Where(_ => !isReceive && !isChangingPage && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				ClosePopup();
			});

		Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup);
	}
	
    /// <summary>
    /// ギフト内容を生成
    /// 1ページ分のオブジェクトを生成して、ページ切り替え時は内容を入れ替えて表示する
    /// </summary>
    private IEnumerator MakeGiftContent() {
        // Destroys any earlier rows before the pool is rebuilt. The one-frame yield lets those
        // destroys finish before the new rows are added.
        for (int i = 0; i < giftObjList.Count; i++) {
            Destroy(giftObjList[i]);
            giftObjList[i] = null;
        }
        giftObjList.Clear();
        yield return 0;

        for (int i = 0; i < PageMaxCount; i++) {
            //ギフトを1ページ分生成
            GameObject obj = Instantiate(MypageObject.Instance.GiftBasePopup) as GameObject;
            obj.name = i.ToString();
            obj.transform.SetParent(content.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
			obj.transform.localPosition = Vector3.zero;
            giftObjList.Add(obj);
        }

        List<GiftData> giftList = SingletonMonoBehaviour<MypageData>.Instance.giftData;
        int count = 0;
        // Fills slots in order from giftData. With 4 gifts, slots 0 to 3 get data and slots 4 to 9
        // are hidden below.
        for (int i = 0; i < PageMaxCount; i++) {
            if (giftList.Count <= i) {
                break;
            }
                
            GiftBaseUIController ctrlGiftBase = giftObjList[count].GetComponent<GiftBaseUIController>();
            ctrlGiftBase.data = giftList[i];
            ctrlGiftBase.ctrlGiftUI = this;
            ctrlGiftBase.SetData(giftList[i]);
            count++;
        }
        for (int i = count; i < PageMaxCount; i++) {
            giftObjList[i].SetActive(false);
        }

		// Registers the back-button close again once the pool exists.
		Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup);
	}

	/// <summary>
	/// Needs the full pool from MakeGiftContent. Every slot is reactivated, refilled from giftData
	/// as in MakeGiftContent, and the trailing slots are hidden again.
	/// </summary>
	public void UpdateGiftContent() {
		List<GiftData> giftList = SingletonMonoBehaviour<MypageData>.Instance.giftData;
		for(int i=0; i<PageMaxCount; i++) {
			giftObjList[i].SetActive(true);
		}

		int count = 0;
		for(int i=0; i<PageMaxCount; i++) {
			if(giftList.Count <= i) {
				break;
			}

			GiftBaseUIController ctrlGiftBase = giftObjList[count].GetComponent<GiftBaseUIController>();
			ctrlGiftBase.data = giftList[i];
			ctrlGiftBase.ctrlGiftUI = this;
			ctrlGiftBase.SetData(giftList[i]);
			count ++;
		}
		for(int i=count; i<PageMaxCount; i++) {
			giftObjList[i].SetActive(false);
		}

		if(SingletonMonoBehaviour<MypageData>.Instance.GiftNum == 0) {
			emptyText.gameObject.SetActive(true);
		}
	}

	public void UpdateAllGetButton() {
		int giftNum = SingletonMonoBehaviour<MypageData>.Instance.GiftNum;

		if(giftNum == 0) {
			allGetButton.interactable = false;
		}else {
			allGetButton.interactable = true;
		}
	}

    /// <summary>
    /// 全て受け取るボタン
    /// 表示中のページ内容に対応したpresentIdを作成してconnectに投げる
    /// </summary>
    private void AllReceiveButtonEvent() {
        // The connect controller is looked up once here and captured by the click handler for
        // every later click.
        MypageConnectController ctrlConnect = MypageObject.Instance.gameObject.GetComponent<MypageConnectController>();

        //そんなに高速でボタン押したりするやついないど、一応
        allGetButton.OnClickAsObservable()
			.Where(_ => !isReceive && Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				//受け取り中フラグを立てて、他を触れないようにブロック（一応）
				isReceive = true;

				//presentIdをポストして投げ返す
				Dictionary<string,string> idDic = new Dictionary<string, string>();
				// At most PageMaxCount gifts are sent, keyed pids[0], pids[1] and so on, plus the
				// current page. With 3 gifts the keys are pids[0] to pids[2] and page.
				List<GiftData> allGiftList = SingletonMonoBehaviour<MypageData>.Instance.giftData;
				//全部なくなってたら処理しない
				if (allGiftList.Count == 0) {
					isReceive = false;
					return;
				}

				for(int i = 0; i < PageMaxCount; i++) {
					if(allGiftList.Count <= i) {
						break;
					}
					idDic.Add ("pids[" + i.ToString () + "]", allGiftList[i].presentId.ToString());
				}
				idDic.Add("page", nowPage.ToString());

				StartCoroutine(ctrlConnect.AllGiftReceiveConnect(idDic, (success, isGet, recieveText) => {
					if (success) {
						//トータルの最大ページ数
						if (nowPage >= (SingletonMonoBehaviour<MypageData>.Instance.GiftNum - 1) / PageMaxCount + 1) {
							nowPage = (SingletonMonoBehaviour<MypageData>.Instance.GiftNum - 1) / PageMaxCount + 1;
						}
						// On success isReceive stays set until the result popup closes; on failure
						// the list refreshes and the flag clears at once.
						MakeGetGiftPopup(isGet, recieveText,()=>{
							UpdateGiftContent();
							PageTextUpdate();
							UpdateAllGetButton();
							isReceive = false;
						});
					} else {
						UpdateGiftContent();
						PageTextUpdate();
						UpdateAllGetButton();
						isReceive = false;
					}
				}));
            });
    }

	private void MakeGetGiftPopup(bool isGet, List<string> receiveText, Action endAction) {
		GameObject popupObj = Instantiate(MypageObject.Instance.ReceivePopup) as GameObject;
		popupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popupObj, Vector3.one);
		popupObj.transform.localPosition = Vector3.zero;
		GiftGetUIController ctrlGet = popupObj.GetComponent<GiftGetUIController>();
		ctrlGet.MakeGetGiftPopup(isGet, receiveText, endAction);
	}
    
    /// <summary>
    /// ページをめくるボタン
    /// </summary>
    private void ChangeRightPageButton() {
        int giftNum = SingletonMonoBehaviour<MypageData>.Instance.GiftNum;
        // Integer division gives the gift count divided by 10, rounded up, with a minimum of 1.
        // For example, 25 gifts give 24/10+1 = 3, and 0 gifts give -1/10+1 = 1 because C#
        // truncates toward zero.
        int pageCount = (giftNum - 1) / PageMaxCount + 1;

		if(rightButtonDisposable != null) {
			rightButtonDisposable.Dispose();
		}
		// pageCount is captured when this subscription is made, so the right button keeps the
		// count from the last SetData call.
		rightButtonDisposable = rightButton.OnClickAsObservable()
			.Where(_ => !isChangingPage && nowPage < pageCount && Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				nowPage++;
				if (nowPage > pageCount) {
					nowPage = pageCount;
				}
				StartCoroutine(ChangePageCoroutine());
			});
    }
    private void ChangeLeftPageButton() {
		if(leftButtonDisposable != null) {
			leftButtonDisposable.Dispose();
		}
		// The left button moves back only while above page 1. Both page handlers start the same
		// load coroutine.
		leftButtonDisposable = leftButton.OnClickAsObservable()
			.Where (_ => !isChangingPage && nowPage > 1 && Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				nowPage--;
				if (nowPage < 1) {
					nowPage = 1;
				}
				StartCoroutine(ChangePageCoroutine());
			});
    }
    
	private IEnumerator ChangePageCoroutine() {
		// isChangingPage stays set from before the request until the rows are refilled, so the
		// page buttons and close ignore clicks meanwhile. The loading window covers the same span.
		isChangingPage = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);

		bool isEnd = false;
		MypageConnectController ctrlConnect = MypageObject.Instance.gameObject.GetComponent<MypageConnectController>();
		StartCoroutine(ctrlConnect.GiftConnect(nowPage, () => {
            isEnd = true;
        }));

		// Polls once per frame until GiftConnect's callback sets isEnd.
		while (!isEnd) {
			yield return 0;
		}

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        //スライダーを戻す
        EndChangePage();
		isChangingPage = false;
    }

    /// <summary>
	/// 終了後処理
	/// </summary>
	private void EndChangePage() {
		// Resets the scrollbar value to 1 before the rows are refilled for the new page.
		this.scrollBarSlider.value = 1f;
		UpdateGiftContent();
        PageTextUpdate();
    }
    /// <summary>
    /// テキストとボタンの更新
    /// </summary>
    public void PageTextUpdate() {
        // Returns early when no page text is assigned, which also skips the clamp and the
        // button-state update.
        if (pageText == null) {
            return;
        }

        int giftNum = SingletonMonoBehaviour<MypageData>.Instance.GiftNum;
        int pageCount = (giftNum - 1) / PageMaxCount + 1;
        //切った時かプレゼント受け取った時にズレがあった時のために調整
        if (nowPage > pageCount) {
            // After clamping, the recursive call sees nowPage equal to pageCount and does not
            // recurse again. For example, GiftNum falling from 11 to 10 while on page 2 gives
            // pageCount 1, so nowPage drops to 1.
            nowPage = pageCount;
            UpdateGiftContent();
            PageTextUpdate();
			UpdateAllGetButton();
        }
		// The page buttons are made active here even when SetData hid them for an empty list.
		rightButton.gameObject.SetActive(true);
		leftButton.gameObject.SetActive(true);
        pageText.text = (nowPage).ToString() + "/" + pageCount.ToString();
        //ボタンの状態を更新
        CheckPageButton();
    }
    /// <summary>
    /// ページボタンの状態を更新
    /// </summary>
    private void CheckPageButton() {
        int giftNum = SingletonMonoBehaviour<MypageData>.Instance.GiftNum;
        int pageCount = (giftNum - 1) / PageMaxCount + 1;

        // With a single page, which includes zero gifts, both arrows are disabled. Otherwise only
        // an arrow that would leave the page range is disabled.
        if (pageCount != 1) {
            if (nowPage == 1) {
				rightButton.interactable = true;
				leftButton.interactable = false;

				//2回実行（ボタンの有効化変更）
				leftButton.gameObject.SetActive(false);
				leftButton.gameObject.SetActive(true);
			}else if(nowPage == pageCount) {
				rightButton.interactable = false;
				leftButton.interactable = true;

				//2回実行（ボタンの有効化変更）
				rightButton.gameObject.SetActive(false);
				rightButton.gameObject.SetActive(true);
			}else {
				rightButton.interactable = true;
				leftButton.interactable = true;
            }
        } else {
			//次のページも前のページも存在しない場合
			rightButton.interactable = false;
			leftButton.interactable = false;
		}
    }

	/// <summary>
	/// ポップアップを閉じる
	/// </summary>
	private void ClosePopup() {
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim (anim, delegate {
			// Unity's overloaded null check skips Destroy if this object was already destroyed
			// before the animation callback runs.
			if (this != null && gameObject != null) {
				Destroy(gameObject);
			}
		});
	}
}
