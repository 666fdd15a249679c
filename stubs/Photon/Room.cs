// Stand-in for Photon PUN: RoomInfo as listed in the lobby, Room as joined, and RoomOptions/TypedLobby for creating one.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomInfo
{
	public string name { get; internal set; }
	public Hashtable customProperties { get; internal set; } = new Hashtable();
	public int playerCount => players.Count;
	public bool open { get; set; } = true;
	public bool visible { get; set; } = true;
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int masterClientId;
	public int maxPlayers { get; set; }
}

public class Room : RoomInfo
{
	internal Room(string roomName, RoomOptions options)
	{
		name = roomName;
		options = options ?? new RoomOptions();
		maxPlayers = options.maxPlayers;
		open = options.isOpen;
		visible = options.isVisible;
		if (options.customRoomProperties != null) PhotonNetwork.Merge(customProperties, options.customRoomProperties);
	}

	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null) return;
		if (expectedValues != null)
			foreach (var kv in expectedValues)
				if (!Equals(customProperties[kv.Key], kv.Value)) return;
		PhotonNetwork.Merge(customProperties, propertiesToSet);
		PhotonNetwork.Raise("OnPhotonCustomRoomPropertiesChanged", new object[] { propertiesToSet });
	}
}

public class RoomOptions
{
	public byte maxPlayers;
	public bool isVisible = true;
	public bool isOpen = true;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}
