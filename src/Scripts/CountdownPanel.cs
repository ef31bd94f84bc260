/*
 * Runs the pre-game countdown overlay. Starting plays the animations of the three numbers and both
 * background pieces together and hides the whole panel four seconds later. Pausing stops them and
 * cancels that pending hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountdownPanel : MonoBehaviour {
	public GameObject number1;
	public GameObject number2;
	public GameObject number3;
	public GameObject backgroundRight;
	public GameObject backgroundLeft;
	
	void Start () {
	
	}
	
	public void StartCountdown(){
		number1.GetComponent<Animation>().Play();
		number2.GetComponent<Animation>().Play();
		number3.GetComponent<Animation>().Play();
		backgroundRight.GetComponent<Animation>().Play();
		backgroundLeft.GetComponent<Animation>().Play();
		
		Invoke("DisableCountdownPanel", 4f);
	}//method StartCountdown

	public void PauseCountdown(){
		number1.GetComponent<Animation>().Stop();
		number2.GetComponent<Animation>().Stop();
		number3.GetComponent<Animation>().Stop();
		backgroundRight.GetComponent<Animation>().Stop();
		backgroundLeft.GetComponent<Animation>().Stop();
		// Cancelling the scheduled hide keeps the panel active while paused, so it does not vanish
		// in the middle of a pause.
		CancelInvoke("DisableCountdownPanel");
	}

	void DisableCountdownPanel(){
		gameObject.SetActive(false);
	}//method DisableCountdownPanel
}
