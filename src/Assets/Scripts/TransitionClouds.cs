/*
 * Plays paired left and right cloud animations to cover or uncover the screen; FadeOut also
 * schedules deactivation of this object after 0.8 seconds.
 */
using UnityEngine;

public class TransitionClouds : MonoBehaviour
{

    public GameObject leftClouds;
    public GameObject rightClouds;
    // Use this for initialization
    void Start ()
    {
        // Fades out on start only when both cloud animations are set to play automatically.
        if (leftClouds.GetComponent<Animation>().playAutomatically && rightClouds.GetComponent<Animation>().playAutomatically)
        {
            FadeOut();
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    public void FadeIn()
    {
        leftClouds.GetComponent<Animation>().Play("FadeInLeftTransition");
        rightClouds.GetComponent<Animation>().Play("FadeInRightTransition");
    }
    public void FadeOut()
    {
        leftClouds.GetComponent<Animation>().Play("FadeOutLeftTransition");
        rightClouds.GetComponent<Animation>().Play("FadeOutRightTransition");

        // Invoke finds the method by its string name, so this must match DeactivateGameObject
        // below.
        Invoke("DeactivateGameObject", 0.8f);
    }

    private void DeactivateGameObject()
    {
        gameObject.SetActive(false);
    }
}
