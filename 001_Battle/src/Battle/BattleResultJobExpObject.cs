/*
 * Shows one job category's row in the job-exp result: level, gained exp, gauge, required and
 * current exp, and job points. The controller fills it from the pre-battle snapshot, then each
 * frame through UpdateUI, and last from the stored player data. Each of the three fill paths shows
 * a full gauge and the max marker at or above the server's level cap, and nothing here hides that
 * marker again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Battle
{
	public class BattleResultJobExpObject : MonoBehaviour {

		public Text JobLevelText;
		public Text AddExpText;
		public Slider JobExpGauge;
		public Text NeedExpText;
		public Text NowExpText;
		public Text JobPointText;
		
		public GameObject LvUpEff;
		public GameObject LvMaxObj;
		
		
		public void Init(long i){
			SetBeforeJobUI(i);
		}
		
		/// <summary>
		/// 前ゲームプレイ後ジョブUI情報で更新
		/// </summary>
		public void SetBeforeJobUI(long i){
			// A category missing from the snapshot shows level 1 with 0 exp and 0 points against
			// the level-1 requirement; the gained exp is shown either way.
			if (Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary.ContainsKey(i)) {
				JobLevelText.text = Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary[i].level.ToString();
			} else {
				JobLevelText.text = "1";
			}
			
			AddExpText.text = Singleton<BattleResultDataManager>.Instance.GetAddJobExp(i).ToString();
			
			if (Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary.ContainsKey(i)) {
				// The gauge is exp over the stored level's requirement, e.g. 150 of 300 gives 0.5.
				JobExpGauge.value = (float)Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary[i].exp / (float)CacheManager.JobLvMasterData[Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary[i].level.ToString()].exp;
			} else {
				JobExpGauge.value = 0f / CacheManager.JobLvMasterData["1"].exp;
			}
			
			if (Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary.ContainsKey(i)) {
				NeedExpText.text = CacheManager.JobLvMasterData[Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary[i].level.ToString()].exp.ToString();
			} else {
				NeedExpText.text = CacheManager.JobLvMasterData["1"].exp.ToString();
			}
			
			if (Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary.ContainsKey(i)) {
				NowExpText.text = Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary[i].exp.ToString();
			} else {
				NowExpText.text = "0";
			}
			
			if (Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary.ContainsKey(i)) {
				JobPointText.text = Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary[i].point.ToString();
			} else {
				JobPointText.text = "0";
			}

			if (Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary.ContainsKey(i)) 
			{
				if(Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary[i].level >= Singleton<Config>.Instance.serverConfig.jobLevelMax)
				{
					JobExpGauge.value = 1;
					LvMaxObj.SetActive(true);
				}
			}
		}
		
		public void SetAfterJobUI(long i)
		{
			// GetData is read once per field, so the category must have data here, as the
			// controller checks before calling.
			JobLevelText.text = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).level.ToString();
			AddExpText.text = Singleton<BattleResultDataManager>.Instance.GetAddJobExp(i).ToString();
			JobExpGauge.value = (float)Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).exp / (float)CacheManager.JobLvMasterData[Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).level.ToString()].exp;
			NeedExpText.text = CacheManager.JobLvMasterData[Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).level.ToString()].exp.ToString();
			NowExpText.text = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).exp.ToString();
			JobPointText.text = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).point.ToString();
			
			if(Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).level >= Singleton<Config>.Instance.serverConfig.jobLevelMax)
			{
				JobExpGauge.value = 1;
				LvMaxObj.SetActive(true);
			}
		}
		
		public void UpdateUI(int lv, float exp, float needExp, float addExp, int point){
			JobLevelText.text = lv.ToString();
			// The controller passes needExp 0 only above the level cap, where the check below
			// replaces the resulting ratio with 1.
			JobExpGauge.value = exp/needExp;
			AddExpText.text = addExp.ToString();
			NeedExpText.text = needExp.ToString();
			NowExpText.text = exp.ToString();
			
			JobPointText.text = point.ToString();
			
			if(lv >= Singleton<Config>.Instance.serverConfig.jobLevelMax)
			{
				JobExpGauge.value = 1;
				LvMaxObj.SetActive(true);
			}
		}
		
		
		/// <summary>
		/// Returns a new clone of LvUpEff, separate from the object that ActiveLvUpEffect toggles.
		/// </summary>
		public GameObject MakeLvupEffect(){
			return Instantiate(LvUpEff) as GameObject;
		}
		
		/// <summary>
		/// Turns the shared LvUpEff object on for one second; callers that yield on this coroutine
		/// wait for the whole effect.
		/// </summary>
		public IEnumerator ActiveLvUpEffect(){
			LvUpEff.SetActive(true);
			yield return new WaitForSeconds(1f);
			LvUpEff.SetActive(false);
		}
	}
}
