using System.Collections.Generic;
using GALRANIA.Streaming;
using UnityEngine;
using Xunit;

/// <summary>
/// Hint messages: tutorial triggers in rooms show their hint once per save, and the HUD's hint display shows queued
/// hints one at a time, dropping a repeat of the current one and letting a priority hint cut in.
/// </summary>
public class HintTests : ItemsInPlayTest
{
    [Fact]
    public void WalkingIntoAHintTriggerShowsItsHintOncePerSave()
    {
        hints.hintMessages.Add(new HintMessageData("hint_blink", "BlinkHint", "Press Space to blink.", null));
        var trigger = new GameObject("HintTrigger");
        var area = trigger.AddComponent<EventTrigger>();
        area.SetLayers(LayerMask.GetMask("Player", "Units"));
        var hint = trigger.AddComponent<HintMessageTrigger>(); // brings its SerializedIDComponent
        Set(hint, "_id", trigger.GetComponent<SerializedIDComponent>());
        Set(hint, "_hintMessage", new HintMessageReference("hint_blink", "BlinkHint"));
        Set(hint, "_triggerTargetLayers", (LayerMask)LayerMask.GetMask("Player"));
        Set(hint, "_triggerTarget", area);
        area.OnStreamableEnable(null); // the room streams in
        hint.OnChunkLoaded();
        CharacterController guard = Walker("Units", 10f);
        CharacterController walker = Walker("Player", 10f);

        guard.transform.position = Vector3.zero;
        UnityPlayer.Step(5);
        Assert.Equal("", hintField.text);
        walker.transform.position = Vector3.zero;
        UnityPlayer.Step(5);
        Assert.Equal("Press Space to blink.", hintField.text);

        UnityPlayer.Step(300); // the hint fades out
        walker.transform.position = new Vector3(10f, 0f, 0f);
        UnityPlayer.Step(2);
        walker.transform.position = Vector3.zero;
        UnityPlayer.Step(5);
        Assert.Equal("", hintField.text);
        Assert.True(GameServices.gameSaver.cachedFile.Load<bool>("HintMessageTrigger_" + ((SerializedIDComponent)Get(hint, "_id")).id + "_hasBeenTriggered"));
    }

    private static CharacterController Walker(string layer, float x)
    {
        var walker = new GameObject(layer);
        walker.layer = LayerMask.NameToLayer(layer);
        walker.transform.position = new Vector3(x, 0f, 0f);
        return walker.AddComponent<CharacterController>();
    }

    [Fact]
    public void HintsShowOneAtATimeARepeatOfTheShownOneIsDroppedAndAPriorityHintCutsIn()
    {
        var first = new HintMessageData("a", "A", "First hint", null);
        var shown = new List<(string text, int frame)>();
        hintDisplay.DisplayMessage(first);
        hintDisplay.DisplayMessage(new HintMessageData("b", "B", "Second hint", null));
        UnityPlayer.Step(2);
        hintDisplay.DisplayMessage(first);

        for (int frame = 0; frame < 700; frame++)
        {
            if (frame == 400)
            {
                hintDisplay.DisplayMessage(new HintMessageData("p", "P", "Urgent hint", null, true));
            }
            if (hintField.text != "" && (shown.Count == 0 || shown[shown.Count - 1].text != hintField.text))
            {
                shown.Add((hintField.text, frame));
            }
            UnityPlayer.Step();
        }

        Assert.Equal(new[] { "First hint", "Second hint", "Urgent hint" }, shown.ConvertAll(s => s.text));
        Assert.InRange(shown[1].frame, 240, 260); // 1 s fade in, 3 s shown, 1 s fade out
        Assert.InRange(shown[2].frame, 400, 402);
    }
}
