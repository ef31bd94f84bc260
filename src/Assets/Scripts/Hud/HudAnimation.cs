/*
 * Rewinds and replays the Animation component found on this object each time BumpAnimaion is
 * called.
 */
using UnityEngine;

public class HudAnimation : MonoBehaviour {
    private Animation _animBump;

    void Start()
    {
        _animBump = gameObject.GetComponent<Animation>();
    }

	// Update is called once per frame
	void Update () {
	
	}

    public void BumpAnimaion()
    {
        _animBump.Rewind();
        _animBump.Play();
    }
}
