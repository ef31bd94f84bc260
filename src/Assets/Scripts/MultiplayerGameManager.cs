/*
 * Runs the local game of a multiplayer round: it loads the level chosen by the server, tracks the
 * local player's score, timers and active destination, and keeps the HUD text current.
 * MultiplayerController calls ResetValues on start, StartGame on the countdown event, startGame
 * when the round begins and EndGame on the final score event. In between, Update steps an int
 * state (the STATE_* constants) and calls Playing and RefreshHud each frame. Discovered adds
 * score, reports it to the server through the controller's client and activates the next target
 * according to the mode: race, time attack or survival.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MultiplayerGameManager : MonoBehaviour
{

    /* Game Modes */
    private const int _mode_Race = 0;
    /// <summary>
    /// Mode values are compared against the gameType of the server's current game.
    /// </summary>
    private const int _mode_TimeAttack = 1;
    private const int _mode_Survival = 2;

    /* State Definitions */
    public const int STATE_IDLE = 0;
    public const int STATE_STARTING = 1;
    public const int STATE_PLAYING = 2;
    /// <summary>
    /// Values are compared only with ==, so they need only be distinct, which is why WAITING can be
    /// 5.
    /// </summary>
    public const int STATE_WAITING = 5;
    public const int STATE_END = 3;
    public const int STATE_PAUSE = 4;


    /* Properties */
    public GameObject plane;
    /// <summary>
    /// Set to 4 by StartGame and counted down in Starting; no code shown here reads it.
    /// </summary>
    private float _startTimer = 0;

    /* Controller */
    public MultiplayerController controller;

    /* HUD */
    public GameObject txtDestination;
    public GameObject txtTimer;
    public GameObject txtScore;
    public GameObject txtCheckpoint;
    public GameObject txtVind;

    /* Panels */
    public GameObject pnlPlaymode;
    public GameObject pnlResume;
    public GameObject pnlPause;
    public GameObject pnlTransition;
    public GameObject pnlCountdown;

    /* Panels gameplay */
    private GameObject _containerScore;
    private GameObject _containerCheckpoint;
    private GameObject _containerTime;

    /* Resume game */
    private UnityEngine.UI.Text _txtResScore;
    private UnityEngine.UI.Text _txtResTime;
    private UnityEngine.UI.Text _txtResCheckpoints;

    private LevelToLoad _levelToLoad;
    public GameObject txtReceivePoints;

    /* Game Mode */
    private int _gameMode;

    /* Time Settings */
    private int _playTime;

    /* Destination Settings */
    private int _destinationAmount;

    private Level _level;
    private List<GameObject> _raceDestinations = new List<GameObject>();
    /// <summary>
    /// Number of destinations reached this round. In race mode it is also the index of the current
    /// target in _raceDestinations.
    /// </summary>
    private int _discoveredDestPoints;
    /// <summary>
    /// Index in allDestinationPoints of the point last activated in time attack or survival, so
    /// that the next pick differs from it.
    /// </summary>
    private int _oldDestPoint;

    /* Play timers */
    private float _timeLeft;
    /// <summary>
    /// Lags _timeLeft in survival: a reward is added to _timeLeft at once but to this value one
    /// second later through AddSurvivalRewardTime.
    /// </summary>
    private float _displayedTimeLeft;
    private float _survivalRewardTime;
    private float _survivedTime;
    private float _raceModeTimer;

    /* Score */
    private int _score;
    /// <summary>
    /// Copied from _score one second after each discovery by AddScore, so the HUD score updates
    /// after the points animation.
    /// </summary>
    private int _displayedScore;
    private float _tempDisplayScore;

    /* State */
    private int _state;
    /// <summary>
    /// The state restored by ClosePausePanel.
    /// </summary>
    private int _prevState;

    /* Animation */
    public Animation recievePoints1;
    public Animation recieveTime1;

    /* Levels */
    public GameObject netherlands;
    public GameObject europe;

    void Start () {
	    
	}

    public void ResetValues()
    {
        // The server's gameType selects the mode: 0 race, 1 time attack, 2 survival.
        _gameMode = controller.client.currentGame.gameType;
        
        GameObject level = null;
        // levelId 0 and 1 instantiate a level prefab; any other value leaves _level unassigned.
        switch (controller.client.currentGame.levelId)
        {
            case 0:
                level = Instantiate(netherlands, Vector3.zero, Quaternion.identity) as GameObject;
                _level = level.GetComponent<Level>();
                break;
            case 1:
                level = Instantiate(europe, Vector3.zero, Quaternion.identity) as GameObject;
                _level = level.GetComponent<Level>();
                break;
        }

        /* Race/Reward basic init */
        _discoveredDestPoints = 0;
        _survivedTime = 0;
        _raceModeTimer = 0;
        _score = 0;
        _displayedTimeLeft = 0;
        _displayedScore = 0;

        /* Set Time Settings */
        _playTime = 30;

        /* Set destination settings */
        _survivalRewardTime = 5f;
        _destinationAmount = 10;

        /* Set HUD containers */
        _containerTime = GameObject.Find("pnlTime");
        _containerScore = GameObject.Find("pnlScore");
        _containerCheckpoint = GameObject.Find("pnlCheckpoint");

        /* Set resume game text and hide panel */
        pnlPlaymode.SetActive(true);
        pnlResume.SetActive(false);
        pnlPause.SetActive(false);
    }

    public void StartGame()
    {
        _discoveredDestPoints = 0;

        switch (_gameMode)
        {
            /* Race */
            case _mode_Race:
                // Race order comes from the server's pointList, whose entries are indices into the
                // level's allDestinationPoints. The list is appended to, not cleared.
                for (int i = 0; i < controller.client.currentGame.pointList.GetLength(0); i++)
                {
                    _raceDestinations.Add(_level.allDestinationPoints[controller.client.currentGame.pointList[i]]);
                }
                
                break;
            /* Time Attack */
            case _mode_TimeAttack:
                _timeLeft = _playTime;
                _displayedTimeLeft = _timeLeft;
                break;
            /* Survival*/
            case _mode_Survival:
                _timeLeft = _playTime;
                _displayedTimeLeft = _timeLeft;
                break;
        }

        _startTimer = 4.0f;

        pnlCountdown.GetComponent<CountdownPanel>().StartCountdown();
        // Hides txtVind by setting its alpha to 0 while keeping its colour.
        txtVind.GetComponent<Text>().color = new Color(txtVind.GetComponent<Text>().color.r, txtVind.GetComponent<Text>().color.g, txtVind.GetComponent<Text>().color.b, 0);
        // Stays STARTING until startGame sets PLAYING; Starting itself never changes the state.
        _state = STATE_STARTING;
    }

    void Update()
    {
        switch (_state)
        {
            /* Idle */
            case STATE_IDLE:
                break;
            /* Starting */
            case STATE_STARTING:
                Starting();
                pnlPause.SetActive(false);
                break;
            /* Playing */
            case STATE_PLAYING:
                Playing();
                break;
            // Waiting also runs Playing, so the race timer keeps counting after the player
            // finishes, until EndGame.
            case STATE_WAITING:
                Playing();
                break;
            /* Ended */
            case STATE_END:
                pnlResume.SetActive(true);
                pnlPlaymode.SetActive(false);
                break;
            /* Paused */
            case STATE_PAUSE:
                break;
        }
        // Runs in every state, including pause and end.
        RefreshHud();
    }

    public void RefreshHud()
    {
        switch (_gameMode)
        {
            case _mode_Race:
                // Formats m:ss. Minutes are floor(t / 60) and seconds floor(t - minutes * 60),
                // zero-padded below 10. For example, 65.2 gives 1 and 5, shown as "1:05"; 75.4
                // gives "1:15".
                if (Mathf.FloorToInt(_raceModeTimer - (Mathf.FloorToInt(_raceModeTimer / 60)) * 60) < 10)
                {
                    txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_raceModeTimer / 60).ToString() + ":0" + Mathf.FloorToInt(_raceModeTimer - (Mathf.FloorToInt(_raceModeTimer / 60)) * 60).ToString();
                }
                else
                {
                    txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_raceModeTimer / 60).ToString() + ":" + Mathf.FloorToInt(_raceModeTimer - (Mathf.FloorToInt(_raceModeTimer / 60)) * 60).ToString();
                }
                txtCheckpoint.GetComponent<Text>().text = _discoveredDestPoints.ToString() + "/" + _raceDestinations.Count.ToString();
                break;
            case _mode_TimeAttack:
                // Time attack shows _timeLeft directly; survival below shows _displayedTimeLeft so
                // the reward appears with its delay.
                if (Mathf.FloorToInt(_timeLeft - (Mathf.FloorToInt(_timeLeft / 60)) * 60) < 10)
                {
                    txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_timeLeft / 60).ToString() + ":0" + Mathf.FloorToInt(_timeLeft - (Mathf.FloorToInt(_timeLeft / 60)) * 60).ToString();
                }
                else
                {
                    txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_timeLeft / 60).ToString() + ":" + Mathf.FloorToInt(_timeLeft - (Mathf.FloorToInt(_timeLeft / 60)) * 60).ToString();
                }
                txtCheckpoint.GetComponent<Text>().text = _discoveredDestPoints.ToString();
                break;
            case _mode_Survival:
                if (Mathf.FloorToInt(_displayedTimeLeft - (Mathf.FloorToInt(_displayedTimeLeft / 60)) * 60) < 10)
                {
                    txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_displayedTimeLeft / 60).ToString() + ":0" + Mathf.FloorToInt(_displayedTimeLeft - (Mathf.FloorToInt(_displayedTimeLeft / 60)) * 60).ToString();
                }
                else
                {
                    txtTimer.GetComponent<Text>().text = Mathf.FloorToInt(_displayedTimeLeft / 60).ToString() + ":" + Mathf.FloorToInt(_displayedTimeLeft - (Mathf.FloorToInt(_displayedTimeLeft / 60)) * 60).ToString();
                }
                txtCheckpoint.GetComponent<Text>().text = _discoveredDestPoints.ToString();
                break;
        }

        txtScore.GetComponent<Text>().text = _displayedScore.ToString();

        // After the first discovery while playing, alpha drops by deltaTime / 2 each frame, so the
        // text fades from 1 to 0 in about two seconds.
        if (_discoveredDestPoints >= 1 && _state == MultiplayerGameManager.STATE_PLAYING)
        {
            txtVind.GetComponent<Text>().color = new Color(txtVind.GetComponent<Text>().color.r, txtVind.GetComponent<Text>().color.g, txtVind.GetComponent<Text>().color.b, txtVind.GetComponent<Text>().color.a - (Time.deltaTime / 2));
        }
    }

    public void Starting()
    {
        // Only the label is set here; the move to playing comes from startGame.
        _startTimer -= Time.deltaTime;

        switch (_gameMode)
        {
            case _mode_Race:
                txtVind.GetComponent<Text>().text = "Race";
                break;
            case _mode_TimeAttack:
                txtVind.GetComponent<Text>().text = "Time Attack";
                break;
            case _mode_Survival:
                txtVind.GetComponent<Text>().text = "Survival";
                break;
        }
    }

    /* Activate the first point and activateTime/survival to playing */
    public void startGame()
    {
        _state = STATE_PLAYING;
        if (_gameMode == _mode_Race)
        {
            _raceDestinations[0].SetActive(true);
        }
        else if (_gameMode == _mode_TimeAttack)
        {
            // Random.Range with int arguments excludes the maximum, so the index lies in 0 to
            // Count - 1; RoundToInt leaves it unchanged.
            int randomPoint = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));
            _level.allDestinationPoints[randomPoint].SetActive(true);
            _oldDestPoint = randomPoint;
        }
        else if (_gameMode == _mode_Survival)
        {
            int randomPoint = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));
            _level.allDestinationPoints[randomPoint].SetActive(true);
            _oldDestPoint = randomPoint;
        }
        // Time attack and survival activate one random point and remember it in _oldDestPoint for
        // the next pick.
        txtVind.GetComponent<LanguageText>().SwapLanguage();
    }

    public void Playing()
    {
        switch (_gameMode)
        {
            case _mode_Race:
                _raceModeTimer += Time.deltaTime;
                break;
            case _mode_TimeAttack:
                _displayedTimeLeft -= Time.deltaTime;
                _timeLeft -= Time.deltaTime;
                // Ends the round locally once the clock reaches zero. Survival can push the limit
                // further through rewards in Discovered.
                if (_timeLeft <= 0)
                {
                    EndGame();
                }

                break;
            case _mode_Survival:
                _displayedTimeLeft -= Time.deltaTime;
                _timeLeft -= Time.deltaTime;
                _survivedTime += Time.deltaTime;

                if (_timeLeft <= 0)
                {
                    EndGame();
                }
                break;
        }

    }

    /// <summary>
    /// A scoreManipulator above 2 gives 100 * m / 2 points, truncated: 3 gives 150 and 2.5 gives
    /// 125. Otherwise, including the default of 1, a flat 100 is given.
    /// </summary>
    public void Discovered(float scoreManipulator = 1)
    {
        // The real score changes below, and the shown score catches up one second later.
        Invoke("AddScore", 1);

        if (scoreManipulator > 2)
        {

            _score += (int)(100 * (scoreManipulator / 2));
            _tempDisplayScore = 100 * (scoreManipulator / 2);
        }
        else
        {
            _score += 100;
            _tempDisplayScore = 100;
        }

        txtReceivePoints.GetComponent<Text>().text = ((int)_tempDisplayScore).ToString();
        _discoveredDestPoints++;
        // Reports the points of this discovery, as a float, for the current game id.
        controller.client.SendSocketScoredPoint(controller.client.currentGame.gameId, _tempDisplayScore);

        switch (_gameMode)
        {
            /* Race Mode */
            case _mode_Race:
                // Once the last race target is reached, the state becomes WAITING, the indicator
                // and destination text are cleared, and the waiting message is shown at full
                // alpha.
                if (_discoveredDestPoints >= _raceDestinations.Count)
                {
                    GameObject.Find("maskDestTimeIndicator").SetActive(false);
                    txtDestination.GetComponent<Text>().text = string.Empty;
                    _state = STATE_WAITING;
                    txtVind.GetComponent<Text>().text = "Waiting for other players";
                    txtVind.SetActive(true);
                    txtVind.GetComponent<Text>().color = new Color(txtVind.GetComponent<Text>().color.r, txtVind.GetComponent<Text>().color.g, txtVind.GetComponent<Text>().color.b, 1);
                }
                else
                {
                    _raceDestinations[_discoveredDestPoints].SetActive(true);
                }
                break;
            /* Time Attack Mode */
            case _mode_TimeAttack:
                int point = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));

                // Resamples until the point differs from the last one, so the level needs at least
                // two destination points for this loop to finish.
                while (point == _oldDestPoint)
                {
                    point = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));
                }

                _level.allDestinationPoints[point].SetActive(true);
                _oldDestPoint = point;

                break;
            /* Survival Mode */
            case _mode_Survival:
                int point2 = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));

                while (point2 == _oldDestPoint)
                {
                    point2 = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));
                }

                _level.allDestinationPoints[point2].SetActive(true);
                _oldDestPoint = point2;

                // The survival reward reaches _timeLeft immediately, but the shown clock gains it
                // one second later.
                Invoke("AddSurvivalRewardTime", 1);

                _timeLeft += _survivalRewardTime;
                recieveTime1.Rewind();
                recieveTime1.Play();
                _containerTime.GetComponent<HudAnimation>().BumpAnimaion();

                break;
        }

        _containerScore.GetComponent<HudAnimation>().BumpAnimaion();
        _containerCheckpoint.GetComponent<HudAnimation>().BumpAnimaion();
        recievePoints1.Rewind();
        recievePoints1.Play();
        txtDestination.GetComponent<Animation>().Play();
    }

    public void EndGame()
    {
        _state = STATE_END;

        pnlPlaymode.SetActive(false);
        pnlResume.SetActive(true);

        // Rounds the race time to two decimals: 83.4567 becomes 8345.67, then 8346, then 83.46.
        _raceModeTimer = Mathf.Round(_raceModeTimer * 100) / 100;
    }

    public void RestartGame()
    {
        pnlTransition.SetActive(true);
        /* Slide in the next panel */
        pnlTransition.GetComponent<TransitionClouds>().FadeIn();

        // The 0.75 s delay lets the cloud fade play before the "Game" scene loads.
        Invoke("RestartGameForReal", 0.75f);
    }

    private void RestartGameForReal()
    {
        Application.LoadLevel("Game");
    }

    public void GenerateNewDest()
    {
        switch (_gameMode)
        {
            case _mode_Race:

                // Replaces the current race target with a random point that differs from both the
                // current and the next target. When the current target is the last one, only the
                // current target is excluded.
                int point = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));

                /* Als de huidige plaats de laatste is */
                if (_discoveredDestPoints + 1 >= _raceDestinations.Count)
                {

                    while (point == _level.allDestinationPoints.IndexOf(_raceDestinations[_discoveredDestPoints]))
                    {
                        point = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));
                    }
                }
                else
                {
                    while (point == _level.allDestinationPoints.IndexOf(_raceDestinations[_discoveredDestPoints]) || point == _level.allDestinationPoints.IndexOf(_raceDestinations[_discoveredDestPoints + 1]))
                    {
                        point = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));
                    }
                }

                // Overwrites the current slot, so the count and the x/y checkpoint text stay the
                // same.
                _raceDestinations[_discoveredDestPoints] = _level.allDestinationPoints[point];
                _raceDestinations[_discoveredDestPoints].SetActive(true);

                break;
            case _mode_TimeAttack:
                // Time attack and survival pick a new point different from the last one, with the
                // same rule as in Discovered but without scoring.
                int point2 = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));

                while (point2 == _oldDestPoint)
                {
                    point2 = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));
                }

                _level.allDestinationPoints[point2].SetActive(true);
                _oldDestPoint = point2;
                break;
            case _mode_Survival:
                int point3 = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));

                while (point3 == _oldDestPoint)
                {
                    point3 = Mathf.RoundToInt(Random.Range(0, _level.allDestinationPoints.Count));
                }

                _level.allDestinationPoints[point3].SetActive(true);
                _oldDestPoint = point3;
                break;
        }

        txtDestination.GetComponent<Animation>().Play();
    }

    private void AddScore()
    {
        _displayedScore = _score;
    }

    private void AddSurvivalRewardTime()
    {
        _displayedTimeLeft += _survivalRewardTime;
    }

    public void OpenPausePanel()
    {
        _prevState = _state;
        // Update does nothing in PAUSE, so the timers stop, while RefreshHud keeps running.
        _state = STATE_PAUSE;
        pnlPause.SetActive(true);

    }

    public void ClosePausePanel()
    {
        _state = _prevState;
        pnlPause.SetActive(false);
    }

    public void OpenMainMenu()
    {
        Destroy(_levelToLoad);

        pnlTransition.SetActive(true);
        /* Slide in the next panel */
        pnlTransition.GetComponent<TransitionClouds>().FadeIn();

        // Same delay as RestartGame, letting the transition play before "MainMenu" loads.
        Invoke("OpenMainMenuForReal", 0.75f);
    }

    private void OpenMainMenuForReal()
    {
        Application.LoadLevel("MainMenu");
    }

    public void VisitSynolix()
    {
        // Opens a fixed web address with Application.OpenURL.
        Application.OpenURL("http://gamestudio.example");
    }

    /* === Getters === */
    public Level level
    {
        get { return _level; }
    }

    public int state
    {
        get { return _state; }
    }
}
