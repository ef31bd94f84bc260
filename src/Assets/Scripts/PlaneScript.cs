/*
 * Moves the single-player plane from the joystick, gated by the GameManager's state. Level
 * boundaries are re-read from the current level every frame. While playing, a pressed stick sets
 * heading and speed, releasing it decays speed toward zero, and the plane is clamped and then
 * moved forward. In the end state speed still decays but the position is not changed, and in any
 * other state nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaneScript : MonoBehaviour
{
	private float _speed;
	private bool _gotInput;
	
	public JoystickScript joystick;
	public GameManager gameManager;
	private Vector3 _vel;
	
	public float maxSpeed = 5;
	/// <summary>
	/// Not set in Start; Update fills it from gameManager.level before it is used.
	/// </summary>
	private Vector2 _levelBoundaries;
	
	// Use this for initialization
	void Start()
	{
		_speed = 0;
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
		// Read every frame, so a level change takes effect on the next frame.
		_levelBoundaries = gameManager.level.levelBoundaries;
		_gotInput = joystick.pressed;
		
		// Check if the gameManager.state is PlayState
		if (gameManager.state == GameManager.STATE_PLAYING)
		{
			// Check if the mouse is pressed.
			if (_gotInput)
			{
				transform.rotation = Quaternion.LookRotation(new Vector3(joystick.getInputDirection().x, 0, joystick.getInputDirection().y));
				// Speed from stick power; power 1 gives maxSpeed.
				_speed = maxSpeed * joystick.getInputPower();
			}
			
			// if not
			if (!_gotInput)
			{
				if (_speed > 0)
				{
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
			
			// Clamping runs before the move, so after a frame the plane can sit up to
			// speed*deltaTime past the edge, e.g. 0.1 units at 5 units/s and 0.02 s frames, until
			// the next frame pulls it back.
			CheckLevelBoundaries();

		    transform.position += transform.forward * _speed * Time.deltaTime;
		}
		else if (gameManager.state == GameManager.STATE_END)
		{
			// Speed is reduced toward zero as in the playing branch, but the position is not
			// updated here.
			if (_speed > 0)
			{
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
	}
}
