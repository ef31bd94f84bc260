/*
 * Runs the first-launch welcome flow: enter a name, pick a plane, close. Start skips the panel
 * when PlayerPrefs Tutorial is 2. Otherwise it sets the language to NL, calls the menu manager's
 * language toggle and clears the stored name. Update enables the apply button only while the name
 * field has text. CloseWelcomePanel marks the flow done. If the first open lobby has a specific
 * name, it also plays a cloud transition and schedules the multiplayer overview at 0.8 s and a
 * join of that lobby at 1.2 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class WelcomeScreen : MonoBehaviour {

    public GameObject pnlWelcome;
    public GameObject btnApply;
    public GameObject pnlSelectName;
    public GameObject pnlSelectPlane;
    public GameObject nameInputField;
	// Use this for initialization
	void Start ()
	{
        // Enables the mask on PlanesToSelect so plane buttons outside its rectangle are clipped.
        pnlSelectPlane.transform.FindChild("PlanesToSelect").GetComponent<Mask>().enabled = true;
        btnApply.GetComponent<Button>().interactable = false;

	    // 2 is the value CloseWelcomePanel writes, so the welcome panel shows until the flow has
	    // been completed once.
	    if (PlayerPrefs.GetInt("Tutorial") == 2)
	    {
	        pnlWelcome.SetActive(false);
	    }
        else
	    {
	        PlayerPrefs.SetString("Language", "NL");
	        GameObject.Find("PresentationMenuManager").GetComponent<MenuManager>().ToggleLanguage();
	        PlayerPrefs.SetString("PlayerName",string.Empty);
	    }
	}
	
	// Update is called once per frame
	void Update () {
	    // Checked every frame so the button follows each keystroke; both interactable and enabled
	    // are toggled together.
	    if (nameInputField.GetComponent<InputField>().text != string.Empty)
	    {
            btnApply.GetComponent<Button>().interactable = true;
            btnApply.GetComponent<Button>().enabled = true;
	    }
        else
        {
            btnApply.GetComponent<Button>().interactable = false;
            btnApply.GetComponent<Button>().enabled = false;
            
        }
	}

    public void RecieveName()
    {
        // Saves the field text as is; Update keeps the apply button off while the field is empty.
        PlayerPrefs.SetString("PlayerName", nameInputField.GetComponent<InputField>().text);
    }

    public void CloseSelectNamePanel()
    {
        pnlSelectName.GetComponent<Animation>().Play("welcomeScreen_HideNamePanel");
        pnlSelectPlane.GetComponent<Animation>().Play("welcomeScreen_ShowPlanePanel");
    }

    public void CloseWelcomePanel()
    {
        PlayerPrefs.SetInt("Tutorial", 2);

        ClientScript _client = GameObject.Find("Client").GetComponent<ClientScript>();

        // Only the first open lobby is checked; with no lobbies or a different name, the panel
        // just fades out without joining.
        if (_client.openLobbies.Count > 0)
        {
            if (_client.openLobbies[0].name == "Gamification Presentation")
            {
                _client.SendSocketClientInfoUpdate();
                GameObject.Find("PresentationMenuManager").GetComponent<MenuManager>().pnlTransition.SetActive(true);
                GameObject.Find("PresentationMenuManager").GetComponent<MenuManager>().pnlTransition.GetComponent<TransitionClouds>().FadeIn();

                // Timed against the 0.8 s cloud fade-in: the overview is swapped in once the
                // screen is covered, and the join at 1.2 s fades the clouds back out.
                Invoke("InvokeMultiplayerFade", 0.8f);
                Invoke("InvokeLobbyJoin", 1.2f);
            }   
        }
        
        
        gameObject.GetComponent<Animation>().Play("welcomeScreen_BackgroundFadeOut");
        pnlSelectPlane.GetComponent<Animation>().Play("welcomeScreen_HidePlanePanel");
        
    }

    public void InvokeMultiplayerFade()
    {
        GameObject.Find("PresentationMenuManager").GetComponent<MenuManager>().ShowMultiPlayerLevelOverview();
        GameObject.Find("PresentationMenuManager").GetComponent<MenuManager>().HideBackground();
    }

    public void InvokeLobbyJoin()
    {
        GameObject.Find("PresentationMenuManager").GetComponent<MenuManager>().pnlTransition.GetComponent<TransitionClouds>().FadeOut();
        ClientScript _client = GameObject.Find("Client").GetComponent<ClientScript>();
        // Reads openLobbies[0] again at call time, so the list must still be non-empty 1.2 s after
        // CloseWelcomePanel checked it.
        _client.SendSocketJoinLobby(_client.openLobbies[0].lobbyId);
        GameObject.Find("Canvas").GetComponent<ClientHUD>().changeHudState(ClientHUD.HudState.InLobby);
    }
}
