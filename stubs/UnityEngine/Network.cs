// Stand-in for Unity's networking (Network, NetworkView, NetworkPlayer, RPCMode...): in-process, no sockets; this process is the one peer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs networking inside one process with no sockets, and this process is the only peer.
	/// Messages Unity would carry over the network go straight to local scripts through
	/// Engine.SendToAll. Other devices appear only when the host calls AddPeer, Receive,
	/// InstantiateFrom or MasterServer.AddHost.
	/// </summary>
	public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }
	public enum NetworkConnectionError { NoError = 0, RSAPublicKeyMismatch = 21, CreateSocketOrThreadFailure = -1, ConnectionFailed = 15, AlreadyConnectedToServer = 16, TooManyConnectedPlayers = 18, InvalidPassword = 23 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }

	public struct NetworkPlayer
	{
		readonly int id;
		readonly string ip;

		public NetworkPlayer(int id)
		{
			this.id = id;
		}

		public NetworkPlayer(int id, string ip) : this(id)
		{
			this.ip = ip;
		}

		/// <summary>Each device its own loopback address: the server (0) 127.0.0.1, player 1 127.0.0.2...; unless it shares another's network (and so its address).</summary>
		public string ipAddress { get { return ip ?? "127.0.0." + (id + 1); } }
		public int port { get { return Network.port; } }

		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.id == b.id; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return id.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;
		public override string ToString() { return "AllocatedID: " + id; }
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public double timestamp;
		public NetworkView networkView;
	}

	public class NetworkView : Behaviour
	{
		static int nextView = 1;
		public int group;
		public NetworkViewID viewID = new NetworkViewID { id = nextView++ };
		/// <summary>
		/// This is always true here; in Unity it is true only on the peer that owns the view.
		/// </summary>
		public bool isMine { get { return true; } }

		/// <summary>Calls the [RPC] method on this object's components when the mode includes this peer.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			// Others and OthersBuffered never run here, and Server runs only when this process is
			// the server; Unity sends those modes to the other peers. Buffered calls are not kept
			// for players who join later.
			bool here = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
			if (here)
				Receive(Network.player, name, args);
		}

		/// <summary>Runs an RPC that reached this peer, from itself or another device; a coroutine RPC is started.</summary>
		internal void Receive(NetworkPlayer sender, string name, object[] args)
		{
			bool received = false;
			foreach (Component c in gameObject.components.ToArray())
				for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				{
					MethodInfo m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), x => x.Name == name && x.IsDefined(typeof(RPC), false));
					if (m == null)
						continue;
					received = true;
					object[] call = args;
					if (m.GetParameters().Length == args.Length + 1)
					{
						call = new object[args.Length + 1];
						args.CopyTo(call, 0);
						call[args.Length] = new NetworkMessageInfo { sender = sender, timestamp = Network.time, networkView = this };
					}
					try
					{
						IEnumerator routine = m.Invoke(c, call) as IEnumerator;
						if (routine != null)
							((MonoBehaviour)c).StartCoroutine(routine);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException);
					}
					break;
				}
			if (!received)
				Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
		}
	}

	public static class Network
	{
		internal static int port;
		static List<NetworkPlayer> peers = new List<NetworkPlayer>();
		static int nextPeer;
		static bool closing;
		static readonly List<KeyValuePair<float, KeyValuePair<string, object>>> events = new List<KeyValuePair<float, KeyValuePair<string, object>>>();

		public static bool isServer { get; private set; }
		public static bool isClient { get; private set; }
		public static NetworkPlayer player { get; private set; }
		public static int maxConnections;
		public static float sendRate = 15;
		public static bool isMessageQueueRunning = true;
		public static string natFacilitatorIP = string.Empty;
		public static int natFacilitatorPort;
		public static double time { get { return Time.time; } }
		public static NetworkPlayer[] connections { get { return peers.ToArray(); } }

		/// <summary>
		/// This does nothing here; Unity sets up encryption for the connection.
		/// </summary>
		public static void InitializeSecurity()
		{
		}

		/// <summary>
		/// This is always true here; Unity checks whether the machine has a public IP address.
		/// </summary>
		public static bool HavePublicAddress()
		{
			return true;
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (isServer || isClient)
				return NetworkConnectionError.AlreadyConnectedToServer;
			isServer = true;
			port = listenPort;
			maxConnections = connections;
			player = new NetworkPlayer(0);
			nextPeer = 1;
			Engine.SendToAll("OnServerInitialized", null);
			return NetworkConnectionError.NoError;
		}

		/// <summary>Joins a host registered with MasterServer in this process: this process becomes its client.</summary>
		public static NetworkConnectionError Connect(HostData host)
		{
			if (isServer || isClient)
				return NetworkConnectionError.AlreadyConnectedToServer;
			if (!MasterServer.Holds(host))
			{
				Later("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
				return NetworkConnectionError.NoError;
			}
			if (host.connectedPlayers >= host.playerLimit)
			{
				Later("OnFailedToConnect", NetworkConnectionError.TooManyConnectedPlayers);
				return NetworkConnectionError.NoError;
			}
			isClient = true;
			port = host.port;
			player = new NetworkPlayer(host.connectedPlayers);
			peers = new List<NetworkPlayer> { new NetworkPlayer(0) };
			host.connectedPlayers++;
			Later("OnConnectedToServer", null);
			return NetworkConnectionError.NoError;
		}

		/// <summary>Scripts hear OnDisconnectedFromServer while isServer / isClient still tell what this peer was.</summary>
		public static void Disconnect()
		{
			if ((!isServer && !isClient) || closing)
				return;
			closing = true;
			peers.Clear();
			try
			{
				Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			}
			finally
			{
				isServer = false;
				isClient = false;
				closing = false;
			}
		}

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			if (peers.Remove(target))
				Engine.SendToAll("OnPlayerDisconnected", target);
		}

		/// <summary>
		/// The group is ignored and only a local copy is made; Unity also creates the object on the
		/// other peers and buffers the call.
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			return InstantiateFrom(player, prefab, position, rotation);
		}

		/// <summary>Host: another device's Network.Instantiate arrives here (the sender owns the copy).</summary>
		public static Object InstantiateFrom(NetworkPlayer sender, Object prefab, Vector3 position, Quaternion rotation)
		{
			Object clone = Object.Instantiate(prefab, position, rotation);
			GameObject go = clone as GameObject ?? ((Component)clone).gameObject;
			NetworkView view = go.GetComponent<NetworkView>();
			go.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo { sender = sender, timestamp = time, networkView = view }, SendMessageOptions.DontRequireReceiver);
			return clone;
		}

		public static void Destroy(NetworkViewID viewID)
		{
			foreach (NetworkView v in Object.FindObjectsOfType<NetworkView>())
				if (v.viewID.id == viewID.id)
					Object.Destroy(v.gameObject);
		}

		public static void Destroy(GameObject go)
		{
			Object.Destroy(go);
		}

		/// <summary>
		/// This and the next three methods do nothing here; Unity drops buffered RPCs, destroys a
		/// player's network-instantiated objects and sets the view ID prefix.
		/// </summary>
		public static void RemoveRPCs(NetworkPlayer target)
		{
		}

		public static void RemoveRPCs(NetworkViewID viewID)
		{
		}

		public static void DestroyPlayerObjects(NetworkPlayer target)
		{
		}

		public static void SetLevelPrefix(int prefix)
		{
		}

		/// <summary>Host: another device connects to this server and gets a number never given before (and its own address, or the one given, of a device on its network); past maxConnections it is refused with what that device hears.</summary>
		public static NetworkConnectionError AddPeer(out NetworkPlayer peer, string ipAddress = null)
		{
			peer = new NetworkPlayer(-1);
			if (peers.Count >= maxConnections)
				return NetworkConnectionError.TooManyConnectedPlayers;
			peer = new NetworkPlayer(nextPeer++, ipAddress);
			peers.Add(peer);
			Engine.SendToAll("OnPlayerConnected", peer);
			return NetworkConnectionError.NoError;
		}

		/// <summary>Host: an RPC another device sent through this view arrives here.</summary>
		public static void Receive(NetworkPlayer sender, NetworkView view, string name, params object[] args)
		{
			view.Receive(sender, name, args);
		}

		/// <summary>The reply to a connection attempt comes a round trip (0.1 s) later, as over a network.</summary>
		static void Later(string message, object value)
		{
			events.Add(new KeyValuePair<float, KeyValuePair<string, object>>(Time.time + 0.1f, new KeyValuePair<string, object>(message, value)));
		}

		internal static void Pump()
		{
			foreach (KeyValuePair<float, KeyValuePair<string, object>> e in events.ToArray())
				if (e.Key <= Time.time && events.Remove(e))
					Engine.SendToAll(e.Value.Key, e.Value.Value);
		}

		internal static void Reset()
		{
			isServer = false;
			isClient = false;
			peers.Clear();
			events.Clear();
			isMessageQueueRunning = true;
		}
	}

	public class HostData
	{
		public bool useNat;
		public string gameType = string.Empty;
		public string gameName = string.Empty;
		public int connectedPlayers;
		public int playerLimit;
		public string[] ip = new string[] { "127.0.0.1" };
		public int port;
		public string comment = string.Empty;
	}

	public static class MasterServer
	{
		static readonly List<HostData> hosts = new List<HostData>();
		static HostData own;
		static HostData[] polled = new HostData[0];

		public static string ipAddress = "127.0.0.1";
		public static int port = 23466;

		/// <summary>Host: another device's game, listed as if it had registered with the master server.</summary>
		public static void AddHost(HostData host)
		{
			hosts.Add(host);
		}

		/// <summary>Host: another device's game closes; it leaves the master server's list.</summary>
		public static void RemoveHost(HostData host)
		{
			hosts.Remove(host);
		}

		internal static bool Holds(HostData host)
		{
			return host != null && hosts.Contains(host);
		}

		/// <summary>
		/// Registration succeeds at once, with no real master server involved, and RequestHostList
		/// answers at once too; Unity waits for the master server's reply.
		/// </summary>
		public static void RegisterHost(string gameType, string gameName, string comment)
		{
			if (own == null)
			{
				own = new HostData();
				hosts.Add(own);
			}
			own.gameType = gameType;
			own.gameName = gameName;
			own.comment = comment;
			own.port = Network.port;
			own.connectedPlayers = Network.connections.Length + 1;
			own.playerLimit = Network.maxConnections + 1;
			Engine.SendToAll("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
		}

		public static void UnregisterHost()
		{
			hosts.Remove(own);
			own = null;
		}

		public static void RequestHostList(string gameType)
		{
			polled = hosts.FindAll(h => h.gameType == gameType).ToArray();
			Engine.SendToAll("OnMasterServerEvent", MasterServerEvent.HostListReceived);
		}

		public static HostData[] PollHostList()
		{
			return polled;
		}

		public static void ClearHostList()
		{
			polled = new HostData[0];
		}

		internal static void Reset()
		{
			hosts.Clear();
			own = null;
			polled = new HostData[0];
		}
	}

	public class Ping
	{
		public readonly string ip;

		public Ping(string address)
		{
			ip = address;
		}

		/// <summary>
		/// This reports a finished 1 ms ping without sending anything; Unity's Ping measures a real
		/// round trip.
		/// </summary>
		public bool isDone { get { return true; } }
		public int time { get { return 1; } }
	}
}
