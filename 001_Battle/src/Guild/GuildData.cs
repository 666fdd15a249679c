/*
 * Holds one guild's server record and fills it from a LitJson object. Set reads each scalar field
 * by converting the string form of its JSON value. It then rebuilds the member list, the facility
 * map and the icon list from optional arrays, handing each element to that element type's own Set.
 * Properties have private setters, so Set is the only shown way to change them.
 */
using LitJson;
using System;
using System.Collections.Generic;

namespace Guild
{
	/// <summary>
	/// ギルドデータ
	/// </summary>
	public class GuildData
	{
		public long id { get; private set; }			//	ギルドid
		public string name { get; private set; }		//	ギルド名
		public int icon_id { get; private set; }		//	ギルドアイコンid
		public string introduction { get; private set; }//	ギルド紹介
		public long master_user { get; private set; }	//	ギルドマスター
		public string master_user_name { get; private set; }//	ギルドマスター名（ギルド内のみネームを付けてるため）
		public int user_num { get; private set; }		//	ギルド所属人数
		public int user_max { get; private set; }		//	ギルド最大人数
		public int policy { get; private set; }			//	ポリシー
		public int active_time { get; private set; }	//	活動時間
		public int approve { get; private set; }		//	承認の要不要
		public int deleted { get; private set; }		//	削除フラグ
		public int guild_base_id { get; private set; }	//	ギルド発生拠点のid
		public string created_time { get; private set; }//	ギルド発生時間
		public List<GuildMemberData> member {get; private set;}
		public Dictionary<int, GuildFacilityData> facility {get; private set;}
		public List<GuildIconData> icons {get; private set;}

		public void Set(JsonData json)
		{
			// Scalar keys are read without any check and parsed with Convert, so a non-numeric
			// value makes Set throw after the earlier fields are already updated. deleted is not
			// assigned here.
			id = Convert.ToInt64(json["id"].ToString());
			name = json["name"].ToString();
			master_user = Convert.ToInt64(json["master_user"].ToString());
			master_user_name = json["master_user_name"].ToString();
			icon_id = Convert.ToInt32(json["icon_id"].ToString());
			introduction = json["introduction"].ToString();
			user_num = Convert.ToInt32(json["user_num"].ToString());
			user_max = Convert.ToInt32(json["user_max"].ToString());
			policy = Convert.ToInt32(json["policy"].ToString());
			active_time = Convert.ToInt32(json["active_time"].ToString());
			approve = Convert.ToInt32(json["approve"].ToString());
			guild_base_id = Convert.ToInt32(json["guild_base_id"].ToString());
			created_time = json["created_time"].ToString();

			// Collections are replaced rather than merged, so calling Set again drops earlier
			// entries. A missing key or a key that is not an array leaves an empty collection,
			// never null.
			member = new List<GuildMemberData>();
			if (json.KeyExists("member") && json["member"].IsArray) {
				for (int i = 0; i < json["member"].Count; ++i) {
					GuildMemberData gmd = new GuildMemberData();
					gmd.Set(json["member"][i]);
					member.Add(gmd);
				}
			}

			facility = new Dictionary<int, GuildFacilityData>(); 
			if (json.KeyExists("facility") && json["facility"].IsArray) {
				for (int i = 0; i < json["facility"].Count; ++i) {
					GuildFacilityData facilityData = new GuildFacilityData();
					facilityData.Set(json["facility"][i]);
					// Facilities are keyed by their own id; Dictionary.Add throws if two elements
					// share one.
					facility.Add(facilityData.id, facilityData);
				}
			}

			icons = new List<GuildIconData>();
			// The JSON key is the singular icon, while the property is icons.
			if (json.KeyExists("icon") && json["icon"].IsArray) {
				for (int i = 0; i < json["icon"].Count; ++i) {
					GuildIconData iconData = new GuildIconData();
					iconData.Set(json["icon"][i]);
					icons.Add(iconData);
				}
			}
		}
	}
}
