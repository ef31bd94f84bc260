/*
 * Resizes this RectTransform every frame to RectHeight tall, and wide enough to cover twice the
 * furthest child edge left of its origin, plus offSetX.
 */
using UnityEngine;

public class MyContentFitter : MonoBehaviour {

	public float RectHeight = 187f;
	public float offSetX;

	// Use this for initialization
	void Start () {

	}

	public void showRectBegin(){
		transform.localPosition = new Vector3 (GetComponent<RectTransform> ().sizeDelta.x / 2, 0, 0);
	}

	public void Update(){
		

		RectTransform rectSelf = transform as RectTransform;
		rectSelf.sizeDelta = new Vector2(0, RectHeight);

		for (int i = 0; i < transform.childCount; i++) {
			RectTransform rectChild = transform.GetChild(i) as RectTransform;

			// A child at x = -100 that is 50 wide has its left edge at -125, which gives width 250
			// + offSetX if that beats the current width.
			if(rectChild.localPosition.x - rectChild.sizeDelta.x/2 < 0)
			if((rectChild.localPosition.x - rectChild.sizeDelta.x/2)*-2 + offSetX > rectSelf.sizeDelta.x)
				rectSelf.sizeDelta = new Vector2( (rectChild.localPosition.x - rectChild.sizeDelta.x/2)*-2 + offSetX
				                                 , rectSelf.sizeDelta.y );
		}
	}
}
