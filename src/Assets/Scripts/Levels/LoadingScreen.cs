using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {
	public GameObject screenTransition;

	// Use this for initialization
	void Start () {
		// The cloud fade starts 0.75 s before the main menu loads, so the switch happens under
		// cover.
		Invoke ("transition", 2.25f);
		Invoke ("loadingFinished", 3f);
	}

	void loadingFinished()
	{
		Application.LoadLevel ("MainMenu");
	}

	void transition()
	{
		screenTransition.GetComponent<TransitionClouds>().FadeIn();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
