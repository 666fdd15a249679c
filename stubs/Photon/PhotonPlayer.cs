// Stand-in for Photon PUN: PhotonPlayer, a client in the room with its custom properties.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	public readonly bool isLocal;
	public int ID { get; internal set; }
	public string name { get; set; }
	public Hashtable customProperties { get; internal set; } = new Hashtable();

	internal PhotonPlayer(bool isLocal, int actorID, string name) { this.isLocal = isLocal; ID = actorID; this.name = name; }

	public bool isMasterClient => PhotonNetwork.masterClient == this;

	/// <summary>
	/// Ignores expectedValues, which in PUN make the change conditional.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null) return;
		PhotonNetwork.Merge(customProperties, propertiesToSet);
		if (PhotonNetwork.room != null && PhotonNetwork.room.players.Contains(this))
			PhotonNetwork.Raise("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { this, propertiesToSet } });
	}

	public static PhotonPlayer Find(int ID) => PhotonNetwork.room?.players.Find(p => p.ID == ID);

	public override bool Equals(object p) => p is PhotonPlayer o && o.ID == ID && o.isLocal == isLocal;
	public override int GetHashCode() => ID;
}
