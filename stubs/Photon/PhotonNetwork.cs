// Stand-in for Photon PUN: PhotonNetwork as one local client; rooms live on this machine and callbacks reach every live MonoBehaviour on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public static class PhotonNetwork
{
	static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	static readonly List<Action> queue = new List<Action>();
	static readonly List<PhotonView> views = new List<PhotonView>();
	static int lastViewId, lastSceneViewId;
	static bool hooked;
	static PeerState state = PeerState.PeerCreated;

	public static readonly PhotonPlayer player = new PhotonPlayer(true, -1, "");
	public static Room room { get; private set; }
	public static bool offlineMode { get; set; }
	public static bool isMessageQueueRunning { get; set; } = true;
	public static bool automaticallySyncScene { get; set; }
	public static bool autoCleanUpPlayerObjects { get; set; } = true;
	/// <summary>
	/// These rates are only stored because nothing is sent; PUN sends this many updates per second.
	/// </summary>
	public static int sendRate { get; set; } = 20;
	public static int sendRateOnSerialize { get; set; } = 10;
	public static Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();

	public static string playerName { get { return player.name; } set { player.name = value; } }
	public static PeerState connectionStateDetailed => state;
	public static ConnectionState connectionState => state == PeerState.PeerCreated ? ConnectionState.Disconnected : state == PeerState.ConnectingToMasterserver ? ConnectionState.Connecting : ConnectionState.Connected;
	public static bool connected => offlineMode || connectionState == ConnectionState.Connected;
	public static bool connectedAndReady => connected;
	public static bool insideLobby => state == PeerState.JoinedLobby;
	public static bool inRoom => room != null;
	public static PhotonPlayer masterClient => room == null ? null : room.players.Find(p => p.ID == room.masterClientId);
	public static bool isMasterClient => offlineMode || masterClient == player;
	public static PhotonPlayer[] playerList => room == null ? new[] { player } : room.players.ToArray();
	public static PhotonPlayer[] otherPlayers => room == null ? new PhotonPlayer[0] : room.players.Where(p => p != player).ToArray();

	/// <summary>
	/// gameVersion is ignored here; PUN only matches players who connect with the same game
	/// version.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != PeerState.PeerCreated) return false;
		if (offlineMode) return true;
		state = PeerState.ConnectingToMasterserver;
		Raise("OnConnectedToPhoton", null, JoinLobby);
		return true;
	}

	static void JoinLobby()
	{
		state = PeerState.JoinedLobby;
		Raise("OnJoinedLobby", null);
		Raise("OnReceivedRoomListUpdate", null);
	}

	public static void Disconnect()
	{
		if (room != null) Leave();
		if (state == PeerState.PeerCreated && !offlineMode) return;
		offlineMode = false;
		state = PeerState.PeerCreated;
		queue.Clear();
		Raise("OnDisconnectedFromPhoton", null);
	}

	/// <summary>
	/// Does nothing here; in PUN it sets the protocol used for the next connection.
	/// </summary>
	public static void SwitchToProtocol(ConnectionProtocol cp) { }

	public static RoomInfo[] GetRoomList() => rooms.Values.Where(r => r.visible && r != room).ToArray<RoomInfo>();

	public static bool CreateRoom(string roomName) => CreateRoom(roomName, null, null);
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (room != null || !offlineMode && state != PeerState.JoinedLobby) return false;
		if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
		if (rooms.ContainsKey(roomName)) { Raise("OnPhotonCreateRoomFailed", new object[] { new object[] { (short)32766, "A game with the specified id already exist." } }); return true; }
		var r = new Room(roomName, roomOptions);
		if (!offlineMode) rooms[roomName] = r;
		Enter(r);
		r.masterClientId = player.ID;
		Raise("OnCreatedRoom", null);
		Raise("OnJoinedRoom", null);
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (room != null || !offlineMode && state != PeerState.JoinedLobby) return false;
		Room r;
		if (!rooms.TryGetValue(roomName ?? "", out r)) Raise("OnPhotonJoinRoomFailed", new object[] { new object[] { (short)32758, "Game does not exist" } });
		else if (!r.open) Raise("OnPhotonJoinRoomFailed", new object[] { new object[] { (short)32764, "Game closed" } });
		else if (r.maxPlayers > 0 && r.playerCount >= r.maxPlayers) Raise("OnPhotonJoinRoomFailed", new object[] { new object[] { (short)32765, "Game full" } });
		else { Enter(r); Raise("OnJoinedRoom", null); }
		return true;
	}

	public static bool LeaveRoom()
	{
		if (room == null) return false;
		Leave();
		Raise("OnLeftRoom", null);
		if (!offlineMode) { state = PeerState.ConnectingToMasterserver; Enqueue(JoinLobby); }
		return true;
	}

	static void Enter(Room r)
	{
		player.ID = offlineMode || r.players.Count == 0 ? 1 : r.players.Max(p => p.ID) + 1;
		r.players.Add(player);
		room = r;
		state = PeerState.Joined;
	}

	static void Leave()
	{
		if (autoCleanUpPlayerObjects) DestroyPlayerObjects(player);
		room.players.Remove(player);
		if (room.playerCount == 0) rooms.Remove(room.name);
		else if (room.masterClientId == player.ID) room.masterClientId = room.players[0].ID;
		room = null;
		player.ID = -1;
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties) { player.SetCustomProperties(customProperties); }

	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		if (room == null || !isMasterClient || !room.players.Contains(masterClientPlayer)) return false;
		room.masterClientId = masterClientPlayer.ID;
		Raise("OnMasterClientSwitched", new object[] { masterClientPlayer });
		return true;
	}

	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (room == null || !isMasterClient || kickPlayer == null || kickPlayer.isLocal) return false;
		DestroyPlayerObjects(kickPlayer);
		room.players.Remove(kickPlayer);
		Raise("OnPhotonPlayerDisconnected", new object[] { kickPlayer });
		return true;
	}

	internal static int AllocateSceneViewID() => ++lastSceneViewId;
	public static int AllocateViewID() => (room == null ? 0 : player.ID) * 1000 + ++lastViewId % 1000;

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) => Instantiate(prefabName, position, rotation, group, null);
	/// <summary>
	/// group and data are dropped here; PUN hands data on to the spawned view as its
	/// instantiationData.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) => Spawn(prefabName, position, rotation, player);
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) => isMasterClient ? Spawn(prefabName, position, rotation, null) : null;

	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer owner)
	{
		if (!connected) return null;
		GameObject prefab;
		if (!PrefabCache.TryGetValue(prefabName, out prefab) || prefab == null) PrefabCache[prefabName] = prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + "."); return null; }
		var go = UnityEngine.Object.Instantiate(prefab, position, rotation);
		var pv = go.GetComponent<PhotonView>() ?? go.AddComponent<PhotonView>();
		pv.viewID = AllocateViewID();
		pv.owner = owner;
		pv.prefab = prefabName;
		return go;
	}

	internal static void Register(PhotonView v) { if (!views.Contains(v)) views.Add(v); }
	internal static void Unregister(PhotonView v) { views.Remove(v); }

	public static void Destroy(GameObject targetGo) { if (targetGo != null) UnityEngine.Object.Destroy(targetGo); }
	public static void Destroy(PhotonView targetView) { if (targetView != null) UnityEngine.Object.Destroy(targetView.gameObject); }
	public static void DestroyAll() { foreach (var v in views.ToArray()) if (v != null && v.prefab != null) Destroy(v.gameObject); }
	public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
	{
		foreach (var v in views.ToArray()) if (v != null && v.prefab != null && v.owner == targetPlayer) Destroy(v.gameObject);
	}

	internal static void Merge(Hashtable target, Hashtable changes)
	{
		foreach (var kv in changes)
			if (kv.Value == null) target.Remove(kv.Key); else target[kv.Key] = kv.Value;
	}

	internal static void Raise(string method, object[] args, Action then = null)
	{
		Enqueue(() => { Send(method, args); then?.Invoke(); });
	}

	internal static void Enqueue(Action a)
	{
		queue.Add(a);
		if (hooked) return;
		hooked = true;
		Host.Updated += Dispatch;
	}

	static void Dispatch()
	{
		while (isMessageQueueRunning && queue.Count > 0)
		{
			var a = queue[0];
			queue.RemoveAt(0);
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	static void Send(string method, object[] args)
	{
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
			if (mb != null) Invoke(mb, method, args, false);
	}

	internal static bool Invoke(MonoBehaviour mb, string method, object[] args, bool rpc)
	{
		int n = args == null ? 0 : args.Length;
		for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != method || rpc && !m.IsDefined(typeof(PunRPC), true)) continue;
				var ps = m.GetParameters();
				object[] call;
				if (ps.Length == n) call = args;
				else if (rpc && ps.Length == n + 1 && ps[n].ParameterType == typeof(PhotonMessageInfo)) call = (args ?? new object[0]).Concat(new object[] { new PhotonMessageInfo(player) }).ToArray();
				else if (!rpc && ps.Length == 0) call = null;
				else continue;
				object r;
				try { r = m.Invoke(mb, call); }
				catch (ArgumentException) { continue; }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return true; }
				if (r is IEnumerator e2) mb.StartCoroutine(e2);
				return true;
			}
		return false;
	}
}
