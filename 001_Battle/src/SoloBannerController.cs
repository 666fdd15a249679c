/*
 * Runs the solo-event banner strip: it builds the banners, their page icons and the left/right
 * arrow buttons, then slides the strip on a timer. Init must be called first; Start's loop waits
 * for it before auto-sliding. Each banner gets a SoloBannerSwipe that calls back into
 * SlideSmallBanner, as do the arrow buttons and the timer. All of them share the isSlide flag, the
 * bannerNum index and the slideFrame countdown. Banners are laid out at multiples of
 * smallBannerSizeX and wrapped around during slides so the strip loops endlessly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solo;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SoloBannerController : MonoBehaviour
{
	/// <summary>
	/// Chooses which asset path GetBannerPath builds: the thumbnail or the logo.
	/// </summary>
	enum LoadType
	{
		Mini,
		Logo,
	}

	[SerializeField]
	private GameObject SmallBannerList = null;
	[SerializeField]
	private GameObject PageObj = null;
	[SerializeField]
	private GameObject PickImageLeft = null;
	[SerializeField]
	private GameObject PickImageRight = null;

	[SerializeField]
	private GameObject windowBase;

	public float bannerSlideTime = 0.5f;

	/// <summary>
	/// Countdown in fixed-update steps before the next automatic slide. Every finished slide resets
	/// it, so a manual swipe or arrow click also postpones the next auto slide.
	/// </summary>
	private int slideFrame = 90;

	/// <summary>
	/// Horizontal spacing between banners, and also how far one slide moves the strip.
	/// </summary>
	private float smallBannerSizeX = 280f;

	private bool isInitEnd = false;
	/// <summary>
	/// True while a slide runs. It drops overlapping slide requests and blocks banner clicks
	/// through the filter in SmallBannerButton.
	/// </summary>
	private bool isSlide = false;

	List<GameObject> smallObjList = new List<GameObject>();
	List<Image> pageIconList = new List<Image>();

	/// <summary>
	/// Index in smallObjList of the centered banner. ChangePageIcon maps it to a page modulo
	/// MaxBannerCount.
	/// </summary>
	int bannerNum = 0;

	IDisposable largeButtonDis;

	/// <summary>
	/// Auto-slide loop. It does nothing when there are no banners and waits while the event
	/// production flag is set.
	/// </summary>
	IEnumerator Start()
	{
		while (!isInitEnd)
		{
			yield return 0;
		}

		if (Singleton<SoloData>.Instance.MaxBannerCount == 0)
			yield break;

		while (Singleton<SoloData>.Instance.isSoloEventProduct)
		{
			yield return 0;
		}

		while (true)
		{
			yield return new WaitForFixedUpdate();

			slideFrame--;

			if (slideFrame <= 0 && !isSlide)
			{
				// While a slide runs, isSlide keeps the next countdown from starting another one.
				StartCoroutine(SlideSmallBanner(() => { slideFrame = 90; }));
			}
		}
	}

	public void Init()
	{
		// Gives the window-level swipe handler the same controller that the per-banner handlers
		// get.
		windowBase.GetComponent<SoloBannerSwipe>().ctrlBanner = this;

		InitBanner();

		isInitEnd = true;
	}

	public void NotActive(bool active)
	{
		if (PickImageLeft != null)
		{
			PickImageLeft.SetActive(active);
		}

		if (PickImageRight != null)
		{
			PickImageRight.SetActive(active);
		}
	}

	/// <summary>
	/// バナー作成
	/// </summary>
	void InitBanner()
	{
		MakeSmallBanner(SmallBannerList);

		MakePageIcon(PageObj);

		InitPickImg();

		// During event production only the first banner stays visible. The arrows, page icons and
		// banners from index 1 onward are hidden.
		if (Singleton<SoloData>.Instance.isSoloEventProduct)
		{
			NotActive(false);
			ActivePageIcon(false);
			ActiveBanner(false);
		}
	}

	/// <summary>
	/// 左右ピックアップ ボタン初期化
	/// </summary>
	void InitPickImg()
	{
		// With zero or one banner nothing can slide, so the arrows are hidden and no click
		// handlers are attached.
		if (smallObjList.Count < 2)
		{
			if (PickImageLeft != null)
			{
				PickImageLeft.SetActive(false);
			}

			if (PickImageRight != null)
			{
				PickImageRight.SetActive(false);
			}

			return;
		}

		var leftButton = PickImageLeft.GetComponent<Button>();
		var rightButton = PickImageRight.GetComponent<Button>();

		// The left arrow passes isRight = true, which moves the banners right and brings the
		// previous one to the center. The right arrow advances to the next banner.
		leftButton.OnClickAsObservable().Subscribe(_ =>
		{
			StartCoroutine(SlideSmallBanner(() => { }, true));
		}).AddTo(this);
		rightButton.OnClickAsObservable().Subscribe(_ =>
		{
			StartCoroutine(SlideSmallBanner(() => { }));
		}).AddTo(this);
	}

	public void DisableBanner()
	{
		// Hides the parent of the banner list container, which removes the whole strip.
		SmallBannerList.transform.parent.gameObject.SetActive(false);
	}

	// small banner make
	void MakeSmallBanner(GameObject parent)
	{
		// Each event is built twice so the strip can wrap. With 3 events, 6 banners show events
		// 0,1,2,0,1,2 in priority order. A single event gives one banner and no looping.
		var bannerCnt = Singleton<SoloData>.Instance.MaxBannerCount * 2;

		if (Singleton<SoloData>.Instance.MaxBannerCount == 1)
		{
			bannerCnt = 1;
		}

		var eventList = Singleton<SoloData>.Instance.SoloEventData.OrderBy((x) => x.Value.priority).ToList();
		for (int i = 0; i < bannerCnt; i++)
		{
			var data = eventList[i % Singleton<SoloData>.Instance.MaxBannerCount];

			var banner = GameObject.Instantiate(Singleton<SoloObject>.Instance.SoloEventBannerBasePre);
			banner.transform.SetParent(parent.transform);
			// Each banner after the first is moved to sibling index 0, so the first banner ends up
			// last in sibling order and draws on top.
			if (smallObjList.Count != 0)
			{
				banner.transform.SetSiblingIndex(0);
			}
			banner.transform.localPosition = Vector3.zero;
			banner.transform.localEulerAngles = Vector3.zero;
			banner.transform.localScale = Vector3.one;

			var rect = banner.GetComponentInParent<RectTransform>();
			var vec = rect.localPosition;
			// smallObjList.Count equals i here, so banner i sits at i*280, except the last banner,
			// which is parked at -280 as the left neighbour. With 6 banners the positions are 0,
			// 280, 560, 840, 1120 and -280.
			vec.x = bannerCnt == 1 ? 0f : (i == bannerCnt - 1 ? -smallBannerSizeX : smallBannerSizeX * smallObjList.Count);
			rect.anchoredPosition = vec;

			var childs = banner.GetComponentsInChildren<Transform>(true);
			foreach (var _ in childs)
			{
				if (_.name == "SoloEventBannerBase")
				{
					// キービジュアル（サムネイル）をロードする
					{
						var path = GetBannerPath(data.Value, LoadType.Mini);
						var ctrl = _.gameObject.AddComponent<UIAssetLoadController>();
						StartCoroutine(BannerLoadCoroutine(path, ctrl));
					}

					// バナーボタンの初期化
					SmallBannerButton(_.GetComponent<Button>(), data.Value);
				}
				else if (_.name == "SoloEventBannerLogo")
				{
					// イベントロゴをロードする
					{
						var path = GetBannerPath(data.Value, LoadType.Logo);
						var ctrl = _.gameObject.AddComponent<UIAssetLoadController>();
						StartCoroutine(BannerLoadCoroutine(path, ctrl));
					}
				}
				else if (_.name == "UnreleaseObject")
				{
					// 公開日前の対応
					if (!Singleton<GameDataManager>.Instance.userData.isReleaseSoloEventProduction || Singleton<SoloData>.Instance.isSoloEventProduct)
					{
						if (i == 0)
						{
							_.gameObject.SetActive(true);
							Singleton<SoloData>.Instance.BannerAnimator.Add(_.GetComponent<Animator>());
						}
					}
				}
				else if (_.name == "Label")
				{
					_.GetComponent<Text>().text = Singleton<Config>.Instance.serverConfig.soloEventOpenTiming;
				}
			}

			var swipe = banner.AddComponent<SoloBannerSwipe>();
			swipe.ctrlBanner = this;

			smallObjList.Add(banner);
		}
	}

	/// <summary>
	/// バナーのロード
	/// </summary>
	IEnumerator BannerLoadCoroutine(string path, UIAssetLoadController ctrl)
	{
		var img = ctrl.GetComponent<Image>();
		// The image stays transparent until its texture arrives, so a failed load leaves it
		// invisible.
		img.color = new Color(1, 1, 1, 0);

		ctrl.MakeAssetLoadingObjDontDestroyAtNotActive(
			LoadingController.LOAD_UI_SIZE.L64x64,
			ctrl.transform);

		using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
		{
			while (!response.IsDone)
			{
				yield return null;
			}

			if (response.Error == null)
			{
				// The image can be destroyed while the load is pending; in that case the coroutine
				// stops here.
				if (img == null)
				{
					yield break;
				}

				var tex = response.AssetBundle as Texture2D;
				var rect = new Rect(0, 0, tex.width, tex.height);
				var sp = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f), 1.0f);

				// Copying the material means the _MainTex change affects only this image, not
				// others that share the material.
				img.material = new Material(img.material);
				img.sprite = sp;

				if (img.material != null)
				{
					img.material.SetTexture("_MainTex", sp.texture);
				}

				img.color = new Color(1, 1, 1, 1);
			}
		}

		ctrl.DestroyAssetLoadParentObj();
	}

	// ロード先を返す
	string GetBannerPath(CollectEventData data, LoadType type)
	{
		string path = string.Empty;
		if (type == LoadType.Mini)
		{
			// The Mini and Logo paths differ only in their suffix.
			path = "/Image/Banner/be" + data.event_id.Complete(4) + "_mini_tex";
		}
		else if (type == LoadType.Logo)
		{
			path = "/Image/Banner/be" + data.event_id.Complete(4) + "_logo2_tex";
		}

		return path;
	}

	void SmallBannerButton(Button button, CollectEventData data)
	{
		if (!Singleton<GameDataManager>.Instance.userData.isReleaseSoloEvent)
			return;

		// Where drops clicks during a slide or when the UI refuses input. First().Repeat() handles
		// a single click, then subscribes again.
		button.OnClickAsObservable()
			.Where(_ => !isSlide && Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.First()
			.Repeat()
			.Subscribe(_ =>
			{
				// An event that has ended shows the end popup instead of starting the scenario.
				if(!EventTimeManager.CheckEventTime(data.event_id, GameDataManager.EventType.SoloEvent))
				{
					Singleton<SoloInstance>.Instance.MakeEventEndPopup(null);
				}
				else
				{
					Singleton<SoloQuickScenarioController>.Instance.SetEventScenario(data.event_id);
				}
			});
	}

	public IEnumerator SlideSmallBanner(System.Action endAction, bool isRight = false)
	{
		// A request made during a slide is dropped, not queued.
		if (isSlide || smallObjList.Count <= 1)
			yield break;

		isSlide = true;

		var frame = 20;

		// 280 / 20 gives 14 units per fixed step; a positive value moves banners to the right.
		var dlt = smallBannerSizeX * (isRight ? 1f : -1f) / frame;

		bannerNum += isRight ? -1 : 1;
		// C# % keeps the sign, so stepping right from 0 gives -1, which is reset to the last
		// index. With 6 banners, 0 becomes 5.
		bannerNum %= smallObjList.Count;
		if (bannerNum < 0)
		{
			bannerNum = smallObjList.Count - 1;
		}
		ChangePageIcon();

		// 右に流す場合はサイズ変更（ループ用）
		if (isRight)
		{
			// The banner just left of the new center is taken from the far right and placed at
			// -560, so the slide brings it to -280. With 6 banners and bannerNum 5, banner 4 moves
			// from 1120 to -560.
			var idx = (smallObjList.Count + bannerNum - 1) % smallObjList.Count;
			var rectTrans = smallObjList[idx].GetComponentInParent<RectTransform>();
			var vec = rectTrans.localPosition;
			vec.x = -smallBannerSizeX * 2;
			rectTrans.localPosition = vec;
		}

		for (int j = 0; j < frame; j++)
		{
			yield return new WaitForFixedUpdate();

			for (int i = 0; i < smallObjList.Count; i++)
			{
				if (smallObjList[i] == null)
					continue;

				var rectTrans = smallObjList[i].GetComponentInParent<RectTransform>();
				var vec = rectTrans.localPosition;
				vec.x += dlt;
				// A banner moving left that reaches -560 jumps to the right end, (Count-2)*280,
				// which is 1120 for 6 banners. A banner moving right that reaches Count*280 is
				// sent to -560.
				if (!isRight && vec.x <= -smallBannerSizeX * 2)
				{
					vec.x = (smallObjList.Count - 2) * smallBannerSizeX;
				}
				else if (isRight && vec.x >= smallObjList.Count * smallBannerSizeX)
				{
					vec.x = -smallBannerSizeX * 2;
				}
				rectTrans.anchoredPosition = vec;
			}
		}

		// After the slide, the banner nearest x = 0 is treated as centered. Destroyed entries are
		// removed here, and i steps back so the next entry is not skipped.
		int centerIndex = 0;

		float farX = float.MaxValue;
		for (int i = 0; i < smallObjList.Count; i++)
		{
			if (smallObjList[i] == null)
			{
				smallObjList.RemoveAt(i);
				i--;
				continue;
			}
			if (farX > Mathf.Abs(smallObjList[i].transform.localPosition.x))
			{
				farX = Mathf.Abs(smallObjList[i].transform.localPosition.x);
				centerIndex = i;
			}
		}

		if (smallObjList.Count > centerIndex)
		{
			if (smallObjList[centerIndex] != null)
			{
				// The last sibling draws above the others, so the centered banner is on top.
				smallObjList[centerIndex].transform.SetSiblingIndex(smallObjList.Count - 1);
			}
		}
		endAction();

		slideFrame = 90;

		isSlide = false;
	}

	// page icon
	void MakePageIcon(GameObject parent)
	{
		// A single banner gets no page icons.
		if (Singleton<SoloData>.Instance.MaxBannerCount == 1)
			return;

		var iconCnt = Singleton<SoloData>.Instance.MaxBannerCount;
		for (int i = 0; i < iconCnt; i++)
		{
			var icon = GameObject.Instantiate(Singleton<SoloObject>.Instance.PageIconPre);
			icon.transform.SetParent(parent.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(icon, Vector3.one);
			icon.transform.localPosition = Vector3.zero;

			pageIconList.Add(icon.GetComponent<Image>());
		}

		ChangePageIcon();
	}

	// ページアイコン切り替え
	private void ChangePageIcon()
	{
		// Icons are left untouched while a scene change is in progress.
		if (Singleton<GameSceneManager>.Instance.isChanging)
		{
			return;
		}

		for (int i = 0; i < pageIconList.Count; i++)
		{
			if (pageIconList[i] != null)
			{
				pageIconList[i].sprite = Singleton<SoloObject>.Instance.PageSprite[0];
			}
		}

		if (Singleton<SoloData>.Instance.MaxBannerCount <= 0)
		{
			return;
		}

		// Because banners are duplicated, bannerNum 4 with 3 events selects page 1.
		var pageIndex = bannerNum % Singleton<SoloData>.Instance.MaxBannerCount;
		if (pageIconList.Count > pageIndex)
		{
			pageIconList[pageIndex].sprite = Singleton<SoloObject>.Instance.PageSprite[1];
		}
	}

	/// <summary>
	/// ページアイコンのActive状態を変更する
	/// </summary>
	public void ActivePageIcon(bool isActive)
	{
		if (Singleton<SoloData>.Instance.MaxBannerCount <= 0)
		{
			return;
		}

		for (int i = 0; i < pageIconList.Count; i++)
		{
			pageIconList[i].gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// バナーのアクティブ状態を変更する
	/// </summary>
	public void ActiveBanner(bool isActive)
	{
		// Starting at 1 leaves the first banner untouched, matching InitBanner's event-production
		// case.
		for (int i = 1; i < smallObjList.Count; i++)
		{
			smallObjList[i].SetActive(isActive);
		}
	}
}
