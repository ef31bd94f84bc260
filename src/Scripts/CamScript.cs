/*
 * Keeps the camera over a followed object on the ground plane. Each frame it copies the object's x
 * and z, keeps its own height, and then clamps both axes so the view stops short of the level
 * edges.
 */
using UnityEngine;

public class CamScript : MonoBehaviour {
	public GameObject objectToFollow;
	public GameManager gameManager;
	Vector2 _levelBoundaries = new Vector2(9f, 9.5f);

	void Start () 
	{

	}
	
	void Update () 
	{
		if(objectToFollow != null){
			transform.position = new Vector3(objectToFollow.transform.position.x, transform.position.y, objectToFollow.transform.position.z);
			
			//X Axis cam-limit
			if(transform.position.x >= (_levelBoundaries.x - 1.95f)){
				// X is clamped to ±(9 − 1.95) = ±7.05, so a target at x = 8 leaves the camera at
				// 7.05.
				transform.position = new Vector3((_levelBoundaries.x - 1.95f), transform.position.y, transform.position.z);
			}
			if(transform.position.x <= -(_levelBoundaries.x - 1.95f)){
				transform.position = new Vector3(-(_levelBoundaries.x - 1.95f), transform.position.y, transform.position.z);
			}

			//Z Axis Cam-limit
			if(transform.position.z >= (_levelBoundaries.y - 0.9f)){
				// Z is clamped to ±(9.5 − 0.9) = ±8.6.
				transform.position = new Vector3(transform.position.x, transform.position.y, (_levelBoundaries.y - 0.9f));
			}
			if(transform.position.z <= -(_levelBoundaries.y - 0.9f)){
				transform.position = new Vector3(transform.position.x, transform.position.y, -(_levelBoundaries.y - 0.9f));
			}
		}
	}
}
