// Stand-in for SECTR (global SECTR_Member, SECTR_Sector, SECTR_Portal, SECTR_CullingCamera): members' render bounds computed from their child renderers; portals keep their sectors and flags.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SECTR_Member : MonoBehaviour
{
    public enum BoundsUpdateModes
    {
        Start,
        Always,
        Static
    }

    public BoundsUpdateModes BoundsUpdateMode = BoundsUpdateModes.Always;

    public bool OverrideBounds;

    public Bounds BoundsOverride;

    private Bounds renderBounds;

    private readonly List<Transform> ignoredTransforms = new List<Transform>();

    /// <summary>
    /// BoundsOverride when OverrideBounds is set; otherwise the union of the enabled renderers below this object
    /// at the last update, or a point at the object's position when there are none.
    /// </summary>
    public Bounds RenderBounds => OverrideBounds ? BoundsOverride : renderBounds;

    protected virtual float extraBounds => 0f;

    private void OnEnable()
    {
        UpdateBounds();
    }

    private void Start()
    {
        UpdateBounds();
    }

    private void LateUpdate()
    {
        if (BoundsUpdateMode == BoundsUpdateModes.Always)
        {
            UpdateBounds();
        }
    }

    public void ForceUpdate(bool updateChildren = false)
    {
        if (updateChildren)
        {
            foreach (var member in GetComponentsInChildren<SECTR_Member>())
            {
                member.UpdateBounds();
            }
        }
        UpdateBounds();
    }

    public void IgnoreTransform(Transform ignored)
    {
        ignoredTransforms.Add(ignored);
    }

    public void StopIgnoringTransform(Transform ignored)
    {
        ignoredTransforms.Remove(ignored);
    }

    private void UpdateBounds()
    {
        bool found = false;
        var bounds = new Bounds(transform.position, Vector3.zero);
        foreach (var renderer in GetComponentsInChildren<Renderer>())
        {
            if (!renderer.enabled || IsIgnored(renderer.transform))
            {
                continue;
            }
            if (found)
            {
                bounds.Encapsulate(renderer.bounds);
            }
            else
            {
                bounds = renderer.bounds;
                found = true;
            }
        }
        renderBounds = new Bounds(bounds.center, bounds.size + Vector3.one * extraBounds);
    }

    private bool IsIgnored(Transform target)
    {
        for (var t = target; t != null; t = t.parent)
        {
            if (ignoredTransforms.Contains(t))
            {
                return true;
            }
        }
        return false;
    }
}

public class SECTR_Sector : SECTR_Member
{
    /// <summary>
    /// Added to the size of the computed bounds.
    /// </summary>
    public float ExtraBounds;

    protected override float extraBounds => ExtraBounds;
}

public class SECTR_Portal : MonoBehaviour
{
    [Flags]
    public enum PortalFlags
    {
        Closed = 1
    }

    public SECTR_Sector FrontSector;

    public SECTR_Sector BackSector;

    public PortalFlags Flags;

    public void SetFlag(PortalFlags flag, bool on)
    {
        Flags = on ? Flags | flag : Flags & ~flag;
    }
}

public class SECTR_CullingCamera : MonoBehaviour
{
}
