using UnityEngine;
using Xunit;

public class TutorialTests
{
    // Tutorial mentor step (TutorialMentorSpeechComponent) set not to wait, as one shown during a cinematic: the step
    // completes once its dialogue is queued on the mentor panels, not when the dialogue ends.
    [Fact]
    public void AMentorStepSetNotToWaitCompletesWhenItsDialogueIsQueued()
    {
        GameObject scene = MentorScene();
        try
        {
            TutorialMentorSpeechComponent step = NGUITools.AddChild(scene).AddComponent<TutorialMentorSpeechComponent>();
            step.dialogueData = new MentorDialogueData { dialogueLetterboxActions = new[] { new MentorDialogueData.DialogueLetterboxAction() } };
            step.startDelay = 60;
            scene.SetActive(true);
            EngineHost.Frame();
            step.DoActions(null);
            EngineHost.Frame();
            Assert.True(step.Complete);
        }
        finally
        {
            Object.Destroy(scene);
            EngineHost.Frame();
        }
    }

    // Mentor panels (UITutorialMentorPanels), a line on the right panel: when the dialogue ends, the right panel
    // closes.
    [Fact]
    public void TheRightMentorPanelClosesWhenItsDialogueEnds()
    {
        Assert.NotNull(TestGame.User);
        GameObject scene = MentorScene();
        try
        {
            UITutorialMentorPanels panels = scene.GetComponentInChildren<UITutorialMentorPanels>(true);
            panels.m_left = Mentor(panels.gameObject);
            UITutorialMentor right = panels.m_right = Mentor(panels.gameObject);
            scene.SetActive(true);
            Assert.True(EngineHost.RunUntil(() => !right.mainPanel.activeSelf, 5));   // the panels start closed

            MentorDialogueData.DialogueLetterboxAction line = new MentorDialogueData.DialogueLetterboxAction { side = UITutorialMentor.Side.Right, durationOverride = 1 };
            panels.AddDialogue(new MentorDialogueData { dialogueLetterboxActions = new[] { line } });
            Assert.True(EngineHost.RunUntil(() => right.mainPanel.activeSelf, 5));
            Assert.True(EngineHost.RunUntil(() => !panels.IsPlaying(), 10));
            Assert.True(EngineHost.RunUntil(() => !right.mainPanel.activeSelf, 5));
        }
        finally
        {
            Object.Destroy(scene);
            EngineHost.Frame();
        }
    }

    // A mentor panel with its widgets and tweens, which call it back as its prefab's do (each chain of frame tweens
    // cut to one): the frame's tween in ends by showing the speech panel, the speech panel's tween out by closing it.
    static UITutorialMentor Mentor(GameObject parent)
    {
        UITutorialMentor mentor = NGUITools.AddChild(parent).AddComponent<UITutorialMentor>();
        mentor.mainPanel = NGUITools.AddChild(mentor.gameObject);
        mentor.actorSprite = NGUITools.AddChild(mentor.mainPanel).AddComponent<UISprite>();
        mentor.actorOverlaySprite = NGUITools.AddChild(mentor.mainPanel).AddComponent<UISprite>();
        mentor.mouthSprite = NGUITools.AddChild(mentor.mainPanel).AddComponent<UISprite>();
        mentor.spriteBackgroundWidget = NGUITools.AddChild(mentor.mainPanel).AddComponent<UIWidget>();
        mentor.m_FrameBottomAlphaIn = NGUITools.AddChild(mentor.mainPanel).AddComponent<TweenAlpha>();
        mentor.m_FrameTopAlphaIn = NGUITools.AddChild(mentor.mainPanel).AddComponent<TweenAlpha>();
        mentor.m_SpeechPanelTweenIn = NGUITools.AddChild(mentor.mainPanel).AddComponent<TweenAlpha>();
        mentor.m_SpeechPanelTweenOut = NGUITools.AddChild(mentor.mainPanel).AddComponent<TweenAlpha>();
        foreach (TweenAlpha tween in mentor.mainPanel.GetComponentsInChildren<TweenAlpha>(true))
        {
            tween.duration = 0.1f;
            tween.enabled = false;
        }
        mentor.m_FrameTopAlphaIn.AddOnFinished(mentor.OnActorTweenInComplete);
        mentor.m_SpeechPanelTweenOut.AddOnFinished(mentor.OnActorTweenOutComplete);
        return mentor;
    }

    // The tutorial's scene, inactive: its client-only sequence (not started), the instruction panel and the mentor
    // panels.
    static GameObject MentorScene()
    {
        GameObject scene = new GameObject("Tutorial");
        scene.SetActive(false);
        TutorialSequence sequence = scene.AddComponent<TutorialSequence>();
        sequence.clientOnly = true;
        sequence.enabled = false;
        NGUITools.AddChild(scene).AddComponent<UITutorialInstruction>().enabled = false;
        UITutorialMentorPanels panels = NGUITools.AddChild(scene).AddComponent<UITutorialMentorPanels>();
        panels.m_autobotActors = panels.m_decepticonActors = new UITutorialMentor.ActorData[0];
        return scene;
    }
}
