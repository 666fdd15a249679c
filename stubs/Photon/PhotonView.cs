// Stand-in for Photon PUN: PhotonView, the networked identity of a GameObject; its RPCs reach the [PunRPC] methods of the object's components.
using System.Linq;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
	int id;
	internal string prefab;
	public PhotonPlayer owner;

	public int viewID { get { return id; } set { id = value; if (value != 0) PhotonNetwork.Register(this); } }
	public bool isMine => owner == null ? PhotonNetwork.isMasterClient : owner.isLocal;
	public bool isOwnerActive => owner != null && PhotonNetwork.room != null && PhotonNetwork.room.players.Contains(owner);

	public void TransferOwnership(PhotonPlayer newOwner) { owner = newOwner; }

	/// <summary>
	/// Only local delivery happens here; PUN also sends the call to the other players.
	/// </summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		bool reachesLocal = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered;
		if (!reachesLocal || target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient) return;
		if (target == PhotonTargets.AllViaServer) PhotonNetwork.Enqueue(() => { if (this != null) Deliver(methodName, parameters); });
		else Deliver(methodName, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer != null && targetPlayer.isLocal) Deliver(methodName, parameters);
	}

	void Deliver(string methodName, object[] parameters)
	{
		bool found = false;
		foreach (var mb in GetComponents<UnityEngine.MonoBehaviour>().ToArray())
			if (mb != null) found |= PhotonNetwork.Invoke(mb, methodName, parameters, true);
		if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute.");
	}

	public void OnDestroy() { PhotonNetwork.Unregister(this); }
}

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public PhotonMessageInfo(PhotonPlayer player) { sender = player; }
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get
			{
				if (this == null) return null;
				var pv = GetComponent<PhotonView>();
				// Adds a view when one is missing; PUN returns null instead.
				if (pv == null) { pv = gameObject.AddComponent<PhotonView>(); pv.viewID = PhotonNetwork.AllocateSceneViewID(); }
				return pv;
			}
		}
	}
}
