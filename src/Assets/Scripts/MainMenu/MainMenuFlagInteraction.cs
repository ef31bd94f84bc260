/*
 * Shows the flag sprite picked by the stored FlagID and, on a button press, swaps it for a
 * different random flag while the earth panel spins. SwapFlag locks the button and starts the
 * spin. The flag changes at 0.5 s, and the idle animation and the button come back at 1 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuFlagInteraction : MonoBehaviour {

	public List<Sprite> flagImages = new List<Sprite> ();
	public GameObject pnlEarth;
	public GameObject flag;

	private int _oldFlagID;

	// Use this for initialization
	void Start () {
		flag.GetComponent<UnityEngine.UI.Image> ().sprite = flagImages [PlayerPrefs.GetInt ("FlagID")];
		_oldFlagID = PlayerPrefs.GetInt ("FlagID");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SwapFlag()
	{
		GetComponent<UnityEngine.UI.Button> ().interactable = false;
		pnlEarth.GetComponent<Animation> ().Play ("full world rotation");
		Invoke ("GenerateNewFlag", 0.5f);
		Invoke ("BackToWiggling", 1f);
		Invoke ("ReEnableButton", 1f);
	}

	private void GenerateNewFlag()
	{
		// Rerolls until the stored ID differs from the one shown, so a swap never repeats the
		// current flag.
		while (_oldFlagID == PlayerPrefs.GetInt ("FlagID")) {
			PlayerPrefs.SetInt ("FlagID", Random.Range (0, flagImages.Count));
		}
		_oldFlagID = PlayerPrefs.GetInt ("FlagID");
		flag.GetComponent<UnityEngine.UI.Image> ().sprite = flagImages [PlayerPrefs.GetInt ("FlagID")];
	}

	private void BackToWiggling()
	{
		pnlEarth.GetComponent<Animation> ().Play ("world rotation 1");
	}

	private void ReEnableButton()
	{
		GetComponent<UnityEngine.UI.Button> ().interactable = true;
	}
}
