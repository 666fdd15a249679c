/*
 * Fills a stack-ability icon, or the popup that shows its details, from cached master data: level,
 * name, enchant comments, stack progress, icon and frame images, and lists of stack thresholds.
 * StackAbility must be assigned before Init runs. Every UI reference is optional, and each block
 * of Init runs only when its fields are set, so one component serves several prefabs. Tapping the
 * icon instantiates a detail popup that carries this same component, passes StackAbility into it
 * and calls Init there. It then wires OK and back-button handlers that play the close animation
 * before destroying the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class StackIconController : MonoBehaviour {
	public Text LvText;
	public Text DetailText;
	public Text StackNameText;
	public Text StackValueText;
	public RawImage IconImage;
	public RawImage FrameImage;
	public GameObject StackDetailPopupPre;
	public LimitingDistanceClick Click;
	/// <summary>
	/// Its ID keys every master-data lookup below, and a non-null abilityDM selects the active
	/// layout throughout Init.
	/// </summary>
	public ComboExtensions.StackAbility StackAbility;
	public GameObject LockIcon;
	public GameObject OnImage;
	public GameObject OffImage;

	public GameObject StackListConditionsTextPre;
	public GameObject StackListDetailTextPre;
	public GameObject ListContent;

	public GameObject StackDetailText01Pre;
	public GameObject StackDetailText02Pre;
	public GameObject Content;
	public ScrollRect DetailScrollRect;
	public Scrollbar DetailScrollbar;

	/// <summary>
	/// Stack master row for StackAbility.ID, set at the start of Init; its id keys the threshold
	/// lookups later in Init.
	/// </summary>
	StackDataModel data;

	public void Init(){
		// Master dictionaries are keyed by strings, so the numeric ID is concatenated with "" to
		// form the key.
		data = CacheManager.StackMasterData[StackAbility.ID + ""];

		if (LvText != null)
		{
			LvText.text = StackAbility.Level + "";
		}

		if (StackNameText != null)
		{
			// An active ability shows the name of its current tier; otherwise the stack's general
			// name is used.
			if (StackAbility.abilityDM != null) {
				StackNameText.text = StackAbility.abilityDM.stack_ability_name;
			} else {
				StackNameText.text = data.stack_name;
			}
		}

		// An enchant slot value of 0 means the slot is empty. Slot 1 replaces the text, while
		// slots 2 and 3 append on new lines, so when ability1 is 0 the prefab's existing text
		// stays ahead of them.
		if (DetailText != null && StackAbility.abilityDM != null) {
			if (StackAbility.abilityDM.ability1 != 0) {
				DetailText.text = CacheManager.EnchantMasterData [StackAbility.abilityDM.ability1 + ""].enchant_comment;
			}
			if (StackAbility.abilityDM.ability2 != 0) {
				DetailText.text += "\n" + CacheManager.EnchantMasterData [StackAbility.abilityDM.ability2 + ""].enchant_comment;
			}
			if (StackAbility.abilityDM.ability3 != 0) {
				DetailText.text += "\n" + CacheManager.EnchantMasterData [StackAbility.abilityDM.ability3 + ""].enchant_comment;
			}
		}

		// List-row layout: an active ability gets one detail text; an inactive one gets a
		// conditions row plus a detail text, both parented under ListContent.
		if (StackListConditionsTextPre != null && StackListDetailTextPre != null) {
			if (StackAbility.abilityDM != null) {

				GameObject text = (GameObject)Instantiate (StackListDetailTextPre);
				text.transform.SetParent (ListContent.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform (text);
				if (StackAbility.abilityDM.ability1 != 0) {
					text.GetComponent<Text>().text = CacheManager.EnchantMasterData [StackAbility.abilityDM.ability1 + ""].enchant_comment;
				}
				if (StackAbility.abilityDM.ability2 != 0) {
					text.GetComponent<Text>().text += "\n" + CacheManager.EnchantMasterData [StackAbility.abilityDM.ability2 + ""].enchant_comment;
				}
				if (StackAbility.abilityDM.ability3 != 0) {
					text.GetComponent<Text>().text += "\n" + CacheManager.EnchantMasterData [StackAbility.abilityDM.ability3 + ""].enchant_comment;
				}

			} else {
				GameObject Conditions = (GameObject)Instantiate (StackListConditionsTextPre);
				Conditions.transform.SetParent (ListContent.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform (Conditions);
				// Collected with includeInactive true so that hidden children are still found by
				// name.
				Transform[] ct = Conditions.GetComponentsInChildren<Transform> (true);

				GameObject text = (GameObject)Instantiate (StackListDetailTextPre);
				text.transform.SetParent (ListContent.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform (text);

				foreach (var value in CacheManager.StackAbilityMasterData[data.id+""]) {

					foreach (Transform t in ct) {
						if (t.name == "StackValueText") {
							t.GetComponent<Text> ().text = value.Value.stack + "";
						} else if (t.name == "StackNameText") {
							t.GetComponent<Text> ().text = value.Value.stack_ability_name;
						}
					}

					if (value.Value.ability1 != 0) {
						text.GetComponent<Text>().text = CacheManager.EnchantMasterData [value.Value.ability1 + ""].enchant_comment;
					}
					if (value.Value.ability2 != 0) {
						text.GetComponent<Text>().text += "\n" + CacheManager.EnchantMasterData [value.Value.ability2 + ""].enchant_comment;
					}
					if (value.Value.ability3 != 0) {
						text.GetComponent<Text>().text += "\n" + CacheManager.EnchantMasterData [value.Value.ability3 + ""].enchant_comment;
					}
					// Only the first entry that enumeration yields is shown, so the inactive row
					// previews a single threshold.
					break;
				}
			}
		}



		if (StackValueText != null) {

			// Max is the largest stack among this stack's thresholds. For example, with thresholds
			// 3, 5 and 10 and Stack 4, the text reads "4/10". With no entries, max stays 0 and the
			// text reads "4/0".
			int max = 0;
			foreach (var value in CacheManager.StackAbilityMasterData[StackAbility.ID+""]) {
				if (max < value.Value.stack) {
					max = value.Value.stack;
				}
			}

			StackValueText.text = "" + StackAbility.Stack + "/" + max;
		}
		
		if (IconImage != null) {
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadStackImage(IconImage, StackAbility.ID);
			// Inactive abilities are greyed out only in the list layout, which is recognised by
			// ListContent being set.
			if (ListContent != null && StackAbility.abilityDM == null) {
				IconImage.color = new Color (.5f, .5f, .5f);
			}
		}

		if (FrameImage != null ) {
			// Level 0 hides the frame. The lock icon and the grey tint are applied only when
			// LockIcon is assigned.
			if (StackAbility.Level == 0) {
				FrameImage.enabled = false;

                if (LockIcon != null)
                {

					LockIcon.SetActive (true);

					if (IconImage != null)
					{
						IconImage.color = new Color (.5f, .5f, .5f);
					}
				}
			} else {
				GMSingleton<GameManager>.Instance.IconLoader.DownLoadStackFrameImage(FrameImage, StackAbility.Level);
			}
		}

		if (Click != null) {
			Click.OnClick = new LimitingDistanceClick.LimitClick ();
			// Taps are ignored during multi-touch or while Escape is held. First followed by
			// Repeat takes one click, completes, and resubscribes, so each qualifying click opens
			// one popup.
			Click.OnClick.AsObservable ()
				.Where (_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First ()
				.Repeat ()
				.Subscribe (_ => {
					// SE
					Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
					InstanceStackDetailPopup();
				});
		}

		// Detail-popup layout, built under Content and filled by the same enchant-comment
		// concatenation as above.
		if (StackDetailText01Pre != null && StackDetailText02Pre != null) {
			if (StackAbility.abilityDM != null) {


				GameObject StackDetailText01 = (GameObject)Instantiate (StackDetailText01Pre);
				StackDetailText01.transform.SetParent (Content.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform (StackDetailText01);

				Transform[] text01 = StackDetailText01.GetComponentsInChildren<Transform> (true);

				foreach (Transform te in text01) {

					if (te.name == "StackInfoText") {
						if (StackAbility.abilityDM.ability1 != 0) {
							te.GetComponent<Text>().text = CacheManager.EnchantMasterData [StackAbility.abilityDM.ability1 + ""].enchant_comment;
						}
						if (StackAbility.abilityDM.ability2 != 0) {
							te.GetComponent<Text>().text += "\n" + CacheManager.EnchantMasterData [StackAbility.abilityDM.ability2 + ""].enchant_comment;
						}
						if (StackAbility.abilityDM.ability3 != 0) {
							te.GetComponent<Text>().text += "\n" + CacheManager.EnchantMasterData [StackAbility.abilityDM.ability3 + ""].enchant_comment;
						}
					}
				}

				foreach (var value in CacheManager.StackAbilityMasterData[data.id+""]) {
					
					// Thresholds at or below the current Stack are skipped, so only upcoming
					// rewards are listed. For example, with Stack 5 and thresholds 3, 5 and 10,
					// only 10 gets a row.
					if (value.Value.stack <= StackAbility.Stack) {
						continue;
					}
						
					GameObject text02 = (GameObject)Instantiate (StackDetailText02Pre);
					text02.transform.SetParent (Content.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform (text02);

					Transform[] text02t = text02.GetComponentsInChildren<Transform> (true);

					foreach (Transform t in text02t) {
						if (t.name == "StackValueText") {
							t.GetComponent<Text> ().text = value.Value.stack + "";
						} else if (t.name == "DetailText") {
							Text reward = t.GetComponent<Text> ();
							if (value.Value.ability1 != 0) {
								reward.text = CacheManager.EnchantMasterData [value.Value.ability1 + ""].enchant_comment;
							}
							if (value.Value.ability2 != 0) {
								reward.text += "\n" + CacheManager.EnchantMasterData [value.Value.ability2 + ""].enchant_comment;
							}
							if (value.Value.ability3 != 0) {
								reward.text += "\n" + CacheManager.EnchantMasterData [value.Value.ability3 + ""].enchant_comment;
							}
						}
					}
				}

			} else {

				// Without an active ability, every threshold is listed regardless of Stack.
				foreach (var value in CacheManager.StackAbilityMasterData[data.id+""]) {

					GameObject text02 = (GameObject)Instantiate (StackDetailText02Pre);
					text02.transform.SetParent (Content.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform (text02);

					Transform[] text02t = text02.GetComponentsInChildren<Transform> (true);

					foreach (Transform t in text02t) {
						if (t.name == "StackValueText") {
							t.GetComponent<Text> ().text = value.Value.stack + "";
						} else if (t.name == "DetailText") {
							Text reward = t.GetComponent<Text> ();
							if (value.Value.ability1 != 0) {
								reward.text = CacheManager.EnchantMasterData [value.Value.ability1 + ""].enchant_comment;
							}
							if (value.Value.ability2 != 0) {
								reward.text += "\n" + CacheManager.EnchantMasterData [value.Value.ability2 + ""].enchant_comment;
							}
							if (value.Value.ability3 != 0) {
								reward.text += "\n" + CacheManager.EnchantMasterData [value.Value.ability3 + ""].enchant_comment;
							}
						}
					}
				}
			}
		}

		// At most one indicator is switched on; neither is switched off, so the prefab's initial
		// state decides the other.
		if (OnImage != null && StackAbility.abilityDM != null) {
			OnImage.SetActive (true);
		} else if (OffImage != null && StackAbility.abilityDM == null) {
			OffImage.SetActive (true);
		}

        // Started by its string name, so renaming the coroutine method requires changing this
        // string too.
        StartCoroutine("WaitScrollBar");
	}

    /// <summary>
    /// Disables the detail scroll view for 0.125 s and stops its motion before and after the pause,
    /// so rows instantiated in Init do not set it moving. It then sets the scrollbar to value 1.
    /// </summary>
    IEnumerator WaitScrollBar(){
        if(DetailScrollRect != null) {
            DetailScrollRect.StopMovement();
            DetailScrollRect.enabled = false;
        }
        yield return new WaitForSeconds(0.125f);

        if(DetailScrollRect != null) {
            DetailScrollRect.enabled = true;
            DetailScrollRect.StopMovement();
        }

        if(DetailScrollbar != null) {
            DetailScrollbar.value = 1.0f;
        }
    }

	/// <summary>
	/// Opens a new copy of the detail popup on the UI canvas each time it runs; no existing popup
	/// is checked for.
	/// </summary>
	void InstanceStackDetailPopup() {
		GameObject popup = (GameObject)Instantiate (StackDetailPopupPre);
		popup.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager> .Instance.InitRectTransform (popup);

		StackIconController controller = popup.GetComponent<StackIconController>();
		// The popup receives the same StackAbility reference, and its own Init then builds the
		// detail layout from whichever fields that prefab has set.
		controller.StackAbility = this.StackAbility;
		controller.Init ();

		// IconPopup
		IconPopup pop = popup.GetComponent<IconPopup>();

		// OK
		pop.positiveBtn.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				// Back input is disabled while the close animation plays so a second close cannot
				// start. The handler registered for the back button is removed here because
				// closing with OK never runs it. This subscription is added to the icon, not the
				// popup; First() ends it after the first tap.
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				// Destroying the popup and re-enabling back input both wait for the PopupFlag
				// close animation to finish.
				pop.closeAnim.WaitBooleanEndEvent("PopupFlag", false,() => {
					Destroy(popup);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			})
			.AddTo(this);

		// AndroidBack
		Singleton<BackButtonManager>.Instance.SetEvent(this,()=>{
			// Back-button close follows the same path as OK: input is disabled, the close
			// animation plays, then the popup is destroyed and input is re-enabled.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			pop.closeAnim.WaitBooleanEndEvent("PopupFlag", false,() => {
				Destroy(popup);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});
	}






}
