/*
 * Runs the multiplayer lobby screen: each frame it first handles the events queued on a
 * ClientScript and then refreshes the lobby text and sends throttled position updates.
 * changeHudState shows one of four panels (none for InGame). Entering a lobby state spawns the
 * local plane, and going back to Waiting destroys it along with all remote planes. Lobby-client
 * events create, move or destroy remote planes keyed by clientId, and open-lobby-list events
 * rebuild one join button per lobby. Button handlers switch the panel first and then send the
 * matching socket request.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClientHUD : MonoBehaviour
{
	/// <summary>
	/// Found in Start, so nothing that reads it may run before Start.
	/// </summary>
	private ClientScript client;
	public enum HudState
	{
		InLobby,
		InLobbyAsHost,
		SearchingLobby,
		InGame,
		Waiting
	}
	/// <summary>
	/// GameObject.Find only returns active objects, so these panels must be active when the scene
	/// loads; Start then hides all but JoinOrHost.
	/// </summary>
	private GameObject _JoinOrHost;
	private GameObject _SearchLobby;
	private GameObject _InLobby;
	private GameObject _InLobbyAsHost;
	/// <summary>
	/// Read by handleNetworkEvents and hudUpdate to decide which panel's chat and info texts to
	/// write.
	/// </summary>
	private HudState _hudState;
	private bool _refreshedLobbyList;

	//prefabs
	public GameObject btnPrefab;
	public GameObject playerPrefab;

	/// <summary>
	/// The local lobby plane; null whenever no lobby state has spawned it or clearLobbyObjects has
	/// destroyed it.
	/// </summary>
	private GameObject _player;

	/// <summary>
	/// Seconds added up each frame in hudUpdate; a position is sent once this reaches _sendRate. At
	/// 60 fps (about 0.0167 s per frame) that works out to a send every second frame.
	/// </summary>
	private float _timeSinceLastPositionUpdate;
	private float _sendRate = 0.03f;

	/// <summary>
	/// Join buttons owned by refreshOpenLobbyList, which destroys them all before building new
	/// ones.
	/// </summary>
	private List<GameObject> _openLobbyListObjects;
	/// <summary>
	/// Remote planes, each tagged with its MainPlane.clientId so getNetworkPlayer can find it.
	/// </summary>
	private List<GameObject> _networkPlayers;

	public GameObject[] planes;

	void Awake()
	{
		_openLobbyListObjects = new List<GameObject>();
		_networkPlayers = new List<GameObject>();

		_refreshedLobbyList = false;

		//find huds
		_JoinOrHost = GameObject.Find ("JoinOrHost");
		_SearchLobby = GameObject.Find ("SearchLobby");
		_InLobby = GameObject.Find ("InLobby");
		_InLobbyAsHost = GameObject.Find ("InLobbyAsHost");

		_timeSinceLastPositionUpdate = 0;
	}

	void Start()
	{
		// Safe before client is set, because clearLobbyObjects only touches _player (still null)
		// and the empty _networkPlayers list.
		changeHudState (HudState.Waiting);

		//get all components
		client = GameObject.Find ("Client").GetComponent<ClientScript> ();
		// The reply comes back as an OpenLobbyListRefreshed event, which builds the join buttons.
		client.SendSocketOpenLobbyList ();

	}

	void Update()
	{
		//check if any event happend in client
		handleNetworkEvents ();

		//update all hud informations
		hudUpdate ();
	}

	/**
	* Changes the hud to a given state and activates/deactivates the corresponding UI
	**/
	public void changeHudState(HudState state)
	{
		// Every panel is hidden first so that only the selected one stays visible.
		this._hudState = state;

		_JoinOrHost.SetActive (false);
		_InLobby.SetActive (false);
		_InLobbyAsHost.SetActive (false);
		_SearchLobby.SetActive (false);


		switch (state) 
		{
			case HudState.Waiting:
				_JoinOrHost.SetActive (true);
				clearLobbyObjects ();
				break;
			case HudState.InLobby:
				_InLobby.SetActive (true);

			//delete chat
			_InLobby.transform.FindChild ("txt_chat").GetComponent<Text> ().text = "CHAT: \n";

				// A plane is only created when none exists, so moving between InLobby and
				// InLobbyAsHost keeps the first plane and its joystick binding.
				if (_player == null) {
					// PlayerPrefs.GetInt returns 0 when "planeID" was never saved, so the first
					// entry of planes is used by default.
					_player = Instantiate (planes [PlayerPrefs.GetInt("planeID")], Vector3.zero, Quaternion.identity) as GameObject;
					_player.GetComponent<MainPlane> ().joystick = _InLobby.transform.FindChild ("JoyStick").GetComponent<JoystickScript> ();
					_player.GetComponent<MainPlane> ().initialize (MainPlane.PlaneType.LobbyPlane);
					Camera.main.GetComponent<CamScript>().objectToFollow = _player.gameObject;
				}
				break;
			case HudState.InLobbyAsHost:
				_InLobbyAsHost.SetActive (true);

				//delete chat
				_InLobbyAsHost.transform.FindChild ("txt_chat").GetComponent<Text> ().text = "CHAT: \n";

				if (_player == null) {
					_player = Instantiate (planes[PlayerPrefs.GetInt("planeID")], Vector3.zero, Quaternion.identity) as GameObject;
					_player.GetComponent<MainPlane> ().joystick = _InLobbyAsHost.transform.FindChild ("JoyStick").GetComponent<JoystickScript> ();
					_player.GetComponent<MainPlane> ().initialize (MainPlane.PlaneType.LobbyPlane);
					Camera.main.GetComponent<CamScript>().objectToFollow = _player.gameObject;
				}
				break;
			case HudState.SearchingLobby:
				_SearchLobby.SetActive (true);
				break;
			case HudState.InGame:
				break;
		}
	}

	/**
	* Destroys all objects which are only active in lobby.
	*/
	private void clearLobbyObjects()
	{
		if (_player != null) 
		{
			Destroy (_player.gameObject);
			_player = null;
		}

		if (_networkPlayers.Count != 0) 
		{
			for(int i = 0; i < _networkPlayers.Count; i++)
			{
				Destroy(_networkPlayers[i].gameObject);
			}
			_networkPlayers.Clear();
		}
	}


	private void handleNetworkEvents()
	{
		//loop through all event
		for (int i = client.networkevents.Count-1; i >= 0; i--)
		{
			switch (client.networkevents [i].type) 
			{
				case MyNetworkEvent.MyNetworkEventType.LobbyTerminated:
					// Only a non-host client reacts: it clears the planes, asks again for the
					// lobby list and moves the menu to index 0. The event is removed whatever the
					// state.
					if (_hudState == HudState.InLobby)
					{
						clearLobbyObjects();
						print("Lobby Terminated!");
						client.SendSocketOpenLobbyList();

						//show main menu with back key
						GameObject.Find("PresentationMenuManager").GetComponent<MenuManager>().ShowBackground();
						GameObject.Find("PresentationMenuManager").GetComponent<MenuManager>().MoveMenuTo(0);

					}
					client.networkevents.Remove(client.networkevents[i]);
					break;

				case MyNetworkEvent.MyNetworkEventType.OpenLobbyListRefreshed:
					print("Lobbylist refreshed!");
					refreshOpenLobbyList();
					client.networkevents.Remove(client.networkevents[i]);
					break;

				case MyNetworkEvent.MyNetworkEventType.LobbyClientsRefreshed:
					handleNetworkPlayer();
					client.networkevents.Remove(client.networkevents[i]);
					break;


				case MyNetworkEvent.MyNetworkEventType.LobbyInfoRefreshed:
					// LobbyInfoRefreshed only logs; the host panel text reads currentLobby
					// directly in hudUpdate.
					print(client.currentLobby.name + " " + client.currentLobby.connections + "/" + client.currentLobby.maxConnections);
					client.networkevents.Remove(client.networkevents[i]);
					break;


				case MyNetworkEvent.MyNetworkEventType.LobbyMessage:
					// The list is read from its end, so with [A, B] queued the chat shows B and
					// then A. In any state other than InLobby the text goes to the host panel.
					for(int y = client.lobbyMessages.Count -1; y >= 0; y--)
					{
						if(_hudState == HudState.InLobby)
						{
							Text t = _InLobby.transform.FindChild ("txt_chat").GetComponent<Text> ();
                            t.text += client.lobbyMessages[y].message + "\n";
						}
						else
						{
							Text t = _InLobbyAsHost.transform.FindChild ("txt_chat").GetComponent<Text> ();
							t.text += client.lobbyMessages[y].message + "\n";
						}
						// Each message is removed once it is shown so it is not appended again on
						// a later event.
						client.lobbyMessages.Remove( client.lobbyMessages[y]);
					}
					client.networkevents.Remove(client.networkevents[i]);
					break;

				case MyNetworkEvent.MyNetworkEventType.ChatMessage:
					for(int y = client.chatMessages.Count -1; y >= 0; y--)
					{
						if(_hudState == HudState.InLobby)
						{
							Text t = _InLobby.transform.FindChild ("txt_chat").GetComponent<Text> ();
							t.text += client.chatMessages[y].sender +": "+ client.chatMessages[y].message + "\n";
						}
						else
						{
							Text t = _InLobbyAsHost.transform.FindChild ("txt_chat").GetComponent<Text> ();
							t.text += client.chatMessages[y].sender +": "+ client.chatMessages[y].message + "\n";
						}
						client.chatMessages.Remove( client.chatMessages[y]);
					}
					client.networkevents.Remove(client.networkevents[i]);
					break;

				case MyNetworkEvent.MyNetworkEventType.ServerShutdown:
					// Going to Waiting also destroys the local and remote planes.
					changeHudState(HudState.Waiting);
					print("Lost connection to Server!");
					client.networkevents.Remove(client.networkevents[i]);
					break;


				case MyNetworkEvent.MyNetworkEventType.GameInfo:
					GameObject.Find("PresentationMenuManager").GetComponent<MenuManager>().pnlTransition.SetActive(true);
					GameObject.Find("PresentationMenuManager").GetComponent<MenuManager>().pnlTransition.GetComponent<TransitionClouds>().FadeIn();
					// Invoke calls by method name, so this string must match
					// InvokeLoadMultiplayer. The 0.75 s delay gives the cloud fade time to run
					// before the scene changes.
					Invoke("InvokeLoadMultiplayer", 0.75f);
					client.networkevents.Remove(client.networkevents[i]);
					break;
			}


		}
	}

	public void InvokeLoadMultiplayer()
	{
		// The scene name must be in the build settings for the load to succeed.
		Application.LoadLevel("MultiplayerGame");
	}

	/**
	* Manages all network players.
	* Instantianes all new clients and updates positions, destroys not existing clients
	*/
	private void handleNetworkPlayer()
	{
		GameObject temp;

		//check all
		for (int i = 0; i < client.currentLobby.clients.GetLength(0); i++) 
		{
			// The local client's own entry is skipped because its plane is _player.
			if (client.currentLobby.clients [i].clientId != client.clientId) 
			{
				temp = getNetworkPlayer(client.currentLobby.clients[i].clientId);

				//if network player doesnt exists instantiate
				if (temp != null)
				{
					temp.GetComponent<MainPlane>().updatePosition(new Vector3(client.currentLobby.clients[i].posX, client.currentLobby.clients[i].posY, client.currentLobby.clients[i].posZ));
				}
				else
				{
					// planeId indexes planes, so it must be within the array's length.
					temp = Instantiate (planes[ client.currentLobby.clients[i].planeId], new Vector3(client.currentLobby.clients[i].posX, client.currentLobby.clients[i].posY, client.currentLobby.clients[i].posZ), Quaternion.identity) as GameObject;
					temp.GetComponent<MainPlane>().initialize(MainPlane.PlaneType.NetworkPlane);
					temp.GetComponent<MainPlane>().updatePosition(new Vector3(client.currentLobby.clients[i].posX, client.currentLobby.clients[i].posY, client.currentLobby.clients[i].posZ));
					// Setting clientId lets getNetworkPlayer find this plane on the next refresh
					// and lets the removal loop below keep it.
					temp.GetComponent<MainPlane>().clientId = client.currentLobby.clients[i].clientId;
					_networkPlayers.Add(temp);
				}
			}
		}

		//update owner
		if (client.currentLobby.owner.clientId != client.clientId && client.currentLobby.owner.clientId != -1) 
		{
			temp = getNetworkPlayer(client.currentLobby.owner.clientId);
			
			//if network player doesnt exists instantiate
			if (temp != null)
			{
				temp.GetComponent<MainPlane>().updatePosition(new Vector3(client.currentLobby.owner.posX, client.currentLobby.owner.posY, client.currentLobby.owner.posZ));
			}
			else
			{
				temp = Instantiate (planes[client.currentLobby.owner.planeId], new Vector3(client.currentLobby.owner.posX, client.currentLobby.owner.posY, client.currentLobby.owner.posZ), Quaternion.identity) as GameObject;
				temp.GetComponent<MainPlane>().initialize(MainPlane.PlaneType.NetworkPlane);
				temp.GetComponent<MainPlane>().updatePosition(new Vector3(client.currentLobby.owner.posX, client.currentLobby.owner.posY, client.currentLobby.owner.posZ));
				temp.GetComponent<MainPlane>().clientId = client.currentLobby.owner.clientId;
				_networkPlayers.Add(temp);
			}
		}
	

		//delete not exisiting objects
		for (int i = _networkPlayers.Count-1; i >= 0; i--)
		{
			if(_networkPlayers[i].GetComponent<MainPlane>().clientId != client.clientId 
			   && !client.clientExistInLobby(_networkPlayers[i].GetComponent<MainPlane>().clientId))
			{
				Destroy(_networkPlayers[i].gameObject);
				_networkPlayers.Remove(_networkPlayers[i]);
			}
		}
	}

	/// <summary>
	/// Linear search that returns the first plane with this clientId, or null when none matches.
	/// </summary>
	private GameObject getNetworkPlayer(int clientId)
	{
		for (int i = 0; i < _networkPlayers.Count; i++) 
		{
			if(_networkPlayers[i].GetComponent<MainPlane>().clientId == clientId)
			{
				return _networkPlayers[i];
			}
		}
		return null;
	}

	/**
	* This method manages the hud.
	*/
	private void hudUpdate()
	{
		switch (_hudState) 
		{
			case HudState.InLobby:
				//update hud texts and depending on connection status
				if (client.clientState == ClientScript.ClientState.InLobby)
				{
					_InLobby.transform.FindChild("txt_lobbyinfo").GetComponent<Text>().text = "WAITING TILL THE GAME STARTS";

					//send position updates if we are in lobby
					if (_timeSinceLastPositionUpdate >= _sendRate)
					{
						// _player exists here because entering InLobby spawned it.
						client.SendSocketLobbyPositionUpdate(_player.transform.position);
						_timeSinceLastPositionUpdate = 0;
					}

				}
				else
				{

				}
				break;
			case HudState.InLobbyAsHost:
				//handle lobby text infos
				if (client.clientState == ClientScript.ClientState.InLobbyAsHost)
				{
					_InLobbyAsHost.transform.FindChild("txt_lobbyinfo").GetComponent<Text>().text = "This is your lobby\n";
					_InLobbyAsHost.transform.FindChild("txt_lobbyinfo").GetComponent<Text>().text += "Connections: " + client.currentLobby.connections +"/" + client.currentLobby.maxConnections;

					//send position updates if we are in lobby
					if (_timeSinceLastPositionUpdate >= _sendRate)
					{
						client.SendSocketLobbyPositionUpdate(_player.transform.position);
						_timeSinceLastPositionUpdate = 0;
					}

					// Only the host state sends chat on the Return key; in InLobby chat goes out
					// only through the button.
					if(Input.GetKeyDown(KeyCode.Return))
					{
						sendLobbyHostChatMessage();
					}
				}
				else
				{
					_InLobbyAsHost.transform.FindChild("txt_lobbyinfo").GetComponent<Text>().text = "WAITING FOR LOBBY INFORMATIONS";
				}
			
				break;
			case HudState.SearchingLobby:
				break;
			case HudState.InGame:
				break;
		}

		// The timer also grows outside lobby states, so the first check after entering a lobby
		// sends at once.
		_timeSinceLastPositionUpdate += Time.deltaTime;
	}


	#region Button Click Methods

	/**
	* Method for button click. Sends a chat message.
	*/
	public void sendLobbyChatMessage()
	{
		// The check reads the input's child "Text" label, not InputField.text; an empty label
		// sends nothing.
		if (_InLobby.transform.FindChild ("inp_chat").FindChild ("Text").GetComponent<Text> ().text != string.Empty) 
		{
			client.SendSocketLobbyChatMessage(_InLobby.transform.FindChild ("inp_chat").FindChild ("Text").GetComponent<Text> ().text, client.name);
			// The field is cleared and focused again so the next line can be typed straight away.
			_InLobby.transform.FindChild("inp_chat").GetComponent<InputField>().text = string.Empty;
            _InLobby.transform.FindChild("inp_chat").GetComponent<InputField>().Select();
			_InLobby.transform.FindChild("inp_chat").GetComponent<InputField>().ActivateInputField();
        }
	}

	/**
	* Method for button click. Sends a chat message in lobby as lobby owner.
	*/
	public void sendLobbyHostChatMessage()
	{

		// Same flow as sendLobbyChatMessage, but on the host panel; it is also called from
		// hudUpdate on Return.
		if (_InLobbyAsHost.transform.FindChild ("inp_chat").FindChild ("Text").GetComponent<Text> ().text != string.Empty) 
		{
			client.SendSocketLobbyChatMessage(_InLobbyAsHost.transform.FindChild ("inp_chat").FindChild ("Text").GetComponent<Text> ().text, client.name);
			_InLobbyAsHost.transform.FindChild("inp_chat").GetComponent<InputField>().text = string.Empty;
			_InLobbyAsHost.transform.FindChild("inp_chat").GetComponent<InputField>().Select();
			_InLobbyAsHost.transform.FindChild("inp_chat").GetComponent<InputField>().ActivateInputField();
		}
	}

	/**
	* Method for button click. Goes back in main menu.
	*/
	public void showHudWaiting()
	{
		changeHudState (HudState.Waiting);
	}
	
	/**
	* Method for button click. Search an open lobby.
	*/
	public void searchLobbies()
	{
		// The list panel is shown right away; its buttons are filled in when
		// OpenLobbyListRefreshed arrives.
		changeHudState(HudState.SearchingLobby);
		client.SendSocketOpenLobbyList ();		
	}

	public void startGame()
	{
		client.SendSocketGameStarted ();
	}

	/**
	* Method for button click. Tries to join a lobby.
	*/
	public void joinLobby(int lobbyId)
	{
		// The panel and local plane appear before the server answers. The client info update is
		// sent before the join request.
		changeHudState (HudState.InLobby);
		client.SendSocketClientInfoUpdate ();
		client.SendSocketJoinLobby ( lobbyId );

	}

	/**
	* Method for button click. Closes lobby as lobby master
	**/
	public void closeLobby()
	{
		// Going to Waiting destroys all planes before the close request is sent.
		changeHudState (HudState.Waiting);
		client.SendSocketCloseLobby ();
	}

	/**
	* Method for button click. Leaves lobby as client.
	**/
	public void leaveLobby()
	{
		changeHudState (HudState.Waiting);
		client.SendSocketLeaveLobby ();
	}

	/**
	* Method for button click. Tries to create lobby.
	**/
	public void createLobby()
	{
		// The host panel shows "WAITING FOR LOBBY INFORMATIONS" until clientState becomes
		// InLobbyAsHost.
		changeHudState (HudState.InLobbyAsHost);
		client.SendSocketClientInfoUpdate ();
		client.SendSocketCreateLobby ("Lobbyname");
	}

	#endregion

	/**
	* Destroys all displayed open lobbys an recreates it with actual data.
	*/
	private void refreshOpenLobbyList()
	{
		//destroy existing lobby objects
		for (int i = 0; i < _openLobbyListObjects.Count; i++)
		{
			Destroy(_openLobbyListObjects[i].gameObject);
		}
		_openLobbyListObjects.Clear ();

		//show updated informations
		for (int i = 0; i < client.openLobbies.Count; i++)
		{
			//instantiate new items
			_openLobbyListObjects.Add(Instantiate(btnPrefab, Vector3.zero, Quaternion.identity) as GameObject);
			_openLobbyListObjects[i].transform.SetParent(_SearchLobby.transform);
			// Buttons are spaced 40 apart and shifted down by count*20. For example, 3 lobbies
			// give y = -60, -20 and 20.
			_openLobbyListObjects[i].transform.localPosition = new Vector3(0, i*40-client.openLobbies.Count*20, 0);

            //assign button
            int tempLobbyId = client.openLobbies[i].lobbyId;
			// The id is copied into tempLobbyId before this line so each listener keeps its own
			// lobby. Capturing i would give every button the value i has after the loop ends.
			_openLobbyListObjects[i].GetComponent<Button>().onClick.AddListener(() => {joinLobby(tempLobbyId);});

            //change lobby info txt
            _openLobbyListObjects[i].transform.FindChild("Text").GetComponent<Text>().text = "Name: " + client.openLobbies[i].name + " " + client.openLobbies[i].connections + "/" + client.openLobbies[i].maxConnections;
		}
	}
}
