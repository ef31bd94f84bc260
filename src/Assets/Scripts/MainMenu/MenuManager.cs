/*
 * Drives the main menu. Button handlers set slide targets, panel visibility and the player's
 * level, mode, checkpoint and time choices. Update eases a scroll container vertically and the
 * game-options panel horizontally toward their targets. Choices are written into the persistent
 * LevelToLoad object before the Game scene loads behind a cloud fade-in. Play either joins a
 * specially named open lobby through the client or starts a default single-player race.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour {
	public GameObject scrollContent;
	/// <summary>
	/// Looked up by name in Start, so a LevelToLoad object must already exist in this scene.
	/// </summary>
	LevelToLoad _levelToLoad;
	Vector3 _targetPosition = Vector3.zero;
	Vector3 _gameOptionsTargetPosition = Vector3.zero;
	bool _moving;
	bool _gameOptionsMoving;
	public GameObject pnlSingleplayer;
	public GameObject pnlMultiplayer;
	public GameObject pnlSettings;
	public GameObject pnlCustomisations;
	public GameObject pnlAbout;
	public GameObject pnlGameOptions;
	public GameObject pnlRaceOptions;
	public GameObject pnlTimeAttackOptions;
	public GameObject pnlSurvivalOptions;
	public GameObject txt_playtime;
	public GameObject txt_checkpoints;
	public GameObject pnlTransition;
	public GameObject pnlBackground;

	// Use this for initialization
	void Start () {
		_levelToLoad = GameObject.Find ("LevelToLoad").GetComponent<LevelToLoad> ();
	}

	// Update is called once per frame
	void Update () {
		if (_moving) {
			// Covers 12% of the remaining distance each frame, so the slide speed depends on frame
			// rate and slows near the end.
			scrollContent.GetComponent<RectTransform>().localPosition = Vector3.Slerp(scrollContent.GetComponent<RectTransform>().localPosition, _targetPosition, 0.12f);
			
			// Ends when the rounded y equals the target, then snaps exactly onto it. Only y is
			// compared because menu targets always have x and z of zero.
			if(Mathf.Round(scrollContent.GetComponent<RectTransform>().localPosition.y) == _targetPosition.y) {
				_moving = false;
				scrollContent.GetComponent<RectTransform>().localPosition = _targetPosition;
			}
		}
		
		if (_gameOptionsMoving) {
			pnlGameOptions.GetComponent<RectTransform>().localPosition = Vector3.Slerp(pnlGameOptions.GetComponent<RectTransform>().localPosition, _gameOptionsTargetPosition, 0.12f);

			// Same rule on x for the options panel, whose targets here are 191 (open) and 610
			// (closed).
			if(Mathf.Round(pnlGameOptions.GetComponent<RectTransform>().localPosition.x) == _gameOptionsTargetPosition.x) {
				_gameOptionsMoving = false;
				pnlGameOptions.GetComponent<RectTransform>().localPosition = _gameOptionsTargetPosition;
			}
		}

		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit ();		
		}
	}

	/// <summary>
	/// Stores the mode and shows only its options panel: 0 is race, 1 is time attack, 2 is
	/// survival. Survival also fixes play time at 30 s and reward time at 5 s. Other numbers only
	/// store the mode.
	/// </summary>
	public void SelectGameMode(int gameMode = 0)
	{
		_levelToLoad.gameMode = gameMode;
		switch (gameMode) {
		case (0):
			pnlRaceOptions.SetActive(true);
			pnlTimeAttackOptions.SetActive(false);
			pnlSurvivalOptions.SetActive(false);
			txt_checkpoints.GetComponent<UnityEngine.UI.Text>().text = _levelToLoad.destinationAmount.ToString();
			break;
		case (1):
			pnlRaceOptions.SetActive(false);
			pnlTimeAttackOptions.SetActive(true);
			pnlSurvivalOptions.SetActive(false);
			// playTime / 60 is integer division, so 90 shows "1:30" and 120 shows "2:0", which the
			// check below pads to "2:00".
			txt_playtime.GetComponent<UnityEngine.UI.Text>().text = (Mathf.FloorToInt(_levelToLoad.playTime / 60)).ToString() + ":" + (_levelToLoad.playTime - (Mathf.RoundToInt(_levelToLoad.playTime / 60) * 60)).ToString();
			if (_levelToLoad.playTime - (Mathf.RoundToInt(_levelToLoad.playTime / 60) * 60) == 0)
			{
				txt_playtime.GetComponent<UnityEngine.UI.Text>().text = txt_playtime.GetComponent<UnityEngine.UI.Text>().text + "0";
			}
			break;
		case (2):
			pnlRaceOptions.SetActive(false);
			pnlTimeAttackOptions.SetActive(false);
			pnlSurvivalOptions.SetActive(true);
			_levelToLoad.survivalRewardTime = 5;
			_levelToLoad.playTime = 30;
			break;
		}
	}

	/// <summary>
	/// Adds a signed step and clamps the checkpoint count to 1..99 before showing it; for example,
	/// 98 + 5 becomes 99.
	/// </summary>
	public void SetCheckpointAmount(int value = 0)
	{
		_levelToLoad.destinationAmount += value;
		if (_levelToLoad.destinationAmount <= 1)
		{
			_levelToLoad.destinationAmount = 1;
		}
		if (_levelToLoad.destinationAmount >= 99)
		{
			_levelToLoad.destinationAmount = 99;
		}
		txt_checkpoints.GetComponent<UnityEngine.UI.Text>().text = _levelToLoad.destinationAmount.ToString();
	}

	/// <summary>
	/// Adds signed seconds and clamps the time-attack length to 30..300, then redraws it the same
	/// way as SelectGameMode; 290 + 30 becomes 300, shown as "5:00".
	/// </summary>
	public void SetTimeAttackTime(int value = 0)
	{
		_levelToLoad.playTime += value;
		if (_levelToLoad.playTime <= 30)
		{
			_levelToLoad.playTime = 30;
		}
		if (_levelToLoad.playTime >= 300)
		{
			_levelToLoad.playTime = 300;
		}
		txt_playtime.GetComponent<UnityEngine.UI.Text>().text = (Mathf.FloorToInt(_levelToLoad.playTime / 60)).ToString() + ":" + (_levelToLoad.playTime - (Mathf.RoundToInt(_levelToLoad.playTime / 60) * 60)).ToString();
		if (_levelToLoad.playTime - (Mathf.RoundToInt(_levelToLoad.playTime / 60) * 60) == 0)
		{
			txt_playtime.GetComponent<UnityEngine.UI.Text>().text = txt_playtime.GetComponent<UnityEngine.UI.Text>().text + "0";
		}
	}

	/// <summary>
	/// The scene load waits 0.8 s so the cloud fade-in plays first.
	/// </summary>
	public void StartGame()
	{
		pnlTransition.SetActive (true);
		pnlTransition.GetComponent<TransitionClouds> ().FadeIn ();
		Invoke ("LoadLevelGame", 0.8f);
	}

	private void LoadLevelGame()
	{
		Application.LoadLevel ("Game");
	}

	public void ShowSinglePlayerLevelOverview()
	{
		pnlSingleplayer.SetActive(true);
		pnlMultiplayer.SetActive (false);
		pnlSettings.SetActive (false);
		pnlAbout.SetActive (false);
		MoveMenuTo (450);
	}

	public void ShowMultiPlayerLevelOverview()
	{
		pnlSingleplayer.SetActive(false);
		pnlMultiplayer.SetActive (true);
		pnlMultiplayer.GetComponent<UnityEngine.UI.Mask> ().enabled = false;
		pnlSettings.SetActive (false);
		pnlCustomisations.SetActive (false);
		pnlAbout.SetActive (false);
		MoveMenuTo (450);
	}

	public void ShowSkinSelectionOverview()
	{
		pnlSingleplayer.SetActive (false); 
		pnlMultiplayer.SetActive (false); 
		pnlSettings.SetActive (true); 
		pnlAbout.SetActive (false); 
		MoveMenuTo (450);
	}

	public void CloseGameOptions()
	{
		MoveGameOptionsTo (610);
	}

	/// <summary>
	/// Picking a level resets the mode to race and slides the options panel in to x = 191.
	/// </summary>
	public void SelectLevel(int levelID = 0)
	{
		_levelToLoad.levelID = levelID;
		_levelToLoad.gameMode = 0;
		pnlRaceOptions.SetActive(true);
		pnlTimeAttackOptions.SetActive(false);
		pnlSurvivalOptions.SetActive(false);
		MoveGameOptionsTo (191);
	}

	public void MoveMenuTo(int yPos = 0) {
		_targetPosition = new Vector3(0, yPos, 0);
		_moving = true;
	}

	public void MoveGameOptionsTo(int xPos = 0) {
		_gameOptionsTargetPosition = new Vector3(xPos, 0, 0);
		_gameOptionsMoving = true;
	}

	/// <summary>
	/// Flips between EN and NL only. Any other stored value is left as it is, and no swap event is
	/// raised here.
	/// </summary>
	public void ToggleLanguage()
	{
		if (PlayerPrefs.GetString ("Language") == "EN") {
			PlayerPrefs.SetString ("Language", "NL");
		} else if (PlayerPrefs.GetString ("Language") == "NL") {
			PlayerPrefs.SetString ("Language", "EN");			
		}
	}

	public void HideBackground()
	{
		pnlBackground.SetActive (false);
	}

	public void ShowBackground()
	{
		pnlBackground.SetActive (true);
	}

	public void ShowSettings()
	{
		pnlSettings.SetActive (true);
		pnlCustomisations.SetActive (false);
		pnlAbout.SetActive (false);
	}

	public void ShowCustomisations()
	{
		pnlSettings.SetActive (false);
		pnlCustomisations.SetActive (true);
		pnlCustomisations.transform.FindChild("pnlPlanes").FindChild("pnlPlaneButtons").GetComponent<PlaneLoader> ().setPlaneId (PlayerPrefs.GetInt ("planeID"));
		pnlAbout.SetActive (false);
	}

	public void ShowAbout()
	{
		pnlAbout.SetActive (true);
		pnlSettings.SetActive (false);
		pnlCustomisations.SetActive (false);
	}

	/// <summary>
	/// Joins the first open lobby only when its name matches; otherwise it starts a level-0 race
	/// with 10 destinations. The lobby path sends client info and fades in, switches to the
	/// multiplayer overview at 0.8 s, and joins at 1.2 s.
	/// </summary>
	public void Play()
	{
		ClientScript client = GameObject.Find ("Client").GetComponent<ClientScript>();
		if (client.openLobbies.Count > 0 && client.openLobbies[0].name == "Gamification Presentation") {
			client.SendSocketClientInfoUpdate();
			pnlTransition.SetActive (true);
			pnlTransition.GetComponent<TransitionClouds> ().FadeIn ();
			Invoke ("InvokeMultiplayerFade", 0.8f);
			Invoke ("InvokeLobbyJoin", 1.2f);
		} else {
			_levelToLoad.levelID = 0;
			_levelToLoad.destinationAmount = 10;
			_levelToLoad.gameMode = 0;
			StartGame();
		}
	}

	public void InvokeMultiplayerFade(){
		ShowMultiPlayerLevelOverview ();
		HideBackground ();
	}

	public void InvokeLobbyJoin()
	{
		pnlTransition.GetComponent<TransitionClouds> ().FadeOut ();
		ClientScript client = GameObject.Find ("Client").GetComponent<ClientScript>();
		// openLobbies[0] is read again here, so the list must still hold that lobby 1.2 s after
		// Play checked it.
		client.SendSocketJoinLobby(client.openLobbies[0].lobbyId);
		GameObject.Find ("Canvas").GetComponent<ClientHUD> ().changeHudState (ClientHUD.HudState.InLobby);
	}

	public void OpenURL(string url)
	{
		Application.OpenURL (url);
	}
}
