using UnityEngine;

public class GenericMessage : MonoBehaviour {

	public string text;
	public float duration;
	private float width = 200;
	private float height = 100;
	private float x;
	private float y;
	private bool expired = false;

	void Start () {
		// Positions the box's top-left at half the screen width and two thirds down the height.
		x = Screen.width/2;
		y = Screen.height-Screen.height/3;
	}

	public void SetMessage(string text, float duration) {
		this.text = text;
		this.duration = duration;
	}

	void OnGUI()
	{
		if(!expired) {
			GUI.BeginGroup(new Rect(x,y,width,height));
			GUILayout.Box(text);
			GUI.EndGroup();

			// The countdown runs inside OnGUI, which can fire several times a frame, so it
			// only advances on the repaint event.
			if(Event.current.type == EventType.Repaint) duration-=Time.deltaTime;
			if(duration <= 0f) {
				expired = true;
				Destroy(gameObject);
				GenericMessageManager.MessageExpired();
			}
		}
	}
}
