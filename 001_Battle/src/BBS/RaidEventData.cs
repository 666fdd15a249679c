/*
 * Holds one raid event. BBSEventdataController calls Set for each raid_events entry and keys the
 * result by id. Boss HP is read as a 64-bit integer and position as a float.
 */
using UnityEngine;
using LitJson;

namespace BBS
{
	public class RaidEventData : BaseGameData
	{
		public int id { get; private set; }

		public string name { get; private set; }
		
		public string file { get; private set; }
		
		public long boss_hp { get; private set; }
		
		public int kill_bonus { get; private set; }
		
		public int time_limit { get; private set; }
		
		public float position { get; private set; }
		
		public int schedule_type { get; private set; }
		
		public int schedule_value01 { get; private set; }
		
		public int schedule_value02 { get; private set; }
		
		public int schedule_value03 { get; private set; }
	
		public JsonData raid_instance { get; private set; }
		
		public void Set(JsonData json)
		{
			this.id = json[ "id" ].ToInt32();
			this.name = json[ "name" ].ToString();
			this.file = json[ "file" ].ToString();
			this.boss_hp = json[ "boss_hp" ].ToInt64();
			this.kill_bonus = json[ "kill_bonus" ].ToInt32();
			this.time_limit = json[ "time_limit" ].ToInt32();
			this.position = json[ "position" ].ToSingle();
			this.schedule_type = json[ "schedule_type" ].ToInt32();
			this.schedule_value01 = json[ "schedule_value01" ].ToInt32();
			this.schedule_value02 = json[ "schedule_value02" ].ToInt32();
			this.schedule_value03 = json[ "schedule_value03" ].ToInt32();

			// Kept as the JSON node itself rather than converted, so whoever uses it has to parse
			// it.
			this.raid_instance = json[ "raid_instance" ];
		}
	}
}
