/*
 * Drives one unit's row on the battle result screen. It shows the unit's level and experience
 * before and after the battle, walks its 3D model on and off screen, plays level-up effects, and
 * queues popups for unlocked skills, skill upgrades and abilities. Init leads to SetBeforeUnitUI,
 * which reads the pre-battle record (ubDataList[i]) and the post-battle record (uaDataList[i])
 * from shared singletons, fills the UI, starts the entry walk, and compares unlock tables at the
 * two levels to fill three pending lists. Outside callers then redraw values through the
 * Update/Set methods. CheckSkillAndAbility drains the pending lists one popup per button press.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace Battle
{
	public class BattleResultUnitExpObject : MonoBehaviour
	{

		public GameObject PlayerTag;
		public GameObject LeaderIcon;
		public Image PlayerIcon;
		public Text PlayerNameText;
		public GameObject UnitNameTag;
		public Text UnitNameText;
		public Text LvText;
		public Slider ExpGauge;
		public Text AddExpText;
		public Text NeedExpText;
		public Text ExpValueText;
		public RawImage UnitIcon;
		public RawImage JobIcon;

		public GameObject LvUpEff;

		/// <summary>
		/// The one popup instance shared by skill and ability messages; CheckSkillAndAbility keeps
		/// waiting while it exists, and once destroyed it compares equal to null under Unity's
		/// object equality.
		/// </summary>
		private GameObject Popup;

		/// <summary>
		/// Shared controller whose IsStopVoice flag is read and set in MakeLvUpEffect and whose
		/// isSkillUpGrade flag is set when an upgrade popup appears.
		/// </summary>
		public BattleResultUnitExpController controller;

		/// <summary>
		/// Indexed by rarity - 1, so a unit's rarity must be 1 to 4.
		/// </summary>
		public GameObject[] RarelityIcon = new GameObject[4];

		public Sprite[] PlayerIconSprite = new Sprite[4];

		/// <summary>
		/// Pending popup queues filled once in SetBeforeUnitUI: names of newly acquired skills,
		/// names of skills whose upgrade became available, and ability IDs; each popup consumes the
		/// front entry.
		/// </summary>
		private List<string> resultGetSkill = new List<string>();
		private List<string> resultUpGradeSkill = new List<string>();
		private List<int> resultPopupAbilityStr = new List<int>();


		/// <summary>
		/// The unit's 3D object taken from the manager's model dictionary; the movement coroutines
		/// do nothing while it is null.
		/// </summary>
		public GameObject model = null;
		/// <summary>
		/// Unlock row at the pre-battle level, compared slot by slot against the post-battle row in
		/// the three Check methods.
		/// </summary>
		private UnitUnlockDataModel previousUnitUnlock;
		private UnitDataModel unitDataModel;
		private int unitSkinID;

		/// <summary>
		/// World units moved per frame, so walk time depends on frame rate: from x 13.2 to 6.2 at
		/// 16:9 takes about 7 / 0.4 = 18 frames.
		/// </summary>
		private float moveValue = 0.4f;


		/// <summary>
		/// Scales an x coordinate by the screen aspect ratio relative to 1.775; at 4:3 (1.333) an x
		/// of 6.2 becomes about 6.2 × 0.751 ≈ 4.66, while at 16:9 it stays almost unchanged.
		/// </summary>
		private float getXposition(float x)
		{
			float horizontal = (float)Screen.width/(float)Screen.height;
			float normalScale = 1.775f;
			return x*(horizontal/normalScale);
		}

		/// <summary>
		/// Off-screen start position for each row slot 0 to 3; it is also the exit target in
		/// OutUnitModelMove after x scaling.
		/// </summary>
		private Vector3[] firstUnitModelVec = new Vector3[4]
		{
			new Vector3(13.2f,2.65f,0),
			new Vector3(13.4f,0.4f,0),
			new Vector3(14f,-1.7f,0),
			new Vector3(14.2f,-4f,0),
		};

		/// <summary>
		/// Shown only when the post-battle record has exp_item equal to 1.
		/// </summary>
		public GameObject AddExpIcon;
		/// <summary>
		/// Most recent level-up effect of this row; a new effect destroys it first so only one
		/// shows at a time.
		/// </summary>
		private GameObject NowEff;

		/// <summary>
		/// Resting position for each row slot 0 to 3; its x is passed through getXposition before
		/// use.
		/// </summary>
		private Vector3[] unitModelVec = new Vector3[4]
		{
			new Vector3(6.2f,2.65f,0),
			new Vector3(6.4f,0.4f,0),
			new Vector3(7f,-1.7f,0),
			new Vector3(7.2f,-4f,0),
		};

		/// <summary>
		/// Holds the transplanted weapon at index 0 and sub_weapon at index 1 after SetBeforeUnitUI
		/// moves them onto the model.
		/// </summary>
		public List<GameObject> weapon = new List<GameObject> ();

		/// <summary>
		/// Pending return-to-idle coroutine; it is stopped before a new one starts so two never
		/// compete for the model's animation.
		/// </summary>
		IEnumerator afterAnimCoroutine;

		/// <summary>
		/// Assigned from outside; StopProductionCroutine stops it only when it has been set.
		/// </summary>
		public IEnumerator ProductionCroutine;
		public void StopProductionCroutine()
		{
			if (ProductionCroutine != null)
			{
				StopCoroutine (ProductionCroutine);
			}
		}

		/// <summary>
		/// Every quest type currently ends in the same SetBeforeUnitUI call; i selects the unit
		/// slot and must be valid for the data lists and the four position entries.
		/// </summary>
		public void Init(int i)
		{
			switch(Singleton<BattleResultDataManager>.Instance.GetQuestType())
			{
			case GameDataManager.QuestType.MULTIQUEST:
			case GameDataManager.QuestType.EVENTMULTIQUEST:
				SetBeforeUnitUI(i);
				break;
			case GameDataManager.QuestType.QUEST:
			case GameDataManager.QuestType.BATTLESTEP:
			case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
			default:
				SetBeforeUnitUI(i);
				break;
			}
		}

		/// <summary>
		/// Fills the row from the pre-battle record, places and arms the model, starts its walk in,
		/// loads icons, and precomputes which skills and abilities unlock between the pre- and
		/// post-battle levels.
		/// </summary>
		private void SetBeforeUnitUI(int i)
		{
			unitDataModel = CacheManager.UnitMasterData [Singleton<BattleResultDataController>.Instance.ubDataList [i].unit_id.ToString()];
			unitSkinID = (int)Singleton<BattleResultDataController>.Instance.ubDataList[i].skin_id;
			UnitNameText.text = unitDataModel.name;
			// The model is keyed by the record id, not the unit id, and is reparented under the
			// shared model parent.
			model = Singleton<BattleResultDataManager>.Instance.unitModelDictionary [Singleton<BattleResultDataController>.Instance.ubDataList [i].id] as GameObject;
			model.transform.parent = Singleton<BattleResultObject>.Instance.unitModelParent.transform;
			float unitSize = (float)CacheManager.UnitMasterData[unitDataModel.id.ToString()].size;
			model.transform.localScale = new Vector3(unitSize, unitSize, unitSize);
			// GetComponentsInChildren with true includes inactive descendants and the root itself,
			// so the whole model ends up on layer 23.
			Transform[] tran = model.transform.GetComponentsInChildren<Transform>(true);
			foreach (Transform child in tran)
			{
				child.gameObject.layer = 23;
			}


			if(Singleton<BattleResultDataController>.Instance.uaDataList[i].exp_item == 1) 
			{
				AddExpIcon.SetActive(true);
			}
		
			// Preloaded textures are applied when present; the asset loads further down request
			// the icons again by path.
			if (Singleton<BattleResultDataManager>.Instance.unitIconList[i] != null)
			{
                UnitIcon.texture = Singleton<BattleResultDataManager>.Instance.unitIconList[i];
			}

			if (Singleton<BattleResultDataManager>.Instance.jobIconList[i] != null)
			{
				JobIcon.texture = Singleton<BattleResultDataManager>.Instance.jobIconList[i];
			}

			// Placed at the unscaled off-screen x; the walk in moves it left to the aspect-scaled
			// resting x.
			model.transform.position = firstUnitModelVec [i];

			// When a separate weapon object exists for this record, its weapon and sub_weapon
			// children replace the model's own. They are taken before the container is destroyed,
			// and Unity defers Destroy to the end of the frame, so reparenting them in the same
			// frame keeps them alive.
			if (Singleton<BattleResultDataManager>.Instance.unitWeaponDictionary.ContainsKey(Singleton<BattleResultDataController>.Instance.ubDataList[i].id)
				&&Singleton<BattleResultDataManager>.Instance.unitWeaponDictionary [Singleton<BattleResultDataController>.Instance.ubDataList[i].id] != null) 
			{
				GameObject obj = Singleton<BattleResultDataManager>.Instance.unitWeaponDictionary [Singleton<BattleResultDataController>.Instance.ubDataList[i].id] as GameObject;
				weapon.Add (obj.transform.FindChild ("weapon").gameObject);
				weapon.Add (obj.transform.FindChild ("sub_weapon").gameObject);
				Destroy (obj);
				GameObject weap = model.transform.FindChild ("weapon").gameObject;
				GameObject subweap = model.transform.FindChild ("sub_weapon").gameObject;
				Destroy (weap);
				Destroy (subweap);
				weapon [0].transform.SetParent(model.transform);
				weapon [1].transform.SetParent(model.transform);

				// Divides the x and y local scale of each weapon grandchild by the unit size; with
				// size 2 a scale of (1, 1) becomes (0.5, 0.5).
				foreach (Transform child in weapon[0].transform) 
				{
					foreach(Transform fchild in child.transform)
					{
						fchild.localScale = new Vector2 (fchild.localScale.x / unitSize,fchild.localScale.y / unitSize);	
					}
				}

				foreach (Transform child in weapon[1].transform) 
				{
					foreach(Transform fchild in child.transform)
					{
						fchild.localScale = new Vector2 (fchild.localScale.x / unitSize,fchild.localScale.y / unitSize);	
					}
				}

			}
			// The walk runs across later frames while the rest of this setup finishes in the
			// current frame.
			IEnumerator moveCoroutine = InUnitModelMove(i);
			StartCoroutine(moveCoroutine);

			LvText.text = Singleton<BattleResultDataController>.Instance.ubDataList[i].level.ToString();
			// Below max level, the gauge is current exp over the exp needed at that level from
			// UnitExpMasterData; exp 150 with 600 needed gives 0.25. At max level the gauge is
			// full and all three texts read 0.
			if (Singleton<BattleResultDataController>.Instance.ubDataList [i].level < Singleton<BattleResultDataController>.Instance.ubDataList [i].max_level) {
				ExpGauge.value = (float)Singleton<BattleResultDataController>.Instance.ubDataList [i].exp / (float)CacheManager.UnitExpMasterData [Singleton<BattleResultDataController>.Instance.ubDataList [i].level.ToString ()].exp;

				// Another player's unit shows its own getExp value, while the local player's unit
				// shows the first entry of expDataList.
				if (Singleton<BattleResultDataController>.Instance.uaDataList [i].user_id != Singleton<UserDataController>.Instance.Id) {
					AddExpText.text = Singleton<BattleResultDataController>.Instance.uaDataList [i].getExp.ToString ();
				} else {
					AddExpText.text = Singleton<BattleResultDataController>.Instance.expDataList [0].ToString ();
				}

				NeedExpText.text = CacheManager.UnitExpMasterData [Singleton<BattleResultDataController>.Instance.ubDataList [i].level.ToString ()].exp.ToString ();
				ExpValueText.text = Singleton<BattleResultDataController>.Instance.ubDataList [i].exp.ToString ();

			} else {
				ExpGauge.value = 1;
				AddExpText.text = "0";
				NeedExpText.text = "0";
				ExpValueText.text = "0";
			}

			UnitAssetPath assetPath = new UnitAssetPath (
				                          (int)Singleton<BattleResultDataController>.Instance.ubDataList [i].unit_id, 
				                          (int)Singleton<BattleResultDataController>.Instance.ubDataList [i].skin_id
			                          );
			
			{
				var assetLoadController = UnitIcon.GetComponent<UIAssetLoadController> ();
				assetLoadController.Load (
					GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath (assetPath),
					false,
					true);
			}
			
			{
				var assetLoadController = JobIcon.GetComponent<UIAssetLoadController> ();
				// The job icon path is built from the converted job_id inside a fixed folder and
				// suffix.
				assetLoadController.Load (
					"/Image/icon/job_mini/jo" + Singleton<LobbyAssetBundleController>.Instance.ConvertID (unitDataModel.job_id) + "_mini_tex",
					false,
					true);
			}

			int rarity = unitDataModel.rarity;
			RarelityIcon [rarity - 1].SetActive (true);

			//「スキル・アビリティ解放調べるため
			previousUnitUnlock = GetUnitUnlock(rarity, Singleton<BattleResultDataController>.Instance.ubDataList [i].level);
			UnitUnlockDataModel data = GetUnitUnlock (rarity, Singleton<BattleResultDataController>.Instance.uaDataList [i].level);

			// skillList must be filled before the Check methods, which index it by slot 0 to 6.
			skillList = GetSkillIDList (unitDataModel.id);
			CheckReleaseSkill (data);
			CheckReleaseSkillUpGrade(data);
			// Uses the same master lookup as unitDataModel (unit_id as key) to read the unit's
			// ability IDs.
			CheckReleaseAbility (data, CacheManager.UnitMasterData [Singleton<BattleResultDataController>.Instance.ubDataList [i].unit_id.ToString()]);

		}

		/// <summary>
		/// Recursively puts every descendant of the given transform on layer 30, but not the
		/// transform itself.
		/// </summary>
		void ChangeUnitModelLayer(Transform child)
		{
			foreach(Transform _child in child)
			{
				_child.gameObject.layer = 30;
				ChangeUnitModelLayer(_child);
			}
		}


		/// <summary>
		/// Flips the model to face left with a negative x scale (z set to 1), plays Run, and steps
		/// left each frame until x is at or below the scaled target. It then snaps to the exact
		/// target, because the last step can overshoot by up to moveValue, and plays Idle.
		/// </summary>
		private IEnumerator InUnitModelMove(int i)
		{
			if(model == null)
				yield break;

			float size = (float)CacheManager.UnitMasterData[unitDataModel.id.ToString()].size;
			model.transform.localScale = new Vector3(-size,size,1);
			model.GetComponent<Animation>().Play(UnitAnimName.Run.ToString());

			while (model.transform.position.x > getXposition(unitModelVec[i].x))
			{
				model.transform.position = new Vector3(model.transform.position.x-moveValue,
					model.transform.position.y, model.transform.position.z);
				yield return 0;
			}

			model.transform.position = new Vector3(getXposition(unitModelVec[i].x),
				model.transform.position.y, model.transform.position.z);
			model.GetComponent<Animation>().Play(UnitAnimName.Idle.ToString());
		}

		/// <summary>
		/// Faces the model right with a positive x scale, plays Run, and steps right each frame
		/// until x reaches the scaled start position. It then plays Idle without snapping, so it
		/// may stop up to moveValue past that point.
		/// </summary>
		public IEnumerator OutUnitModelMove(int i)
		{
			if(model == null)
				yield break;

			StopCoroutine("InUnitModelMove");
			float size = (float)CacheManager.UnitMasterData[unitDataModel.id.ToString()].size;
			model.transform.localScale = new Vector3(size,size,1);
			model.GetComponent<Animation>().Play(UnitAnimName.Run.ToString());

			while (model.transform.position.x < getXposition(firstUnitModelVec[i].x))
			{
				model.transform.position = new Vector3(model.transform.position.x+moveValue,
					model.transform.position.y, model.transform.position.z);
				yield return 0;
			}

			model.GetComponent<Animation>().Play(UnitAnimName.Idle.ToString());
		}

		/// <summary>
		/// Same layout as the pre-battle fill but from uaDataList; for the local player's unit the
		/// added exp comes from GetAddUnitExp_v2(i). No sound or effect plays here.
		/// </summary>
		public void SetAfterUnitUI(int i)
		{
			UnitNameText.text = unitDataModel.name;
			LvText.text = Singleton<BattleResultDataController>.Instance.uaDataList [i].level.ToString ();
			if (Singleton<BattleResultDataController>.Instance.uaDataList [i].level < Singleton<BattleResultDataController>.Instance.uaDataList [i].max_level) {
				ExpGauge.value = (float)Singleton<BattleResultDataController>.Instance.uaDataList [i].exp / (float)CacheManager.UnitExpMasterData [Singleton<BattleResultDataController>.Instance.uaDataList [i].level.ToString ()].exp;

				if (Singleton<BattleResultDataController>.Instance.uaDataList [i].user_id != Singleton<UserDataController>.Instance.Id) {
					AddExpText.text = Singleton<BattleResultDataController>.Instance.uaDataList [i].getExp.ToString ();
				} else {
					AddExpText.text = Singleton<BattleResultDataManager>.Instance.GetAddUnitExp_v2 (i).ToString ();
				}

				NeedExpText.text = CacheManager.UnitExpMasterData [Singleton<BattleResultDataController>.Instance.uaDataList [i].level.ToString ()].exp.ToString ();
				ExpValueText.text = Singleton<BattleResultDataController>.Instance.uaDataList [i].exp.ToString ();

			} else {
				ExpGauge.value = 1;
				AddExpText.text = "0";
				NeedExpText.text = "0";
				ExpValueText.text = "0";
			}

			int rarity = unitDataModel.rarity;
			RarelityIcon [rarity - 1].SetActive (true);

		}

		/// <summary>
		/// Used when the animation is skipped. nowLv is the level the display had reached. If the
		/// final level is higher, a level-up SE plays, then either the LevelMax voice (at or above
		/// max_level) or the LevelUp voice. Then the total effect starts, which sums growth from
		/// the pre-battle level, not from nowLv.
		/// </summary>
		public void SetLateSkipAfterUnitUI(int i, int nowLv)
		{
			UnitNameText.text = unitDataModel.name;
			LvText.text = Singleton<BattleResultDataController>.Instance.uaDataList [i].level.ToString ();
			if(Singleton<BattleResultDataController>.Instance.uaDataList[i].level > nowLv)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.LevelUp);
				
				if(Singleton<BattleResultDataController>.Instance.uaDataList[i].level >= Singleton<BattleResultDataController>.Instance.uaDataList[i].max_level)
				{
					Singleton<CriSoundManager>.Instance.PlayEtcVoice((int)Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id,CriSoundModel.EtcVoice.LevelMax);
				}
				else
				{
					Singleton<CriSoundManager>.Instance.PlayEtcVoice((int)Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id,CriSoundModel.EtcVoice.LevelUp);
				}
				
				StartCoroutine(MakeLvUpTotalEffect(i));
			}
			
			if (Singleton<BattleResultDataController>.Instance.uaDataList [i].level < Singleton<BattleResultDataController>.Instance.uaDataList [i].max_level) {
				ExpGauge.value = (float)Singleton<BattleResultDataController>.Instance.uaDataList [i].exp / (float)CacheManager.UnitExpMasterData [Singleton<BattleResultDataController>.Instance.uaDataList [i].level.ToString ()].exp;
				
				if (Singleton<BattleResultDataController>.Instance.uaDataList [i].user_id != Singleton<UserDataController>.Instance.Id) {
					AddExpText.text = Singleton<BattleResultDataController>.Instance.uaDataList [i].getExp.ToString ();
				} else {
					AddExpText.text = Singleton<BattleResultDataManager>.Instance.GetAddUnitExp_v2 (i).ToString ();
				}
				
				NeedExpText.text = CacheManager.UnitExpMasterData [Singleton<BattleResultDataController>.Instance.uaDataList [i].level.ToString ()].exp.ToString ();
				ExpValueText.text = Singleton<BattleResultDataController>.Instance.uaDataList [i].exp.ToString ();
				
			} else {
				ExpGauge.value = 1;
				AddExpText.text = "0";
				NeedExpText.text = "0";
				ExpValueText.text = "0";
			}
			
			int rarity = unitDataModel.rarity;
			RarelityIcon [rarity - 1].SetActive (true);
		}

		

		/// <summary>
		/// i is not used; only the added-exp text changes.
		/// </summary>
		public void UpdateAddUnitExp(int i, float exp)
		{
			AddExpText.text = exp.ToString ();
		}

		/// <summary>
		/// expValue feeds the gauge fraction while exp is written to the exp text; needExp and
		/// addExp are shown as given.
		/// </summary>
		public void UpdateUnitUI(int lv, float exp, float needExp, float addExp, float expValue)
		{
			LvText.text = lv.ToString ();
			ExpGauge.value = expValue;
			AddExpText.text = addExp.ToString ();
			NeedExpText.text = needExp.ToString();
			ExpValueText.text = exp.ToString();
		}

		

		/// <summary>
		/// Shows the gain for a single level. It replaces any previous effect, stops all voices
		/// once per controller until IsStopVoice is cleared elsewhere, and places the effect on the
		/// model camera offset (175, 20) from this row. It registers the effect under the
		/// post-battle record id, plays Appeal then Idle, and after 4 seconds destroys and
		/// unregisters the effect.
		/// </summary>
		public IEnumerator MakeLvUpEffect(int i, int level)
		{
			if(NowEff != null)
			{
				Destroy (NowEff);
			}
			

			if(controller.IsStopVoice == false)
			{
				controller.IsStopVoice = true;
				Singleton<CriSoundManager>.Instance.StopAllVoice();
			}
			
			GameObject eff = Instantiate(LvUpEff);
			BattleResultLvUpEffObject com = eff.GetComponent<BattleResultLvUpEffObject>();
			eff.GetComponent<Canvas>().worldCamera = Singleton<BattleResultObject>.Instance.unitModelParent.GetComponent<BattleResultUnitModelParentObject>().UnitModelCamera.GetComponent<Camera>();
			com.SetEffectPosition (new Vector3 (this.transform.localPosition.x+175, this.transform.localPosition.y+20, 0));

			NowEff = eff;

			Singleton<BattleResultDataManager>.Instance.SetLvUpEffDictionary (Singleton<BattleResultDataController>.Instance.uaDataList [i].id, eff);

			// GetGrowHp and GetGrowAtk return the stat increase for reaching exactly this level.
			com.UpHpText.text = "+" + GetGrowHp (level).ToString();
			com.UpAtkText.text = "+" + GetGrowAtk (level).ToString ();

			//アニメーション
			if(model != null)
			{
				model.GetComponent<Animation>().Play(UnitAnimName.Appeal.ToString() );
				//アニメーション終了後に「idle」
				if(afterAnimCoroutine != null)
				{
					StopCoroutine(afterAnimCoroutine);
				}
				afterAnimCoroutine = PlayIdleAfterAnimationFinished(
					UnitAnimName.Appeal, model.GetComponent<Animation>());
				StartCoroutine(afterAnimCoroutine);
			}
			yield return new WaitForSeconds (4.0f);

			Destroy (eff);
			Singleton<BattleResultDataManager>.Instance.RemoveLvUpEffDictionary (Singleton<BattleResultDataController>.Instance.uaDataList [i].id);
		}

		/// <summary>
		/// Like MakeLvUpEffect but sums growth over every gained level and does not stop voices.
		/// From level 10 to 13, upLv is {11, 12, 13} and each text is the sum of three per-level
		/// gains; with no level gained the loops run zero times and the texts read +0.
		/// </summary>
		public IEnumerator MakeLvUpTotalEffect(int i)
		{
			if(NowEff != null)
			{
				Destroy (NowEff);
			}

			GameObject eff = Instantiate(LvUpEff);
			BattleResultLvUpEffObject com = eff.GetComponent<BattleResultLvUpEffObject>();
			eff.GetComponent<Canvas>().worldCamera = Singleton<BattleResultObject>.Instance.unitModelParent.GetComponent<BattleResultUnitModelParentObject>().UnitModelCamera.GetComponent<Camera>();
			com.SetEffectPosition (new Vector3 (this.transform.localPosition.x+175, this.transform.localPosition.y+20, 0));

			NowEff = eff;

			Singleton<BattleResultDataManager>.Instance.SetLvUpEffDictionary (Singleton<BattleResultDataController>.Instance.uaDataList [i].id, eff);
		

			int grouwHP = 0;
			int grouwAtk = 0;
			List<int> upLv = new List<int>();
			for (int r = 0; r < Singleton<BattleResultDataController>.Instance.uaDataList [i].level - Singleton<BattleResultDataController>.Instance.ubDataList [i].level; ++r) 
			{
				upLv.Add (Singleton<BattleResultDataController>.Instance.ubDataList [i].level + (r + 1));
			}


			for (int r = 0; r < upLv.Count; ++r) 
			{
				grouwHP += GetGrowHp (upLv [r]);
				grouwAtk += GetGrowAtk (upLv [r]);
			}

			com.UpHpText.text = "+" + grouwHP.ToString();
			com.UpAtkText.text = "+" + grouwAtk.ToString ();


			//アニメーション
			if(model != null)
			{
				model.GetComponent<Animation>().Play(UnitAnimName.Appeal.ToString() );
				//アニメーション終了後に「idle」
				if(afterAnimCoroutine != null)
				{
					StopCoroutine(afterAnimCoroutine);
				}
				afterAnimCoroutine = PlayIdleAfterAnimationFinished(
					UnitAnimName.Appeal, model.GetComponent<Animation>());
				StartCoroutine(afterAnimCoroutine);
			}

			yield return new WaitForSeconds (4.0f);

			Destroy (eff);
			Singleton<BattleResultDataManager>.Instance.RemoveLvUpEffDictionary (Singleton<BattleResultDataController>.Instance.uaDataList [i].id);
		}

		/// <summary>
		/// Polls the named animation on every fixed update and finishes once it is no longer
		/// playing.
		/// </summary>
		private IEnumerator WaitAnimEnd(UnitAnimName CurrentAnimName, Animation myAnimation)
		{
			string animName = CurrentAnimName.ToString ();

			while (myAnimation.IsPlaying (animName)) 
			{
				yield return new WaitForFixedUpdate();
			}
		}
		/// <summary>
		/// Waits for the given animation to end, then plays Idle on the current model field rather
		/// than on the passed Animation.
		/// </summary>
		private IEnumerator PlayIdleAfterAnimationFinished(UnitAnimName CurrentAnimName, Animation myAnimation)
		{
			yield return StartCoroutine(WaitAnimEnd(CurrentAnimName, myAnimation));
			model.GetComponent<Animation>().Play(UnitAnimName.Idle.ToString());
		}


		/// <summary>
		/// Returns HP at level minus HP at level - 1, each computed as base hp plus per-stage
		/// growth. A stage adds (levels counted) × the integer part of grow_rate × hp_grow; for
		/// example, 1.5 × 3 gives 4. A fully passed stage counts max_lv - min_lv + 1 levels, and a
		/// partial one counts level - min_lv. The loop breaks at the first stage starting above the
		/// level, so stages must enumerate in ascending min_lv order.
		/// </summary>
		private int GetGrowHp(int level)
		{
			int value;
			int unitHp = unitDataModel.hp;
			int start = unitHp;

			Dictionary<string, GrowStageDataModel>.ValueCollection growStage1 = CacheManager.GrowStageMasterData.Values;

			foreach (GrowStageDataModel item in growStage1) 
			{
				if (level - 1 < item.min_lv) 
				{
					break;
				} 
				else 
				{
					if (item.max_lv < level - 1) 
					{
						value = item.max_lv - (item.min_lv-1);
					} 
					else 
					{
						// Example: a stage with min_lv 1, max_lv 10 and an integer rate of 5 at
						// level 5 gives start 3 × 5 = 15 and goal 4 × 5 = 20, so the gain is 5.
						value = level - 1 - item.min_lv;
					}
					start += value * (int)(item.grow_rate * unitDataModel.hp_grow);
				}
			}

			int goal = unitHp;
			Dictionary<string, GrowStageDataModel>.ValueCollection growStage2 = CacheManager.GrowStageMasterData.Values;
			foreach (GrowStageDataModel item in growStage2) 
			{
				if (level < item.min_lv) 
				{
					break;
				}
				else 
				{
					if (item.max_lv < level) 
					{
						value = item.max_lv - (item.min_lv-1);
					} 
					else 
					{
						value = level - item.min_lv;
					}
					goal += value * (int)(item.grow_rate * unitDataModel.hp_grow);
				}
			}

			return goal - start;
		}

		/// <summary>
		/// Same stage calculation as GetGrowHp, using base atk and atk_grow.
		/// </summary>
		private int GetGrowAtk(int level)
		{
			int value;
			int unitAtk = unitDataModel.atk;
			int start = unitAtk;

			Dictionary<string, GrowStageDataModel>.ValueCollection growStage1 = CacheManager.GrowStageMasterData.Values;

			foreach (GrowStageDataModel item in growStage1) 
			{
				if (level - 1 < item.min_lv) 
				{
					break;
				} 
				else 
				{
					if (item.max_lv < level - 1) 
					{
						value = item.max_lv - (item.min_lv-1);
					} 
					else 
					{
						value = level - 1 - item.min_lv;
					}
					start += value * (int)(item.grow_rate * unitDataModel.atk_grow);
				}
			}

			int goal = unitAtk;
			Dictionary<string, GrowStageDataModel>.ValueCollection growStage2 = CacheManager.GrowStageMasterData.Values;
			foreach (GrowStageDataModel item in growStage2) 
			{
				if (level < item.min_lv) 
				{
					break;
				}
				else 
				{
					if (item.max_lv < level) 
					{
						value = item.max_lv - (item.min_lv-1);
					} 
					else 
					{
						value = level - item.min_lv;
					}
					goal += value * (int)(item.grow_rate * unitDataModel.atk_grow);
				}
			}
			return goal - start;
		}

		//スキルの進化を求める
		private List<int> GetSkillIDList(int unitID)
		{
			// Builds one entry per command slot, keyed "0", "1" and so on in the unit's command
			// master. Each entry is the skill_evolve at upgrade level 1 of that slot's skill_id.
			// unitSkillLv has seven entries, so a unit may have at most seven command slots.
			List<int> list = new List<int> ();
			Dictionary<string, UnitCommandDataModel> masterUC = CacheManager.UnitCommandMasterData [unitID.ToString ()];
			List<int>  unitSkillLv = new List<int> (){1,1,1,1,1,1,1};

			int c = 0;
			for(int i = 0; i < masterUC.Count; ++i ) 
			{
				c = masterUC [i.ToString ()].skill_id;
				list.Add (CacheManager.SkillUpgradeMasterData [c.ToString ()] [unitSkillLv[i].ToString ()].skill_evolve);
			}

			return list;
		}

		//スキル情報
		List<int> skillList = new List<int>();
		/// <summary>
		/// Returns immediately for units that CheckMyUnit rejects. Otherwise it shows the first
		/// popup without delay and yields each frame until all three queues are empty and the popup
		/// is destroyed, so a caller can yield on it.
		/// </summary>
		public IEnumerator CheckSkillAndAbility(int i)
		{

			if (!Singleton<BattleResultDataManager>.Instance.CheckMyUnit (i))
				yield break;
			
			StartCoroutine(CreateResultPopup(false));

			while (resultGetSkill.Count > 0 || resultUpGradeSkill.Count > 0 || resultPopupAbilityStr.Count > 0 || Popup != null)
			{
				yield return 0;
			}
		}


		/// <summary>
		/// Scans downward from level for the first level key in this rarity's unlock table; with
		/// keys 1, 10 and 20, level 15 yields the row for 10. It returns null when no key exists at
		/// or below level.
		/// </summary>
		private UnitUnlockDataModel GetUnitUnlock(int rarity, int level)
		{
			UnitUnlockDataModel result = null;
			Dictionary<string, UnitUnlockDataModel> unitUnlockMaster = CacheManager.UnitUnlockMasterData [rarity.ToString ()];
			for (int lv = level; lv > 0; --lv) {
				if (unitUnlockMaster.ContainsKey (lv.ToString ())) {
					result = unitUnlockMaster [lv.ToString ()];
					break;
				}
			}
			return result;
		}


		/// <summary>
		/// A slot counts as a new skill only when its unlock value was 0 before and is greater now.
		/// </summary>
		private void CheckReleaseSkill(UnitUnlockDataModel data)
		{
			if(previousUnitUnlock.command01 <  data.command01 && previousUnitUnlock.command01 == 0)
			{
				resultGetSkill.Add(CacheManager.SkillMasterData[skillList [0].ToString()].name);
			}

			if(previousUnitUnlock.command02 <  data.command02 && previousUnitUnlock.command02 == 0)
			{
				resultGetSkill.Add(CacheManager.SkillMasterData[skillList [1].ToString()].name);
			}

			if(previousUnitUnlock.command03 <  data.command03 && previousUnitUnlock.command03 == 0)
			{
				resultGetSkill.Add(CacheManager.SkillMasterData[skillList [2].ToString()].name);
			}

			if(previousUnitUnlock.command04 <  data.command04 && previousUnitUnlock.command04 == 0)
			{
				resultGetSkill.Add(CacheManager.SkillMasterData[skillList [3].ToString()].name);
			}

			if(previousUnitUnlock.command05 <  data.command05 && previousUnitUnlock.command05 == 0)
			{
				resultGetSkill.Add(CacheManager.SkillMasterData[skillList [4].ToString()].name);
			}

			if(previousUnitUnlock.command06 <  data.command06 && previousUnitUnlock.command06 == 0)
			{
				resultGetSkill.Add(CacheManager.SkillMasterData[skillList [5].ToString()].name);
			}

			if(previousUnitUnlock.command07 <  data.command07 && previousUnitUnlock.command07 == 0)
			{
				resultGetSkill.Add(CacheManager.SkillMasterData[skillList [6].ToString()].name);
			}
		}

		//アップグレード解放
		private void CheckReleaseSkillUpGrade(UnitUnlockDataModel data)
		{
			if(previousUnitUnlock.command01 <  data.command01 && data.command01 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList [0].ToString()].name);
			}
			
			if(previousUnitUnlock.command02 <  data.command02 && data.command02 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList [1].ToString()].name);
			}
			
			if(previousUnitUnlock.command03 <  data.command03 && data.command03 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList [2].ToString()].name);
			}
			
			if(previousUnitUnlock.command04 <  data.command04 && data.command04 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList [3].ToString()].name);
			}
			
			if(previousUnitUnlock.command05 <  data.command05 && data.command05 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList [4].ToString()].name);
			}
			
			if(previousUnitUnlock.command06 <  data.command06 && data.command06 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList [5].ToString()].name);
			}
			
			if(previousUnitUnlock.command07 <  data.command07 && data.command07 != 1)
			{
				resultUpGradeSkill.Add(CacheManager.SkillMasterData[skillList [6].ToString()].name);
			}
		}


		/// <summary>
		/// Queues the unit's ability ID for a slot whose unlock value changed, provided that slot
		/// holds an ability (non-zero ID).
		/// </summary>
		private void CheckReleaseAbility(UnitUnlockDataModel data, UnitDataModel uData)
		{
			if(previousUnitUnlock.ability01 != data.ability01 && uData.ability01 != 0)
			{
				resultPopupAbilityStr.Add(uData.ability01);
			}

			if(previousUnitUnlock.ability02 != data.ability02 && uData.ability02 != 0)
			{
				resultPopupAbilityStr.Add(uData.ability02);
			}

			if(previousUnitUnlock.ability03 != data.ability03 && uData.ability03 != 0)
			{
				resultPopupAbilityStr.Add(uData.ability03);
			}
			if(previousUnitUnlock.ability04 != data.ability04 && uData.ability04 != 0)
			{
				resultPopupAbilityStr.Add(uData.ability04);
			}
		}

		/// <summary>
		/// One step of the popup chain, with priority new skills, then upgrades, then abilities;
		/// each call shows one entry and returns. The popup button calls this again with wait set,
		/// allowing 0.27 seconds for the close animation. When all queues are empty, it closes and
		/// destroys the popup, which ends the wait in CheckSkillAndAbility.
		/// </summary>
		private IEnumerator CreateResultPopup(bool wait)
		{
			if (wait) 
			{
				yield return new WaitForSeconds (0.27f);
			}

			if (resultGetSkill.Count > 0) 
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.NewSkill);
				Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitDataModel.id, CriSoundModel.EtcVoice.SkillRelease);
				SkillPopupProcess ("新たなスキルが解放されました", false);
				yield break;
			}

			if (resultUpGradeSkill.Count > 0) 
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.SkillUpgradeRelease);
				Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitDataModel.id, CriSoundModel.EtcVoice.LevelUp);
				SkillPopupProcess ("スキルアップグレードが可能になりました", true);
				// Lets the controller know an upgrade became available during this result.
				controller.isSkillUpGrade = true;
				yield break;
			}

			if (resultPopupAbilityStr.Count > 0)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.NewAbility);
				Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitDataModel.id, CriSoundModel.EtcVoice.AbilityRelease);
				AbilityPopup();
				yield break;
			}

			if (Popup != null) 
			{
				Popup.transform.FindChild ("ResultPopupRelease").GetComponent<BattleResultUnitReleasePopupObject> ().popupAnimator.SetBool ("ResultPopupFlag", false);
				yield return new WaitForSeconds (0.27f);
				Destroy (Popup);
			}
		}

		/// <summary>
		/// Creates the popup on first use, then writes the front entry of the chosen queue, removes
		/// it, and plays the show animation. Callers only pass a queue they have checked is
		/// non-empty.
		/// </summary>
		private void SkillPopupProcess(string baseText, bool isUpGrade)
		{
			if (Popup == null) 
			{
				Popup = Instantiate(Singleton<BattleResultObject>.Instance.SkillPopup);
				Popup.GetComponent<Canvas>().worldCamera = Singleton<BattleResultObject>.Instance.unitModelParent.GetComponent<BattleResultUnitModelParentObject>().UnitModelCamera.GetComponent<Camera>();
				BattleResultUnitReleasePopupObject popCom = Popup.transform.FindChild("ResultPopupRelease").GetComponent<BattleResultUnitReleasePopupObject>();

				StartCoroutine(popCom.UnitImageDownLoad(unitDataModel.id, unitSkinID));

				popCom.Skill.SetActive(true);
				// First().Repeat() resubscribes after each click so every press advances the
				// chain; AddTo ties the subscription's lifetime to Popup.
				popCom.thisBtn.OnClickAsObservable ().First ().Repeat ().Subscribe (_ => 
				{
					popCom.skillAnimator.SetBool("ResultPopupFlag", false);
					StartCoroutine(CreateResultPopup(true));
				}).AddTo (Popup);
			}

			BattleResultUnitReleasePopupObject com = Popup.transform.FindChild("ResultPopupRelease").GetComponent<BattleResultUnitReleasePopupObject>();
			com.SkillBaseText.text = baseText;
			if (isUpGrade) 
			{
				com.SkillNameText.text = resultUpGradeSkill [0];
				resultUpGradeSkill.RemoveAt (0);
			} 
			else 
			{
				com.SkillNameText.text = resultGetSkill [0];
				resultGetSkill.RemoveAt (0);
			}

			com.skillAnimator.SetBool ("ResultPopupFlag", true);
		}

		/// <summary>
		/// Reuses an existing popup by switching its skill panel off and its ability panel on, or
		/// creates a new one with the ability panel showing. It then displays the front queued
		/// ability and removes it from the queue.
		/// </summary>
		private void AbilityPopup()
		{
			if (Popup != null) 
			{
				Popup.transform.FindChild("ResultPopupRelease").GetComponent<BattleResultUnitReleasePopupObject>().Skill.SetActive(false);
				Popup.transform.FindChild("ResultPopupRelease").GetComponent<BattleResultUnitReleasePopupObject>().Ability.SetActive(true);
			} 
			else 
			{
				Popup = Instantiate(Singleton<BattleResultObject>.Instance.SkillPopup);
				Popup.GetComponent<Canvas>().worldCamera = Singleton<BattleResultObject>.Instance.unitModelParent.GetComponent<BattleResultUnitModelParentObject>().UnitModelCamera.GetComponent<Camera>();
				BattleResultUnitReleasePopupObject popCom = Popup.transform.FindChild("ResultPopupRelease").GetComponent<BattleResultUnitReleasePopupObject>();
				StartCoroutine(popCom.UnitImageDownLoad(unitDataModel.id, unitSkinID));
				popCom.Skill.SetActive(false);
				popCom.Ability.SetActive(true);
				popCom.thisBtn.OnClickAsObservable ().First ().Repeat ().Subscribe (_ => 
				{
					popCom.abilityAnimator.SetBool("ResultPopupFlag", false);
					StartCoroutine(CreateResultPopup(true));
				}).AddTo (Popup);
			}


			// Line breaks are stripped from the name so it fits the single-line name text; the
			// effect text keeps the comment as stored.
			string abilityName = CacheManager.AbilityMasterData[resultPopupAbilityStr[0].ToString()].name.Replace("\n", string.Empty);
			Popup.transform.FindChild("ResultPopupRelease").GetComponent<BattleResultUnitReleasePopupObject>().AbilityNameText.text 
			= abilityName;
			Popup.transform.FindChild("ResultPopupRelease").GetComponent<BattleResultUnitReleasePopupObject>().EffectText.text 
			= CacheManager.AbilityMasterData[resultPopupAbilityStr[0].ToString()].comment;
			resultPopupAbilityStr.RemoveAt(0);

			Popup.transform.FindChild("ResultPopupRelease").GetComponent<BattleResultUnitReleasePopupObject>().abilityAnimator.SetBool("ResultPopupFlag", true);
		}
		
	}
}
