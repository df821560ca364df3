/*
 * Holds one vote row's key and description labels, its button and its option index.
 */
using UnityEngine;

public class TUUIToastPopUpVoteOption : MonoBehaviour
{
	public UILabel keyLabel;
	public UILabel voteDescriptionLabel;
	public UIButton button;
	public int voteOptionIndex;
	
	
	private void Start()
	{
	}
}
