/*
 * Shows or hides a world sign through NGUI tweens depending on where the local player and main
 * camera are, and keeps it turned toward the player. Each LateUpdate measures the sign against the
 * player in CalculateDistance and flips m_Active only on a change, so each show or hide sequence
 * plays once per transition. While the sign is shown, ParentRotationObject turns to face the
 * player, its yaw limited by MinYRot and MaxYRot. The local player is fetched in Start and fetched
 * again until found.
 */
using UnityEngine;

public class TUUIInnerBaseSignage : MonoBehaviour
{
    public GameObject ParentRotationObject;

    public TweenScale BackgroundTween;
    public TweenScale LabelTween;
    public TweenAlpha MainAlphaTween;
    public TweenAlpha BGDetail1AlphaTween;
    public TweenAlpha BGDetail2AlphaTween;

    public float MaxDrawDistance;

    public float MaxYRot;
    public float MinYRot;

    public bool CheckXBehind;
    public bool CheckYBehind;
    public bool CheckZBehind;

    public bool PositiveBehindCheck;

    GameObject m_LocalPlayer;

    bool m_Active;
    float m_Distance;
    bool m_IsVisible;
    bool m_InRange;
    bool m_Behind;

    void Start()
    {
        m_LocalPlayer = PlayerControlClient.localPlayer;
    }

    /// <summary>
    /// Visible means the sign has a positive viewport depth, that is, it lies in front of the
    /// camera. Only the behind tests for the chosen PositiveBehindCheck direction run, and a later
    /// enabled axis overwrites an earlier one, so with X and Z both checked Z decides; with no axis
    /// checked m_Behind stays false. Example: with Z checked and positive, player z 5 against sign
    /// z 3 counts as behind.
    /// </summary>
    void CalculateDistance(Vector3 meshCenterPos, float cameraMinimumViewDistance)
    {
        Vector3 localPlayerPosition = m_LocalPlayer.transform.position;

        m_IsVisible = cameraMinimumViewDistance > 0;

        if(CheckXBehind && PositiveBehindCheck)
        {
            m_Behind = localPlayerPosition.x > meshCenterPos.x;
        }
        if(CheckYBehind && PositiveBehindCheck)
        {
            m_Behind = localPlayerPosition.y > meshCenterPos.y;
        }
        if(CheckZBehind && PositiveBehindCheck)
        {
            m_Behind = localPlayerPosition.z > meshCenterPos.z;
        }

        if(CheckXBehind && !PositiveBehindCheck)
        {
            m_Behind = localPlayerPosition.x < meshCenterPos.x;
        }
        if(CheckYBehind && !PositiveBehindCheck)
        {
            m_Behind = localPlayerPosition.y < meshCenterPos.y;
        }
        if(CheckZBehind && !PositiveBehindCheck)
        {
            m_Behind = localPlayerPosition.z < meshCenterPos.z;
        }

        m_Distance = Vector3.Distance(localPlayerPosition, meshCenterPos);
        // The range test includes MaxDrawDistance itself.
        m_InRange = m_Distance <= MaxDrawDistance;
    }

    void LateUpdate()
    {
        // The frame that finds the player does nothing else, so the sign starts updating one frame
        // later.
        if(m_LocalPlayer == null)
        {
            m_LocalPlayer = PlayerControlClient.localPlayer;
            return;
        }

        if(Camera.main == null)
        {
            return;
        }

        // Without the background tween the sign is never shown or turned.
        if(BackgroundTween == null)
        {
            return;
        }

        Vector3 position = transform.position;
        Vector3 cameraView = Camera.main.WorldToViewportPoint(position);

        CalculateDistance(position, cameraView.z);

        if(m_Active)
        {
            //turn off
            if(!m_InRange || !m_IsVisible || m_Behind)
            {
                // The delays are zeroed so the hide starts at once instead of waiting for the
                // show-time offset.
                LabelTween.delay = 0.0f;
                BGDetail1AlphaTween.delay = 0.0f;
                BGDetail2AlphaTween.delay = 0.0f;
                
                LabelTween.Play(false);

                // Clearing the finish callback keeps the background's reverse play from calling
                // anything.
                BackgroundTween.callWhenFinished = string.Empty;
                BackgroundTween.Play(false);

                MainAlphaTween.Play(false);
                BGDetail1AlphaTween.Play(false);
                BGDetail2AlphaTween.Play(false);

                m_Active = false;
            }
        }
        else
        {
            //turn on
            if(m_InRange && m_IsVisible && !m_Behind)
            {
                if(m_LocalPlayer == null)
                {
                    m_LocalPlayer = PlayerControlClient.localPlayer;
                }

                BackgroundTween.Play(true);
                MainAlphaTween.Play(true);

                // Delays the label and detail tweens so they finish together with the background:
                // a 0.5 s background and a 0.2 s label give a 0.3 s delay.
                LabelTween.delay = BackgroundTween.duration - LabelTween.duration;
                BGDetail1AlphaTween.delay = BackgroundTween.duration - LabelTween.duration;
                BGDetail2AlphaTween.delay = BackgroundTween.duration - LabelTween.duration;

                LabelTween.Play(true);
                BGDetail1AlphaTween.Play(true);
                BGDetail2AlphaTween.Play(true);

                m_Active = true;
            }
        }

        if(m_Active && m_LocalPlayer != null)
        {
            Vector3 newFacingDir = m_LocalPlayer.transform.position - ParentRotationObject.transform.position;
            // Flattening the direction keeps the sign upright, turning it only about Y.
            newFacingDir.y = 0.0f;
            ParentRotationObject.transform.rotation = Quaternion.LookRotation(newFacingDir);
            
            // eulerAngles.y lies in [0, 360), so the limits are compared on that range, and a yaw
            // past either limit is replaced by that limit.
            if(ParentRotationObject.transform.rotation.eulerAngles.y > MaxYRot)
            {
                ParentRotationObject.transform.rotation = Quaternion.Euler(new Vector3(ParentRotationObject.transform.rotation.x, MaxYRot, ParentRotationObject.transform.rotation.z)); 
            }
            if(ParentRotationObject.transform.rotation.eulerAngles.y < MinYRot)
            {
                ParentRotationObject.transform.rotation = Quaternion.Euler(new Vector3(ParentRotationObject.transform.rotation.x, MinYRot, ParentRotationObject.transform.rotation.z)); 
            }
        }
    }
}
