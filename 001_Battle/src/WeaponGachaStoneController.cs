/*
 * Handles taps on one gacha stone as a small phase state machine. Pressing in phase 1 moves to
 * phase 2 and releasing in phase 2 moves to phase 3; each step fires setAnim with a trigger name
 * and this stone's index. Pressing in phase 3 calls showDetail with the index. Init resets phase
 * to 0, where taps do nothing, so the public phase field must be set from outside.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>ガチャ（武器排出演出）石コントローラークラス</summary>
public class WeaponGachaStoneController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	//---変数---
	/// <summary>石の番号</summary>
	[SerializeField] public byte index { get; private set; }
	/// <summary>フェイズ　0:非表示状態 1:光クリック待Tap 2:割空気クリック待Tap 3:武器画面押下待機 >= 4:終了</summary>
	[SerializeField] public int phase;
	/// <summary>アニメーション設定アクションクラス</summary>
	System.Action<string, byte> setAnim;
	/// <summary>武器詳細表示アクションクラス</summary>
	System.Action<int> showDetail;

	//---メソッド---
	/// <summary>初期化処理</summary>
	/// <param name="index">石の番号</param>
	/// <param name="setAnimationTrigger">アニメーション設定用関数</param>
	/// <param name="ShowDetail">武器詳細表示用メソッド</param>
	public void Init(byte index, System.Action<string, byte> setAnimationTrigger, System.Action<int> ShowDetail = null)
	{
		this.index = index;
		this.phase = 0;
		this.setAnim = setAnimationTrigger;
		this.showDetail = ShowDetail;
	}

	/// <summary>触れた時の挙動設定メソッド（PC的にはクリック）</summary>
	/// <param name="data">押下情報を格納したクラス。フレームワークにより自動で格納される</param>
	public void OnPointerDown(PointerEventData data)
	{
		// マルチタッチは禁止
		if (Input.touchCount > 1) { return; }

		// Phase 3 is reached only on release, so the press that leaves phase 1 cannot also open
		// the details.
		if(this.phase == 1) {
			this.phase = 2;
			this.setAnim("phase02", this.index);
		}
		if (this.phase == 3 && this.showDetail != null) {
			this.showDetail(this.index);
		}
	}
	
	/// <summary>石触れ終了時の挙動設定メソッド。フェイズ２から３へ</summary>
	/// <param name="data">押下情報を格納したクラス。フレームワークにより自動で格納される</param>
	public void OnPointerUp(PointerEventData data)
	{
		if(this.phase == 2) {
			this.phase = 3;
			this.setAnim("phase03", this.index);
		}
	}
}
