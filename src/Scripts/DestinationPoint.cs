/*
 * Runs one destination marker. It finds whichever game manager is present and shows the marker's
 * localized name. It fades the marker in when the plane is near and reports a discovery when the
 * plane gets closer still. While the plane stays away, lifetime drains and a shared indicator
 * slides. At expiry the manager is asked for a new destination.
 */
using UnityEngine;
using UnityEngine.UI;

public class DestinationPoint : MonoBehaviour {
	float _liveTime;
	public float maxLifetime;
	public string locationNameEN;
	public string locationNameNL;
	string _displayName;
	float _activationRange = 0.5f;	//Radius for interacting with destination points
	float _displayRange = 1.5f;	//Radius for viewing destination points

	public GameObject plane;
	public GameObject rewardParticles;
	public MultiplayerGameManager mpManager;
	public GameManager spManager;
	public GameObject txtName;			//Display field for destination name
	GameObject _destTimeIndicator;
	GameObject _rewardParticles;

	void Start(){
		// The object named GameManager carries one of the two managers. The multiplayer one is
		// tried first, and the plane reference comes from whichever is used, overwriting any
		// editor value.
		mpManager = GameObject.Find ("GameManager").GetComponent<MultiplayerGameManager> ();
		if (mpManager == null) {
			spManager = GameObject.Find("GameManager").GetComponent<GameManager>();
			plane = spManager.plane;
		} else {
			plane = mpManager.plane;
		}

		txtName = GameObject.Find ("txtDestination");
		_destTimeIndicator = GameObject.Find ("imgDestTimeIndicator");
		_liveTime = maxLifetime;
	}//method Start
	
	
	/// <summary>
	/// Runs on every activation: lifetime starts full again, and the name is picked from the stored
	/// language. Any value other than EN or NL keeps the previous name.
	/// </summary>
	void OnEnable () {
		_liveTime = maxLifetime;

		switch (PlayerPrefs.GetString ("Language")) {
		case "EN":
			_displayName = locationNameEN;
			break;
		case "NL":
			_displayName = locationNameNL;
			break;
		}
	}//method OnEnable
	
	void Update () {
		// The name text object is shared, so each active marker writes into it every frame.
		txtName.GetComponent<Text>().text = _displayName;

		if (mpManager == null) {
			if (spManager.state == GameManager.STATE_PLAYING) {
				if (Vector3.Distance (plane.transform.position, transform.position) <= _displayRange) {
					//Destination Display Name
					GetComponent<SpriteRenderer> ().color = new Color (GetComponent<SpriteRenderer> ().color.r,
					                                                   GetComponent<SpriteRenderer> ().color.g, 
					                                                   GetComponent<SpriteRenderer> ().color.b, 
					                                                   1.0f);
					if (Vector3.Distance (plane.transform.position, transform.position) <= _activationRange) {		//If pilot is in range of destination
						// Remaining lifetime is the score factor. In GameManager a value above 2
						// gives round(100 × value / 2), so 7.5 left yields 375; otherwise the
						// score is 100.
						spManager.Discovered (_liveTime);														//Pilot gets score for discovery and
						Deactivate ();																			//the locations is deactivated
						_rewardParticles = Instantiate (rewardParticles, transform.position, Quaternion.identity) as GameObject;
					}
				} else {
					_liveTime -= Time.deltaTime;
					// Lifetime drains only while the plane is outside display range. The
					// indicator's x is −100 × elapsed fraction: with maxLifetime 10 and 7.5 left
					// it sits at −25, reaching −100 at expiry.
					_destTimeIndicator.transform.localPosition = new Vector3(((maxLifetime-_liveTime)/maxLifetime)*100*-1, _destTimeIndicator.transform.localPosition.y, _destTimeIndicator.transform.localPosition.z);
				}
				
				if (_liveTime <= 0) {					//Time is up
					spManager.GenerateNewDest ();			//Generate new location
					Deactivate ();							//Deactivate exisitng location
				}
			}
		} else {
			if (mpManager.state == MultiplayerGameManager.STATE_PLAYING) {
				if (Vector3.Distance (plane.transform.position, transform.position) <= _displayRange) {
					//Destination Display Name
					GetComponent<SpriteRenderer> ().color = new Color (GetComponent<SpriteRenderer> ().color.r,
					                                                   GetComponent<SpriteRenderer> ().color.g, 
					                                                   GetComponent<SpriteRenderer> ().color.b, 
					                                                   1.0f);
					if (Vector3.Distance (plane.transform.position, transform.position) <= _activationRange) {		//If pilot is in range of destination
						mpManager.Discovered (_liveTime);														//Pilot gets score for discovery and
						Deactivate ();																			//the locations is deactivated
						_rewardParticles = Instantiate (rewardParticles, transform.position, Quaternion.identity) as GameObject;
					}
				} else {
					_liveTime -= Time.deltaTime;
					_destTimeIndicator.transform.localPosition = new Vector3(((maxLifetime-_liveTime)/maxLifetime)*100*-1, _destTimeIndicator.transform.localPosition.y, _destTimeIndicator.transform.localPosition.z);
				}
				
				if (_liveTime <= 0) {					//Time is up
					mpManager.GenerateNewDest ();			//Generate new location
					Deactivate ();							//Deactivate exisitng location
				}
			}
		}
	}//method Update

	public void Deactivate(){
		// Alpha is zeroed before disabling, so a reactivated marker stays invisible until the
		// plane comes within display range.
		GetComponent<SpriteRenderer> ().color = new Color (GetComponent<SpriteRenderer> ().color.r,
		                                                   GetComponent<SpriteRenderer> ().color.g, 
		                                                   GetComponent<SpriteRenderer> ().color.b, 
		                                                   0.0f);
		gameObject.SetActive (false);
	}//method Deactivate
}
