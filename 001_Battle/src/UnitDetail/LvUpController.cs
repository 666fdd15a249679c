using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine.EventSystems;

namespace UnitDetail
{
	public class LvUpController : MonoBehaviourCustom
	{
		public GameObject LvUpEffectPrefab;
		public GameObject LvUpParamEffectPrefab;

		public GameObject ResultPopupSkill;
		public GameObject ResultPopupAbility;

		public Button LvUpStartButton;

		public Button ResultPopupSkillButton;
		public Button ResultPopupAbilitytButton;

		public Text ExpectationLvText;
		public Text ExpectationExpText;

		public Text MaxLevel;
		public Text NowHp;
		public Text NowAtk;
		public Text NowAgl;

		public Text SkillBaseText;
		public Text SkillNameText;
		public Text AbilityNameText;
		public Text AbilityEZffectText;

		public Slider ExpSlider;
		public Slider NextExpSlider;

		public LvUpItemChoiser lvUpItemChoiser;
		public LvUpUnitModelLoader modelLoader;

		public UserUnitData userUnit;
		public UserUnitData lvUpUserUnit;

		private UnitDetailManager UDM;
		private int previousLv;
		private int beforeNecessaryExp;
		private int oldCalcLevel;

		private UnitUnlockDataModel previousUnitUnlock;
		private List<int> previousCommandList = new List<int>();

		private List<string> resultGetSkill = new List<string>();
		private List<string> resultUpGradeSkill = new List<string>();
		private List<string> resultPopupAbilityStr = new List<string>();
		private List<string> resultPopupAbilityEffect = new List<string>();
		private List<int> skillList = new List<int>();

		private GameObject lvUpEffect;
		private GameObject lvUpParam;

		public bool canStart = true;

		public GameObject PopupObject
		{
			get;
			private set;
		}
		public GameObject CheckPopupObject
		{
			get;
			private set;
		}
		#region UNITY_CALLBACKS

		// Use this for initialization
		void Awake ()
		{
			UDM = gameObject.GetComponent<UnitDetailManager>();
			lvUpUserUnit = new UserUnitData();
			
			#if UNITY_EDITOR
			if (LvUpEffectPrefab == null)
			{
				Debug.LogError("LvUpEffectPrefabをセットしてください。");
			}
			if (LvUpParamEffectPrefab == null)
			{
				Debug.LogError("LvUpParamEffectPrefabをセットしてください。");
			}
			if (ResultPopupSkill == null)
			{
				Debug.LogError("ResultPopupSkillをセットしてください。");
			}
			if (ResultPopupAbility == null)
			{
				Debug.LogError("ResultPopupAbilityをセットしてください。");
			}
			if (LvUpStartButton == null)
			{
				Debug.LogError("LvUpStartButtonをセットしてください。");
			}
			if (ResultPopupSkillButton == null)
			{
				Debug.LogError("ResultPopupSkillButtonをセットしてください。");
			}
			if (ResultPopupAbilitytButton == null)
			{
				Debug.LogError("ResultPopupAbilitytButtonをセットしてください。");
			}
			if (ExpectationLvText == null)
			{
				Debug.LogError("ExpectationLvTextをセットしてください。");
			}
			if (ExpectationExpText == null)
			{
				Debug.LogError("ExpectationExpTextをセットしてください。");
			}
			if (MaxLevel == null)
			{
				Debug.LogError("MaxLevelをセットしてください。");
			}
			if (NowHp == null)
			{
				Debug.LogError("NowHpをセットしてください。");
			}
			if (NowAtk == null)
			{
				Debug.LogError("NowAtkをセットしてください。");
			}
			if (NowAgl == null)
			{
				Debug.LogError("NowAglをセットしてください。");
			}
			if (SkillBaseText == null)
			{
				Debug.LogError("SkillBaseTextをセットしてください。");
			}
			if (SkillNameText == null)
			{
				Debug.LogError("SkillNameTextをセットしてください。");
			}
			if (AbilityNameText == null)
			{
				Debug.LogError("AbilityNameTextをセットしてください。");
			}
			if (AbilityEZffectText == null)
			{
				Debug.LogError("AbilityEZffectTextをセットしてください。");
			}
			if (ExpSlider == null)
			{
				Debug.LogError("ExpSliderをセットしてください。");
			}
			if (NextExpSlider == null)
			{
				Debug.LogError("NextExpSliderをセットしてください。");
			}
			if (lvUpItemChoiser == null)
			{
				Debug.LogError("lvUpItemChoiserをセットしてください。");
			}
			if (modelLoader == null)
			{
				Debug.LogError("modelLoaderをセットしてください。");
			}
			#endif
		}

		// Use this for initialization
		void Start ()
		{
			lvUpItemChoiser.ChoiseNum
				.DistinctUntilChanged()
				.Subscribe(_ =>
			{
				if (lvUpItemChoiser.ChoiseNum.Value <= 0)
				{
					LvUpStartButton.interactable = false;
				}
				else
				{
					LvUpStartButton.interactable = true;
				}
				CalcLvUpExp();
				ViewUpdate();
				ButtonReset();
				lvUpItemChoiser.updateChoiseNumText();
			});

			LvUpStartButton.OnClickAsObservable()
				.Subscribe(_ =>
			{
				CalcLvUpExp();
				CreateCheckPopUp();
			});

			ResultPopupSkillButton.OnClickAsObservable()
				.Subscribe(_ =>
			{
				if (resultGetSkill.Count > 0)
				{
					CreateResultPopup();
				}
				else if (resultUpGradeSkill.Count > 0)
				{
					CreateResultPopup();
				}
				else
				{
					ResultPopupSkill.SetActive(false);
					CreateResultPopup();
				}
			});

			ResultPopupAbilitytButton.OnClickAsObservable()
				.Subscribe(_ =>
			{
				if (resultPopupAbilityStr.Count > 0)
				{
					//アビリティ説明が複数回
					CreateResultPopup();
				}
				else
				{
					ResultPopupAbility.SetActive(false);
					CheckLimit();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				}
			});
		}

		// Update is called once per frame
		void Update ()
		{
		}
		#endregion

		public void PushBackButtonProcess ()
		{
			UDM.LvUpMainObject.SetActive(false);
		}

		public void MoveCanvas()
		{
			ResultPopupSkill.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
			ResultPopupSkill.transform.localPosition = Vector3.zero;
			ResultPopupSkill.transform.localScale = Vector3.one;
			ResultPopupSkill.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			ResultPopupAbility.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
			ResultPopupAbility.transform.localPosition = Vector3.zero;
			ResultPopupAbility.transform.localScale = Vector3.one;
			ResultPopupAbility.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		}

		public void Transmission()
		{
			StartCoroutine(TransmissionCoroutine());
		}

		IEnumerator TransmissionCoroutine()
		{
			previousLv = userUnit.level;
			long user_unit_id = userUnit.id;
			previousUnitUnlock = UDM.GetUnitUnlock();
			previousCommandList = userUnit.commandList;
			string url = GetURL();

			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(url, CreatePostData(), true, true))
			{
				while (!response.IsDone)
				{
					yield return 0;
				}
				
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				
				UDM.SetUserUnitData(Singleton<GameDataManager>.Instance.userUnitData.GetData(user_unit_id));
				canStart = true;
				if (response.Error == null)
				{
					TransmissionResult();
				}
				else
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				}
			}
		}
		
		private string GetURL()
		{
			string url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/item/exp/use", null);
			return url;
		}
		
		private Dictionary<string,string> CreatePostData()
		{
			Dictionary<string,string> postData = new Dictionary<string,string>()
			{
				{ "user_unit_id", userUnit.id.ToString()},
				{ "num", lvUpItemChoiser.ChoiseNum.Value.ToString()}
			};
			return postData;
		}

		public void UpdateLvUpInfo()
		{
			oldCalcLevel = 0;
			modelLoader.Set(userUnit.unitDM.id);
			ExpectationLvText.text = userUnit.level.ToString();
			lvUpItemChoiser.HaveNum.Value = Singleton<UserDataController>.Instance.SoulCristal;
			UDM.ViewUpdate();
			ViewUpdate();
			lvUpItemChoiser.ChoiseNum.Value = 0;
			CalcLvUpExp();
			beforeNecessaryExp = 0;
		}

		public void ButtonReset()
		{
			bool disableChoiseNum = lvUpItemChoiser.ChoiseNum.Value >= lvUpItemChoiser.HaveNum.Value;
			bool disableExpList = CacheManager.UnitExpMasterData.ContainsKey(ExpectationLvText.text.ToInt32().ToString()) ? 
				CacheManager.UnitExpMasterData[ExpectationLvText.text.ToInt32().ToString()].exp > Singleton<UserDataController>.Instance.SoulCristal - lvUpItemChoiser.ChoiseNum.Value : false;
			bool disableBreakLimit = ExpectationLvText.text.ToInt32() >= userUnit.max_lv;
			if (disableChoiseNum || disableBreakLimit)
			{
				lvUpItemChoiser.SetActiveAdd(false);
			}
			else if (disableExpList)
			{
				lvUpItemChoiser.SetActiveAddOne(true);
			}
			else
			{
				lvUpItemChoiser.SetActiveAdd(true);
			}
		}

		public bool disableAddLvUp()
		{
			bool disableChoiseNum = lvUpItemChoiser.ChoiseNum.Value >= lvUpItemChoiser.HaveNum.Value;
			bool disableExpList = CacheManager.UnitExpMasterData[ExpectationLvText.text.ToInt32().ToString()].exp > Singleton<UserDataController>.Instance.SoulCristal - lvUpItemChoiser.ChoiseNum.Value;
			bool disableBreakLimit = ExpectationLvText.text.ToInt32() >= userUnit.max_lv;
			return disableExpList || disableBreakLimit || disableChoiseNum;
		}

		public bool disableAddOne()
		{
			bool disableChoiseNum = lvUpItemChoiser.ChoiseNum.Value >= lvUpItemChoiser.HaveNum.Value;
			bool disableBreakLimit = ExpectationLvText.text.ToInt32() >= userUnit.max_lv;
			return disableBreakLimit || disableChoiseNum;
		}

		public bool disableLvDown()
		{
			bool disableChoiseNum = lvUpItemChoiser.ChoiseNum.Value <= 0;
			return disableChoiseNum;
		}

		private void ViewUpdate()
		{
			MaxLevel.text = userUnit.max_lv.ToString();
			NowHp.text = userUnit.hp.ToString();
			NowAtk.text = userUnit.atk.ToString();
			NowAgl.text = userUnit.agi.ToString();

			lvUpUserUnit.Copy(userUnit);
			lvUpUserUnit.AddLevel(ExpectationLvText.text.ToInt32() - userUnit.level);

			int HP = lvUpUserUnit.hp;
			int ATK = lvUpUserUnit.atk;
			int AGI = lvUpUserUnit.agi;
			NowHp.text = HP.ToString();
			NowAtk.text = ATK.ToString();
			NowAgl.text = AGI.ToString();
		}

		public int GetNeedExp()
		{
			if (!CacheManager.UnitExpMasterData.ContainsKey(ExpectationLvText.text))
			{
				return 0;
			}
			return CacheManager.UnitExpMasterData[ExpectationLvText.text].exp;
		}

		public int GetExpectationAddLv()
		{
			return ExpectationLvText.text.ToInt32() - userUnit.level;
		}

		private void CalcLvUpExp()
		{
			int tempLv = userUnit.level;
			long surplusExp = 0;
			long noUsedExp = lvUpItemChoiser.ChoiseNum.Value;

			UnitExpDataModel expDM = CacheManager.UnitExpMasterData[userUnit.level.ToString()] as UnitExpDataModel;

			if (userUnit.exp + noUsedExp < expDM.exp)
			{
				surplusExp = userUnit.exp + noUsedExp;
			}
			else
			{
				long calcExp = noUsedExp - (expDM.exp - userUnit.exp);
				tempLv++;

				beforeNecessaryExp = expDM.exp - userUnit.exp;

				expDM = CacheManager.UnitExpMasterData[tempLv.ToString()] as UnitExpDataModel;

				while (calcExp > 0)
				{
					if (calcExp < expDM.exp)
					{
						surplusExp = calcExp;
						break;
					}
					calcExp -= expDM.exp;
					tempLv++;
					beforeNecessaryExp += expDM.exp;
					expDM = CacheManager.UnitExpMasterData.ContainsKey(tempLv.ToString()) ? 
						CacheManager.UnitExpMasterData[tempLv.ToString()] as UnitExpDataModel : null;
				}
			}
			ExpectationLvText.text = tempLv.ToString();
			ExpectationExpText.text = (ExpectationLvText.text.ToInt32() >= userUnit.max_lv ? "0" : (expDM.exp - surplusExp).ToString());
			ExpSlider.value = ExpectationLvText.text.ToInt32() >= userUnit.max_lv ? 1 : (float)surplusExp / (float)expDM.exp;

			if (oldCalcLevel != tempLv)
			{
				if (oldCalcLevel < tempLv && oldCalcLevel != 0)
				{
					PlayEffect();

					UnitUnlockDataModel oldUnlock = UDM.GetUnitUnlock(); 
					UnitUnlockDataModel newUnlock = UDM.GetUnitUnlock(tempLv); 

					if (newUnlock.id != oldUnlock.id)
					{
						Transmission();
						lvUpItemChoiser.PushingFlag = false ;
					}
					else if (tempLv >= userUnit.max_lv)
					{
						Transmission();
						lvUpItemChoiser.PushingFlag = false ;
					}
				}
				oldCalcLevel = tempLv;
			}
		}

		private void PlayEffect()
		{
			if (lvUpEffect != null)
			{
				Destroy(lvUpEffect);
			}
			lvUpEffect = Instantiate(LvUpEffectPrefab) as GameObject;
			lvUpEffect.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.transform.parent);
			lvUpEffect.transform.localScale = Vector3.one;
			lvUpEffect.transform.localPosition = new Vector3(-280,0,0);
			lvUpEffect.transform.localRotation=Quaternion.identity;
			Destroy(lvUpEffect,2f);

			if (lvUpParam != null)
			{
				Destroy(lvUpParam);
			}
			lvUpParam = Instantiate(LvUpParamEffectPrefab) as GameObject;
			lvUpParam.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.transform.parent);
			lvUpParam.transform.localScale = Vector3.one;
			lvUpParam.transform.localPosition = new Vector3(320,50,0);
			lvUpParam.transform.localRotation=Quaternion.identity;
			Destroy(lvUpParam,2f);

			UserUnitData oldData = new UserUnitData();
			oldData.Copy(userUnit);
			oldData.AddLevel(ExpectationLvText.text.ToInt32() - userUnit.level - 1);

			UserUnitData newData = new UserUnitData();
			newData.Copy(userUnit);
			newData.AddLevel(ExpectationLvText.text.ToInt32() - userUnit.level);

			int addHp = newData.hp - oldData.hp;
			int addAtk = newData.atk - oldData.atk;

			lvUpParam.GetComponent<LvUpParamController>().SetData(addHp, addAtk);
		}

		public void CalcLvUp()
		{
			if (CacheManager.UnitExpMasterData[ExpectationLvText.text.ToInt32().ToString()].exp > 
			    Singleton<UserDataController>.Instance.SoulCristal - lvUpItemChoiser.ChoiseNum.Value)
			{
				return;
			}
			
			int tempLv = ExpectationLvText.text.ToInt32();
			UnitExpDataModel expDM = CacheManager.UnitExpMasterData[tempLv.ToString()] as UnitExpDataModel;
			long addNum = 0;
			if (ExpectationLvText.text.ToInt32() <= userUnit.level)
			{
				addNum = expDM.exp - userUnit.exp - lvUpItemChoiser.ChoiseNum.Value;
			}
			else
			{
				addNum = (long)(expDM.exp - (lvUpItemChoiser.ChoiseNum.Value - beforeNecessaryExp));
			}
			lvUpItemChoiser.ChoiseNum.Value += addNum;

			tempLv++;
			expDM = CacheManager.UnitExpMasterData.ContainsKey(tempLv.ToString()) ? 
				CacheManager.UnitExpMasterData[tempLv.ToString()] as UnitExpDataModel : null;
			ExpectationLvText.text = tempLv.ToString();
			ExpectationExpText.text = (ExpectationLvText.text.ToInt32() >= userUnit.max_lv ? "0" : expDM.exp.ToString());
			ExpSlider.value = (ExpectationLvText.text.ToInt32() >= userUnit.max_lv ? 1 : 0);
		}

		public void CalcLvDown()
		{
			int tempLv = ExpectationLvText.text.ToInt32() - 1;

			long addNum = 0;
			if (ExpectationLvText.text.ToInt32() > userUnit.level)
			{
				addNum = (long)(CacheManager.UnitExpMasterData[tempLv.ToString()].exp + 
					(lvUpItemChoiser.ChoiseNum.Value - beforeNecessaryExp));
			}
			else
			{
				addNum = lvUpItemChoiser.ChoiseNum.Value;
			}
			lvUpItemChoiser.ChoiseNum.Value -= (ExpectationLvText.text.ToInt32() == userUnit.level + 1 ? addNum - userUnit.exp : addNum);
		}

		private void CreateCheckPopUp()
		{
			string text = "ソウルクリスタルを"+lvUpItemChoiser.ChoiseNum.Value.ToString()+"個消費します。";
			if (PopupObject == null)
			{
				Singleton<BackButtonManager>.Instance.SetEvent(this, NegativeAction);
				PopupObject = UnitDetailPopupController.CreateOkCancelPopup("確認", text, PositiveAction, Singleton<BackButtonManager>.Instance.PushBackButton, false);
			}
			else if (PopupObject.GetActive())
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				PopupObject.GetComponent<PopupObjects>().detailText.text = text;
				PopupObject.GetComponent<PopupObjects>().closeAnim.gameObject.GetComponent<Animator>().SetBool("PopupFlag", true);
			}
		}

		private void PositiveAction()
		{
			Transmission();
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
		}

		private void NegativeAction()
		{
			EventSystem es = EventSystem.current;
			es.enabled = false;
			PopupObject.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false ,delegate {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				if (PopupObject != null)
				{
					Destroy(PopupObject);
				}
				es.enabled = true;
			});
		}

		private void TransmissionResult()
		{
			beforeNecessaryExp = 0;
			lvUpItemChoiser.ChoiseNum.Value = 0;
			if (previousLv < userUnit.level)
			{
				PlayLvUpEffect();
			}
		}

		#region IsProcessLvUp
		private void PlayLvUpEffect()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			UpdateLvUpInfo();

			skillList = ComboExtensions.GetSkillIDList (userUnit.unitDM.id);

			UnitUnlockDataModel newUnlock = UDM.GetUnitUnlock(); 
			if (newUnlock.id != previousUnitUnlock.id)
			{
				CheckReleaseSkill(newUnlock);
				CheckReleaseSkillUpGrade(newUnlock);
				CheckReleaseAbility(newUnlock);
				CreateResultPopup();
			}
			else
			{
				CheckLimit();
			}
		}

		private void CheckReleaseSkill(UnitUnlockDataModel data)
		{
			for (int i=0; i<userUnit.commandList.Count; i++)
			{
				if (previousCommandList[i] < userUnit.commandList[i] && previousCommandList[i] == 0)
				{
					resultGetSkill.Add(CacheManager.SkillMasterData[skillList[i].ToString()].name);
				}
			}
		}

		private void CheckReleaseSkillUpGrade(UnitUnlockDataModel data)
		{
			if (previousUnitUnlock.command01 < data.command01 && data.command01 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList[0].ToString()].name);
			}
			if (previousUnitUnlock.command02 < data.command02 && data.command02 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList[1].ToString()].name);
			}
			if (previousUnitUnlock.command03 < data.command03 && data.command03 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList[2].ToString()].name);
			}
			if (previousUnitUnlock.command04 < data.command04 && data.command04 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList[3].ToString()].name);
			}
			if (previousUnitUnlock.command05 < data.command05 && data.command05 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList[4].ToString()].name);
			}
			if (previousUnitUnlock.command06 < data.command06 && data.command06 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList[5].ToString()].name);
			}
			if (previousUnitUnlock.command07 < data.command07 && data.command07 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList[6].ToString()].name);
			}
		}

		private void CheckReleaseAbility(UnitUnlockDataModel data)
		{
			if (previousUnitUnlock.ability01 != data.ability01 && userUnit.unitDM.ability01 != 0)
			{
				resultPopupAbilityStr.Add(CacheManager.AbilityMasterData[userUnit.unitDM.ability01.ToString()].name);
				resultPopupAbilityEffect.Add(CacheManager.AbilityMasterData[userUnit.unitDM.ability01.ToString()].comment);
			}
			if (previousUnitUnlock.ability02 != data.ability02 && userUnit.unitDM.ability02 != 0)
			{
				resultPopupAbilityStr.Add(CacheManager.AbilityMasterData[userUnit.unitDM.ability02.ToString()].name);
				resultPopupAbilityEffect.Add(CacheManager.AbilityMasterData[userUnit.unitDM.ability02.ToString()].comment);
			}
			if (previousUnitUnlock.ability03 != data.ability03 && userUnit.unitDM.ability03 != 0)
			{
				resultPopupAbilityStr.Add(CacheManager.AbilityMasterData[userUnit.unitDM.ability03.ToString()].name);
				resultPopupAbilityEffect.Add(CacheManager.AbilityMasterData[userUnit.unitDM.ability03.ToString()].comment);
			}
			if (previousUnitUnlock.ability04 != data.ability04 && userUnit.unitDM.ability04 != 0)
			{
				resultPopupAbilityStr.Add(CacheManager.AbilityMasterData[userUnit.unitDM.ability04.ToString()].name);
				resultPopupAbilityEffect.Add(CacheManager.AbilityMasterData[userUnit.unitDM.ability04.ToString()].comment);
			}
		}

		private void CreateResultPopup()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			if (resultGetSkill.Count > 0)
			{
				SkillPopupProcess("新たなスキルが解放されました", false);
			} 
			else if (resultUpGradeSkill.Count > 0)
			{
				SkillPopupProcess("スキルアップグレードが可能になりました", true);
			}
			else if (resultPopupAbilityStr.Count > 0)
			{
				AbilityPopup();
			}
			else
			{
				CheckLimit();
			}
		}

		private void SkillPopupProcess(string baseText, bool isUpGrade)
		{
			ResultPopupSkill.transform.SetAsLastSibling();
			ResultPopupSkill.SetActive(true);
			SkillBaseText.text = baseText;
			if (isUpGrade)
			{
				SkillNameText.text = resultUpGradeSkill[0];
				resultUpGradeSkill.RemoveAt(0);
			}
			else
			{
				SkillNameText.text = resultGetSkill[0];
				resultGetSkill.RemoveAt(0);
			}
		}

		private void AbilityPopup()
		{
			ResultPopupAbility.transform.SetAsLastSibling();
			ResultPopupAbility.SetActive(true);
			AbilityNameText.text = resultPopupAbilityStr[0];
			AbilityEZffectText.text = resultPopupAbilityEffect[0];
			resultPopupAbilityStr.RemoveAt(0);
			resultPopupAbilityEffect.RemoveAt(0);
		}

		private void CheckLimit()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			if (userUnit.level >= userUnit.max_lv)
			{
				CheckBreakLimit();
			}
		}

		private void CheckBreakLimit()
		{
			if (userUnit.limit_over_num < UDM.GetBreakLimitMaxNum())
			{
				CheckDoBreakLimit();
			}
			else
			{
				UnitDetailPopupController.CreateOnlyOkPopup("レベルMAX到達", "レベルMAXになりました\nユニット詳細へ戻ります", delegate() {
					Singleton<BackButtonManager>.Instance.PushBackButton ();
				});
			}
		}

		private bool CheckDoBreakLimit()
		{
			Singleton<BackButtonManager>.Instance.SetEvent(this, NoGoBreakLimit);
			CheckPopupObject = UnitDetailPopupController.CreateOkCancelPopup("レベルMAX到達", "レベルMAXになりました\n限界突破することができます\n限界突破へ行きますか？", delegate {
				GoBreakLimit ();
				Singleton<BackButtonManager>.Instance.PushBackButton ();
			}, delegate {
				Singleton<BackButtonManager>.Instance.PushBackButton ();
			}, false);
			return true;
		}

		private void NoGoBreakLimit()
		{
			Destroy(CheckPopupObject);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}

		private void GoBreakLimit()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			UDM.LvUpMainObject.SetActive(false);
			UDM.BreakLimitMainObject.SetActive(true);
			UnitDetailController UDC = UDM.GetComponent<UnitDetailController>();
			if (UDC != null)
			{
				UDC.SetActiveDetailButton(false);
			}
			UDM.headerNameHistory.Push(SingletonMonoBehaviour<HeaderController>.Instance.sceneNameText.text);
			Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail_BreakLimit);
		}
		#endregion
	}
}
