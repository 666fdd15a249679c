/*
 * Runs the item gacha scene as a sequence of states driven by the Start coroutine: load assets,
 * build the background and player actor, play one battle per draw, then show the result screen.
 * Start only polls the state field, and other methods move it on: WaitingLoad goes from Loading to
 * Building, InstantiateMyActor to Gacha, and SingleGacha or TenGacha to Result. Each wave spawns
 * an enemy, runs the player forward, waits for Tap, plays a skill and then waits until NextWave is
 * called. Skip stops every coroutine and jumps to Result, and isReachedResult keeps the result
 * from being built twice.
 */
using System.Collections;
using UnityEngine;
using Battle;

namespace GachaItem
{
	/// <summary>
	/// イベントガチャシーンのマネージャー
	/// </summary>
	public class GachaItemManager : Singleton<GachaItemManager> {
		/// <summary>
		/// ユニットのプレファブのリソース名
		/// </summary>
		private const string unitPrefabResourceName = "GachaItemUnit";
		/// <summary>
		/// 走っている時間
		/// </summary>
		private const int runTime = 30;
		/// <summary>
		/// 現在のシーンのステート
		/// </summary>
		[SerializeField]
		private SceneState state;
		/// <summary>
		/// Read-only view of state; only this class writes the field.
		/// </summary>
		public SceneState State { get { return state; } }
		/// <summary>
		/// モデル
		/// </summary>
		public GachaItemModel Model { get; private set; }
		/// <summary>
		/// 素材のロードを管理するコンポーネント
		/// </summary>
		public GachaItemLoadManager LoadManager;
		/// <summary>
		/// 背景の生成を管理するコンポーネント
		/// </summary>
		public GachaItemBackgroundGenerator BackgroundGenerator;
		/// <summary>
		/// ガチャアイテムが出現したときにヒットストップする機能のコンポーネント
		/// </summary>
		public GachaItemHitsController HitsController;
		/// <summary>
		/// ギルド宝物イベントに使うフラグ（ギルド宝物イベントならtrue）
		/// </summary>
		public bool GuildGacha = false;
		/// <summary>
		/// 現在の波（１０連ガチャだと、1~10で変化していく）
		/// </summary>
		public int CurrentWave;
		/// <summary>
		/// ガチャ情報json
		/// </summary>
		private LitJson.JsonData gachaJson;
		/// <summary>
		/// 走るアクターのオブジェクト
		/// </summary>
		private Actor myActor;
		/// <summary>
		/// スキップ可能かどうか
		/// </summary>
		private bool canSkip;
		/// <summary>
		/// 戦闘が開始されているのか
		/// </summary>
		private bool isBattleStarted;
		/// <summary>
		/// タップで進む処理をしているのか
		/// </summary>
		private bool isTapWaiting;
		/// <summary>
		/// 戦闘終了しているかどうか
		/// </summary>
		private bool isWaveCleared;
		/// <summary>
		/// リザルトに進んでいるのか（スキップしたときに多重でリザルト呼ばないように）
		/// </summary>
		private bool isReachedResult;
		/// <summary>
		/// 現在戦っている敵
		/// </summary>
		private Actor currentEnemy;

		/// <summary>
		/// Start
		/// </summary>
		private IEnumerator Start() {
			// ギルド試練でないならフラグを折る
			GuildGacha = false;
			
			//BGM再生しなおし
			Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName [5]);

			// オフライン処理
			if (!PhotonNetwork.connected) {
				// Actors are spawned later through PhotonNetwork.Instantiate, so the scene
				// connects in offline mode when no connection exists.
				PhotonSingleton<PhotonManager>.Instance.ConnectOfflineMode();
			}

			// The second argument is false, so DropObjController.EndParticle is not called while
			// the UI is hidden for loading.
			Singleton<GachaItemUIController>.Instance.SetUIActive(false, false); 

			// スモールローディング表示
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			
			// ロード開始
			Load();
			
			// ロード完了まで待ち
			while(State == SceneState.Loading) {
				// ロード完了でループを抜ける
				yield return Waits.Wait;
			}
			
			// 背景生成
			Build();

			// 背景生成完了まで待ち
			while (State == SceneState.Building) {
				// Build already reaches InstantiateMyActor, which sets Gacha, so this loop
				// normally ends on its first check.
				yield return Waits.Wait;
			}
			
			// 雷が落ちるのに一応待つ
			yield return Waits.Wait;

			// フェード用オブジェクト削除
			Singleton<GameUIManager>.Instance.DeleteSceneFadeObj ();

			// The UI is shown again with end false, so no particle cleanup runs here either.
			Singleton<GachaItemUIController>.Instance.SetUIActive(true, false); 

			// スモールローディング削除
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

			// ガチャ開始処理
			GachaStart();

			// 終了処理まで待機
			while (State == SceneState.Gacha) {
				// Stays in Gacha until the single or ten-draw coroutine sets Result after its last
				// wave.
				yield return Waits.Wait;
			}

			// 終了処理
			Result();

			// This class sets no state after Result, so from here on the coroutine just keeps
			// waiting.
			while (State == SceneState.Result) {
				yield return Waits.Wait;
			}
		}

		/// <summary>
		/// ロード
		/// </summary>
		private void Load() {
			state = SceneState.Loading;
			// The gacha JSON must already be in GameDataManager; a missing event_id key is what
			// switches the scene to the guild variant and its result prefab.
			gachaJson = GameDataManager.Instance.gachaItemConnectData.GachaItemJsonData;
			// event_idがないのでギルド試練
			if (!gachaJson.KeyExists("event_id")) {
				GuildGacha = true;
			} 

			// The model has to exist before WaitingLoad hands it to LoadManager.
			SetNewModel();
			
			// Loading runs as a separate coroutine, so Load returns at once while state stays
			// Loading.
			StartCoroutine (WaitingLoad ());
		}

		/// <summary>
		/// モデル生成
		/// </summary>
		public GachaItemModel SetNewModel() {
			// Builds a fresh model from gachaJson, so it depends on Load having set gachaJson
			// first, and returns the new instance.
			if (Model != null) {
				Model = null;
			}
			Model = new GachaItemModel (gachaJson);
			return Model;
		}
		
		/// <summary>
		/// 背景生成
		/// </summary>
		private void Build() {
			// 背景生成
			BackgroundGenerator.Generate(Model.BackgroundAsset);
			
			// プレイヤーキャラ生成
			InstantiateMyActor();
			// Skip is ignored until this point, so it can never run before the player actor
			// exists.
			canSkip = true;
		}
		
		/// <summary>
		/// ガチャ開始
		/// </summary>
		private void GachaStart() {
			// A simple gacha plays only the first battle entry, and otherwise every entry is
			// played in order.
			if(Model.IsSimpleGacha) {
				StartCoroutine(SingleGacha());
			} else {
				StartCoroutine(TenGacha());
			}
		}

		/// <summary>
		/// リザルト表示
		/// </summary>
		private void Result() {
			// Both Start and Skip can reach this method, so the flag makes any second call a
			// no-op.
			if (isReachedResult) {
				return;
			}
			isReachedResult = true;
			// Resets any speed-up set through ChangeTimeScale so the result screen plays at normal
			// speed.
			Time.timeScale = 1;
			// プレハブをロードしてリザルトを生成
			GameObject go = null;
			// The guild flag set in Load chooses between the two result prefabs.
			if (!GuildGacha) {
				go = Instantiate (Singleton<GachaItemObjects>.Instance.Result);
			} else {
				go = Instantiate (Singleton<GachaItemObjects>.Instance.GuildResult);
			}
			RectTransform rt = go.GetComponent<RectTransform>();
			// Parents the result under the canvas content layer, then zeroes its size delta and
			// position and sets unit scale.
			rt.SetParent(GameUIManager.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
			rt.sizeDelta = Vector2.zero;
			rt.localScale = Vector2.one;
			rt.localPosition = Vector2.zero;
		}

		/// <summary>
		/// 素材のロード待ち
		/// </summary>
		private IEnumerator WaitingLoad() {
			// Starts the asset load, then polls the model flag once per wait step until the loader
			// marks it done.
			LoadManager.Load(Model);
			while(!Model.IsAssetsLoaded) {
				yield return Waits.Wait;
			}
			state = SceneState.Building;
		}
		

		/// <summary>
		/// プレイヤーキャラ生成
		/// </summary>
		private void InstantiateMyActor() {
			// プレイヤーキャラ生成処理
			var o = PhotonNetwork.Instantiate(unitPrefabResourceName, Vector3.zero, Quaternion.identity, 0);
			// The actor is cast to GachaItemActor to mark it as an ally.
			myActor = o.GetComponent<Actor>();
			(myActor as GachaItemActor).IsAlly = true;
			// プレイヤーキャラに合うものを設定
			myActor.BuildUnit(Model.MainUnitID);
			myActor.SetUnitCircle();

			// The camera follows the player actor, and the audio listener is attached to the
			// player object.
			PhotonSingleton<CameraManager>.Instance.SetActor(myActor);
			o.AddComponent<CriAtomListener>();
			// Setting Gacha here is what ends the Building wait in Start.
			state = SceneState.Gacha;
		}
		
		/// <summary>
		/// 敵キャラ生成
		/// </summary>
		private void InstantiateEnemy(int unitID) {
			// プレイヤーの前方に生成する
			var enemyPosition = myActor.transform.position;
			// The enemy spawns 15 units to the right of the player on x, which is the direction
			// Run moves it.
			enemyPosition.x += 15f;
			
			var o = PhotonNetwork.Instantiate(unitPrefabResourceName, enemyPosition, Quaternion.identity, 0);
			Actor enemy = o.GetComponent<Actor>();
			(enemy as GachaItemActor).IsAlly = false;
			
			enemy.BuildUnit(unitID);
			// Kept so the camera can target the enemy after the run.
			currentEnemy = enemy;

		}

		/// <summary>
		/// シングルガチャ処理
		/// </summary>
		private IEnumerator SingleGacha() {
			//ボス生成位置調整用waitなのでつけておく
			yield return new WaitForSeconds (0.5f);

			// CurrentWave is raised before the spawn; GachaItemUIController sums drop values over
			// the first CurrentWave battle entries.
			CurrentWave++;
			// Only the first battle entry is used on this path.
			InstantiateEnemy(Model.BattleDataList[0].EnemyID);

			Singleton<BattleEffectManager>.Instance.TreasureBattleStart ();
			yield return new WaitForSeconds (3f);

			// 走る処理
			yield return StartCoroutine(Run());

			// カメラをぐぐ～っと引く
			PhotonSingleton<CameraManager>.Instance.GachaItemTargetActor = currentEnemy;

			// 画面配置
			yield return StartCoroutine(WaitTap());
			// 反応調整の待ち
			yield return new WaitForSeconds(0.2f);

			// 攻撃モーション
			yield return StartCoroutine(Action(Model.Skills[Model.BattleDataList[0].SkillID]));
			
			// 敵が倒れるまで待ち
			while (!isWaveCleared) {
				yield return Waits.Wait;
			}

			// Leaves 2 seconds after the last enemy falls before the result screen.
			yield return new WaitForSeconds(2f);

			// リザルトへ
			state = SceneState.Result;
		}

		/// <summary>
		/// １０連ガチャ処理
		/// </summary>
		private IEnumerator TenGacha() {
			// Each battle entry is one wave, and isWaveCleared is reset each time so the wait
			// below blocks until NextWave is called again.
			foreach(BattleData battleData in Model.BattleDataList) {
				CurrentWave++;
				isWaveCleared = false;
				// 敵を生成
				InstantiateEnemy(battleData.EnemyID);
				
				// ガチャ演出
				if (!isBattleStarted) {
					// Only the first wave plays the opening effect and its 3 second wait; later
					// waves just clear the effects still alive.
					isBattleStarted = true;
					BattleEffectManager.Instance.TreasureBattleStart ();
					yield return new WaitForSeconds (3f);
				} else {
					BattleEffectManager.Instance.ClearAliveEffects ();
				}
				// 走る処理
				yield return StartCoroutine(Run());
				// カメラをぐぐ～っと引く
				PhotonSingleton<CameraManager>.Instance.GachaItemTargetActor = currentEnemy;
				// 画面配置
				yield return StartCoroutine(WaitTap());
				// 反応調整の待ち
				yield return new WaitForSeconds(0.2f);
				
				// 攻撃モーション
				yield return StartCoroutine(Action(Model.Skills[battleData.SkillID]));
				
				// 敵が倒れるまで待ち
				while (!isWaveCleared) {
					yield return Waits.Wait;
				}
			}

			// The same 2 second pause as the single path, taken after the final wave.
			yield return new WaitForSeconds(2f);

			// リザルトへ
			state = SceneState.Result;
		}
		
		/// <summary>
		/// 次の段階へ
		/// </summary>
		public void NextWave() {
			// Public signal that ends the "enemy defeated" wait loop in the current wave.
			isWaveCleared = true;
		}
		
		/// <summary>
		/// 走る
		/// </summary>
		private IEnumerator Run() {
			// Hit state is reset before every run, so each wave starts from zero hits.
			HitsController.ResetHits();

			// 攻撃する場所まで走らせるための走り
			for (int i = 0; i < runTime; i++) {
				// Sends a right-run command on each of the runTime (30) iterations, one per wait
				// step, and then sets the actor idle.
				myActor.Run(Command.Right);
				yield return Waits.Wait;
			}
			
			// 止まる
			myActor.Idle(true);
		}

		/// <summary>
		/// 画面のタップ待ち
		/// </summary>
		private IEnumerator WaitTap() {
			Singleton<GachaItemUIController>.Instance.SetScreenTouchActive (true);
			// The flag is set after touch is enabled, and only Tap clears it, so the loop waits
			// for the player's input.
			isTapWaiting = true;
			// 触れられるまで待ち
			while (isTapWaiting) {
				yield return Waits.Wait;
			}
		}

		/// <summary>
		/// 画面をタップした時の処理
		/// </summary>
		public void Tap() {
			// Also disables screen touch again until the next WaitTap.
			isTapWaiting = false;
			Singleton<GachaItemUIController>.Instance.SetScreenTouchActive (false);
		}
		
		/// <summary>
		/// 攻撃が終わるのを待ち
		/// </summary>
		private IEnumerator Action(Skill skill) {
			// Starts the skill on the player and polls IsActing until the motion finishes.
			myActor.Action(skill);
			while (myActor.IsActing()) {
				yield return Waits.Wait;
			}
		}
		
		/// <summary>
		/// スキップボタンを押された時
		/// </summary>
		public void Skip() {
			// Ignored before Build has run or after the result screen has been reached.
			if (!canSkip) {
				return;
			}
			if (isReachedResult) {
				return;
			}
			// 全ての処理を止める
			StopAllCoroutines();
			// プレイヤーを止める
			if (myActor != null) {
				// Stops the player in place and plays the guts pose, because the run and attack
				// coroutines were cut off.
				myActor.Idle(true);
				(myActor as GachaItemActor).GutsPose();
			}
			// リザルトへ
			Result();
		}

		/// <summary>
		/// 再生速度を変更する
		/// </summary>
		/// <param name="timescale">Timescale.</param>
		public void ChangeTimeScale(int timescale) {
			// Takes an int, so only whole-number speeds are possible; Result sets it back to 1.
			Time.timeScale = timescale;
		}

		/// <summary>
		/// プレイヤーアクターのオブジェクトを返す
		/// </summary>
		public GameObject GetActorObj() {
			// Before Build, myActor is null and this throws.
			return myActor.gameObject;
		}

		/// <summary>
		/// プレイヤーアクターを返す
		/// </summary>
		public Actor GetMyActor() {
			return myActor;
		}

		/// <summary>
		/// アンロードする
		/// </summary>
		public void Unload() {
			// Forwards unloading to the load manager when one is assigned.
			if (LoadManager != null) {
				LoadManager.Unload ();
			}
		}
	}
}
