using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlaneSkin : MonoBehaviour
{
    public List<Sprite> planeSkin = new List<Sprite>();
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
        // Runs on every enable, so a choice made while this object was hidden still shows.
        ApplyPlaneSkin(PlayerPrefs.GetInt("planeID"));
    }

    public void ApplyPlaneSkin(int planeID)
    {
        // Indexes planeSkin by the saved "planeID", which must be a valid index into planeSkin.
        transform.GetComponent<Image>().sprite = planeSkin[PlayerPrefs.GetInt("planeID")];
    }
}
