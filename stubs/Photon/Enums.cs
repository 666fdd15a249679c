// Stand-in for Photon PUN: its enums (targets, states, causes) and the PunRPC attribute.
using System;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer }
public enum ConnectionState { Disconnected, Connecting, Connected }
public enum PeerState { PeerCreated, ConnectingToMasterserver, JoinedLobby, Joined }
public enum DisconnectCause { TimeoutDisconnect }
public enum ConnectionProtocol { Udp, Tcp }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }
