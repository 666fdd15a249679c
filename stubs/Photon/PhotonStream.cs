// Stand-in for Photon PUN: PhotonStream, the queue of values that OnPhotonSerializeView writes and reads.
using System.Collections.Generic;

public class PhotonStream
{
	readonly Queue<object> data = new Queue<object>();
	public bool isWriting { get; }
	internal PhotonStream(bool write) { isWriting = write; }
	public void SendNext(object obj) { if (isWriting) data.Enqueue(obj); }
	public object ReceiveNext() => data.Count > 0 ? data.Dequeue() : null;
}

public static class PhotonHandler
{
	public static void StopFallbackSendAckThread() { }
}
