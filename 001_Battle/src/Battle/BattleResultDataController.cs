/*
 * Collects the parsed battle-result response in one shared singleton whose public fields other
 * code reads. Each Set method takes one LitJson fragment and returns without changes on null.
 * Otherwise it rebuilds one list or object by creating a model for each JSON element and calling
 * that model's Set. List setters empty their list before checking the JSON shape, so a wrongly
 * shaped fragment leaves the list empty, while null keeps the old contents. The normal and raid
 * drop parsers share diDataList, so whichever runs last decides its contents. Clear empties most
 * lists and drops rewardEffectData.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Battle
{
	/// <summary>
	/// Held as a Singleton instance, so every caller reads and writes the same lists, and data
	/// stays until a setter or Clear replaces it.
	/// </summary>
	public class BattleResultDataController : Singleton<BattleResultDataController>
	{
        /// <summary>報酬ボーナスタイプ</summary>
        public enum BonusType
        {
            None = 0,
            Drop = 1,				//通常報酬
			EventCollectSpecialReward,  //コレクト系特別アイテム
			GuildReward,				//ギルド報酬
			WeaponSpecialReward,        //武器スペシャル報酬
			SkinSpecialReward,          //スキンスペシャル報酬
        }

        /// <summary>クエスト情報</summary>
        public int over_flag;                       // !0 : over情報あり
		public int ReleaseMultiQuest = 0;           // 1 : 開放有のマルチクエストが解放された : 									0 : マルチクエストは解放されていない
		public int ReleaseEventQuest = 0;           // 1 : 開放有のイベントクエストが解放された : 									0 : イベントクエストは解放されていない
		public int ReleasePromotionQuest = 0;       // 1 : 開放有のプロモーションクエストが解放された :									0 : プロモーションクエストは解放されていない
		public long EventCollectSpecialRewardUnitID = 0;  //対象キャラ"id"									0 : 召喚石 になる

		public long WeaponSpecialRewardWeaponID = 0;  // !0 : 0以外なら武器 : 0ならアイテム
		public long SkinSpecialRewardSkinID = 0;      // !0 : 0以外ならスキン : 0ならアイテム

		/// <summary>
		/// SetRewardEffectData replaces this with a new instance and Clear sets it to null, so
		/// readers must handle null after Clear.
		/// </summary>
		public RewardEffectData rewardEffectData = new RewardEffectData();      // 演出報酬データ
		
		public List<PartyDataBefore> ubDataList = new List<PartyDataBefore>();  // ユニットデータ before
		public List<PartyDataAfter> uaDataList = new List<PartyDataAfter>();    // ユニットデータ after
		public List<DropItem> diDataList = new List<DropItem>();                // 通常報酬データ
		public List<MissionReward> mrDataList = new List<MissionReward>();      // ミッション報酬データ
		public List<RaidPartsData> raidPartsDataList = new List<RaidPartsData>();	// 部位報酬データ
		/// <summary>
		/// Filled from rewardEffectData.matching by SetRewardEffectData, which appends without
		/// clearing, so only Clear empties it.
		/// </summary>
		public List<MatchingData> matchingList = new List<MatchingData>();		// マッチングデータ
		public List<int> soulDataList = new List<int>();			            // 通常報酬ソウル
		public List<int> expDataList = new List<int>();				            // 通常報酬経験値
		public List<int> multiExpDataList = new List<int>();			        // 通常報酬経験値(マルチ用)
		public List<int> raidPointDataList = new List<int>();                   // レイドポイント

		public NoContinueBonus noContinueBonusData = new NoContinueBonus();	    // コンティニューボーナスデータ
		public SpeedClearBonus speedClearBonusData = new SpeedClearBonus();	    // スピードクリアボーナスデータ

		public MultiRelease ReleaseMultiQuestData = new MultiRelease();		    // マルチクエスト開放データ
		public EventRelease ReleaseEventQuestData = new EventRelease();		    // イベントクエスト開放データ
		public PromotionRelease ReleasePromotionQuestData = new PromotionRelease();	// プロモーションクエスト開放データ
		
		public OverMessage OverMessageData = new OverMessage();	                // over再開始情報

		public List<DropItem> EventCollectSpecialRewardList = new List<DropItem>();	//特別コレクト召喚石報酬データ
		public List<int> collectEventPointDataList = new List<int>();			    // 特別コレクト報酬ポイント

		public List<TotalDropItem> totalDropItemList = new List<TotalDropItem>();	// トータル報酬リスト

		public List<DropItem> GuildRewardList = new List<DropItem>();	//ギルド報酬データ

		public DimensionMissionTreasureData DimensionMissionTreasure = new DimensionMissionTreasureData();	// 次元戦ミッション報酬宝箱データ
		public DimensionClearTreasureData DimensionClearTreasure = new DimensionClearTreasureData();	// 次元戦クリア報酬宝箱データ

		public List<DropItem> WeaponSpecialRewardList = new List<DropItem>();	//武器スペシャル報酬データ
		public List<DropItem> SkinSpecialRewardList = new List<DropItem>();		//スキンスペシャル報酬データ

		/// <summary>
		/// Updates the existing DimensionMissionTreasure in place rather than replacing it. Null or
		/// non-object JSON returns early and keeps whatever it held before.
		/// </summary>
		public void SetDimensionMissionTreasureData(JsonData json)
		{
			if(json == null) return;
			if(!json.IsObject) return;
			DimensionMissionTreasure.Set(json);
		}

		/// <summary>
		/// Same in-place update as the mission treasure setter, applied to DimensionClearTreasure.
		/// </summary>
		public void SetDimensionClearTreasureData(JsonData json)
		{
			if(json == null) return;
			if(!json.IsObject) return;
			DimensionClearTreasure.Set(json);
		}

		//トータル報酬解析
		public void SetTotalDropitemData(JsonData json)
		{
			if(json == null) return;
			// Clearing happens before the array check, so a non-array value leaves the list empty,
			// while a null value, which returned above, keeps the previous list.
			totalDropItemList.Clear();
			// The lock is taken on the list object itself, so it only holds off other code that
			// locks the same list.
			lock(totalDropItemList)
			{
				if(!json.IsArray) return;
				// Creates one TotalDropItem per array element and keeps them in response order.
				for(int i = 0; i < json.Count; i++)
				{
					TotalDropItem tdi = new TotalDropItem();
					tdi.Set(json[i]);
					totalDropItemList.Add(tdi);
				}
			}
		}


		// ミッション報酬解析
		public void SetMissionRewardData(JsonData json)
		{
			if(json == null) return;
			// Same clear-then-check order as the total list: an empty array or a non-array value
			// yields an empty mrDataList.
			mrDataList.Clear();
			lock (mrDataList)
			{
				if(!json.IsArray) return;
				for(int i = 0; i < json.Count; i++)
				{
					MissionReward mr = new MissionReward();
					mr.Set(json[i]);
					mrDataList.Add(mr);
				}
			}
		}

        // ユニットBefore解析
		public void SetUnitBeforeData(JsonData json, bool isSolo = false)
		{
			// Builds ubDataList with the current party's leader unit first when isSolo is set, and
			// in response order otherwise.
			if(json == null) return;
			ubDataList.Clear();
			lock(ubDataList)
			{
				if(!json.IsArray) return;
				List<PartyDataBefore> unapUnit = new List<PartyDataBefore>();
				
				for(int i = 0; i < json.Count; i++)
				{
					PartyDataBefore pdb = new PartyDataBefore();
					pdb.Set(json[i]);
					// Entries whose id is 0 are dropped, so ubDataList can hold fewer units than
					// the JSON array.
					if(pdb.id == 0) continue;
					unapUnit.Add(pdb);
				}
				// The current party's leaderIndex picks which slot holds the leader: 1 compares
				// with unit01_id, and so on up to 4 with unit04_id. Any other value matches
				// nothing, so the response order is kept.
				if(isSolo)
				{
					for(int i = 0; i < unapUnit.Count; i++)
					{
						switch(Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex)
						{
							case 1:
								if(unapUnit[i].id == Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id)
								{
									ubDataList.Add(unapUnit[i]);
									// The matched unit is removed from the staging list so the
									// final pass does not add it again. With units A, B, C and B
									// as leader, B is added at index 1, the list becomes A, C, and
									// ubDataList ends as B, A, C.
									unapUnit.RemoveAt(i);
								}
								// This continue resumes the for loop, not the switch.
								continue;

							case 2:
								if(unapUnit[i].id == Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id)
								{
									ubDataList.Add(unapUnit[i]);
									unapUnit.RemoveAt(i);
								}
								continue;

							case 3:
								if(unapUnit[i].id == Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id)
								{
									ubDataList.Add(unapUnit[i]);
									unapUnit.RemoveAt(i);
								}
								continue;

							case 4:
								if(unapUnit[i].id == Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id)
								{
									ubDataList.Add(unapUnit[i]);
									unapUnit.RemoveAt(i);
								}
								continue;
						}
					}
					// Units left after the leader search follow in their original order.
					for(int i = 0; i < unapUnit.Count; i++) ubDataList.Add(unapUnit[i]);
				}
				else
				{
					for(int i = 0; i < unapUnit.Count; i++) ubDataList.Add(unapUnit[i]);
				}
			}
		}

        // ユニットAfter解析
        public void SetUnitAfterData(JsonData json, bool isSolo = false)
		{
			// Mirrors SetUnitBeforeData for the post-battle unit state: it drops id 0 entries and,
			// with isSolo, puts the current party's leader unit first in uaDataList.
			if(json == null) return;
			uaDataList.Clear();
			lock(uaDataList)
			{
				if(!json.IsArray) return;
				List<PartyDataAfter> unapUnit = new List<PartyDataAfter>();
				
				for(int i = 0; i < json.Count; i++)
				{
					PartyDataAfter pda = new PartyDataAfter();
					pda.Set(json[i]);
					if(pda.id == 0) continue;
					unapUnit.Add(pda);
				}
				if(isSolo)
				{
					for(int i = 0; i < unapUnit.Count; i++)
					{
						switch(Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex)
						{
							case 1:
								if(unapUnit[i].id == Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id)
								{
									uaDataList.Add(unapUnit[i]);
									unapUnit.RemoveAt(i);
								}
								continue;

							case 2:
								if(unapUnit[i].id == Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id)
								{
									uaDataList.Add(unapUnit[i]);
									unapUnit.RemoveAt(i);
								}
								continue;

							case 3:
								if(unapUnit[i].id == Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id)
								{
									uaDataList.Add(unapUnit[i]);
									unapUnit.RemoveAt(i);
								}
								continue;

							case 4:
								if(unapUnit[i].id == Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id)
								{
									uaDataList.Add(unapUnit[i]);
									unapUnit.RemoveAt(i);
								}
								continue;
						}
					}
					for(int i = 0; i < unapUnit.Count; i++) uaDataList.Add(unapUnit[i]);
				}
				else
				{
					for(int i = 0; i < unapUnit.Count; i++) uaDataList.Add(unapUnit[i]);
				}
			}
		}
		
		// 報酬ドロップアイテム解析
		public void SetDropItemData(JsonData json)
		{
			if(json == null) return;
			// Shares diDataList with SetRaidEventDropItemData, so calling either discards what the
			// other stored.
			diDataList.Clear();
			lock(diDataList)
			{
				if(!json.IsObject) return;
				// Indexing an object with an int reads its i-th value, so the object's own keys
				// are ignored. Each value is one group whose drops are flattened in key order:
				// zako1 to zako10, then midboss1 to midboss3, then boss1 and boss2.
				for(int i = 0; i < json.Count; i++)
				{
					//一般ザコ
					if(json[i]["zako1"].IsArray)
					{
						// Each slot key is checked with IsArray, so a slot that is present but not
						// an array adds nothing.
						for(int j = 0; j < json[i]["zako1"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["zako1"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["zako2"].IsArray)
					{
						for(int j = 0; j < json[i]["zako2"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["zako2"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["zako3"].IsArray)
					{
						for(int j = 0; j < json[i]["zako3"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["zako3"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["zako4"].IsArray)
					{
						for(int j = 0; j < json[i]["zako4"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["zako4"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["zako5"].IsArray)
					{
						for(int j = 0; j < json[i]["zako5"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["zako5"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["zako6"].IsArray)
					{
						for(int j = 0; j < json[i]["zako6"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["zako6"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["zako7"].IsArray)
					{
						for(int j = 0; j < json[i]["zako7"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["zako7"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["zako8"].IsArray)
					{
						for(int j = 0; j < json[i]["zako8"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["zako8"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["zako9"].IsArray)
					{
						for(int j = 0; j < json[i]["zako9"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["zako9"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["zako10"].IsArray)
					{
						for(int j = 0; j < json[i]["zako10"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["zako10"][j]);
							diDataList.Add(di);
						}
					}
					//中ボス
					if(json[i]["midboss1"].IsArray)
					{
						for(int j = 0; j < json[i]["midboss1"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["midboss1"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["midboss2"].IsArray)
					{
						for(int j = 0; j < json[i]["midboss2"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["midboss2"][j]);
							diDataList.Add(di);
						}
					}
					if(json[i]["midboss3"].IsArray)
					{
						for(int j = 0; j < json[i]["midboss3"].Count; j++)
						{
							DropItem di = new DropItem();
							di.Set(json[i]["midboss3"][j]);
							diDataList.Add(di);
						}
					}
					//ボス
					if(json[i]["boss1"].IsObject)
					{
						// Boss drops sit one level deeper: boss1 is an object whose values are
						// arrays, and every element of every array becomes a DropItem. For
						// example, {"a":[x,y],"b":[z]} adds x, y, z.
						for(int j = 0; j < json[i]["boss1"].Count; j++)
						{
							for(int k = 0; k < json[i]["boss1"][j].Count; k++)
							{
								DropItem di = new DropItem();
								di.Set(json[i]["boss1"][j][k]);
								diDataList.Add(di);
							}
						}
					}
					if(json[i]["boss2"].IsObject)
					{
						for(int j = 0; j < json[i]["boss2"].Count; j++)
						{
							for(int k = 0; k < json[i]["boss2"][j].Count; k++)
							{
								DropItem di = new DropItem();
								di.Set(json[i]["boss2"][j][k]);
								diDataList.Add(di);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds diDataList for a raid result: first every element of every array under
		/// parts_drop, in dictionary order, then each element of damage_drop when that value is an
		/// array.
		/// </summary>
		public void SetRaidEventDropItemData(JsonData json)
		{
			if ( json == null ) return;

			diDataList.Clear();

			lock (diDataList)
			{
				//パーツ撃破報酬
				if ( !json.IsObject ) return;

				// Only the values of parts_drop are read; its keys are not stored.
				foreach ( KeyValuePair<string, JsonData> part_drop in json["parts_drop"].GetDictionary() )
				{
					for ( int i = 0; i < part_drop.Value.Count; i++ )
					{
						DropItem di = new DropItem();
						di.Set( part_drop.Value[i] );
						diDataList.Add(di);
					}
				}
				//ダメージ報酬
				if (json["damage_drop"].IsArray)
				{
				    for (int j = 0; j < json["damage_drop"].Count; j++)
				    {
				        DropItem di = new DropItem();
				        di.Set(json["damage_drop"][j]);
				        diDataList.Add(di);
				    }
				}


			}



		}

		//部位情報
		public void SetRaidPartsData(JsonData json)
		{
			// Creates one RaidPartsData per value of the object and ignores the keys. A non-object
			// leaves the list empty, and null keeps the old list.
			if ( json == null ) return;
			raidPartsDataList.Clear();
			lock ( raidPartsDataList )
			{
				if( json.IsObject )
				{
					foreach( KeyValuePair<string, JsonData> partsData in json.GetDictionary() )
					{
						RaidPartsData di = new RaidPartsData();
						di.Set(partsData.Value);
						raidPartsDataList.Add(di);
					}
				}
			}
		}

		public void SetRewardEffectData(JsonData json)
		{
			if(json == null) return;
			// A fresh instance is created before the shape check, so a non-object response still
			// replaces the previous data with all-default values.
			rewardEffectData = new RewardEffectData();
			lock(rewardEffectData)
			{
				if(!json.IsObject) return;
				rewardEffectData.Set(json);

				// Each raw matching element becomes a MatchingData appended to matchingList. That
				// list is not cleared here, so repeated calls without Clear accumulate entries.
				if(rewardEffectData.matching != null && rewardEffectData.matching.Count > 0)
				{
					for(int i = 0; i < rewardEffectData.matching.Count; i++)
					{
						MatchingData md = new MatchingData();
						md.Set(rewardEffectData.matching[i]);
						matchingList.Add(md);
					}
				}
			}
		}

		public void SetNoContinueBonusData(JsonData json)
		{
			if(json == null) return;
			// As with the speed bonus below, a new default instance replaces the old one before
			// the shape check, and the lock then guards that new instance.
			noContinueBonusData = new NoContinueBonus();
			lock(noContinueBonusData)
			{
				if(!json.IsObject) return;
				noContinueBonusData.Set(json);
			}
		}

		public void SetSpeedClearBonusData(JsonData json)
		{
			if(json == null) return;
			speedClearBonusData = new SpeedClearBonus();
			lock(speedClearBonusData)
			{
				if(!json.IsObject) return;
				speedClearBonusData.Set(json);
			}
		}

        /// <summary>データクリア</summary>
		public void Clear()
		{
			// Leaves totalDropItemList, raidPointDataList, collectEventPointDataList and the
			// bonus, release, message and treasure objects as they are. Only rewardEffectData is
			// set to null.
			diDataList.Clear();
			ubDataList.Clear();
			uaDataList.Clear();
			mrDataList.Clear();
			matchingList.Clear();
			soulDataList.Clear();
			expDataList.Clear();
			multiExpDataList.Clear();
			raidPartsDataList.Clear();
			EventCollectSpecialRewardList.Clear();
			GuildRewardList.Clear();
			WeaponSpecialRewardList.Clear();
			SkinSpecialRewardList.Clear();
			rewardEffectData = null;
		}
	}
}
