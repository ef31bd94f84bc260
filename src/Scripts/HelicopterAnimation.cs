/*
 * Spins the rotor sprite when the stored plane ID is 6, holding still while the active manager
 * reports the pause state. For any other ID it clears the sprite.
 */
using UnityEngine;

public class HelicopterAnimation : MonoBehaviour {
	public Sprite helicopterRotors;
	GameManager _spManager;
	MultiplayerGameManager _mpManager;

	void Start () 
	{
		_spManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		if (_spManager == null) {
			_mpManager = GameObject.Find ("GameManager").GetComponent<MultiplayerGameManager> ();
		}
	}

	void Update () 
	{
		if (PlayerPrefs.GetInt ("planeID") == 6) {
			if (_spManager != null) {
				if (_spManager.state != GameManager.STATE_PAUSE) {
					// 2160 degrees per second is six turns per second, scaled by frame time.
					transform.localEulerAngles = new Vector3 (transform.localEulerAngles.x, transform.localEulerAngles.y + (2160 * Time.deltaTime), transform.localEulerAngles.z);
				}
			} else {
				if(_mpManager.state != MultiplayerGameManager.STATE_PAUSE){
					transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y + (2160 * Time.deltaTime), transform.localEulerAngles.z);
				}
			}
		} else {
			GetComponent<SpriteRenderer>().sprite = null;
		}
	}
}
