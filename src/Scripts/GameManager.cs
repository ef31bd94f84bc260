using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Drives one single-player round through the STATE_ values, with Race, TimeAttack or Survival
/// rules taken from LevelToLoad.
/// </summary>
public class GameManager : MonoBehaviour {
	/// <summary>
	/// Must match the gameMode values stored in LevelToLoad.
	/// </summary>
	const int _mode_Race			 = 0;
	const int _mode_TimeAttack		 = 1;
	const int _mode_Survival		 = 2;
	
	/// <summary>
	/// Other scripts compare against these, e.g. destinations only react in STATE_PLAYING.
	/// </summary>
	public const int STATE_IDLE		 = 0;
	public const int STATE_STARTING	 = 1;
	public const int STATE_PLAYING	 = 2;
	public const int STATE_END		 = 3;
	public const int STATE_PAUSE	 = 4;
	
	public GameObject plane;			//Playerplane
	public GameObject[] planes;		//Array of vehicles
	float _startTimer;					//Timer for countdown
	
	public GameObject txtDestination;	//Text Box with flavor text
	public GameObject txtTimer;			//Remaining time text box
	public GameObject txtScore;			//Current score text box
	public GameObject txtCheckpoint;	//Text Box that indicates how many checkpoints the user has visited
	public GameObject txtVind;			//Introduction text
	public GameObject pnlPlaymode;		//Hud of game
	public GameObject pnlResume;		//End of game overlay
	public GameObject pnlPause;			//Pause-menu overlay
	public GameObject pnlTransition;	//Transition between scenes
	public GameObject pnlCountdown;		//CountDown before start game
	GameObject _containerScore;
	GameObject _containerCheckpoint;
	GameObject _containerTime;
	Text _txtResScore;
	Text _txtResTime;
	Text _txtResCheckpoints;
	
	LevelToLoad _levelToLoad;
	
	
	/* these variables should be set by correct game-mode */
	int _gameMode;						//Select which kind of gamemode we should play
	int _playTime; 						//Amount of time to play
	int _destinationAmount;				//Amount of destinations if race-mode
	Level _level;						//level object to hold list of destinations
	
	/* variables that should stay the same between modes */
	int _discoveredDestPoints;			//Amount of destination points already visited in race/unlimited mode
	float _timeLeft;					//Holds remaining time
	float _displayedTimeLeft;			//Holds remaining time for display
	float _survivalRewardTime;			//Amount of time the player will get for visiting a destination
	float _survivedTime;				//Amount of time that player has played survivalmode
	float _raceModeTimer;				//Amount of time that player has played Race mode
	float _score;						//Amount of score the player has
	int _displayedScore;				//Amount of score displayed in hud
	float _tempDisplayScore;			//Temporary variable to display score in a smooth animation
	List<GameObject> _raceDestinations = new List<GameObject>();	//List of active destinations in a race (to prevent "double" or skipping destinations
	int _oldDestPoint = -1;				//Helps to prevent showing the same destination twice in a row
	int _state;							//Current game state
	int _prevState;						//Temp value to check pauseState and return to the right state after completion
	
	public Animation recievePoints1;	//Display recieve points
	public GameObject txtRecievePoints;	//Contains amount of points received
	public Animation recieveTime1;		//Animation for recieving extra time bit
	public GameObject netherlands;
	public GameObject europe;
	
	// Use this for initialization
	void Start(){
		// ResetValues must run first; it loads the _gameMode and _level that StartGame reads.
		ResetValues ();
		StartGame ();
	}//method Start

	void ResetValues(){
		// planeID indexes planes directly and must be within its bounds. The scene must contain
		// JoyStick and LevelToLoad objects.
		plane = Instantiate (planes[PlayerPrefs.GetInt("planeID")], Vector3.zero, Quaternion.identity) as GameObject;
		plane.GetComponent<MainPlane> ().joystick = GameObject.Find ("JoyStick").GetComponent<JoystickScript> ();
		Camera.main.GetComponent<CamScript> ().objectToFollow = plane;
		_levelToLoad = GameObject.Find ("LevelToLoad").GetComponent<LevelToLoad> ();
		GameObject tempLevel = null;
		// Any levelID other than 0 or 1 leaves _level null.
		switch(_levelToLoad.levelID){
		case 0:																				//Netherlands
			tempLevel = Instantiate(netherlands, Vector3.zero, Quaternion.identity) as GameObject;
			_level = tempLevel.GetComponent<Level>();
			break;
		case 1:																				//Europe
			tempLevel = Instantiate(europe, Vector3.zero, Quaternion.identity) as GameObject;
			_level = tempLevel.GetComponent<Level>();	
			break;
		}

		_discoveredDestPoints = 0;
		_survivedTime = 0.0f;
		_raceModeTimer = 0.0f;
		_score = 0;
		_displayedTimeLeft = 0;
		_displayedScore = 0;
		_gameMode = _levelToLoad.gameMode;
		_playTime = _levelToLoad.playTime;
		_survivalRewardTime = _levelToLoad.survivalRewardTime;
		_destinationAmount = _levelToLoad.destinationAmount;

		_txtResScore = GameObject.Find ("txtfld_TotalScore").GetComponent<Text>();
		_txtResTime = GameObject.Find ("txtfld_Time").GetComponent<Text>();
		_txtResCheckpoints = GameObject.Find ("txtfld_Locations").GetComponent<Text>();
		_containerTime = GameObject.Find("pnlTime");
		_containerScore = GameObject.Find("pnlScore");
		_containerCheckpoint = GameObject.Find("pnlCheckpoint");

		
		pnlPlaymode.SetActive (true);
		pnlResume.SetActive (false);
		pnlPause.SetActive (false);
		plane.GetComponent<MainPlane>().initialize(MainPlane.PlaneType.SinglePlayerPlane);
	}
	
	public void StartGame(){
		_discoveredDestPoints = 0;
		switch (_gameMode) {
		case _mode_Race:
			for(int i = 0; i < _destinationAmount; i++){
				// Integer Random.Range excludes the maximum, so this is a valid index. At least
				// two destination points are needed for the retry loop to find one.
				int randomDestination = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));
				// Only consecutive repeats are avoided; a point can occur again later in the same
				// race.
				while(randomDestination == _oldDestPoint){
					randomDestination = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));
				}
				_raceDestinations.Add(_level.allDestinationPoints[randomDestination]);
				_oldDestPoint = randomDestination;
			}
			break;
		case _mode_TimeAttack:
			_timeLeft = _playTime;
			_displayedTimeLeft = _timeLeft;
			break;
		case _mode_Survival:
			_timeLeft = _playTime;
			_displayedTimeLeft = _timeLeft;
			break;
		}
		
		// Play begins when this reaches 1.0, so 3.5 s after the countdown starts.
		_startTimer = 4.5f;
		pnlCountdown.GetComponent<CountdownPanel>().StartCountdown();
		txtVind.GetComponent<Text>().color = new Color(txtVind.GetComponent<Text>().color.r, txtVind.GetComponent<Text>().color.g, txtVind.GetComponent<Text>().color.b, 0.0f);
		_state = STATE_STARTING;
	}

	void Update () {
		switch (_state) {
		case STATE_IDLE:
			
			break;
		case STATE_STARTING:
			Starting ();
			pnlPause.SetActive(false);
			break;
		case STATE_PLAYING:
			Playing ();
			break;
		case STATE_END:
			pnlResume.SetActive(true);
			pnlPlaymode.SetActive (false);
			break;
		case STATE_PAUSE:
			break;
		}
		// Runs in every state, including pause and end.
		RefreshHud ();
	}//method Update
	
	public void RefreshHud ()
	{
		switch (_gameMode) {
		case _mode_Race:																													//Race mode shows time elapsed since start
			// Formats as m:ss, e.g. 75.4 s shows "1:15" and 65 s shows "1:05".
			if(Mathf.FloorToInt(_raceModeTimer - (Mathf.FloorToInt(_raceModeTimer/60)*60)) < 10){
				txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_raceModeTimer/60) + ":0" + Mathf.FloorToInt(_raceModeTimer - (Mathf.FloorToInt(_raceModeTimer/60)*60));
			}else{
				txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_raceModeTimer/60) + ":" + Mathf.FloorToInt(_raceModeTimer - (Mathf.FloorToInt(_raceModeTimer/60)*60));
			}
			txtCheckpoint.GetComponent<Text>().text = _discoveredDestPoints.ToString()+"/"+_raceDestinations.Count.ToString();				//Show how many destinations the user has visited out of total destinations
			break;
		case _mode_TimeAttack:																												//Time attack timer counts down
			if(Mathf.FloorToInt(_timeLeft - (Mathf.FloorToInt(_timeLeft/60)*60)) < 10){
				txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_timeLeft/60) + ":0" + Mathf.FloorToInt(_timeLeft - (Mathf.FloorToInt(_timeLeft/60)*60));
			}else{
				txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_timeLeft/60) + ":" + Mathf.FloorToInt(_timeLeft - (Mathf.FloorToInt(_timeLeft/60)*60));
			}
			txtCheckpoint.GetComponent<Text>().text = _discoveredDestPoints.ToString();
			break;
		case _mode_Survival:																												//Survival timer counts down
			// Survival shows the display value, which receives reward time 1 s after _timeLeft
			// does.
			if(Mathf.FloorToInt(_displayedTimeLeft - (Mathf.FloorToInt(_displayedTimeLeft/60)*60)) < 10){
				txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_displayedTimeLeft/60) + ":0" + Mathf.FloorToInt(_displayedTimeLeft - (Mathf.FloorToInt(_displayedTimeLeft/60)*60));
			}else{
				txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_displayedTimeLeft/60) + ":" + Mathf.FloorToInt(_displayedTimeLeft - (Mathf.FloorToInt(_displayedTimeLeft/60)*60));
			}
			txtCheckpoint.GetComponent<Text>().text = _discoveredDestPoints.ToString();
			break;
		}

		
		txtScore.GetComponent<Text>().text = _displayedScore.ToString();
		
		// After the first discovery the intro text fades, alpha dropping 0.5 per second, so from 1
		// to 0 in 2 s.
		if (_discoveredDestPoints >= 1) {
			txtVind.GetComponent<Text> ().color = new Color (txtVind.GetComponent<Text> ().color.r,
			                                                 txtVind.GetComponent<Text> ().color.g, 
			                                                 txtVind.GetComponent<Text> ().color.b, 
			                                                 txtVind.GetComponent<Text> ().color.a - Time.deltaTime / 2);
		}
	}//method RefreshHud
	
	public void Starting() {
		_startTimer -= Time.deltaTime;		//Countdown
		
		switch (_gameMode) {
		case _mode_Race:			//Race mode
			txtVind.GetComponent<Text>().text = "Race";
			break;
		case _mode_TimeAttack:		//Time attack
			txtVind.GetComponent<Text>().text = "Time Attack";
			break;
		case _mode_Survival:		//Survival mode
			txtVind.GetComponent<Text>().text = "Survival";
			break;
		}
		
		if (_startTimer <= 1.0f) {	//When countdown is complete
			_state = STATE_PLAYING;
			if (_gameMode == _mode_Race) {
				// Race points are activated one at a time, in list order.
				_raceDestinations[0].SetActive(true);				//Activate new destination for race mode
			}else if(_gameMode == _mode_TimeAttack){
				int randomDestination = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));	//Generate random destination
				_level.allDestinationPoints [randomDestination].SetActive(true);	//Activate destination
				_oldDestPoint = randomDestination;					//Set location as oldDestination, prevents location double appearance
			}else if(_gameMode == _mode_Survival){
				int randomDestination = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));	//Generate random destination
				_level.allDestinationPoints [randomDestination].SetActive(true);	//Activate destination
				_oldDestPoint = randomDestination;					//Set location as oldDestination, prevents location double appearance
			}
			
			txtVind.GetComponent<LanguageText>().SwapLanguage();	//Update text showing in bottom left: Stamp it
		}
	}//method Starting
	
	/// <summary>
	/// Only called in STATE_PLAYING, so timers stand still while paused or counting down.
	/// </summary>
	public void Playing(){
		
		switch (_gameMode) {
		case _mode_Race:																			//Count up time
			_raceModeTimer += Time.deltaTime;
			break;
		case _mode_TimeAttack:																		//Count down time
			_displayedTimeLeft -= Time.deltaTime;
			_timeLeft -= Time.deltaTime;
			if (_timeLeft <= 0) {
				EndGame();
			}
			break;
		case _mode_Survival:																		//Count down time and keep track of amount played
			_displayedTimeLeft -= Time.deltaTime;
			_timeLeft -= Time.deltaTime;
			_survivedTime += Time.deltaTime;
			if (_timeLeft <= 0) {
				EndGame();
			}
			break;
		}
	}//method Playing
	
	/// <summary>
	/// scoreManipulator is the destination's remaining lifetime in seconds.
	/// </summary>
	public void Discovered(float scoreManipulator = 1){						//Manipulator to increase score depending on timegot to destination
		// The HUD score catches up 1 s later.
		Invoke("AddScore", 1f);		//slowly increasing number -> Animation interval
		
		// Above 2 s left the reward is 50 points per second left, e.g. 5 s gives 250; otherwise a
		// flat 100.
		if(scoreManipulator > 2){
			_score += Mathf.RoundToInt(100 * (scoreManipulator/2)); 			//Give score for discovery
			txtRecievePoints.GetComponent<Text>().text = Mathf.RoundToInt(100 * (scoreManipulator/2)).ToString();	//For display of recieved points
			_tempDisplayScore = Mathf.RoundToInt(100) * (scoreManipulator/2);
		}else{
			_score += 100; 			//Give score for discovery
			txtRecievePoints.GetComponent<Text>().text = "100";		//For display of recieved points
			_tempDisplayScore = 100;
		}
		// In Race this count doubles as the index of the next destination in _raceDestinations.
		_discoveredDestPoints++;
		
		switch (_gameMode) {
		case _mode_Race:																			//Race mode
			if (_discoveredDestPoints >= _raceDestinations.Count) {	//If all destionations discovered
				EndGame (); 											//End game
			} else {
				_raceDestinations [_discoveredDestPoints].SetActive (true);	//Else activate next location
			}				
			break;
		case _mode_TimeAttack:																		//TimeAttack mode
			// Only the previous point is excluded; two or more points are needed for the loop to
			// end.
			int randomDestination = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));	//Generate random destination
			while(randomDestination == _oldDestPoint){
				randomDestination = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));	//Generate random destination
			}
			_level.allDestinationPoints [randomDestination].SetActive(true);	//Activate destination
			_oldDestPoint = randomDestination;					//Set location as oldDestination, prevents location double appearance
			break;
		case _mode_Survival:																		//Survival mode
			int randomDestination2 = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));	//Generate random destination
			while(randomDestination2 == _oldDestPoint){
				randomDestination2 = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));	//Generate random destination
			}
			_level.allDestinationPoints [randomDestination2].SetActive(true);	//Activate destination
			_oldDestPoint = randomDestination2;
			// _timeLeft gains the reward now; the displayed time follows 1 s later.
			Invoke("AddSurvivalRewardTime", 1f);
			_timeLeft += _survivalRewardTime;
			recieveTime1.Rewind();
			recieveTime1.Play();
			_containerTime.GetComponent<HudAnimation>().BumpAnimaion();
			break;
		}
		_containerScore.GetComponent<HudAnimation>().BumpAnimaion();
		_containerCheckpoint.GetComponent<HudAnimation>().BumpAnimaion();
		//Play animation for recieving points
		recievePoints1.Rewind ();
		recievePoints1.Play ();
		txtDestination.GetComponent<Animation>().Play();
	}//method Discovered
	
	public void EndGame(){						//show stats
		_state = STATE_END;
		pnlPlaymode.SetActive (false);			//Hide current screen and show new menu
		pnlResume.SetActive (true);
		_txtResScore.text = _score.ToString ();
		// Rounded to two decimals, e.g. 12.346 becomes 12.35.
		_raceModeTimer = Mathf.Round (_raceModeTimer * 100) / 100;
		
		if (_gameMode == _mode_Race) {							//Set realtime values in ingame menu
			// Shows the configured amount, since a race only ends once every point was reached.
			_txtResCheckpoints.text = _levelToLoad.destinationAmount.ToString();
			_txtResTime.text = _raceModeTimer.ToString() + " sec";
		}else if(_gameMode == _mode_TimeAttack){
			_txtResCheckpoints.text = _discoveredDestPoints.ToString();
			_txtResTime.text = _levelToLoad.playTime.ToString() + " sec";
		}else if(_gameMode == _mode_Survival){
			_txtResCheckpoints.text = _discoveredDestPoints.ToString();
			_txtResTime.text = (Mathf.Round (_survivedTime*100)/100).ToString() + "sec";
		}
	}//method EndGame
	
	public void RestartGame(){
		pnlTransition.SetActive (true);
		pnlTransition.GetComponent<TransitionClouds> ().FadeIn ();
		// Gives the cloud fade 0.75 s before the scene reloads.
		Invoke ("RestartGameForReal", 0.75f);
	}//method RestartGame
	void RestartGameForReal(){
		Application.LoadLevel ("Game");
	}//method RestartGameForReal
	
	/// <summary>
	/// Called when a destination expires unvisited; a new one replaces it and the round goes on.
	/// </summary>
	public void GenerateNewDest(){
		switch (_gameMode) {
		case _mode_Race:
			int newDestinationRace = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));
			// On the last race point there is no next one to exclude.
			if(_discoveredDestPoints + 1 >= _raceDestinations.Count){
				// The replacement differs from the expiring point and, where there is one, the
				// next point; IndexOf matches the first occurrence of each.
				while(newDestinationRace == _level.allDestinationPoints.IndexOf(_raceDestinations[_discoveredDestPoints])){	//Generate random new location which isnt current or future destination
					newDestinationRace = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));
				}
			}else{
				while(newDestinationRace == _level.allDestinationPoints.IndexOf(_raceDestinations[_discoveredDestPoints]) || newDestinationRace ==  _level.allDestinationPoints.IndexOf(_raceDestinations[_discoveredDestPoints+1])){	//Generate random new location which isnt current or future destination
					newDestinationRace = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));
					
				}
			}
			// Overwrites the current slot, so race length and progress stay the same.
			_raceDestinations[_discoveredDestPoints] = _level.allDestinationPoints[newDestinationRace];
			_raceDestinations[_discoveredDestPoints].SetActive(true);
			break;
		case _mode_TimeAttack:
			int newDestinationTimeAttack = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));
			while(newDestinationTimeAttack == _oldDestPoint){
				newDestinationTimeAttack = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));
			}
			_level.allDestinationPoints [newDestinationTimeAttack].SetActive(true);			//Generate new location
			_oldDestPoint = newDestinationTimeAttack;
			break;
		case _mode_Survival:
			int newDestinationSurvival = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));
			while(newDestinationSurvival == _oldDestPoint){
				newDestinationSurvival = Mathf.RoundToInt (Random.Range(0, _level.allDestinationPoints.Count));
			}
			_level.allDestinationPoints [newDestinationSurvival].SetActive(true);			//Generate new location
			_oldDestPoint = newDestinationSurvival;
			break;
		}
		txtDestination.GetComponent<Animation>().Play();							//Show animation
	}//method GenerateNewDest
	
	void AddScore(){
		_displayedScore = Mathf.RoundToInt (_score);
	}//method AddScore
	
	void AddSurvivalRewardTime(){
		_displayedTimeLeft += _survivalRewardTime;
	}//method AddSurvivalRewardTime
	
	public void OpenPausePanel()		//Show pause menu
	{
		// Saved so ClosePausePanel returns to the interrupted state, e.g. STARTING or PLAYING.
		_prevState = _state;			//save state to return to correct state when pause menu is closed
		_state = STATE_PAUSE;
		pnlPause.SetActive (true);
	}//method OpenPausePanel
	
	public void ClosePausePanel()		//Hide pausemenu
	{
		_state = _prevState;			//Return to previous state
		pnlPause.SetActive(false);
	}//method ClosePausePanel
	
	public void OpenMainMenu()			//From pause menu, back to mainmenu
	{
		// Destroys only the LevelToLoad component, not its GameObject.
		Destroy (_levelToLoad);
		pnlTransition.SetActive (true);
		pnlTransition.GetComponent<TransitionClouds> ().FadeIn ();
		// Same 0.75 s delay as RestartGame, so the cloud fade can finish.
		Invoke ("OpenMainMenuForReal", 0.75f);
	}//method OpenMainMenu();
	void OpenMainMenuForReal(){
		Application.LoadLevel ("MainMenu");
	}
	
	public Level level{	//Level object in which the destination objects are stored
		get{
			return _level;
		}
	}//property level
	
	public int state{
		get{
			return _state;
		}
	}//property state

}//class GameManager
