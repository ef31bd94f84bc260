/*
 * Shows and hides the plane selection area by playing named clips on its Animation, in an options
 * variant and a welcome-screen variant, activating the close button on show and deactivating it on
 * hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectPlaneButton : MonoBehaviour
{

    public GameObject planeScrollArea;
    public GameObject btn_closePlaneSelection;
    // Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
      
    }

    public void ShowPlaneSelect()
    {
        planeScrollArea.GetComponent<Animation>().Play("options_showPlaneSelect");
        btn_closePlaneSelection.SetActive(true);
    }

    public void ShowPlaneSelectWelcomeScreen()
    {
        planeScrollArea.GetComponent<Animation>().Play("welcomeScreen_showPlaneSelect");
        btn_closePlaneSelection.SetActive(true);
    }

    public void HidePlaneSelect()
    {
        planeScrollArea.GetComponent<Animation>().Play("options_hidePlaneSelect");
        btn_closePlaneSelection.SetActive(false);
    }
    public void HidePlaneSelectWelcomeScreen()
    {
        planeScrollArea.GetComponent<Animation>().Play("welcomeScreen_hidePlaneSelect");
        btn_closePlaneSelection.SetActive(false);
    }

}
