// Stand-in for the game's server: lobbies, chat, positions and multiplayer games for ClientScript.
// It speaks as ClientScript does: NetworkTransport (the Unity stand-in) on port 8888, myMessage with BinaryFormatter.
// Usage: mono GameServer.exe [gameType [levelId]]   (game type 0 Race, 1 Time Attack, 2 Survival; level 0 NL, 1 EU)
// Type "quit" to stop it: every client is disconnected.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using UnityEngine.Networking;

public static class Server
{
	const int Port = 8888, BufferSize = 1024, MaxPlayers = 5;
	const float SendInterval = 0.1f, LoadTime = 1.5f, CountdownTime = 3.5f;
	// The server's own game settings, as MultiplayerGameManager counts them.
	const int LevelDestinations = 8, RacePoints = 3;
	const float RaceTimeLimit = 180, PlayTime = 30, SurvivalRewardTime = 5, NoTime = 99999;

	class Client { public int connectionId; public ClientData data = new ClientData(); public Lobby lobby; public Game game; public int points; public float finished = NoTime; }
	class Lobby { public int id; public string name; public Client owner; public List<Client> members = new List<Client>(); }
	class Game { public int id; public string name; public List<Client> players; public int[] points; public int type, level; public float created, started = -1; public bool countdown, ended; }

	static int _hostId, _nextClientId = 1, _nextLobbyId = 1, _nextGameId = 1, _gameType, _levelId;
	static Dictionary<int, Client> _clients = new Dictionary<int, Client>();
	static List<Lobby> _lobbies = new List<Lobby>();
	static List<Game> _games = new List<Game>();
	static Stopwatch _clock = Stopwatch.StartNew();
	static float _lastSend;
	static bool _quit;
	static Random _random = new Random();

	static float Now { get { return (float)_clock.Elapsed.TotalSeconds; } }

	public static void Main(string[] args)
	{
		if (args.Length > 0) _gameType = int.Parse(args[0]);
		if (args.Length > 1) _levelId = int.Parse(args[1]);
		NetworkTransport.Init();
		ConnectionConfig config = new ConnectionConfig();
		config.AddChannel(QosType.ReliableSequenced);
		_hostId = NetworkTransport.AddHost(new HostTopology(config, 100), Port);
		if (_hostId < 0) { Console.WriteLine("Port " + Port + " is taken."); return; }
		Console.WriteLine("Game server on port " + Port + ", game type " + _gameType + ", level " + _levelId + ". Type quit to stop.");
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) if (line.Trim() == "quit") _quit = true; }) { IsBackground = true }.Start();

		byte[] buffer = new byte[BufferSize];
		while (!_quit)
		{
			int hostId, connectionId, channelId, size;
			byte error;
			NetworkEventType type = NetworkTransport.Receive(out hostId, out connectionId, out channelId, buffer, BufferSize, out size, out error);
			switch (type)
			{
				case NetworkEventType.ConnectEvent:
					_clients[connectionId] = new Client { connectionId = connectionId };
					break;
				case NetworkEventType.DataEvent:
					if (_clients.ContainsKey(connectionId)) Handle(_clients[connectionId], (myMessage)new BinaryFormatter { Binder = new MessageBinder() }.Deserialize(new MemoryStream(buffer, 0, size)));
					break;
				case NetworkEventType.DisconnectEvent:
					if (_clients.ContainsKey(connectionId)) Drop(_clients[connectionId]);
					break;
				case NetworkEventType.Nothing:
					Tick();
					Thread.Sleep(2);
					break;
			}
		}
		foreach (Client c in _clients.Values.ToList()) NetworkTransport.Disconnect(_hostId, c.connectionId, out byte e2);
		Console.WriteLine("Server stopped: " + _clients.Count + " clients disconnected.");
	}

	static void Handle(Client client, myMessage m)
	{
		Lobby lobby = _lobbies.FirstOrDefault(l => l.id == m.lobbyId);
		switch (m.type)
		{
			case myMessage.MessageType.connect:
				client.data.clientId = _nextClientId++;
				client.data.name = m.name;
				client.data.planeId = (int)m.multiUsedNumber;
				Console.WriteLine("Client " + client.data.clientId + " connected: " + m.name);
				Send(client, new myMessage { type = myMessage.MessageType.connect, clientId = client.data.clientId });
				break;
			case myMessage.MessageType.clientInfoUpdate:
				client.data.name = m.name;
				client.data.planeId = (int)m.multiUsedNumber;
				break;
			case myMessage.MessageType.openLobbyList:
				List<LobbyData> open = _lobbies.Where(l => l.members.Count < MaxPlayers).Select(l => new LobbyData { name = l.name, lobbyId = l.id, connections = l.members.Count, maxConnections = MaxPlayers }).ToList();
				myMessage list = new myMessage { type = myMessage.MessageType.openLobbyList };
				do list.lobbies = open.ToArray(); while (Serialize(list).Length > BufferSize && open.Remove(open.Last()));
				Send(client, list);
				break;
			case myMessage.MessageType.createLobby:
				Leave(client);
				lobby = new Lobby { id = _nextLobbyId++, name = m.name, owner = client };
				lobby.members.Add(client);
				client.lobby = lobby;
				_lobbies.Add(lobby);
				Console.WriteLine(client.data.name + " created lobby " + lobby.id + " " + lobby.name);
				Send(client, LobbyMessage(myMessage.MessageType.createLobby, lobby));
				break;
			case myMessage.MessageType.joinLobby:
				if (lobby == null || lobby.members.Count >= MaxPlayers || lobby.members.Contains(client))
				{
					Send(client, new myMessage { type = myMessage.MessageType.lobbyTerminated, lobbyId = m.lobbyId });
					break;
				}
				Leave(client);
				lobby.members.Add(client);
				client.lobby = lobby;
				Console.WriteLine(client.data.name + " joined lobby " + lobby.id);
				Send(client, LobbyMessage(myMessage.MessageType.joinLobby, lobby));
				foreach (Client other in lobby.members.Where(c => c != client)) Send(other, LobbyMessage(myMessage.MessageType.lobbyInfo, lobby));
				break;
			case myMessage.MessageType.leaveLobby:
				Leave(client);
				Send(client, new myMessage { type = myMessage.MessageType.leaveLobby, lobbyId = m.lobbyId });
				break;
			case myMessage.MessageType.closeLobby:
				if (lobby != null && lobby.owner == client)
				{
					Leave(client);
					Send(client, new myMessage { type = myMessage.MessageType.closeLobby, lobbyId = m.lobbyId });
				}
				break;
			case myMessage.MessageType.lobbyInfo:
				if (client.lobby != null) Send(client, LobbyMessage(myMessage.MessageType.lobbyInfo, client.lobby));
				break;
			case myMessage.MessageType.lobbyMessage:
			case myMessage.MessageType.lobbyChatMessage:
				if (client.lobby != null)
					foreach (Client member in client.lobby.members) Send(member, new myMessage { type = m.type, lobbyId = client.lobby.id, text = m.text, name = m.name });
				break;
			case myMessage.MessageType.lobbyPositionUpdate:
			case myMessage.MessageType.gamePositionUpdate:
				client.data.posX = m.posX; client.data.posY = m.posY; client.data.posZ = m.posZ;
				break;
			case myMessage.MessageType.gameStarted:
				if (lobby != null && lobby.owner == client) StartGame(lobby);
				break;
			case myMessage.MessageType.gameScoredPoint:
				Game game = client.game;
				if (game == null || game.ended || game.started < 0) break;
				client.data.score += (int)m.multiUsedNumber;
				client.points++;
				if (game.type == 0 && client.points >= game.points.Length && client.finished == NoTime)
					client.finished = (float)Math.Round(Now - game.started, 2);
				break;
			case myMessage.MessageType.disconnect:
				Drop(client);
				break;
		}
	}

	static void StartGame(Lobby lobby)
	{
		Game game = new Game { id = _nextGameId++, name = lobby.name, players = lobby.members.ToList(), type = _gameType, level = _levelId, created = Now };
		game.points = new int[game.type == 0 ? RacePoints : 0];
		for (int i = 0; i < game.points.Length; i++)
			do game.points[i] = _random.Next(LevelDestinations); while (i > 0 && game.points[i] == game.points[i - 1]);
		_lobbies.Remove(lobby);
		_games.Add(game);
		foreach (Client c in game.players)
		{
			c.lobby = null;
			c.game = game;
			c.points = c.data.score = 0;
			c.finished = NoTime;
			c.data.posX = c.data.posY = c.data.posZ = 0;
		}
		Console.WriteLine("Game " + game.id + " started with " + game.players.Count + " players, type " + game.type + ", level " + game.level);
		myMessage info = GameMessage(myMessage.MessageType.gameStartInfo, game);
		info.posX = game.type;
		info.posY = game.level;
		info.pointList = game.points;
		foreach (Client c in game.players) Send(c, info);
	}

	/// <summary>The timers: positions sent on ten times a second, the countdown, the start and the end of each game.</summary>
	static void Tick()
	{
		if (Now - _lastSend < SendInterval) return;
		_lastSend = Now;
		foreach (Lobby lobby in _lobbies)
			foreach (Client member in lobby.members) Send(member, LobbyMessage(myMessage.MessageType.lobbyPositionUpdate, lobby));
		foreach (Game game in _games.ToList())
		{
			if (game.started < 0)
			{
				if (!game.countdown && Now - game.created >= LoadTime && (game.countdown = true))
					foreach (Client c in game.players) Send(c, new myMessage { type = myMessage.MessageType.gameCountdownStarted, lobbyId = game.id });
				if (Now - game.created >= LoadTime + CountdownTime)
				{
					game.started = Now;
					foreach (Client c in game.players) Send(c, new myMessage { type = myMessage.MessageType.gameStarted, lobbyId = game.id });
				}
				continue;
			}
			foreach (Client c in game.players) Send(c, GameMessage(myMessage.MessageType.gamePositionUpdate, game));
			if (Over(game)) EndGame(game);
		}
	}

	static bool Over(Game game)
	{
		float played = Now - game.started;
		switch (game.type)
		{
			case 0: return game.players.All(c => c.finished != NoTime) || played >= RaceTimeLimit;
			case 1: return played >= PlayTime;
			default: return game.players.All(c => played >= PlayTime + SurvivalRewardTime * c.points);
		}
	}

	static void EndGame(Game game)
	{
		game.ended = true;
		_games.Remove(game);
		foreach (Client c in game.players)
		{
			c.game = null;
			c.data.posX = game.type == 0 ? c.finished : game.type == 2 ? PlayTime + SurvivalRewardTime * c.points : NoTime;
			c.data.posY = c.data.posZ = 0;
		}
		Console.WriteLine("Game " + game.id + " ended: " + string.Join(", ", game.players.Select(c => c.data.name + " " + c.data.score)));
		foreach (Client c in game.players) Send(c, new myMessage { type = myMessage.MessageType.gameEnded, lobbyId = game.id });
		foreach (Client c in game.players) Send(c, GameMessage(myMessage.MessageType.gameEndScore, game));
	}

	/// <summary>Takes the client out of its lobby: the others get the lobby's news, or lobbyTerminated when the owner goes.</summary>
	static void Leave(Client client)
	{
		Lobby lobby = client.lobby;
		if (lobby == null) return;
		client.lobby = null;
		lobby.members.Remove(client);
		if (lobby.owner == client)
		{
			_lobbies.Remove(lobby);
			foreach (Client c in lobby.members) { c.lobby = null; Send(c, new myMessage { type = myMessage.MessageType.lobbyTerminated, lobbyId = lobby.id }); }
			Console.WriteLine("Lobby " + lobby.id + " closed");
		}
		else foreach (Client c in lobby.members) Send(c, LobbyMessage(myMessage.MessageType.lobbyInfo, lobby));
	}

	static void Drop(Client client)
	{
		Leave(client);
		if (client.game != null) client.game.players.Remove(client);
		if (client.game != null && client.game.players.Count == 0) _games.Remove(client.game);
		_clients.Remove(client.connectionId);
		Console.WriteLine("Client " + client.data.clientId + " left");
	}

	static myMessage LobbyMessage(myMessage.MessageType type, Lobby lobby)
	{
		LobbyData data = new LobbyData { name = lobby.name, lobbyId = lobby.id, connections = lobby.members.Count, maxConnections = MaxPlayers, owner = lobby.owner.data };
		data.clients = lobby.members.Where(c => c != lobby.owner).Select(c => c.data).ToArray();
		return new myMessage { type = type, lobbyId = lobby.id, lobbies = new[] { data } };
	}

	static myMessage GameMessage(myMessage.MessageType type, Game game)
	{
		LobbyData data = new LobbyData { name = game.name, lobbyId = game.id, connections = game.players.Count, maxConnections = MaxPlayers };
		data.clients = game.players.Select(c => c.data).ToArray();
		return new myMessage { type = type, lobbyId = game.id, lobbies = new[] { data } };
	}

	static byte[] Serialize(myMessage message)
	{
		MemoryStream stream = new MemoryStream();
		new BinaryFormatter().Serialize(stream, message);
		return stream.ToArray();
	}

	static void Send(Client client, myMessage message)
	{
		byte[] data = Serialize(message);
		if (data.Length > BufferSize) { Console.WriteLine("Not sent: " + message.type + " takes " + data.Length + " bytes"); return; }
		NetworkTransport.Send(_hostId, client.connectionId, 0, data, data.Length, out byte error);
	}
}
