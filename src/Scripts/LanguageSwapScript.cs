/*
 * Every frame this sets the button's normal and pressed sprites to match the stored language. When
 * the stored value is neither language, it writes EN instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSwapScript : MonoBehaviour {

	public Sprite btn_en;
	public Sprite bt_en_pressed;
	public Sprite btn_nl;
	public Sprite btn_nl_pressed;
	
	void Start () {
	
	}
	
	void Update () {
		SwapLanguage ();
	}
	
	public void SwapLanguage(){
		// SpriteState is a struct, so the copy is edited and then assigned back.
		SpriteState temp = GetComponent<Button>().spriteState;
		if (PlayerPrefs.GetString ("Language") == "NL") {
			GetComponent<Image>().sprite = btn_nl;
			temp.pressedSprite = btn_nl_pressed;
		} else if (PlayerPrefs.GetString ("Language") == "EN") {
			GetComponent<Image>().sprite = btn_en;
			temp.pressedSprite = bt_en_pressed;
		} else {
			PlayerPrefs.SetString ("Language", "EN");
		}
		GetComponent<Button>().spriteState = temp;
	}
}
