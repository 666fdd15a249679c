/*
 * Decides whether raid, collect, solo, guild-raid, experience-quest and rare-monster events are
 * open, and starts countdown timers on UI objects. Every method reads schedule data and the
 * current time from the GameDataManager singleton on each call. The Check methods compare the
 * current Unix time, or seconds since midnight, against schedule_value fields chosen by event type
 * and schedule_type. The Set methods attach an EventTimeController to a GameObject, give it text,
 * cover and button references, store the seconds remaining in setTime, and then call one of its
 * Init methods. When the needed data is missing they write a zero label, may show a cover, and
 * return without calling Init.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// ここから EventTimeManager //
public class EventTimeManager : MonoBehaviourCustom
{

    private static Dictionary<string, int> elo;

	/// <summary>
	/// Returns the seconds left in an event, or 0 when it is not running. A Raid must pass every
	/// gate in order: an entry exists, raid_instance is non-empty, the outer window from
	/// CheckRaidEventTime is open, status is not 1 and warning is 2. Every other type reads
	/// collectEventData instead.
	/// </summary>
	public static int GetRaidRemainingTime (int eventID, GameDataManager.EventType eventType)
	{
		switch (eventType) {
		case GameDataManager.EventType.Raid:
			if (!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID))
				return 0;
		
			// An entry whose raid_instance is empty returns 0 here, before the status, warning and
			// timestamp keys are looked up further down.
			if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID) && Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance.Count < 1) {
				return 0;
			}

			// This is the outer Unix window, schedule_value01 <= now < schedule_value02 on the
			// raid entry. It is checked before the per-instance fields.
			if (!CheckRaidEventTime (eventID, eventType)) {
				return 0;
			}

			var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
			// Only the hour is turned into seconds here, so 19:30:15 gives 68400. Minutes and
			// seconds are added back only in the subtraction below.
			var nowHour = now.Hour * 60 * 60;
			var nowMin = now.Minute * 60;
			var nowSec = now.Second;

			// A status of 1 ends the countdown at zero, whatever the timestamps say.
			if (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["status"].ToInt32 () == 1)
				return 0;

			// Only warning value 2 produces a countdown. CheckRaidHerald treats warning 1
			// separately, and any other value returns 0. start_ts and end_ts are read as seconds
			// since midnight, the same scale as nowHour.
			if (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["warning"].ToInt32 () == 2) {
				int startTime = Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["start_ts"].ToInt32 ();
				int endTime = Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["end_ts"].ToInt32 ();
				if (endTime > nowHour && startTime <= nowHour) {
					// Example: start_ts 64800, end_ts 72000, now 19:30:15. nowHour is 68400, so
					// the window test passes, and the result is 72000 − 70215 = 1785 seconds.
					return endTime - (nowHour + nowMin + nowSec);
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		// Every type other than Raid lands here and reads collectEventData.
		default:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID))
				return 0;
		
			var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();
			// Both windows must be open. CheckRaidEventTime with SmallRaid tests
			// schedule_value04..05, and CheckEventTime with SmallRaid tests schedule_value01..02
			// and rejects zero values.
			if (CheckRaidEventTime (eventID, GameDataManager.EventType.SmallRaid) && CheckEventTime (eventID, GameDataManager.EventType.SmallRaid)) {
				// Seconds until schedule_value02 as a Unix time. For example, schedule_value02
				// 1000 seconds after now returns 1000.
				return Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 - (int)nowTime;
			} else {
				return 0;
			}
		}
	}

	/// <summary>
	/// Answers whether an event is open now. The data source depends on the type: raidEventData,
	/// collectEventData, collectSoloEventData or guildRaidData. Any path that finds no match
	/// returns false.
	/// </summary>
	public static bool CheckEventTime (int eventID, GameDataManager.EventType eventType)
	{
		switch (eventType) {
		case GameDataManager.EventType.Raid:
			{
				if (!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID))
					return false;
				
				// An empty raid_instance makes the event closed before any instance key is read.
				if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID) && Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance.Count < 1) {
					return false;
				}
				if (!CheckRaidEventTime (eventID, eventType)) {
					return false;
				}

				// With isRaidDebug set, the raid counts as open once the entry, instance and outer
				// window checks pass. The status and warning tests are skipped.
				if (Singleton<Config>.Instance.isRaidDebug) {
					return true;
				}

				var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
				// As in GetRaidRemainingTime, only the hour counts, so open and close happen on
				// whole-hour boundaries.
				var nowHour = now.Hour * 60 * 60;

				if (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["status"].ToInt32 () == 1)
					return false;

				if (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["warning"].ToInt32 () == 2) {
					int startTime = Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["start_ts"].ToInt32 ();
					int endTime = Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["end_ts"].ToInt32 ();

					// The window is start_ts <= hour×3600 < end_ts. With start 64800 and end
					// 72000, 19:59 gives 68400, which is open, and 20:00 gives 72000, which is
					// closed.
					if (endTime > nowHour && startTime <= nowHour) {
						return true;
					} else {
						return false;
					}


				} else {
					return false;
				}
			}

		// SmallRaid uses collectEventData with a plain Unix window.
		case GameDataManager.EventType.SmallRaid:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID))
				return false;

			// A zero in either bound means the schedule is unset, so the event is treated as
			// closed.
			if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01 == 0 || Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 == 0)
				return false;

			// The window is half-open: open from schedule_value01 up to, but not including,
			// schedule_value02.
			if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 > Singleton<GameDataManager>.Instance.GetCurrentUnixTime () &&
						Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01 <= Singleton<GameDataManager>.Instance.GetCurrentUnixTime ()) {
				return true;
			} else {
				return false;
			}

		// Solo events branch on schedule_type. Type 1 is an absolute Unix window, type 2 a
		// weekday, and type 3 a daily window measured in whole hours.
		case GameDataManager.EventType.SoloEvent:
			if (!Singleton<GameDataManager>.Instance.eventData.collectSoloEventData.ContainsKey (eventID))
				return false;

			// A schedule_type outside 1–3 falls through to the break and ends in the final return
			// false.
			switch (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_type) {
			case 1:
				var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();
				if (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value02 > nowTime && Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value01 <= nowTime) {
					return true;
				} else {
					return false;
				}
			case 2:
				var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
				// schedule_value01 holds 1–7 for Monday to Sunday, as GetDayofWeek returns them. A
				// value of 3 opens the event for all of Wednesday.
				if (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value01 == GetDayofWeek (now.DayOfWeek.ToString ())) {
					return true;
				} else {
					return false;
				}
			case 3:
				var date = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
				// nowHH is the hour in seconds. With bounds 36000 and 43200 the event is open from
				// 10:00 through 11:59:59.
				var nowHH = date.Hour * 60 * 60;
				if (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value02 > nowHH && Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value01 <= nowHH) {
					return true;
				} else {
					return false;
				}
			}
			break;
		// Guild raids check quarter_end against Unix time and ask IsOpenGuildRaid. The
		// dimensionData entry is read without a ContainsKey check, so eventID must be present.
		case GameDataManager.EventType.GuildRaid:
			{
				var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();
				if (Singleton<GameDataManager>.Instance.guildRaidData.dimensionData [eventID].quarter_end > nowTime && Singleton<GameDataManager>.Instance.guildRaidData.IsOpenGuildRaid ()) {
					return true;
				} else {
					return false;
				}
			}
		// The remaining collect events use the same three schedule_type rules as solo events, read
		// from collectEventData.
		default:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID))
				return false;
		
			switch (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_type) {
			case 1:
				var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();
				if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 > nowTime && Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01 <= nowTime) {
					return true;
				} else {
					return false;
				}
			case 2:
				var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
				if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01 == GetDayofWeek (now.DayOfWeek.ToString ())) {
					return true;
				} else {
					return false;
				}
			case 3:
				var date = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
				var nowHH = date.Hour * 60 * 60;
				if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 > nowHH && Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01 <= nowHH) {
					return true;
				} else {
					return false;
				}
			}
			break;
		}
		// Reached after an inner schedule_type switch finds no case.
		return false;
	}

	/// <summary>
	/// Has the same shape as CheckEventTime, but the upper bound is schedule_value03 instead of
	/// schedule_value02. The exchange period therefore runs from schedule_value01 to
	/// schedule_value03.
	/// </summary>
	public static bool CheckEventExChangeTime (int eventID, GameDataManager.EventType eventType)
	{
		switch (eventType) {
		case GameDataManager.EventType.Raid:
			if (!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID))
				return false;

			if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID) && Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance.Count < 1) {
				return false;
			}
			// For a Raid, CheckRaidEventTime already requires now < schedule_value02. Outside
			// debug mode, true means schedule_value01 <= now < the smaller of schedule_value02 and
			// schedule_value03.
			if (!CheckRaidEventTime (eventID, eventType)) {
				return false;
			}
				
			// Debug mode skips only the exchange window. The entry, instance and outer window
			// checks above still apply.
			if (Singleton<Config>.Instance.isRaidDebug) {
				return true;
			}
							
			if (!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID))
				return false;
						
			if (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value03 > Singleton<GameDataManager>.Instance.GetCurrentUnixTime () &&
					Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value01 <= Singleton<GameDataManager>.Instance.GetCurrentUnixTime ()) {
				return true;
			} else {
				return false;
			}

		case GameDataManager.EventType.SmallRaid:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID))
				return false;

			// A zero start or exchange end marks the schedule as unset, so the result is closed.
			if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01 == 0 || Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value03 == 0)
				return false;

			if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value03 > Singleton<GameDataManager>.Instance.GetCurrentUnixTime () &&
						Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01 <= Singleton<GameDataManager>.Instance.GetCurrentUnixTime ()) {
				return true;
			} else {
				return false;
			}
		// Solo and default events keep the weekday rule of CheckEventTime. Types 1 and 3 use
		// schedule_value03 as the end.
		case GameDataManager.EventType.SoloEvent:
			if (!Singleton<GameDataManager>.Instance.eventData.collectSoloEventData.ContainsKey (eventID))
				return false;

			switch (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_type) {
			case 1:
				var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();
				if (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value03 > nowTime && Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value01 <= nowTime) {
					return true;
				} else {
					return false;
				}
			case 2:
				var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
				if (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value01 == GetDayofWeek (now.DayOfWeek.ToString ())) {
					return true;
				} else {
					return false;
				}
			case 3:
				var date = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
				// Hour-granular seconds since midnight, compared against
				// schedule_value01..schedule_value03 as a daily window.
				var nowHH = date.Hour * 60 * 60;
				if (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value03 > nowHH && Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value01 <= nowHH) {
					return true;
				} else {
					return false;
				}
			}
			break;
		default:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID))
				return false;

			switch (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_type) {
			case 1:
				var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();
				if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value03 > nowTime && Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01 <= nowTime) {
					return true;
				} else {
					return false;
				}
			case 2:
				var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
				if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01 == GetDayofWeek (now.DayOfWeek.ToString ())) {
					return true;
				} else {
					return false;
				}
			case 3:
				var date = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
				var nowHH = date.Hour * 60 * 60;
				if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value03 > nowHH && Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01 <= nowHH) {
					return true;
				} else {
					return false;
				}
			}
		
			break;
		}
		return false;
	}

	/// <summary>
	/// Tests the outer window that other checks call first. Raid uses schedule_value01..02 as Unix
	/// times, and GuildRaid uses season_end together with IsOpenGuildRaid. The other types use
	/// collectEventData schedule_value04..05. eventType defaults to Raid.
	/// </summary>
	public static bool CheckRaidEventTime (int eventID, GameDataManager.EventType eventType = GameDataManager.EventType.Raid)
	{
		// Read once, so every comparison in the chosen branch uses the same instant.
		var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();



		switch (eventType) {
		case GameDataManager.EventType.Raid:
			if (!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID))
				return false;

			if (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value02 > nowTime && Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value01 <= nowTime) {
				return true;
			} else {
				return false;
			}

		case GameDataManager.EventType.GuildRaid:
			if (!Singleton<GameDataManager>.Instance.guildRaidData.dimensionData.ContainsKey (eventID))
				return false;
			// GuildRaid has no start bound here; opening is left to IsOpenGuildRaid.
			if (Singleton<GameDataManager>.Instance.guildRaidData.dimensionData [eventID].season_end > nowTime && Singleton<GameDataManager>.Instance.guildRaidData.IsOpenGuildRaid ()) {
				return true;
			} else {
				return false;
			}
		default:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID))
				return false;

			// Half-open window: open when schedule_value04 <= now < schedule_value05.
			if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value05 > nowTime && Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value04 <= nowTime) {
				return true;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// Starts a single-text countdown on obj. It reuses an existing EventTimeController or adds
	/// one, fills setTime with seconds remaining, and calls Init. Missing or finished data instead
	/// writes "0秒", removes the controller, shows Cover and returns before Init.
	/// </summary>
	public static void SetTime (int eventID, GameDataManager.EventType eventType, GameObject obj, UnityEngine.UI.Text text, GameObject Cover = null, UnityEngine.UI.Button thisBtn = null)
	{
		EventTimeController eTimeCon;
		// Unity objects convert to false when absent, so this picks reuse over AddComponent.
		if (obj.GetComponent<EventTimeController> ()) {
			eTimeCon = obj.GetComponent<EventTimeController> ();
		} else {
			eTimeCon = obj.AddComponent<EventTimeController> ();
		}

		eTimeCon.timeText = text;
		// Cover and button are replaced only when given, so a reused controller keeps earlier
		// references when null is passed.
		if (Cover != null)
			eTimeCon.Cover = Cover;
		if (thisBtn != null)
			eTimeCon.button = thisBtn;
		var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
		var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();

		switch (eventType) {
		case GameDataManager.EventType.Raid:
			if (!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID)) {
				text.text = "0秒";
									
				// Destroy removes the controller fetched or added above. Unity defers it to the
				// end of the frame, and Init is never called on this path.
				if (obj.GetComponent<EventTimeController> ())
					GameObject.Destroy (obj.GetComponent<EventTimeController> ());
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID) && Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance.Count < 1) {
				text.text = "0秒";
				if (obj.GetComponent<EventTimeController> ())
					GameObject.Destroy (obj.GetComponent<EventTimeController> ());
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			// A status of 1 counts as finished here. warning and the window are not checked in
			// SetTime.
			if (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["status"].ToInt32 () == 1) {
				text.text = "0秒";
				if (obj.GetComponent<EventTimeController> ())
					GameObject.Destroy (obj.GetComponent<EventTimeController> ());
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			// Seconds from now until end_ts, both measured from midnight with full hours, minutes
			// and seconds. end_ts 72000 at 19:30:15 gives 1785.
			eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["end_ts"].ToInt32 () - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
			break;
		case GameDataManager.EventType.SmallRaid:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID)) {
				text.text = "0秒";
				if (obj.GetComponent<EventTimeController> ())
					GameObject.Destroy (obj.GetComponent<EventTimeController> ());
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}
			// Seconds until schedule_value02 as a Unix time. There is no window check here, so a
			// past end gives a negative value.
			eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 - (int)nowTime;
			break;
		case GameDataManager.EventType.SoloEvent:
			if (!Singleton<GameDataManager>.Instance.eventData.collectSoloEventData.ContainsKey (eventID)) {
				text.text = "0秒";
				if (obj.GetComponent<EventTimeController> ())
					GameObject.Destroy (obj.GetComponent<EventTimeController> ());
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			// A schedule_type outside 1–3 leaves setTime as the controller already had it before
			// Init runs.
			switch (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_type) {
				case 1:
					eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value02 - ((int)nowTime);
					break;
				case 2:
					// On any day other than the scheduled weekday, the zero path is taken.
					if (GetDayofWeek (now.DayOfWeek.ToString ()) != Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value01) {
						text.text = "0秒";
						if (obj.GetComponent<EventTimeController> ())
							GameObject.Destroy (obj.GetComponent<EventTimeController> ());
						if (Cover != null)
							Cover.SetActive (true);
						return;
					}
				
					// Counts down to midnight. 86400 − elapsed gives 7200 at 22:00:00.
					int setTime24 = 24 * 60 * 60;
					eTimeCon.setTime = setTime24 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
					break;
				case 3:
					// schedule_value02 is the daily end in seconds since midnight. 43200 at
					// 11:15:00 gives 2700.
					eTimeCon.setTime = (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value02 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second));
					break;
				}
				break;
		case GameDataManager.EventType.GuildRaid:
			// Seconds from now to the guild raid's quarter_end. dimensionData must contain
			// eventID, because there is no presence check.
			eTimeCon.setTime = Convert.ToInt32 (Singleton<GameDataManager>.Instance.guildRaidData.dimensionData [eventID].quarter_end - nowTime);
			break;
		default:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID)) {
				text.text = "0秒";
				if (obj.GetComponent<EventTimeController> ())
					GameObject.Destroy (obj.GetComponent<EventTimeController> ());
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			switch (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_type) {
			case 1:
				eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 - ((int)nowTime);
				break;
			case 2:
				if (GetDayofWeek (now.DayOfWeek.ToString ()) != Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01) {
					text.text = "0秒";
					if (obj.GetComponent<EventTimeController> ())
						GameObject.Destroy (obj.GetComponent<EventTimeController> ());
					if (Cover != null)
						Cover.SetActive (true);
					return;
				}
				
				int setTime = 24 * 60 * 60;
				eTimeCon.setTime = setTime - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
				break;
			case 3:
				eTimeCon.setTime = (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second));
				break;
			}
			break;
		}

		// Reached only on paths that set setTime. The zero paths returned earlier.
		eTimeCon.Init ();
	}

	/// <summary>
	/// A list-row variant that splits the display into a number text and a unit text. It always
	/// starts from a fresh controller and finishes with InitEventList. EndExCover can replace the
	/// cover for events whose exchange ends with the event.
	/// </summary>
	public static void SetTimeEventList (int eventID, GameDataManager.EventType eventType, GameObject obj, UnityEngine.UI.Text text, UnityEngine.UI.Text dateText, GameObject Cover = null, UnityEngine.UI.Button thisBtn = null, GameObject EndExCover = null)
	{
		// Removes any earlier controller and its UniRx update and destroy triggers. Because
		// Destroy is deferred, the AddComponent below always creates a separate new controller
		// rather than relying on the old one being gone.
		if (obj.GetComponent<EventTimeController> ())
			Destroy (obj.GetComponent<EventTimeController> ());
		if (obj.GetComponent<UniRx.Triggers.ObservableUpdateTrigger> ())
			Destroy (obj.GetComponent<UniRx.Triggers.ObservableUpdateTrigger> ());
		if (obj.GetComponent<UniRx.Triggers.ObservableDestroyTrigger> ())
			Destroy (obj.GetComponent<UniRx.Triggers.ObservableDestroyTrigger> ());

		EventTimeController eTimeCon = obj.AddComponent<EventTimeController> ();
	
		eTimeCon.timeText = text;
		eTimeCon.DateText = dateText;
		if (Cover != null)
			eTimeCon.Cover = Cover;
		if (thisBtn != null)
			eTimeCon.button = thisBtn;
		var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
		var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();

		switch (eventType) {
		case GameDataManager.EventType.Raid:
			if (!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID)) {
				// The zero value and its unit go to separate texts. In these early returns the new
				// controller stays on obj, but InitEventList is not called.
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID) && Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance.Count < 1) {
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			if (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["status"].ToInt32 () == 1) {
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["end_ts"].ToInt32 () - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
			break;
		case GameDataManager.EventType.SmallRaid:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID)) {
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}
			eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 - (int)nowTime;
			break;
		case GameDataManager.EventType.SoloEvent:
			if (!Singleton<GameDataManager>.Instance.eventData.collectSoloEventData.ContainsKey (eventID)) {
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			switch (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_type) {
				case 1:
					eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value02 - ((int)nowTime);
					// When the event end (schedule_value02) equals the exchange end
					// (schedule_value03), the controller uses EndExCover instead of Cover.
					if (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value02 == Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value03) {
						if (EndExCover != null)
							eTimeCon.Cover = EndExCover;
					}
					break;
				case 2:
					// Off-day rows remove the controller and show EndExCover, not Cover.
					if (GetDayofWeek (now.DayOfWeek.ToString ()) != Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value01) {
						text.text = "0";
						dateText.text = "秒";
						if (obj.GetComponent<EventTimeController> ())
							GameObject.Destroy (obj.GetComponent<EventTimeController> ());
						if (EndExCover != null)
							EndExCover.SetActive (true);
						return;
					}
					// On the scheduled day, EndExCover always becomes the controller's cover. It
					// does not depend on comparing schedule_value02 and schedule_value03.
					if (EndExCover != null)
						eTimeCon.Cover = EndExCover;
				
					int setTime24 = 24 * 60 * 60;
					eTimeCon.setTime = setTime24 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
					break;
				case 3:
					eTimeCon.setTime = (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value02 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second));
					break;
				}
				break;
		case GameDataManager.EventType.GuildRaid:
			eTimeCon.setTime = Convert.ToInt32 (Singleton<GameDataManager>.Instance.guildRaidData.dimensionData [eventID].quarter_end - nowTime);
			break;
		default:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID)) {
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			switch (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_type) {
			case 1:
				eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 - ((int)nowTime);
				if (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 == Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value03) {
					if (EndExCover != null)
						eTimeCon.Cover = EndExCover;
				}
				break;
			case 2:
				if (GetDayofWeek (now.DayOfWeek.ToString ()) != Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01) {
					text.text = "0";
					dateText.text = "秒";
					if (obj.GetComponent<EventTimeController> ())
						GameObject.Destroy (obj.GetComponent<EventTimeController> ());
					if (EndExCover != null)
						EndExCover.SetActive (true);
					return;
				}
				if (EndExCover != null)
						eTimeCon.Cover = EndExCover;
				
				int setTime24 = 24 * 60 * 60;
				eTimeCon.setTime = setTime24 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
				break;
			case 3:
				eTimeCon.setTime = (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value02 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second));
				break;
			}
			break;
		}
		// Starts the list-style countdown once setTime and the references are in place.
		eTimeCon.InitEventList ();
	}

	/// <summary>
	/// Counts down to the exchange end, schedule_value03, instead of the event end. It adds a
	/// controller without first removing existing controllers or triggers. ExCangeCover is stored
	/// in its own field, and for weekday schedules it also becomes the controller's Cover.
	/// </summary>
	public static void SetTimeExChangeEventList (int eventID, GameDataManager.EventType eventType, GameObject obj, UnityEngine.UI.Text text, UnityEngine.UI.Text dateText, GameObject ExCangeCover = null, GameObject Cover = null, UnityEngine.UI.Button thisBtn = null)
	{
		EventTimeController eTimeCon = obj.AddComponent<EventTimeController> ();
	
		eTimeCon.timeText = text;
		eTimeCon.DateText = dateText;
		if (Cover != null)
			eTimeCon.Cover = Cover;
		if (ExCangeCover != null)
			eTimeCon.ExCangeCover = ExCangeCover;
		if (thisBtn != null)
			eTimeCon.button = thisBtn;
		var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
		var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();

		switch (eventType) {
		case GameDataManager.EventType.Raid:
			if (!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID)) {
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}
			// Raid events here switch on the raid entry's own schedule_type and skip every
			// raid_instance check.
			switch (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_type) {
			case 1:
				// Unix seconds until the exchange end.
				eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value03 - ((int)nowTime);
				break;
			case 2:
				// Any day other than the scheduled weekday shows zero and removes the controller.
				if (GetDayofWeek (now.DayOfWeek.ToString ()) != Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value01) {
					text.text = "0";
					dateText.text = "秒";
					if (obj.GetComponent<EventTimeController> ())
						GameObject.Destroy (obj.GetComponent<EventTimeController> ());
					if (Cover != null)
						Cover.SetActive (true);
					return;
				}
				
				int setTime24 = 24 * 60 * 60;
				eTimeCon.setTime = setTime24 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
				break;
			case 3:
				// schedule_value03 is read as seconds since midnight. 50400 at 12:00:00 gives
				// 7200.
				eTimeCon.setTime = (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value03 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second));
				break;
			}
			break;
		case GameDataManager.EventType.SmallRaid:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID)) {
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}
			// SmallRaid counts down to schedule_value03 as a Unix time, with no schedule_type
			// branch.
			eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value03 - (int)nowTime;
			break;
		case GameDataManager.EventType.SoloEvent:
			if (!Singleton<GameDataManager>.Instance.eventData.collectSoloEventData.ContainsKey (eventID)) {
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			switch (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_type) {
			case 1:
				// Unix seconds to the solo exchange end. A past end gives a negative value.
				eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value03 - ((int)nowTime);
				break;
			case 2:
				// The weekday comes from GetDayofWeek, 1–7 from Monday. A mismatch clears the row
				// and returns without InitEventList.
				if (GetDayofWeek (now.DayOfWeek.ToString ()) != Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value01) {
					text.text = "0";
					dateText.text = "秒";
					if (obj.GetComponent<EventTimeController> ())
						GameObject.Destroy (obj.GetComponent<EventTimeController> ());
					if (ExCangeCover != null)
						eTimeCon.Cover = ExCangeCover;
					return;
				}
				if (ExCangeCover != null)
					eTimeCon.Cover = ExCangeCover;
			
				int setTime24 = 24 * 60 * 60;
				eTimeCon.setTime = setTime24 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
				break;
			case 3:
				// The daily exchange end in seconds since midnight, minus the elapsed seconds of
				// today.
				eTimeCon.setTime = (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].schedule_value03 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second));
				break;
			}
			break;
		default:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey (eventID)) {
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
					Cover.SetActive (true);
				return;
			}

			switch (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_type) {
			case 1:
				// Collect events use the same exchange deadline rules as solo events.
				eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value03 - ((int)nowTime);
				break;
			case 2:
				if (GetDayofWeek (now.DayOfWeek.ToString ()) != Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value01) {
					text.text = "0";
					dateText.text = "秒";
					if (obj.GetComponent<EventTimeController> ())
						GameObject.Destroy (obj.GetComponent<EventTimeController> ());
					if (ExCangeCover != null)
						eTimeCon.Cover = ExCangeCover;
					return;
				}
				if (ExCangeCover != null)
					eTimeCon.Cover = ExCangeCover;
			
				int setTime24 = 24 * 60 * 60;
				eTimeCon.setTime = setTime24 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
				break;
			case 3:
				eTimeCon.setTime = (Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value03 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second));
				break;
			}
			break;
		}
		eTimeCon.InitEventList ();
	}


	/// <summary>
	/// Counts down to the end of the outer window that CheckRaidEventTime tests: schedule_value02
	/// for Raid, schedule_value05 for SmallRaid and season_end for GuildRaid. No ContainsKey checks
	/// are made, so eventID must be present in the matching data. Other types reach Init without
	/// setting setTime.
	/// </summary>
	public static void SetRaidEventTime (int eventID, GameDataManager.EventType eventType, GameObject obj, UnityEngine.UI.Text text, GameObject Cover = null, UnityEngine.UI.Button thisBtn = null)
	{
		if (obj.GetComponent<EventTimeController> ())
			Destroy (obj.GetComponent<EventTimeController> ());
		if (obj.GetComponent<UniRx.Triggers.ObservableUpdateTrigger> ())
			Destroy (obj.GetComponent<UniRx.Triggers.ObservableUpdateTrigger> ());
		if (obj.GetComponent<UniRx.Triggers.ObservableDestroyTrigger> ())
			Destroy (obj.GetComponent<UniRx.Triggers.ObservableDestroyTrigger> ());

		EventTimeController eTimeCon = obj.AddComponent<EventTimeController> ();

		eTimeCon.timeText = text;
		if (Cover != null)
			eTimeCon.Cover = Cover;
		if (thisBtn != null)
			eTimeCon.button = thisBtn;
		var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
		var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();
		switch (eventType) {
		case GameDataManager.EventType.Raid:
			// The schedule_type switch reads raidEventData, not raid_instance.
			switch (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_type) {
				case 1:
					eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value02 - ((int)nowTime);
					break;

				case 2:
					// Type 2 always counts to midnight. There is no weekday check here.
					int setTime24 = 24 * 60 * 60;
					eTimeCon.setTime = setTime24 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
					break;
				case 3:
					// Length of the span minus the elapsed seconds of today. schedule_value01
					// 36000 and schedule_value02 50400 at 01:00 give 14400 − 3600 = 10800.
					eTimeCon.setTime = (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value02 - Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value01) - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
					break;
				}
				break;
		case GameDataManager.EventType.SmallRaid:
			// schedule_value05 is the upper bound of the collect-event window in
			// CheckRaidEventTime.
			eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value05 - ((int)nowTime);
			break;
		case GameDataManager.EventType.GuildRaid:
			// Counts to the season end, while SetTime counts to quarter_end.
			eTimeCon.setTime = Convert.ToInt32 (Singleton<GameDataManager>.Instance.guildRaidData.dimensionData [eventID].season_end - nowTime);
			break;	
		}

		eTimeCon.Init ();
	}

	/// <summary>
	/// Same deadlines as SetRaidEventTime, with a separate unit text and InitEventList for list
	/// rows.
	/// </summary>
	public static void SetRaidEventTimeEventList (int eventID, GameDataManager.EventType eventType, GameObject obj, UnityEngine.UI.Text text, UnityEngine.UI.Text dateText, GameObject Cover = null, UnityEngine.UI.Button thisBtn = null)
	{
		if (obj.GetComponent<EventTimeController> ())
			Destroy (obj.GetComponent<EventTimeController> ());
		if (obj.GetComponent<UniRx.Triggers.ObservableUpdateTrigger> ())
			Destroy (obj.GetComponent<UniRx.Triggers.ObservableUpdateTrigger> ());
		if (obj.GetComponent<UniRx.Triggers.ObservableDestroyTrigger> ())
			Destroy (obj.GetComponent<UniRx.Triggers.ObservableDestroyTrigger> ());

		EventTimeController eTimeCon = obj.AddComponent<EventTimeController> ();

		eTimeCon.timeText = text;
		eTimeCon.DateText = dateText;
		if (Cover != null)
			eTimeCon.Cover = Cover;
		if (thisBtn != null)
			eTimeCon.button = thisBtn;
		var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
		var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();
		switch (eventType) {
		case GameDataManager.EventType.Raid:
			switch (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_type) {
				case 1:
					eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value02 - ((int)nowTime);
					break;

				case 2:
					int setTime24 = 24 * 60 * 60;
					eTimeCon.setTime = setTime24 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
					break;
				case 3:
					// Example: span 14400 with 09:00 elapsed (32400) gives −18000. Nothing clamps
					// a negative result.
					eTimeCon.setTime = (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value02 - Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value01) - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
					break;
				}
				break;
		case GameDataManager.EventType.GuildRaid:
			eTimeCon.setTime = Convert.ToInt32 (Singleton<GameDataManager>.Instance.guildRaidData.dimensionData [eventID].season_end - nowTime);
			break;	
		case GameDataManager.EventType.SmallRaid:
			eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value05 - ((int)nowTime);
			break;
		}

		eTimeCon.InitEventList ();
	}

	/// <summary>
	/// List-row countdown to the raid exchange end, schedule_value03. Only Raid and SmallRaid set
	/// setTime, and any other type reaches InitEventList with setTime left unset.
	/// </summary>
	public static void SetRaidExChangeTimeEventList (int eventID, GameDataManager.EventType eventType, GameObject obj, UnityEngine.UI.Text text, UnityEngine.UI.Text dateText, GameObject Cover = null, UnityEngine.UI.Button thisBtn = null)
	{
		if (obj.GetComponent<EventTimeController> ())
			Destroy (obj.GetComponent<EventTimeController> ());
		if (obj.GetComponent<UniRx.Triggers.ObservableUpdateTrigger> ())
			Destroy (obj.GetComponent<UniRx.Triggers.ObservableUpdateTrigger> ());
		if (obj.GetComponent<UniRx.Triggers.ObservableDestroyTrigger> ())
			Destroy (obj.GetComponent<UniRx.Triggers.ObservableDestroyTrigger> ());

		EventTimeController eTimeCon = obj.AddComponent<EventTimeController> ();

		eTimeCon.timeText = text;
		eTimeCon.DateText = dateText;
		if (Cover != null)
			eTimeCon.Cover = Cover;
		if (thisBtn != null)
			eTimeCon.button = thisBtn;
		var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
		var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();
		switch (eventType) {
		case GameDataManager.EventType.Raid:
			switch (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_type) {
				case 1:
					eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value03 - ((int)nowTime);
					break;
				case 2:
					int setTime24 = 24 * 60 * 60;
					eTimeCon.setTime = setTime24 - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
					break;
				case 3:
					// For type 3 the span runs from schedule_value02 to schedule_value03, and
					// today's elapsed seconds are subtracted from it.
					eTimeCon.setTime = (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value03 - Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].schedule_value02) - (now.Hour * 60 * 60 + now.Minute * 60 + now.Second);
					break;
				}
				break;
		case GameDataManager.EventType.SmallRaid:
			// SmallRaid exchange ends at schedule_value03 as a Unix time, the same bound that
			// CheckEventExChangeTime uses.
			eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData [eventID].schedule_value03 - ((int)nowTime);
			break;
		}

		eTimeCon.InitEventList ();
	}


	/// <summary>
	/// True only when the raid has an instance whose warning equals 1. Value 2 is the running state
	/// used by the time checks.
	/// </summary>
	public static bool CheckRaidHerald (int eventID)
	{
		if (!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID))
			return false;

		// An empty raid_instance returns false before the warning key is read.
		if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey (eventID) && Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance.Count < 1) {
			return false;
		}

		if (Singleton<GameDataManager>.Instance.eventData.raidEventData [eventID].raid_instance ["warning"].ToInt32 () == 1) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Any entry in indicateData counts as a herald. The entry's contents are not inspected.
	/// </summary>
	public static bool CheckHerald(int eventID)
	{
		if (!Singleton<GameDataManager>.Instance.eventData.indicateData.ContainsKey (eventID))
			return false;
		
		return true;
	}

	/// <summary>
	/// None when there is no indicateData entry, and Raid when raid_flag is 1. Every other
	/// raid_flag value maps to SmallRaid.
	/// </summary>
	public static GameDataManager.EventType GetHaraldEventType(int eventID)
	{
		if (!Singleton<GameDataManager>.Instance.eventData.indicateData.ContainsKey (eventID))
			return GameDataManager.EventType.None;
		
		if(Singleton<GameDataManager>.Instance.eventData.indicateData[eventID].raid_flag == 1)
		{
			return GameDataManager.EventType.Raid;
		}

		return GameDataManager.EventType.SmallRaid;
	}

	/// <summary>
	/// Returns the URL string stored on the indicateData entry, or null when there is no entry.
	/// </summary>
	public static string GetTwitterURL(int eventID)
	{
		if (!Singleton<GameDataManager>.Instance.eventData.indicateData.ContainsKey (eventID))
			return null;

		return Singleton<GameDataManager>.Instance.eventData.indicateData [eventID].twitterURL;
	}

	/// <summary>
	/// Returns -1 when there is no indicateData entry.
	/// </summary>
	public static int GetTimeIndex(int eventID)
	{
		if (!Singleton<GameDataManager>.Instance.eventData.indicateData.ContainsKey (eventID))
			return -1;
		
		return Singleton<GameDataManager>.Instance.eventData.indicateData [eventID].time_index;
	}

	/// <summary>
	/// True when an indicateData entry exists and the current second of the day is before
	/// time_start. With time_start 43200, 09:00 (32400) returns true and 12:00 returns false.
	/// </summary>
	public static bool IsTwitterOnTime (int eventID)
	{
		if (Singleton<GameDataManager>.Instance.eventData.indicateData.ContainsKey (eventID)) {
			var startTime = Singleton<GameDataManager>.Instance.eventData.indicateData [eventID].time_start;
			var endTime = Singleton<GameDataManager>.Instance.eventData.indicateData [eventID].time_end;
			var date = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
			// Full-resolution seconds since midnight, unlike the hour-only checks above.
			var nowTime = date.Hour * 3600 + date.Minute * 60 + date.Second;

			//毎日の時間
			if (nowTime < startTime) {
				return true;
			}
		}
		return false;
	}





	/// <summary>
	/// Maps the English name that DayOfWeek.ToString returns to 1–7, starting with Monday. Any
	/// other string gives -1, which matches no weekday check.
	/// </summary>
	private static int GetDayofWeek (string dayOfWeek)
	{
		switch (dayOfWeek) {
		case "Monday":
			return 1;
		case "Tuesday":
			return 2;
		case "Wednesday":
			return 3;
		case "Thursday":
			return 4;
		case "Friday":
			return 5;
		case "Saturday":
			return 6;
		case "Sunday":
			return 7;
		}
		return -1;
	}

	/// <summary>
	/// When experienceData exists, release_type 0 means always open. Otherwise the event is open
	/// inside the inclusive window start_time..end_time. Without experienceData, it falls back to
	/// experienceReleaseTime, where 0 means open now and a later time opens once reached.
	/// </summary>
	public static bool CheckExperienceQuestTime ()
	{
		if (Singleton<GameDataManager>.Instance.eventData.experienceData != null) {
			if (Singleton<GameDataManager>.Instance.eventData.experienceData.release_type == 0)
				return true;
			
			if (Singleton<GameDataManager>.Instance.GetCurrentUnixTime () >= Singleton<GameDataManager>.Instance.eventData.experienceData.start_time
					&& Singleton<GameDataManager>.Instance.GetCurrentUnixTime () <= Singleton<GameDataManager>.Instance.eventData.experienceData.end_time) {
				return true;
			} else {
				return false;
			}
		} else {
			// experienceReleaseTime 0 means no release gate.
			if (Singleton<GameDataManager>.Instance.experienceReleaseTime == 0)
				return true;

			if (Singleton<GameDataManager>.Instance.GetCurrentUnixTime () >= Singleton<GameDataManager>.Instance.experienceReleaseTime) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same as CheckExperienceQuestTime while experienceData exists, but returns false when it is
	/// null. There is no release-time fallback.
	/// </summary>
	public static bool CheckExperienceQuestTicketTime ()
	{
		if (Singleton<GameDataManager>.Instance.eventData.experienceData != null) {
			if (Singleton<GameDataManager>.Instance.eventData.experienceData.release_type == 0)
				return true;

			if (Singleton<GameDataManager>.Instance.GetCurrentUnixTime () >= Singleton<GameDataManager>.Instance.eventData.experienceData.start_time
					&& Singleton<GameDataManager>.Instance.GetCurrentUnixTime () <= Singleton<GameDataManager>.Instance.eventData.experienceData.end_time) {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}

	/// <summary>
	/// True only when experienceData exists and its release_type is 0. The time is not checked.
	/// </summary>
	public static bool CheckExperienceQuestTicketNumOnly ()
	{
		if (Singleton<GameDataManager>.Instance.eventData.experienceData != null) {
			if (Singleton<GameDataManager>.Instance.eventData.experienceData.release_type == 0)
				return true;

			return false;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Applies only the release-time rule: 0 or a reached experienceReleaseTime opens it.
	/// </summary>
	public static bool CheckExperienceQuestDefaultTime ()
	{
		if (Singleton<GameDataManager>.Instance.experienceReleaseTime == 0)
			return true;

		if (Singleton<GameDataManager>.Instance.GetCurrentUnixTime () >= Singleton<GameDataManager>.Instance.experienceReleaseTime) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// True only for release_type 1 when now is before start_time or after end_time. Both bounds
	/// are inclusive, so the exact start and end seconds return false. A null experienceData or any
	/// other release_type returns false.
	/// </summary>
	public static bool EndTicketOpen ()
	{
		if (Singleton<GameDataManager>.Instance.eventData.experienceData != null) {
			if (Singleton<GameDataManager>.Instance.eventData.experienceData.release_type == 1) {
				if (Singleton<GameDataManager>.Instance.GetCurrentUnixTime () >= Singleton<GameDataManager>.Instance.eventData.experienceData.start_time
					&& Singleton<GameDataManager>.Instance.GetCurrentUnixTime () <= Singleton<GameDataManager>.Instance.eventData.experienceData.end_time) {
					return false;
				} else {
					return true;
				}
			}

		}
		return false;
	}

	/// <summary>
	/// Chooses which deadline SetExperienceQuestTime counts down to.
	/// </summary>
	public enum ExperienceSetTimeType
	{
		ReleaseTime,
		StartTime,
	}

	/// <summary>
	/// Starts an experience-quest countdown using InitExpEvent. The existing controller and UniRx
	/// triggers are removed with DestroyImmediate, so the lookup below finds nothing and a new
	/// controller is always added.
	/// </summary>
	public static void SetExperienceQuestTime (ExperienceSetTimeType type, GameObject obj, UnityEngine.UI.Text text, GameObject Cover = null, UnityEngine.UI.Button thisBtn = null)
	{
		if (obj.GetComponent<EventTimeController> ())
			GameObject.DestroyImmediate (obj.GetComponent<EventTimeController> ());

		if (obj.GetComponent<UniRx.Triggers.ObservableUpdateTrigger> ())
			DestroyImmediate (obj.GetComponent<UniRx.Triggers.ObservableUpdateTrigger> ());

		if (obj.GetComponent<UniRx.Triggers.ObservableDestroyTrigger> ())
			DestroyImmediate (obj.GetComponent<UniRx.Triggers.ObservableDestroyTrigger> ());

		EventTimeController eTimeCon;
		// Since DestroyImmediate has already run, this always takes the AddComponent branch.
		if (obj.GetComponent<EventTimeController> ()) {
			eTimeCon = obj.GetComponent<EventTimeController> ();
		} else {
			eTimeCon = obj.AddComponent<EventTimeController> ();
		}

		eTimeCon.timeText = text;
		if (Cover != null)
			eTimeCon.Cover = Cover;
		if (thisBtn != null)
			eTimeCon.button = thisBtn;
		var now = Singleton<GameDataManager>.Instance.GetCurrentDateTime ();
		var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();

		switch (type) {
		case ExperienceSetTimeType.ReleaseTime:
			// Unix seconds until experienceReleaseTime.
			eTimeCon.setTime = Singleton<GameDataManager>.Instance.experienceReleaseTime - (int)nowTime;
			break;
		case ExperienceSetTimeType.StartTime:
			// StartTime counts down to experienceData.end_time. experienceData must be non-null
			// for this case.
			eTimeCon.setTime = Singleton<GameDataManager>.Instance.eventData.experienceData.end_time - (int)nowTime;
			break;

		}
		// Called on every path; this method has no early zero return.
		eTimeCon.InitExpEvent ();
	}

	/// <summary>
	/// A null rareMonsterEventData means no event. Otherwise the event is open from value01 to
	/// value02, with both ends inclusive.
	/// </summary>
	public static bool CheckRareMonsterEventTime ()
	{
		if (Singleton<GameDataManager>.Instance.eventData.rareMonsterEventData == null) {
			return false;
		}

		var nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime ();
		if (Singleton<GameDataManager>.Instance.eventData.rareMonsterEventData.value01 <= nowTime && Singleton<GameDataManager>.Instance.eventData.rareMonsterEventData.value02 >= nowTime) {
			return true;
		}
		return false;

	}

	/// <summary>
	/// Only multibonus_flag 1 counts as set.
	/// </summary>
	public static bool CheckRareMonsterBonusFlag ()
	{
		if (Singleton<GameDataManager>.Instance.eventData.rareMonsterEventData == null) {
			return false;
		}
		if (Singleton<GameDataManager>.Instance.eventData.rareMonsterEventData.multibonus_flag == 1) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns 0 when rareMonsterEventData is null, otherwise raremonster_rate as stored.
	/// </summary>
	public static int GetRareMonsterBonusRate ()
	{
		if (Singleton<GameDataManager>.Instance.eventData.rareMonsterEventData == null) {
			return 0;
		}
		return Singleton<GameDataManager>.Instance.eventData.rareMonsterEventData.raremonster_rate;
	}

	/// <summary>
	/// Returns 0 when rareMonsterEventData is null, otherwise fever_rate as stored.
	/// </summary>
	public static int GetFeverRate ()
	{
		if (Singleton<GameDataManager>.Instance.eventData.rareMonsterEventData == null) {
			return 0;
		}
		return Singleton<GameDataManager>.Instance.eventData.rareMonsterEventData.fever_rate;
	}

}
// ここまで EventTimeManager //
