/*
 * Wraps a SECTR_Member so that streamed objects can control its bounds. On Awake, which also runs
 * in the editor, it finds or adds the member and sets the update mode: Start for dynamic objects
 * and Static otherwise. UpdateBounds rotates and moves the override bounds into a room.
 * UpdateStaticBounds makes the member recompute its bounds once.
 */
using GALRANIA;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(SECTR_Member))]
public class StreamedSECTR_Member : SimpleStreamableObject
{
    [SerializeField]
    private SECTR_Member memberComponent;
    [SerializeField, Tooltip("A dynamic member can move after being loaded")]
    private bool _isDynamic;

    [SerializeField]
    private Bounds _bakedBounds;

    void Awake()
    {
        if (memberComponent == null)
        {
            memberComponent = Utilities.FindOrCreateComponent<SECTR_Member>(gameObject);
        }
        SetUpdateMode();
    }

    public void UpdateBounds(Vector3 parentRoomPosition, RotateAngle rotateAngle, bool forceUpdate = true)
    {
        memberComponent.OverrideBounds = true;
        // The current override is transformed in place, so each call applies the rotation and
        // offset on top of the previous result.
        memberComponent.BoundsOverride = Utilities.RotateAndPlaceBounds(parentRoomPosition, rotateAngle, memberComponent.BoundsOverride);
        if (forceUpdate)
        {
            memberComponent.ForceUpdate(true);
        }
    }

    public void ForceUpdate()
    {
        memberComponent.ForceUpdate(true);
    }

    public void UpdateStaticBounds()
    {
        // Dynamic members keep their Start mode and are left alone.
        if (_isDynamic)
        {
            return;
        }
        // ForceUpdate has to run while the override is off and the mode is Always. Afterwards the
        // override and Static mode are restored.
        memberComponent.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Always;
        memberComponent.OverrideBounds = false;
        memberComponent.ForceUpdate(true);

        memberComponent.OverrideBounds = true;
        memberComponent.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;
    }

    void SetUpdateMode()
    {
        if (_isDynamic)
        {
            memberComponent.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Start;
            return;
        }
        memberComponent.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;
    }
}
