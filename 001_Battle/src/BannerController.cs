/*
 * Builds a vertical, snap-scrolling list of gacha banners for the scout or weapon category and
 * keeps the focused banner, the arrow buttons and the draw order in step with it. Init and
 * ProductionEnd both destroy the current banners and rebuild them through MakeList. MakeList
 * instantiates one banner per listed gacha, gives each its data via CtrlBannerBases, and sizes the
 * VerticalScrollSnap to the banner count. The focused gacha id is kept in
 * GachaDataBase.Instance.focusGachaId, which the snap's ChangeEvent and the Next, Prev and Select
 * methods all read or write, each finding the banner's index in bannerObjList by that id. Update
 * reorders siblings every frame so that the banner with the smallest scaller distance draws on
 * top.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class BannerController : MonoBehaviourCustom {

	[SerializeField] private GameObject content = null;
	[SerializeField] private GameObject bannerPre = null;
	[SerializeField] private Button leftArrawObj = null;
	[SerializeField] private Button rightArrawObj = null;
	[SerializeField] public GameObject centerObj = null; 
	[SerializeField] private VerticalScrollSnap verticalSnap = null;

	/// <summary>
	/// Banner objects keyed by gacha id; its count becomes the snap's screen count.
	/// </summary>
	public Dictionary<int, GameObject> bannerObjDic = new Dictionary<int, GameObject> ();
	/// <summary>
	/// Holds the same banner objects as bannerObjDic and is handed to every banner's Init.
	/// </summary>
	private Dictionary<int, GameObject> bannerPosObjDic = new Dictionary<int, GameObject> ();
	/// <summary>
	/// Banner components keyed by gacha id, only for ids found in the current category list; its
	/// values are copied into bannerObjList.
	/// </summary>
	private Dictionary<int, GachaBannerBase> BannerConDic = new Dictionary<int, GachaBannerBase> ();
	private GachaAreaController ctrlGachaArea;

	public Transform nowSwipeTrans = null;
	private int id = 0;
	private GachaCategory currentCategory = GachaCategory.Scout;
	/// <summary>
	/// The index lookups below treat positions in this list as the snap's screen indexes.
	/// </summary>
	private List<GachaBannerBase> bannerObjList = null;

	public void Init (GachaDataModel _data) {
		// Clearing first matters because MakeBanner and MakeBannerSetPos use Dictionary.Add, which
		// throws on an id that is already present.
		DestroyBanner ();

		// With no data, the list is left empty rather than null so that later FindIndex calls
		// still work, and both arrows are hidden; the snap is not set up.
		if (_data == null) {
			bannerObjList = new List<GachaBannerBase> ();
			leftArrawObj.gameObject.SetActive (false);
			rightArrawObj.gameObject.SetActive (false);
			return;
		}

		// The component lookup is cached, so it only runs on the first call.
		ctrlGachaArea = ctrlGachaArea ?? base.gameObject.GetComponent<GachaAreaController> ();
		content.transform.localPosition = Vector3.zero;
		// The category is stored here so that ProductionEnd can rebuild the same list later.
		currentCategory = _data.weaponGachaFlg ? GachaCategory.Weapon : GachaCategory.Scout;

		MakeList (currentCategory);

		bannerObjList = new List<GachaBannerBase> (BannerConDic.Values);
		if (id != _data.id) 
		{
			id = _data.id;
		}
		// The focus id must be set before SetArrow, which reads it to work out which arrows can be
		// pressed.
		GachaDataBase.Instance.focusGachaId = id;

		verticalSnap.Init ();

		// If the id was filtered out by CheckStepEndFlg, setImmediateBanner finds no index and
		// does not scroll.
		setImmediateBanner (id);
		SetArrow ();

		// Out-of-range indexes and the banner that is already focused are ignored; otherwise the
		// shared focus id moves to the banner now at the snap.
		verticalSnap.ChangeEvent = (index) => {
			if (index < 0 || index >= bannerObjList.Count) {
				return;
			}
			if (bannerObjList[index].data.id == GachaDataBase.Instance.focusGachaId) {
				return;
			}
			GachaDataBase.Instance.focusGachaId = bannerObjList[index].data.id;
			bannerObjList[index].SetGachaFocus();
		};
	}

	/// <summary>
	/// Destroys every banner and clears both dictionaries; the null checks skip objects that Unity
	/// has already destroyed.
	/// </summary>
	private void DestroyBanner(){
		foreach (int key in bannerObjDic.Keys) {
			if(bannerObjDic[key] != null){
				Destroy (bannerObjDic [key]);
			}
		}
		bannerObjDic.Clear ();

		foreach (int key in bannerPosObjDic.Keys) {
			if(bannerPosObjDic[key] != null){
				Destroy (bannerPosObjDic [key]);
			}
		}
		bannerPosObjDic.Clear ();
	}

	/// <summary>
	/// 演出終了
	/// </summary>
	public void ProductionEnd () {
		// Rebuilds with the last category, but unlike Init it leaves the focus id, snap position
		// and arrows as they were.
		DestroyBanner ();

		ctrlGachaArea = ctrlGachaArea ?? base.gameObject.GetComponent<GachaAreaController> ();
		content.transform.localPosition = Vector3.zero;

		MakeList (currentCategory);
		bannerObjList = new List<GachaBannerBase> (BannerConDic.Values);
	}

	// ステップアップガチャの挑戦可能かのチェック
	private bool CheckStepEndFlg (GachaDataModel data) {
		// ステップアップガチャ限定チェック
		if (data.endFlg == 2) {// endFlgが2はステップアップガチャ
			// Only entries with endFlg 2 are checked, and a draw type of -1 drops the banner.
			int drawType = data.GetStepupDrawType ();
			if (drawType == -1) {
				return false;
			}
			
			UserGachaData userGachaStep = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData (data.id, drawType);
			// A missing user record counts as zero challenges; a challengeCount of 3 or more, for
			// example 3, returns false and the banner is skipped.
			int challenge = userGachaStep == null ? 0 : userGachaStep.challengeCount;
			// 挑戦可能できる3回挑戦しているかの確認
			if (challenge >= 3) {
				return false;
			}
		}
		return true;
	}

	private void MakeList (GachaCategory category) {
		// An empty list creates no banners, and the snap then gets zero screens.
		List<GachaDataModel> datas = category == GachaCategory.Scout ? GachaDataBase.Instance.scoutGachaList : GachaDataBase.Instance.weaponGachaList;
		// A single entry skips CheckStepEndFlg and keeps the prefab's position unchanged.
		if (datas.Count == 1) {
			for (int i = 0; i < datas.Count; i++) {
				MakeBanner (datas [i].id, datas [i]);
			}
		} else if (datas.Count > 1) {
			// idx counts only banners that were kept, so positions stay contiguous: with four
			// gachas and the second filtered out, the kept ones get y offsets of 0, -80 and -160.
			int idx = 0;
			for (int i = 0; i < datas.Count; i++) {
				if(!CheckStepEndFlg(datas[i])){
					continue;
				}
				bool isFirstOrLast = false;
				if (datas.Count != 2) {
					if (idx == 0 || idx == datas.Count - 1) {
						isFirstOrLast = true;
					}
				}
				MakeBannerSetPos (idx, datas [i].id, datas [i], isFirstOrLast);
				idx ++;
			}
		}
		CtrlBannerBases (category);

		if (verticalSnap != null) {
			verticalSnap.Screens = bannerObjDic.Count;
			verticalSnap.enabled = true;
			verticalSnap.Initialize ();
		}
	}

	private void MakeBanner (int key, GachaDataModel data) {
		GameObject banner = (GameObject)Instantiate (bannerPre);
		banner.transform.SetParent (content.transform);

		Vector3 _oldPos = bannerPre.transform.localPosition;
		banner.transform.localPosition = new Vector3 (_oldPos.x, _oldPos.y , _oldPos.z);
		banner.transform.localScale = Vector3.one;
		bannerPosObjDic.Add (key, banner);
		bannerObjDic.Add (key, banner);
		banner.SetActive (true);
	}

	private void MakeBannerSetPos (int index, int key, GachaDataModel data, bool isFirstOrLast) {
		GameObject banner = (GameObject)Instantiate (bannerPre);
		banner.transform.SetParent (content.transform);

		Vector3 _oldPos = bannerPre.transform.localPosition;
		// Each kept banner sits 80 units below the previous one.
		Vector3 _newPos = new Vector3 (_oldPos.x, _oldPos.y + -80 * index, _oldPos.z);
		banner.transform.localPosition = _newPos;
		banner.transform.localScale = Vector3.one;
		// Later banners go behind earlier ones until Update reorders the siblings.
		banner.transform.SetAsFirstSibling ();
		bannerPosObjDic.Add (key, banner);
		bannerObjDic.Add (key, banner);
		banner.SetActive (true);
	}

	/// <summary>
	/// バナービューの制御
	/// </summary>
	/// <param name="category">Category.</param>
	private void CtrlBannerBases (GachaCategory category) {
		// A banner whose id has no model in the list is neither initialised nor added, so it stays
		// out of bannerObjList.
		BannerConDic.Clear ();
		List<GachaDataModel> datas = category == GachaCategory.Scout ? GachaDataBase.Instance.scoutGachaList : GachaDataBase.Instance.weaponGachaList;
		foreach (int key in bannerObjDic.Keys) {
			GachaBannerBase ctrlBanner = bannerObjDic [key].GetComponent<GachaBannerBase> ();
			GachaDataModel dataModel = datas.Find (x => x.id == key);
			if (dataModel == null) {
				continue;
			}
			// Every banner receives the shared position dictionary and this controller.
			ctrlBanner.Init (ctrlGachaArea, dataModel, bannerPosObjDic, this);
			BannerConDic.Add (key, ctrlBanner);
		}
	}

	/// <summary>
	/// バナーの色を変えるかどうか
	/// </summary>
	/// <param name="id">ガチャID</param>
	public void SetGachaFocus(int id) {
		if (!BannerConDic.ContainsKey (id)) {
			return;
		}
		BannerConDic [id].SetGachaFocus ();
	}

	/// <summary>
	/// バナーの色を変更するかのチェック
	/// </summary>
	/// <param name="id">ガチャID</param>
	public void SetBannerColor(int id) {
		// The banner matching id turns white and all others gray, and each keeps its current alpha
		// so an ongoing fade is not reset.
		foreach(var banner in BannerConDic){
			Color alpha = banner.Value.bannerImg.color;
			Color nowEff = (id == banner.Key) ? Color.white : Color.gray;
			nowEff.a = alpha.a;
			banner.Value.bannerImg.color = nowEff;
		}
	}

	/// <summary>
	/// バナーの表示位置に応じて矢印オブジェクトのスプライトを変更（押せるかどうかの制御）
	/// </summary>
	public void SetArrow () {
		int currentId = GachaDataBase.Instance.focusGachaId;
		// For example, with three banners and the focus at index 2, right is disabled and left is
		// enabled; an id that is not found gives index -1, which disables left.
		int currentIndex = bannerObjList.FindIndex (x => x.data.id == currentId);
		rightArrawObj.interactable = ((currentIndex < bannerObjList.Count - 1) ? true : false);
		leftArrawObj.interactable = ((currentIndex > 0) ? true : false);
	}

	/// <summary>
	/// バナー入れ替え演出
	/// </summary>
	public void NextBanner () {
		int currentId = GachaDataBase.Instance.focusGachaId;

		// 現在表示しているバナーのIndex
		int currentIndex = bannerObjList.FindIndex (x => x.data.id == currentId);
		// 現在表示しているバナーが一番右下だったら適応しない
		if ((currentIndex + 1) >= bannerObjList.Count) {
			return;
		}
		// 移動アニメーション中か
		if (GachaDataBase.Instance.isCenterMoving) {
			return;
		}
		// The snap returns the index it moved to, and that banner takes the focus.
		currentIndex = verticalSnap.Next ();
		bannerObjList[currentIndex].SetGachaFocus();
	}

	public void PrevBanner () {
		int currentId = GachaDataBase.Instance.focusGachaId;
		// 現在表示しているバナーのIndex
		int currentIndex = bannerObjList.FindIndex (x => x.data.id == currentId);
		// 現在表示しているバナーが一番左上だったら適応しない
		if ((currentIndex - 1) < 0) {
			return;
		}
		// 移動アニメーション中か
		if (GachaDataBase.Instance.isCenterMoving) {
			return;
		}
		currentIndex = verticalSnap.Prev ();
		bannerObjList[currentIndex].SetGachaFocus();
	}

	public void SelectBanner (int gachaId) {
		int index = bannerObjList.FindIndex (x => x.data.id == gachaId);
		// 移動アニメーション中か
		if (GachaDataBase.Instance.isCenterMoving) {
			return;
		}
		// Jumps the snap to the chosen banner's index; this is ignored while the centre is moving.
		verticalSnap.Set (index);
		bannerObjList[index].SetGachaFocus();
	}

	private void setImmediateBanner(int gachaId) {
		int index = bannerObjList.FindIndex (x => x.data.id == gachaId);
		if (index < 0) {
			return;
		}
		// 移動アニメーション中か
		if (GachaDataBase.Instance.isCenterMoving) {
			return;
		}
		// Scrolls without animation, which Init uses to show the focused banner straight away.
		verticalSnap.ScrollImmediate (index);

		bannerObjList[index].SetGachaFocus();
	}

	private void setBannerSibling() {
		if (bannerObjList == null) {
			return;
		}
		if (bannerObjList.Count <= 0) {
			return;
		}

		// minIndex ends up at the banner with the smallest scaller distance.
		int  minIndex  = 999;
		float minValue = float.MaxValue;
		for (int i = 0; i < bannerObjList.Count; i++) {
			if (bannerObjList [i].scaller.distance < minValue) {
				minIndex = i;
				minValue = bannerObjList [i].scaller.distance;
			}
		}
		int endIndex = bannerObjList.Count;
		for (int i = 0; i < bannerObjList.Count; i++) {
			// A sibling index of Count minus the distance from minIndex puts the nearest banner
			// last, so it draws on top. For example, with five banners and the minimum at 2, the
			// indexes are 5 minus 2, 1, 0, 1 and 2, that is 3, 4, 5, 4 and 3.
			bannerObjList [i].transform.SetSiblingIndex (endIndex -  Mathf.Abs(i - minIndex));
		}
	}

	private void Update () {
		setBannerSibling ();
	}
}
