using UnityEngine;
using UnityEngine.UI;

public class ButtonDownScript : Button {
	
	public ButtonDownScript(){
		
	}//Constructor0
	
	/// <summary>
	/// Polled every frame, so the push repeats while held, not once per click.
	/// </summary>
	public void Update(){
		if (IsPressed())
			WhilePressed();
	}//method Update
	
	public void WhilePressed() {
		GameObject.Find("Plane").GetComponent<PlaneScript>().accelerateBackwards(4f);
	}//method WhilePressed
	
}//class ButtonDownScript
