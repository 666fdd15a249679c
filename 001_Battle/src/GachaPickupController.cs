/*
 * Runs a rotating carousel of gacha pickup entries. Set stores the data, sets up buttons and
 * animators, and draws the first entry. It then waits until both images of the view are enabled,
 * starts the reveal animation and, with two or more entries, starts a ten-second auto-advance
 * loop. The arrows, swipes and the timer all move currentPickupIndex with wrap-around and run
 * scroll, which hides the view, redraws it through setView, waits for the images, shows it again
 * and restarts the timer. currentLoadPickup rejects new moves while scroll runs, and the movie
 * button opens a confirm popup whose positive action opens the shown entry's URL.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// サイン/装備ピックアップコントローラクラス
/// </summary>
public class GachaPickupController : MonoBehaviour {
	/// <summary>
	/// 動画ボタン
	/// </summary>
	public Button movieButton = null;
	/// <summary>
	/// サイン/装備ピックアップ画像(子2つ以上にしないで下さい)
	/// </summary>
	public GachaPickupView pickupView = null;
	/// <summary>
	/// スワイプ操作
	/// </summary>
	public GachaPickupSwipe pickupSwipe = null;
	/// <summary>
	/// ピックアップ演出アニメーター
	/// </summary>
	public Animator pickupChangeAnimator = null;
	/// <summary>
	/// ピックアップ画像アニメーター
	/// </summary>
	public Animator pickupImageAnimator = null;

	/// <summary>
	/// 現在表示しているピックアップのインデックス
	/// </summary>
	int currentPickupIndex = 0;
	/// <summary>
	/// 切り替え中フラグ
	/// </summary>
	bool currentLoadPickup = false;

	/// <summary>
	/// 左切り替えボタン
	/// </summary>
	public Button pickupLeft = null;
	/// <summary>
	/// 右切り替えボタン
	/// </summary>
	public Button pickupRight = null;

	/// <summary>
	/// 外部受け取りデータ
	/// </summary>
	protected Data data;
	/// <summary>
	/// ピックアップの描画データ
	/// </summary>
	protected GachaPickupView.Data currentPickup;

	#region Runtime

	/// <summary>
	/// サイン/装備ガチャピックアップ開始
	/// </summary>
	/// <returns>The init.</returns>
	public IEnumerator Set(Data data) {
		this.data = data;

		// This shows the movie button whenever the server flag is on, whatever the URL; the lines
		// below then narrow it for the first entry.
		SetActivePickup(true);

		//1枚目
		currentPickupIndex = 0;

		//0枚以下なら終了
		if (data.Pickups.Count <= 0) {
			// With no entries, the method ends before setView, which would read Pickups[0].
			if(pickupLeft != null)pickupLeft.gameObject.SetActive(false);
			if(pickupRight != null)pickupRight.gameObject.SetActive(false);
			pickupSwipe.enabled = false;
			movieButton.gameObject.SetActive(false);
			yield break;
		}

		// Cleared so Left and Right are accepted again after a new Set.
		currentLoadPickup = false;
		movieButton.gameObject.SetActive(data.Pickups[currentPickupIndex].movieUrl != string.Empty && Singleton<Config>.Instance.serverConfig.isGachaMovieActive);
		// The arrows only matter with two or more entries; with one, both wrap formulas land back
		// on index 0.
		if(pickupLeft != null)pickupLeft.gameObject.SetActive(data.Pickups.Count > 1);
		if(pickupRight != null)pickupRight.gameObject.SetActive(data.Pickups.Count > 1);

		//初期パラメータ設定
		pickupChangeAnimator.Play("GachaChangePickUp_Empty");
		// The animators are parked in their empty states with the flag false, so nothing is
		// revealed until the images are ready.
		pickupChangeAnimator.SetBool("ChangePickUpFlag", false);
		pickupImageAnimator.Play("GachaMainUIPick_Empty");
		pickupImageAnimator.SetBool("ChangePickUpFlag", false);
		setView(currentPickupIndex);
		// Polled every frame; if either image never becomes enabled, Set never gets past this
		// point.
		yield return new WaitWhile(()=> {
			return !pickupView.pickupImage.enabled || !pickupView.MainImage.enabled;
		});
		//全ての画像読み込み完了後に開始
		pickupChangeAnimator.Play("GachaChangePickUp_Empty");
		// Turning the flag on starts the reveal transition in both animators.
		pickupChangeAnimator.SetBool("ChangePickUpFlag", true);
		pickupImageAnimator.Play("GachaMainUIPick_Empty");
		pickupImageAnimator.SetBool("ChangePickUpFlag", true);

		//2件以上ならスワイプ有効
		pickupSwipe.enabled = data.Pickups.Count > 1;

		//2枚目以降は自動切り替え開始
		if (data.Pickups.Count > 1)
			StartCoroutine("change");

		yield break;
	}
	#endregion

	#region Private
	/// <summary>
	/// The handlers are registered once per component; each handler reads data and
	/// currentPickupIndex at the moment it fires.
	/// </summary>
	void Start() {
		setMovieButtonEvent();
		setPickupChangeButton();
		setSwipeEvent();
	}

	/// <summary>
	/// ピックアップビュー作成
	/// </summary>
	/// <param name="index">Index.</param>
	void setView(int index) {

		// currentPickup is reused across calls, so its previous type is still there for the
		// isModelReset comparison below.
		if (currentPickup == null)
			currentPickup = new GachaPickupView.Data();

		int id = data.Pickups[index].id;

		GachaCategory type = data.gachaData.weaponGachaFlg ? GachaCategory.Weapon : GachaCategory.Scout;
		currentPickup.id = id;
		currentPickup.isPickup = data.Pickups[index].ad_banner == 1;
		// True when the category changed since the last view, or always for Scout; Weapon followed
		// by Weapon gives false.
		currentPickup.isModelReset = currentPickup.type != type || type == GachaCategory.Scout;
		currentPickup.type = type;
		// For weapons, the master job id is grouped by getEquipPickup and reduced by one before
		// the cast; for example, job 3 gives group 2 and then (Job)1. Scout always uses (Job)1.
		currentPickup.job = (Job)(type == GachaCategory.Weapon ?
			getEquipPickup(CacheManager.WeaponMasterData[id.ToString()].job) - 1 : 1);
		currentPickup.pickupTexPath = data.gachaData.getPickupTexPath(data.Pickups[index]);
		pickupView.Set(currentPickup);
		pickupView.Observe();
	}

	/// <summary>
	/// スクロールボタン(右向ける)
	/// </summary>
	public void Right() {

		// Ignored while a transition runs, so the index can't move ahead of what is shown.
		if (currentLoadPickup)
			return;

		//次のピックアップ
		currentPickupIndex = currentPickupIndex + 1 >= data.Pickups.Count ? 0 : currentPickupIndex + 1;
		StartCoroutine(scroll(currentPickupIndex));
		return;
	}

	/// <summary>
	/// スクロールボタン(左向ける)
	/// </summary>
	public void Left() {

		if (currentLoadPickup)
			return;

		//1つ戻る
		currentPickupIndex = currentPickupIndex - 1 < 0 ? data.Pickups.Count - 1 : currentPickupIndex - 1;
		StartCoroutine(scroll(currentPickupIndex));
		return;
	}

	/// <summary>
	/// 切り替え
	/// </summary>
	/// <returns>The update.</returns>
	IEnumerator scroll(int index) {

		// A second guard for the path through change, which starts scroll without passing Right or
		// Left.
		if (currentLoadPickup)
			yield break;

		// Reads currentPickupIndex rather than index; every caller sets the two equal just before.
		movieButton.gameObject.SetActive(data.Pickups[currentPickupIndex].movieUrl != string.Empty && Singleton<Config>.Instance.serverConfig.isGachaMovieActive);
		currentLoadPickup = true;
		// Stops the pending ten-second timer, so a manual move restarts the count. When change
		// launched this scroll, this also stops that waiting parent, but scroll keeps running on
		// its own and starts a fresh change at its end.
		StopCoroutine("change");

		// Clearing the flag plays the hide transition, and the half-second wait gives it time
		// before the content swaps.
		pickupChangeAnimator.SetBool("ChangePickUpFlag", false);
		pickupImageAnimator.SetBool("ChangePickUpFlag", false);

		yield return new WaitForSeconds(0.5f);

		setView(index);

		//画像読込が完了後
		yield return new WaitWhile(()=> {
			return !pickupView.pickupImage.enabled || !pickupView.MainImage.enabled;
		});

		pickupChangeAnimator.SetBool("ChangePickUpFlag", true);
		pickupImageAnimator.SetBool("ChangePickUpFlag", true);

		// Lets the reveal play before the lock is released.
		yield return new WaitForSeconds(0.5f);

		//次に行う
		StartCoroutine("change");
		currentLoadPickup = false;
		yield break;
	}

	/// <summary>
	/// 切り替え
	/// </summary>
	/// <returns>The update.</returns>
	IEnumerator change() {

		var wait = new WaitForSeconds(10.0f);
		yield return wait;

		//次のピックアップ
		currentPickupIndex = currentPickupIndex + 1 >= data.Pickups.Count ? 0 : currentPickupIndex + 1;
		yield return StartCoroutine(scroll(currentPickupIndex));	
	}

	/// <summary>
	/// 動画再生ボタン
	/// </summary>
	void setMovieButtonEvent() {

		// Clicks made with two or more touches, or while Escape is held, are filtered out; the
		// arrow buttons use the same filter.
		movieButton.OnClickAsObservable()
			.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {

				//スクロールすると変更されるので、index退避
				var index = currentPickupIndex;
				var message = "動画を再生するために外部のリンクへ移動します";

				// Declared before the lambdas so the closures capture variables that are assigned
				// afterwards.
				GameObject popupObj = null;
				PopupModel model = null;

				//OKボタン用
				UnityAction positiveAction = () => {
					// index was copied at click time, so the URL belongs to the entry that was
					// tapped even if the carousel moves while the popup is open.
					Application.OpenURL(data.Pickups[index].movieUrl);

					// Running the cancel action after opening the URL closes the popup and removes
					// its back-button entry, just as cancelling does.
					if (model.negativeAction != null)
						model.negativeAction();
				};

				UnityAction negativeAction = () => {
					closePopup(popupObj);
					// Removes the back-button entry registered by SetEvent below.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				};

				model = PopupModel.Full("確認", message, "OK", "キャンセル", positiveAction, negativeAction);

				popupObj = PopupObjects.ResourcesLoad("Popup02Medium", model);

				// While the popup is open, the back key closes it through closePopup.
				Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
					closePopup(popupObj);
				});

				// The popup is placed under the root of the footer controller's hierarchy and
				// reset to the parent's anchor area.
				initObject(popupObj, SingletonMonoBehaviour<FooderController>.Instance.transform.root);

			});

    }

	/// <summary>
	/// ピックアップ切り替えボタン
	/// </summary>
	void setPickupChangeButton() {

		// A null left button also skips wiring the right one.
		if (pickupLeft == null)
			return;

		pickupLeft.OnClickAsObservable()
			.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					Left();
				});

		if (pickupRight == null)
			return;

		pickupRight.OnClickAsObservable()
			.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					Right();
				});
	}

	/// <summary>
	/// スワイプイベントの建て登録
	/// </summary>
	void setSwipeEvent() {

		// A leftward drag fires RightSwipeEvent (see BannerMove), so dragging left moves to the
		// next entry.
		pickupSwipe.RightSwipeEvent = () => {
			Right();
		};

		pickupSwipe.LeftSwipeEvent = () => {
			Left();
		};
	}

	/// <summary>
	/// ポップアップを閉じる
	/// </summary>
	/// <param name="popupInstance">Popup instance.</param>
	private void closePopup(GameObject popupInstance) {

		//ポップアップのコンポーネントを取得
		var view = popupInstance.GetComponent<PopupObjects>();
		// Without a PopupObjects component, nothing is closed or destroyed.
		if (view == null)
			return;
		//戻る操作をできないようにして
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		//ポップアップを閉じて
		view.closeAnim.WaitBooleanEndEvent("PopupFlag",
			false, () => {
				//戻る操作できるようにして
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				//ポップアップ削除
				Destroy(popupInstance);
			});

	}

	/// <summary>
	/// 生成したオブジェク1トを初期化して見える様にする
	/// </summary>
	/// <param name="target">対象のオブジェク1ト</param>
	/// <param name="parent">対象を配置する親の位置</param>
	void initObject(GameObject target, Transform parent) 
	{
		RectTransform rectTransform = target.GetComponent<RectTransform>();
		rectTransform.SetParent(parent);
		rectTransform.localPosition = Vector3.zero;
		rectTransform.localScale = Vector3.one;
		rectTransform.anchoredPosition = Vector2.zero;
		// With sizeDelta at zero, the rect exactly spans its anchors.
		rectTransform.sizeDelta = Vector2.zero;
	}

	#endregion

	/// <summary>
	/// ピックアップの表示/非表示
	/// </summary>
	/// <param name="isActive"></param>
	public void SetActivePickup(bool isActive)
	{
		this.gameObject.SetActive(isActive);
		pickupSwipe.enabled = isActive;
		// Ignores movieUrl here; Set narrows this per entry after calling this method.
		movieButton.gameObject.SetActive(isActive && Singleton<Config>.Instance.serverConfig.isGachaMovieActive);
		// The arrow buttons are optional, as in Set.
		if(pickupLeft != null)pickupLeft.gameObject.SetActive(isActive);
		if(pickupRight != null)pickupRight.gameObject.SetActive(isActive);
		pickupView.BaseUnitParent.SetActive(isActive);
	}

	/// <summary>
	/// JobMasterId配下の装備ジョブ分布図
	/// </summary>
	/// <returns>EquipJob番号</returns>
	int getEquipPickup(int JobMasterId)
	{
		// Maps job master ids to equipment groups 1 to 10. Ids 13 and 15 give 10, 14 gives 9, and
		// any unlisted id falls back to 1.
		switch (JobMasterId)
		{
		case   0://プレイボーイ
		case   1://ランカー
		case   2://ハンター
			return 1;

		case   3://ウォーリア
			return 2;
		case   4://ミストレス
		case   6://バイキング
			return 3;
		case   5://クレリック
			return 4;
		case   7://オペレーター
		case   8://AI
			return 5;
		case   9://パワードスーツ
			return 6;
		case   10://人外
		case   11://ウィッチ
			return 7;
		case   12://魔神
			return 8;
		case 13:  // ルーンナイト
		case 15:  // 侍
			return 10;
		case 14: // エレメンタラー
			return 9;
		default:
			return 1;
		}
	}
	/// <summary>
	/// 外部受け取りデータで使用
	/// </summary>
	public class Data {
		//ガチャデータ
		public GachaDataModel gachaData;
		private List<PickupDataModel> pickups;

		public List<PickupDataModel> Pickups {
			get {
				// Loaded on first access and cached, so gachaData must be set before that; later
				// changes to gachaData are not picked up.
				if(pickups == null){
					pickups = gachaData.getPickups ();
				}
				return pickups;
			}
		}
	}
}
