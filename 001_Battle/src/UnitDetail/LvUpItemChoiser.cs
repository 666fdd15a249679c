/*
 * Lets the player choose how many of a held material to spend on leveling. A tap or a long press
 * raises ChoiseNum in steps sized from the experience lvUpController still needs. HaveNumText
 * shows HaveNum - ChoiseNum. On release or button click, Transmission is called if a press was
 * active, and canStart is cleared while a choice is pending, which blocks new presses. PushingFlag
 * keeps the long-press loops running. It is cleared by release, deactivation or pause.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using System.Collections;

namespace UnitDetail
{
	public class LvUpItemChoiser : MonoBehaviour {
		public Button AddButton;
		public Text HaveNumText;
		public LongReactiveProperty ChoiseNum;
		public LongReactiveProperty HaveNum;
		public float firstParcent = 5.0f;
		public float AddParcent = 5.0f;
		public float MaxParcent = 100.0f;
		public LongTap pLongTap;

		[SerializeField] LvUpController lvUpController;
		public bool PushingFlag;
		float stackAmari;
		int oldNeedExp;

		void Start () {
			SetButtonEvent();

			HaveNum
				.DistinctUntilChanged()
				.Subscribe((x) => UpdateDrawTextData());
			
			pLongTap.onLongtap.AddListener(() => LongPushing(true));
			pLongTap.onTap.AddListener((Vector2 pos) => {
				if (!lvUpController.canStart) return;
				PushingFlag = true;
				PushAddButtonProcess();
			});
			pLongTap.onExit.AddListener(() => {
				if (PushingFlag) {
					lvUpController.Transmission();
				}
				PushingFlag = false;
				if (ChoiseNum.Value > 0) {
					lvUpController.canStart = false;
				}
			});
		}
		
		void Update () {
		}

		/// <summary>
		/// ボタン押下イベントを登録する
		/// </summary>
		private void SetButtonEvent()
		{
			AddButton.OnClickAsObservable().Subscribe((_) => {
				if (PushingFlag) {
					lvUpController.Transmission();
				}
				PushingFlag = false;
				if (ChoiseNum.Value > 0) {
					lvUpController.canStart = false;
				}
			});
		}

		/// <summary>
		/// 素材☆を減らすプッシュ処理
		/// </summary>
		void PushSubButtonProcess()
		{
			if (ChoiseNum.Value <= 0) {
				return;
			}
			ChoiseNum.Value--;
			UpdateDrawTextData();
		}

		/// <summary>
		/// 素材☆を増やすプッシュ処理
		/// </summary>
		void PushAddButtonProcess()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			if (ChoiseNum.Value >= HaveNum.Value) {
				return;
			}
			int needExp = lvUpController.GetNeedExp();
			if (needExp <= 0) {
				return;
			}
			// A different needed-exp value starts a new target, so the carried fraction resets.
			if (oldNeedExp != needExp) {
				oldNeedExp = needExp;
				stackAmari = 0;
			}


			// ☆余らせる割合
			var parcent = firstParcent + AddParcent * lvUpController.GetExpectationAddLv();
			if (parcent > MaxParcent) {
				parcent = MaxParcent;
			}
			if (1.0f - lvUpController.ExpSlider.value < parcent / 100.0f) {
				parcent = (1.0f - lvUpController.ExpSlider.value) * 100.0f;
			}


			// 増えるやつ
			var addItem = needExp * (parcent / 100.0f);
			// Fractions carry over between steps. With needExp fixed at 30 and 15%, each step
			// gives 4.5. Steps add 4, 4, then 5, because stackAmari reaches 1.5 only on the third.
			stackAmari += addItem - (int)addItem;

			int outputAdd = (int)addItem;
			if (stackAmari > 1.0f) {
				var add = (int)stackAmari;
				outputAdd += add;
				stackAmari -= add;
			}
			// Each step adds at least one.
			if (outputAdd <= 0) {
				outputAdd = 1;
			}

			ChoiseNum.Value += outputAdd;
			// The choice never exceeds the amount held.
			if (ChoiseNum.Value > HaveNum.Value) {
				ChoiseNum.Value = HaveNum.Value;
			}

			UpdateDrawTextData();
		}

		/// <summary>
		/// 素材☆を増やす、減らすプッシュ処理
		/// </summary>
		void LongPushing(bool isPlus)
		{
			if (!lvUpController.canStart) return;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			StartCoroutine( LongPushingCoroutine(isPlus));
		}
		IEnumerator LongPushingCoroutine(bool isPlus)
		{
			// Repeats one step per frame until release, or until lvUpController reports that
			// adding or lowering is no longer possible.
			while (PushingFlag) {
				if (isPlus && lvUpController.disableAddOne()) {
					yield break;
				}
				if (!isPlus && lvUpController.disableLvDown()) {
					yield break;
				}

				if (isPlus) {
					PushAddButtonProcess();
				}
				else {
					PushSubButtonProcess();
				}

				yield return 0;
			}
		}

		/// <summary>
		/// レベルを上げたり下げたりするプッシュ処理
		/// </summary>
		void LongPushingLv(bool isPlus)
		{
			StartCoroutine( LongPushingLvCoroutine(isPlus));
		}
		IEnumerator LongPushingLvCoroutine(bool isPlus)
		{
			while (PushingFlag) {
				if (isPlus && lvUpController.disableAddLvUp()) {
					yield break;
				}
				if (!isPlus && lvUpController.disableLvDown()) {
					yield break;
				}

				if (isPlus) {
					lvUpController.CalcLvUp();
				}
				else {
					lvUpController.CalcLvDown();
				}

				UpdateDrawTextData();
				yield return 0;
			}
		}

		/// <summary>
		/// 所持数から選択数を引いた残りを表示更新する
		/// </summary>
		void UpdateDrawTextData()
		{
			HaveNumText.text = string.Format("{0:#,0}", (HaveNum.Value - ChoiseNum.Value));
		}

		public void updateChoiseNumText()
		{
		}

		/// <summary>
		/// Also calls the long-tap's pointer-up handler. Unlike SetActiveAddOne, disabling here
		/// clears PushingFlag, which stops the long-press loops.
		/// </summary>
		public void SetActiveAdd(bool isActive)
		{
			AddButton.interactable = isActive;
			pLongTap.enabled = isActive;
			pLongTap.OnPointerUp(null);
			if (isActive == false) {
				PushingFlag = false;
			}
		}
		public void SetActiveAddOne(bool isActive)
		{
			AddButton.interactable = isActive;
			pLongTap.enabled = isActive;
			pLongTap.OnPointerUp(null);
		}

		void OnApplicationPause()
		{
			if (PushingFlag) PushingFlag = false;
		}
	}
}
