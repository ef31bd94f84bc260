using UnityEngine;
using UnityEngine.UI;

public class RecieveName : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    void OnEnable()
    {
        // Refills the field from the saved "PlayerName" on every enable.
        GetComponent<InputField>().text = PlayerPrefs.GetString("PlayerName");
    }

}
