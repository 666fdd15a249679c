/*
 * Holds one row of treasure battle settings read from JSON: event, item, background and five enemy
 * ids, a url string, and integer once and tenth values plus two fever confirm values. The setters
 * are private, so values change only through Set or SetData. Both methods read the same keys into
 * the same properties and differ only in when url is read.
 */
using UnityEngine;
using LitJson;

public class TreasureBattleData : BaseGameData{
	/// <summary>
	/// Each property is filled from the JSON key that has exactly the same name.
	/// </summary>
	public int id{ get; private set; }
	public int event_id{ get; private set; }
	public int use_event_item_id{ get; private set; }
	public int drop_eventitem_id{ get; private set; }
	public int bg_id{ get; private set; }
	/// <summary>
	/// url is the only string property; it is taken with ToString on the JSON value rather than
	/// with ToInt32.
	/// </summary>
	public string url{ get; private set; }
	/// <summary>
	/// There are five fixed enemy slots with no count field, so a row always carries exactly five
	/// enemy ids.
	/// </summary>
	public int enemy01_id{ get; private set; }
	public int enemy02_id{ get; private set; }
	public int enemy03_id{ get; private set; }
	public int enemy04_id{ get; private set; }
	public int enemy05_id{ get; private set; }
	public int treasure_battle_item_once{ get; private set; }
	public int treasure_battle_item_tenth{ get; private set; }
	public int treasure_battle_purchase_once{ get; private set; }
	public int treasure_battle_purchase_tenth{ get; private set; }
	public int treasure_battle_fever_item_confirm{ get; private set; }
	public int treasure_battle_fever_purchase_confirm{ get; private set; }

	/// <summary>
	/// Assigns the integer properties in declaration order and reads url last.
	/// </summary>
	public void Set(JsonData json){
		this.id = json["id"].ToInt32();
		this.event_id = json["event_id"].ToInt32();
		this.use_event_item_id = json["use_event_item_id"].ToInt32();
		this.drop_eventitem_id = json["drop_eventitem_id"].ToInt32();
		this.bg_id = json["bg_id"].ToInt32();
		this.enemy01_id = json["enemy01_id"].ToInt32();
		this.enemy02_id = json["enemy02_id"].ToInt32();
		this.enemy03_id = json["enemy03_id"].ToInt32();
		this.enemy04_id = json["enemy04_id"].ToInt32();
		this.enemy05_id = json["enemy05_id"].ToInt32();
		this.treasure_battle_item_once = json["treasure_battle_item_once"].ToInt32();
		this.treasure_battle_item_tenth = json["treasure_battle_item_tenth"].ToInt32();
		this.treasure_battle_purchase_once = json["treasure_battle_purchase_once"].ToInt32();
		this.treasure_battle_purchase_tenth = json["treasure_battle_purchase_tenth"].ToInt32();
		this.treasure_battle_fever_item_confirm = json["treasure_battle_fever_item_confirm"].ToInt32();
		this.treasure_battle_fever_purchase_confirm = json["treasure_battle_fever_purchase_confirm"].ToInt32();
		// If a lookup throws partway through, properties assigned before it keep their new values
		// and the rest keep their old ones. Here a failure on url leaves every integer property
		// already updated.
		this.url = json ["url"].ToString ();
	}

	/// <summary>
	/// Reads the same keys as Set, but reads url right after bg_id instead of at the end.
	/// </summary>
	public void SetData(JsonData json){
		this.id = json["id"].ToInt32();
		this.event_id = json["event_id"].ToInt32();
		this.use_event_item_id = json["use_event_item_id"].ToInt32();
		this.drop_eventitem_id = json["drop_eventitem_id"].ToInt32();
		this.bg_id = json["bg_id"].ToInt32();
		// Because url is read earlier here, a failure on this lookup leaves the enemy and treasure
		// battle properties holding their previous values.
		this.url = json ["url"].ToString ();
		this.enemy01_id = json["enemy01_id"].ToInt32();
		this.enemy02_id = json["enemy02_id"].ToInt32();
		this.enemy03_id = json["enemy03_id"].ToInt32();
		this.enemy04_id = json["enemy04_id"].ToInt32();
		this.enemy05_id = json["enemy05_id"].ToInt32();
		this.treasure_battle_item_once = json["treasure_battle_item_once"].ToInt32();
		this.treasure_battle_item_tenth = json["treasure_battle_item_tenth"].ToInt32();
		this.treasure_battle_purchase_once = json["treasure_battle_purchase_once"].ToInt32();
		this.treasure_battle_purchase_tenth = json["treasure_battle_purchase_tenth"].ToInt32();
		this.treasure_battle_fever_item_confirm = json["treasure_battle_fever_item_confirm"].ToInt32();
		this.treasure_battle_fever_purchase_confirm = json["treasure_battle_fever_purchase_confirm"].ToInt32();
	}
}
