/*
 * Shows the Dutch or English string on this object's Text according to the stored Language
 * preference. The text refreshes on start, on enable and whenever LanguageSettings raises
 * OnLanguageSwap. Any other stored value leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LanguageText : MonoBehaviour {
	public string txtNL;
	public string txtEN;

	private string _language;

	private EventHandle _evntLanguageSwap;

	// Use this for initialization
	void Start () {
		_language = PlayerPrefs.GetString ("Language");
		SwapLanguage ();
	}

	public void SwapLanguage()
	{
		_language = PlayerPrefs.GetString ("Language");
		switch (_language) {
		case "EN":
			GetComponent<Text> ().text = txtEN;
			break;
		case "NL":
			GetComponent<Text> ().text = txtNL;
			break;
		}
	}

    void OnEnable()
    {
        LanguageSettings.OnLanguageSwap += SwapLanguage;
		SwapLanguage ();
    }

    void OnDisable()
    {
        LanguageSettings.OnLanguageSwap -= SwapLanguage;
    }
}
