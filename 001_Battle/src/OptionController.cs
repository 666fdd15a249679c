/*
 * Runs an options screen with three sliders wired to the sound manager's BGM, SE and voice
 * volumes, a voice-loading switch, and buttons that each open a child popup. Most buttons first
 * hide the options panel through OptionPopupActive(false, …) and build the child popup in its
 * completion callback. The popup is parented under the root of FooderController's transform, and
 * when it finishes it shows the panel again with OptionPopupActive(true, null). While panel or
 * popup animations run, the back button and often the event system are disabled, and they are
 * turned back on when the animation completes. Each popup registers a back-button handler with
 * SetEvent, and closing through the popup's own buttons calls DeleteLastEvent to drop it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Object = UnityEngine.Object;

public class OptionController : MonoBehaviourCustom
{
	public enum ButtonType
	{
		PushSetting,
		Balloon,
		InitSetting,
		BattleOption,
		CacheClear,
		Inherit,
		Close
	}

	/// <summary>
	/// Positions match initToggleList in openGraphicsQuality: 0/1 texture quality, 2/3 screen
	/// resolution, 4/5 hit effect, 6/7 damage label. Each pair is meant to be exclusive.
	/// </summary>
	public enum GraphicsQualityToggle
	{
		QualityHigh,
		QualityLow,
		ScreenQualityHigh,
		ScreenQualityLow,
		HitEffectActive,
		HitEffectDisActive,
		DamageLabelActive,
		DamageLabelDisActive
	}

	/// <summary>
	/// Order matches the checkList built in OpenPushSetting: stamina, info, chat, experience, guild
	/// message.
	/// </summary>
	public enum PushSettingToggle
	{
		Stamina,
		Official,
		Chat,
		Experience,
		UnionInfo
	}

	/// <summary>
	/// Each of its buttons receives the action at the same index of the list passed in Start.
	/// </summary>
	public ButtonEvents ButtonEvent;

	public Slider BGM;

	public Slider SE;

	public Slider VOICE;

	/// <summary>
	/// When off, the VOICE slider is made non-interactable and its fill is greyed.
	/// </summary>
	public TogglePopup.ToggleObject LoadVoice;

	public GameObject PushPopupPrefab;

	public GameObject BattlePopupPrefab;

	public GameObject BalloonPopupPrefab;

	public GameObject ImageQualityPrefab;

	/// <summary>
	/// Prefab shared by the cache-clear and inherit confirmation popups.
	/// </summary>
	public GameObject LargePopup;

	public GameObject InheritPopup;

	/// <summary>
	/// Shows or hides this options panel by driving the animator bool "PopupFlag".
	/// </summary>
	public OnEventWaitAnimator PopupAnimator;

	private void Start()
	{
		// The listeners are added before initSlider runs, so loading the stored volumes into the
		// sliders sends the same values back to the sound manager. Setting a slider's value
		// invokes onValueChanged when the value differs.
		BGM.onValueChanged.AddListener(Singleton<CriSoundManager>.Instance.SetBgmVolume);
		SE.onValueChanged.AddListener(Singleton<CriSoundManager>.Instance.SetSeVolume);
		VOICE.onValueChanged.AddListener(Singleton<CriSoundManager>.Instance.SetVoiceVolume);
		// The order matters: entry i is bound to button i of ButtonEvent, so reordering this list
		// rewires the buttons.
		ButtonEvent.Set(new List<UnityEngine.Events.UnityAction>
		{
			OpenPushSetting,
			OpenBalloon,
			OpenInitSetting,
			OpenBattleOption,
			OpenCacheClear,
			OpenGraphicsQuality,
			close
		});
		initSlider();
		// Unity runs OnEnable before Start, so the first OnEnable sets isOn before this listener
		// exists. That is why OnEnable applies the animator and slider state by hand.
		LoadVoice.toggle.onValueChanged.AddListener(delegate (bool isOn)
		{
			Singleton<CriSoundManager>.Instance.SetIsLoadVoice(isOn);
			LoadVoice.toggleAnimator.SetBool("SwitchFlag", isOn);
			VOICE.interactable = isOn;
			VOICE.fillRect.GetComponent<Image>().color = (isOn ? Color.white : Color.gray);
		});
	}

	private void OnEnable()
	{
		// A handler is registered on every enable. Back hides the panel with its animation and
		// then deactivates the GameObject.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			OptionPopupActive(false, delegate
			{
				base.gameObject.SetActive(false);
			});
		});
		LoadVoice.toggle.isOn = Singleton<CriSoundManager>.Instance.GetIsLoadVoice();
		LoadVoice.toggleAnimator.SetBool("SwitchFlag", Singleton<CriSoundManager>.Instance.GetIsLoadVoice());
		string str = LoadVoice.toggle.isOn ? "On" : "Off";
		// Jumping straight to the loop state shows the switch in its settled pose without playing
		// a transition.
		LoadVoice.toggleAnimator.Play($"Switch_{str}_Loop");
		VOICE.interactable = LoadVoice.toggle.isOn;
		VOICE.fillRect.GetComponent<Image>().color = (LoadVoice.toggle.isOn ? Color.white : Color.gray);
	}

	private void initSlider()
	{
		BGM.value = Singleton<CriSoundManager>.Instance.GetBgmVolume();
		SE.value = Singleton<CriSoundManager>.Instance.GetSeVolume();
		VOICE.value = Singleton<CriSoundManager>.Instance.GetVoiceVolume();
	}

	/// <summary>
	/// Input is blocked until the animator's "PopupFlag" wait completes, then re-enabled before the
	/// callback runs. The open methods pass false plus a callback, so the child popup appears only
	/// after the panel has finished hiding. A null callback only restores input.
	/// </summary>
	public void OptionPopupActive(bool isActive, UnityEngine.Events.UnityAction callback)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		PopupAnimator.WaitBooleanEndEvent("PopupFlag", isActive, delegate
		{
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			if (callback != null)
			{
				callback();
			}
		});
	}

	private void OpenPushSetting()
	{
		OptionPopupActive(false, delegate
		{
			GameObject pushPopup = Object.Instantiate(PushPopupPrefab);
			initObject(pushPopup, SingletonMonoBehaviour<FooderController>.Instance.transform.root);
			TogglePopup popup = pushPopup.GetComponent<TogglePopup>();
			List<bool> checkList = new List<bool>();
			// Each stored push flag is an int: values above 0 count as on. For chat, experience
			// and guild message, -1 also hides the whole row below. For example, PushChat = -1
			// gives checkList[2] = false and hides row 2.
			checkList.Add(Singleton<GameDataManager>.Instance.userData.PushStamina > 0);
			checkList.Add(Singleton<GameDataManager>.Instance.userData.PushInfo > 0);
			checkList.Add(Singleton<GameDataManager>.Instance.userData.PushChat > 0);
			checkList.Add(Singleton<GameDataManager>.Instance.userData.PushExperience > 0);
			checkList.Add(Singleton<GameDataManager>.Instance.userData.PushGuildMessage > 0);
			popup.InitCheck(checkList);
			if (Singleton<GameDataManager>.Instance.userData.PushChat == -1)
			{
				// Hides the row containing the toggle, not only the toggle itself.
				popup.ToggleObjectList[2].toggle.transform.parent.gameObject.SetActive(false);
			}
			if (Singleton<GameDataManager>.Instance.userData.PushExperience == -1)
			{
				popup.ToggleObjectList[3].toggle.transform.parent.gameObject.SetActive(false);
			}
			if (Singleton<GameDataManager>.Instance.userData.PushGuildMessage == -1)
			{
				popup.ToggleObjectList[4].toggle.transform.parent.gameObject.SetActive(false);
			}
			// ObserveEveryValueChanged polls MyGuild every frame. While there is no guild, the
			// guild toggle and its graphics are greyed and it cannot be changed. AddTo(popup) ends
			// the subscription when the popup is destroyed.
			Singleton<ChatDataBase>.Instance.ObserveEveryValueChanged((ChatDataBase x) => x.MyGuild).Select((GuildChat.GuildData guild) => guild != null).Subscribe(delegate (bool isOn)
			{
				Toggle toggle = popup.ToggleObjectList[4].toggle;
				foreach (Graphic graphic in toggle.GetComponentsInChildren<Graphic>())
				{
					graphic.color = ((!isOn) ? Color.gray : Color.white);
				}
				toggle.interactable = isOn;
			}).AddTo(popup);
			// Confirming the popup saves any changes, then shows the options panel again.
			popup.Callback = delegate (List<Toggle> list)
			{
				StartCoroutine(SavePushSetting(checkList, list, delegate
				{
					OptionPopupActive(true, null);
				}));
			};
		});
	}

	/// <summary>
	/// Sends the settings to the server only when some toggle differs from its initial value.
	/// Example: initial [T,F,T,T,F] and toggles [T,T,T,T,F] differ at index 1, so the whole current
	/// list is saved. With no difference, only the callback runs.
	/// </summary>
	private IEnumerator SavePushSetting(List<bool> initCheckList, List<Toggle> setToggleList, UnityEngine.Events.UnityAction callback)
	{
		bool isChange = false;
		for (int i = 0; i < initCheckList.Count; i++)
		{
			if (i < setToggleList.Count && initCheckList[i] != setToggleList[i].isOn)
			{
				isChange = true;
			}
		}
		if (!isChange)
		{
			if (callback != null)
			{
				callback();
			}
			yield break;
		}
		// The full set of current states is sent, not just the changed entries. Its length follows
		// initCheckList.
		List<bool> changeList = new List<bool>();
		for (int i = 0; i < initCheckList.Count; i++)
		{
			changeList.Add(setToggleList[i].isOn);
		}
		// The callback is handed to the save coroutine instead of being called here, so the panel
		// reappears only when that coroutine invokes it.
		StartCoroutine(Singleton<UserDataController>.Instance.SaveUserPushSetting(changeList, callback));
	}

	private void OpenBalloon()
	{
		OptionPopupActive(false, delegate
		{
			GameObject obj = Object.Instantiate(BalloonPopupPrefab);
			initObject(obj, SingletonMonoBehaviour<FooderController>.Instance.transform.root);
			// The popup starts from the stored balloon preferences; on confirm its toggle states
			// are written back and saved.
			BalloonPrefs balloonPref = Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs;
			TogglePopup popup = obj.GetComponent<TogglePopup>();
			popup.InitCheck(balloonPref.GetList());
			popup.Callback = delegate (List<Toggle> list)
			{
				balloonPref.Set(list);
				balloonPref.Save();
				OptionPopupActive(true, null);
			};
		});
	}

	private void OpenInitSetting()
	{
		OptionPopupActive(false, delegate
		{
			// Declared before the lambdas so they capture the variable and see the instance
			// assigned further down.
			GameObject popup = null;
			string detailText = "オプション設定を初期設定に戻しますか？";
			PopupModel popupModel = PopupModel.Full("初期設定", detailText, "OK", "キャンセル", delegate
			{
				// OK resets everything. Cancel closes the popup and removes the back handler
				// registered below.
				StartCoroutine(initSetting(popup));
			}, delegate
			{
				closePopup(popup);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			});
			popup = PopupObjects.ResourcesLoad("Popup02Medium", popupModel, false);
			Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
			{
				closePopup(popup);
			});
			initObject(popup, SingletonMonoBehaviour<FooderController>.Instance.transform.root);
		});
	}

	/// <summary>
	/// Resets local settings, then waits for the push-setting save of four true values before
	/// closing the popup and removing its back handler.
	/// </summary>
	private IEnumerator initSetting(GameObject Popup)
	{
		allSettingClear();
		yield return StartCoroutine(Singleton<UserDataController>.Instance.SaveUserPushSetting(new List<bool>
		{
				true,
				true,
				true,
				true
		}, null));
		closePopup(Popup);
		Singleton<BackButtonManager>.Instance.DeleteLastEvent();
	}

	/// <summary>
	/// Does nothing if the object has no PopupObjects component. Otherwise it blocks the back
	/// button during the close animation, destroys the popup and shows the options panel again.
	/// </summary>
	private void closePopup(GameObject popupInstance)
	{
		PopupObjects popupObj = popupInstance.GetComponent<PopupObjects>();
		if (!(popupObj == null))
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(popupInstance);
				OptionPopupActive(true, null);
			});
		}
	}

	private void OpenBattleOption()
	{
		OptionPopupActive(false, delegate
		{
			GameObject obj = Object.Instantiate(BattlePopupPrefab);
			initObject(obj, SingletonMonoBehaviour<FooderController>.Instance.transform.root);
			BattlePrefs pref = Singleton<GameDataManager>.Instance.prefsData.BattlePrefs;
			TogglePopup popup = obj.GetComponent<TogglePopup>();
			popup.InitCheck(pref.GetList());
			popup.Callback = delegate (List<Toggle> list)
			{
				pref.Set(list);
				pref.Save();
				OptionPopupActive(true, null);
			};
		});
	}

	private void OpenCacheClear()
	{
		OptionPopupActive(false, delegate
		{
			GameObject popupInstance = null;
			popupInstance = Object.Instantiate(LargePopup);
			PopupObjects popup = popupInstance.GetComponent<PopupObjects>();
			string detailText = "キャッシュを削除しますか？\n削除後はコンテンツの再ダウンロードが発生します\n(Wi-Fi推奨)\n削除すると端末内容量が増える場合や、\nゲーム進行不能の問題が解消される場合があります。";
			PopupModel popupModel = PopupModel.Full("キャッシュクリア", detailText, "OK", "キャンセル", delegate
			{
				// OK plays the close animation but neither destroys the popup nor shows the panel
				// again. The cache clear starts immediately and its callback loads the logo scene.
				if (popup != null)
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
					});
				}
				StartCoroutine(cacheClearAndTitle());
			}, delegate
			{
				closePopup(popupInstance);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			});
			if (popup != null)
			{
				popup.Set(popupModel);
			}
			// Back closes and destroys the popup and restores the panel, but it does not remove a
			// back-button entry itself.
			Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
			{
				if (!(popup == null))
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						Destroy(popupInstance);
						OptionPopupActive(true, null);
					});
				}
			});
			initObject(popupInstance, SingletonMonoBehaviour<FooderController>.Instance.transform.root);
		});
	}

	private void OpenGraphicsQuality()
	{
		// Unlike the other buttons, this one does not hide the options panel before opening its
		// popup.
		StartCoroutine(openGraphicsQuality());
	}

	private IEnumerator openGraphicsQuality()
	{
		GameObject obj = Object.Instantiate(ImageQualityPrefab);
		initObject(obj, SingletonMonoBehaviour<FooderController>.Instance.transform.root);
		// Eight slots in GraphicsQualityToggle order. After the lines below, exactly one entry of
		// each pair is true.
		List<bool> initToggleList = new List<bool>
		{
				false,
				false,
				false,
				false,
				false,
				false,
				false,
				false
		};
		// A stored 0 selects the high-quality toggle and a 1 selects the low one. This relies on
		// the key holding 0 or 1.
		initToggleList[PlayerPrefs.GetInt("GraphicsHalfQuality", 0)] = true;
		initToggleList[2] = !Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf;
		initToggleList[3] = Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf;
		initToggleList[4] = Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive;
		initToggleList[5] = !Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive;
		initToggleList[6] = Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isAnimationDamageLabel;
		initToggleList[7] = !Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isAnimationDamageLabel;
		TogglePopup popup = obj.GetComponent<TogglePopup>();
		popup.InitCheck(initToggleList);
		// Each listener plays a tap sound only on a real change, then records the new state. The
		// list therefore tracks the current toggle states from this point, not the initial ones.
		popup.ToggleObjectList[0].toggle.onValueChanged.AddListener(delegate (bool x)
		{
			if (initToggleList[0] != x)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
			}
			initToggleList[0] = x;
		});
		popup.ToggleObjectList[1].toggle.onValueChanged.AddListener(delegate (bool x)
		{
			if (initToggleList[1] != x)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
			}
			initToggleList[1] = x;
		});
		popup.ToggleObjectList[2].toggle.onValueChanged.AddListener(delegate (bool x)
		{
			if (initToggleList[2] != x)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
			}
			initToggleList[2] = x;
		});
		popup.ToggleObjectList[3].toggle.onValueChanged.AddListener(delegate (bool x)
		{
			if (initToggleList[3] != x)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
			}
			initToggleList[3] = x;
		});
		popup.ToggleObjectList[4].toggle.onValueChanged.AddListener(delegate (bool x)
		{
			if (initToggleList[4] != x)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
			}
			initToggleList[4] = x;
		});
		popup.ToggleObjectList[5].toggle.onValueChanged.AddListener(delegate (bool x)
		{
			if (initToggleList[5] != x)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
			}
			initToggleList[5] = x;
		});
		popup.ToggleObjectList[6].toggle.onValueChanged.AddListener(delegate (bool x)
		{
			if (initToggleList[6] != x)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
			}
			initToggleList[6] = x;
		});
		popup.ToggleObjectList[7].toggle.onValueChanged.AddListener(delegate (bool x)
		{
			if (initToggleList[7] != x)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
			}
			initToggleList[7] = x;
		});
		// Yields one frame, then clears all of the popup's button handlers and installs two: index
		// 0 applies the settings and index 1 cancels.
		yield return 0;
		popup.ButtonEvent.AllEventClear();
		popup.ButtonEvent.Set(new List<UnityEngine.Events.UnityAction>
		{
			delegate
			{
				// Quality counts as changed when the toggle for the stored quality is now off.
				// Example: stored 0 (high), user picks low, toggle 0 is off. After confirmation,
				// asset bundles and master storage are cleared, 1 is stored, and the game returns
				// to the logo scene.
				if (!popup.ToggleObjectList[PlayerPrefs.GetInt("GraphicsHalfQuality", 0)].toggle.isOn)
				{
					OpenGraphicsQualityChangePopup(delegate
					{
						Singleton<AssetBundleManager>.Instance.DeleteAllAssetBundle();
						Singleton<GameMasterManager>.Instance.StorageClear();
						PlayerPrefs.SetInt("GraphicsHalfQuality", popup.ToggleObjectList[0].toggle.isOn ? 0 : 1);
						Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf = popup.ToggleObjectList[3].toggle.isOn;
						Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.Save();
						popup.Close();
						OptionPopupActive(false, null);
						StartCoroutine(Singleton<GameSceneManager>.Instance.GotoLogo());
					}, delegate
					{
					});
				}
				else if (popup.ToggleObjectList[3].toggle.isOn != Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf)
				{
					OpenScreenQualityChangePopup(delegate
					{
						Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf = popup.ToggleObjectList[3].toggle.isOn;
						Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.Save();
						popup.Close();
						OptionPopupActive(false, null);
						StartCoroutine(Singleton<GameSceneManager>.Instance.GotoLogo());
					}, delegate
					{
					});
				}
				else
				{
					// Nothing needs a restart, so the popup just closes and its back handler is
					// removed.
					popup.Close();
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				}
				// The confirmation popups above only open and return at once. These battle
				// settings are therefore saved right away in every branch, before the user answers
				// any confirmation.
				Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive = popup.ToggleObjectList[4].toggle.isOn;
				Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isAnimationDamageLabel = popup.ToggleObjectList[6].toggle.isOn;
				Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.Save();
			},
			delegate
			{
				popup.Close();
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			}
		});
	}

	/// <summary>
	/// Builds a confirmation popup from Resources under the GameUIManager canvas. Clicks are
	/// ignored while two or more touches are down or Escape is held, and First() lets each button
	/// fire once. The positive button marks the return to the logo, clears the back-button list,
	/// and runs positiveAction after the close animation.
	/// </summary>
	private void OpenGraphicsQualityChangePopup(UnityEngine.Events.UnityAction positiveAction, UnityEngine.Events.UnityAction negativeAction)
	{
		GameObject myobj = (GameObject)Object.Instantiate(Resources.Load("Popup02Medium"));
		RectTransform myrect = myobj.GetComponent<RectTransform>();
		myrect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		myrect.localPosition = Vector3.zero;
		myrect.localScale = Vector3.one;
		myrect.sizeDelta = Vector2.zero;
		PopupObjects com = myobj.GetComponent<PopupObjects>();
		com.titleText.text = "確認";
		com.detailText.text = "画質設定が変更されましたタイトル画面に戻ります。\n※もう一度DLが始まりますので\nWi-Fi環境での設定変更を推奨しております。";
		Button button = com.positiveBtn;
		if (button != null)
		{
			button.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(delegate
			{
				Singleton<GameSceneManager>.Instance.IsGoBackLogo = true;
				Singleton<BackButtonManager>.Instance.ButtonListClear();
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					positiveAction();
					Destroy(myobj);
				});
			});
		}
		button = com.negativeBtn;
		if (button != null)
		{
			button.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					negativeAction();
					Destroy(myobj);
				});
			});
		}
		// Back behaves like the negative button but does not call DeleteLastEvent. SE_NAME.CANCEL
		// is passed along with the handler.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				negativeAction();
				Destroy(myobj);
			});
		}, SE_NAME.CANCEL);
	}

	/// <summary>
	/// Same structure as OpenGraphicsQualityChangePopup; only the message text differs.
	/// </summary>
	private void OpenScreenQualityChangePopup(UnityEngine.Events.UnityAction positiveAction, UnityEngine.Events.UnityAction negativeAction)
	{
		GameObject myobj = (GameObject)Object.Instantiate(Resources.Load("Popup02Medium"));
		RectTransform myrect = myobj.GetComponent<RectTransform>();
		myrect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		myrect.localPosition = Vector3.zero;
		myrect.localScale = Vector3.one;
		myrect.sizeDelta = Vector2.zero;
		PopupObjects com = myobj.GetComponent<PopupObjects>();
		com.titleText.text = "確認";
		com.detailText.text = "画面解像度が変更されました。\nタイトル画面に戻ります。";
		Button button = com.positiveBtn;
		if (button != null)
		{
			button.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(delegate
			{
				Singleton<GameSceneManager>.Instance.IsGoBackLogo = true;
				Singleton<BackButtonManager>.Instance.ButtonListClear();
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					positiveAction();
					Destroy(myobj);
				});
			});
		}
		button = com.negativeBtn;
		if (button != null)
		{
			button.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					negativeAction();
					Destroy(myobj);
				});
			});
		}
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				negativeAction();
				Destroy(myobj);
			});
		}, SE_NAME.CANCEL);
	}

	/// <summary>
	/// Asks for confirmation, then requests a transfer ID and password from the server. Cancel or
	/// back closes the popup and restores the options panel.
	/// </summary>
	private void OpenInherit()
	{
		OptionPopupActive(false, delegate
		{
			GameObject popupInstance = null;
			UnityEngine.Events.UnityAction callback = delegate
			{
				OptionPopupActive(true, null);
			};
			popupInstance = Object.Instantiate(LargePopup);
			PopupObjects popup = popupInstance.GetComponent<PopupObjects>();
			string detailText = "発行後、必ずメモをお取りください\n引き継ぎには引き継ぎＩＤとパスワードが必要になります \nＩＤ，パスワードを発行しますか？";
			PopupModel popupModel = PopupModel.Full("引き継ぎID、パスワード発行確認", detailText, "OK", "キャンセル", delegate
			{
				// Clearing the captured callback means the OK path does not bring the panel back;
				// it stays hidden until the result popup closes. The back handler captures the
				// same variable, so it also sees null afterwards.
				callback = null;
				closePopupCallback(popup, callback);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				StartCoroutine(openInheritResult());
			}, delegate
			{
				closePopupCallback(popup, callback);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			});
			popup.Set(popupModel);
			Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
			{
				closePopupCallback(popup, callback);
			});
			initObject(popupInstance, SingletonMonoBehaviour<FooderController>.Instance.transform.root);
		});
	}

	/// <summary>
	/// Shows a loading window and polls the response each frame until it is done, then builds the
	/// result popup from its "data" object.
	/// </summary>
	private IEnumerator openInheritResult()
	{
		const string url = "api/user/makepass";
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + url, null, true, true, null, true);
		while (!response.IsDone)
		{
			yield return null;
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		GameObject popupInstance = null;
		DateTime date = DateTime.Now;
		// valid_time is read as milliseconds since the Unix epoch in UTC and converted to local
		// time. Without it, the current local time is shown.
		if (response.JsonData["data"].KeyExists("valid_time"))
		{
			long valid_time = Convert.ToInt64(response.JsonData["data"]["valid_time"].ToString());
			DateTime d = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime d2 = d.AddMilliseconds(valid_time);
			date = d2.ToLocalTime();
		}
		string detail = $"{date.Month}月{date.Day}日({DateTimeConvert.GetDayOfWeekStr(date)}){date.Hour}時{date.Minute}分";
		string id = response.JsonData["data"]["take_over_id"].ToString();
		string password = response.JsonData["data"]["password"].ToString();
		// Both actions use the same text: the first copies the ID and password to the clipboard,
		// the second opens a mail draft containing them.
		PopupModel model = PopupModel.Full("引き継ぎID、パスワード", detail, string.Empty, string.Empty, delegate
		{
			string str = $"引き継ぎID\n{id}\nパスワード\n{password}";
			ClipBoard.ExportString(str);
		}, delegate
		{
			string body = $"引き継ぎID\n{id}\nパスワード\n{password}";
			SchemeUtil.Mail("引き継ぎID、パスワード", body);
		});
		popupInstance = Object.Instantiate(this.InheritPopup);
		// It is passed to closePopupCallback as a PopupObjects, so InheritPopup is a PopupObjects.
		InheritPopup popup = popupInstance.GetComponent<InheritPopup>();
		popup.Set(model);
		popup.ID.text = id;
		popup.Password.text = password;
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			closePopupCallback(popup, delegate
			{
				OptionPopupActive(true, null);
			});
		});
		// If the popup has ButtonEvents, its single button closes the popup, restores the panel
		// and removes the back handler.
		ButtonEvents buttonEvent = popup.GetComponent<ButtonEvents>();
		if (buttonEvent != null)
		{
			buttonEvent.Set(new List<UnityEngine.Events.UnityAction>
			{
				delegate
				{
					closePopupCallback(popup, delegate
					{
						OptionPopupActive(true, null);
					});
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				}
			});
		}
		initObject(popupInstance, SingletonMonoBehaviour<FooderController>.Instance.transform.root);
		// The response is disposed only after the ID and password have been copied into strings.
		response.Dispose();
	}

	private void close()
	{
		// Deactivation waits for the hide animation, but the back handler is removed immediately.
		OptionPopupActive(false, delegate
		{
			base.gameObject.SetActive(false);
		});
		Singleton<BackButtonManager>.Instance.DeleteLastEvent();
	}

	private IEnumerator cacheClearAndTitle()
	{
		// The logo scene is loaded only from the callback passed to TitleCacheClear.
		yield return StartCoroutine(GMSingleton<GameManager>.Instance.TitleCacheClear(delegate
		{
			StartCoroutine(Singleton<GameSceneManager>.Instance.GotoLogo());
		}));
	}

	/// <summary>
	/// Setting the sliders to 1 fires their listeners, so all three volumes become 1 in the sound
	/// manager. Turning LoadVoice on fires its listener only if it was off, which re-enables the
	/// VOICE slider.
	/// </summary>
	private void allSettingClear()
	{
		BGM.value = 1f;
		SE.value = 1f;
		VOICE.value = 1f;
		CriButtonSoundPlayer soundPlayer = LoadVoice.toggle.GetComponent<CriButtonSoundPlayer>();
		if ((bool)soundPlayer)
		{
			soundPlayer.IsWaitForOneFrame = true;
		}
		LoadVoice.toggle.isOn = true;
		Singleton<GameDataManager>.Instance.prefsData.SettingClear();
	}

	/// <summary>
	/// Reparents the object and zeroes its position, scale offsets and size. If the prefab uses
	/// stretch anchors, it then fills the parent.
	/// </summary>
	private void initObject(GameObject target, Transform parent)
	{
		RectTransform rect = target.GetComponent<RectTransform>();
		rect.SetParent(parent);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.anchoredPosition = Vector2.zero;
		rect.sizeDelta = Vector2.zero;
	}

	/// <summary>
	/// Works like closePopup, but takes the component and a custom callback. A null popup does
	/// nothing, and the callback then never runs.
	/// </summary>
	private void closePopupCallback(PopupObjects popup, UnityEngine.Events.UnityAction callback)
	{
		if (!(popup == null))
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(popup.gameObject);
				if (callback != null)
				{
					callback();
				}
			});
		}
	}
}
