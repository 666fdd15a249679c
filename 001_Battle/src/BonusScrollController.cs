/*
 * Moves targetObj sideways with one pointer. On release it plays an easing-off slide, then snaps
 * the banner nearest targetWorldPos onto it. Each pointer's start position and pointer offset are
 * kept in two dictionaries keyed by pointerId, and tapCount tracks pointers in a drag. The slide
 * runs as the string-named coroutine LoginIconSlip, so it can be stopped by name. It quits as soon
 * as ctrlLoginUI.nowSwipeTrans points at another scroller or isEnd is set. IsHorizontalOver and
 * CheckLastSrip push rt back when the edge objects or the chosen banner pass targetWorldPos.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// スクロールのドラッグ処理
/// </summary>
public class BonusScrollController : MonoBehaviour, IEventSystemHandler, IDragHandler,IEndDragHandler, IBeginDragHandler
{
	// 終了しているかどうか
	public bool					isEnd { get; set; }
	/// <summary>
	/// World point under the pointer at drag start, in the plane of rt; OnDrag measures movement
	/// against it.
	/// </summary>
	private Vector3				Offset;
	// RectTransform.
	private RectTransform		rt;
	// ドラッグ中のスクロール
	public GameObject			targetObj;
	// 右マッスのオブジェクト
	public GameObject			rightObj;
	// 左マッスのオブジェクト
	public GameObject			leftObj;
	// 動きが止まるオブジェクトの座標
	public Vector3 				targetWorldPos;
	// 今のペインターのID
	private int					CurrentPointerId;
	
	// バナーリスト
	public Dictionary<int,GameObject>	bannerObjDic = new Dictionary<int, GameObject>();
	/// <summary>
	/// rt's world position when each pointer began dragging.
	/// </summary>
	private Dictionary<int,Vector3>	OnMousePosition = new Dictionary<int, Vector3>();
	/// <summary>
	/// Offset captured for each pointer at the same moment.
	/// </summary>
	private Dictionary<int,Vector3>	OffsetPosition = new Dictionary<int, Vector3>();

	// LoginBonusUIコントローラー
	public LoginBonusUIController ctrlLoginUI;
	// タップしている最大数
	public int					tapCount;

	//スライドさせている速度
	public float				slipAmount = 1.15f;

	// スライド中かどうか
	private bool				isSlip = false;

	/// <summary>
	/// ドラッグ初期化.
	/// </summary>
	void initDrag(PointerEventData ped)
	{
		if (targetObj == null)
		{
			return;
		}

		// rt is cached here and used by every later step, so a drag must pass through initDrag
		// before OnDrag can move anything.
		rt = targetObj.GetComponent<RectTransform>();
		
		RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
		// Claims the shared swipe slot, which makes the slide coroutines of other scrollers exit.
		ctrlLoginUI.nowSwipeTrans = this.transform;
		// Stopped by name because it is started by name; a new touch cancels any running slide.
		StopCoroutine("LoginIconSlip");
		isSlip = false;
	}

	/// <summary>
	/// ドラッグ開始.
	/// </summary>
	public void OnBeginDrag(PointerEventData ped)
	{
		if (targetObj == null)
		{
			return;
		}
		
		// Incremented before the check, so a second finger sees tapCount 2 and is not set up here.
		tapCount++;
		
		//上記のコルーチンで加速度が０になったタイミングにこの関数は呼ばれないようにする
		if (tapCount == 1 && false == this.OnMousePosition.ContainsKey(ped.pointerId))
		{
			//最初に触れた時の座標（位置を固定するのに使う）
			this.initDrag(ped);
			
			// rt was set by the initDrag call just above.
			this.OnMousePosition.Add(ped.pointerId, this.rt.position);
			this.OffsetPosition.Add(ped.pointerId, this.Offset);
			
			CurrentPointerId = ped.pointerId;
		}
	}


	/// <summary>
	/// スクロールの横移動の処理
	/// </summary>
	public void OnDrag(PointerEventData ped)
	{
		if (targetObj == null)
		{
			return;
		}
		//現在マウスでドラッグしている指のIDと、マルチタッチした指のIDが異なる場合
		if (CurrentPointerId != ped.pointerId)
		{
			//複数の指でタッチしている場合
			if (tapCount == 2 && false == this.OnMousePosition.ContainsKey(ped.pointerId))
			{
				// A second pointer takes over only when exactly two are down and it has no entry
				// yet.
				initDrag(ped);

				this.OnMousePosition.Add(ped.pointerId, this.rt.position);
				this.OffsetPosition.Add(ped.pointerId, this.Offset);
				CurrentPointerId = ped.pointerId;
			}
			else
			{
				return;
			}
		}
		
		
		Vector3 wp;
		
		//マウスポイントからRectTransform座標を計算する
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out wp))
		{
			//ドラッグ中の通知
			if (tapCount < 2 && this.OnMousePosition.ContainsKey(CurrentPointerId))
			{
				//便宜上の移動ポイント？ドラッグするスクロールに移動するポイント分移動させている
				Vector3 mp = this.rt.position;
				// New x = start x + (pointer world x now − pointer world x at start). Example:
				// start 100, pointer 40 → 70 gives x = 130. Only x changes, and nothing moves
				// while two pointers are down.
				mp.x = (this.OnMousePosition[CurrentPointerId] + (wp - this.OffsetPosition[CurrentPointerId])).x;
				this.rt.position = mp;
			}
		}
		
		//移動中の座標がシビアなので左右にスクロールがいっているかどうか
		IsHorizontalOver(rt);
	}
	
	/// <summary>
	/// ドラック終了.
	/// </summary>
	public void OnEndDrag(PointerEventData ped)
	{
		if (targetObj == null)
		{
			return;
		}
		
		// Decremented even for pointers that were never tracked.
		tapCount--;
		//パネルを話した際にスライドさせる処理、ドラッグ終了時にスライド処理走らせないと、アイコン選択ができなってしまう
		if (false == this.OnMousePosition.ContainsKey(ped.pointerId))
		{
			return;
		}
		
		this.OnMousePosition.Remove(ped.pointerId);
		this.OffsetPosition.Remove(ped.pointerId);

		// Clearing after the Remove also drops any other pointer's entry, so a finger still down
		// stops moving rt.
		this.OnMousePosition.Clear();
		this.OffsetPosition.Clear();
		
		//ドラッグを離した時にスライドの演出をする
		isSlip = true;
		StopCoroutine("LoginIconSlip");
		// The pointer's delta from the last frame becomes the starting speed of the slide.
		StartCoroutine("LoginIconSlip", ped.delta);
	}
	
	/// <summary>
	/// パネルをスライドさせる処理
	/// </summary>
	private IEnumerator LoginIconSlip(Vector2 del)
	{
		// スライド終了時に処理を差し止める
		if (this.ctrlLoginUI.nowSwipeTrans != this.transform || isEnd)
		{
			yield break;
		}
		
		bool isHor = false;
		// スライド中かどうか
		while (isSlip)
		{
			// スライド終了時に処理を差し止める
			if (this.ctrlLoginUI.nowSwipeTrans != this.transform || isEnd)
			{
				yield break;
			}
		
			//除算してスライドを緩め
			del = new Vector2(del.x / slipAmount, del.y / slipAmount);

			// Each frame the speed is divided by slipAmount and rt moves by half of it. Example:
			// del.x 20 becomes 17.39, so rt moves 8.70. IsHorizontalOver always returns false, so
			// the loop ends at |del.x| ≤ 0.5 or at the exit check.
			if (!isHor)
			{
				// ドラッグ下RectTransform取得
				RectTransform r = this.rt;
				r.localPosition = new Vector3(this.rt.localPosition.x + del.x / 2, this.rt.localPosition.y, 0);
				isHor = IsHorizontalOver(this.rt);
				// 移動が指定範囲以下ならスクロールストップ
				if (del.x <= 0.5f && del.x >= -0.5f)
					isHor = true;
			}
			
			if (isHor)
			{
				isSlip = false;	
				break;
			}

			yield return 0;
		}

		// Finds the banner whose x is closest to targetWorldPos. dlt is 1/15 of that banner's
		// offset and is the first snap step.
		float min = float.MaxValue;
		float dlt = 0;
		Transform targetTrans = null;
		foreach (KeyValuePair<int,GameObject> d in this.bannerObjDic)
		{
			//ドラッグを離した時に画面の中央に囲ってくるスクロールのトランスフォーム取得する
			if (min > Mathf.Abs(d.Value.transform.position.x - targetWorldPos.x))
			{
				//現在時のバナーが画面の中心よりも左と右の割合が、取得されているmin基準で選ばれるようにしている
				min = Mathf.Abs(d.Value.transform.position.x - targetWorldPos.x);
				dlt = (d.Value.transform.position.x - targetWorldPos.x) / 15.0f;
				targetTrans = d.Value.transform;
			}
		}

		int frame = 0;
		var pos = this.rt.transform.position;

		// Each frame pos.x drops by dlt, and dlt grows by 1.15 times. Example: offset 30 gives dlt
		// 2, and the steps add up to 33.5 by the ninth frame, so CheckLastSrip stops it there.
		// There are at most 15 frames.
		while (frame < 15)
		{
			// スライド終了時に処理を差し止める
			if (this.ctrlLoginUI.nowSwipeTrans != this.transform || isEnd)
			{
				yield break;
			}

			yield return 0;
			
			pos.x -= dlt;

			dlt *= 1.15f;

			this.rt.transform.position = pos;
			IsHorizontalOver(this.rt);

			if (this.CheckLastSrip(dlt, targetTrans))
			{
				yield break;
			}

			++frame;
		}
	}
	
	/// <summary>
	/// スクロールが左右に越えているかどうかのチェック
	/// </summary>
	private bool IsHorizontalOver(RectTransform rect)
	{
		bool result = false;
		Vector2 p = Vector2.zero;
		Vector2 o = Vector2.zero;
		// ドラッグロック比率
		float dlt = 1.25f;
		// An edge that passed targetWorldPos is pulled back by 1/1.25 of its overshoot. Example:
		// an overshoot of −10 gives p −8, so rt moves +8. If both edges have passed, the left one
		// wins because it is assigned last.
		if (rightObj.transform.position.x < targetWorldPos.x)
		{
			p = new Vector2((rightObj.transform.position.x - targetWorldPos.x) / dlt, 0);
		}
		if (leftObj.transform.position.x > targetWorldPos.x)
		{
			p = new Vector2((leftObj.transform.position.x - targetWorldPos.x) / dlt, 0);
		}
		
		//ドラッグ時の移動にスクロールバーの両端ポイントをいれて、移動データをいれることでドラッグ感をなくす

		// ドラッグ下RectTransform取得
		this.rt.position -= ((Vector3) o + (Vector3) p);
		
		return result;
	}
	
	/// <summary>
	/// 最後のスライド演出が超えてないかどうかチェックする
	/// </summary>
	private bool CheckLastSrip(float dlt, Transform trans)
	{
		bool result = false;
		Vector2 p = Vector2.zero;
		
		// A positive dlt moves rt left. Once the target banner is left of targetWorldPos, rt
		// shifts by the whole overshoot so the banner lands exactly on it, and the snap ends.
		// Negative dlt mirrors this.
		if (dlt > 0)
		{
			if (trans.position.x < targetWorldPos.x)
			{
				//スライド動作時で画面の中央まで距離を調べて合致していない場合距離を修正する
 				p += new Vector2(trans.position.x - targetWorldPos.x, 0);
				result = true;
			}
		}
		else if (dlt < 0)
		{
			// バナーの座標から左右の座標を指定して、画面の中心地点に指定座標に収めるようにする処理
			if (trans.position.x > targetWorldPos.x)
			{
				//距離というよりかはスライド動作時の計算したやつをいれて、画面の中心座標を合わさせるような処理になってる
				//最後のスライダーが終わった時に画面の中心座標に合わせるための距離なのでイージングのような感覚
				p += new Vector2(trans.position.x - targetWorldPos.x, 0);
				result = true;
			}
		}

		// p stays zero when the banner has not crossed, so rt is unchanged.
		this.rt.position -= (Vector3) p;
		
		return result;
	}
}
