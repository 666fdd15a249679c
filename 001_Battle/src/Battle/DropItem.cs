/*
 * Turns single JSON records from the battle-result response into small models whose properties are
 * settable only internally. The models cover drop and total rewards with their nested extra asset,
 * the no-continue and speed-clear bonuses, unit state before and after battle, raid parts, the
 * reward-effect summary and matching notices. BattleResultDataController creates a new instance
 * per JSON element and calls Set. Required keys are converted from the value's text, while
 * optional keys are guarded by KeyExists and stay at their defaults when absent. MatchingData
 * builds its own user and assets sub-models.
 */
using LitJson;
using System;

namespace Battle{
    /// <summary>ドロップ報酬情報</summary>
    public class DropItem
	{
        /// <summary>報酬タイプ</summary>
		public int drop_type { get; private set; }
		/// <summary>アイテムタイプID</summary>
        public int asset_type_id { get; private set; }
        /// <summary>アイテムID</summary>
        public int asset_id { get; private set; }
        /// <summary>数量</summary>
        public int asset_count { get; private set; }
		/// <summary>亭主の個数アイテム係数</summary>
		public int room_master_factor { get; private set; }
		/// <summary>アイテム効果で+何倍か</summary>
		public int item_factor { get; private set; }
		/// <summary>トレジャー獲得報酬</summary>
		public AddAssetsItem addAssetsItem { get; private set; }


        /// <summary>ミッション報酬設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			// Converting through ToString lets the server send either 3 or "3" and still get 3. A
			// non-numeric string makes Convert.ToInt32 throw FormatException, and a value beyond
			// int range throws OverflowException, which aborts the rest of Set.
			drop_type = Convert.ToInt32(json["drop_type"].ToString());
			asset_type_id = Convert.ToInt32(json["asset_type_id"].ToString());
			asset_id = Convert.ToInt32(json["asset_id"].ToString());
			asset_count = Convert.ToInt32(json["asset_count"].ToString());
			// The factor keys are optional. When absent the property stays 0, or keeps an earlier
			// value if Set runs again on the same instance.
			if(json.KeyExists("room_master_factor"))
			{
				room_master_factor = json["room_master_factor"].ToInt32();
			}
			if(json.KeyExists("item_factor"))
			{
				item_factor = json["item_factor"].ToInt32();
			}
			// addAssetsItem is created only when add_assets exists and is an object, so it is null
			// otherwise and readers must check for null.
			if(json.KeyExists("add_assets"))
			{
				if(json["add_assets"].IsObject)
				{
					addAssetsItem = new AddAssetsItem();
					addAssetsItem.Set(json["add_assets"]);
				}
			}
		}

		//テスト用設定
		public void TestSet()
		{
			// Fills fixed values without any JSON and leaves the factor properties and
			// addAssetsItem untouched.
			drop_type = 1;
			asset_type_id = 9;
			asset_id = 1;
			asset_count = 1;
		}
	}

	/// <summary>トータル報酬情報</summary>
    public class TotalDropItem
	{
        /// <summary>アイテムタイプID</summary>
        public int asset_type_id { get; private set; }
        /// <summary>アイテムID</summary>
        public int asset_id { get; private set; }
        /// <summary>数量</summary>
        public int asset_count { get; private set; }
		/// <summary>トレジャー獲得報酬</summary>
		public AddAssetsItem addAssetsItem { get; private set; }

        /// <summary>トータル報酬設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			// Has no drop_type. The three counts are required and add_assets is optional, handled
			// as in DropItem.
			asset_type_id = Convert.ToInt32(json["asset_type_id"].ToString());
			asset_id = Convert.ToInt32(json["asset_id"].ToString());
			asset_count = Convert.ToInt32(json["asset_count"].ToString());
			if(json.KeyExists("add_assets"))
			{
				if(json["add_assets"].IsObject)
				{
					addAssetsItem = new AddAssetsItem();
					addAssetsItem.Set(json["add_assets"]);
				}
			}
		}
	}

	/// <summary>追加アイテム情報</summary>
    public class AddAssetsItem
	{
        /// <summary>報酬タイプ</summary>
        public int drop_type { get; private set; }
        /// <summary>アイテムタイプID</summary>
        public int asset_type_id { get; private set; }
        /// <summary>アイテムID</summary>
        public int asset_id { get; private set; }
        /// <summary>数量</summary>
        public int asset_count { get; private set; }

        /// <summary>ミッション報酬設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			// drop_type is not read from the JSON, so it stays 0 after Set; only TestSet assigns
			// it.
			asset_type_id = Convert.ToInt32(json["asset_type_id"].ToString());
			asset_id = Convert.ToInt32(json["asset_id"].ToString());
			asset_count = Convert.ToInt32(json["asset_count"].ToString());
		}

		//テスト用設定
		public void TestSet()
		{
			// Fixed values for use without a response, matching DropItem.TestSet.
			drop_type = 1;
			asset_type_id = 9;
			asset_id = 1;
			asset_count = 1;
		}
	}

	/// <summary>コンティニューボーナス情報</summary>
    public class NoContinueBonus
	{
        /// <summary>報酬タイプ</summary>
		public int drop_type { get; private set; }
        /// <summary>アイテムタイプID</summary>
        public int asset_type_id { get; private set; }
        /// <summary>アイテムID</summary>
        public int asset_id { get; private set; }
        /// <summary>数量</summary>
        public int asset_count { get; private set; }
		/// <summary>トレジャー獲得報酬</summary>
		public AddAssetsItem addAssetsItem { get; private set; }

        /// <summary>ミッション報酬設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			// Same required keys and optional add_assets handling as DropItem, without the factor
			// fields.
			drop_type = Convert.ToInt32(json["drop_type"].ToString());
			asset_type_id = Convert.ToInt32(json["asset_type_id"].ToString());
			asset_id = Convert.ToInt32(json["asset_id"].ToString());
			asset_count = Convert.ToInt32(json["asset_count"].ToString());
			if(json.KeyExists("add_assets"))
			{
				if(json["add_assets"].IsObject)
				{
					addAssetsItem = new AddAssetsItem();
					addAssetsItem.Set(json["add_assets"]);
				}
			}
		}
	}

	/// <summary>スピードボーナス情報</summary>
    public class SpeedClearBonus
	{
        /// <summary>報酬タイプ</summary>
		public int drop_type { get; private set; }
        /// <summary>アイテムタイプID</summary>
        public int asset_type_id { get; private set; }
        /// <summary>アイテムID</summary>
        public int asset_id { get; private set; }
        /// <summary>数量</summary>
        public int asset_count { get; private set; }
		/// <summary>トレジャー獲得報酬</summary>
		public AddAssetsItem addAssetsItem { get; private set; }

        /// <summary>ミッション報酬設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			// Parsed exactly like NoContinueBonus; the two differ only in which controller field
			// holds them.
			drop_type = Convert.ToInt32(json["drop_type"].ToString());
			asset_type_id = Convert.ToInt32(json["asset_type_id"].ToString());
			asset_id = Convert.ToInt32(json["asset_id"].ToString());
			asset_count = Convert.ToInt32(json["asset_count"].ToString());
			if(json.KeyExists("add_assets"))
			{
				if(json["add_assets"].IsObject)
				{
					addAssetsItem = new AddAssetsItem();
					addAssetsItem.Set(json["add_assets"]);
				}
			}
		}
	}

	
    /// <summary>ユニット情報</summary>
    public class PartyDataBefore
	{
        /// <summary>ユーザユニットテーブルID？</summary>
        public long id { get; private set; }
        /// <summary>ユーザID</summary>
        public long user_id { get; private set; }
        /// <summary>ユニットID</summary>
        public long unit_id { get; private set; }
        /// <summary>レベル</summary>
        public int level { get; private set; }
        /// <summary>経験値</summary>
        public int exp { get; private set; }
        /// <summary>最大レベル</summary>
        public int max_level { get; private set; }
        /// <summary>武器ID</summary>
        public long weapon_id { get; private set; }
        /// <summary>スキンID</summary>
        public long skin_id { get; private set; }
        /// <summary>超越フラグ</summary>
        public int awakening { get; private set; }

        /// <summary>ユニット設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			// Every key except weapon is read without a presence check. An id of 0 makes the
			// controller discard the entry.
			id = Convert.ToInt64(json["id"].ToString());
			user_id = Convert.ToInt64(json["user_id"].ToString());
			unit_id = Convert.ToInt64(json["unit_id"].ToString());
			level = Convert.ToInt32(json["level"].ToString());
			exp = Convert.ToInt32(json["exp"].ToString());
			max_level = Convert.ToInt32(json["max_level"].ToString());
            // The && chain stops at the first missing piece, so weapon_id is read only from the
            // first element of weapon.main. It stays 0 when weapon, main or weapon_id is absent or
            // main is empty; for example, {"weapon":{"main":[]}} leaves 0.
            if(json.KeyExists("weapon") && json["weapon"].KeyExists("main") && json["weapon"]["main"].Count > 0 && json["weapon"]["main"][0].KeyExists("weapon_id"))
            {
                weapon_id = Convert.ToInt64(json["weapon"]["main"][0]["weapon_id"].ToString());
            }
            skin_id = Convert.ToInt64(json["skin_id"].ToString());
            awakening = Convert.ToInt32(json["awakening"].ToString());
        }
	}

    /// <summary>ユニット情報</summary>
    public class PartyDataAfter
	{
        /// <summary>ユーザユニットテーブルID？</summary>
        public long id { get; private set; }
        /// <summary>ユーザID</summary>
        public long user_id { get; private set; }
        /// <summary>ユニットID</summary>
        public long unit_id { get; private set; }
        /// <summary>レベル</summary>
        public int level { get; private set; }
        /// <summary>経験値</summary>
        public int exp { get; private set; }
        /// <summary>最大レベル</summary>
        public int max_level { get; private set; }
        /// <summary>武器経験値アイテム数</summary>
        public int exp_item { get; private set; }
        /// <summary>スキンID</summary>
        public long skin_id { get; private set; }
		/// <summary>獲得経験値</summary>
		public int getExp { get; private set; }
        /// <summary>超越フラグ</summary>
        public int awakening { get; private set; }

        /// <summary>ユニット設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			// Reads every key without KeyExists checks, including exp_item and get_exp, which is
			// stored as getExp.
			id = Convert.ToInt64(json["id"].ToString());
			user_id = Convert.ToInt64(json["user_id"].ToString());
			unit_id = Convert.ToInt64(json["unit_id"].ToString());
			skin_id = Convert.ToInt64(json["skin_id"].ToString());
			level = Convert.ToInt32(json["level"].ToString());
			exp = Convert.ToInt32(json["exp"].ToString());
			max_level = Convert.ToInt32(json["max_level"].ToString());
			exp_item = Convert.ToInt32(json["exp_item"].ToString());
			getExp = Convert.ToInt32(json["get_exp"].ToString());
			skin_id = Convert.ToInt64(json["skin_id"].ToString());
            awakening = Convert.ToInt32(json["awakening"].ToString());

        }
	}

    /// <summary>レイド部位情報</summary>
    public class RaidPartsData
    {
        /// <summary>レイドインスタンスID</summary>
        public long raid_instance_id { get; private set; }
        /// <summary>部位ID</summary>
        public int parts_id { get; private set; }
        /// <summary>HP</summary>
        public int hp { get; private set; }
        /// <summary>攻撃回数</summary>
        public int damage { get; private set; }
        /// <summary>状態</summary>
        public int status { get; private set; }

        /// <summary>部位設定</summary>
        /// <param name="json">サーバレスポンス</param>
		public void Set(JsonData json)
		{
			// All five keys are read without presence checks. hp goes through its string form
			// before conversion, while the rest convert directly.
			raid_instance_id = json["raid_instance_id"].ToInt32();
			parts_id = json["parts_id"].ToInt32();
			hp = json["hp"].ToString().ToInt32();
			damage = json["damage"].ToInt32();
			status = json["status"].ToInt32();
		}
	}

    /// <summary>演出報酬情報</summary>
    public class RewardEffectData
    {
        /// <summary>追加アイテム数</summary>
        public int item { get; private set; }
        /// <summary>亭主召喚石数</summary>
        public int room_master { get; private set; }
        /// <summary>マッチング情報</summary>
        public JsonData matching { get; private set; }
        /// <summary>コンティニューなしボーナス数</summary>
        public int no_continue { get; private set; }
        /// <summary>スピードクリアボーナス数</summary>
        public int speed_clear { get; private set; }
        /// <summary>レア敵出現フラグ</summary>
        public int rare_monster { get; private set; }
        /// <summary>レア敵ID</summary>
        public int rare_monster_id { get; private set; }
        /// <summary>追加経験値数</summary>
        public int exp { get; private set; }
        /// <summary>追加ソウル数</summary>
        public int soul { get; private set; }
        /// <summary>初回クリアボーナス数</summary>
        public int first_clear { get; private set; }
        //特別コレクトイベントボーナス数
        public int EventCollectSpecialReward { get; private set; }
		/// <summary>フィーバー出現倍率</summary>
		public int fever_rare_monster { get; private set; }
		/// <summary>フィーバー残り時間</summary>
		public int fever_time { get; private set; }
		/// <summary>フィーバータイム時間</summary>
		public int remain_fever_time { get; private set; }

		/// <summary>ギルド報酬宝箱獲得数</summary>
		public int add_guild_treasure { get; private set; }
		/// <summary>クリアボーナス宝箱獲得フラグ</summary>
		public int clear_treasure_flag { get; private set; }
		/// <summary>ミッション宝箱獲得フラグ</summary>
		public int mission_treasure_flag { get; private set; }
		/// <summary>クリアボーナス宝箱既獲得文</summary>
		public string clear_treasure_already_get_text { get; private set; }
		/// <summary>ミッション宝箱既獲得文</summary>
		public string mission_treasure_already_get_text { get; private set; }
		/// <summary>クリアボーナス宝箱既獲得総合メッセージ</summary>
		public string clear_treasure_already_get_message { get; private set; }
		/// <summary>クリア宝箱戦利品コンプメッセージ</summary>
		public string all_treasure_already_get_message { get; private set; }

		/// <summary>ボス初回ボーナスメッセージ</summary>
		public string treasure_bonus_message { get; private set; }
		/// <summary>ボス初回ボーナス宝箱獲得フラグ</summary>
		public int treasure_bonus_flag { get; private set; }
		/// <summary>武器スペシャル報酬</summary>
		public int WeaponSpecialReward { get; private set; }

		/// <summary>スキンスペシャル報酬</summary>
		public int SkinSpecialReward { get; private set; }


		/// <summary>演出報酬設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			// Every key is optional, and absent ones keep their default of 0 or null; this holds
			// because the controller creates a new instance before each Set. Several keys map to
			// differently named properties: add_treasure to EventCollectSpecialReward,
			// fever_remaining to remain_fever_time, add_treasure_weapon to WeaponSpecialReward and
			// add_treasure_skin to SkinSpecialReward.
			if(json.KeyExists("item"))
			{
				item = json["item"].ToInt32();
			}
			if(json.KeyExists("exp"))
			{
				exp = json["exp"].ToInt32();
			}
			if(json.KeyExists("soul"))
			{
				soul = json["soul"].ToInt32();
			}
			if(json.KeyExists("no_continue"))
			{
				no_continue = json["no_continue"].ToInt32();
			}
			if(json.KeyExists("speed_clear"))
			{
				speed_clear = json["speed_clear"].ToInt32();
			}
			if(json.KeyExists("rare_monster"))
			{
				rare_monster = json["rare_monster"].ToInt32();
			}
			if(json.KeyExists("room_master"))
			{
				room_master = json["room_master"].ToInt32();
			}
			if(json.KeyExists("matching"))
			{
				// Keeps a reference to the raw node instead of parsing it;
				// BattleResultDataController turns its elements into MatchingData.
				matching = json["matching"];
			}
			if(json.KeyExists("first_clear"))
			{
				first_clear = json["first_clear"].ToInt32();
			}
            if (json.KeyExists("add_treasure"))
            {
				EventCollectSpecialReward = json["add_treasure"].ToInt32();
            }
			if(json.KeyExists("fever_rare_monster"))
			{
				fever_rare_monster = json["fever_rare_monster"].ToInt32();
			}
			//フィーバー時間
			if(json.KeyExists("fever_time"))
			{
				fever_time = json["fever_time"].ToInt32();
			}
			//フィーバー残り時間
			if(json.KeyExists("fever_remaining"))
			{
				remain_fever_time = json["fever_remaining"].ToInt32();
			}
			//出現敵
			if(json.KeyExists("rare_monster_id"))
			{
				rare_monster_id = json["rare_monster_id"].ToInt32();
			}
			if(json.KeyExists("add_guild_treasure"))
			{
				add_guild_treasure = json["add_guild_treasure"].ToInt32();
			}
			if(json.KeyExists("clear_treasure_flag"))
			{
				clear_treasure_flag = json["clear_treasure_flag"].ToInt32();
			}
			if(json.KeyExists("mission_treasure_flag"))
			{
				mission_treasure_flag = json["mission_treasure_flag"].ToInt32();
			}
			if(json.KeyExists("clear_treasure_already_get_text"))
			{
				// The text fields take the value's ToString, so a numeric JSON value is stored as
				// its digits.
				clear_treasure_already_get_text = json["clear_treasure_already_get_text"].ToString();
			}
			if(json.KeyExists("mission_treasure_already_get_text"))
			{
				mission_treasure_already_get_text = json["mission_treasure_already_get_text"].ToString();
			}
			if(json.KeyExists("clear_treasure_already_get_message"))
			{
				clear_treasure_already_get_message = json["clear_treasure_already_get_message"].ToString();
			}
			if(json.KeyExists("all_treasure_already_get_message"))
			{
				all_treasure_already_get_message = json["all_treasure_already_get_message"].ToString();
			}
			if(json.KeyExists("treasure_bonus_flag"))
			{
				treasure_bonus_flag = json["treasure_bonus_flag"].ToInt32();
			}
			if(json.KeyExists("treasure_bonus_message"))
			{
				treasure_bonus_message = json["treasure_bonus_message"].ToString();
			}
			if(json.KeyExists("add_treasure_weapon"))
			{
				WeaponSpecialReward = json["add_treasure_weapon"].ToInt32();
			}
			if(json.KeyExists("add_treasure_skin"))
			{
				SkinSpecialReward = json["add_treasure_skin"].ToInt32();
			}

        }
	}

    /// <summary>マッチング情報</summary>
    public class MatchingData
	{
        /// <summary>出現段階</summary>
        public int num { get; private set; }
        /// <summary>通知主情報</summary>
        public MatchingUserData user { get; private set; }
        /// <summary>もらえるアイテム情報</summary>
        public MatchingAssetsData assets { get; private set; }

        /// <summary>マッチング設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			// num is read without a presence check.
			num = json["num"].ToInt32();
			// Count on the user object is its number of keys, so an empty user object leaves user
			// null.
			if(json["user"].Count > 0)
			{
				MatchingUserData md = new MatchingUserData();
				md.Set(json["user"]);
				user = md;
			}
			// An empty assets array leaves assets null. Otherwise only the first element is
			// parsed, so with three entries the other two are ignored.
			if(json["assets"].Count > 0)
			{
				MatchingAssetsData md = new MatchingAssetsData();
				md.Set(json["assets"][0]);
				assets = md;
			}
		}
	}

    /// <summary>マッチング通知主情報</summary>
    public class MatchingUserData
	{
        /// <summary>名前</summary>
        public string name { get; private set; }
        /// <summary>ユニットID</summary>
        public int unit_id { get; private set; }
        /// <summary>マッチング対象S1レベル</summary>
        public int multi_rank { get; private set; }
        /// <summary>スキンID</summary>
        public int skin_id { get; private set; }
        /// <summary>超越フラグ</summary>
        public int awakening { get; private set; }

        /// <summary>マッチング通知主設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			// All five keys are read without presence checks; name is taken as text and the rest
			// as ints.
			name = json["name"].ToString();
			unit_id = json["unit_id"].ToInt32();
			multi_rank = json["multi_rank"].ToInt32();
            skin_id = json["skin_id"].ToInt32();
            awakening = json["awakening"].ToInt32();
        }
	}
}
