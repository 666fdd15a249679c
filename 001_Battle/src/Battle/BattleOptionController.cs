/*
 * Runs the battle-screen option popup, binding three volume sliders to the sound manager and two
 * pad toggles to the saved battle preferences and the battle UI. Awake loads the current values
 * into the controls and then subscribes to their changes, so later edits are written straight
 * through. Closing goes through the back-button manager, to which OnEnable hands PushCloseButton.
 * That call saves the preferences and starts the close animation, and a coroutine destroys the
 * popup once the animation time has passed, with input blocked meanwhile.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

namespace Battle
{
	/// <summary>
	/// バトル画面用のオプション
	/// </summary>
	public class BattleOptionController : MonoBehaviour
	{
		/////////////////////////////////////////////////////////////////////////////////
		//		private

		/// <summary>
		/// BGM調整時スライダー
		/// </summary>
		[SerializeField]
		private GameObject BgmSliderHandle;
		/// <summary>
		/// SE調整時スライダー
		/// </summary>
		[SerializeField]
		private GameObject SeSliderHandle;
		/// <summary>
		/// チャットボイス調整時スライダー
		/// </summary>
		[SerializeField]
		private GameObject VoiceSliderHandle;
		/// <summary>
		/// 閉じるボタン
		/// </summary>
		[SerializeField]
		private Button CloseButton;
		/// <summary>
		/// BGM調整スライダー
		/// </summary>
		[SerializeField]
		private Slider BgmSlider;
		/// <summary>
		/// SE調整スライダー
		/// </summary>
		[SerializeField]
		private Slider SeSlider;
		/// <summary>
		/// Voice調整スライダー
		/// </summary>
		[SerializeField]
		private Slider VoiceSlider;
		/// <summary>
		/// パッドオプション固定トグル
		/// </summary>
		[SerializeField]
		private Toggle PadMoveLockToggle;
		/// <summary>
		/// パッドオプション非表示トグル
		/// </summary>
		[SerializeField]
		private Toggle PadNoViewToggle;
		/// <summary>
		/// 閉じるボタンを押した時のアニメ
		/// </summary>
		[SerializeField]
		private OnEventWaitAnimator closeAnim;

		/// <summary>
		/// アニメカウント
		/// </summary>
		private float destTimeCount = 0f;
		/// <summary>
		/// アニメ再生時間
		/// </summary>
		private float limitTime = 0;

		private EventSystem current;

		/// <summary>
		/// Controls are filled from the sound manager and the saved preferences before any change
		/// subscription is added.
		/// </summary>
		private void Awake()
		{
			GetVolume();
			SetVolumeEvent();
			SetPadToggleFlag();
			PadMoveLockToggle.OnValueChangedAsObservable().Subscribe(a => SetPadToggleMove(a));
			PadNoViewToggle.OnValueChangedAsObservable().Subscribe(a => SetPadToggleActive(a));
			// First() ends this subscription after one click. The click is handled by whatever the
			// back-button manager has registered, which OnEnable sets to PushCloseButton for this
			// object.
			CloseButton.OnClickAsObservable().First().Subscribe(_ =>
			{
				Singleton<BackButtonManager>.Instance.PushBackButton();
			});
		}

		private void Start()
		{

		}

		private void OnEnable()
		{
			// Registering on every enable lets the back button close this popup each time it is
			// shown.
			Singleton<BackButtonManager>.Instance.SetEvent(this, PushCloseButton, null);

			//アンカーを左にずらすのはめんどくさかったのでオプションのサイズから動かせるようにした
			RectTransform rect = BgmSliderHandle.GetComponent<RectTransform>();
			// Each handle is shifted right by half of the BGM slider's width, and that width is
			// used for all three handles; e.g. a slider 400 wide moves every handle 200 units
			// right of its current local position.
			Vector2 size = BgmSlider.GetComponent<RectTransform>().sizeDelta;
			rect.anchorMin = new Vector2(1f, 0f);
			rect.anchorMin = new Vector2(1f, 1f);
			rect.localPosition = new Vector3(rect.localPosition.x + size.x / 2f, rect.localPosition.y, rect.localPosition.z);

			rect = SeSliderHandle.GetComponent<RectTransform>();
			rect.anchorMin = new Vector2(1f, 0f);
			rect.anchorMin = new Vector2(1f, 1f);
			rect.localPosition = new Vector3(rect.localPosition.x + size.x / 2f, rect.localPosition.y, rect.localPosition.z);

			rect = VoiceSliderHandle.GetComponent<RectTransform>();
			rect.anchorMin = new Vector2(1f, 0f);
			rect.anchorMin = new Vector2(1f, 1f);
			rect.localPosition = new Vector3(rect.localPosition.x + size.x / 2f, rect.localPosition.y, rect.localPosition.z);

			//ボイスが読み込まれていなければスライダーを触らないように
			if (Singleton<CriSoundManager>.Instance.GetIsLoadVoice())
			{
				// With voice data loaded the slider is usable with a white fill. Otherwise it is
				// locked and grayed so voice volume cannot be changed.
				VoiceSlider.interactable = true;
				VoiceSlider.fillRect.GetComponent<Image>().color = Color.white;
			}
			else
			{
				VoiceSlider.interactable = false;
				VoiceSlider.fillRect.GetComponent<Image>().color = Color.gray;
			}

		}

		/// <summary>
		/// ポップアップを削除する
		/// </summary>
		/// <returns></returns>
		IEnumerator DestroyPopObj()
		{
			// The event system and back button stay off for the whole wait, so no input reaches
			// the popup while it closes.
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			while (destTimeCount < limitTime)
			{
				// Time is summed from the battle menu's real delta time. E.g. with limitTime 0.5
				// and about 0.1 per frame, the loop runs about five frames.
				destTimeCount += Singleton<BattleUIController>.Instance.BattleMenuObj.GetRealDeltaTime();
				yield return null;
			}
			// Destroy takes effect at the end of the frame, so the counters are still cleared and
			// input is re-enabled after this call.
			Destroy(gameObject);
			destTimeCount = 0f;
			limitTime = 0f;
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}

		/// <summary>
		/// 閉じるボタンを押してポップアップを削除するアニメ
		/// </summary>
		private void PushCloseButton()
		{
			// Preferences are saved before the animation starts, so pad toggle changes made in
			// this popup are stored before the object goes away.
			Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.Save();
			closeAnim.gameObject.GetComponent<Animator>().SetBool("PopupFlag", false);
			// The close animator's time sets how long DestroyPopObj waits before destroying the
			// popup.
			limitTime = closeAnim.time;
			StartCoroutine("DestroyPopObj");
		}

		/// <summary>
		/// 音量を取得
		/// </summary>
		private void GetVolume()
		{
			BgmSlider.value = Singleton<CriSoundManager>.Instance.GetBgmVolume();
			SeSlider.value = Singleton<CriSoundManager>.Instance.GetSeVolume();
			VoiceSlider.value = Singleton<CriSoundManager>.Instance.GetVoiceVolume();
		}

		/// <summary>
		/// スライダーを操作したときのイベントを設定
		/// </summary>
		private void SetVolumeEvent()
		{
			// Each handler reads the slider's own value rather than the emitted one and sends it
			// to the sound manager on every change.
			BgmSlider.OnValueChangedAsObservable().Subscribe(_ => Singleton<CriSoundManager>.Instance.SetBgmVolume(BgmSlider.value));
			SeSlider.OnValueChangedAsObservable().Subscribe(_ => Singleton<CriSoundManager>.Instance.SetSeVolume(SeSlider.value));
			VoiceSlider.OnValueChangedAsObservable().Subscribe(_ => Singleton<CriSoundManager>.Instance.SetVoiceVolume(VoiceSlider.value));
		}

		/// <summary>
		/// トグルを保存してあるフラグに合わせる
		/// </summary>
		private void SetPadToggleFlag()
		{
			// The saved pad-fix flag is also pushed to the battle UI directly, because the toggle
			// subscriptions are not yet in place when this runs from Awake.
			PadMoveLockToggle.isOn = Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isPadFix;
			Singleton<BattleUIController>.Instance.SetMoveMouse(Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isPadFix);
			PadNoViewToggle.isOn = Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isPadActive;
			// In auto mode the pad's visibility is left untouched, and only the toggle shows the
			// saved value.
			if (!PhotonSingleton<BattleManager>.Instance.IsAutoMode)
			{
				Singleton<BattleUIController>.Instance.SetImageActiveMouse(Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isPadActive);
			}
		}

		/// <summary>
		/// バトル画面で表示させるパッドが動けるか
		/// </summary>
		/// <param name="flag"></param>
		private void SetPadToggleMove(bool flag)
		{
			// The change goes only into the preference object here. It is saved to storage when
			// PushCloseButton calls Save.
			Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isPadFix = flag;
			Singleton<BattleUIController>.Instance.SetMoveMouse(flag);
		}

		/// <summary>
		/// バトル画面で表示させるパッドが見えるか
		/// </summary>
		/// <param name="flag"></param>
		private void SetPadToggleActive(bool flag)
		{
			Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isPadActive = flag;
			// Same auto-mode rule as SetPadToggleFlag: the preference changes but the pad's
			// visibility does not.
			if (!PhotonSingleton<BattleManager>.Instance.IsAutoMode)
			{
				Singleton<BattleUIController>.Instance.SetImageActiveMouse(flag);
			}
		}
	}
}
