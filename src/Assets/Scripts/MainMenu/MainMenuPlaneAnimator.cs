/*
 * Plays one of three plane animations at random on this object, never the same one twice in a row.
 * The first plays after 3 seconds, then one plays every 10 to 14 whole seconds.
 */
using UnityEngine;

public class MainMenuPlaneAnimator : MonoBehaviour {

	float _nextAnimTimer = 3f;
	int _oldAnimation;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		_nextAnimTimer = _nextAnimTimer - Time.deltaTime;

		if (_nextAnimTimer <= 0)
		{
			int randomanim = Random.Range(0,3);

			// _oldAnimation starts at 0, so the first pick is never mm_plane_1.
			while (randomanim == _oldAnimation)
			{
				randomanim = Random.Range(0,3);
			}

			switch(randomanim)
			{
			case 0:
				GetComponent<Animation>().Play("mm_plane_1");
				break;
			case 1:
				GetComponent<Animation>().Play("mm_plane_2");
				break;
			case 2:
				GetComponent<Animation>().Play("mm_plane_3");
				break;
			default:
				GetComponent<Animation>().Play("mm_plane_1");
				break;
			}
			_oldAnimation = randomanim;
			_nextAnimTimer = Random.Range(10,15);
		}
	}
}
