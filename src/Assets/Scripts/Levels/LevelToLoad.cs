/*
 * Carries the chosen level, game mode, play time, destination count and survival reward across
 * scene loads, because Start marks the object to persist. MenuManager writes these values before
 * it loads the game scene.
 */
using UnityEngine;

public class LevelToLoad : MonoBehaviour {
	int _levelID;
	int _gameMode;
	int _playTime = 60;
	int _destinationAmount = 1;
	int _survivalRewardTime;

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad (this);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public int levelID
	{
		get { return _levelID; }
		set { _levelID = value; }
	}

	public int gameMode
	{
		get { return _gameMode; }
		set { _gameMode = value; }
	}

	public int playTime
	{
		get { return _playTime; }
		set { _playTime = value; }
	}

	public int destinationAmount {
		get { return _destinationAmount; }
		set { _destinationAmount = value; }
	}

	public int survivalRewardTime
	{
		get { return _survivalRewardTime; }
		set { _survivalRewardTime = value; }
	}
}
