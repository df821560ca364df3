/*
 * On the client only, sets the local user's tutorial state to newState and completes; when
 * ClientOnly is false it does nothing.
 */
using UnityEngine;

public class TutorialStateProgressComponent : TutorialActionComponent {


	public TutorialSequence.TutorialState newState;

	public override void DoActions(GameObject a, params object[] data) {
		if (ClientOnly)
		{
            NetworkUserClient user = IGameUI.GetLocalUser().GetComponent<NetworkUserClient>();

			TutorialSequence.SetTutorialState(user, newState, false);
			SetComplete(a);
		}
	}		
}
