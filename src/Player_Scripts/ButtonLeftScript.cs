using UnityEngine;
using UnityEngine.UI;

public class ButtonLeftScript : Button {
	
	public ButtonLeftScript(){
		
	}//Constructor0
	
	/// <summary>
	/// Polled every frame, so steering repeats while held, not once per click.
	/// </summary>
	public void Update(){
		if (IsPressed())
			WhilePressed();
	}//method Update
	
	public void WhilePressed() {
		GameObject.Find("Plane").GetComponent<PlaneScript>().steerLeft(90f);
	}//method WhilePressed
	
}//class ButtonLeftScript
