/*
 * Smooths a remote player's displayed position from discrete position updates. updatePosition
 * queues each received position with the time since the previous one. Once more than _delay are
 * queued, it estimates a speed from path length over summed intervals and drops the oldest entry.
 * Update moves the object toward the oldest queued point at that speed and gradually turns it to
 * face that point.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MyNetworkPlayer : MonoBehaviour
{
	private Vector3 _networkPosition;
	private List<Vector3> _lastPositions;

	private int _clientId;
	private string _name;

	private float _timeSinceLastUpdate;
	private List<float> _timeForLastUpdate;

	private float _deltaSpeed;

	/// <summary>
	/// Positions held back; a speed estimate is only computed when a fifth arrives, after which one
	/// is dropped.
	/// </summary>
	private int _delay = 4;

	// Use this for initialization
	void Awake()
	{
		_lastPositions = new List<Vector3>();
		_timeForLastUpdate = new List<float>();
	}

	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
		_timeSinceLastUpdate += Time.deltaTime;

		if (_lastPositions.Count == 0) return;

		// Step size is speed times frame time, regardless of the distance left to the target.
		transform.position += (_lastPositions[0] - transform.position).normalized * (_deltaSpeed * Time.deltaTime);

		// Turning is skipped within 0.01 units, where the look direction would be near zero.
		if (Vector3.Distance(_lastPositions[0], transform.position) > 0.01f) {
			transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.LookRotation(_lastPositions[0] - transform.position), 15 * Time.deltaTime);
		}
	}

	public void updatePosition(Vector3 newPosition)
	{
		float _totalDistance = 0.0f;
		float _totalTime = 0.0f;
		_lastPositions.Add(newPosition);
		_timeForLastUpdate.Add(_timeSinceLastUpdate);
		_timeSinceLastUpdate = 0;

		if (_lastPositions.Count > _delay) {
			for (int i = 0; i < _lastPositions.Count; i++) {
				
				_totalTime += _timeForLastUpdate[i];
				
				if (i == 0) {
					// Path length runs from the displayed position through every queued point,
					// e.g. current at origin and points at 1 to 5 on X give 5 units.
					_totalDistance += Vector3.Distance (transform.position, _lastPositions [i]);
				}
				
				if (i != _lastPositions.Count-1) {
					_totalDistance += Vector3.Distance (_lastPositions [i], _lastPositions [i + 1]);
				}
				
			}
			
			_lastPositions.Remove (_lastPositions [0]);
			_timeForLastUpdate.Remove (_timeForLastUpdate [0]);
		}
		
		// Until the queue exceeds _delay both totals stay 0, so speed is 0 and the object holds
		// still.
		if (_totalTime != 0.0f) {
			_deltaSpeed = _totalDistance / _totalTime;
		} else {
			_deltaSpeed = 0.0f;
		}
	}

	public string name{
		get{ return _name;}
		set{ _name = value;}
	}


	public int clientId{
		get{ return _clientId;}
		set{ _clientId = value;}
	}
}
