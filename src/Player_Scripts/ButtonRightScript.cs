using UnityEngine;
using UnityEngine.UI;

public class ButtonRightScript : Button {
	
	public ButtonRightScript(){
		
	}//Constructor0
	
	/// <summary>
	/// Polled every frame, so steering repeats while held, not once per click.
	/// </summary>
	public void Update(){
		if (IsPressed())
			WhilePressed();
	}//method Update
	
	public void WhilePressed() {
		GameObject.Find("Plane").GetComponent<PlaneScript>().steerRight(90f);
	}//method WhilePressed
	
}//class ButtonRightScript
