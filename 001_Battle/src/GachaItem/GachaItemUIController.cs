/*
 * Front for the gacha scene UI: most calls pass straight through to ItemInfoController or
 * DropObjController. It also keeps the running drop total for the info panel. GetItemValue
 * recomputes the total only when GachaItemManager.CurrentWave has changed, and SetItemValue pushes
 * the total once after each recompute through the startIE flag.
 */
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace GachaItem
{
	/// <summary>
	/// ガチャアイテムシーンのUI制御
	/// </summary>
	public class GachaItemUIController : Singleton<GachaItemUIController> {
		public GachaItemInfoController ItemInfoController;
		public GachaItemDropObjController DropObjController;
		public GameObject UIObj;

		private int prevWave;
		private int evenItemValue;
		/// <summary>
		/// Starts true, so the first SetItemValue pushes 0 before any wave has been counted.
		/// </summary>
		private bool startIE = true;

		void Awake() {
			prevWave = 0;
			evenItemValue = 0;
		}

		protected override void OnDestroy ()
		{
			// References are cleared before the base singleton teardown.
			ItemInfoController = null;
			DropObjController = null;
			base.OnDestroy();
		}

		//UI全体のActiveをいじる
		public void SetUIActive(bool active,bool end = true){
			//非表示にする時はスターが出ないように出し終わるのを待ちに行く
			if(!active && end){
				// Only hiding with end true waits for the star particles to finish.
				DropObjController.EndParticle();
			}
			UIObj.SetActive(active);
		}

		//ウェーブが変わっていたらドロップしたアイテムの総数を更新する
		public void GetItemValue(){
			// Returns early if the wave is unchanged, so repeated calls in the same wave cost
			// nothing.
			if(prevWave == Singleton<GachaItemManager>.Instance.CurrentWave) return;
			evenItemValue = 0;
			for(int i = 0; i < Singleton<GachaItemManager>.Instance.CurrentWave;i++) {
				// Sums DropPoint times Hit over the first CurrentWave entries; with entries (3, 4)
				// and (5, 2) at wave 2 the total is 12 + 10 = 22.
				evenItemValue += Singleton<GachaItemManager>.Instance.Model.BattleDataList[i].DropPoint * Singleton<GachaItemManager>.Instance.Model.BattleDataList[i].Hit;

			}
			prevWave = Singleton<GachaItemManager>.Instance.CurrentWave;
			startIE = true;
		}

		/// <summary>
		/// レイドUIのドロップアイテムの総数を更新する
		/// </summary>
		public void SetItemValue(){
			if(startIE){
				SetEventItemValue(evenItemValue);
			}
		}

		/// <summary>
		/// レイドUIのドロップアイテムの総数を更新する
		/// </summary>
		public void SetEventItemValue(int value){
			// Clears the flag so the same total is not pushed again until GetItemValue runs for a
			// new wave.
			startIE = false;
			ItemInfoController.SetEventItemValue(value);
		}

		/// <summary>
		/// ドロップしたアイテムの情報を表示する予定のアイテムの情報をセット
		/// </summary>
		/// <param name="boxData">Box data.</param>
		public void SetItemBoxData(List<DrawAssets> boxData) {
			ItemInfoController.SetGetItemData (boxData);	
		}

		/// <summary>
		/// アイテムボックスを開く
		/// </summary>
		public void GetItemBox(){
			ItemInfoController.GetItem();
		}

		/// <summary>
		/// スクリーンタッチの許可を出す。
		/// </summary>
		public void SetScreenTouchActive(bool active) {
			ItemInfoController.SetScreenTouchActive (active);
		}

		/// <summary>
		/// ドロップしたアイテムの情報を表示する予定のアイテムを返す
		/// </summary>
		/// <returns>The target object.</returns>
		public GameObject GetTargetObj(){
			return ItemInfoController.GetTargetObj ();
		}

		/// <summary>
		/// 画面上にドロップしたアイテムオブジェクトを生成する
		/// </summary>
		public void DropBoxInstance(int type,int num,Vector3 position){
			DropObjController.DropBoxInstance (type,num,position);
		}

		/// <summary>
		/// 画像をセットする
		/// </summary>
		public void SetImage(){
			ItemInfoController.SetImage ();
		}
		
	}
}
