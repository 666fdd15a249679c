/*
 * Keeps the battle's shared registry of ally, player and enemy actors keyed by Photon view ID, and
 * answers lookups, counts and distance-ordered searches over them for targeting and spawn limits.
 * It also holds per-unit hate tables. AddHate, AddHatePercent, AddHateEntire and AddHealHate send
 * buffered RPCs so every client applies the same additions, and GetHateTop reads those tables to
 * pick the ally with the highest hate. Player and COM registration links actors to player numbers
 * and user IDs, which the reconnect and ownership-transfer methods later use to hand units back to
 * returning players. Voice playback picks a random living ally on one client and broadcasts that
 * choice by RPC, so every client plays the same line.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CriWare;

namespace Battle
{
	/// <summary>
	/// 戦闘中に他プレイヤーと同期させるデータのマネージャクラス
	/// </summary>
	public class BattleSyncDataManager : PhotonSingleton<BattleSyncDataManager>
	{
		/// <summary> 味方ユニットのActorリスト </summary>
		private IDictionary<int, Actor> allyActors = new Dictionary<int, Actor>();

		/// <summary> プレイヤーユニットのActor </summary>
		private IDictionary<PhotonPlayer, Actor> players = new Dictionary<PhotonPlayer, Actor>();

		/// <summary> 死んだ味方ユニットのActorリスト </summary>
		private IDictionary<int, Actor> deadAllyActors = new Dictionary<int, Actor>();

		/// <summary> 敵ユニットのActorリスト </summary>
		private IDictionary<int, Actor> enemyActors = new Dictionary<int, Actor>();

		/// <summary> プレイヤー同期用番号 </summary>
		public Dictionary<int, int> PlayerNumbers = new Dictionary<int, int>();

		/// <summary> 味方ユニットのヘイト値管理用ディクショナリ </summary>
		private Dictionary<int, Dictionary<int, int>> hateDictionary = new Dictionary<int, Dictionary<int, int>>();

		/// <summary> 各プレイヤーのユニットゲームオブジェクトのディクショナリ </summary>
		private Dictionary<string, GameObject> actorObjDictionary = new Dictionary<string, GameObject>();

		/// <summary> 敵ターゲット索敵用コルーチン </summary>
		private IEnumerator enemyTargetCoroutine;

		/// <summary> ターゲット候補の敵アクターリスト </summary>
		private List<Actor> TargetActorList = new List<Actor>();

        /// <summary> COMの数 </summary>
		private int ComCount;

		/// <summary> ダークネスを使ったアクターの配列 </summary>
		private List<Actor> DarknessSkill = new List<Actor>();

		/// <summary> ボスの出現ボイスを再生したかどうか </summary>
		private bool isBossAppearVoicePlayed;

		/// <summary> ウォール中の敵アクターたちのリスト </summary>
		private List<Actor> wallEnemies = new List<Actor>();

		/// <summary>
		/// Identifies one heal-hate event so that a repeat of the same skill hit, target and amount
		/// within one second is ignored. List.Remove matches entries by struct value equality, so
		/// all four fields must match.
		/// </summary>
		private struct HealHate
		{
			public int SkillID;
			public int HitIndex;
			public int TargetViewID;
			public int Hate;
		}

		/// <summary>
		/// Heal-hate events from the last second. HealHateTimer adds each entry and removes it
		/// after one second. AddHealHateRPC scans this list to drop duplicates, and BattleStart
		/// empties it.
		/// </summary>
		private List<HealHate> healHates = new List<HealHate>();

		public BattleSyncDataManager() { }

		/// <summary>
		/// Empties the actor and bookkeeping collections before the singleton base tears itself
		/// down.
		/// </summary>
		protected override void OnDestroy()
		{
			this.allyActors.Clear();
			this.deadAllyActors.Clear();
			this.enemyActors.Clear();
			this.actorObjDictionary.Clear();
			this.TargetActorList.Clear();
			this.wallEnemies.Clear();
			this.healHates.Clear();
			base.OnDestroy();
		}

        /// <summary>
        /// 味方ユニットの登録
        /// </summary>
        /// <param name="actor">登録するユニット</param>
        public void RegisterAllyActor(Actor actor)
        {
            // Keyed by view ID. Dictionary.Add throws if the same view ID is registered twice.
            this.allyActors.Add(actor.photonView.viewID, actor);
        }

		/// <summary>
		/// プレイヤーを登録
		/// </summary>
		/// <param name="actor">Actor.</param>
		public void RegisterPlayer(Actor actor)
		{
			// Sent to all clients, including this one, so every client maps this PhotonPlayer to
			// the same actor.
			this.photonView.RPC("RegisterPlayerRPC", PhotonTargets.All, PhotonNetwork.player, actor.photonView.viewID);
		}

		/// <summary>
		/// プレイヤー情報を登録
		/// </summary>
		/// <param name="player">Player.</param>
		/// <param name="photonViewID">PhotonView.</param>
		[PunRPC]
		private void RegisterPlayerRPC(PhotonPlayer player, int photonViewID)
		{
			// Repeated registrations for a player are ignored, and the first actor stays mapped.
			if (this.players.ContainsKey(player)) return;
			// The actor must already be registered through RegisterAllyActor on this client;
			// otherwise the indexer throws KeyNotFoundException.
			this.players.Add(player, allyActors[photonViewID]);
		}

		/// <summary>
		/// 生存状態の敵が指定されたCheckerアクター以外に存在しないか
		/// </summary>
		/// <param name="checker">生存状態チェックが不要なActor</param>
		/// <returns></returns>
		public bool IsAllEnemiesStanding(Actor checker = null)
		{
			// Only Boss-type enemies are checked; every other enemy type is skipped. The result is
			// false as soon as any boss other than checker reports IsDamaging, and true when there
			// are no bosses at all.
			foreach (Actor actor in enemyActors.Values)
			{
				// ボスクラスの場合、パートチェックを行う
				if (actor.Status.ActorType == ActorType.Boss)
				{
					if (checker != null && actor == checker) continue;
					if (actor.IsDamaging()) return false;
				}
			}
			return true;
		}

        /// <summary>
        /// 味方ユニットの死亡
        /// </summary>
        /// <param name="actor">死亡するユニット</param>
        public void RemoveAllyActor(Actor actor)
        {
            // A second death report for the same actor returns here, so the actor moves from
            // allyActors to deadAllyActors only once.
            if (this.deadAllyActors.ContainsKey(actor.photonView.viewID)) return;
            this.deadAllyActors.Add(actor.photonView.viewID, actor);
            this.allyActors.Remove(actor.photonView.viewID);

            // Clears this ally's hate in every enemy table, so hate-based targeting stops
            // favouring it.
            this.DieAllyActor(actor);
        }

        /// <summary>
        /// 死亡した味方の解放
        /// </summary>
        /// <param name="actor">解放する味方</param>
        public void DieAllyActor(Actor actor)
        {
            // The indexer assignment also creates a 0 entry in tables that had none for this ally.
            // That is below the floor of 1 the add RPCs keep, so a later add starts from 0.
            foreach (var item in this.hateDictionary.Values)
                item[actor.photonView.viewID] = 0;
        }

        /// <summary>
        /// 敵ユニットの登録
        /// </summary>
        /// <param name="actor">登録するユニット</param>
        public void RegisterEnemyActor(Actor actor)
        {
            // Dictionary.Add throws on a duplicate view ID. The hate display below runs only after
            // the add succeeds.
            this.enemyActors.Add(actor.photonView.viewID, actor);

            // 戦闘中ヘイト値表示フラグが有効ならば、表示
            if (Singleton<BattleConfig>.Instance.DisplayHateValue)
            {
                Singleton<BattleEffectManager>.Instance.DisplayHateValue(actor);
            }
        }

		public bool IsEnemySpawned()
		{
			// True once at least one enemy is registered. Removals and ClearEnemyActors can make
			// it false again.
			return 0 < this.enemyActors.Count;
		}

		/// <summary>
		/// 敵の消去
		/// </summary>
		/// <param name="actor">消去する敵</param>
		public void RemoveEnemyActor(Actor actor)
		{
			// Removal is locked on the dictionary itself, and a missing view ID is ignored.
			lock (this.enemyActors)
			{
				if (this.enemyActors.ContainsKey(actor.photonView.viewID))
				{
					this.enemyActors.Remove(actor.photonView.viewID);
				}
			}
		}

		/// <summary>
		/// すべてのアクターを解放
		/// </summary>
		public void DestroyAll()
		{
			// Clears only the ally and enemy registries. Dead allies, players and hate tables are
			// left as they are.
			this.allyActors.Clear();
			this.enemyActors.Clear();
		}

		/// <summary>
		/// 敵がすべて消去されているか
		/// </summary>
		/// <returns>すべて消去されていたらture</returns>
		public bool IsAllEnemyDestroyed()
		{
			foreach (Actor actor in this.enemyActors.Values)
			{
				// Null entries, which for Unity objects also include destroyed ones, are skipped.
				// The result is true for an empty registry or one holding only null entries.
				if (actor == null) continue;

				return false;
			}

			return true;
		}

		/// <summary>
		/// 敵がすべて死亡しているか
		/// </summary>
		/// <returns>すべて死亡していたら true</returns>
		public bool IsAllEnemyDied()
		{
			// An empty registry counts as not all dead, so a battle with no enemies spawned yet is
			// not reported as cleared.
			if (this.enemyActors.Count == 0) return false;

			foreach (Actor actor in this.enemyActors.Values)
			{
				if (actor.Status.IsAlive) return false;
			}

			return true;
		}

		/// <summary>
		/// 味方ユニットのAIを止める
		/// </summary>
		public void StopAllyAIs()
		{
			foreach (Actor actor in this.allyActors.Values)
			{
				if (actor == null) continue;

				// Null entries are skipped. Each remaining ally's AI is stopped, and an ally that
				// is mid-run is forced back to idle.
				actor.AI.StopAI();

				// 走っていたら止める
				if( actor.GetCurrentAnimName() == UnitAnimName.Run )
				{
					actor.Idle( forceMode:true );
				}
			}

			// ついでにクリアしておく
			this.hateDictionary.Clear();
		}

		/// <summary>
		/// 全ユニットのAIをセット
		/// </summary>
		/// <param name="isStart">オンであればTrue、オフであればFalse</param>
		public void SetAllAIs(bool isStart)
		{
			// Unlike StartAllyAIs and StopAllyAIs, this loop has no null check, so every
			// registered ally and enemy must still have a live AI.
			foreach (Actor actor in this.allyActors.Values)
			{
				if (isStart)
					actor.AI.StartAI();
				else
					actor.AI.StopAI();
			}
			foreach (Actor actor in this.enemyActors.Values)
			{
				if (isStart)
					actor.AI.StartAI();
				else
					actor.AI.StopAI();
			}
		}

		/// <summary>
		/// アクターのリセット
		/// </summary>
		public void ResetAllyActors()
		{
			foreach (Actor actor in this.allyActors.Values)
			{
				// Archers also have their aiming pose reset, whether they are alive or dead. Only
				// living allies are forced out of any ult pose and into idle.
				if( actor.Status.Job == Job.Archer )
				{
					// アーチャーの動きをリセット
					actor.gameObject.GetComponent<ActorAnimation>().ResetAiming();
				}

				if (actor.Status.IsAlive)
				{
					actor.UltIdle();
					actor.Idle( forceMode:true );
				}
			}
		}

		/// <summary>
		/// 味方ユニットのAIを動かす
		/// </summary>
		public void StartAllyAIs()
		{
			foreach (Actor actor in this.allyActors.Values)
			{
				if (actor != null)
					actor.AI.StartAI();
			}
		}

		/// <summary>
		/// viewIDからActorを取得
		/// </summary>
		/// <param name="viewID">viewID</param>
		/// <returns>ユニットのActor</returns>
		public Actor GetActor(int viewID)
		{
			// Allies are searched first, so an ID present in both registries resolves to the ally.
			Actor ret = this.GetAllyActor(viewID);
			if (ret == null)
			{
				ret = this.GetEnemyActor(viewID);
			}

			return ret;
		}

		/// <summary>
		/// 味方ユニットのActorすべて
		/// </summary>
		/// <returns>味方ユニットのActorすべて</returns>
		public ICollection<Actor> GetAllyActors()
		{
			// Returns the dictionary's live value collection, which changes as allies register or
			// die. Callers must not modify allyActors while iterating it.
			return this.allyActors.Values;
		}

		/// <summary>
		/// 指定した味方ユニットのActor
		/// </summary>
		/// <param name="viewID">ActorのviewID</param>
		/// <returns>viewIDのActor</returns>
		public Actor GetAllyActor(int viewID)
		{
			if (this.allyActors.ContainsKey(viewID))
				return this.allyActors[viewID];

			return null;
		}

		/// <summary>
		/// 指定した敵ユニットのActor
		/// </summary>
		/// <param name="viewID">ActorのviewID</param>
		/// <returns>viewIDのActor</returns>
		public Actor GetEnemyActor(int viewID)
		{
			if (this.enemyActors.ContainsKey(viewID))
				return this.enemyActors[viewID];

			return null;
		}

		/// <summary>
		/// 敵の数が多い状態か
		/// </summary>
		/// <returns>10体以上ならTrue</returns>
		public bool IsEnemyCountFull()
		{
			// Ten or more registered enemies counts as full. Dead enemies still count until they
			// are removed.
			return 10 <= this.enemyActors.Count;
		}

		/// <summary>
		/// BOSS出現可否を返す
		/// </summary>
		/// <returns>3体未満ならfalse</returns>
		public bool IsMidBossCountFull()
		{
			// Counts MidBoss enemies only. For example, three mid-bosses plus one boss gives 3 and
			// returns true.
			int midbossCount = 0;
			foreach( Actor actor in this.enemyActors.Values )
			{
				if( actor.Status.ActorType == ActorType.MidBoss )
				{
					midbossCount += 1;
				}
			}

			return 3 <= midbossCount;
		}

		/// <summary>
		/// x座標から近い敵をターゲットに
		/// </summary>
		/// <param name="x">x座標</param>
		/// <param name="dir">プレイヤーの向いている方向</param>
		public void SetTargetEnemy(float x, PlayerDir dir = PlayerDir.None)
		{
			// Stopping the previous search keeps at most one search and three-second timer
			// running.
			if (enemyTargetCoroutine != null)
			{
				StopCoroutine(enemyTargetCoroutine);
			}
			// The stopped coroutine's list is left as it was. The new one therefore skips
			// rebuilding while that list is non-empty and only restarts the three-second clear.
			enemyTargetCoroutine = SetEnemyActorNearest(x, dir);
			StartCoroutine(enemyTargetCoroutine);
		}

		///
		/// x座標から指定位置に近い敵を索敵
		/// <param name="x">x座標</param>
		/// <param name="dir">プレイヤーの向いている方向</param>
		public IEnumerator SetEnemyActorNearest(float x, PlayerDir dir = PlayerDir.None)
		{
			// Enemies on the side the player faces go into dirresult and all others into
			// resultlist. Each list is sorted by distance, then dirresult is appended first so
			// facing-side enemies rank ahead. Example: player at x=5 facing Right, enemies at x=7,
			// 4 and 9 give the order 7, 9, 4.
			List<Targetenemy> resultlist = new List<Targetenemy>();        //ソート用のList
			List<Targetenemy> dirresult = new List<Targetenemy>();	//指定した量的優先順位を加算

			// The list is built only when empty, so repeated calls within three seconds keep the
			// first ordering.
			if (TargetActorList.Count == 0)
			{
				foreach (Actor enemy in this.enemyActors.Values)
				{
					var dist = Mathf.Abs(x - enemy.transform.position.x);

					//向いている方向から近い敵を索敵
					if (dir != PlayerDir.None)
					{
						if (dir == PlayerDir.Left)
						{
							//左なら左側からにする
							if (x > enemy.transform.position.x)
							{
								Targetenemy target;
								target.x = dist;
								target.actor = enemy;
								dirresult.Add(target);
								continue;
							}
						}
						else if (dir == PlayerDir.Right)
						{
							//右なら右から
							if (x < enemy.transform.position.x)
							{
								Targetenemy target;
								target.x = dist;
								target.actor = enemy;
								dirresult.Add(target);
								continue;
							}
						}
					}

					//純粋に近い敵がターゲット
					Targetenemy result;
					result.x = dist;
					result.actor = enemy;
					resultlist.Add(result);
				}

				//比較
				dirresult.Sort((Targetenemy a, Targetenemy b) => Enemysort(a, b));
				resultlist.Sort((Targetenemy a, Targetenemy b) => Enemysort(a, b));

				//保存
				for (int i = 0; i < dirresult.Count; i++)
				{
					TargetActorList.Add(dirresult[i].actor);
				}
				for (int i = 0; i < resultlist.Count; i++)
				{
					TargetActorList.Add(resultlist[i].actor);
				}

			}

			// Keeps the order available to GetEnemyTargetActor for three seconds, then empties it.
			// GetResetFlag reports true from that point on.
			yield return new WaitForSeconds(3f);	//停止してリストを削除
			TargetActorList.Clear();

			yield break;
		}

		//もっと近い敵を表示するようにソート
		int Enemysort(Targetenemy a, Targetenemy b)
		{
			// The float difference is truncated toward zero. Distances 2.7 and 2.1 give 0 and
			// compare as equal, while 3.5 and 1.2 give 2, so 1.2 sorts first.
			return (int)(a.x - b.x);
		}

		//リセットフラグ
		public bool GetResetFlag()
		{
			// True when no cached target order exists, meaning a new search will rebuild it.
			return (TargetActorList.Count > 0) ? false : true;
		}

		//情報を削除
		public void ResetEnemyTaget()
		{
			// Emptying the list lets the next search rebuild the order right away, even while a
			// three-second timer is still pending.
			TargetActorList.Clear();
		}

		/// <summary>
		/// 敵のターゲット情報を取得(近い順)
		/// </summary>
		/// <param name="index">表示したい個数に入っていた敵</param>
		/// <returns>敵のActor</returns>
		public Actor GetEnemyTargetActor(int index)
		{
			// Returns the element at index from the cached order, or null when index is past the
			// end. A negative index never matches in the loop, so it also yields null.
			if (this.TargetActorList.Count <= index) return null;

			for (int i = 0; i < TargetActorList.Count; i++)
			{
				if (i == index)
				{
					return TargetActorList[i];
				}
			}

			return null;
		}

		/// <summary>
		/// 敵のActorを、リストのインデックスで検索して取得
		/// </summary>
		/// <param name="index">リストのインデックス</param>
		/// <returns>合致する敵のActor</returns>
		public Actor GetEnemyActorByIndex(int index)
		{
			// Position follows the dictionary's enumeration order. An index past the count, or a
			// negative one, returns null.
			if (this.enemyActors.Count <= index) return null;

			int i = 0;
			foreach (Actor enemy in this.enemyActors.Values)
			{
				if (i == index) return enemy;

				i += 1;
			}

			// 見つからない
			return null;
		}

		/// <summary>
		/// すべての敵のActor
		/// </summary>
		/// <returns>あらゆる敵のActor</returns>
		public ICollection<Actor> GetEnemyActors()
		{
			// This is a live view of the registry, so removals during iteration by the caller
			// would invalidate it.
			return this.enemyActors.Values;
		}

		/// <summary>
		/// 敵のActorをクリア
		/// </summary>
		public void ClearEnemyActors()
		{
			this.enemyActors.Clear();
		}

		/// <summary>
		/// ユニットの番号を取得
		/// </summary>
		/// <param name="viewID"></param>
		/// <returns></returns>
		public int GetAllyIndex(int viewID)
		{
			// The count starts at 1 and follows the dictionary's enumeration order. 0 means the
			// view ID is not a registered living ally.
			int i = 1;
			foreach (int key in this.allyActors.Keys)
			{
				if (key == viewID) return i;

				i++;
			}

			return 0;
		}

		/// <summary>
		/// ヘイト最大値を持つアクターを返す
		/// </summary>
		/// <param name="myViewID"></param>
		/// <returns></returns>
		public Actor GetHateTop(int myViewID)
		{
			// Looking up a unit that has no table yet creates an empty one and then returns null.
			if (!this.hateDictionary.ContainsKey(myViewID)) this.hateDictionary.Add(myViewID, new Dictionary<int, int>());

			var dic = hateDictionary[myViewID];
			if (dic.Values.Count < 1) return null;

			// もっとも高いヘイト値
			int hateTop = dic.Select(h => h.Value).Max();

			// もっとも高いヘイト値を持つアクターを選出
			KeyValuePair<int, int>[] hateTopActKeyValues = dic.Where(h => h.Value == hateTop).ToArray();

			// もっとも高いヘイト値を持つアクターをランダムで取得する
			int actViewID = hateTopActKeyValues[UnityEngine.Random.Range(0, hateTopActKeyValues.Length)].Key;

			// The chosen ID must still be in allyActors. A dead ally moved out by RemoveAllyActor
			// therefore yields null.
			if (!this.allyActors.ContainsKey(actViewID)) return null;
			Actor targetActor = this.allyActors[actViewID];

			// 対象のアクター死亡時、該当ヘイト値を削除
			if (targetActor != null && !targetActor.Status.IsAlive)
			{
				// A chosen ally that is dead has its hate zeroed in every table, and no target is
				// returned this time.
				this.DieAllyActor(targetActor);
				return null;
			}

			return targetActor;
		}

		/// <summary>
		/// myViewIDのヘイト情報から、targetViewIDのヘイト値を取得
		/// </summary>
		/// <param name="myViewID">操作しているView ID</param>
		/// <param name="targetViewID">味方ユニットのView ID</param>
		/// <returns></returns>
		public int GetHateValue(int myViewID, int targetViewID)
		{
			// 0 is returned when either the holder's table or the ally's entry is missing. Stored
			// values are otherwise at least 1, unless DieAllyActor zeroed them.
			if (!this.hateDictionary.ContainsKey(myViewID)) return 0;
			if (!this.hateDictionary[myViewID].ContainsKey(targetViewID)) return 0;

			return this.hateDictionary[myViewID][targetViewID];
		}

		/// <summary>
		/// x座標から見て一番近い味方ユニットのActor
		/// </summary>
		/// <param name="x">比較する座標</param>
		/// <returns>一番近いActor</returns>
		public Actor GetAllyActorNearest(float x)
		{
			// Finds the smallest absolute x distance. The strict less-than keeps the first actor
			// found on ties, and an empty registry returns null.
			Actor ret = null;
			float min = float.MaxValue;
			foreach (Actor actor in this.allyActors.Values)
			{
				if (actor == null) continue;

				float dist = Mathf.Abs(x - actor.transform.position.x);
				if (dist < min)
				{
					min = dist;
					ret = actor;
				}
			}

			return ret;
		}

		/// <summary>
		/// Same search over enemies. It has no null check, so every registered enemy must still
		/// exist.
		/// </summary>
		public Actor GetEnemyActorNearest(float x)
		{
			Actor ret = null;
			float min = float.MaxValue;
			foreach (Actor actor in this.enemyActors.Values)
			{
				float dist = Mathf.Abs(x - actor.transform.position.x);
				if (dist < min)
				{
					min = dist;
					ret = actor;
				}
			}

			return ret;
		}

		/// <summary>
		/// ウォール中の敵のアクターたちを返す
		/// </summary>
		/// <returns>ウォール中の敵のアクター</returns>
		public List<Actor> GetWallEnemies()
		{
			// The same list instance is reused. Each call empties and refills it, so a list
			// returned earlier changes on the next call.
			wallEnemies.Clear();
			foreach (var actor in enemyActors.Values)
			{
				if (actor.Status.BaseLayer == LayerType.WallEnemy)
				{
					wallEnemies.Add(actor);
				}
			}
			return wallEnemies;
		}

		/// <summary>
		/// x座標から近い順に並べたBossクラスのリスト
		/// </summary>
		/// <param name="x">比較する座標</param>
		/// <returns>順のActor</returns>
		public List<Actor> GetBosses(float x = 0f)
		{
			//引数x座標と、Bossクラスのactorのx座標の距離に基づいてListを作る
			List<Actor> ret = new List<Actor>();
			// Distances are collected both per actor and in a separate list. After the distance
			// list is sorted, each sorted distance is matched back to the actors with that exact
			// value.
			Dictionary<Actor, float> actorDic = new Dictionary<Actor, float>();
			List<float> distX = new List<float>();
			foreach (Actor actor in this.enemyActors.Values)
			{
				if (actor.Status.ActorType == ActorType.Boss)
				{
					var dist = Mathf.Abs(x - actor.transform.position.x);
					actorDic.Add(actor, dist);
					distX.Add(dist);
				}
			}

			//距離を近い順に並び替え
			distX.Sort();

			//並び替えた距離に基づいてretのリストを作成
			for (int i = 0; i < distX.Count; i++)
			{
				foreach (KeyValuePair<Actor, float> item in actorDic)
				{
					if (item.Value == distX[i]) ret.Add(item.Key);
				}
			}

			return ret;
		}

		/// <summary>
		/// x座標から近い順に並べたMidBossクラスとBossクラスのリスト
		/// </summary>
		/// <param name="x">比較する座標</param>
		/// <returns>順にならべたActor</returns>
		public List<Actor> GetBossesInOrderOfDistance(float x)
		{
			//引数x座標と、MidBossクラスとBossクラスのactorのx座標の距離に基づいてListを作る
			List<Actor> ret = new List<Actor>();
			// Both MidBoss and Boss enemies are included and ranked by absolute x distance,
			// nearest first.
			Dictionary<Actor, float> actorDic = new Dictionary<Actor, float>();
			List<float> distX = new List<float>();
			foreach (Actor actor in this.enemyActors.Values)
			{
				if (actor.Status.ActorType == ActorType.MidBoss || actor.Status.ActorType == ActorType.Boss)
				{
					var dist = Mathf.Abs(x - actor.transform.position.x);
					actorDic.Add(actor, dist);
					distX.Add(dist);
				}
			}

			//距離を近い順に並び替え
			distX.Sort();

			//並び替えた距離に基づいてretのリストを作成
			for (int i = 0; i < distX.Count; i++)
			{
				foreach (KeyValuePair<Actor, float> item in actorDic)
				{
					if (item.Value == distX[i]) ret.Add(item.Key);
				}
			}

			return ret;
		}

		/// <summary>
		/// x座標から近い順に並べたMinionクラスのリスト
		/// </summary>
		/// <param name="x">比較する座標</param>
		/// <returns>順のActor</returns>
		public List<Actor> GetMinionsInOrderOfDistance(float x)
		{
			//引数x座標と、Minionクラスのactorのx座標の距離に基づいてListを作る
			List<Actor> ret = new List<Actor>();
			Dictionary<Actor, float> actorDic = new Dictionary<Actor, float>();
			List<float> distX = new List<float>();
			foreach (Actor actor in this.enemyActors.Values)
			{
				if (actor.Status.ActorType == ActorType.Minion)
				{
					var dist = Mathf.Abs(x - actor.transform.position.x);
					actorDic.Add(actor, dist);
					distX.Add(dist);
				}
			}

			//距離を近い順に並び替え
			distX.Sort();

			//並び替えた距離に基づいてretのリストを作成
			for (int i = 0; i < distX.Count; i++)
			{
				foreach (KeyValuePair<Actor, float> item in actorDic)
				{
					// The Contains check keeps each minion once, even when several minions share
					// the same distance.
					if (item.Value == distX[i] && !ret.Contains(item.Key))
						ret.Add(item.Key);
				}
			}
			return ret;
		}

		/// <summary>
		/// x座標から近い順に並べたActorクラスのリスト
		/// </summary>
		/// <param name="x">比較する座標</param>
		/// <returns>順のActor</returns>
		public List<Actor> GetEnemiesInOrderOfDistance(float x)
		{
			//引数x座標と、actorのx座標の距離に基づいてListを作る
			List<Actor> ret = new List<Actor>();
			// All registered enemies are included regardless of type or whether they are alive.
			Dictionary<Actor, float> actorDic = new Dictionary<Actor, float>();
			List<float> distX = new List<float>();
			foreach (Actor actor in this.enemyActors.Values)
			{
				var dist = Mathf.Abs(x - actor.transform.position.x);
				actorDic.Add(actor, dist);
				distX.Add(dist);
			}
			//距離を近い順に並び替え
			distX.Sort();
			//並び替えた距離に基づいてretのリストを作成
			for (int i = 0; i < distX.Count; i++)
			{
				foreach (KeyValuePair<Actor, float> item in actorDic)
				{
					if (item.Value == distX[i]) ret.Add(item.Key);
				}
			}
			return ret;
		}

		/// <summary>
		/// 生きているアクターからランダムで一つ返す
		/// </summary>
		/// <returns></returns>
		public Actor GetRandomAllyActor()
		{
			//リストを作り、生きているアクターを参照する。
			List<Actor> actorDic = new List<Actor>();
			// Only living allies are candidates. If none are alive, the result is null.
			foreach (Actor actor in this.allyActors.Values)
			{
				if (actor.Status.IsAlive)
				{
					actorDic.Add(actor);
				}
			}
			if (actorDic.Count <= 0) return null;

			var ran = UnityEngine.Random.Range(0, actorDic.Count);
			if (actorDic.Count > ran && actorDic[ran] != null)
			{
				return actorDic[ran];
			}
			else {
				// 所定の条件でユニットをランダムすることができなかったため、ユニットリストを返さない
				return null;
			}
		}

		/// <summary>
		/// アクターからランダムで一つ返す
		/// </summary>
		public Actor GetRandomEnemyActor()
		{
			// With no enemies, Range(0, 0) returns 0 and GetEnemyActorByIndex(0) returns null, so
			// the result is null.
			return this.GetEnemyActorByIndex(UnityEngine.Random.Range(0, this.enemyActors.Count));
		}

		/// <summary>
		/// 操作しているプレイヤーでヘイト値を持っているユニットを返す関数へ
		/// </summary>
		/// <param name="myViewID">操作しているプレイヤー</param>
		/// <param name="targetViewID">ターゲット対象</param>
		public void SetHateIcon(int myViewID, int targetViewID)
		{
			// Only the master client broadcasts, and only for units listed as bosses by
			// BattleUIController. The argument order puts the ally ID first to match
			// SetHateIconRPC1's parameters.
			if(PhotonNetwork.isMasterClient)
			{
				if(Singleton<BattleUIController>.Instance.GetBossesViewID().Contains(myViewID))
					this.photonView.RPC("SetHateIconRPC1", PhotonTargets.All, targetViewID , myViewID);
			}
		}

		/// <summary>
		/// ヘイト値を付与
		/// </summary>
		/// <param name="myViewID">追加対象</param>
		/// <param name="targetViewID">追加実行アクター</param>
		/// <param name="hate">追加ヘイト値</param>
		public void AddHate(int myViewID, int targetViewID, int hate)
		{
			// The value is sent as a short, so it must lie within -32768 to 32767. AllBuffered
			// replays the RPC to clients that join later, so their hate tables rebuild to match.
			this.photonView.RPC("AddHateRPC", PhotonTargets.AllBuffered, myViewID, targetViewID, (short)hate);
		}

		/// <summary>
		/// ヘイトをランダムで加算(バッファリング)
		/// </summary>
		/// <param name="myViewID">対象</param>
		public void AddHateRandom(int myViewID)
		{
			// The first ally that passes a 25% roll gets 100 and every other ally gets 1. If no
			// ally passes, the last one gets 100. Example with four allies: rolls fail, pass,
			// pass, fail, so the second ally gets 100 and the rest get 1.
			bool max = false;
			int i = 0;

			// 味方ユニットに対して、100～1のヘイト値を付与する
			foreach (Actor ally in this.allyActors.Values)
			{
				// The counter also counts null entries, so the last-ally fallback compares against
				// the full registry size.
				i = i + 1;
				if (ally != null)
				{
					// 4体のうちランダムで1体(25%の確率)
					if (!max && UnityEngine.Random.value < 0.25f)
					{
						max = true;
						AddHate(myViewID, ally.photonView.viewID, 100);
					}
					// 25%の確率でヒットしないかつ最後の味方ユニットの場合
					else if (!max && i == this.allyActors.Count)
					{
						AddHate(myViewID, ally.photonView.viewID, 100);
					}
					else
					{
						AddHate(myViewID, ally.photonView.viewID, 1);
					}
				}
			}
		}

		/// <summary>
		/// ヘイト値を加算
		/// </summary>
		/// <param name="myViewID">加算対象のViewID</param>
		/// <param name="targetViewID">加算するアクターのViewID</param>
		/// <param name="shortHate">加算ヘイト値</param>
		[PunRPC]
		private void AddHateRPC(int myViewID, int targetViewID, short shortHate)
		{
			// Runs on every client. A missing holder table or ally entry is created, the hate is
			// added, and the result is raised to at least 1. Example: an entry of 5 plus -10 gives
			// -5, which is stored as 1.
			int hate = shortHate;

			// 新規に対象ユニットの操作がされた場合
			if (!this.hateDictionary.ContainsKey(myViewID))
			{
				this.hateDictionary.Add(myViewID, new Dictionary<int, int>());
			}

			// 対象ユニットのヘイト値
			var dic = this.hateDictionary[myViewID];

			if (dic.ContainsKey(targetViewID))
			{
				// ヘイト値を加算する場合
				dic[targetViewID] += hate;
			}
			else {
				// ヘイト値が存在しない場合新規でヘイト値を追加する
				dic.Add(targetViewID, hate);
			}

			// ヘイト値は1未満にしない
			if (dic[targetViewID] < 1)
			{
				dic[targetViewID] = 1;
			}
		}

		/// <summary>
		/// Receives the hate-top ally's view ID first and the enemy's second. It is ignored on
		/// clients where that ally is not registered.
		/// </summary>
		[PunRPC]
		private void SetHateIconRPC1(int hateTopActorViewID, int enemyViewID)
		{
			Actor actor = this.GetAllyActor(hateTopActorViewID);
			if (actor != null)
			{
				actor.SetHateIcon(enemyViewID);
			}
		}

		/// <summary>
		/// ヘイト値を加算（%))
		/// </summary>
		/// <param name="myViewID">加算対象</param>
		/// <param name="targetViewID">加算する対象</param>
		/// <param name="percent">割合</param>
		public void AddHatePercent(int myViewID, int targetViewID, int percent)
		{
			// The percent applies to the ally's current hate, or to a base of 200 when the ally
			// has none. Example: a current 150 at 30% adds 45, and a new ally at 30% adds 60.
			// Decimals are truncated.
			int hate;

			// The holder must already have a table. Unlike AddHateRPC, this indexer does not
			// create one.
			var dic = this.hateDictionary[myViewID];

			if (dic.ContainsKey(targetViewID))
			{
				//既にヘイト値を持っているユニットの場合小数点は切り捨て
				hate = (int)(dic[targetViewID] * percent * 0.01f);
			}
			else {//始めてヘイト値を持つユニットの場合
				hate = (int)(200 * percent * 0.01f);
			}

			this.photonView.RPC("AddHateRPC", PhotonTargets.AllBuffered, myViewID, targetViewID, (short)hate);
		}

		/// <summary>
		/// 全員のヘイト値にhateを加算
		/// </summary>
		/// <param name="targetViewID">対象アクター</param>
		/// <param name="hate">加算するヘイト値</param>
		public void AddHateEntire(int targetViewID, int hate)
		{
			// Applies the same hate for this ally to every registered enemy on each client through
			// a buffered RPC.
			this.photonView.RPC("AddHateEntireRPC", PhotonTargets.AllBuffered, targetViewID, (short)hate);
		}

		[PunRPC]
		private void AddHateEntireRPC(int targetViewID, short sHate)
		{
			int hate = sHate;

			// Only enemies registered on the receiving client are updated. Each one gets a table
			// if it lacks one, and its entry for the ally is added and raised to at least 1.
			foreach (var item in this.enemyActors.Keys)
			{
				if (!this.hateDictionary.ContainsKey(item))
				{
					this.hateDictionary.Add(item, new Dictionary<int, int>());
				}

				var dic = this.hateDictionary[item];

				if (dic.ContainsKey(targetViewID))
				{
					dic[targetViewID] += hate;
				}
				else {
					dic.Add(targetViewID, hate);
				}

				if (dic[targetViewID] < 1)
				{
					dic[targetViewID] = 1;
				}
			}
		}

		/// <summary>
		/// 回復ヘイト
		/// 1秒以内に、同じヒットインデックスが発生した場合、ヘイトを加算しない
		/// </summary>
		/// <param name="hitParams">ヒット情報</param>
		public void AddHealHate(HitParams hitParams)
		{
			// スキル使用者が死亡している場合のケアを追加
			if( hitParams.SkillParams.Attacker == null )
				return;

			// 回復ヘイトは小数点を切り上げる
			int healHate = (short)Mathf.CeilToInt(hitParams.SkillParams.Skill.Root.Hate * (hitParams.Detail.HateValue * 0.01f));

			// The base heal hate is ceil(root hate × detail percent / 100). For example, 50 × 35%
			// = 17.5 becomes 18, and the attacker's trait bonus for the skill index is then added.
			healHate += hitParams.SkillParams.Attacker.Traits.GetHate( hitParams.SkillParams.Skill.Index , healHate );

			// The attacker's view ID travels as the target ID, and the skill ID and hit index let
			// receivers filter out duplicates.
			this.photonView.RPC("AddHealHateRPC", PhotonTargets.AllBuffered,
				hitParams.SkillParams.Attacker.photonView.viewID, (short)healHate, hitParams.Detail.SkillID, hitParams.Detail.HitIndex);
		}

		[PunRPC]
		private void AddHealHateRPC(int targetViewID, short sHate, int SkillID, int HitIndex)
		{
			int hate = sHate;
			int skillID = SkillID;
			int hitIndex = HitIndex;

			// May be null if the healer is no longer a registered living ally. In that case the
			// received hate is applied unchanged to every enemy.
			Actor attacker = this.GetAllyActor(targetViewID);

			SpecificData target = new SpecificData();

			// 1秒以内に、同じヒットインデックスが発生した場合、ヘイトを加算しない
			for (int i = 0; i < this.healHates.Count; i++)
			{
				// An exact repeat of skill, hit index, healer and amount within the last second is
				// dropped on this client.
				if (this.healHates[i].HitIndex == hitIndex &&
					this.healHates[i].SkillID == skillID &&
					this.healHates[i].TargetViewID == targetViewID &&
					this.healHates[i].Hate == hate)
				{
					return;
				}
			}
			// Records the event for one second so that repeats can be detected.
			this.StartCoroutine(this.HealHateTimer(new HealHate() { TargetViewID = targetViewID, Hate = hate, SkillID = skillID, HitIndex = hitIndex }));

			// Enemies that are missing, dead or in Break condition gain no heal hate.
			foreach (var item in enemyActors)
			{

				// ボスが破壊された場合を考慮
				if (item.Value == null) continue;
				// ボスが死亡している場合はヒットチェックを行わない
				if (!item.Value.Status.IsAlive) continue;
				// ボスがブレイク状態場合はヒットチェックを行わない
				if (item.Value.Status.Condition == Condition.Break) continue;

				if (!this.hateDictionary.ContainsKey(item.Key))
				{
					this.hateDictionary.Add(item.Key, new Dictionary<int, int>());
				}

				if (attacker != null)
				{
					// Traits can rewrite the hate per enemy. Each enemy starts from the
					// received sHate value.
					attacker.Traits.SpecificTrait(item.Value, target, false);
					// The result replaces hate for this enemy only, because it is computed from
					// sHate each time rather than from the previous enemy's value.
					hate = target.GetHate(sHate);
				}

				var dic = this.hateDictionary[item.Key];

				if (dic.ContainsKey(targetViewID))
				{
					dic[targetViewID] += hate;
				}
				else {
					dic.Add(targetViewID, hate);
				}

				// Same floor of 1 as the other add RPCs.
				if (dic[targetViewID] < 1)
				{
					dic[targetViewID] = 1;
				}
			}
		}

		/// <summary>
		/// 回復ヘイト重複確認用タイマー
		/// </summary>
		private IEnumerator HealHateTimer(HealHate healHate)
		{
			// Removal after one second uses struct equality, so it deletes the first matching
			// entry.
			this.healHates.Add(healHate);
			// 1秒が経過したら削除
			yield return new WaitForSeconds(1.0f);
			this.healHates.Remove(healHate);
		}

		/// <summary>
		/// 戦闘開始時に呼ばれるイベントへ
		/// </summary>
		public void BattleStart()
		{
			// 戦闘開始のヘイト値ランダム抽選
			int ranBattleStartHate = UnityEngine.Random.Range(0, this.allyActors.Count);

			// One ally, chosen by its position in the key enumeration, gets 100 hate on every
			// enemy, and the others get 1. Example with four allies and a draw of 2: the third key
			// gets 100.
			int i = 0; // フォーイーチで使うためのカウンター

			// 戦闘開始処理
			foreach (var item in this.allyActors.Keys)
			{
				if (ranBattleStartHate == i++)
				{
					// ヘイト値が最大数値を持つ1人へ
					this.AddHateEntire(item, 100);
				}
				else
				{
					// その他のヘイト値を持っていない3人へ
					this.AddHateEntire(item, 1);
				}
			}

			// 回復ヘイト重複確認用リストをクリア
			this.healHates.Clear();
		}

		/// <summary>
		/// Adds 1 hate to every enemy for each living ally through a buffered RPC, so each living
		/// ally ends up with an entry of at least 1.
		/// </summary>
		public void AddHateAll()
		{
			foreach (var item in this.allyActors)
			{
				if (item.Value.Status.IsAlive)
				{
					this.AddHateEntire(item.Key, 1);
				}
			}
		}

		/// <summary>
		/// プレイヤー再接続が可能か
		/// </summary>
		/// <param name="userID"></param>
		/// <returns></returns>
		public bool IsReconnectPlayer(string userID)
		{
			// True only for user IDs stored by RegisterActorObj. COM slots assigned without a user
			// ID never appear here.
			return this.actorObjDictionary.ContainsKey(userID);
		}

		/// <summary>
		/// 所有権の移動
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="newPlayer"></param>
		public void TransferOwnership(string userID, PhotonPlayer newPlayer)
		{
			// The unit is marked as player-controlled before its PhotonView ownership moves to the
			// returning player.
			if (this.actorObjDictionary.ContainsKey(userID) && this.actorObjDictionary[userID] != null)
			{
				this.actorObjDictionary[userID].GetComponent<Actor>().IsNPC = false;
				this.actorObjDictionary[userID].GetComponent<PhotonView>().TransferOwnership(newPlayer);
			}
		}

		/// <summary>
		///  再接続プレイヤーの待機モーション遷移
		/// </summary>
		public void ReconnectPlayerIdle(string userID)
		{
			// The unit is returned to idle only if it is alive and not in a damage motion. Before
			// that, damage coroutines and archer aiming are stopped so the idle state is not
			// overridden.
			if (this.actorObjDictionary.ContainsKey(userID) && this.actorObjDictionary[userID] != null)
			{
				Actor actor = this.actorObjDictionary[userID].GetComponent<Actor>();

				// 生存状態でモーション実行中は待機モーションへ移行しない
				if (actor.Status.IsAlive && !actor.IsDamaging())
				{
					actor.GetComponent<ActorAnimation>().StopAllCoroutinesOnDamage();
					actor.GetComponent<ActorAnimation>().ResetAiming();
					actor.Idle( forceMode:true );
				}
			}
		}

		/// <summary>
		/// 敵の所有権移動
		/// </summary>
		/// <param name="newPlayer"></param>
		public void EnemyTransferOwnership(PhotonPlayer newPlayer)
		{
			foreach (Actor actor in this.enemyActors.Values)
			{
				// Each enemy's synchronizer position is reset before ownership passes to the new
				// player.
				actor.Synchronizer.SetInitPosition();
				actor.photonView.TransferOwnership(newPlayer);
			}
		}

		/// <summary>
		/// ユーザーのIDでアクターのゲームオブジェクトを取得
		/// </summary>
		/// <param name="userID">ユーザーID</param>
		/// <returns>アクターのゲームオブジェクト</returns>
		public GameObject GetActorObj(long userID)
		{
			// Only friend units owned by this client are searched. A match on UserID returns that
			// object, and null is returned otherwise.
			foreach (Transform item in PhotonSingleton<BattleManager>.Instance.Friends)
			{
				if (item.GetComponent<Actor>().photonView.isMine)
				{
					if (item.GetComponent<Actor>().UserID == userID)
					{
						return item.gameObject;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// プレイヤー情報を登録
		/// </summary>
		/// <param name="actor">PhotonViewをもったアクター</param>
		/// <param name="userID">ユーザーID</param>
		/// <param name="unitID">ユニットID</param>
		public void RegisterActorObj(Actor actor, long userID, int unitID, bool isNPC)
		{
			// AllyUnitIDs maps player number to user ID to unit ID. A human matches on user ID,
			// and a COM with a user matches on user ID and unit ID. Each such match records the
			// view ID's player number and the object under the user ID string.
			int aiPosition = 0;
			
			// リストのキー値からPlayerNumberを求める
			foreach (KeyValuePair<int, Dictionary<long, int>> key in Singleton<BattleMasterDataManager>.Instance.AllyUnitIDs)
			{
				// リストのバリュー値
				foreach (KeyValuePair<long, int> unit in key.Value)
				{
					// キー値がPlayerNumber ユーザーIDとActorObjectを紐づける
					if (!isNPC && unit.Key == userID)
					{
						// PhotonViewに同期させる
						this.PlayerNumbers.Add(actor.photonView.viewID, key.Key);
						this.actorObjDictionary.Add(userID.ToString(), actor.gameObject);
						return;
					}
					// COMの場合
					else if (isNPC && unit.Key == userID && unit.Value == unitID)
					{
						this.PlayerNumbers.Add(actor.photonView.viewID, key.Key);
						this.actorObjDictionary.Add(userID.ToString(), actor.gameObject);
						return;
					}
					else if (isNPC && unit.Key == 0 && unit.Value > 0)
					{
						// A COM without a user takes the first anonymous slot (user 0, unit above
						// 0) beyond the ComCount already handed out, counted across all player
						// numbers. Example: ComCount 0 takes slot 1 and sets ComCount to 1, so the
						// next such COM takes slot 2.
						aiPosition += 1;

						if ( this.ComCount < aiPosition )
						{
							this.PlayerNumbers.Add(actor.photonView.viewID, key.Key);
							this.ComCount = aiPosition;
							return;
						}
					}

				}
			}
		}

		/// <summary>
		/// PlayerNumberがインスタンス化されているかを判定
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="unitID"></param>
		public bool GetInstancePlayerNumber(long userID, int unitID)
		{
			// PlayerNumber
			int key = 0;

			// PlayerNumerの取得
			foreach (KeyValuePair<int, Dictionary<long, int>> playerNumbers in Singleton<BattleMasterDataManager>.Instance.AllyUnitIDs)
			{
				// UserIDs must hold an entry for every player number in AllyUnitIDs, or the
				// indexer throws.
				long playerId = Singleton<BattleMasterDataManager>.Instance.UserIDs[playerNumbers.Key];
				foreach (KeyValuePair<long, int> playeredunit in playerNumbers.Value)
				{

					if (playerId == userID && playeredunit.Value == unitID)
					{
						key = playerNumbers.Key;
						// The break leaves only the inner loop, so a later player number that also
						// matches overwrites key.
						break;
					}
				}
			}

			// PlayerNumberがプレイヤー間でかぶらなかったらをtrueを返す
			foreach (int value in PlayerNumbers.Values)
			{
				// key stays 0 when nothing matched. The result is then false whenever player
				// number 0 is already registered.
				if (key == value)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 味方ユニットを再構築
		/// </summary>
		public void RebuildAll()
		{
			// Allies are always rebuilt. Enemies are rebuilt only while no ult is running.
			foreach (Actor actor in this.allyActors.Values)
			{
				actor.BuildUnit();
			}
			foreach (Actor actor in this.enemyActors.Values)
			{
				if (!PhotonSingleton<BattleManager>.Instance.InUlt) actor.BuildUnit();
			}
		}

		/// <summary>
		/// 順ランダムで生存している味方ユニットからボイス再生
		/// </summary>
		public void PlayRandomAliveUnitVoice(CriSoundModel.BattleVoice voiceType)
		{
			// Only living allies are candidates. With none alive, no voice plays.
			List<Actor> aliveActorList = new List<Actor>();
			foreach (Actor ally in this.allyActors.Values)
			{
				if (ally.Status.IsAlive)
				{
					aliveActorList.Add(ally);
				}
			}
			if (aliveActorList.Count == 0)
			{
				return;
			}
			// 生存している味方ユニットをランダムに1人選ぶ
			Actor actor = aliveActorList[UnityEngine.Random.Range(0, aliveActorList.Count)];

			// ユニット固有のボイスを再生
			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
			{
				// In training mode, this client also triggers the training ult voice for the
				// chosen unit.
				Singleton<TrainingManager>.Instance.StartTrainingUltVoice(actor.photonView.viewID);
			}

			if (actor == null)
			{
				return;
			}
			// Battle-start lines use the partner variant, which also passes the ally unit ID list
			// to the sound manager.
			if (voiceType == CriSoundModel.BattleVoice.BattleStart)
			{
				this.photonView.RPC("PlayRandomAliveUnitPartnerVoiceRPC", PhotonTargets.All, actor.Status.UnitID, actor.photonView.viewID, (short)voiceType);
			}
			else
			{
				this.photonView.RPC("PlayRandomAliveUnitVoiceRPC", PhotonTargets.All, actor.Status.UnitID, actor.photonView.viewID, (short)voiceType);
			}
		}

		/// <summary>
		/// ボスユニットが現れて生存している味方ユニットからボイス再生
		/// </summary>
		public void PlayBossAppearVoice(Actor bossActor)
		{
			// Only the master client chooses the speaker, so one choice is broadcast to everyone.
			if (!PhotonNetwork.isMasterClient) return;

			List<Actor> aliveActorList = new List<Actor>();
			foreach (Actor ally in this.allyActors.Values)
			{
				if (ally.Status.IsAlive)
				{
					aliveActorList.Add(ally);
				}
			}
			if (aliveActorList.Count == 0)
			{
				// ボス出現時に生存している味方ユニットがいない場合はボス出現ボイスは出ない
				return;
			}
			// 生存している味方ユニットをランダムに1人選ぶ
			Actor actor = aliveActorList[UnityEngine.Random.Range(0, aliveActorList.Count)];

			if (actor == null)
			{
				return;
			}
			if (bossActor == null)
			{
				return;
			}
			this.photonView.RPC("PlayBossAppearVoiceRPC", PhotonTargets.All, actor.Status.UnitID, actor.photonView.viewID, bossActor.Status.UnitID, bossActor.photonView.viewID);
		}

		[PunRPC]
		private void PlayRandomAliveUnitVoiceRPC(int unitID, int viewID, short voiceType)
		{
			Singleton<CriSoundManager>.Instance.PlayBattleVoice(viewID, unitID, (CriSoundModel.BattleVoice)voiceType);
		}

		[PunRPC]
		private void PlayRandomAliveUnitPartnerVoiceRPC(int unitID, int viewID, short voiceType)
		{
			Singleton<CriSoundManager>.Instance.PlayBattleVoice(viewID, unitID, (CriSoundModel.BattleVoice)voiceType, Singleton<BattleMasterDataManager>.Instance.AllyUnitIDList);
		}

		[PunRPC]
		private void PlayBossAppearVoiceRPC(int allyUnitID, int allyViewID, int enemyUnitID, int enemyViewID)
		{
			// The first boss-appear voice received plays, and every later one is ignored. This
			// class never resets the flag.
			if (this.isBossAppearVoicePlayed) return;
			this.isBossAppearVoicePlayed = true;
			Singleton<CriSoundManager>.Instance.PlayBattleVoiceAndMonsterVoice(allyViewID, allyUnitID, CriSoundModel.BattleVoice.BossAppear,
				enemyViewID, enemyUnitID, CriSoundModel.EnemyVoice.Appear);
		}

		/// <summary>
		/// ステージクリアボイスを再生
		/// </summary>
		public void PlayStageClearVoice()
		{
			// A speaker unit ID of 0 means no unit is set to speak at stage clear. The voice plays
			// only on this client, with no RPC.
			if (PhotonSingleton<BattleManager>.Instance.ResultVoiceSpeakerUnitID == 0)
			{
				// 「ステージクリア時に喋る」となっているユニットがいない場合はクリアボイスは出ない
				return;
			}
			Singleton<CriSoundManager>.Instance.PlayBattleResultVoice(PhotonSingleton<BattleManager>.Instance.ResultVoiceSpeakerUnitID,
				PhotonSingleton<BattleManager>.Instance.ResultVoiceCueName,
				Singleton<BattleMasterDataManager>.Instance.AllyUnitIDList);
		}

		/// <summary>
		/// プレイヤーが途中で離脱した場合
		/// </summary>
		/// <param name="player"></param>
		private void OnPhotonPlayerDisconnected(PhotonPlayer player)
		{
			// 抜けた人が大技とかじゃなければの処理
			// AIを動かし続けるためのstart処理。AIが動き始めたら攻撃に移行した時点で止まる。
			if (!PhotonSingleton<BattleManager>.Instance.InUlt && this.players.ContainsKey(player) && this.players[player].Status.IsAlive)
			{
				// A living disconnected player's unit is handed to its AI, with air state, gravity
				// and layer restored. This is skipped during an ult.
				this.players[player].Idle( forceMode:true );
				this.players[player].AI.StartAI();
				this.players[player].AnimationEventController.StopAir();
				this.players[player].AnimationEventController.EnableGravity();
				this.players[player].Status.ResetLayer();
			}

			// The reconnect icon is shown whenever the player had a registered unit, alive or
			// dead.
			if (this.players.ContainsKey(player) && this.players[player] != null)
			{
				// 抜けた人のアイコンに接続を促すアイコンを付与
				Singleton<BattleUIController>.Instance.SetConnectionImage(this.players[player].photonView.viewID, true);
			}
		}

		/// <summary>
		/// プレイヤー名を返す
		/// </summary>
		/// <param name="player">プレイヤー</param>
		/// <returns>プレイヤー名</returns>
		public string GetPlayerName(int player)
		{
			// Player slots 0 to 3 map to userName1 to userName4. An empty name becomes "NPC", and
			// any other slot returns an empty string.
			string playerName = string.Empty;

			switch (player)
			{
			case 0:
				if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.userName1 != string.Empty)
				{
					playerName = PhotonSingleton<BattleManager>.Instance.CurrentQuestData.userName1;
				}
				else
				{
					playerName = "NPC";
				}
				break;
			case 1:
				if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.userName2 != string.Empty)
				{
					playerName = PhotonSingleton<BattleManager>.Instance.CurrentQuestData.userName2;
				}
				else
				{
					playerName = "NPC";
				}
				break;
			case 2:
				if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.userName3 != string.Empty)
				{
					playerName = PhotonSingleton<BattleManager>.Instance.CurrentQuestData.userName3;
				}
				else
				{
					playerName = "NPC";
				}
				break;
			case 3:
				if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.userName4 != string.Empty)
				{
					playerName = PhotonSingleton<BattleManager>.Instance.CurrentQuestData.userName4;
				}
				else
				{
					playerName = "NPC";
				}
				break;
			default:
				break;
			}

			return playerName;
		}

		/// <summary>
		/// 逃走時に自分で所持しているヘイト値をlower分減らす
		/// </summary>
		public void LowerHateRun( int myViewID , int targetViewID )
		{
			// Changes only this client's table, with no RPC. Hate drops by 1 per call but never
			// below 1.
			if (!this.hateDictionary.ContainsKey(myViewID)) return;
			if (!this.hateDictionary[myViewID].ContainsKey(targetViewID)) return;

			if ( 1 < this.hateDictionary[myViewID][targetViewID])
			{
				this.hateDictionary[myViewID][targetViewID] -= 1;
			}
		}

		/// <summary>
		/// ユニットのWaitモーション遷移を復帰させる
		/// </summary>
		/// <param name="player"></param>
		public void ConnectUnitAnimation(PhotonPlayer player)
		{
			// Restores air state and gravity for a living player's unit, and is skipped during an
			// ult.
			if( !PhotonSingleton<BattleManager>.Instance.InUlt &&
				this.players.ContainsKey(player) &&
				this.players[player].Status.IsAlive )
			{
				this.players[player].AnimationEventController.StopAir();
				this.players[player].AnimationEventController.EnableGravity();
			}
		}

		public void SetDarknessSkill( Actor actor )
		{
			// Acts as a set, adding each actor at most once.
			if( ! DarknessSkill.Contains( actor ) )
			{
				DarknessSkill.Add( actor );
			}
		}

		public void RemoveDarknessSkill( Actor actor )
		{
			if( DarknessSkill.Contains( actor ) )
			{
				DarknessSkill.Remove( actor );
			}
		}

		public bool GetDarknessSkill( Actor actor )
		{
			return DarknessSkill.Contains( actor );
		}

		/// <summary>
		/// Counts distinct actors currently marked with the darkness skill.
		/// </summary>
		public int GetDarknessSkillActorCount()
		{
			return DarknessSkill.Count;
		}

		//ターゲットしたい敵の情報格納構造体
		private struct Targetenemy
		{
			/// <summary>
			/// Absolute x distance from the search point, used as the sort key.
			/// </summary>
			public float x;
			public Actor actor;
		}

		//プレイヤーがどの方向に向いているか
		public enum PlayerDir
		{
			/// <summary>
			/// None turns off the facing preference, so enemies are ranked by distance alone.
			/// </summary>
			None,
			Left,
			Right,
		}

	}
}
