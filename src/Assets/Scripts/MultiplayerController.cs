/*
 * Drives the client side of a networked multiplayer round. Each frame it drains the events queued
 * on the ClientScript found on the "Client" object and moves its own GameState through Countdown,
 * Running and Ended, streaming the local plane's position to the server while Running. Countdown
 * spawns the local plane and hands it to the MultiplayerGameManager, whose StartGame and startGame
 * calls drive the HUD and destinations. GameClientsRefreshed spawns or moves one plane per remote
 * client, matched by clientId. GameEndScore ranks the shared client array in place and fills the
 * end-screen panel with score rows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MultiplayerController : MonoBehaviour {

    public enum GameState { Running, Ended, Countdown, Waiting}
    /// <summary>
    /// Starts as Waiting and only network events change it. Update acts only in Running; Waiting,
    /// Countdown and Ended do nothing there.
    /// </summary>
    private GameState _state = GameState.Waiting;
    private ClientScript _client;

    public GameObject playerPrefab;
    private GameObject _player;

    /// <summary>
    /// Remote planes spawned by handleNetworkPlayer and searched by getNetworkPlayer through
    /// MainPlane.clientId; entries are only ever added.
    /// </summary>
    private List<GameObject> _networkPlayers;
    /// <summary>
    /// Minimum number of seconds between two position sends while Running.
    /// </summary>
    private float _sendRate = 0.03f;
    /// <summary>
    /// Grows every frame in every state and is reset to zero only after a send.
    /// </summary>
    private float _timeSinceLastPositionUpdate;

    public MultiplayerGameManager manager;

    /// <summary>
    /// Plane prefabs indexed by plane id. The same array serves the local plane (PlayerPrefs
    /// "planeID"), remote planes (planeId from the server) and the end-screen images, so every id
    /// used must lie inside it.
    /// </summary>
    public GameObject[] planes;
    /// <summary>
    /// Score row prefab whose children txt_Place, txt_PlayerName, txt_Score, txt_Time and img_Plane
    /// are looked up by name when rows are built.
    /// </summary>
    public GameObject prefabScorePanel;

    void Start() {
        _client = GameObject.Find("Client").GetComponent<ClientScript>();
        _networkPlayers = new List<GameObject>();

        // ResetValues reads controller.client.currentGame through this component's client
        // property, so _client must already be assigned above.
        manager.ResetValues();
    }

    void Update() {
        _timeSinceLastPositionUpdate += Time.deltaTime;

        // Events are drained only while connected; otherwise they stay queued on the client.
        if(_client.connected) {
            handleNetworkEvents();
        }

        switch(_state) {
            case GameState.Waiting:
                break;
            case GameState.Countdown:                
                break;
            case GameState.Running:
                // Because the timer keeps growing outside Running, the first send happens on the
                // first Running frame. Resetting to zero rather than subtracting drops leftover
                // time: at 60 fps (about 0.0167 s a frame) the check passes every second frame,
                // roughly every 0.033 s.
                if(_timeSinceLastPositionUpdate >= _sendRate) {
                    // Relies on _player, which only the GameStartCountdown case creates.
                    _client.SendSocketGamePositionUpdate(_player.transform.position);
                    _timeSinceLastPositionUpdate = 0;
                }
                break;
            case GameState.Ended:
                break;
        }
    }

    private void handleNetworkEvents() {     
        // Walks backwards so that removing the handled entry at the end of each pass doesn't shift
        // entries still to be visited; events are therefore handled from the last queued to the
        // first.
        for(int i = _client.networkevents.Count-1; i >= 0; i--) {
            switch(_client.networkevents[i].type) {
                case MyNetworkEvent.MyNetworkEventType.GameStartCountdown:
                    // The local plane is spawned at the origin from the plane the player picked,
                    // stored under the "planeID" preference.
                    _player = Instantiate(planes[PlayerPrefs.GetInt("planeID")], Vector3.zero, Quaternion.identity) as GameObject;
                    _player.GetComponent<MainPlane>().initialize(MainPlane.PlaneType.MultiplayerPlane);
                    Camera.main.GetComponent<CamScript>().objectToFollow = _player.gameObject;
                    manager.plane = _player;
                    // StartGame (capital S) builds the destination list and starts the countdown
                    // panel; the GameStarted case later calls startGame to activate the first
                    // target.
                    manager.StartGame();

                    _state = GameState.Countdown;
                    break;
                case MyNetworkEvent.MyNetworkEventType.GameEnded:
                        _state = GameState.Ended;
                        print("game ended");                    
                    break;
                case MyNetworkEvent.MyNetworkEventType.GameStarted:
                    _state = GameState.Running;
                    // startGame switches the manager to its playing state and activates the first
                    // destination.
                    manager.startGame();
                    break;
                case MyNetworkEvent.MyNetworkEventType.GameEndScore:
                    // EndGame switches the manager to its end state and shows pnlResume, whose
                    // pnlEndScreen child receives the rows built below.
                    manager.EndGame();
                    
                    GameObject panel = manager.pnlResume.transform.FindChild("pnlEndScreen").gameObject;

                    // Two stable bubble sorts run in place on the shared array: first by posX
                    // ascending, then by score descending, so equal scores keep the lower posX
                    // first. For example, A(300, posX 12), B(300, 9) and C(500, 20) become B, A,
                    // C, then C, B, A.
                    sortClientsTime(_client.currentGame.clients);
                    sortClientsScore(_client.currentGame.clients);

                    // With more than four clients only four rows are shown: the top four, or, when
                    // the local client isn't among them, the top three plus its own row.
                    if (_client.currentGame.clients.GetLength(0) > 4)
                    {
                        bool isInTop4 = false;
                        for (int j = 0; j < 4; j++)
                        {
                            if (_client.currentGame.clients[j].clientId == _client.clientId)
                            {
                                isInTop4 = true;
                            }
                        }

                        if (!isInTop4)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                GameObject obj = Instantiate(prefabScorePanel, Vector3.zero, Quaternion.identity) as GameObject;
                                
                                /* TXT place */
                                obj.transform.FindChild("txt_Place").GetComponent<Text>().text = (j + 1) + ".";
                                
                                /* TXT player */
                                obj.transform.FindChild("txt_PlayerName").GetComponent<Text>().text = _client.currentGame.clients[j].name;
                                
                                /* TXT score */
                                obj.transform.FindChild("txt_Score").GetComponent<Text>().text = "" + _client.currentGame.clients[j].score;
                                
                                /* TXT Time */
                                if (_client.currentGame.clients[j].posX != 99999)
                                {
                                    // The time column shows the client's posX as text; the else
                                    // branch shows "N/A" when posX equals 99999.
                                    obj.transform.FindChild("txt_Time").GetComponent<Text>().text = "" + (_client.currentGame.clients[j].posX);
                                }
                                else
                                {
                                    obj.transform.FindChild("txt_Time").GetComponent<Text>().text = "N/A";
                                }

                                /* IMG Plane */
                                obj.transform.FindChild("img_Plane").GetComponent<Image>().sprite = planes[_client.currentGame.clients[j].planeId].GetComponent<MainPlane>().planeMainImage;

                                /* Set parent and position */
                                obj.transform.SetParent(panel.transform);
                                // Rows step down 40 units from y = 50: 50, 10 and -30 for the
                                // three shown here.
                                obj.transform.localPosition = new Vector3(0, 50 - (j * 40), 0);
                                obj.transform.localScale = new Vector3(1, 1, 1);
                            }
                            
                            ClientData data = null;
                            int dataRank = 0;

                            // Finds the local client's rank as its 1-based index in the sorted
                            // array. If it appears more than once, the last match wins.
                            for (int j = 0; j < _client.currentGame.clients.GetLength(0); j++)
                            {
                                if (_client.currentGame.clients[j].clientId == _client.clientId)
                                {
                                    data = _client.currentGame.clients[j];

                                    dataRank = j + 1;
                                }
                            }

                            GameObject userObject = Instantiate(prefabScorePanel, Vector3.zero, Quaternion.identity) as GameObject;

                            /* TXT place */
                            userObject.transform.FindChild("txt_Place").GetComponent<Text>().text = (dataRank) + ".";

                            /* TXT player */
                            userObject.transform.FindChild("txt_PlayerName").GetComponent<Text>().text = data.name;

                            /* TXT score */
                            userObject.transform.FindChild("txt_Score").GetComponent<Text>().text = "" + data.score;

                            /* TXT Time */
                            if (data.posX != 99999)
                            {
                                userObject.transform.FindChild("txt_Time").GetComponent<Text>().text = "" + (data.posX);
                            }
                            else
                            {
                                userObject.transform.FindChild("txt_Time").GetComponent<Text>().text = "N/A";
                            }

                            /* IMG Plane */
                            userObject.transform.FindChild("img_Plane").GetComponent<Image>().sprite = planes[data.planeId].GetComponent<MainPlane>().planeMainImage;

                            /* Set parent and position */
                            userObject.transform.SetParent(panel.transform);
                            // The local row takes the fourth slot (50 - 3 * 40 = -70) but shows
                            // its real rank, e.g. "7.".
                            userObject.transform.localPosition = new Vector3(0, -70, 0);
                            userObject.transform.localScale = new Vector3(1, 1, 1);
                        }
                        else
                        {
                            // The local client is in the top four, so exactly the first four
                            // sorted clients are shown at y = 50, 10, -30 and -70.
                            for (int j = 0; j < 4; j++)
                            {
                                GameObject obj = Instantiate(prefabScorePanel, Vector3.zero, Quaternion.identity) as GameObject;

                                /* TXT place */
                                obj.transform.FindChild("txt_Place").GetComponent<Text>().text = (j + 1) + ".";

                                /* TXT player */
                                obj.transform.FindChild("txt_PlayerName").GetComponent<Text>().text = _client.currentGame.clients[j].name;
                                
                                /* TXT score */
                                obj.transform.FindChild("txt_Score").GetComponent<Text>().text = "" + _client.currentGame.clients[j].score;
                                
                                /* TXT Time */
                                if (_client.currentGame.clients[j].posX != 99999)
                                {
                                    obj.transform.FindChild("txt_Time").GetComponent<Text>().text = "" + (_client.currentGame.clients[j].posX);
                                }
                                else
                                {
                                    obj.transform.FindChild("txt_Time").GetComponent<Text>().text = "N/A";
                                }

                                /* IMG Plane */
                                obj.transform.FindChild("img_Plane").GetComponent<Image>().sprite = planes[_client.currentGame.clients[j].planeId].GetComponent<MainPlane>().planeMainImage;

                                /* Set parent and position */
                                obj.transform.SetParent(panel.transform);
                                obj.transform.localPosition = new Vector3(0, 50 - (j * 40), 0);
                                obj.transform.localScale = new Vector3(1, 1, 1);
                            }
                        }
                    }
                    else
                    {
                        // Four or fewer clients: one row per client, so every rank is shown.
                        for (int j = 0; j < _client.currentGame.clients.GetLength(0); j++)
                        {
                            GameObject obj = Instantiate(prefabScorePanel, Vector3.zero, Quaternion.identity) as GameObject;

                            /* TXT place */
                            obj.transform.FindChild("txt_Place").GetComponent<Text>().text = (j + 1) + ".";

                            /* TXT player */
                            obj.transform.FindChild("txt_PlayerName").GetComponent<Text>().text = _client.currentGame.clients[j].name;

                            /* TXT score */
                            obj.transform.FindChild("txt_Score").GetComponent<Text>().text = "" + _client.currentGame.clients[j].score;

                            /* TXT Time */
                            if (_client.currentGame.clients[j].posX != 99999)
                            {
                                obj.transform.FindChild("txt_Time").GetComponent<Text>().text = "" + (_client.currentGame.clients[j].posX);
                            }
                            else
                            {
                                obj.transform.FindChild("txt_Time").GetComponent<Text>().text = "N/A";
                            }

                            /* IMG Plane */
                            obj.transform.FindChild("img_Plane").GetComponent<Image>().sprite = planes[_client.currentGame.clients[j].planeId].GetComponent<MainPlane>().planeMainImage;

                            /* Set parent and position */
                            obj.transform.SetParent(panel.transform);
                            obj.transform.localPosition = new Vector3(0, 50 - (j * 40), 0);
                            obj.transform.localScale = new Vector3(1, 1, 1);
                        }
                    }
                    break;
                case MyNetworkEvent.MyNetworkEventType.GameClientsRefreshed:
                    handleNetworkPlayer();
                    break;                    
            }

            // Removes the entry by value after handling it, so each event is consumed once.
            _client.networkevents.Remove(_client.networkevents[i]);
        }    
    }

    private void sortClientsTime(ClientData[] array)
    {
        // After each pass the largest remaining posX has bubbled to the end, so n shrinks by one.
        // The loop stops after a pass with no swap; empty and one-element arrays stop after the
        // first pass.
        int n = array.GetLength(0);
        bool swapped;
        do
        {
            swapped = false;
            for (int j = 0; j < n - 1; j++)
            {
                if (array[j].posX > array[j + 1].posX)
                {
                    // swap  
                    ClientData temp = array[j + 1];
                    array[j + 1] = array[j];
                    array[j] = temp;
                    swapped = true;
                }
            }
            n = n - 1;
        } while (swapped);
    }

    private void sortClientsScore(ClientData[] array)
    {
        int n = array.GetLength(0);
        bool swapped;
        do
        {
            swapped = false;
            for (int j = 0; j < n - 1; j++)
            {
                // Same shape as sortClientsTime, but with < so that higher scores move to the
                // front.
                if (array[j].score < array[j + 1].score)
                {
                    // swap  
                    ClientData temp = array[j + 1];
                    array[j + 1] = array[j];
                    array[j] = temp;
                    swapped = true;
                }
            }
            n = n - 1;
        } while (swapped);
    }

    private void handleNetworkPlayer() {
        for(int i = 0; i < _client.currentGame.clients.GetLength(0); i++) {
            // Entries with clientId -1 are skipped, as is the local client, whose plane is moved
            // locally rather than from server data.
            if(_client.currentGame.clients[i].clientId != -1) {
                if(_client.currentGame.clients[i].clientId != _client.clientId) {
                    GameObject networkPlayer = getNetworkPlayer(_client.currentGame.clients[i].clientId);

                    if(networkPlayer != null) {
                        // An existing remote plane is moved to the reported posX, posY and posZ.
                        networkPlayer.GetComponent<MainPlane>().updatePosition(new Vector3(_client.currentGame.clients[i].posX, _client.currentGame.clients[i].posY, _client.currentGame.clients[i].posZ));
                    } else {
                        // Otherwise a plane is spawned from planes[planeId] at the reported
                        // position, marked NetworkPlane and given the clientId so that
                        // getNetworkPlayer finds it on the next refresh.
                        networkPlayer = Instantiate(planes[_client.currentGame.clients[i].planeId], new Vector3(_client.currentGame.clients[i].posX, _client.currentGame.clients[i].posY, _client.currentGame.clients[i].posZ), Quaternion.identity) as GameObject;
                        networkPlayer.GetComponent<MainPlane>().initialize(MainPlane.PlaneType.NetworkPlane);
                        networkPlayer.GetComponent<MainPlane>().updatePosition(new Vector3(_client.currentGame.clients[i].posX, _client.currentGame.clients[i].posY, _client.currentGame.clients[i].posZ));
                        networkPlayer.GetComponent<MainPlane>().clientId = _client.currentGame.clients[i].clientId;
                        _networkPlayers.Add(networkPlayer);
                    }
                }
            }
        }        
    }

    /// <summary>
    /// Linear scan that returns the first plane whose MainPlane.clientId matches, or null when none
    /// does.
    /// </summary>
    private GameObject getNetworkPlayer(int clientId) {
        for(int i = 0; i < _networkPlayers.Count; i++) {
            if(_networkPlayers[i].GetComponent<MainPlane>().clientId == clientId) {
                return _networkPlayers[i];
            }
        }
        return null;
    }

    public GameState gameState {
        get { return _state; }
    }

    public ClientScript client {
        get { return _client; }
    }
}
