// Stand-in for the Unity engine: NetworkTransport over UDP on this machine.
// Packets: one byte of kind (connect, accept, data, disconnect, ping), then the data.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
	public enum QosType { ReliableSequenced }

	public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing }

	public class ConnectionConfig
	{
		List<QosType> _channels = new List<QosType>();
		public byte AddChannel(QosType value) { _channels.Add(value); return (byte)(_channels.Count - 1); }
	}

	public class HostTopology
	{
		/// <summary>
		/// The connection limit is ignored in this stub, unlike Unity, which refuses connections
		/// beyond it.
		/// </summary>
		public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections) { }
	}

	public static class NetworkTransport
	{
		const byte Connect_ = 0, Accept = 1, Data = 2, Disconnect_ = 3, Ping = 4;
		const long RetryMs = 500, TimeoutMs = 5000;
		const int Attempts = 10;

		class Connection { public IPEndPoint endPoint; public bool open; public int attempts; public long heard, sent; }
		class Host { public UdpClient socket; public Dictionary<int, Connection> connections = new Dictionary<int, Connection>(); public int nextId = 1; }

		static List<Host> _hosts = new List<Host>();
		static Stopwatch _clock = Stopwatch.StartNew();

		public static void Init() { }

		public static int AddHost(HostTopology topology, int port)
		{
			try
			{
				UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Any, port));
				_hosts.Add(new Host { socket = socket });
				return _hosts.Count - 1;
			}
			catch (SocketException) { return -1; }
		}

		public static int Connect(int hostId, string address, int port, int exceptionConnectionId, out byte error)
		{
			error = 0;
			Host host = _hosts[hostId];
			int id = host.nextId++;
			host.connections[id] = new Connection { endPoint = new IPEndPoint(IPAddress.Parse(address), port), attempts = 1, heard = _clock.ElapsedMilliseconds };
			SendPacket(host, host.connections[id], Connect_, null, 0);
			return id;
		}

		public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
		{
			Connection c;
			if (hostId < 0 || hostId >= _hosts.Count || !_hosts[hostId].connections.TryGetValue(connectionId, out c) || !c.open) { error = 2; return false; }
			error = 0;
			// This stub sends each data packet once, with no resend or reordering, whereas Unity's
			// ReliableSequenced channel guarantees delivery in order.
			SendPacket(_hosts[hostId], c, Data, buffer, size);
			return true;
		}

		public static bool Disconnect(int hostId, int connectionId, out byte error)
		{
			Connection c;
			if (hostId < 0 || hostId >= _hosts.Count || !_hosts[hostId].connections.TryGetValue(connectionId, out c)) { error = 2; return false; }
			error = 0;
			SendPacket(_hosts[hostId], c, Disconnect_, null, 0);
			_hosts[hostId].connections.Remove(connectionId);
			return true;
		}

		/// <summary>One event a call; never blocks.</summary>
		public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			// This stub always reports channel 0, unlike Unity, which gives the channel the
			// message came on.
			connectionId = channelId = receivedSize = 0;
			error = 0;
			long now = _clock.ElapsedMilliseconds;
			for (hostId = 0; hostId < _hosts.Count; hostId++)
			{
				Host host = _hosts[hostId];
				while (host.socket.Available > 0)
				{
					IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
					byte[] packet;
					try { packet = host.socket.Receive(ref from); }
					catch (SocketException) { continue; }
					if (packet.Length == 0) continue;
					var found = host.connections.FirstOrDefault(p => p.Value.endPoint.Equals(from));
					Connection c = found.Value;
					if (c != null) c.heard = now;
					switch (packet[0])
					{
						case Connect_:
							if (c != null) continue;
							connectionId = host.nextId++;
							host.connections[connectionId] = c = new Connection { endPoint = from, open = true, heard = now };
							SendPacket(host, c, Accept, null, 0);
							return NetworkEventType.ConnectEvent;
						case Accept:
							if (c == null || c.open) continue;
							c.open = true;
							connectionId = found.Key;
							return NetworkEventType.ConnectEvent;
						case Data:
							if (c == null || !c.open) continue;
							connectionId = found.Key;
							receivedSize = Math.Min(packet.Length - 1, bufferSize);
							if (packet.Length - 1 > bufferSize) error = 7;
							Array.Copy(packet, 1, buffer, 0, receivedSize);
							return NetworkEventType.DataEvent;
						case Disconnect_:
							if (c == null) continue;
							host.connections.Remove(found.Key);
							connectionId = found.Key;
							return NetworkEventType.DisconnectEvent;
					}
				}
				foreach (var pair in host.connections.ToList())
				{
					Connection c = pair.Value;
					if (!c.open)
					{
						if (now - c.sent < RetryMs) continue;
						if (c.attempts++ < Attempts) { SendPacket(host, c, Connect_, null, 0); continue; }
					}
					else if (now - c.heard < TimeoutMs)
					{
						if (now - c.sent >= RetryMs) SendPacket(host, c, Ping, null, 0);
						continue;
					}
					host.connections.Remove(pair.Key);
					connectionId = pair.Key;
					error = 6;
					return NetworkEventType.DisconnectEvent;
				}
			}
			hostId = 0;
			return NetworkEventType.Nothing;
		}

		static void SendPacket(Host host, Connection c, byte kind, byte[] data, int size)
		{
			byte[] packet = new byte[size + 1];
			packet[0] = kind;
			if (data != null) Array.Copy(data, 0, packet, 1, size);
			c.sent = _clock.ElapsedMilliseconds;
			try { host.socket.Send(packet, packet.Length, c.endPoint); }
			catch (SocketException) { }
		}
	}
}
