/*
 * Drives the local player's plane in a multiplayer match from an on-screen joystick. Each frame
 * Update reads the joystick. While the controller reached through the scene object named
 * GameManager reports a running game, a pressed stick sets heading and speed directly. Otherwise
 * speed decays toward zero at maxSpeed per second. The plane then moves along its forward axis and
 * is clamped into a fixed rectangle on the X/Z plane, while the steer and accelerate methods
 * change rotation and speed at per-second rates outside Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerGamePlane : MonoBehaviour
{
	private float _speed;
	private bool _gotInput;

	public JoystickScript joystick;
	private Vector3 _vel;

	private MultiplayerGameManager manager;

	public float maxSpeed = 5;
	/// <summary>
	/// Half-extents of the play area: x bounds world X to ±9 and y bounds world Z to ±9.5; Y is
	/// never clamped.
	/// </summary>
	private Vector2 _levelBoundaries = new Vector2(9.0f, 9.5f);

	// Use this for initialization
	void Start()
	{
		_speed = 0;

		// Looked up by name once; Update dereferences it every frame, so the scene needs an object
		// named GameManager with this component.
		manager = GameObject.Find("GameManager").GetComponent<MultiplayerGameManager>();
	}


	public void steerLeft(float value = 90)
	{
		transform.Rotate(0, -value * Time.deltaTime, 0);
	}
	public void steerRight(float value = 90)
	{
		transform.Rotate(0, value * Time.deltaTime, 0);
	}

	public void accelerateForward(float value = 4)
	{
		// The rate is per second; at the default 4 and 60 fps one call adds about 0.067, capped at
		// maxSpeed.
		_speed += value * Time.deltaTime;
		if (_speed > maxSpeed) {
			_speed = maxSpeed;
		}
	}
	public void accelerateBackwards(float value = 4)
	{
		_speed -= value * Time.deltaTime;
		if (_speed < -maxSpeed) {
			_speed = -maxSpeed;
		}
	}

	public float speed{
		get{ return _speed; }
	}

	/// <summary>
	/// Snaps the position onto the edge once it reaches or passes it, e.g. x = 9.3 becomes 9.0;
	/// each axis is handled independently.
	/// </summary>
	public void CheckLevelBoundaries()
	{
		if (transform.position.x <= -_levelBoundaries.x) {
			transform.position = new Vector3 (-_levelBoundaries.x, transform.position.y, transform.position.z);
		} else if (transform.position.x >= _levelBoundaries.x) {
			transform.position = new Vector3 (_levelBoundaries.x, transform.position.y, transform.position.z);
		}
		
		if (transform.position.z <= -_levelBoundaries.y) {
			transform.position = new Vector3 (transform.position.x, transform.position.y, -_levelBoundaries.y);
		} else if (transform.position.z >= _levelBoundaries.y) {
			transform.position = new Vector3 (transform.position.x, transform.position.y, _levelBoundaries.y);
		}
	}

	// Update is called once per frame
	void Update()
	{
		_gotInput = joystick.pressed;

		// Check if the game has started.
		if (manager.controller.gameState == MultiplayerController.GameState.Running)
		{
			// Check if the mouse is pressed.
			if (_gotInput)
			{

				// The stick's 2D direction maps to world X/Z, so the plane faces the stick
				// instantly rather than turning gradually.
				transform.rotation = Quaternion.LookRotation(new Vector3(joystick.getInputDirection().x, 0, joystick.getInputDirection().y));
				// Speed follows stick power directly; with maxSpeed 5 and power 0.4 the plane
				// moves at 2 units per second.
				_speed = maxSpeed * joystick.getInputPower();
			}
		}
		else
		{
			// Outside the running state input counts as released, so the plane coasts to a stop
			// instead of steering.
			_gotInput = false;
		}
		// if not
		if (!_gotInput)
		{
			if (_speed > 0)
			{
				// Deceleration equals maxSpeed per second, so from full speed the plane stops in
				// one second; the clamp keeps it from crossing zero.
				_speed -= maxSpeed * Time.deltaTime;
				if (_speed < 0)
				{
					_speed = 0;
				}
			}
			if (_speed < 0)
			{
				_speed += maxSpeed * Time.deltaTime;
				if (_speed > 0)
				{
					_speed = 0;
				}
			}
		}

		// Movement is applied in every state, so a plane still coasting when the game stops keeps
		// sliding until its speed reaches zero.
		transform.position += transform.forward * _speed * Time.deltaTime;

		// Clamping after the move keeps the end-of-frame position inside the boundaries.
		CheckLevelBoundaries();

	}
}
