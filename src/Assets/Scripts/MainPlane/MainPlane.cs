/*
 * Moves one plane in one of four ways chosen by initialize: steered by the joystick in the lobby,
 * in single-player or in multiplayer, or following positions received over the network. Until
 * initialize runs, the type is None and Update does nothing. Steered planes face the joystick
 * direction, take speed from its power, coast to zero when released and are clamped to the level
 * bounds on x and z. Network planes buffer incoming positions and glide toward the oldest one at a
 * speed measured from recent updates.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainPlane : MonoBehaviour {
	public float maxSpeed = 3f;
	bool _initialized;
	float _speed;
	public JoystickScript joystick;
	bool _gotInput;
	private GameManager _gameManager;
	private MultiplayerGameManager _multiplayerGameManager;
	Vector2 _levelBoundaries;
	Vector3 _networkPosition;
	List<Vector3> _lastPositions;
	public enum PlaneType
	{
		LobbyPlane,
		SinglePlayerPlane,
		MultiplayerPlane,
		NetworkPlane,
		None
	}
	private PlaneType _type = PlaneType.None;
	private int _clientId;
	public string planeName = "NAME";
	public Sprite planeMainImage;
	public int planeId;
	private string _name;
	/// <summary>
	/// Once more than 4 positions are buffered, speed is measured and the oldest is dropped, so a
	/// network plane steers toward a point about four updates old.
	/// </summary>
	private int _delay = 4;
	private float _timeSinceLastUpdate;
	private List<float> _timeForLastUpdate;
	private float _deltaSpeed;

	void Start () {
	}

	/// <summary>
	/// Call this before use: it resets speed and prepares the chosen type. Lobby planes get fixed
	/// 10 by 10.8 bounds. Game planes read the level bounds from their manager, which is found by
	/// name.
	/// </summary>
	public void initialize(PlaneType type)
	{
		_speed = 0;
		switch (type)
		{
			case (PlaneType.LobbyPlane):
				_levelBoundaries = new Vector2(10, 10.8f);
			break;
			case (PlaneType.NetworkPlane):
				_lastPositions = new List<Vector3>();
				_timeForLastUpdate = new List<float>();
			break;
			case (PlaneType.SinglePlayerPlane):
				_gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
				_levelBoundaries = _gameManager.level.levelBoundaries;
			break;
			case (PlaneType.MultiplayerPlane):
				_multiplayerGameManager = GameObject.Find("GameManager").GetComponent<MultiplayerGameManager>();
				joystick = GameObject.Find("JoyStick").GetComponent<JoystickScript>();
				_levelBoundaries = _multiplayerGameManager.level.levelBoundaries;
			break;
		}	
		_type = type;
	}

	/// <summary>
	/// Clamps x to ±bounds.x and z to ±bounds.y, leaving y alone; with bounds (10, 10.8), x = 12
	/// becomes 10.
	/// </summary>
	public void CheckLevelBoundaries()
	{
		if (transform.position.x <= -_levelBoundaries.x) {
			transform.position = new Vector3(-_levelBoundaries.x, transform.position.y, transform.position.z);
		} else if (transform.position.x >= _levelBoundaries.x) {
			transform.position = new Vector3(_levelBoundaries.x, transform.position.y, transform.position.z);
		}
		if (transform.position.z <= -_levelBoundaries.y) {
			transform.position = new Vector3(transform.position.x, transform.position.y, -_levelBoundaries.y);
		} else if (transform.position.z >= _levelBoundaries.y) {
			transform.position = new Vector3(transform.position.x, transform.position.y, _levelBoundaries.y);
		}
	}

	/// <summary>
	/// Speed is path length over time. The path is the gap from the current position to the first
	/// buffered point plus every gap between buffered points, and the time is the sum of the
	/// recorded update intervals. Until more than 4 points are buffered, speed is 0. Example: five
	/// points 1 apart, received 0.1 s apart, starting at the plane's position, give 4 / 0.5 = 8.
	/// </summary>
	public void updatePosition(Vector3 newPosition)
	{
		float distance = 0;
		float totalTimes = 0;

		_lastPositions.Add (newPosition);
		_timeForLastUpdate.Add (_timeSinceLastUpdate);
		_timeSinceLastUpdate = 0;

		if (_lastPositions.Count > _delay) {
			for (int i = 0; i < _lastPositions.Count; i++) {
				totalTimes += _timeForLastUpdate [i];
				if (i == 0) {
					distance += Vector3.Distance (transform.position, _lastPositions [i]);
				}
				if (i != _lastPositions.Count - 1) {
					distance += Vector3.Distance (_lastPositions [i], _lastPositions [i + 1]);
				}
			}

			_lastPositions.Remove (_lastPositions[0]);
			_timeForLastUpdate.Remove (_timeForLastUpdate [0]);
		}

		if (totalTimes != 0) {
			_deltaSpeed = distance / totalTimes;
		} else {
			_deltaSpeed = 0;
		}
	}

	void singlePlayerUpdate()
	{
		_gotInput = joystick.pressed;

		if (_gameManager.state == GameManager.STATE_PLAYING) {
			if (_gotInput) {
				transform.rotation = Quaternion.LookRotation (new Vector3 (joystick.getInputDirection ().x, 0f, joystick.getInputDirection ().y));
				_speed = maxSpeed * joystick.getInputPower ();
			} 
			if (!_gotInput) {
				if (_speed > 0f) {
					// With the stick released, speed decays by maxSpeed per second toward zero, so
					// even full speed stops within one second. Negative speed rises toward zero
					// the same way.
					_speed = _speed - maxSpeed * Time.deltaTime;
					if (_speed < 0f) {
						_speed = 0;					
					}
		        }


        		// Need to also slow down when negative speed.
				if (_speed < 0f) {
					_speed = _speed + maxSpeed * Time.deltaTime;
					if (_speed > 0f) {
						_speed = 0;
					}
				}
			}
			// Here the plane is clamped before it moves, whereas multiplayer and lobby planes are
			// clamped after moving.
			CheckLevelBoundaries ();
			transform.position = transform.position + transform.forward * _speed * Time.deltaTime;
		} else if (_gameManager.state == GameManager.STATE_END) {
			if (_speed > 0f) {
				_speed = _speed - maxSpeed * Time.deltaTime;
				if (_speed < 0f) {
					_speed = 0;					
				}
			}
			if (_speed < 0f) {
				_speed = _speed + maxSpeed * Time.deltaTime;
				if (_speed > 0f) {
					_speed = 0;
				}
			}
		}
	}

	void multiPlayerUpdate()
	{
		_gotInput = joystick.pressed;
        
		if (_multiplayerGameManager.controller.gameState == MultiplayerController.GameState.Running) {
			if (_gotInput) {
				transform.rotation = Quaternion.LookRotation (new Vector3 (joystick.getInputDirection ().x, 0f, joystick.getInputDirection ().y));
				_speed = maxSpeed * joystick.getInputPower ();
			}
		} else {
			// Outside Running, input is ignored, so the plane coasts to a stop while still moving
			// and staying clamped.
			_gotInput = false;
		}
			if (!_gotInput) {
				if (_speed > 0f) {
					_speed = _speed - maxSpeed * Time.deltaTime;
					if (_speed < 0f) {
						_speed = 0;					
					}
				}
				if (_speed < 0f) {
					_speed = _speed + maxSpeed * Time.deltaTime;
					if (_speed > 0f) {
						_speed = 0;
					}
				}
			}
				
		transform.position = transform.position + transform.forward * _speed * Time.deltaTime;
		CheckLevelBoundaries ();
	}

	void networkPlayerUpdate()
	{
		_timeSinceLastUpdate += Time.deltaTime;

		// Needs at least one position from updatePosition, since the target _lastPositions[0] is
		// read every frame.
		transform.position += (_lastPositions [0] - transform.position).normalized * (_deltaSpeed  * Time.deltaTime);

		// Turns only when more than 0.01 away, which keeps LookRotation off a near-zero vector; 15
		// × deltaTime sets the turn rate.
		if (Vector3.Distance(_lastPositions[0], transform.position) > 0.01f)
			transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.LookRotation(_lastPositions[0] - transform.position), 5f * 3f * Time.deltaTime);
	}

	void lobbyUpdate()
	{
		_gotInput = joystick.pressed;
        
		if (_gotInput)
		{
			
			transform.rotation = Quaternion.LookRotation(new Vector3(joystick.getInputDirection().x, 0f, joystick.getInputDirection().y));
			_speed = maxSpeed * joystick.getInputPower();
		}
		
		if (!_gotInput)
		{
			if (_speed > 0f)
			{
				_speed = _speed - maxSpeed * Time.deltaTime;
				if (_speed < 0f)
				{
					_speed = 0;
				}
			}
			
			// Need to also slow down when negative speed.
			if (_speed < 0f)
			{
				_speed = _speed + maxSpeed * Time.deltaTime;
				if (_speed > 0f)
				{
					_speed = 0;
				}
			}
		}
		transform.position = transform.position + transform.forward * _speed * Time.deltaTime;
		CheckLevelBoundaries();
	}
	
	// Update is called once per frame
	void Update () {
		switch (_type)
		{
			case (PlaneType.LobbyPlane):
				lobbyUpdate();
			break;
			case (PlaneType.NetworkPlane):
				networkPlayerUpdate();
			break;
			case (PlaneType.SinglePlayerPlane):
				singlePlayerUpdate();
			break;
			case (PlaneType.MultiplayerPlane):
				multiPlayerUpdate();
			break;
		}			
	}

	public float speed {
		get { return _speed; }
	}

	/// <summary>
	/// Hides the inherited Object.name, so through a MainPlane reference this returns the separate
	/// _name, not the GameObject's name.
	/// </summary>
	public string name {
		get { return _name; }
		set { _name = value; }
	}

	public int clientId {
		get { return _clientId; }
		set { _clientId = value; }
	}
}
