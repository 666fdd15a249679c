/*
 * Holds one collect event read from server JSON. Set copies each field by its key and converts
 * numbers with the JSON value's ToInt32. The five schedule values are stored exactly as received.
 * The event data controller keys these objects by event_id, not by id.
 */
using UnityEngine;
using LitJson;

namespace BBS
{
	public class CollectEventData : BaseGameData
	{
		public int id { get; private set; }
		
		public int event_id	{ get; private set; }
		
		public int priority { get; private set;	}
		
		public string name { get; private set; }
		
		public string file { get; private set; }
		
		public int event_type { get; private set; }
		
		public int schedule_type { get; private set; }
		
		public int schedule_value01	{ get; private set; }
		
		public int schedule_value02 { get; private set; }
		
		public int schedule_value03 { get; private set; }
		
		public int schedule_value04 { get; private set; }
		
		public int schedule_value05 { get; private set; }
		
		public string url { get; private set; }
		
		/// <summary>
		/// Every key is read without a check or a default value.
		/// </summary>
		public void Set(JsonData json)
		{
			this.id = json[ "id" ].ToInt32();
			this.event_id = json[ "event_id" ].ToInt32();
			this.priority = json[ "priority" ].ToInt32();
			this.name = json[ "name" ].ToString();
			this.file = json[ "file" ].ToString();
			this.event_type = json[ "event_type" ].ToInt32();
			this.schedule_type = json[ "schedule_type" ].ToInt32();
			this.schedule_value01 = json[ "schedule_value01" ].ToInt32();
			this.schedule_value02 = json[ "schedule_value02" ].ToInt32();
			this.schedule_value03 = json[ "schedule_value03" ].ToInt32();
			this.schedule_value04 = json[ "schedule_value04" ].ToInt32();
			this.schedule_value05 = json[ "schedule_value05" ].ToInt32();
			this.url = json[ "url" ].ToString();
		}
	}
}
