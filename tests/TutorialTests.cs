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
