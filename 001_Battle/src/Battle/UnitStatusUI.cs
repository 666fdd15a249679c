/*
 * Drives one unit's status panel in battle: HP bar with a trailing red bar, ult gauge and standby
 * visuals, face tint, chat bubble and a vertical slide. Each visual write goes to both UnitUI
 * entries in UnitUIObj, and ChengeUnitType shows whichever entry's type matches. SetViewID binds
 * the view id and the click callback and should run first. SetHP and SetUltGauge then update
 * shared state (hp_Value, hpValue, ultValue, ultFlick), which Update reads each frame to keep the
 * standby arrow in step with UltManager and BattleManager. Touches on unitbutton go to SettingUlt,
 * Cancelult or LongTapAction, and a queued ult runs in the UltStartCpu coroutine.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	public class UnitStatusUI : MonoBehaviour
	{
		public UnitStatusButton unitbutton;

		public Animator ULTFlickAnima;

		public Animator PushAnima;

		public GameObject PlayerChangeEffect;

		public bool COMUnit;

		public bool Myunit;

		public float delayTime = 10f;

		/// <summary>
		/// Fraction shown on the red trailing slider. It is raised at once on heal and lowered only
		/// gradually by SetHPRedCoroutine.
		/// </summary>
		private float hpRed;

		private int View_id;

		private UnityEngine.Events.UnityAction<int> Action;

		private IEnumerator HPCoroutine;

		/// <summary>
		/// Last absolute HP passed to SetHP. Zero makes every input listener in Awake ignore
		/// clicks, long taps and flicks.
		/// </summary>
		private int hp_Value;

		private int animaflag01;

		/// <summary>
		/// Mirrors the UnitState02Flag value set by SetHP: 1 when the ratio is above 20, 2 when
		/// low. StatusAnimation keeps looping while it is 2.
		/// </summary>
		private int animaflag02;

		private IEnumerator AnimaFlag01Coroutine;

		private IEnumerator AnimaFlag02Coroutine;

		private IEnumerator UltCoroutine;

		public int MyNumber;

		public UnitBuffDebuff BuffdebuffUI;

		public GameObject MoveObj;

		public UnitUI[] UnitUIObj;

		/// <summary>
		/// Set when an ult is queued by flick. Update clears it, together with the flick animator
		/// bools, once MoveObj reaches local x 270.
		/// </summary>
		private bool flick;

		/// <summary>
		/// Requested by SetInit and consumed by the next Update that finds both the ally actor and
		/// the local actor.
		/// </summary>
		private bool Init;

		/// <summary>
		/// True while this unit's ult is queued or in standby. While it is set, SetUltGauge ignores
		/// full-gauge updates so the standby look is kept.
		/// </summary>
		private bool ultFlick;

		/// <summary>
		/// HP ratio from 0 to 1, equal to SetHP's percent divided by 100.
		/// </summary>
		private float hpValue;

		/// <summary>
		/// Ult gauge from 0 to 1; 1 or more means the ult is ready.
		/// </summary>
		private float ultValue;

		private Color chatColor;

		private Color chatTextColor;

		private UIType nowtype;

		/// <summary>
		/// Runs nothing until both this panel's ally actor and the local actor exist, so no branch
		/// below can see a null actor.
		/// </summary>
		private void Update()
		{
			if (PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(View_id) == null)
			{
				return;
			}
			if (PhotonSingleton<BattleManager>.Instance.MyActor == null)
			{
				return;
			}
			if (flick && MoveObj.transform.localPosition.x >= 270f)
			{
				flick = false;
				if (ULTFlickAnima != null)
				{
					ULTFlickAnima.SetBool("UltBtnFlag02", false);
				}
				if (PushAnima != null)
				{
					PushAnima.SetBool("UltBtnFlag01", false);
				}
			}
			// Replays stored values once. SetHP gets the ratio back as a percent, so hpValue 0.45
			// becomes 45, and the red bar is then snapped to the HP bar.
			if (Init)
			{
				SetHP(hp_Value, (int)(hpValue * 100f));
				SetUltGauge((int)(ultValue * 100f));
				InitHPRedSlider();
				Init = false;
			}
			// Runs once no ult coroutine, no global ult and no queued ults remain. It ends a
			// finished standby and shows the full gauge again if it is still full.
			if (UltCoroutine == null && !PhotonSingleton<BattleManager>.Instance.InUlt && ultFlick && PhotonSingleton<UltManager>.Instance.GetCount() == 0)
			{
				ultFlick = false;
				SetUIULTArrow((Myunit ? true : false));
				SetUIULTStandby(false);
				if (ultValue >= 1f)
				{
					SetUltGauge(100);
				}
			}
			// During a global ult, a unit listed in UltManager shows standby. Any other unit shows
			// the arrow only when its gauge is full and Myunit is set.
			if (PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				if (PhotonSingleton<UltManager>.Instance.GetInlistViewID(View_id))
				{
					SetUIULTArrow(false);
					SetUIULTStandby(true);
					ultFlick = true;
				}
				else
				{
					SetUIULTArrow((ultValue >= 1f && Myunit ? true : false));
					SetUIULTStandby(false);
					ultFlick = false;
				}
			}
		}

		private void Awake()
		{
			// A click selects the unit only while the battle is running and the unit has HP left.
			unitbutton.onClick.AddListener(delegate
			{
				if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
				{
					return;
				}
				if (hp_Value > 0)
				{
					UnitStatusClick();
				}
			});
			// The long-tap, flick, no-flick and exit handlers are attached only when ULTFlickAnima
			// is assigned. They ignore the local player's own panel, and after battle end a flick
			// only cancels.
			if (!(ULTFlickAnima == null))
			{
				unitbutton.onLongtap.AsObservable().Subscribe(delegate
				{
					if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
					{
						return;
					}
					if (hp_Value > 0 && View_id != PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID)
					{
						LongTapAction();
					}
				});
				unitbutton.onFlick.AddListener(delegate
				{
					if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
					{
						Cancelult();
					}
					else if (hp_Value > 0 && View_id != PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID)
					{
						SettingUlt();
					}
				});
				unitbutton.noFlick.AddListener(delegate
				{
					if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
					{
						Cancelult();
					}
					else if (hp_Value > 0 && View_id != PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID)
					{
						Cancelult();
					}
				});
				unitbutton.onExit.AddListener(delegate
				{
					Cancelult();
				});
			}
		}

		public void SetInit()
		{
			Init = true;
		}

		public void SetName(string name)
		{
			SetUIUnitName(name);
		}

		public void SetPlayerName(string nama)
		{
			SetUIUserName(nama);
		}

		public void SetFaceImage(Texture2D tex)
		{
			SetUIFaceImage(tex);
		}

		public void InitHP(int hpValue, int maxHp)
		{
			SetUIHPText(hpValue.ToString());
		}

		/// <summary>
		/// HpRatio is a percent from 0 to 100. Above 20 it restores the normal face. From just
		/// above 0 up to 20 it switches to the low-HP state and starts the pulsing tint only if
		/// that tint is not already running.
		/// </summary>
		public void SetHP(int HPValue, float HpRatio)
		{
			if (HpRatio > 20f)
			{
				if (AnimaFlag02Coroutine != null)
				{
					StopCoroutine(AnimaFlag02Coroutine);
				}
				AnimaFlag02Coroutine = null;
				SetUIFaceImageColor(Color.white);
				PushAnima.SetInteger("UnitState02Flag", 1);
				animaflag02 = 1;
				SetUIFaceImageBW(0f);
				// hp_Value still holds the previous HP here, so this detects a revival from 0
				// while the gauge is full and brings back the ult visuals.
				if (ultValue >= 1f && hp_Value == 0)
				{
					if (View_id != PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID)
					{
						PushAnima.SetBool("UltBtnActiveFlag", true);
					}
					else
					{
						Singleton<BattleUIController>.Instance.SetULTButtonActive(true, 100);
					}
					SetUIULTArrow((Myunit ? true : false));
					SetUINormalEffect(false);
					SetUIULTEffect(true);
					SetUIUlTGaugeEffect(true);
				}
			}
			else if (HpRatio != 0f)
			{
				PushAnima.SetInteger("UnitState02Flag", 2);
				animaflag02 = 2;
				if (base.gameObject.GetActive() && AnimaFlag02Coroutine == null)
				{
					AnimaFlag02Coroutine = StatusAnimation();
					StartCoroutine(AnimaFlag02Coroutine);
				}
			}
			SetUIHPText(HPValue.ToString());
			// Plays a one-shot flash: 3 when HP rose or stayed the same and is positive, 2
			// otherwise. For example, 500 to 300 gives MomentAnimation(2). It is skipped during
			// Init and when the old or new HP is 1.
			if (animaflag02 != 3 && base.gameObject.GetActive() && !Init && hp_Value != 1 && HPValue != 1)
			{
				if (AnimaFlag01Coroutine != null)
				{
					StopCoroutine(AnimaFlag01Coroutine);
				}
				AnimaFlag01Coroutine = null;
				if (hp_Value <= HPValue && 0 < HPValue)
				{
					AnimaFlag01Coroutine = MomentAnimation(3);
				}
				else
				{
					AnimaFlag01Coroutine = MomentAnimation(2);
				}
				StartCoroutine(AnimaFlag01Coroutine);
			}
			hp_Value = HPValue;
			hpValue = HpRatio / 100f;
			SetUIHP(hpValue);
			// On heal the red bar jumps up at once. On damage it stays in place, and SetHP itself
			// starts its drain through SetHPRed only when HP reaches 0.
			if (hpValue > hpRed)
			{
				hpRed = hpValue;
				SetUIHPRed(hpRed);
			}
			else if (HPValue == 0)
			{
				SetHPRed();
				if (AnimaFlag02Coroutine != null)
				{
					StopCoroutine(AnimaFlag02Coroutine);
				}
				AnimaFlag02Coroutine = null;
				SetUIFaceImageColor(Color.white);
				PushAnima.SetInteger("UnitState02Flag", 3);
				SetUIFaceImageBW(0.6f);
				if (PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID == View_id)
				{
					Singleton<BattleUIController>.Instance.SetULTButtonActive(false, (int)(ultValue * 100f));
				}
				SetUINormalEffect(true);
				SetUIULTEffect(false);
				SetUIUlTGaugeEffect(false);
				if (UltCoroutine != null)
				{
					StopCoroutine(UltCoroutine);
				}
				UltCoroutine = null;
				ultFlick = false;
				if (ULTFlickAnima != null)
				{
					PushAnima.SetBool("UltBtnActiveFlag", false);
				}
				SetUIULTArrow((Myunit ? true : false));
				SetUIULTStandby(false);
				Cancelult();
				if (PhotonSingleton<BattleManager>.Instance.MyActor.FocusingAllyViewID == View_id)
				{
					Action(0);
				}
			}
		}

		public void InitHPRedSlider()
		{
			hpRed = hpValue;
			SetUIHPRed(hpRed);
		}

		public void SetHPRed()
		{
			if (!base.gameObject.GetActive())
			{
				return;
			}
			if (HPCoroutine != null)
			{
				StopCoroutine(HPCoroutine);
			}
			HPCoroutine = SetHPRedCoroutine();
			StartCoroutine(HPCoroutine);
		}

		/// <summary>
		/// Lowers the red bar by one sixtieth of the starting gap per wait. For example, red 0.8
		/// and HP 0.2 give steps of 0.01, about 60 steps. The value is read back from the slider
		/// after each step.
		/// </summary>
		private IEnumerator SetHPRedCoroutine()
		{
			hpRed = GetUIHPRed();
			float amount = (hpRed - hpValue) / 60f;
			while (hpRed > hpValue)
			{
				SetUIHPRed(hpRed - amount);
				yield return Waits.Wait;
				hpRed = GetUIHPRed();
			}
			hpRed = hpValue;
			SetUIHPRed(hpRed);
		}

		/// <summary>
		/// Pulses the green and blue channels every 0.1 s in steps of 8. From 105 they fall to 49,
		/// flip, rise to 113 and flip again, so the tint swings between about 49/255 and 113/255.
		/// </summary>
		private IEnumerator StatusAnimation()
		{
			float time = 0.1f;
			float col = 105f;
			float changeColor = -8f;
			while (animaflag02 == 2)
			{
				SetUIFaceImageColor(new Color(1f, col / 255f, col / 255f));
				yield return new WaitForSeconds(time);
				col += changeColor;
				if (col > 105f || col < 50f)
				{
					changeColor = 0f - changeColor;
				}
			}
		}

		/// <summary>
		/// Pulses UnitState01Flag to 1, then to num. It waits until the state on animator layer 2
		/// reaches normalizedTime 1, then resets the flag to 1.
		/// </summary>
		private IEnumerator MomentAnimation(int num)
		{
			PushAnima.SetInteger("UnitState01Flag", 1);
			yield return Waits.Wait;
			PushAnima.SetInteger("UnitState01Flag", num);
			yield return Waits.Wait;
			AnimatorStateInfo state = PushAnima.GetCurrentAnimatorStateInfo(2);
			while (state.normalizedTime < 1f)
			{
				yield return Waits.Wait;
				state = PushAnima.GetCurrentAnimatorStateInfo(2);
			}
			PushAnima.SetInteger("UnitState01Flag", 1);
			AnimaFlag01Coroutine = null;
		}

		/// <summary>
		/// UltValue is a percent, so 75 gives ultValue 0.75. A value below 100, or zero HP, gives
		/// the normal look. A full gauge shows the ult effects, with the arrow only when both
		/// Myunit and COMUnit are set. The local actor's own button is kept in step as well.
		/// </summary>
		public void SetUltGauge(int UltValue)
		{
			if (ultFlick && UltValue >= 100)
			{
				return;
			}
			ultValue = (float)UltValue * 0.01f;
			SetUIUltGauge((float)UltValue * 0.01f);
			ultFlick = false;
			if (UltValue < 100 || hpValue == 0f)
			{
				if (PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID == View_id)
				{
					Singleton<BattleUIController>.Instance.SetULTButtonActive(false, UltValue);
				}
				SetUINormalEffect(true);
				SetUIULTEffect(false);
				SetUIUlTGaugeEffect(false);
				if (ULTFlickAnima != null)
				{
					PushAnima.SetBool("UltBtnActiveFlag", false);
				}
				SetUIULTArrow((Myunit ? true : false));
				SetUIULTStandby(false);
			}
			else if (COMUnit && Myunit)
			{
				SetUIULTArrow(true);
				SetUINormalEffect(false);
				SetUIULTEffect(true);
				SetUIUlTGaugeEffect(true);
				if (ULTFlickAnima != null)
				{
					PushAnima.SetBool("UltBtnActiveFlag", true);
				}
				if (PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID == View_id)
				{
					Singleton<BattleUIController>.Instance.SetULTButtonActive(true, UltValue);
				}
			}
			else
			{
				SetUIULTArrow(false);
				SetUINormalEffect(false);
				SetUIULTEffect(true);
				SetUIUlTGaugeEffect(true);
				if (ULTFlickAnima != null)
				{
					PushAnima.SetBool("UltBtnActiveFlag", true);
				}
				if (PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID == View_id)
				{
					Singleton<BattleUIController>.Instance.SetULTButtonActive(true, UltValue);
				}
			}
		}

		private void UnitStatusClick()
		{
			if (Action != null && hp_Value > 0)
			{
				Action(View_id);
			}
		}

		/// <summary>
		/// Activates the panel. The local actor's own view id gets the MyUnit layout and every
		/// other id gets OtherUnit.
		/// </summary>
		public void SetViewID(int id, UnityEngine.Events.UnityAction<int> action)
		{
			View_id = id;
			Action = action;
			base.gameObject.SetActive(true);
			ChengeUnitType((PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID != View_id) ? UIType.OtherUnit : UIType.MyUnit);
		}

		/// <summary>
		/// Broadcast-style: each panel shows the select icon only if the id is its own and is not
		/// the local actor's.
		/// </summary>
		public void ActiveTargetIcon(int id)
		{
			if (id == View_id && id != PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID)
			{
				SetUISelectIcon(true);
				PushAnima.SetBool("SelectUnitFlag", true);
			}
			else
			{
				SetUISelectIcon(false);
				PushAnima.SetBool("SelectUnitFlag", false);
			}
		}

		/// <summary>
		/// Queues an ult by flick only for a controllable unit with a full gauge during battle. In
		/// tutorial battle 3 it is allowed only at the CecilUltStandBy step. A missing, paralysed
		/// or IsHaritsuke actor, or an ult that is already queued, ends in Cancelult(true) instead.
		/// </summary>
		public void SettingUlt()
		{
			if (!Myunit || !COMUnit)
			{
				return;
			}
			if (ultValue < 1f)
			{
				return;
			}
			if (!PhotonSingleton<BattleManager>.Instance.InBattle)
			{
				Cancelult();
				return;
			}
			if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle3())
			{
				if (Singleton<BattleTutorialManager>.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.CecilUltStandBy)
				{
					Singleton<BattleTutorialManager>.Instance.Battle3SystemMessage8();
				}
				else
				{
					return;
				}
			}
			Actor allyActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(View_id);
			if (allyActor != null && !allyActor.Status.HasStatusAilment(StatusAilment.Paralysis) && !allyActor.IsHaritsuke && !ultFlick)
			{
				ULTFlickAnima.SetBool("FlickTrigger", true);
				ultFlick = true;
				SetUIULTArrow(false);
				SetUIULTStandby(true);
				if (ULTFlickAnima != null)
				{
					PushAnima.SetBool("UltBtnActiveFlag", true);
				}
				flick = true;
				CoolUlt();
			}
			else
			{
				Cancelult(true);
			}
		}

		/// <summary>
		/// With inStandby set and a full gauge, this unqueues the ult, stops its coroutine and
		/// tells UltManager. The flick animator bools are lowered in every case.
		/// </summary>
		public void Cancelult(bool inStandby = false)
		{
			if (ultValue >= 1f && inStandby)
			{
				ultFlick = false;
				SetUIULTArrow(true);
				SetUIULTStandby(false);
				// ultFlick is cleared on the line above first, otherwise SetUltGauge would ignore
				// this full value.
				SetUltGauge(100);
				if (UltCoroutine != null)
				{
					StopCoroutine(UltCoroutine);
				}
				UltCoroutine = null;
				PhotonSingleton<UltManager>.Instance.Cancelult(View_id);
			}
			if (ULTFlickAnima != null)
			{
				ULTFlickAnima.SetBool("UltBtnFlag02", false);
			}
			if (PushAnima != null)
			{
				PushAnima.SetBool("UltBtnFlag01", false);
			}
		}

		/// <summary>
		/// Restarts UltStartCpu, replacing any wait already in progress.
		/// </summary>
		public void CoolUlt()
		{
			if (UltCoroutine != null)
			{
				StopCoroutine(UltCoroutine);
			}
			UltCoroutine = UltStartCpu();
			StartCoroutine(UltCoroutine);
		}

		/// <summary>
		/// Acts only while the GameObject is active. When inactive, UltCoroutine keeps its
		/// reference.
		/// </summary>
		public void StopUltCoroutine()
		{
			if (base.gameObject.GetActive())
			{
				if (UltCoroutine != null)
				{
					StopCoroutine(UltCoroutine);
				}
				UltCoroutine = null;
			}
		}

		public void CoolUltForUnityEditor()
		{
			if (UltCoroutine != null)
			{
				StopCoroutine(UltCoroutine);
			}
			UltCoroutine = UltStartCpu();
			StartCoroutine(UltCoroutine);
		}

		/// <summary>
		/// Polls each wait until a global ult starts or the unit can cast, then issues Command.Ult.
		/// If the battle ends first, it clears the queue and restores the full gauge instead.
		/// </summary>
		private IEnumerator UltStartCpu()
		{
			AllyActor unit = (AllyActor)PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(View_id);
			if (unit != null)
			{
				while (unit != null && !PhotonSingleton<BattleManager>.Instance.InUlt && !unit.CanCastUlt())
				{
					if (!PhotonSingleton<BattleManager>.Instance.InBattle)
					{
						ultFlick = false;
						SetUltGauge(100);
						UltCoroutine = null;
						yield break;
					}
					yield return Waits.Wait;
				}
				if (unit != null)
				{
					unit.Action(Command.Ult);
				}
			}
			UltCoroutine = null;
		}

		/// <summary>
		/// Re-runs SetUltGauge so the arrow and effects follow the new ownership.
		/// </summary>
		public void SetMyunit(bool myUnit)
		{
			Myunit = myUnit;
			SetUltGauge((int)(ultValue * 100f));
		}

		/// <summary>
		/// Wraps the message at 24 characters per line. For example, 50 characters become 24, a
		/// newline, 24, a newline and 2. Stopping WaitDisable by name cancels an earlier bubble's
		/// fade, which works because that fade is also started by name.
		/// </summary>
		public void SetMessage(string mes, Color32 color)
		{
			SetUIChatObj(true);
			SetUIChatColor(Color.white);
			StopCoroutine("WaitDisable");
			chatColor = Color.white;
			chatTextColor = color;
			float lineLength = mes.Length;
			if (lineLength > 24f)
			{
				lineLength = 24f;
			}
			int lineCharCount = 0;
			int lineCount = 1;
			string text = string.Empty;
			for (int i = 0; i < mes.Length; i++)
			{
				if (lineCharCount < 24)
				{
					text += mes[i];
					lineCharCount++;
				}
				else
				{
					text += "\n";
					text += mes[i];
					lineCount++;
					lineCharCount = 1;
				}
			}
			SetUIChatText(text);
			StartCoroutine(Coroutine(color));
		}

		/// <summary>
		/// Waits one frame before applying the text colour and starting the fade.
		/// </summary>
		private IEnumerator Coroutine(Color32 color)
		{
			yield return 0;
			SetUIChatTextColor(color);
			StartCoroutine("WaitDisable");
		}

		/// <summary>
		/// Waits delayTime real seconds, then fades each frame. The bubble loses 0.8/delayTime
		/// alpha and the text loses 1/delayTime, until the bubble alpha drops to 0. With delayTime
		/// 10 the bubble loses 0.08 per frame and hides after 13 frames.
		/// </summary>
		private IEnumerator WaitDisable()
		{
			float StartTime = Time.realtimeSinceStartup;
			float redu = 0.8f / delayTime;
			float tRedu = 1f / delayTime;
			while (Time.realtimeSinceStartup - StartTime < delayTime)
			{
				yield return 0;
			}
			while (chatColor.a > 0f)
			{
				chatColor = new Color(chatColor.r, chatColor.g, chatColor.b, chatColor.a - redu);
				SetUIChatColor(chatColor);
				chatTextColor = new Color(chatTextColor.r, chatTextColor.g, chatTextColor.b, chatTextColor.a - tRedu);
				SetUIChatTextColor(chatTextColor);
				yield return 0;
			}
			SetUIChatObj(false);
		}

		public void SetBuffDebuff(int viewid)
		{
			BuffdebuffUI.Init(viewid, false);
		}

		public void LongTapAction()
		{
			if (Myunit && COMUnit && !(ultValue < 1f) && !ultFlick)
			{
				if (ULTFlickAnima != null)
				{
					ULTFlickAnima.SetBool("UltBtnFlag02", true);
				}
				if (PushAnima != null)
				{
					PushAnima.SetBool("UltBtnFlag01", true);
				}
			}
		}

		public void SetConnectionImage(bool flag)
		{
			SetUIConnectionState(flag);
		}

		public void SetNameImageColor(Color color)
		{
			SetUINameImageColor(color);
		}

		public void SetJobImage(Texture texture)
		{
			SetUIJobImage(texture);
		}

		/// <summary>
		/// Started by name so that the StopCoroutine call above can cancel a move still in
		/// progress.
		/// </summary>
		public void UnitUIMove(float position_y)
		{
			StopCoroutine("UIMoveCoroutine");
			StartCoroutine("UIMoveCoroutine", position_y);
		}

		/// <summary>
		/// Slides the panel's y to endPosition over 0.2 s, then snaps exactly to the end.
		/// </summary>
		private IEnumerator UIMoveCoroutine(float endPosition)
		{
			float time = 0f;
			float endtime = 0.2f;
			float startposition = base.transform.localPosition.y;
			while (time < endtime)
			{
				yield return Waits.Wait;
				base.transform.localPosition = Move(time, endtime, startposition, endPosition);
				time += Time.deltaTime;
			}
			base.transform.localPosition = Move(endtime, endtime, startposition, endPosition);
		}

		/// <summary>
		/// Keeps the current x and interpolates only y. Vector2.Lerp clamps time/endtime to 1.
		/// </summary>
		private Vector2 Move(float time, float endtime, float startPosition_y, float endPosition_y)
		{
			Vector2 position = new Vector2(base.transform.localPosition.x, startPosition_y);
			Vector2 endposition = new Vector2(base.transform.localPosition.x, endPosition_y);
			return Vector2.Lerp(position, endposition, time / endtime);
		}

		/// <summary>
		/// The effect is parented as the first sibling so it draws behind the panel's content, and
		/// it is destroyed after 1 s. Its trigger name depends on the current layout.
		/// </summary>
		public void CreatePlayerChangeEffect()
		{
			GameObject effect = UnityEngine.Object.Instantiate(PlayerChangeEffect);
			effect.transform.SetParent(base.transform);
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localScale = Vector3.one;
			effect.transform.localRotation = Quaternion.identity;
			effect.transform.SetAsFirstSibling();
			string stateName = ((nowtype != UIType.MyUnit) ? "StatusSmall" : "StatusLarge");
			effect.GetComponent<Animator>().SetTrigger(stateName);
			UnityEngine.Object.Destroy(effect, 1f);
		}

		public bool GetUltFlick()
		{
			return ultFlick;
		}

		/// <summary>
		/// Only the first two UnitUIObj entries are used. Each entry is shown only when its type
		/// equals the requested one.
		/// </summary>
		public void ChengeUnitType(UIType type)
		{
			nowtype = type;
			UnitUIObj[0].gameObject.SetActive((type == UnitUIObj[0].type) ? true : false);
			UnitUIObj[1].gameObject.SetActive((type == UnitUIObj[1].type) ? true : false);
		}

		private void SetUIHP(float hp)
		{
			UnitUIObj[0].HP.value = hp;
			UnitUIObj[1].HP.value = hp;
		}

		private float GetUIHPRed()
		{
			return UnitUIObj[0].HPRed.value;
		}

		private void SetUIHPRed(float hpRed)
		{
			UnitUIObj[0].HPRed.value = hpRed;
			UnitUIObj[1].HPRed.value = hpRed;
		}

		private void SetUIHPText(string hp)
		{
			UnitUIObj[0].HPText.text = hp;
			UnitUIObj[1].HPText.text = hp;
		}

		private void SetUIUltGauge(float Ougi)
		{
			UnitUIObj[0].Ougi.value = Ougi;
			UnitUIObj[1].Ougi.value = Ougi;
		}

		private void SetUIUserName(string userName)
		{
			UnitUIObj[0].UserName.text = userName;
			UnitUIObj[1].UserName.text = userName;
		}

		private void SetUIUnitName(string unitName)
		{
			UnitUIObj[0].UnitName.text = unitName;
			UnitUIObj[1].UnitName.text = unitName;
		}

		private void SetUIJobImage(Texture texture)
		{
			if (texture == null)
			{
				UnitUIObj[0].JobIcon.color = Color.clear;
				UnitUIObj[1].JobIcon.color = Color.clear;
			}
			else
			{
				UnitUIObj[0].JobIcon.color = Color.white;
				UnitUIObj[1].JobIcon.color = Color.white;
			}
			UnitUIObj[0].JobIcon.texture = texture;
			UnitUIObj[1].JobIcon.texture = texture;
		}

		private void SetUIFaceImage(Texture texture)
		{
			UnitUIObj[0].UnitFaceIcon.texture = texture;
			UnitUIObj[1].UnitFaceIcon.texture = texture;
		}

		/// <summary>
		/// When both entries share one material, the second SetColor is skipped because it would
		/// repeat the first.
		/// </summary>
		private void SetUIFaceImageColor(Color color)
		{
			UnitUIObj[0].UnitFaceIcon.material.SetColor("_Color", color);
			if (UnitUIObj[0].UnitFaceIcon.material != UnitUIObj[1].UnitFaceIcon.material)
			{
				UnitUIObj[1].UnitFaceIcon.material.SetColor("_Color", color);
			}
		}

		private void SetUIFaceImageBW(float value)
		{
			UnitUIObj[0].UnitFaceIcon.material.SetFloat("_BWFlg", value);
			if (UnitUIObj[0].UnitFaceIcon.material != UnitUIObj[1].UnitFaceIcon.material)
			{
				UnitUIObj[1].UnitFaceIcon.material.SetFloat("_BWFlg", value);
			}
		}

		private void SetUINameImageColor(Color color)
		{
			UnitUIObj[0].NameImage.color = color;
			UnitUIObj[1].NameImage.color = color;
		}

		private void SetUISelectIcon(bool flag)
		{
			UnitUIObj[0].SelectIcon.SetActive(flag);
			UnitUIObj[1].SelectIcon.SetActive(flag);
		}

		private void SetUIChatObj(bool isActive)
		{
			UnitUIObj[0].ChatObj.gameObject.SetActive(isActive);
			UnitUIObj[1].ChatObj.gameObject.SetActive(isActive);
			UnitUIObj[0].ChatText.gameObject.SetActive(isActive);
			UnitUIObj[1].ChatText.gameObject.SetActive(isActive);
		}

		private void SetUIChatColor(Color Image)
		{
			UnitUIObj[0].ChatObj.color = Image;
			UnitUIObj[1].ChatObj.color = Image;
		}

		private void SetUIChatTextColor(Color text)
		{
			UnitUIObj[0].ChatText.color = text;
			UnitUIObj[1].ChatText.color = text;
		}

		private void SetUIChatText(string text)
		{
			UnitUIObj[0].ChatText.text = text;
			UnitUIObj[1].ChatText.text = text;
		}

		/// <summary>
		/// Unlike the effect setters below, this tolerates entries with no arrow assigned.
		/// </summary>
		private void SetUIULTArrow(bool isActive)
		{
			if (UnitUIObj[0].UltArrow != null)
			{
				UnitUIObj[0].UltArrow.SetActive(isActive);
			}
			if (UnitUIObj[1].UltArrow != null)
			{
				UnitUIObj[1].UltArrow.SetActive(isActive);
			}
		}

		private void SetUIULTStandby(bool isActive)
		{
			if (UnitUIObj[0].UltStandby != null)
			{
				UnitUIObj[0].UltStandby.SetActive(isActive);
			}
			if (UnitUIObj[1].UltStandby != null)
			{
				UnitUIObj[1].UltStandby.SetActive(isActive);
			}
		}

		private void SetUIConnectionState(bool isActive)
		{
			if (UnitUIObj[0].ConnectionState != null)
			{
				UnitUIObj[0].ConnectionState.SetActive(isActive);
			}
			if (UnitUIObj[1].ConnectionState != null)
			{
				UnitUIObj[1].ConnectionState.SetActive(isActive);
			}
		}

		private void SetUINormalEffect(bool isActive)
		{
			UnitUIObj[0].NormalEffect.SetActive(isActive);
			UnitUIObj[1].NormalEffect.SetActive(isActive);
		}

		private void SetUIULTEffect(bool isActive)
		{
			UnitUIObj[0].ULTEffect.SetActive(isActive);
			UnitUIObj[1].ULTEffect.SetActive(isActive);
		}

		private void SetUIUlTGaugeEffect(bool isActive)
		{
			UnitUIObj[0].UlTGaugeEffect.SetActive(isActive);
			UnitUIObj[1].UlTGaugeEffect.SetActive(isActive);
		}

		public enum UIType
		{
			MyUnit = 0,
			OtherUnit = 1,
			NpcUnit = 2
		}
	}
}
