/*
 * Holds the player's plane choice and name both in fields and in PlayerPrefs under the keys
 * planeID and PlayerName.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSettings : MonoBehaviour
{

    private int _planeID;
    private string _playerName;
    public GameObject nameInputField;
    // Use this for initialization
    void Start ()
    {
   
    }
	
	// Update is called once per frame
	void Update ()
	{
	 
	}


    public void SetPlaneSkin(int planeID)
    {
        _planeID = planeID;
        PlayerPrefs.SetInt("planeID", _planeID);
    }

    public void SetPlayerName(string playerName)
    {
        _playerName = playerName;
        PlayerPrefs.SetString("PlayerName", _playerName);
    }

    /// <summary>
    /// Saves the field's text only when it is non-empty; an empty field is refilled with the saved
    /// name, so a blank entry never overwrites it.
    /// </summary>
    public void SetPlayerNameOptions()
    {
        _playerName = nameInputField.GetComponent<InputField>().text;
        if (_playerName != string.Empty)
        {
            PlayerPrefs.SetString("PlayerName", _playerName);
        }
        else
        {
            _playerName = PlayerPrefs.GetString("PlayerName");
            nameInputField.GetComponent<InputField>().text = PlayerPrefs.GetString("PlayerName");
        }
        
    }
    
    /// <summary>
    /// Reads and writes only the field; setting it does not update PlayerPrefs.
    /// </summary>
    public int planeID
    {
        get { return _planeID; }
        set { _planeID = value; }
    }

    public string playerName
    {
        get { return _playerName; }
        set { _playerName= value; }
    }

    public void SetQualitySettings()
    {
        
    }
}
