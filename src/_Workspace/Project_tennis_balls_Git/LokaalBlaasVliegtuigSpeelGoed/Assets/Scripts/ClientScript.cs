/*
 * Runs the client side of a lobby-and-game protocol on Unity's low-level NetworkTransport API.
 * Start opens a local socket, resolves the server's host name and connects. After that, Update
 * polls every pending transport event each frame, turns data packets into myMessage objects and
 * updates the shared connection, lobby and game state. Server messages that other scripts should
 * react to are queued in the event and chat lists, newest first, and read through the public
 * properties. Each SendSocket method serializes one myMessage with BinaryFormatter into a
 * 1024-byte buffer and sends it on the one reliable sequenced channel; many rely on the client id,
 * lobby or game set by earlier server replies.
 */
using UnityEngine;
using System.IO;
using UnityEngine.Networking;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Net;

/// <summary>
/// Kept alive across scene loads, so the one connection and all state below outlive scene changes;
/// other scripts read that state through the properties.
/// </summary>
public class ClientScript : MonoBehaviour
{
    /// <summary>
    /// Update sets these from server replies; Waiting is the starting state and also the state
    /// after leaving, closing, termination, the end score or a disconnect.
    /// </summary>
    public enum ClientState { InLobby, InLobbyAsHost, SearchingLobby, InGame, Waiting}

    private int _myReliableChannelId;//channel the messages are sent over
    private int _socketId;//id of the local socket
    private int _serverSocketId;
    /// <summary>
    /// Returned by NetworkTransport.Connect; every Send and Disconnect below addresses the server
    /// through it.
    /// </summary>
    private int _connectionId;
    private bool _connected = false;//your socket is connected
    private bool _isInLobby = false;
    private bool _isLobbyHost = false;
    private bool _lobbyTerminated = false;
    /// <summary>
    /// Starts at 0 and is set to -1 after leaving, closing, termination or game start; lobby
    /// messages send this value as their lobby id.
    /// </summary>
    private int _lobbyId = 0;
    /// <summary>
    /// Assigned only by the server's connect reply, so anything sent before that reply carries 0.
    /// </summary>
    private int _clientId = 0;
    private int _socketPort = 8887;//port for the client
    private int _maxConnections = 10;//max connections
    private string _name = "TestUser";
    private LobbyData _currentLobby = null;
    private GameData _currentGame = null;
    private string _adress = System.String.Empty;
    private ClientScript.ClientState _clientState = ClientScript.ClientState.Waiting;
    private List<LobbyData> _openLobbies = null;
    /// <summary>
    /// Network events queued for other scripts; every insert goes to index 0, so the newest event
    /// is first.
    /// </summary>
    private List<MyNetworkEvent> _events = null;
    private List<ChatMessage> _chatMessages = null;
    private List<ChatMessage> _lobbyMessages = null;

    public void Start()
    {
        DontDestroyOnLoad(this);   
        // The int overload of Random.Range excludes the upper bound, so the local port is 8000 to
        // 8699; a random port makes it unlikely that two clients on one machine bind the same one.
        _socketPort = Random.Range(8000, 8700);
        _connected = false;
        _isInLobby = false;
        _isLobbyHost = false;
        _lobbyMessages = new List<ChatMessage>();
        _chatMessages = new List<ChatMessage>();
        _openLobbies = new List<LobbyData>();
        _events = new List<MyNetworkEvent>();
        // Must run before connecting: it initialises the transport layer and creates the host
        // socket that the connection uses.
        initConnection();
        ConnectWithDomain("game-server.example", 8888);
        // Setting this here lets Update start polling, so it sees the ConnectEvent that answers
        // the connect; while it is false, the Update loop does not run.
        _connected = true;
        _clientState = ClientScript.ClientState.Waiting;
    }
	
	private void initConnection()
    {
        NetworkTransport.Init();//init the network transport layer
        ConnectionConfig config = new ConnectionConfig();//class that initializes the connection
        // The returned channel index is passed to every Send; ReliableSequenced delivers messages
        // in the order they were sent.
        _myReliableChannelId = config.AddChannel(QosType.ReliableSequenced);//channel that the packets will be sent over
        //reliable = messages are guaranteed to arrive
        //reliableFragmented = large reliable messages are broken into multiple packets and reassembled
        //unreliable = messages may arrive or be discarded
        //unreliableFragmented = large unreliable messages are broken into multiple packets and may be lost
        
        HostTopology topology = new HostTopology(config, _maxConnections);//makes the socket topology
        // Binds the random port chosen in Start; the topology allows up to _maxConnections (10)
        // connections.
        _socketId = NetworkTransport.AddHost(topology, _socketPort);//makes a new socket and returns the socket ID

        UnityEngine.Debug.Log("Socket Open. SocketId is: " + _socketId);
    }

    public void ConnectWithDomain(string domain, int iPort)
    {
        byte error;
        // Dns.GetHostEntry blocks until the name resolves. Only the first returned address is
        // used, and if none comes back no connection is attempted.
        IPHostEntry host = Dns.GetHostEntry(domain);
        if (host.AddressList.Length > 0)
        {
            _connectionId = NetworkTransport.Connect(_serverSocketId, host.AddressList[0].ToString(), iPort, 0, out error);
        }
    }

    public void ConnectWithIp(string ip, int iPort)
    {
        byte error;
        _connectionId = NetworkTransport.Connect(_serverSocketId, ip, iPort, 0, out error);
    }

    private void Update()
    {
        // Keeps calling Receive until the transport reports Nothing, so every packet queued since
        // the last frame is handled in this one Update.
        while (_connected)
        {
            int recHostId;
            int recConnectionId;
            int recChannelId;
            // Each received packet goes into a fresh 1024-byte buffer, matching the buffer size
            // that every send below uses.
            byte[] recBuffer = new byte[1024];
            int bufferSize = 1024;
            int datasize = 0;
            byte error;

            NetworkEventType myRecNetworkEvent = NetworkTransport.Receive(out recHostId, out recConnectionId, out recChannelId, recBuffer, bufferSize, out datasize, out error);
            switch (myRecNetworkEvent)
            {
                case NetworkEventType.Nothing:
                    // Returning instead of breaking ends this frame's polling once the queue is
                    // empty.
                    return;

                case NetworkEventType.ConnectEvent:
                    UnityEngine.Debug.Log("incoming connection event received");
                    // Sends the player name first and then asks for the lobby list; the sequenced
                    // channel makes the server receive them in that order.
                    _name = PlayerPrefs.GetString("PlayerName");
                    SendSocketConnected(_name);
                    SendSocketOpenLobbyList();
                    break;

                case NetworkEventType.DataEvent:
                    // The whole 1024-byte buffer is wrapped, and BinaryFormatter reads the message
                    // from its start.
                    Stream stream = new MemoryStream(recBuffer);
                    BinaryFormatter bf = new BinaryFormatter();
                    // The binder limits which types Deserialize may build; any other type in a
                    // packet throws out of Deserialize in the middle of this loop.
                    bf.Binder = new MessageBinder();
                    myMessage recieved = (myMessage)bf.Deserialize(stream);
                    switch (recieved.type)
                    {
                        case myMessage.MessageType.connect:
                            _connected = true;
                            _clientId = recieved.clientId;
                            break;
                        // The server's reply holds the lobby as element 0 of lobbies, and it is
                        // copied field by field into a new LobbyData; this client becomes host.
                        case myMessage.MessageType.createLobby:
                            _isInLobby = true;
                            _isLobbyHost = true;
                            _lobbyId = recieved.lobbyId;
                            _currentLobby = new LobbyData();
                            _currentLobby.connections = recieved.lobbies[0].connections;
                            _currentLobby.lobbyId = recieved.lobbies[0].lobbyId;
                            _currentLobby.maxConnections = recieved.lobbies[0].maxConnections;
                            _currentLobby.owner = recieved.lobbies[0].owner;
                            _currentLobby.name = recieved.lobbies[0].name;
                            _currentLobby.clients = recieved.lobbies[0].clients;
                            _clientState = ClientScript.ClientState.InLobbyAsHost;
                            break;
                        // Same copy as for createLobby, but this client joins as a plain member.
                        case myMessage.MessageType.joinLobby:
                            _isInLobby = true;
                            _isLobbyHost = false;
                            _lobbyId = recieved.lobbyId;
                            _currentLobby = new LobbyData();
                            _currentLobby.connections = recieved.lobbies[0].connections;
                            _currentLobby.lobbyId = recieved.lobbies[0].lobbyId;
                            _currentLobby.maxConnections = recieved.lobbies[0].maxConnections;
                            _currentLobby.owner = recieved.lobbies[0].owner;
                            _currentLobby.name = recieved.lobbies[0].name;
                            _currentLobby.clients = recieved.lobbies[0].clients;
                            _clientState = ClientScript.ClientState.InLobby;
                            break;
                        case myMessage.MessageType.leaveLobby:
                            _isInLobby = false;
                            _isLobbyHost = false;
                            _lobbyId = -1;
                            _clientState = ClientScript.ClientState.Waiting;
                            break;
                        case myMessage.MessageType.closeLobby:
                            _isInLobby = false;
                            _isLobbyHost = false;
                            _lobbyId = -1;
                            _clientState = ClientScript.ClientState.Waiting;
                            break;
                        // posX and posY carry the game type and level. The int cast truncates, so
                        // a posX of 3.0 gives gameType 3 and 2.9 gives 2. The lobby state is then
                        // cleared because the lobby has turned into this game.
                        case myMessage.MessageType.gameStartInfo:
                            _currentGame = new GameData();
                            _currentGame.gameId = recieved.lobbyId;
                            _currentGame.name = recieved.lobbies[0].name;
                            _currentGame.clients = recieved.lobbies[0].clients;
                            _currentGame.gameType = (int)recieved.posX;
                            _currentGame.levelId = (int)recieved.posY;
                            _currentGame.pointList = recieved.pointList;
                            _clientState = ClientScript.ClientState.InGame;
                            _currentLobby = null;
                            _isInLobby = false;
                            _isLobbyHost = false;
                            _lobbyId = -1;
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.GameInfo));
                            break;
                        case myMessage.MessageType.gameCountdownStarted:
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.GameStartCountdown));
                            break;
                        case myMessage.MessageType.gameStarted:
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.GameStarted));
                            break;
                        // Replaces the game's client array wholesale, so _currentGame must already
                        // have been built by gameStartInfo.
                        case myMessage.MessageType.gamePositionUpdate:
                            _currentGame.clients = recieved.lobbies[0].clients;
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.GameClientsRefreshed));
                            break;
                        case myMessage.MessageType.gameEnded:
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.GameEnded));
                            break;
                        // The state drops to Waiting, but _currentGame stays set, so currentGame
                        // still returns the final client list with the scores.
                        case myMessage.MessageType.gameEndScore:
                            _clientState = ClientScript.ClientState.Waiting;
                            _currentGame.clients = recieved.lobbies[0].clients;
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.GameEndScore));
                            break;
                        // Chat lines keep the sender's name and go to the front of _chatMessages,
                        // so index 0 is always the newest line.
                        case myMessage.MessageType.lobbyChatMessage:
                            _chatMessages.Insert(0, new ChatMessage(recieved.text, recieved.name));
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.ChatMessage));
                            break;
                        // Lobby notices are stored with the fixed sender name "Lobby" in their own
                        // list, separate from chat.
                        case myMessage.MessageType.lobbyMessage:
                            _lobbyMessages.Insert(0, new ChatMessage(recieved.text, "Lobby"));
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.LobbyMessage));
                            break;
                        // Only the owner and the client array change; the lobby's id, name and
                        // limits stay as they are.
                        case myMessage.MessageType.lobbyPositionUpdate:
                            _currentLobby.owner = recieved.lobbies[0].owner;
                            _currentLobby.clients = recieved.lobbies[0].clients;
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.LobbyClientsRefreshed));
                            break;
                        // Rebuilds _currentLobby from the reply but leaves the host flags,
                        // _lobbyId and state unchanged.
                        case myMessage.MessageType.lobbyInfo:
                            _currentLobby = new LobbyData();
                            _currentLobby.connections = recieved.lobbies[0].connections;
                            _currentLobby.lobbyId = recieved.lobbies[0].lobbyId;
                            _currentLobby.maxConnections = recieved.lobbies[0].maxConnections;
                            _currentLobby.owner = recieved.lobbies[0].owner;
                            _currentLobby.name = recieved.lobbies[0].name;
                            _currentLobby.clients = recieved.lobbies[0].clients;
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.LobbyInfoRefreshed));
                            break;
                        // The list is cleared and refilled, so it always mirrors the latest reply;
                        // a reply with three lobbies leaves exactly three entries.
                        case myMessage.MessageType.openLobbyList:
                            _openLobbies.Clear();
                            for (int i = 0; i < recieved.lobbies.GetLength(0); i++)
                            {
                                _openLobbies.Add(recieved.lobbies[i]);
                            }
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.OpenLobbyListRefreshed));
                            break;
                        case myMessage.MessageType.lobbyTerminated:
                            _isInLobby = false;
                            _isLobbyHost = false;
                            _lobbyTerminated = true;
                            _lobbyId = -1;
                            _clientState = ClientScript.ClientState.Waiting;
                            _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.LobbyTerminated));
                            break;
                    }
                    break;

                // Clearing _connected ends the polling loop after this event. The same
                // ServerShutdown event is queued that disconnect() queues.
                case NetworkEventType.DisconnectEvent:
                    _connected = false;
                    _isInLobby = false;
                    _isLobbyHost = false;
                    _clientState = ClientScript.ClientState.Waiting;
                    _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.ServerShutdown));
                    break;
            }
        }
    }
    /// <summary>
    /// Closes the transport connection and queues ServerShutdown itself. Clearing _connected stops
    /// Update from polling.
    /// </summary>
    public void disconnect()
    {
        byte error;
        NetworkTransport.Disconnect(_serverSocketId, _connectionId, out error);
        _events.Insert(0, new MyNetworkEvent(MyNetworkEvent.MyNetworkEventType.ServerShutdown));
        _connected = false;
    }

    /// <summary>
    /// Returns true if the id belongs to any client in the current lobby or to its owner.
    /// _currentLobby must be set.
    /// </summary>
    public bool clientExistInLobby(int id)
    {
        for (int i = 0; i < _currentLobby.clients.GetLength(0);i++)
        {
            if (_currentLobby.clients[i].clientId == id)
                return true;
        }
        if (_currentLobby.owner.clientId == id)
            return true;
        return false;
    }


    public ClientScript.ClientState clientState
    {
        get { return _clientState; }
    }

    public int clientId
    {
        get { return _clientId; }
    }

    public bool connected
    {
        get { return _connected; }
    }

    public LobbyData currentLobby
    {
        get { return _currentLobby; }
    }

    public GameData currentGame
    {
        get { return _currentGame; }
    }

    /// <summary>
    /// Hides UnityEngine.Object.name, so through a ClientScript reference this returns the player
    /// name, not the GameObject's name. PlayerPrefs overwrites it on connect and in
    /// SendSocketClientInfoUpdate.
    /// </summary>
    public string name
    {
        get { return _name; }
        set { _name = value; }
    }

    public List<ChatMessage> lobbyMessages
    {
        get { return _lobbyMessages; }
        set { _lobbyMessages = value; }
    }

    public List<ChatMessage> chatMessages
    {
        get { return _chatMessages; }
        set { _chatMessages = value; }
    }

    /// <summary>
    /// Newest event at index 0; the setter lets a consumer swap in a fresh list after handling the
    /// events.
    /// </summary>
    public List<MyNetworkEvent> networkevents
    {
        get { return _events; }
        set { _events = value; }
    }

    public List<LobbyData> openLobbies
    {
        get { return _openLobbies; }
    }

    /// <summary>
    /// Uses _currentGame.gameId as the lobby id, so it must only be called after gameStartInfo has
    /// built _currentGame.
    /// </summary>
    public void SendSocketGamePositionUpdate(Vector3 pos)
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.gamePositionUpdate;
        message.posX = pos.x;
        message.posY = pos.y;
        message.posZ = pos.z;  
        message.clientId = _clientId;
        message.lobbyId = _currentGame.gameId;

        byte error;
        byte[] myBuffer = new byte[1024];
        // A MemoryStream over a fixed array cannot grow, so a message that serializes to more than
        // 1024 bytes makes Serialize throw NotSupportedException. The full 1024 bytes are sent
        // whatever the message length; every send method below works the same way.
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }
    /// <summary>
    /// Unlike the game version, this sends _lobbyId, so it applies while in a lobby.
    /// </summary>
    public void SendSocketLobbyPositionUpdate(Vector3 pos)
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.lobbyPositionUpdate;
        message.posX = pos.x;
        message.posY = pos.y;
        message.posZ = pos.z;
        message.clientId = _clientId;
        message.lobbyId = _lobbyId;

        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// Only the type is set; the reply is handled by the openLobbyList case in Update.
    /// </summary>
    public void SendSocketOpenLobbyList()
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.openLobbyList;

        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// Sends _lobbyId, so it must be sent while still in the lobby; gameStartInfo resets _lobbyId
    /// to -1.
    /// </summary>
    public void SendSocketGameStarted()
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.gameStarted;
        message.lobbyId = _lobbyId;

        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// The server's lobbyInfo reply replaces _currentLobby in Update.
    /// </summary>
    public void SendSocketLobbyInfo()
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.lobbyInfo;
        message.lobbyId = _lobbyId;

        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// Takes the id from _currentLobby, not _lobbyId, so _currentLobby must be set.
    /// </summary>
    public void SendSocketCloseLobby()
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.closeLobby;
        message.lobbyId = _currentLobby.lobbyId;

        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// The lobby name travels in the name field. The server's createLobby reply is what makes this
    /// client host.
    /// </summary>
    public void SendSocketCreateLobby(string lobbyName)
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.createLobby;
        message.name = lobbyName;
        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    public void SendSocketLeaveLobby()
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.leaveLobby;
        message.lobbyId = _lobbyId;

        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// The game id travels in lobbyId and the score in multiUsedNumber.
    /// </summary>
    public void SendSocketScoredPoint(int gameId, float score)
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.gameScoredPoint;
        message.lobbyId = gameId;
        message.clientId = _clientId;
        message.multiUsedNumber = score;
        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// Sends the given id rather than _lobbyId, because _lobbyId is set only when the joinLobby
    /// reply arrives.
    /// </summary>
    public void SendSocketJoinLobby(int lobbyId)
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.joinLobby;
        message.lobbyId = lobbyId;
        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// Re-reads the name and plane id from PlayerPrefs; GetInt returns 0 and GetString an empty
    /// string when the key is missing.
    /// </summary>
    public void SendSocketClientInfoUpdate()
    {
        _name = PlayerPrefs.GetString("PlayerName");
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.clientInfoUpdate;
        message.name = _name;
        message.multiUsedNumber = PlayerPrefs.GetInt("planeID");
        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// Only tells the server; the transport connection stays open until disconnect() is called.
    /// </summary>
    public void SendSocketDisconnected()
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.disconnect;
        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// Sent from Update on ConnectEvent with the local socket id, the player name and the plane id
    /// in multiUsedNumber.
    /// </summary>
    public void SendSocketConnected(string name)
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.connect;
        message.socketId = _socketId;
        message.name = name;
        message.multiUsedNumber = PlayerPrefs.GetInt("planeID");
        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    public void SendSocketLobbyChatMessage(string smessage, string sender)
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.lobbyChatMessage;
        message.lobbyId = _lobbyId;
        message.text = smessage;
        message.name = sender;

        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// Incoming lobby notices are stored under the sender "Lobby" regardless of the sender sent
    /// here.
    /// </summary>
    public void SendSocketLobbyMessage(string smessage, string sender)
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.lobbyMessage;
        message.lobbyId = _lobbyId;
        message.text = smessage;
        message.name = sender;

        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// A generic text message with no lobby or client id.
    /// </summary>
    public void SendSocketMessage(string smessage)
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.message;
        message.text = smessage;
        
        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }

    /// <summary>
    /// Sends the update type with _lobbyId and the position but no client id.
    /// </summary>
    public void SendSocketPositionUpdate(Vector3 pos)
    {
        myMessage message = new myMessage();
        message.type = myMessage.MessageType.update;
        message.lobbyId = _lobbyId;
        message.posX = pos.x;
        message.posY = pos.y;
        message.posZ = pos.z;

        byte error;
        byte[] myBuffer = new byte[1024];
        Stream stream = new MemoryStream(myBuffer);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(stream, message);
        int bufferSize = 1024;
        NetworkTransport.Send(_serverSocketId, _connectionId, _myReliableChannelId, myBuffer, bufferSize, out error);
    }
}

// Lets the BinaryFormatter build only the types that a message is made of.
public class MessageBinder : SerializationBinder
{
    /// <summary>
    /// The only types MessageBinder lets Deserialize build.
    /// </summary>
    private static readonly System.Type[] _messageTypes = { typeof(myMessage), typeof(myMessage.MessageType), typeof(LobbyData), typeof(ClientData) };

    /// <summary>
    /// Matches on the full type name alone, ignoring the assembly name, and returns the first
    /// listed type whose FullName is equal.
    /// </summary>
    public override System.Type BindToType(string assemblyName, string typeName)
    {
        foreach (System.Type type in _messageTypes)
        {
            if (type.FullName == typeName)
                return type;
        }
        // Any name not in the list stops deserialization with this exception.
        throw new SerializationException("Unexpected type in a message: " + typeName);
    }
}
