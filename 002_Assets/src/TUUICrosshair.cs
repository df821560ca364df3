using UnityEngine;
#if !UNITY_EDITOR && !SKIP_SERVER_CHALLENGE
 using uLobby;
#endif

public class TUUICrosshair : MonoBehaviour {

    public GameObject outerCircle;
    private TweenAlpha outerTweenAlpha;
    private TweenScale outerTweenScale;

    private bool trackTargetStatus = false;

    void Start()
    {
        outerTweenAlpha = outerCircle.GetComponent<TweenAlpha>();
        outerTweenScale = outerCircle.GetComponent<TweenScale>();
    }


    void Update()
    {
        //grab our current target
        UITargetInfo targetInfo = IGameUI.GetUITargetInfo();

        //we dont have a target
        if (targetInfo.m_Object == null && trackTargetStatus == true)
        {
            trackTargetStatus = false;
            outerTweenAlpha.Play(false);
            outerTweenScale.Play(false);
            return;
        }

        //we have a target
        if (targetInfo.m_Object != null && trackTargetStatus == false)
        {
            trackTargetStatus = true;
            outerTweenAlpha.Play(true);
            outerTweenScale.Play(true);
            return;

        }
    }

}
