using UnityEngine;

/** Helper class to automatically resize a background sprite to fit the rendered size of a UILabel
*/
[ExecuteInEditMode()]
public class UIShrinkToFitText : MonoBehaviour {

	/// <summary>
	/// The label whose printed size drives the background dimensions.
	/// </summary>
	public UILabel labelTarget;

	UISprite background;

	// Use this for initialization
	void Start () {
	
		if( !labelTarget )
			Logging.Logger.Error(GameLog.INTERFACES, "No UILabel is targeted for background stretch", this);

		// Falls back to a sprite on the same object when none is assigned.
		if( !background )
			background = GetComponent<UISprite>();

		if( !background )
			Logging.Logger.Error(GameLog.INTERFACES, "No background for us to shrink around the text", this);
	
	}
	
	// Update is called once per frame
	void Update () {

		// Runs in edit mode too, so the background tracks label changes in the editor.
		if( labelTarget )
		{
			Transform labelTransform = labelTarget.transform;
			
			Vector3 labelPosition = labelTransform.localPosition;
			Vector3 textScale = labelTransform.localScale;
			
			//Calculate the "printed size" manually, the system value is broken in certain cases
			Vector2 textSize = labelTarget.printedSize;
			// printedSize ignores the label's local scale, so the scale is applied here.
			textSize.x *= textScale.x;
			textSize.y *= textScale.y;
			
			//We then add in some padding, to try to make it look how we want
			Vector4 borderSize = background.border;
			
			// Adds both borders, plus twice the label's inset beyond the left border. For example,
			// with printed width 100, borders of 10 and x of 15, the width is 100 + 20 + 10 = 130.
			textSize.x += borderSize.x + borderSize.z + ( labelPosition.x - borderSize.x ) * 2;
			
			// The y position is negated because the label sits below the sprite's top edge.
			textSize.y += borderSize.y + borderSize.w + ( -labelPosition.y - borderSize.y ) * 2;
			
			background.width = Mathf.RoundToInt(textSize.x);
			background.height = Mathf.RoundToInt(textSize.y);
		}
	}
}
