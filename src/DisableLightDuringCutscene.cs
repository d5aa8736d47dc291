using GALRANIA.Messages;
using UnityEngine;

/// <summary>
/// Turns a light off for the length of a cutscene and keeps it out of the parent member's streaming
/// bounds meanwhile.
/// </summary>
public class DisableLightDuringCutscene : MonoBehaviour
{
    [SerializeField]
    private Light lightToDisable;

    SECTR_Member parentMember;

    void OnEnable()
    {
        Messenger.AddListener(GameEvents.OnCutsceneBegin, OnCutsceneBegin);
        Messenger.AddListener(GameEvents.OnCutsceneEnd, OnCutsceneEnd);
        //Save memeber so we don't have to find it at the start of each cutscene
        parentMember = GetComponentInParent<SECTR_Member>();
    }

    /// <summary>
    /// Listeners must be removed here, otherwise the messenger would keep calling a disabled
    /// component.
    /// </summary>
    void OnDisable()
    {
        Messenger.RemoveListener(GameEvents.OnCutsceneBegin, OnCutsceneBegin);
        Messenger.RemoveListener(GameEvents.OnCutsceneEnd, OnCutsceneEnd);
    }

    void OnCutsceneBegin()
    {
        if(parentMember != null)
        {
            //Remove light from parent member during cutscene so that streaming can still occur
            parentMember.IgnoreTransform(lightToDisable.transform);
            // Forces the member to recompute its bounds at once, without the ignored light.
            parentMember.ForceUpdate(true);
        }
        lightToDisable.enabled = false;
    }

    void OnCutsceneEnd()
    {
        // The transform is re-added without forcing an update, so the bounds include the light
        // again only when the member next refreshes.
        lightToDisable.enabled = true;
        if (parentMember != null)
        {
            //Re-add removed light
            parentMember.StopIgnoringTransform(lightToDisable.transform);
        }
    }
}
