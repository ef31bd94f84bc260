/*
 * Controls the lifetime of a reward particle effect. While the game is playing it counts down two
 * seconds and then destroys itself; once the game has ended it pauses its four particle systems.
 * It uses the multiplayer manager if the GameManager object has one and the single-player manager
 * otherwise.
 */
using UnityEngine;

public class RewardParticlesScript : MonoBehaviour
{
	private MultiplayerGameManager _mpManager;
	private GameManager _spManager;

	// Use this for initialization
	void Start()
	{
		_mpManager = GameObject.Find("GameManager").GetComponent<MultiplayerGameManager>();
		if (_mpManager == null) {
			_spManager = GameObject.Find ("GameManager").GetComponent<GameManager>();
		}
	}
	

	public ParticleSystem _ptclYellow;
	public ParticleSystem _ptclGreen;
	public ParticleSystem _ptclBlue;
	public ParticleSystem _ptclRed;

	/// <summary>
	/// Seconds of playing time before destruction; the countdown halts in other states.
	/// </summary>
	private float _liveTime = 2;
	// Update is called once per frame
	void Update()
	{
		if (_spManager != null) {
			if (_spManager.state == GameManager.STATE_PLAYING) {
				_liveTime -= Time.deltaTime;
				if (_liveTime <= 0) {
					Destroy (gameObject);
				}
			} else if (_spManager.state == GameManager.STATE_END) {
				_ptclYellow.Pause ();
				_ptclGreen.Pause ();
				_ptclBlue.Pause ();
				_ptclRed.Pause ();

			}

		} else {
			if (_mpManager.state == MultiplayerGameManager.STATE_PLAYING)
			{
				_liveTime -= Time.deltaTime;
				if (_liveTime <= 0)
				{
					Destroy(gameObject);
				}
			}
			else if (_mpManager.state == MultiplayerGameManager.STATE_END)
			{
				_ptclYellow.Pause();
				_ptclGreen.Pause();
				_ptclBlue.Pause();
				_ptclRed.Pause();
				
			}

		}


	}

}
