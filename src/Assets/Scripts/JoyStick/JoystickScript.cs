/*
 * Turns the mouse or a single touch into an on-screen stick offset. A press only counts if it
 * starts within activationRadius of the stick base. While held, the offset from the base is capped
 * at radius, and both distances are scaled by the canvas x scale. Releasing resets the offset to
 * zero. Other scripts read the direction, power and pressed state every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoystickScript : MonoBehaviour {

	private bool _pressed;
	public Sprite image;
	private Vector3 _input;
	private GameObject _stick;
	public float radius = 50f, activationRadius = 50f;
	private CanvasScaler cscaler;
	private Vector3 _localScale;

	void Start() {
		_localScale = GameObject.Find("Canvas").GetComponent<RectTransform> ().localScale;
		_input = Vector3.zero;
		_stick = transform.FindChild ("Stick").gameObject;
		_stick.GetComponent<Image>().sprite = image;
		_stick.transform.localPosition = Vector3.zero;
		cscaler = GameObject.Find ("Canvas").GetComponent<CanvasScaler> ();
	}

	public Vector3 getInputDirection() {
		return _input.normalized;
	}

	public float getInputPower() {
		float output = 0f;
		// With radius 50 and scale 1 the divisor is 30, so a 20-pixel drag gives about 0.67, and
		// anything past 30 pixels clamps to 1.
		output = _input.magnitude / (radius * _localScale.x * 0.6f);
		if (output > 1f) {
			output = 1f;
		} 
		print (output);
		return output;
	}

	// Update is called once per frame
	void Update () {
		Vector3 mousePos = Input.mousePosition;
	
		if(Input.GetMouseButton(0) && _pressed == false && Vector3.Distance(mousePos, transform.position) <= activationRadius * _localScale.x) {
			_pressed = true;
		}

		if(Input.GetMouseButton(0) && _pressed) {
			if(Vector3.Distance(mousePos, transform.position) > radius * _localScale.x) {
				_input = (mousePos - transform.position).normalized * (radius * _localScale.x);
			} else {
				_input = mousePos - transform.position;
			}
		}

		if(!Input.GetMouseButton(0)) {
			_pressed = false;
			_input = Vector3.zero;
		}

		_stick.transform.localPosition = _input / _localScale.x;
	}

	public bool pressed {
		get { return _pressed; }
	}
}
