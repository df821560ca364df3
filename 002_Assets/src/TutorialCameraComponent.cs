/*
 * Plays a list of animation clips on a copy of the main camera as a tutorial cutscene. Start
 * clones the main camera, removes its follow script, disables it and builds a rig parented under
 * this object. DoActions hides the HUD and social layers, places the rig, queues the clips with
 * the first one paused, turns on the camera after a fixed update, puts the UI camera above it and
 * can lock input. Update moves to the next clip each time one stops; after the last,
 * RestoreSettings undoes the changes and the step completes.
 */
using System;
using System.Collections;
using Logging;
using UnityEngine;

public class TutorialCameraComponent : TutorialActionComponent
{
    public AnimationClip[] clips;
    public bool wait;
    public bool lockControls = true;
    public CameraType cameraType;
    /// <summary>
    /// When set, the camera sits two levels below a new root object, and the clips animate that
    /// root.
    /// </summary>
    public bool isFromMaya;

    private AnimationClip[] animationClips;
    /// <summary>
    /// Index of the playing clip; set to -1 so the first PlayNextCameraClip moves to 0.
    /// </summary>
    private int currentClip;
    private Animation cameraAnimation;

    private Camera m_camera;
    private float m_originalUiCameraDepth;
    private Transform m_cameraTrans;


    public enum CameraType
    {
        WorldPosition,
        PlayerPosition
    }

    public override void Start()
    {
        Camera mainCamera = Camera.main;

        base.Start();
        // The clone keeps the main camera's components; it stays disabled until the cutscene
        // shows.
        m_camera = (Instantiate(mainCamera.gameObject) as GameObject).GetComponent<Camera>();
        m_camera.enabled = false;
        // Untagged so that Camera.main still returns the original camera.
        m_camera.tag = "Untagged";

        ThirdPersonCamera component = m_camera.GetComponent<ThirdPersonCamera>();
        if (component)
        {
            Destroy(component);
        }

        if (isFromMaya)
        {
            // The camera sits at zero local offset under an intermediate object, so the root's
            // animated transform sets the view.
            m_cameraTrans = new GameObject().transform;
            cameraAnimation = m_cameraTrans.gameObject.AddComponent<UnityEngine.Animation>();

            m_cameraTrans.name = "TutorialCamera";

            GameObject middleMan = new GameObject();
            middleMan.name = "unityExportConversion";
            middleMan.transform.parent = m_cameraTrans;

            m_camera.transform.parent = middleMan.transform;
            m_camera.transform.localPosition = Vector3.zero;
            m_camera.transform.localRotation = Quaternion.identity;

            m_camera.gameObject.name = "Camera";
        }
        else
        {
            m_cameraTrans = m_camera.transform;
            cameraAnimation = m_camera.GetComponent<UnityEngine.Animation>();
            if (cameraAnimation == null)
            {
                cameraAnimation = m_camera.gameObject.AddComponent<UnityEngine.Animation>();
            }
            else
            {
                Logger.Warning<GameLog> (GameLog.TUTORIAL, new object[]{"Animation component already found on the camera.\nDo you have cameras in consecutive items?"});
            }

            m_camera.gameObject.name = "TutorialCamera";
        }

        // Parked under this object until DoActions places it.
        m_cameraTrans.parent = transform;
        // One step above the main camera: main depth -1 gives the cutscene camera depth 0.
        m_camera.depth = mainCamera.depth + 1.0f;
    }

    public override void DoActions(GameObject player, params object[] data)
    {
        // Without wait, the step is marked complete at once, yet the clips still play.
        if (!wait)
        {
            SetComplete(player);
        }

        Logger.Info<GameLog> (GameLog.TUTORIAL, new[]{"PlayCamera"});
        // With no clips it returns before hiding UI or locking input.
        if (clips == null || clips.Length == 0)
        {
            Logger.Error<GameLog> (GameLog.TUTORIAL, new[]{"Tutorial " + gameObject.name + " PlayCamera - no anim clip specified!"});
            return;
        }

        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene(TUUILayer.HUD0, true), true);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene(TUUILayer.UISocialLeft, true), true);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene(TUUILayer.UISocialRight, true), true);

        if (cameraType == CameraType.PlayerPosition)
        {
            // PlayerPosition moves with the local player; WorldPosition detaches the rig so the
            // zeroed local pose below means the world origin.
            m_cameraTrans.parent = PlayerControlClient.localPlayer.transform;
        }
        else
        {
            m_cameraTrans.parent = null;
        }

        m_cameraTrans.localRotation = Quaternion.identity;
        m_cameraTrans.localPosition = Vector3.zero;

        if (cameraAnimation)
        {
            animationClips = clips;
            foreach (AnimationClip clip in animationClips)
            {
                Logger.Info<GameLog> (GameLog.TUTORIAL, new[]{" Clip " + clip.name});
                cameraAnimation.AddClip(clip, clip.name);
            }

            currentClip = -1;
            if (!PlayNextCameraClip())
            {
                CameraComplete();
            }
            else
            {
                // The camera turns on one fixed update later, after the first clip has been
                // started paused.
                StartCoroutine(EnableCutsceneCamera());
            }
        }

        m_originalUiCameraDepth = UICamera.mainCamera.depth;
        // Keeps the UI above the cutscene: a cutscene depth of 0 puts the UI camera at 1.
        UICamera.mainCamera.depth = m_camera.depth + 1.0f;

        if (lockControls)
        {
            InputManager.PushContext(InputToAction.Context.NoInputWithoutPause);
        }
    }

    private IEnumerator EnableCutsceneCamera()
    {
        yield return new WaitForFixedUpdate();
        m_camera.enabled = true;
    }

    private void Update()
    {
        // Runs the clip checks only while the camera is on, so the first clip stays paused until
        // EnableCutsceneCamera.
        if (m_camera.enabled)
        {
            CheckEndCameraAnimation();
        }
    }

    private bool PlayNextCameraClip()
    {
        currentClip++;
        if (currentClip >= animationClips.Length)
        {
            return false;
        }
        Logger.Info<GameLog> (GameLog.TUTORIAL, new object[]{"PlayNextCameraClip currentClip=" + currentClip + " name=" + animationClips[currentClip].name, cameraAnimation.gameObject});
        cameraAnimation.Play(animationClips[currentClip].name);
        // Each clip starts at speed 0; CheckEndCameraAnimation sets it to 1 on the next frame it
        // runs.
        cameraAnimation[animationClips[currentClip].name].speed = 0f;
        return true;
    }

    private void CheckEndCameraAnimation()
    {
        // A stopped clip moves on to the next; after the last one, all clips are removed and the
        // cutscene ends.
        if (cameraAnimation && !cameraAnimation.isPlaying)
        {
            if (!PlayNextCameraClip())
            {
                Logger.Info<GameLog> (GameLog.TUTORIAL, new object[]{"Camera clip ended " + cameraAnimation.name, cameraAnimation.gameObject});
                AnimationClip[] array = animationClips;
                for (int i = 0; i < array.Length; i++)
                {
                    AnimationClip clip = array[i];
                    cameraAnimation.RemoveClip(clip);
                }
                CameraComplete();
            }
            return;
        }
        // While a clip plays, its speed is set to 1 again each frame, releasing a clip that was
        // started paused.
        if (cameraAnimation != null && animationClips != null && animationClips.Length != 0)
        {
            cameraAnimation[animationClips[currentClip].name].speed = 1f;
        }
    }

    private void CameraComplete()
    {
        RestoreSettings();
        SetComplete(PlayerControlClient.localPlayer);
    }

    /// <summary>
    /// Undoes DoActions: hides the camera, parks the rig, restores the UI depth, shows the layers
    /// again and pops the input context if one was pushed.
    /// </summary>
    private void RestoreSettings()
    {
        m_camera.enabled = false;
        m_cameraTrans.parent = transform;
        UICamera.mainCamera.depth = m_originalUiCameraDepth;

        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_ShowScene(TUUILayer.HUD0), true);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_ShowScene(TUUILayer.UISocialLeft), true);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_ShowScene(TUUILayer.UISocialRight), true);

        if (lockControls)
        {
            InputManager.PopContext(InputToAction.Context.NoInputWithoutPause);
        }
    }

    public override void PlayerLeft(GameObject player, params object[] data)
    {
        // Restores settings first so a player leaving mid-cutscene gets the HUD and input back.
        RestoreSettings();
        base.PlayerLeft(player, data);
    }
}
