/*
 * Toggles the stored interface language between EN and NL and shows the matching flag. After each
 * swap it notifies listeners through a static event.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSettings : MonoBehaviour {

	public delegate void SettingsAction();
	public static event SettingsAction OnLanguageSwap;
	public Sprite imgNL;
	public Sprite imgEN;
	string _language;
	void Start () 
	{
		_language = PlayerPrefs.GetString ("Language");
		SetLanguageFlag ();

		// The flag is set before this default, so an empty stored value leaves the image unchanged
		// here. A later swap then treats it as EN and stores NL.
		if(_language == string.Empty)
		{
			_language = "EN";
		}
	}
	
	void Update () 
	{
		
	}

	public void SwapLanguage()
	{
		switch(_language)
		{
		case "EN":
			PlayerPrefs.SetString ("Language", "NL");
			break;
		case "NL":
			PlayerPrefs.SetString ("Language", "EN");
			break;
		}
		_language = PlayerPrefs.GetString ("Language");
		SetLanguageFlag ();
		if (OnLanguageSwap != null) {
			OnLanguageSwap ();
		}
	}

	void SetLanguageFlag()
	{
		switch(_language){
		case "EN":
			GetComponent<Image>().sprite = imgEN;
			break;
		case "NL":
			GetComponent<Image>().sprite = imgNL;
			break;
		}
	}
}
