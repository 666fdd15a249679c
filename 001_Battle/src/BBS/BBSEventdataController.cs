/*
 * Keeps the current collect events keyed by event_id and the raid events keyed by id, rebuilt from
 * the event_data block of a server response. Each category is cleared and refilled only when its
 * keys are present, so a response without them leaves the earlier entries in place. Awake creates
 * both dictionaries, so SetData must not run before Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace BBS
{
	public class BBSEventdataController : SuperDataController
	{
		public  Dictionary<int,RaidEventData> raidData { get; private set; }
		
		public Dictionary<int,CollectEventData> collectData	{ get; private set; }	
	
		// Use this for initialization
		void Awake () {
			
			this.raidData = new Dictionary<int,RaidEventData>();
			
			this.collectData = new Dictionary<int,CollectEventData>();
			
		}
	
		public override void SetData(JsonData json)
		{
			if( json == null ) { return; }
			if( !json[ "data" ].KeyExists( "event_data" ) ) { return; }

			lock( collectData )
			{
				// Solo and regular collect events share one dictionary. An event_id that appears
				// in both lists, or twice in one list, makes Dictionary.Add throw.
				if( json["data"] ["event_data"].KeyExists( "collect_events" ) || json["data"] ["event_data"].KeyExists( "collect_solo_events" ) ) {
					collectData.Clear();
				}

				if ( json["data"] ["event_data"].KeyExists( "collect_events" ) )  {

					for( int i = 0; i < json["data"]["event_data"]["collect_events"].Count; i++)
					{
						CollectEventData data = new CollectEventData();
						data.Set(json["data"]["event_data"]["collect_events"][i]);
						collectData.Add( data.event_id, data );
					}
				}
				
				if ( json["data"] ["event_data"].KeyExists( "collect_solo_events" ) ) {
					for( int i = 0; i < json["data"]["event_data"]["collect_solo_events"].Count; i++)
					{
						CollectEventData data = new CollectEventData();
						data.Set(json["data"]["event_data"]["collect_solo_events"][i]);
						collectData.Add( data.event_id, data );
					}
				}
			}
			
			lock( raidData )
			{
				if ( json["data"] ["event_data"].KeyExists( "raid_events" ) ) {

					raidData.Clear();

					for( int i = 0; i < json["data"]["event_data"]["raid_events"].Count; i++)
					{
						RaidEventData data = new RaidEventData();
						data.Set(json["data"]["event_data"]["raid_events"][i]);
						raidData.Add( data.id, data );
					}
				}
			}
		}
	}
}
