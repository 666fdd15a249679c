/*
 * Runs the job-experience stage of the battle result. Start records the Job status, fills each row
 * with pre-battle values, and starts one animation coroutine per job category the player has data
 * for. Each coroutine raises its gauge toward the stored level and exp and increments proEndCount
 * when done; the parent waits for that count, then swaps the skip handler to NextResult.
 * NextResult chooses the next screen or scene from the quest type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace Battle
{
	public class BattleResultJobExpController : MonoBehaviour {
		
		public Animator animator;
		
		/// <summary>
		/// Rows are indexed from 0 while job category ids start at 1, so row k shows category k+1.
		/// </summary>
		public BattleResultJobExpObject[] jobExpObject = new BattleResultJobExpObject[5];
		/// <summary>
		/// Counts finished per-category coroutines; the parent coroutine compares it with the
		/// number of entries in the player's job data.
		/// </summary>
		private int proEndCount = 0;
		
		public float JobExpRiseValue = 1f;	//経験値上昇エフェクト速度(値が大きいほど早い)
		private List<CriAtomExPlayback> PlayBackList = new List<CriAtomExPlayback>();
		
		void Start () {
			Init();
		}
		
		private void Init(){
			Singleton<BattleResultDataManager>.Instance.SetResultStatus(BattleResultDataManager.ResultStatus.Job);
			
			for (int i = 0; i < CacheManager.JobCategoryMasterData.Count; i++) {
				jobExpObject[i].Init(i+1);
			}
			JobExpResultProductionStart();
		}
		
		private void JobExpResultProductionStart(){
			// Registered before the coroutine starts so that a skip during the animation reaches
			// JovExpResultSkip.
			Singleton<BattleResultSkipManager>.Instance.SetSkip(JovExpResultSkip);
			StartCoroutine("JobExpResultProductionAll");
		}
		
		private IEnumerator JobExpResultProductionAll(){
			yield return new WaitForSeconds(0.5f);
			int cnt = 0;
			for (int i = 0; i < CacheManager.JobCategoryMasterData.Count; i++) {
				if(Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i+1) == null)
					continue;
				IEnumerator coroutine = JobExpResultProduction(i+1, i);
				StartCoroutine(coroutine);
				cnt++;
			}
			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.GaugeUp);
			// Checks once per frame until every started category coroutine has incremented
			// proEndCount.
			while(proEndCount < Singleton<GameDataManager>.Instance.jobCategoryData.Data.Count){
				yield return 0;
			}
			
			for (int i = 0; i < PlayBackList.Count; i++) {
				PlayBackList[i].Stop();
			}
			Singleton<CriSoundManager>.Instance.StopAllSE();
			
			Singleton<BattleResultSkipManager>.Instance.SetSkip(NextResult);
		}
		
		/// <summary>
		/// Animates one row: i is the category id used for data lookups and cnt the row index.
		/// Starting level, exp and points come from the pre-battle snapshot, defaulting to level 1,
		/// 0 exp and 0 points when the category has no entry. The gauge maximum comes from the
		/// level table, and is 0 above the server's level cap.
		/// </summary>
		private IEnumerator JobExpResultProduction(long i, int cnt){
			int nowLv = 1;
			if (Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary.ContainsKey(i))
				nowLv= Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary[i].level;
			float nowExp = 0;
			if (Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary.ContainsKey(i))
				nowExp= Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary[i].exp;
			float maxExp = 0;
			if (nowLv <= Singleton<Config>.Instance.serverConfig.jobLevelMax)
			{
				maxExp = CacheManager.JobLvMasterData[nowLv.ToString()].exp;
			}
			else
			{
				maxExp = 0f;
			}
			int nowPoint = 0;
			if (Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary.ContainsKey(i))
				nowPoint= Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary[i].point;
			
			
			
			//レートを求める
			float addExp = Singleton<BattleResultDataManager>.Instance.GetAddJobExp(i);
			float calAddExp = addExp;
			// Example with JobExpRiseValue 1 at 60 fps: requirement 300 and 120 gained give a step
			// of 2, so the gain takes 60 frames.
			float upValue = UpValueRate(maxExp, calAddExp);
			
			
			// アイテムの分だけ経験値が上がる演出
			while(true)
			{
				// アイテムの分経験値を足していく
				nowExp += upValue;
				calAddExp -= upValue;
				
				// Stops once the animated level equals the stored level and exp reaches the stored
				// exp, snapping exp and points to the stored values so a coarse step's overshoot
				// is not shown.
				if (nowLv == Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).level && nowExp >= Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).exp) {
					nowExp = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).exp;
					nowPoint = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).point;
					jobExpObject[cnt].UpdateUI(nowLv, nowExp, maxExp, Singleton<BattleResultDataManager>.Instance.GetAddJobExp(i), nowPoint);
					break;
				}
				
				// 経験値のアップデート
				jobExpObject[cnt].UpdateUI(nowLv, nowExp, maxExp, Singleton<BattleResultDataManager>.Instance.GetAddJobExp(i),nowPoint);
				
				// レベルアップ時演出再生
				if (nowExp >= maxExp) {
					Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.JobLevelUp);
					nowLv++;
					nowPoint++;
					nowExp = 0;
					
					maxExp = CacheManager.JobLvMasterData[nowLv.ToString()].exp;
					upValue = UpValueRate(maxExp, calAddExp);
					jobExpObject[cnt].UpdateUI(nowLv, nowExp, maxExp, Singleton<BattleResultDataManager>.Instance.GetAddJobExp(i),nowPoint);
					// This row waits for the one-second level-up effect while other rows keep
					// animating in their own coroutines.
					yield return StartCoroutine(jobExpObject[cnt].ActiveLvUpEffect());
					// At the cap the gauge is shown full by passing 1 of 1, and the loop ends
					// without the final snap; SetAfterJobUI below writes the stored values after
					// either break.
					if (nowLv >= Singleton<Config>.Instance.serverConfig.jobLevelMax) {
						jobExpObject[cnt].UpdateUI(nowLv, 1, 1, Singleton<BattleResultDataManager>.Instance.GetAddJobExp(i),nowPoint);
						break;
					}
				}
				yield return 0;
			}
			jobExpObject[cnt].SetAfterJobUI(i);			
			proEndCount++;
		}
		
		/// <summary>
		/// 経験値上昇演出スキップ
		/// </summary>
		private void JovExpResultSkip(){
            //演出停止
            StopAllCoroutines();
			for (int i = 0; i < PlayBackList.Count; i++) {
				PlayBackList[i].Stop();
			}
			Singleton<CriSoundManager>.Instance.StopAllSE();
			// Writes final values for every category with player data, including rows already
			// finished. StopAllCoroutines also halted the parent coroutine, so the switch to
			// NextResult happens here instead.
			for (int i = 0; i < CacheManager.JobCategoryMasterData.Count; i++) {
				if(Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i+1) == null)
					continue;
				jobExpObject[i].SetAfterJobUI(i+1);
			}
			Singleton<BattleResultSkipManager>.Instance.SetSkip(NextResult);
		}
		
		/// <summary>
		/// For BATTLESTEP, QUEST and SOLOEXPERIENCEQUEST the first matching check wins: adventure
		/// scene, then my-page scene, then the job-craft prompt, else the solo scene. Other quest
		/// types are dispatched on QuestData.questType, and a type with no case there starts no
		/// transition.
		/// </summary>
		private void NextResult(){
			Singleton<CriSoundManager>.Instance.StopAllSE();
			if (Singleton<BattleResultDataManager>.Instance.CheckJobPoint()) {
				Singleton<GameDataManager>.Instance.jobcraftData.SetBalloonFlg(true);
			}
			
			if(Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.BATTLESTEP ||
			   Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.QUEST ||
			   Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.SOLOEXPERIENCEQUEST){
				if(Singleton<BattleResultDataManager>.Instance.CheckAdventurePart()){
					StartCoroutine(ChangeAdventure());
				}else if(Singleton<BattleResultDataManager>.Instance.CheckReleaseMulti()){
					StartCoroutine(ChangeMypageMultiProd());
				}else if(Singleton<BattleResultDataManager>.Instance.CheckJobPoint()){
					//ジョブレベルアップ時チュートリアル中はクラフトに飛ばさない
					if(Singleton<GameDataManager>.Instance.userData.Tutorial != 4 &&
					   Singleton<GameDataManager>.Instance.userData.Tutorial != 20 &&
					   Singleton<GameDataManager>.Instance.userData.Tutorial != 29)
						MakeGoJobCraftPop();
				}else{
					StartCoroutine(ChangeSoloScene());
				}
			}else{
				//クエストタイプ
				switch((GameDataManager.QuestType)Singleton<BattleResultDataManager>.Instance.QuestData.questType){
					case GameDataManager.QuestType.MULTIQUEST:
						// Positive multi_exp leads to the multi rank screen, otherwise to the
						// battle lobby wait; the raid and other event-multi branches apply the
						// same rule to their own master data.
						if(Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().multi_exp > 0){
							StartCoroutine(NextResultCoroutine());
						}else{
							StartCoroutine(PhotonSingleton<BattleResultManager>.Instance.WaitBackBattleLobby(true));
						}
					break;
					case GameDataManager.QuestType.EVENTMULTIQUEST:
						switch((GameDataManager.EventType)Singleton<BattleResultDataManager>.Instance.QuestData.eventType){
							case GameDataManager.EventType.Raid:
								if(Singleton<BattleResultDataManager>.Instance.GetRaidMultiQuestMasterData().multi_exp > 0){
									StartCoroutine(NextResultCoroutine());
								}else{
									StartCoroutine(PhotonSingleton<BattleResultManager>.Instance.WaitBackBattleLobby(true));
								}
							break;
							case GameDataManager.EventType.SoloEvent:
								if(Singleton<BattleResultDataManager>.Instance.CheckJobPoint()){
									MakeGoJobCraftPop();
								}else{
									StartCoroutine(ChangeSoloScene());
								}
								break;
							case GameDataManager.EventType.Normal:
							case GameDataManager.EventType.CollectionChange:
							case GameDataManager.EventType.CollectionAchievement:
							case GameDataManager.EventType.Challenge:
							default:
								if(Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().multi_exp > 0){
									StartCoroutine(NextResultCoroutine());
								}else{
									StartCoroutine(PhotonSingleton<BattleResultManager>.Instance.WaitBackBattleLobby(true));
								}
							break;
						}
					break;
				}
			}
		}
		
		/// <summary>
		/// Sets the animator flag, then waits 0.27 s before spawning the multi rank object and
		/// destroying this stage.
		/// </summary>
		private IEnumerator NextResultCoroutine(){
			animator.SetBool("NextTapFlag",true);
			yield return new WaitForSeconds(0.27f);
			PhotonSingleton<BattleResultManager>.Instance.MakeObject(Singleton<BattleResultObject>.Instance.MultiRank);
			Destroy(gameObject);
		}
		
		/// <summary>
		/// Asks whether to go to job craft. isDown is checked by each button filter and set by
		/// every path, so only the first of positive, negative or back acts. First() also ends each
		/// button stream after one click.
		/// </summary>
		private void MakeGoJobCraftPop() {
			Singleton<GameDataManager>.Instance.jobcraftData.SetBalloonFlg(true);
			
			//ポップアップ表示
			GameObject popup = PhotonSingleton<BattleResultManager>.Instance.MakePopup(Singleton<BattleResultObject>.Instance.MidPop02);
			PopupObjects com = popup.GetComponent<PopupObjects>();
			com.titleText.text = "確認";
			com.detailText.text = "ジョブレベルが上がりました。\nスタミナが回復しました。\n割り振れるJPが増えました。\nジョブクラフトへ行きますか？";
			bool isDown = false;
			com.positiveBtn.OnClickAsObservable()
				.Where(x => !isDown)
				.First()
				.Subscribe(_ => {
					isDown = true;
					Singleton<BackButtonManager>.Instance.ButtonListClear();
					// The scene change starts only after the close animation reports PopupFlag
					// false, and the coroutine runs on this controller rather than on the popup.
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
						StartCoroutine(ChangeJobCraftScene());
					});
				})
				.AddTo(popup);
			com.negativeBtn.OnClickAsObservable()
				.Where(x => !isDown)
				.First()
				.Subscribe(_ => {
					isDown = true;
					Singleton<BackButtonManager>.Instance.ButtonListClear();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
						StartCoroutine(ChangeSoloScene());
					});
				})
				.AddTo(popup);
			
			Singleton<BackButtonManager>.Instance.SetEvent(this
			                                               , () => {
				isDown = true;
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
					StartCoroutine(ChangeSoloScene());
				});
			}
			, null);
		}
		
		/// <summary>
		/// Each scene change fades to black over 1.5 s first, so cache clearing, shader warm-up and
		/// the Photon disconnect happen behind the black screen; the message queue is paused before
		/// disconnecting. The four change coroutines differ only in the target scene.
		/// </summary>
		private IEnumerator ChangeAdventure(){
			Singleton<BattleResultObject>.Instance.BlackFade.SetActive(true);
			yield return StartCoroutine(Singleton<GameUIManager>.Instance.FadeIO(true,Singleton<BattleResultObject>.Instance.BlackFade, Color.black, 1.5f));
			yield return StartCoroutine(Singleton<NetworkManager>.Instance.ClearCache());
			yield return StartCoroutine(Singleton<GameMasterManager>.Instance.WarmupShader());
			PhotonNetwork.isMessageQueueRunning = false;
			PhotonNetwork.Disconnect();
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Adventure);
		}
		
		private IEnumerator ChangeMypageMultiProd(){
			Singleton<BattleResultObject>.Instance.BlackFade.SetActive(true);
			yield return StartCoroutine(Singleton<GameUIManager>.Instance.FadeIO(true,Singleton<BattleResultObject>.Instance.BlackFade, Color.black, 1.5f));
			yield return StartCoroutine(Singleton<NetworkManager>.Instance.ClearCache());
			yield return StartCoroutine(Singleton<GameMasterManager>.Instance.WarmupShader());
			PhotonNetwork.isMessageQueueRunning = false;
			PhotonNetwork.Disconnect();
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
		}
		
		private IEnumerator ChangeSoloScene(){
			Singleton<BattleResultObject>.Instance.BlackFade.SetActive(true);
			yield return StartCoroutine(Singleton<GameUIManager>.Instance.FadeIO(true, Singleton<BattleResultObject>.Instance.BlackFade, Color.black, 1.5f));
			yield return StartCoroutine(Singleton<NetworkManager>.Instance.ClearCache());
			yield return StartCoroutine(Singleton<GameMasterManager>.Instance.WarmupShader());
			PhotonNetwork.isMessageQueueRunning = false;
			PhotonNetwork.Disconnect();
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Solo);
		}
		
		private IEnumerator ChangeJobCraftScene(){
			Singleton<BattleResultObject>.Instance.BlackFade.SetActive(true);
			yield return StartCoroutine(Singleton<GameUIManager>.Instance.FadeIO(true, Singleton<BattleResultObject>.Instance.BlackFade, Color.black, 1.5f));
			yield return StartCoroutine(Singleton<NetworkManager>.Instance.ClearCache());
			yield return StartCoroutine(Singleton<GameMasterManager>.Instance.WarmupShader());
			PhotonNetwork.isMessageQueueRunning = false;
			PhotonNetwork.Disconnect();
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.JobCraft);
		}
		
		/// <summary>
		/// 経験値の量から演出短縮量を計算する
		/// フレームレートから1秒間に徴収される経験値を算出して演出を1秒に設定します
		/// </summary>
		/// <param name="max">Max exp.</param>
		/// <param name="addExp">Add exp.</param>
		private float UpValueRate(float max, float addExp){
			float val =0;
			// Takes the smaller of requirement and gain, divides it by the target frame rate,
			// scales it by JobExpRiseValue and floors it, with 1 as the minimum. At 60 fps and
			// JobExpRiseValue 1, max 1000 and gain 5000 give 16.67, floored to 16; max 300 and
			// gain 30 give 0.5, raised to 1. A negative target frame rate also yields 1.
			if (max < addExp)
				val = (max / Application.targetFrameRate) * JobExpRiseValue;
			else
				val = (addExp / Application.targetFrameRate) * JobExpRiseValue;
			val = val < 1f ? 1 : Mathf.Floor(val);
			return val;
		}

	}
}
