/*
 * Loads every asset a gacha-item battle needs (sounds, the event icon, background, unit bundles,
 * skill effects and shared battle effects), then marks the model as ready. Load resets two
 * counters and starts one coroutine per asset. Each coroutine raises loadingCount when it starts a
 * load and raises loadedCount when that load finishes; sound loads finish through callbacks.
 * WaitLoadEnd polls until the two counters match, then adds runtime components to each skill
 * effect asset and sets IsAssetsLoaded. The first timeout stops all loading and shows a popup that
 * either restarts Load with a new model or returns to the logo scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Battle;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace GachaItem
{
	public class GachaItemLoadManager : MonoBehaviour
	{
	
		/// <summary>
		/// Set by Load and read by every loader coroutine and by Unload, so Unload must not run
		/// before Load has been called.
		/// </summary>
		private GachaItemModel model;

		private const string battleBGFilePath = "/Battle_bg/";
		private const string buffEffectPath = "/Effect/Battle/States/Buff/";
		private const string debuffEffectPath = "/Effect/Battle/States/Debuff/";
		private const string hitEffectPath = "/Effect/Battle/Hit/";
		private const string commonEffectPath = "/Effect/Battle/Other/";
		private const string skillEffectFilePath = "/Character/C_Effect/Attack/";
		private const string allyModelFilePath = "/Character/C_Animation/Base_set/";
		private const string unitSkillAnim = "/Character/C_Animation/Treasure_Battle/";
		private const string unitSkillEffect = "/Character/C_Effect/Treasure_Battle/";
		private const string eventIcon	= "/Image/icon/TreasureBattle/";
		private const string guildFacilityIcon = "/Image/icon/GuildFacilityPoint/";
		
		/// <summary>
		/// Pending-work counters shared by all coroutines. A coroutine that yields break on timeout
		/// never raises loadedCount, so the counts then never match; MakeTimeoutPopup stops
		/// WaitLoadEnd in that case.
		/// </summary>
		private int loadedCount;
		private int loadingCount;

		/// <summary>
		/// Makes sure only the first timeout in a load pass shows a popup. Load clears it again for
		/// a retry.
		/// </summary>
		private bool isLoadError;

		/// <summary>
		/// The nonzero check keeps the initial 0/0 state from reading as finished, for example
		/// before any coroutine has reached its first increment.
		/// </summary>
		private bool isLoaded {get{return loadedCount !=0 && loadingCount == loadedCount;}}
		
		/// <summary>
		/// Per-sound progress keyed by a prefix plus an ID, such as "Skill12". An entry is added
		/// when a sound load starts and is removed when its final callback fires.
		/// </summary>
		private Dictionary<string, float> loadingSoundDic = new Dictionary<string, float>();

		/// <summary>
		/// Skill IDs already handled in the current AttachSkillComponents pass. The list is cleared
		/// before and after each pass.
		/// </summary>
		private List<int> attachedSkills = new List<int>();

		/// <summary>
		/// Resets all shared state first because MakeTimeoutPopup's retry calls Load again on the
		/// same component.
		/// </summary>
		public void Load(GachaItemModel model)
		{
			loadedCount = 0;
			loadingCount = 0;
			
			isLoadError = false;
			
			loadingSoundDic.Clear();
			
			Singleton<BattleEffectManager>.Instance.Initialize();

			this.model = model;
			
			// Requested before LoadSkillRootSE starts, because that coroutine waits on the sound
			// loader's isBattleDefaultLoadEnd flag.
			Singleton<CriSoundLoader>.Instance.LoadBattleSystemSE();
			StartCoroutine(LoadSkillRootSE());
			StartCoroutine(LoadEventIcon());
			StartCoroutine(LoadBaseAnimations());
			StartCoroutine(LoadBackground());
			// Distinct skill IDs in first-seen order for LoadMyUnit. For example, entries with
			// skill IDs 5, 5 and 7 give [5, 7]. LoadEnemyUnit and LoadSkill are still started once
			// per entry and drop duplicates themselves.
			var skillIDs = new List<int>();
			foreach(var eb in model.BattleDataList)
			{
				StartCoroutine(LoadEnemyUnit(eb.EnemyID));
				StartCoroutine(LoadSkill(eb.SkillID));
				if(!skillIDs.Contains(eb.SkillID))
				{
					skillIDs.Add(eb.SkillID);
				}
			}
			StartCoroutine(LoadMyUnit(skillIDs));
			LoadEffects();
			StartCoroutine(LoadTreasureStartAssetCoroutine());
			
			// Entries still holding LoadSkill's null placeholder are skipped by the null check in
			// LoadEffects(Skill). LoadSkill calls LoadEffects itself once it has built the Skill.
			foreach(var skill in model.Skills.Values)
			{
				LoadEffects(skill);
			}
			StartCoroutine(LoadAllyUnitVoice(model.MainUnitID));
			// Started last, so every coroutine above has already run up to its first yield and
			// added its loadingCount.
			StartCoroutine(WaitLoadEnd());
		}
		
		public void Unload()
		{
			Singleton<CriSoundLoader>.Instance.UnloadUnitTypeVoice(model.MainUnitID, UnitVoiceType.Battle);
			foreach(var enemy in model.BattleDataList)
			{
				Singleton<CriSoundLoader>.Instance.UnloadMonsterVoice(enemy.EnemyID);
			}
			
			// Unload releases the main unit's battle voice and each enemy's monster voice, cancels
			// pending bind and sheet work, unloads the battle sound-effect groups and destroys
			// each loaded skill effect asset.
			Singleton<CriBindQueue>.Instance.CancelAll();
			Singleton<CriSheetQueue>.Instance.CancelAll();
			Singleton<CriSoundLoader>.Instance.UnLoadBattleSystemSE();
			Singleton<CriSoundLoader>.Instance.UnloadAllySkillSE();
			Singleton<CriSoundLoader>.Instance.UnloadJobSkillSE();
			Singleton<CriSoundLoader>.Instance.UnLoadUltSE();
			Singleton<CriSoundLoader>.Instance.UnLoadEnemySkillSE();
			
			foreach(var skill in model.Skills.Values)
			{
				if(skill.EffectAsset != null)
				{
					// The second argument allows Unity to destroy the asset itself, not just an
					// instance of it.
					UnityEngine.Object.DestroyImmediate(skill.EffectAsset,true);
				}
			}
		}
		
		private IEnumerator WaitLoadEnd()
		{
			while(!isLoaded)
			{
				yield return Waits.Wait;
			}
			
			// Runs only after every counted load has finished, because it touches each skill's
			// EffectAsset.
			AttachSkillComponents();
			
			// Waits one more frame after attaching components before other code sees
			// IsAssetsLoaded.
			yield return Waits.Wait;
			model.IsAssetsLoaded = true;
		}
		
		private IEnumerator LoadEventIcon()
		{
			loadingCount++;

			// Guild gacha uses a fixed facility texture. Otherwise the path is built from the
			// event icon folder, "et", the event item ID passed through Complete(4), and "_tex".
			string path = Singleton<GachaItemManager>.Instance.GuildGacha ? guildFacilityIcon + "pg_facility_tex" : ZalviNixExtensions.Composite(new string[]{eventIcon, "et", model.EventItemID.Complete(4), "_tex"});
			using(var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 1, string.Empty))
			{
				while(!res.IsDone)
				{
					yield return 0;
				}
				if(res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				model.EventIconTex = res.AssetBundle as Texture2D;
			}

			// The UI reads EventIconTex only after the model holds the texture.
			Singleton<GachaItemUIController>.Instance.SetImage();
			loadedCount ++;
		}

		private IEnumerator LoadBaseAnimations()
		{
			// The base animation set is chosen by the main unit's job, not by the unit itself.
			int jobID = CacheManager.UnitMasterData[model.MainUnitID.ToString()].job_id;
			loadingCount++;
			string path = ZalviNixExtensions.Composite(new string[]{allyModelFilePath, "jo", jobID.Complete(4), "_base_set"});
			using(var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 3, string.Empty))
			{
				while(!res.IsDone)
				{
					yield return 0;
				}
				
				if(res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				
				model.AllyBaseAnimation = res.AssetBundle as GameObject;
				
			}
			
			loadedCount++;
		}

		private IEnumerator LoadMyUnit(List<int> skillIDs)
		{
			loadingCount++;
			
			// LoadUnitGachaItem also receives the distinct skill IDs, so the unit bundle is loaded
			// together with the skills used in this battle.
			UnitAssetPath unitAsset = new UnitAssetPath(model.MainUnitID, 0);
			var unitBundle = Singleton<UnitLoader>.Instance.LoadUnitGachaItem(unitAsset, skillIDs);

			while(!unitBundle.IsDone)
			{
				yield return 0;
			}
			
			if(unitBundle.IsTimeout)
			{
				MakeTimeoutPopup();
				yield break;
			}

			model.MainUnitBundle = unitBundle;

			loadedCount++;
		}
		
		private IEnumerator LoadEnemyUnit(int unitID)
		{
			// A default placeholder is stored before the first yield. StartCoroutine runs the body
			// up to that yield at once, so a later call in the same Load loop for the same enemy
			// finds the key and exits without counting.
			if(model.EnemyUnitBundles.ContainsKey(unitID))
			{
				yield break;
			}

			model.EnemyUnitBundles.Add(unitID, default(UnitBundle));
			loadingCount++;
			
			var enemy = Singleton<UnitLoader>.Instance.LoadMonsterGachaItem(unitID);

			while(!enemy.IsDone)
			{
				yield return 0;
			}
			
			if(enemy.IsTimeout)
			{
				MakeTimeoutPopup();
				yield break;
			}
			
			model.EnemyUnitBundles[unitID] = enemy;
			loadedCount++;
		}
		
		private IEnumerator LoadBackground()
		{
			loadingCount++;
			
			// For example, the path is the background folder, "bb", the background ID passed
			// through Complete(4), and "_pre".
			var path = ZalviNixExtensions.Composite(new string[]{battleBGFilePath, "bb", model.BackgroundID.Complete(4), "_pre"});
			
			using(var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 1, string.Empty))
			{
				while(!res.IsDone)
				{
					yield return 0;
				}
				
				if(res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				
				model.BackgroundAsset = res.AssetBundle;
			}

			loadedCount++;
		}

		private IEnumerator LoadSkill(int skillID)
		{
			// Same dedupe rule as LoadEnemyUnit: the key is reserved with a null Skill before the
			// first yield.
			if(model.Skills.ContainsKey(skillID))
			{
				yield break;
			}
			model.Skills.Add(skillID, default(Skill));
			
			// The skill's sound effect is awaited before the Skill object is built. This coroutine
			// adds its own loadingCount for the effect bundle only after this wait.
			yield return StartCoroutine(LoadAllySkillSE(skillID));

			Skill skill = new Skill();

			skill.SkillID = skillID;
			skill.SkillBaseID = CacheManager.SkillMasterData[skillID.ToString()].base_id;
			skill.Root = new BattleSkillParams(CacheManager.SkillBaseMasterData[skill.SkillBaseID.ToString()],skillID);
			skill.Details = new List<BattleSkillDetail>();

			var detailMaster = CacheManager.SkillAtkMasterData[skillID.ToString()];
			
			foreach(var master in detailMaster.Values)
			{
				skill.Details.Add(new BattleSkillDetail(master));
			}
			
			// Every detail of a skill loaded here is flagged IsDownAtk, whatever its master data
			// says.
			foreach(var detail in skill.Details)
			{
				detail.IsDownAtk = true;
			}
			
			skill.SubRole = skill.Root.SubRole;

			// Replaces the null placeholder. LoadEffects is then run on the finished skill,
			// because Load's own pass skipped it while it was still null.
			model.Skills[skillID] = skill;

			LoadEffects(skill);

			loadingCount++;
			
			string path = ZalviNixExtensions.Composite(new string[]{skillEffectFilePath, "ua", skillID.Complete(4), "_eff"});

			using(var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 3, string.Empty))
			{
				while(!res.IsDone)
				{
					yield return 0;
				}
				
				if(res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				
				// Stored on the Skill so that Unload can destroy it and
				// AttachSkillComponentsActual can add components to it.
				skill.EffectAsset = res.AssetBundle as GameObject;
			}
			
			loadedCount++;
		}
		
		/// <summary>
		/// Loads shared effects needed whatever skills are present: hit effects 28 to 30 and common
		/// effects 1 to 28, minus 3, 4, 9 and 10, which gives 24 common bundles.
		/// </summary>
		private void LoadEffects()
		{
			Singleton<BattleEffectManager>.Instance.Initialize();
			
			StartCoroutine(LoadHitEffect(28));
			StartCoroutine(LoadHitEffect(29));
			StartCoroutine(LoadHitEffect(30));
			
			for(int i = 1; i <= 28; i++)
			{
				if(i == 3 || i == 4 || i == 9 || i == 10)
				{
					continue;
				}
				
				StartCoroutine(LoadCommonEffect(i));
			}	
		}
		
		/// <summary>
		/// For each detail, queues its hit effect, its status-change buff, and its status ailment
		/// debuff. EnchantPoison, EnchantParalysis and EnchantRust also pull in debuffs 1, 2 and
		/// 11. The buff and debuff loaders ignore ID 0 and IDs already queued, so repeated calls
		/// are cheap.
		/// </summary>
		private void LoadEffects(Skill skill)
		{
			if(skill == null || skill.Details == null)
			{
				return;
			}
			
			foreach(var detail in skill.Details)
			{
				StartCoroutine(LoadHitEffect((int)Singleton<BattleEffectManager>.Instance.GetHitEffectID(detail)));
				StartCoroutine(LoadBuffEffect((int)detail.StatusChange));
				
				if(detail.StatusChange == StatusChanges.EnchantPoison)
				{
					StartCoroutine(LoadDebuffEffect(1));
				}
				
				if(detail.StatusChange == StatusChanges.EnchantParalysis)
				{
					StartCoroutine(LoadDebuffEffect(2));
				}
				if(detail.StatusChange == StatusChanges.EnchantRust)
				{
					StartCoroutine(LoadDebuffEffect(11));					
				}
				
				StartCoroutine(LoadDebuffEffect((int)detail.StatusAilment));
			}
		}

		private IEnumerator LoadCommonEffect(int effectID)
		{
			loadingCount++;
			
			string path = ZalviNixExtensions.Composite(new string[]{commonEffectPath, "ce", effectID.Complete(4), "_eff"});
			
			using(var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2, string.Empty))
			{
				while(!res.IsDone)
				{
					yield return 0;
				}
				
				if(res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				
				// Added without a key check. Duplicate IDs here depend on
				// BattleEffectManager.Initialize, called from Load, having reset CommonEffects.
				Singleton<BattleEffectManager>.Instance.CommonEffects.Add((CommonEffectID)effectID,res.AssetBundle);
			}
			
			loadedCount++;
		}
		
		private IEnumerator LoadHitEffect(int effectID)
		{
			// The key is reserved with null before yielding, so the same hit effect requested by
			// several skill details loads only once.
			if(Singleton<BattleEffectManager>.Instance.HitEffects.ContainsKey((HitEffectID)effectID))
			{
				yield break;
			}
			
			Singleton<BattleEffectManager>.Instance.HitEffects.Add((HitEffectID)effectID,null);
			
			// Counts two units of work: the hit sound, finished by the IncrementLoadedCount
			// callback, and the effect bundle, finished at the end of this method.
			loadingCount++;
			loadingCount++;
			
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadHitEffectSE(IncrementLoadedCount, effectID));
			
			string path = ZalviNixExtensions.Composite(new string[]{hitEffectPath, "he", effectID.Complete(4), "_eff"});
			
			using(var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2, string.Empty))
			{
				while(!res.IsDone)
				{
					yield return 0;
				}

				if(res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				
				Singleton<BattleEffectManager>.Instance.HitEffects[(HitEffectID)effectID] = res.AssetBundle;
			}
			
			loadedCount++;
		}
		
		private IEnumerator LoadBuffEffect(int effectID)
		{
			var statusChange = (StatusChanges)effectID;
			
			// A value of 0 means the detail has no status change, so nothing is loaded or counted.
			if(statusChange == 0 || Singleton<BattleEffectManager>.Instance.BuffInEffects.ContainsKey(statusChange))
			{
				yield break;
			}
			
			Singleton<BattleEffectManager>.Instance.BuffInEffects.Add((StatusChanges)effectID,null);
			
			// As in LoadHitEffect: one count for the sound through the callback, and one for the
			// in/loop bundle pair.
			loadingCount++;
			loadingCount++;
			
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadBuffSE(IncrementLoadedCount, effectID));

			var inPath = ZalviNixExtensions.Composite(new string[]{buffEffectPath, "sb", effectID.Complete(4), "_in_eff"});
			var loopPath = ZalviNixExtensions.Composite(new string[]{buffEffectPath, "sb", effectID.Complete(4), "_loop_eff"});
			
			using(var res1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(inPath, false, false, 2, string.Empty))
			using(var res2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(loopPath, false, false, 2, string.Empty))
			{
				// Both bundles load in parallel and are counted as a single unit. A timeout on
				// either one aborts both.
				while(!res1.IsDone || !res2.IsDone)
				{
					yield return 0;
				}

				if(res1.isTimeout || res2.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				
				Singleton<BattleEffectManager>.Instance.BuffInEffects[statusChange] = res1.AssetBundle;
				
				// BuffLoopEffects has no guard of its own. It relies on the BuffInEffects
				// reservation above to keep this key unique.
				Singleton<BattleEffectManager>.Instance.BuffLoopEffects.Add(statusChange,res2.AssetBundle);
			}
			
			loadedCount++;		
		}
		
		private IEnumerator LoadDebuffEffect(int effectID)
		{
			var statusAilment = (StatusAilment)effectID;
			
			// Mirrors LoadBuffEffect but for StatusAilment, filling DebuffInEffects and
			// DebuffLoopEffects.
			if(statusAilment == 0 || Singleton<BattleEffectManager>.Instance.DebuffInEffects.ContainsKey(statusAilment))
			{
				yield break;
			}

			Singleton<BattleEffectManager>.Instance.DebuffInEffects.Add(statusAilment,null);
			
			loadingCount++;
			loadingCount++;
			
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadDebuffSE(IncrementLoadedCount, effectID));

			var inPath = ZalviNixExtensions.Composite(new string[]{debuffEffectPath, "sd", effectID.Complete(4), "_in_eff"});
			var loopPath = ZalviNixExtensions.Composite(new string[]{debuffEffectPath, "sd", effectID.Complete(4), "_loop_eff"});
			
			using(var res1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(inPath, false, false, 2, string.Empty))
			using(var res2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(loopPath, false, false, 2, string.Empty))
			{
				while(!res1.IsDone || !res2.IsDone)
				{
					yield return 0;
				}

				if(res1.isTimeout || res2.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				
				Singleton<BattleEffectManager>.Instance.DebuffInEffects[statusAilment] = res1.AssetBundle;
				
				Singleton<BattleEffectManager>.Instance.DebuffLoopEffects.Add(statusAilment,res2.AssetBundle);

			}
			
			loadedCount++;		
		}
		
		private IEnumerator LoadTreasureStartAssetCoroutine()
		{
			loadingCount++;
			
			Singleton<BattleEffectManager>.Instance.ProductionDic.Add(ProductionType.TreasureStart,null);
			// {0:D4} zero-pads to four digits, so the path is "/Production/UI/pu0029_pre".
			var path = string.Format("/Production/UI/pu{0:D4}_pre", 29);
			
			using(var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2, string.Empty))
			{
				while(!res.IsDone)
				{
					yield return 0;
				}

				if(res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}

				Singleton<BattleEffectManager>.Instance.ProductionDic[ProductionType.TreasureStart] = res.AssetBundle;
			}
			
			loadedCount++;
		}

		
		/// <summary>
		/// Passed to the sound loader as the completion callback for hit, buff and debuff sounds.
		/// Each call matches one of the paired loadingCount increments.
		/// </summary>
		private void IncrementLoadedCount()
		{
			loadedCount ++;
		}
		
		/// <summary>
		/// Counted once here. loadedCount is raised only in the inner callback, after install and
		/// bind have finished and the separately started LoadUnitVoice has completed. The outer
		/// yield waits for install and bind only.
		/// </summary>
		private IEnumerator LoadAllyUnitVoice(int unitID)
		{
			loadingCount++;

			var key = "unitVoice" + unitID;
			var current = 0.0f;

			if(!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key,current);
			}

			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(unitID, () =>
			{
				StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadUnitVoice(unitID, UnitVoiceType.Battle,new List<int>{unitID},() =>
				{
					loadedCount++;
					if(loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic.Remove(key);
					}
				}));
			},(response) =>
			{
				if(response == null)
				{
					return;
				}

				if(loadingSoundDic.ContainsKey(key))
				{
					// Stores request progress scaled by 0.99. For example, progress 0.5 stores
					// 0.495. The entry is removed rather than set to the full value when loading
					// ends.
					loadingSoundDic[key] = (response.request.Progress * 0.99f);
				}

			}));
		}
		
		private IEnumerator LoadEnemyUnitVoice(int unitID)
		{
			loadingCount++;
			
			var key = "EnemyVoice" + unitID;
			var current = 0.0f;

			if(!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key,current);
			}

			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindMonsterVoice(unitID, () =>
			{
				StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadMonsterVoice(unitID,() =>
				{
					loadedCount++;
					if(loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic.Remove(key);
					}
				}));
			},(response) =>
			{
				if(response == null)
				{
					return;
				}
				
				if(loadingSoundDic.ContainsKey(key))
				{
					loadingSoundDic[key] = (response.request.Progress * 0.99f);
				}
			}));
		}
		
		/// <summary>
		/// Same pattern as LoadAllyUnitVoice: install and bind the skill's sound effect, then load
		/// it. One loadingCount is matched by one loadedCount in the final callback.
		/// </summary>
		private IEnumerator LoadAllySkillSE(int skillID)
		{
			loadingCount++;
			
			var key = "Skill" + skillID;
			var current = 0.0f;
			
			if(!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key,current);
			}
			
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindAllySkillSE(skillID, () =>
				{
					StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadAllySkillSE(skillID,() =>
						{
							loadedCount++;
							if(loadingSoundDic.ContainsKey(key))
							{
								loadingSoundDic.Remove(key);
							}
						}));
				}, (response) =>
				{
					if(response == null)
					{
						return;
					}

					if(loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic[key] = (response.request.Progress * 0.99f);
					}

				}));
		}
		
		/// <summary>
		/// Because of the isLoadError guard, later timeouts from coroutines already in flight are
		/// ignored. The method stops this component's and UnitLoader's coroutines, cancels asset
		/// bundle loads and sound queues, then shows the popup.
		/// </summary>
		private void MakeTimeoutPopup()
		{
			if(isLoadError)
			{
				return;
			}
			isLoadError = true;
			StopAllCoroutines();
			Singleton<UnitLoader>.Instance.StopAllCoroutines();
			Singleton<AssetBundleManager>.Instance.CancelLoad();
			CancelSoundQueue();
			
			// The first callback clears the pending state and restarts Load with a model from
			// SetNewModel. The second returns to the logo scene.
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ",() =>
            {
				StopAllCoroutines();
				Singleton<AssetBundleManager>.Instance.CancelLoad();
				CancelSoundQueue();
				Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck.Clear();
				loadingSoundDic.Clear();
				Load(Singleton<GachaItemManager>.Instance.SetNewModel());
            },() =>
			{
				StartCoroutine (Singleton<GameSceneManager>.Instance.GoBackLogo());
			});
		}
		
		
		
		/// <summary>
		/// Runs once per completed load. The attachedSkills list stops the same SkillID from being
		/// processed twice in one pass.
		/// </summary>
		private void AttachSkillComponents()
		{
			attachedSkills.Clear();
			
			foreach(var skill in model.Skills.Values)
			{

				AttachSkillComponentsActual(skill);

			}
			attachedSkills.Clear();
		}
		
		private void AttachSkillComponentsActual(Skill skill)
		{
			if(attachedSkills.Contains(skill.SkillID))
			{
				return;
			}
			attachedSkills.Add(skill.SkillID);
			// The root gets SkillParams unconditionally. GetComponentsInChildren with true
			// includes the root itself and inactive children, so the loop also handles the root
			// and sees the SkillParams already on it.
			skill.EffectAsset.AddComponent<SkillParams>();
			var childs = skill.EffectAsset.GetComponentsInChildren<Transform>(true);
			foreach(var child in childs)
			{
				if(child.GetComponent<Animation>() != null)
				{
					if(child.gameObject.GetComponent<SoundEventController>() == null)
					{
						child.gameObject.AddComponent<SoundEventController>();
					}
					
					if(child.gameObject.GetComponent<SkillColliderParams>() == null)
					{
						child.gameObject.AddComponent<SkillColliderParams>();
					}
					
					if(child.gameObject.GetComponent<SkillParams>() == null)
					{
						child.gameObject.AddComponent<SkillParams>();
					}
					
					
					
					// Only objects whose Animation holds exactly four clips get the projectile
					// set: movement, shot event controller, Bullet, and a sleeping Rigidbody2D
					// with gravity turned off. Each component is added only if it is missing.
					if(child.GetComponent<Animation>().GetClipCount() == 4 )
					{
						if(child.gameObject.GetComponent<FireballMovement>() == null)
						{
							child.gameObject.AddComponent<FireballMovement>();
						}
						if(child.gameObject.GetComponent<ShashutsuEventController>() == null)
						{
							child.gameObject.AddComponent<ShashutsuEventController>();
						}
						if(child.gameObject.GetComponent<Bullet>() == null)
						{
							child.gameObject.AddComponent<Bullet>();
						}
						if(child.gameObject.GetComponent<Rigidbody2D>() == null)
						{
							var r2d = child.gameObject.AddComponent<Rigidbody2D>();
							r2d.gravityScale = 0;
							r2d.Sleep();
						}
						
						// Transform.Find looks up a child by name or path under this object.
						// TouchSkillEffect is added only when a child with that name exists.
						var tc = child.Find(FireballMovement.TouchColliderName);
						if(tc != null && child.gameObject.GetComponent<TouchSkillEffect>() == null)
						{
							child.gameObject.AddComponent<TouchSkillEffect>();
						}
					}
					
				}
				
				
				
				
				
				// Any object with a 2D collider is moved to layer 15 and made a trigger, whether
				// or not it has an Animation.
				if(child.GetComponent<Collider2D>() != null)
				{
					child.gameObject.layer = 15;
					child.GetComponent<Collider2D>().isTrigger = true;
				}
				
				// Every transform in the asset ends up inactive, including the root.
				child.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Each sound queue is cancelled and then cleared. The download and bind caches are also
		/// reset, so a retried Load starts with no leftover queued sound work.
		/// </summary>
		private void CancelSoundQueue()
		{
			Singleton<CriInstallQueue>.Instance.CancelAll();
			Singleton<CriInstallQueue>.Instance.ClearAll();
			Singleton<CriBindQueue>.Instance.CancelAll();
			Singleton<CriBindQueue>.Instance.ClearAll();
			Singleton<CriSheetQueue>.Instance.CancelAll();
			Singleton<CriSheetQueue>.Instance.ClearAll();
			Singleton<CriInstallManager>.Instance.ClearDownloadingDic();
			Singleton<CriSoundInstaller>.Instance.ClearBindCache();
		}
		
		private IEnumerator LoadSkillRootSE()
		{
			loadingCount++;
			// Polls every frame until the sound loader reports that its battle default load has
			// finished. LoadBattleSystemSE is requested in Load before this coroutine starts.
			while(!Singleton<CriSoundLoader>.Instance.isBattleDefaultLoadEnd)
			{
				yield return null;
			}
			
			// loadedCount is raised only after the bind finishes and the nested LoadSkillSERoot
			// callback fires.
			yield return StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindSkillSERoot(() =>
				{
					StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadSkillSERoot(() =>
						{
							loadedCount++;
						}));
				}));
		}
	}
}
