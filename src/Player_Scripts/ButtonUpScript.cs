using UnityEngine;
using UnityEngine.UI;

public class ButtonUpScript : Button {
	
	public ButtonUpScript(){
		
	}//Constructor0
	
	/// <summary>
	/// Polled every frame, so the push repeats while held, not once per click.
	/// </summary>
	public void Update(){
		if (IsPressed())
			WhilePressed();
	}//method Update
	
	public void WhilePressed() {
		GameObject.Find("Plane").GetComponent<PlaneScript>().accelerateForward(4f);
	}//method WhilePressed
	
}//class ButtonUpScript
